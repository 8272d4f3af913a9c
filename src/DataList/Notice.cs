/// <summary>
/// Public fields pairing a number with a description text for one notice.
/// </summary>
public class NoticeConfig
{   
    
    public int number;
    public string description;
}
