/*
 * Holds one player's end-of-battle result and copies it to and from a ByteBuffer: the int ID, two
 * strings (Name, then Area), then nine ints from TotalMass to Score. Read takes the fields in the
 * order Write puts them.
 */
namespace ProtoLib
{
    // A player's result at the end of a battle.
    public class SettleInfo
    {
        public int ID;
        public string Name;
        public string Area;
        public int TotalMass;
        public int TotalEat;
        public int Coin;
        public int Ticket;
        public int Pet;
        public int Skin;
        public int Halo;
        public int Tail;
        public int Score;

        /// <summary>
        /// Reads at the buffer's current position, so several results are read by calling this once
        /// per entry in turn. A field added here must be added to Write at the same place.
        /// </summary>
        public void Read(ByteBuffer byteBuf)
        {
            ID = byteBuf.ReadInt();
            Name = byteBuf.ReadString();
            Area = byteBuf.ReadString();
            TotalMass = byteBuf.ReadInt();
            TotalEat = byteBuf.ReadInt();
            Coin = byteBuf.ReadInt();
            Ticket = byteBuf.ReadInt();
            Pet = byteBuf.ReadInt();
            Skin = byteBuf.ReadInt();
            Halo = byteBuf.ReadInt();
            Tail = byteBuf.ReadInt();
            Score = byteBuf.ReadInt();
        }

        public void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(ID);
            byteBuf.WriteString(Name);
            byteBuf.WriteString(Area);
            byteBuf.WriteInt(TotalMass);
            byteBuf.WriteInt(TotalEat);
            byteBuf.WriteInt(Coin);
            byteBuf.WriteInt(Ticket);
            byteBuf.WriteInt(Pet);
            byteBuf.WriteInt(Skin);
            byteBuf.WriteInt(Halo);
            byteBuf.WriteInt(Tail);
            byteBuf.WriteInt(Score);
        }
    }
}
