/*
 * Decodes a two-int payload, the message id and then a Reason code, reading them in that order
 * from one ByteBuffer.
 */
namespace ProtoLib
{
    public class S2CMsgAcceptFail : ProtoBase
    {
        public int Reason;
        public S2CMsgAcceptFail()
            : base((int)MessageID.S2C_ACCEPTFAIL)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            Reason = byteBuf.ReadInt();
        }
    }

}
