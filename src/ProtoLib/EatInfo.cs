/*
 * Reads and writes one eat event as two big-endian ints, attacker cell then eaten cell, 8 bytes;
 * Read and Write keep that order.
 */
namespace ProtoLib
{
    // A cell eaten by another cell.
    public class EatInfo
    {
        public int AttackerCellID;
        public int TargetCellID;

        public void Read(ByteBuffer byteBuf)
        {
            AttackerCellID = byteBuf.ReadInt();
            TargetCellID = byteBuf.ReadInt();
        }

        public void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(AttackerCellID);
            byteBuf.WriteInt(TargetCellID);
        }
    }
}
