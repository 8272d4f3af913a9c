/*
 * Carries the cells whose split push ended. The frame is MsgID, a cell count, then each Cell
 * written through its own Write and read back through its Read.
 */
using System.Collections.Generic;

namespace ProtoLib
{
    // The split push of these cells is over: the server moves them again.
    public class S2CMsgSplitStop : ProtoBase
    {
        public List<Cell> Cells = new List<Cell>();

        public S2CMsgSplitStop()
            : base((int)MessageID.S2C_SPLIT_STOP)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            // Replacing the list keeps a reused object from holding cells of an earlier message.
            // With a count of 0, the list is left empty.
            Cells = new List<Cell>();
            int num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                Cell cell = new Cell();
                cell.Read(byteBuf);
                Cells.Add(cell);
            }
        }

        public override byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(64);

            byteBuf.WriteInt(MsgID);
            // A null list goes out as a zero count, and the reader turns it back into an empty
            // list.
            int num = Cells != null ? Cells.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                Cells[i].Write(byteBuf);
            }
            return byteBuf.ToArray();
        }
    }
}
