/*
 * Decodes the id, Type and TriggerID, then an int count of Cell records. Each record has seven
 * values: ID, x, y, Radius, Speed, Direction and BaseCellID. They are read in that order and
 * appended to cells.
 */
using System.Collections.Generic;

namespace ProtoLib
{

    public class S2CMsgPlayerSplitRtn : ProtoBase
    {

        public int Type;
        public int TriggerID;			//分裂不能合并时，触发对象ID
        public List<Cell> cells = new List<Cell>();

        public S2CMsgPlayerSplitRtn()
            : base((int)MessageID.S2C_PLAYER_SPLIT_RTN)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            Type = byteBuf.ReadInt();
            TriggerID = byteBuf.ReadInt();

            // A count of 2 consumes 14 values; TriggerID is always read before the count, whatever
            // the Type.
            int num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                Cell cell = new Cell();
                cell.ID = byteBuf.ReadInt();
                cell.x = byteBuf.ReadFloat();
                cell.y = byteBuf.ReadFloat();
                cell.Radius = byteBuf.ReadFloat();
                cell.Speed = byteBuf.ReadFloat();
                cell.Direction = byteBuf.ReadFloat();
                cell.BaseCellID = byteBuf.ReadInt();
                cells.Add(cell);
            }
        }
    }
}
