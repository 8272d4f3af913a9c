/// <summary>
/// Holds one head's ID and file name; a new instance starts with 1000 and "bird" until the setters
/// change them.
/// </summary>
public class HeadConfig
{
    private int m_nHeadID;
    private string m_sHeadFileName;

    public HeadConfig()
    {
        init();
    }

    private void init()
    {
        m_nHeadID = 1000;
        m_sHeadFileName = "bird";
    }

    //Property ： HeadID
    public int HeadID
    {
        get { return m_nHeadID; }
        set { m_nHeadID = value; }
    }

    //Property : HeadFileName
    public string HeadFileName
    {
        get { return m_sHeadFileName; }
        set { m_sHeadFileName = value; }
    }
}
