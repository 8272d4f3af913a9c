/*
 * Decodes the id, a PlayerID int and a Content string, read in that order from one ByteBuffer.
 */
namespace ProtoLib
{
    public class S2CMsgRoomChatNotify : ProtoBase
    {
        public int PlayerID;
        public string Content;
        public S2CMsgRoomChatNotify()
            : base((int)MessageID.S2C_ROOM_CHAT_NOTIFY)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            Content = byteBuf.ReadString();
        }
    }

}
