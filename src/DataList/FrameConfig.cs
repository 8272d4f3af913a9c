/// <summary>
/// Holds one frame's ID and file name; a new instance starts with 2000 and "headframe01" until the
/// setters change them.
/// </summary>
public class FrameConfig
{
    private int m_nFrameID;
    private string m_sFrameFileName;

    public FrameConfig()
    {
        init();
    }

    private void init()
    {
        m_nFrameID = 2000;
        m_sFrameFileName = "headframe01";
    }

    //Property ： FrameID
    public int FrameID
    {
        get { return m_nFrameID; }
        set { m_nFrameID = value; }
    }

    //Property : FrameFileName
    public string FrameFileName
    {
        get { return m_sFrameFileName; }
        set { m_sFrameFileName = value; }
    }
}
