/// <summary>
/// Public fields for one entry: id, gold, diamond and an int item array.
/// </summary>
public class FirstChangeConfig
{
    public int id;
    public int gold;
    public int diamond;
    public int[] item;

}
