/*
 * Reply type adding nine int fields and a Desc string to HttpRtnBase; it has no parsing code, so
 * something else must set these fields.
 */
namespace ProtoLib
{
    public class S2CGetFriendInfoRtn : HttpRtnBase
    {
        public int Star;
        public int TotalGame;
        public int TotalEat;
        public int TotalBeEaten;
        public int TopSinglePoint;
        public int TopTeamPoint;
        public int TopEndlessPoint;
        public int PopularPet;
        public int Location;
        public string Desc;

    }
}
