/// <summary>
/// Public fields for one super gift: IDs, gold and diamond ranges, costs, pet weight, countdown.
/// </summary>
public class SuperGiftConfig
{
    public int giftID;
    public int petID;
    public int goldMinReward;
    public int goldMaxReward;
    public int diamondMinReward;
    public int diamondMaxReward;
    public int ticketNeeded;
    public int diamondNeeded;
    public int petWeight;
    public int countDown;
}
