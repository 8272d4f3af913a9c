/// <summary>
/// Public fields for one item: id, effect, icon, name, price, a long time and type.
/// </summary>
public class ItemConfig
{
    public int Id;
    public string Effect;
    public string Icon;
    public string Name;
    public int Price;
    public long Time;
    public int Type;

}
