/// <summary>
/// Holds one battle effect's id, count, descriptions, sound and type.
/// </summary>
public class BattleEffectConfig
{
    public int id;
    public int count;
    public string desc;
    public string public_desc;
    public string sound;
    public int type;
}
