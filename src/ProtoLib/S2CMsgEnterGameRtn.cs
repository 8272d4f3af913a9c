/*
 * Encodes and decodes the answer a player gets on entering a battle. Serialize writes MsgID, the
 * player's looks, the map size and base radius, the cell state and split figures, then BattleItems
 * as a count followed by that many ints. Deserialize reads the same fields in the same order. The
 * two methods must change together, since a field added to only one of them shifts every later
 * field on the other side.
 */
using System.Collections.Generic;

namespace ProtoLib
{
    // Answer to C2SPlayerEnter: the battle, the map and the player's own state.
    // Type: 0 person, 1 team, 2 item, 3 rank, 4 match. CellID <= 0: no cell yet.
    public class S2CMsgEnterGameRtn : ProtoBase
    {
        public int Type;
        public int PlayerID;
        public string Name;
        public int Class;
        public int Skin;
        public int Halo;
        public int Trail;
        public int Bullet;
        public int TeamID;
        public int MapID;
        public float gameWidth;
        public float gameHeight;
        public float BaseRadius;
        public int CellID;
        public float x;
        public float y;
        public float MaxSpeed;
        public int DeadCount;
        public float SplitMass;
        public float BulletMass;
        public int SlotCount;
        /// <summary>
        /// Starts empty, so Serialize writes a zero count when no items were added.
        /// </summary>
        public List<int> BattleItems = new List<int>();

        public S2CMsgEnterGameRtn()
            : base((int)MessageID.S2C_ENTER_GAME_RTN)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            // MsgID is read back from the frame, so a decoded instance carries the id the sender
            // wrote, not the one the constructor set.
            MsgID = byteBuf.ReadInt();
            Type = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            Name = byteBuf.ReadString();
            Class = byteBuf.ReadInt();
            Skin = byteBuf.ReadInt();
            Halo = byteBuf.ReadInt();
            Trail = byteBuf.ReadInt();
            Bullet = byteBuf.ReadInt();
            TeamID = byteBuf.ReadInt();
            MapID = byteBuf.ReadInt();
            gameWidth = byteBuf.ReadFloat();
            gameHeight = byteBuf.ReadFloat();
            BaseRadius = byteBuf.ReadFloat();
            CellID = byteBuf.ReadInt();
            x = byteBuf.ReadFloat();
            y = byteBuf.ReadFloat();
            MaxSpeed = byteBuf.ReadFloat();
            DeadCount = byteBuf.ReadInt();
            SplitMass = byteBuf.ReadFloat();
            BulletMass = byteBuf.ReadFloat();
            SlotCount = byteBuf.ReadInt();

            // A fresh list replaces any earlier one, so decoding twice into the same object does
            // not pile up items.
            BattleItems = new List<int>();
            // The count comes first. For example, 3 here means three more int32 values follow, and
            // they are the last thing read.
            int num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                BattleItems.Add(byteBuf.ReadInt());
            }
        }

        public override byte[] Serialize()
        {
            // 128 is the size handed to ByteBuffer.Allocate. The real frame length varies with the
            // Name string and the number of battle items.
            ByteBuffer byteBuf = ByteBuffer.Allocate(128);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(Type);
            byteBuf.WriteInt(PlayerID);
            byteBuf.WriteString(Name);
            byteBuf.WriteInt(Class);
            byteBuf.WriteInt(Skin);
            byteBuf.WriteInt(Halo);
            byteBuf.WriteInt(Trail);
            byteBuf.WriteInt(Bullet);
            byteBuf.WriteInt(TeamID);
            byteBuf.WriteInt(MapID);
            byteBuf.WriteFloat(gameWidth);
            byteBuf.WriteFloat(gameHeight);
            byteBuf.WriteFloat(BaseRadius);
            byteBuf.WriteInt(CellID);
            byteBuf.WriteFloat(x);
            byteBuf.WriteFloat(y);
            byteBuf.WriteFloat(MaxSpeed);
            byteBuf.WriteInt(DeadCount);
            byteBuf.WriteFloat(SplitMass);
            byteBuf.WriteFloat(BulletMass);
            byteBuf.WriteInt(SlotCount);

            // A null list is written as a zero count, which Deserialize turns back into an empty
            // list rather than null.
            int num = BattleItems != null ? BattleItems.Count : 0;
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                byteBuf.WriteInt(BattleItems[i]);
            }
            return byteBuf.ToArray();
        }
    }
}
