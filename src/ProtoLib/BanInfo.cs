/*
 * Holds one blocked player's id, name, icon, border and block time.
 */
namespace ProtoLib
{
    /// <summary>
    /// 黑名单中的一项
    /// </summary>
    public class BanInfo
    {
        public int ID;
        public string Name;
        public int Icon;
        public int Border;
        public long Bantime;        // 拉黑的时间(毫秒)
    }
}
