/// <summary>
/// 物品ID的分段: 光环/轨迹/子弹 < 召唤兽 < 头像 < 头像框 < 道具 < 消耗品
/// </summary>
public class StaticInt
{
    public static int ringID = 1000;        // 光环 1000-1999
    public static int traceID = 2000;       // 轨迹 2000-2999
    public static int bulletID = 3000;      // 子弹 3000-3999
    public static int none = 4000;          // 商店物品的上限

    public static int PetID = 10000;        // 召唤兽和皮肤 10000-19999
    public static int HeadID = 20000;       // 头像 20000-29999
    public static int FrameID = 30000;      // 头像框 30000-39999
    public static int propID = 40000;       // 战斗道具 40000-49999
    public static int item2ID = 50000;      // 消耗品 50000-59999
}
