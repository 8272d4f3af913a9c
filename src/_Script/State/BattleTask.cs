public class BattleTask
{
    /// <summary>
    /// 开始战斗请求(startbattle)的 type
    /// </summary>
    public enum TaskLinkType
    {
        BLT_MATCH_ROOM = 4,     // 比赛房间由裁判开始
    }
}
