/*
 * Frames a private chat line as MsgID, the friend's PlayerID and Content as length-prefixed UTF-8;
 * the buffer grows past its 40 initial bytes as needed, and Content over 65535 UTF-8 bytes makes
 * Serialize throw ArgumentException.
 */
namespace ProtoLib
{
    // A private chat line to a friend.
    public class C2SFriendChat : ProtoBase
    {
        public int PlayerID;
        public string Content;

        public C2SFriendChat()
            : base((int)MessageID.C2S_FRIEND_CHAT)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            Content = byteBuf.ReadString();
        }

        public override byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(40);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(PlayerID);
            byteBuf.WriteString(Content);
            return byteBuf.ToArray();
        }
    }
}
