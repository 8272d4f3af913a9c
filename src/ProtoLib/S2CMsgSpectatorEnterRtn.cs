/*
 * Encodes and decodes the answer to a spectator entering. Both directions use the same order:
 * MsgID, the watched PlayerID and MapID as ints, then the map width, height and base radius as
 * floats.
 */
namespace ProtoLib
{
    // Answer to C2SSpectatorEnter: the map and the player first watched.
    public class S2CMsgSpectatorEnterRtn : ProtoBase
    {
        public int PlayerID;
        public int MapID;
        public float gameWidth;
        public float gameHeight;
        public float BaseRadius;

        public S2CMsgSpectatorEnterRtn()
            : base((int)MessageID.S2C_SPECTATOR_ENTER_RTN)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            MapID = byteBuf.ReadInt();
            gameWidth = byteBuf.ReadFloat();
            gameHeight = byteBuf.ReadFloat();
            BaseRadius = byteBuf.ReadFloat();
        }

        public override byte[] Serialize()
        {
            // Six 4-byte fields make 24 bytes: three ints (MsgID, PlayerID, MapID) and three
            // floats.
            ByteBuffer byteBuf = ByteBuffer.Allocate(24);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(PlayerID);
            byteBuf.WriteInt(MapID);
            byteBuf.WriteFloat(gameWidth);
            byteBuf.WriteFloat(gameHeight);
            byteBuf.WriteFloat(BaseRadius);
            return byteBuf.ToArray();
        }
    }
}
