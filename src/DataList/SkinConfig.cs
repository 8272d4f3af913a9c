/// <summary>
/// Holds one skin's ID, model name, diamond price, display name and icon behind plain get/set
/// properties.
/// </summary>
public class SkinConfig
{
    //皮肤ID
    private int m_nSkinID;
    //皮肤model
    private string m_sModelName;
    //皮肤需要的钻石数
    private int m_nMoney;
    //皮肤名
    private string m_sSkinName;
    //皮肤图片
    private string m_sSkinIcon;

    public SkinConfig()
    {
        init();
    }

    /// <summary>
    /// Runs from the constructor: every field starts at 0 or an empty string, so no string property
    /// reads null until a setter assigns null.
    /// </summary>
    private void init()
    {
        m_nSkinID = 0;
        m_sModelName = string.Empty;
        m_nMoney = 0;
        m_sSkinName = string.Empty;
        m_sSkinIcon = string.Empty;
    }

    //m_nSkinID
    public int SkinID
    {
        get { return m_nSkinID; }
        set { m_nSkinID = value; }
    }

    //m_sModelName
    public string ModelName
    {
        get { return m_sModelName; }
        set { m_sModelName = value; }
    }

    //m_nMoney
    public int Money
    {
        get { return m_nMoney; }
        set { m_nMoney = value; }
    }

    //m_sSkinName
    public string SkinName
    {
        get { return m_sSkinName; }
        set { m_sSkinName = value; }
    }

    //m_sSkinIcon
    public string SkinIcon
    {
        get { return m_sSkinIcon; }
        set { m_sSkinIcon = value; }
    }

}
