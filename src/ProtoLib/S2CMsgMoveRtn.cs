/*
 * Decodes the id, then an int count and that many MoveCell records. Each record has six values:
 * ID, x, y, Speed, Direction and PlayerID.
 */
using System.Collections.Generic;

namespace ProtoLib
{

    public class S2CMsgMoveRtn : ProtoBase
    {

        public List<MoveCell> cells = new List<MoveCell>();

        public S2CMsgMoveRtn()
            : base((int)MessageID.S2C_MOVE_RTN)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);
            MsgID = byteBuf.ReadInt();

            // For example, a count of 3 consumes 18 values, and the cells keep the order they were
            // sent in.
            int count = byteBuf.ReadInt();
            for (int i = 0; i < count; ++i)
            {
                MoveCell cell = new MoveCell();
                cell.ID = byteBuf.ReadInt();
                cell.x = byteBuf.ReadFloat();
                cell.y = byteBuf.ReadFloat();
                cell.Speed = byteBuf.ReadFloat();
                cell.Direction = byteBuf.ReadFloat();
                cell.PlayerID = byteBuf.ReadInt();

                cells.Add(cell);
            }
        }
    }
}
