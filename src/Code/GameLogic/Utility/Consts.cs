/// <summary>
/// Result codes of the diamond-to-gold trade: 0 success, 1 short of diamonds.
/// </summary>
public class Consts
{
    /// <summary>
    /// 钻石兑换金币的返回值
    /// </summary>
    public enum CoinTradeReturnValue
    {
        CORR_SUCC = 0,
        CORR_NOTENOUGH_DIAMOND = 1,
    }
}
