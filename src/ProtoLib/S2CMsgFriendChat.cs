/*
 * Decodes a payload of four ints, a long and two strings. Deserialize reads id, PlayerID, Head,
 * Frame, Time, Name and Content strictly in that order.
 */
namespace ProtoLib
{
    public class S2CMsgFriendChat : ProtoBase
    {
        public int PlayerID;
        public int Head;
        public int Frame;
        public long Time;
        public string Name;
        public string Content;
        public S2CMsgFriendChat()
            : base((int)MessageID.S2C_FRIEND_CHAT)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            Head = byteBuf.ReadInt();
            Frame = byteBuf.ReadInt();
            // Time is the only 64-bit field here; reading it as an int would misplace both strings
            // after it.
            Time = byteBuf.ReadLong();
            Name = byteBuf.ReadString();
            Content = byteBuf.ReadString();
        }
    }

}
