/*
 * Encodes and decodes the per-tick battle update: MsgID, EatCount and timeremain, then eleven
 * lists in a fixed order. Each list is written as an int32 count followed by its entries. Object
 * entries go through their own Read and Write, while DeleteBullets and DeleteVirus hold plain int
 * ids. Deserialize and Serialize walk the lists in the same order. A list added, removed or moved
 * in one method must change the same way in the other, or every later section is read from the
 * wrong bytes.
 */
using System.Collections.Generic;

namespace ProtoLib
{
    // The battle state sent every server tick: what changed on the map.
    // timeremain in ms; EatCount = the player's running eat total (a billboard shows each change).
    public class S2CMsgUpdateNotify : ProtoBase
    {
        public int EatCount;
        public int timeremain;
        /// <summary>
        /// Each list starts empty, so a message built for sending writes zero counts for the
        /// sections it leaves unset.
        /// </summary>
        public List<Cell> UpdateCells = new List<Cell>();
        public List<EatInfo> DeleteCells = new List<EatInfo>();
        public List<DeleteFoodInfo> DeleteFoods = new List<DeleteFoodInfo>();
        public List<Food> NewFoods = new List<Food>();
        /// <summary>
        /// New battle items use the Food layout but have a list of their own, so they form a
        /// separate section of the frame.
        /// </summary>
        public List<Food> NewBattleItems = new List<Food>();
        public List<BulletFood> BulletFoods = new List<BulletFood>();
        public List<Bullet> UpdateBullets = new List<Bullet>();
        /// <summary>
        /// Bullets and viruses to remove are sent by id alone, as bare int32 values.
        /// </summary>
        public List<int> DeleteBullets = new List<int>();
        public List<Virus> NewVirus = new List<Virus>();
        public List<int> DeleteVirus = new List<int>();
        public List<TriggerInfo> Triggers = new List<TriggerInfo>();

        public S2CMsgUpdateNotify()
            : base((int)MessageID.S2C_UPDATE_NOTIFY)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            EatCount = byteBuf.ReadInt();
            timeremain = byteBuf.ReadInt();

            // num is reused for every section. Each loop reads its own count just before that
            // section's entries.
            int num;
            // Every list is replaced before it is filled, so nothing from an earlier update stays
            // in a reused object.
            UpdateCells = new List<Cell>();
            // For example, a count of 2 here means two Cell records follow before the DeleteCells
            // count is read.
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                Cell info = new Cell();
                info.Read(byteBuf);
                UpdateCells.Add(info);
            }
            // Removed cells arrive as EatInfo records, not as Cell.
            DeleteCells = new List<EatInfo>();
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                EatInfo info = new EatInfo();
                info.Read(byteBuf);
                DeleteCells.Add(info);
            }
            DeleteFoods = new List<DeleteFoodInfo>();
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                DeleteFoodInfo info = new DeleteFoodInfo();
                info.Read(byteBuf);
                DeleteFoods.Add(info);
            }
            NewFoods = new List<Food>();
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                Food info = new Food();
                info.Read(byteBuf);
                NewFoods.Add(info);
            }
            // Read with the same Food layout as NewFoods; only its place in the frame sets this
            // section apart.
            NewBattleItems = new List<Food>();
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                Food info = new Food();
                info.Read(byteBuf);
                NewBattleItems.Add(info);
            }
            BulletFoods = new List<BulletFood>();
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                BulletFood info = new BulletFood();
                info.Read(byteBuf);
                BulletFoods.Add(info);
            }
            UpdateBullets = new List<Bullet>();
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                Bullet info = new Bullet();
                info.Read(byteBuf);
                UpdateBullets.Add(info);
            }
            // Ids only: each entry is one int32.
            DeleteBullets = new List<int>();
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                DeleteBullets.Add(byteBuf.ReadInt());
            }
            NewVirus = new List<Virus>();
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                Virus info = new Virus();
                info.Read(byteBuf);
                NewVirus.Add(info);
            }
            DeleteVirus = new List<int>();
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                DeleteVirus.Add(byteBuf.ReadInt());
            }
            // Triggers are the last section; nothing after them in the frame is read.
            Triggers = new List<TriggerInfo>();
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                TriggerInfo info = new TriggerInfo();
                info.Read(byteBuf);
                Triggers.Add(info);
            }
        }

        public override byte[] Serialize()
        {
            // 1024 is the size handed to ByteBuffer.Allocate. The real frame length depends on how
            // many entries each list holds.
            ByteBuffer byteBuf = ByteBuffer.Allocate(1024);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(EatCount);
            byteBuf.WriteInt(timeremain);

            int num;
            // A null list is written as a zero count, so the reader still finds the next section's
            // count where it expects it.
            num = UpdateCells != null ? UpdateCells.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                UpdateCells[i].Write(byteBuf);
            }
            num = DeleteCells != null ? DeleteCells.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                DeleteCells[i].Write(byteBuf);
            }
            num = DeleteFoods != null ? DeleteFoods.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                DeleteFoods[i].Write(byteBuf);
            }
            num = NewFoods != null ? NewFoods.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                NewFoods[i].Write(byteBuf);
            }
            num = NewBattleItems != null ? NewBattleItems.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                NewBattleItems[i].Write(byteBuf);
            }
            num = BulletFoods != null ? BulletFoods.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                BulletFoods[i].Write(byteBuf);
            }
            num = UpdateBullets != null ? UpdateBullets.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                UpdateBullets[i].Write(byteBuf);
            }
            // Plain ints again, matching the reader's bare ReadInt loop for this section.
            num = DeleteBullets != null ? DeleteBullets.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                byteBuf.WriteInt(DeleteBullets[i]);
            }
            num = NewVirus != null ? NewVirus.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                NewVirus[i].Write(byteBuf);
            }
            num = DeleteVirus != null ? DeleteVirus.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                byteBuf.WriteInt(DeleteVirus[i]);
            }
            num = Triggers != null ? Triggers.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                Triggers[i].Write(byteBuf);
            }
            return byteBuf.ToArray();
        }
    }
}
