/*
 * Frames the chat-socket bind as MsgID, PlayerID and Session, the session as a 2-byte length plus
 * UTF-8. The 40-byte starting size is only a hint: ByteBuffer grows for longer sessions, and a
 * null Session goes out as empty.
 */
namespace ProtoLib
{
    // Binds the chat socket to the signed-in player.
    public class C2SBind : ProtoBase
    {
        public int PlayerID;
        public string Session;

        public C2SBind()
            : base((int)MessageID.C2S_BIND)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            Session = byteBuf.ReadString();
        }

        public override byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(40);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(PlayerID);
            byteBuf.WriteString(Session);
            return byteBuf.ToArray();
        }
    }
}
