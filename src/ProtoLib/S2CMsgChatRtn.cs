/*
 * Decodes a reply laid out as id, Result, TargetID and then the Content string. Deserialize reads
 * them in that order from one ByteBuffer, so the sender must write the same sequence.
 */
namespace ProtoLib
{
    public class S2CMsgChatRtn : ProtoBase
    {
        public int Result;
        public int TargetID;
        public string Content;
        public S2CMsgChatRtn()
            : base((int)MessageID.S2C_CHAT_RTN)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            Result = byteBuf.ReadInt();
            TargetID = byteBuf.ReadInt();
            Content = byteBuf.ReadString();
        }
    }

}
