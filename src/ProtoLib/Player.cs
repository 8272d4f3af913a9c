/*
 * Holds one player's looks and team, and copies them to and from a ByteBuffer. Read takes each
 * field in the order Write puts it: the int ID, the Name string, then six ints.
 */
namespace ProtoLib
{
    // A player of the battle as sent in the ready answer.
    public class Player
    {
        public int ID;
        public string Name;
        public int Class;
        public int Halo;
        public int Trail;
        public int Bullet;
        public int Skin;
        public int TeamID;

        /// <summary>
        /// Reads from the buffer's current position, so the caller must already have read
        /// everything that comes before this player in the frame.
        /// </summary>
        public void Read(ByteBuffer byteBuf)
        {
            ID = byteBuf.ReadInt();
            Name = byteBuf.ReadString();
            Class = byteBuf.ReadInt();
            Halo = byteBuf.ReadInt();
            Trail = byteBuf.ReadInt();
            Bullet = byteBuf.ReadInt();
            Skin = byteBuf.ReadInt();
            TeamID = byteBuf.ReadInt();
        }

        public void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(ID);
            byteBuf.WriteString(Name);
            byteBuf.WriteInt(Class);
            byteBuf.WriteInt(Halo);
            byteBuf.WriteInt(Trail);
            byteBuf.WriteInt(Bullet);
            byteBuf.WriteInt(Skin);
            byteBuf.WriteInt(TeamID);
        }
    }
}
