/*
 * Holds one team member's id, name, head and frame, and copies them to and from a ByteBuffer as an
 * int, a string and two ints, with Read using Write's order.
 */
namespace ProtoLib
{
    // A member of a team being formed.
    public class TeamPlayer
    {
        public int PlayerID;
        public string Name;
        public int Head;
        public int Frame;

        public void Read(ByteBuffer byteBuf)
        {
            PlayerID = byteBuf.ReadInt();
            Name = byteBuf.ReadString();
            Head = byteBuf.ReadInt();
            Frame = byteBuf.ReadInt();
        }

        public void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(PlayerID);
            byteBuf.WriteString(Name);
            byteBuf.WriteInt(Head);
            byteBuf.WriteInt(Frame);
        }
    }
}
