/*
 * Holds one follow or fan list entry with profile, online state, last battle and follow counts;
 * State takes the values of CharacterInfoState.
 */
namespace ProtoLib
{
    /// <summary>
    /// 好友(关注/粉丝)列表中的一项
    /// </summary>
    public class FriendBaseInfo
    {
        public int ID;
        public string Name;
        public int Icon;
        public int Border;
        public int Star;
        public int State;           // 0 离线, 1 在线, 2 战斗中
        public long BattleTime;     // 最近一场战斗的时间(毫秒)
        public int BattleRank;      // 最近一场战斗的名次
        public string Area;
        public int Attentions;
        public int Fans;
        public int EachOther;       // 1 互相关注
    }
}
