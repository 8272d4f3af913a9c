/*
 * Decodes the id, a PlayerID int and the content string, read in that order. The field name
 * content is lower case.
 */
namespace ProtoLib
{
    public class S2CMsgGameChat : ProtoBase
    {
        public int PlayerID;
        public string content;
        public S2CMsgGameChat()
            : base((int)MessageID.S2C_GAME_CHAT)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);
            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            content = byteBuf.ReadString();
        }
    }
}
