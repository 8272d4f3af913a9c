namespace StateData
{
    /// <summary>
    /// 比赛房间请求的返回值
    /// </summary>
    public enum e_RST
    {
        /// <summary>
        /// Callers compare these by number, so the values must stay fixed.
        /// </summary>
        RST_SUCCEED = 0,    // 成功
        RST_END = 1,        // 比赛已结束
        RST_FULL = 2,       // 观战人数已满
        RST_NOROOM = 3,     // 房间不存在
    }
}
