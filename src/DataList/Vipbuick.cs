/// <summary>
/// Public fields for one entry: content text, ID, pet, two skins and several amount and add values.
/// </summary>
public class VipObbelorConfig
{
    public string Content;
    public int Crystal;
    public int Dimensity;
    public int IB_Dimensity_add;
    public int IB_ticket_add;
    public int Id;
    public int Pet;
    public int RD_Crystal_add;
    public int RD_Dimensity_add;
    public int Skin_1;
    public int Skin_2;
    public int Star_add;
}
