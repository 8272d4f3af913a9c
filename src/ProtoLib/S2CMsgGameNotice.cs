/*
 * Decodes a fixed three-int payload, the message id, PlayerID and NoticeID, read in that order
 * from one ByteBuffer.
 */
namespace ProtoLib
{
    public class S2CMsgGameNotice : ProtoBase
    {
        public int PlayerID;
        public int NoticeID;
        public S2CMsgGameNotice()
            : base((int)MessageID.S2C_GAME_NOTICE)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);
            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            NoticeID = byteBuf.ReadInt();
        }
    }
}
