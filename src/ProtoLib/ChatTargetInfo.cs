/*
 * Holds one private-chat partner: id, name, head icon, border and last-message time.
 */
namespace ProtoLib
{
    /// <summary>
    /// 私聊对象
    /// </summary>
    public class ChatTargetInfo
    {
        public int ID;
        public string Name;
        public int HeadIcon;
        public int Border;
        public long time;           // 最后一条消息的时间(毫秒)
    }
}
