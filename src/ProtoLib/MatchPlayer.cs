/*
 * Plain record for one room member, filled field by field by S2CMsgRoomNotify.
 */
namespace ProtoLib
{
    public class MatchPlayer
    {
        public int PlayerID;
        public string Name;
        public int Icon;
        public int Border;
        public int State;
        public int Pos;
    }
}
