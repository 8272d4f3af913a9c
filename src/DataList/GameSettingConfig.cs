/// <summary>
/// Holds the login server address, the port and a version string as plain get/set properties. The
/// constructor sets both strings to empty and the port to 0, so unset values read as empty or zero
/// rather than null. No setter checks the address, port range or version format.
/// </summary>
public class GameSettingConfig
{
    private string  m_sLoginServerIP;
    private int     m_nLoginServerPort;
    private string  m_sVersionNumber;

    public GameSettingConfig()
    {
        init();
    }

    private void init()
    {
        m_sLoginServerIP = string.Empty;
        m_nLoginServerPort = 0;
        m_sVersionNumber = string.Empty;
    }

    public string LoginServerIP
    {
        get
        {
            return m_sLoginServerIP;
        }
        set
        {
            m_sLoginServerIP = value;
        }
    }

    public int LoginServerPort
    {
        get
        {
            return m_nLoginServerPort;
        }
        set
        {
            m_nLoginServerPort = value;
        }
    }

    public string VersionNumber
    {
        get
        {
            return m_sVersionNumber;
        }
        set
        {
            m_sVersionNumber = value;
        }
    }
}
