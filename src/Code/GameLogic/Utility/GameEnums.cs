/// <summary>
/// 商店物品类别(ShopItem.Type), 光环/轨迹/子弹必须连续
/// </summary>
public enum ShopItemType
{
    guanhuan = 1,   // 光环
    guiji = 2,      // 轨迹
    zidan = 3,      // 子弹
    reward = 4,     // 段位奖励
}

/// <summary>
/// 充值商店的分页(ShopConfig.Type)
/// </summary>
public enum ShopDisplayType
{
    DIMENSITY = 1,  // 金币
    JEWEL = 2,      // 钻石
}

/// <summary>
/// 花费的货币(ShopItem.CostType)
/// </summary>
public enum EResourceType
{
    GOLD = 1,
    DIAMOND = 2,
}

/// <summary>
/// 账号身份(登录返回的 level)
/// </summary>
public enum CharacterBaseInfoType
{
    Player1 = 0,
    Player2 = 1,
    Referee = 2,
    GM = 3,
}

/// <summary>
/// 玩家在线状态
/// </summary>
public enum CharacterInfoState
{
    State_OffLine = 0,
    State_OnLine = 1,
    State_InBattle = 2,
}

/// <summary>
/// 服务器返回值 rt
/// </summary>
public enum ServerReturnValue
{
    RT_SUCCESS = 0,
    RT_FAILD = 1,
}

/// <summary>
/// 战斗中的公告牌类型
/// </summary>
public enum BillBoardType
{
    BT_STATUS = 0,  // 大公告
    BT_APPEND = 1,  // 吃球数
    BT_FINISH = 2,  // 连续吞噬
    BT_DIE = 3,     // 自己死亡
    BT_KILL = 5,    // 连杀
}

/// <summary>
/// 比赛奖励类别(配置中的 type - 1)
/// </summary>
public enum MatchRewardType
{
    MATCH = 0,
    FIANLMATCH1 = 1,
    FIANLMATCH2 = 2,
}

/// <summary>
/// 战斗单位类别
/// </summary>
public enum UnitType
{
    player = 0,
    Player = player,
    food = 1,
    bullet = 2,
    trap = 3,
}

/// <summary>
/// 兑换码返回值
/// </summary>
public enum ProtoErrorCode
{
    SUCCESS = 0,
    CDKEY_HAVE_USED = 1,
    CDKEY_INVALID = 2,
}
