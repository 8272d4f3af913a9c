/*
 * Decodes id and PlayerID, then a Name string, then Head and Frame ints. The string sits between
 * ints, so the read order must match the sender's.
 */
namespace ProtoLib
{
    public class S2CMsgInviteGame : ProtoBase
    {
        public int PlayerID;
        public string Name;
        public int Head;
        public int Frame;
        public S2CMsgInviteGame() : base((int)MessageID.S2C_INVITE_GAME) { }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            Name = byteBuf.ReadString();
            Head = byteBuf.ReadInt();
            Frame = byteBuf.ReadInt();
        }
    }

}
