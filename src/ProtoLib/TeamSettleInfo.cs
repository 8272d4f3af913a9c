/*
 * Holds one player's team-battle result and copies it to and from a ByteBuffer: ID, Name, Area,
 * then TotalMass, TotalEat, TeamID, Head and Frame as ints. It shares its first five fields and
 * their order with SettleInfo, then differs, so neither class can read the other's records.
 */
namespace ProtoLib
{
    // A player's result at the end of a team battle.
    public class TeamSettleInfo
    {
        public int ID;
        public string Name;
        public string Area;
        public int TotalMass;
        public int TotalEat;
        public int TeamID;
        public int Head;
        public int Frame;

        public void Read(ByteBuffer byteBuf)
        {
            ID = byteBuf.ReadInt();
            Name = byteBuf.ReadString();
            Area = byteBuf.ReadString();
            TotalMass = byteBuf.ReadInt();
            TotalEat = byteBuf.ReadInt();
            TeamID = byteBuf.ReadInt();
            Head = byteBuf.ReadInt();
            Frame = byteBuf.ReadInt();
        }

        public void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(ID);
            byteBuf.WriteString(Name);
            byteBuf.WriteString(Area);
            byteBuf.WriteInt(TotalMass);
            byteBuf.WriteInt(TotalEat);
            byteBuf.WriteInt(TeamID);
            byteBuf.WriteInt(Head);
            byteBuf.WriteInt(Frame);
        }
    }
}
