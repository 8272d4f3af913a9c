/*
 * Reads and writes one player cell as ten 4-byte big-endian values, 40 bytes, with Read and Write
 * walking the fields in the same order. Unlike GameUnit it is not a base class, and its layout has
 * no Class field.
 */
namespace ProtoLib
{
    // A cell of a player. BaseCellID: the cell it split from (0 = none).
    public class Cell
    {
        public int ID;
        public float x;
        public float y;
        public float Radius;
        public float Speed;
        public float Direction;
        public int BaseCellID;
        public int PlayerID;
        public float MaxSpeed;
        public float Mass;

        public void Read(ByteBuffer byteBuf)
        {
            ID = byteBuf.ReadInt();
            x = byteBuf.ReadFloat();
            y = byteBuf.ReadFloat();
            Radius = byteBuf.ReadFloat();
            Speed = byteBuf.ReadFloat();
            Direction = byteBuf.ReadFloat();
            // Ints and floats are interleaved here, so moving a line in only one of the two
            // methods would decode floats as ints.
            BaseCellID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            MaxSpeed = byteBuf.ReadFloat();
            Mass = byteBuf.ReadFloat();
        }

        public void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(ID);
            byteBuf.WriteFloat(x);
            byteBuf.WriteFloat(y);
            byteBuf.WriteFloat(Radius);
            byteBuf.WriteFloat(Speed);
            byteBuf.WriteFloat(Direction);
            byteBuf.WriteInt(BaseCellID);
            byteBuf.WriteInt(PlayerID);
            byteBuf.WriteFloat(MaxSpeed);
            byteBuf.WriteFloat(Mass);
        }
    }
}
