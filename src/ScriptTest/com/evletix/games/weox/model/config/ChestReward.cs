/// <summary>
/// Public fields for one chest entry: ID, name, quality icon, crystal and Dimensity ranges,
/// NeedStar, Property, geren_time, gradegroup.
/// </summary>
public class ChestRewardConfig{
    public int id;
    public string Chest_quality_icon;
    public int Crystal_max;
    public int Crystal_min;
    public int Dimensity_max;
    public int Dimensity_min;
    public int NeedStar;
    public int Property;
    public int geren_time;
    public string Chest_name;
    public int gradegroup;

}
