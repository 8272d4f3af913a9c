/*
 * Frames a split request as MsgID, a cell count, each cell's ID, x and y, then the target point;
 * the layout is that of the move request without SpeedRate.
 */
using System.Collections.Generic;

namespace ProtoLib
{
    // Splits the player's cells toward the target (server coordinates).
    // Each cell goes as ID, x, y.
    public class C2SPlayerSplit : ProtoBase
    {
        public List<GameUnit> cells = new List<GameUnit>();
        public float TargetX;
        public float TargetY;

        public C2SPlayerSplit()
            : base((int)MessageID.C2S_PLAYER_SPLIT)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            // Rebuilt cells carry only ID, x and y; Radius and Class keep their defaults.
            cells = new List<GameUnit>();
            int num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                GameUnit cell = new GameUnit();
                cell.ID = byteBuf.ReadInt();
                cell.x = byteBuf.ReadFloat();
                cell.y = byteBuf.ReadFloat();
                cells.Add(cell);
            }
            TargetX = byteBuf.ReadFloat();
            TargetY = byteBuf.ReadFloat();
        }

        public override byte[] Serialize()
        {
            int num = cells != null ? cells.Count : 0;
            // The estimate of 20 + 12 per cell is 4 bytes more than the 16 + 12 per cell written,
            // so the buffer never grows. Example: one cell writes 28 bytes into 32.
            ByteBuffer byteBuf = ByteBuffer.Allocate(20 + num * 12);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                byteBuf.WriteInt(cells[i].ID);
                byteBuf.WriteFloat(cells[i].x);
                byteBuf.WriteFloat(cells[i].y);
            }
            byteBuf.WriteFloat(TargetX);
            byteBuf.WriteFloat(TargetY);
            return byteBuf.ToArray();
        }
    }
}
