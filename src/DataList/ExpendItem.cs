/// <summary>
/// Public fields for one expendable item: identity, type, quality, buy and sell pairs, experience,
/// text, icon.
/// </summary>
public class ExpendItemConfig
{
    public int Id;
    public string Name;
    public int ItemType;
    public int quality;
    public int BuyType;
    public int BuyPrice;
    public int SellType;
    public int SellPrice;
    public int Exp;
    public string Des;
    public string Icon;
}
