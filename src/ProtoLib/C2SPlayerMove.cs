/*
 * Frames a move request as MsgID, a cell count, 12 bytes per cell (ID, x, y), then TargetX,
 * TargetY and SpeedRate. Only those three fields of each GameUnit are sent, so Radius and Class
 * stay 0 on decoding.
 */
using System.Collections.Generic;

namespace ProtoLib
{
    // Moves the player's cells toward the target (server coordinates); SpeedRate 0-100, 0 = stop.
    // Each cell goes as ID, x, y.
    public class C2SPlayerMove : ProtoBase
    {
        public List<GameUnit> cells = new List<GameUnit>();
        public float TargetX;
        public float TargetY;
        public int SpeedRate;

        public C2SPlayerMove()
            : base((int)MessageID.C2S_PLAYER_MOVE)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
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
            // Target and rate follow the last cell, so the count read above must match the cells
            // written or these values come from the wrong bytes.
            TargetX = byteBuf.ReadFloat();
            TargetY = byteBuf.ReadFloat();
            SpeedRate = byteBuf.ReadInt();
        }

        public override byte[] Serialize()
        {
            // A null list counts as zero cells, so only the target and rate follow the count.
            int num = cells != null ? cells.Count : 0;
            // Example: two cells give 20 + 24 = 44 bytes, exactly what is written: MsgID 4, count
            // 4, cells 24, target 8, rate 4.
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
            byteBuf.WriteInt(SpeedRate);
            return byteBuf.ToArray();
        }
    }
}
