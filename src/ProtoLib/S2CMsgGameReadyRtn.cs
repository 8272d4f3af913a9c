/*
 * Decodes a game snapshot in one pass. After the id come five count-prefixed sections in fixed
 * order: viruses, players, foods, battle items and bullet foods. Three random-event ints follow
 * them. Each section starts with an int count, and its loop reads that many records into the
 * matching list. Every read advances the same buffer, so a wrong record width in one loop
 * misaligns every later section.
 */
using System.Collections.Generic;

namespace ProtoLib
{

    public class S2CMsgGameReadyRtn : ProtoBase
    {
        public int RandomEventID;
        public int RandomEventParam;
        public int RandomEventTimeLeft;
        public int LeftDiamond;
        public int DeathTimes;

        /// <summary>
        /// Each instance creates these lists empty; Deserialize only adds to them and never clears
        /// them.
        /// </summary>
        public List<Player> Players = new List<Player>();
        public List<Virus> Virus = new List<Virus>();
        public List<Food> Foods = new List<Food>();
        public List<Food> BattleItems = new List<Food>();
        public List<BulletFood> BulletFoods = new List<BulletFood>();
        public S2CMsgGameReadyRtn()
            : base((int)MessageID.S2C_GAME_READY_RTN)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();

            // Viruses come first on the wire, five values each; a count of 2 consumes 10 values
            // before the player count is read.
            int num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                Virus virus = new Virus();
                virus.ID = byteBuf.ReadInt();
                virus.x = byteBuf.ReadFloat();
                virus.y = byteBuf.ReadFloat();
                virus.Radius = byteBuf.ReadFloat();
                virus.Class = byteBuf.ReadInt();
                Virus.Add(virus);
            }

            // Each player record has a string among ints: ID, then Name, then six ints ending with
            // TeamID.
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                Player player = new Player();
                player.ID = byteBuf.ReadInt();
                player.Name = byteBuf.ReadString();
                player.Class = byteBuf.ReadInt();
                player.Halo = byteBuf.ReadInt();
                player.Trail = byteBuf.ReadInt();
                player.Bullet = byteBuf.ReadInt();
                player.Skin = byteBuf.ReadInt();
                player.TeamID = byteBuf.ReadInt();
                Players.Add(player);
            }

            // Plain foods carry four values: ID, x, y and an int Weight.
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                Food food = new Food();
                food.ID = byteBuf.ReadInt();
                food.x = byteBuf.ReadFloat();
                food.y = byteBuf.ReadFloat();
                food.Weight = byteBuf.ReadInt();
                Foods.Add(food);
            }
            // Battle items reuse Food with a different layout: ID, Type, x, y and TimeLeft. Weight
            // is not read for these.
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                Food food = new Food();
                food.ID = byteBuf.ReadInt();
                food.Type = byteBuf.ReadInt();
                food.x = byteBuf.ReadFloat();
                food.y = byteBuf.ReadFloat();
                food.TimeLeft = byteBuf.ReadInt();
                BattleItems.Add(food);
            }
            // Bullet food records are the shortest here, only ID and the two coordinates.
            num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                BulletFood food = new BulletFood();
                food.ID = byteBuf.ReadInt();
                food.x = byteBuf.ReadFloat();
                food.y = byteBuf.ReadFloat();
                BulletFoods.Add(food);
            }
            // The random-event ints follow the last list. A zero count in any section skips its
            // loop and moves straight on to the next int.
            RandomEventID = byteBuf.ReadInt();
            RandomEventParam = byteBuf.ReadInt();
            RandomEventTimeLeft = byteBuf.ReadInt();
        }
    }
}
