/// <summary>
/// Public fields for one prop: identity, text, type, rarity, price, timing, range, target,
/// probability, limits, four effect names, icon, model and item2Id.
/// </summary>
public class PropConfig
{
    public int propID;
    public string propName;
    public string des;
    public int type;
    public int rarity;
    public int price;
    public float activeTime;
    public int range;
    public int target;
    public int probability;
    public float liveTime;
    public int maxNumber;
    public string effectMine;
    public string effectEnemy;
    public string effectScene;
    public string effectTeam;
    public string icon;
    public string model;
    public int item2Id;
}
