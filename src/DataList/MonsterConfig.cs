/// <summary>
/// Public fields for one monster: id, halo, model, name and weight.
/// </summary>
public class MonsterConfig
{
    public int Id;
    public int Halo;
    public int Model;
    public string Name;
    public int Weight;
}
