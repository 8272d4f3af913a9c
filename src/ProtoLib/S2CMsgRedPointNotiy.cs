/*
 * Decodes a three-int payload, the id, Type and beAttentionNum, read in that order from one
 * ByteBuffer.
 */
namespace ProtoLib
{
    public class S2CMsgRedPointNotiy : ProtoBase
    {
        public int Type;
        public int beAttentionNum;
        public S2CMsgRedPointNotiy()
            : base((int)MessageID.S2C_RED_POINT_NOTIFY)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            Type = byteBuf.ReadInt();
            beAttentionNum = byteBuf.ReadInt();
        }
    }

}
