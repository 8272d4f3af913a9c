/*
 * Decodes an end-of-game result in one pass over a single ByteBuffer. It reads a header of one
 * string and seven ints, then a count-prefixed list of SettleInfo records, then a count-prefixed
 * list of int pairs, and finally Score and TotalScore. The sections must arrive in exactly this
 * order.
 */
using System.Collections.Generic;

namespace ProtoLib
{

    public class S2CMsgGameSettle : ProtoBase
    {
        public string Area;
        public int TopStar;
        public int TotalMass;
        public int Rank;
        public int TotalEat;
        public int Coins;
        public int Tickets;
        public int NewRecord;
        public int Score;
        public int TotalScore;

        public List<SettleInfo> settleplayer = new List<SettleInfo>();
        public List<int[]> LootItems = new List<int[]>();

        public S2CMsgGameSettle()
            : base((int)MessageID.S2C_GAME_SETTLE)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            Area = byteBuf.ReadString();
            TopStar = byteBuf.ReadInt();
            TotalMass = byteBuf.ReadInt();
            Rank = byteBuf.ReadInt();
            TotalEat = byteBuf.ReadInt();
            Coins = byteBuf.ReadInt();
            Tickets = byteBuf.ReadInt();
            NewRecord = byteBuf.ReadInt();
            // Each SettleInfo record has two strings among ten ints: ID, Name, Area, then nine
            // ints from TotalMass through Score.
            int count = byteBuf.ReadInt();
            for (int i = 0; i < count; ++i)
            {
                SettleInfo info = new SettleInfo();
                info.ID = byteBuf.ReadInt();
                info.Name = byteBuf.ReadString();
                info.Area = byteBuf.ReadString();
                info.TotalMass = byteBuf.ReadInt();
                info.TotalEat = byteBuf.ReadInt();
                info.Coin = byteBuf.ReadInt();
                info.Ticket = byteBuf.ReadInt();
                info.Pet = byteBuf.ReadInt();
                info.Skin = byteBuf.ReadInt();
                info.Halo = byteBuf.ReadInt();
                info.Tail = byteBuf.ReadInt();
                info.Score = byteBuf.ReadInt();
                settleplayer.Add(info);
            }
            // Loot entries are bare int pairs; a count2 of 3 reads six ints into three two-element
            // arrays, kept in wire order.
            int count2 = byteBuf.ReadInt();
            for (int i = 0; i < count2; ++i)
            {
                int[] loot = new int[2];
                loot[0] = byteBuf.ReadInt();
                loot[1] = byteBuf.ReadInt();
                LootItems.Add(loot);
            }
            // Score and TotalScore are declared with the header fields but sit after both lists on
            // the wire.
            Score = byteBuf.ReadInt();
            TotalScore = byteBuf.ReadInt();
        }
    }
}
