/*
 * Encodes and decodes the notice that another player joined: MsgID, PlayerID, Name, then Class,
 * Skin, Halo, Trail, Bullet and TeamID. This order differs from Player's, where Halo follows Class
 * and Skin comes last. Player.Read therefore cannot parse this body.
 */
namespace ProtoLib
{
    // Another player joined the battle.
    public class S2CMsgPlayerEnter : ProtoBase
    {
        public int PlayerID;
        public string Name;
        public int Class;
        public int Skin;
        public int Halo;
        public int Trail;
        public int Bullet;
        public int TeamID;

        public S2CMsgPlayerEnter()
            : base((int)MessageID.S2C_PLAYER_ENTER)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            // The id is read back from the frame rather than kept from the constructor.
            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            Name = byteBuf.ReadString();
            Class = byteBuf.ReadInt();
            Skin = byteBuf.ReadInt();
            Halo = byteBuf.ReadInt();
            Trail = byteBuf.ReadInt();
            Bullet = byteBuf.ReadInt();
            TeamID = byteBuf.ReadInt();
        }

        public override byte[] Serialize()
        {
            // 64 is the size handed to ByteBuffer.Allocate. The frame's length depends on the Name
            // string.
            ByteBuffer byteBuf = ByteBuffer.Allocate(64);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(PlayerID);
            byteBuf.WriteString(Name);
            byteBuf.WriteInt(Class);
            byteBuf.WriteInt(Skin);
            byteBuf.WriteInt(Halo);
            byteBuf.WriteInt(Trail);
            byteBuf.WriteInt(Bullet);
            byteBuf.WriteInt(TeamID);
            return byteBuf.ToArray();
        }
    }
}
