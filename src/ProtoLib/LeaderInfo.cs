/*
 * Reads and writes one leaderboard row as ID, a length-prefixed UTF-8 Name and TotalMass; the
 * row's size varies with the name, so rows must be read in sequence.
 */
namespace ProtoLib
{
    // One line of the battle leaderboard.
    public class LeaderInfo
    {
        public int ID;
        public string Name;
        public int TotalMass;

        public void Read(ByteBuffer byteBuf)
        {
            ID = byteBuf.ReadInt();
            Name = byteBuf.ReadString();
            TotalMass = byteBuf.ReadInt();
        }

        public void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(ID);
            byteBuf.WriteString(Name);
            byteBuf.WriteInt(TotalMass);
        }
    }
}
