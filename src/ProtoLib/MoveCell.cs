/*
 * Holds one cell's id, position, speed, direction and owner, and copies them to and from a
 * ByteBuffer. Read takes the fields in the order Write puts them: an int, four floats, then an
 * int.
 */
namespace ProtoLib
{
    // A cell position in the move answer.
    public class MoveCell
    {
        public int ID;
        public float x;
        public float y;
        public float Speed;
        public float Direction;
        public int PlayerID;

        /// <summary>
        /// Reads from the buffer's current position. It must keep Write's field order, or every
        /// later field in the frame shifts.
        /// </summary>
        public void Read(ByteBuffer byteBuf)
        {
            ID = byteBuf.ReadInt();
            x = byteBuf.ReadFloat();
            y = byteBuf.ReadFloat();
            Speed = byteBuf.ReadFloat();
            Direction = byteBuf.ReadFloat();
            PlayerID = byteBuf.ReadInt();
        }

        public void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(ID);
            byteBuf.WriteFloat(x);
            byteBuf.WriteFloat(y);
            byteBuf.WriteFloat(Speed);
            byteBuf.WriteFloat(Direction);
            byteBuf.WriteInt(PlayerID);
        }
    }
}
