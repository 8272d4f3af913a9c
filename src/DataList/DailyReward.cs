public class DailyRewardConfig
{
    public int month = 0; //月份
    public int day = 0;  //天数  开服时算第0天
    public int rewardItemAmount1 = 0; //奖励水晶数量1
    public int rewardItemAmount2 = 0; //奖励玩家数量2
    public int special_reward = 0;//绿水晶数
    public int special_count = 0;//领取次数
    public int special_useTime = 0;//开启时间

    public int[] cheast_reward;//宝箱数组
    public int cheast_count = 0;
    public int cheast_time = 0;

    public int resigninDiamond = 0; //补签所需的钻石数量
    public string dayOfWeek;
}
