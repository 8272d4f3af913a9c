/*
 * Frames a room chat line as MsgID and content as a 2-byte length plus UTF-8; a null content is
 * sent as empty and comes back as an empty string.
 */
namespace ProtoLib
{
    // A chat line to the match room.
    public class C2SRoomChat : ProtoBase
    {
        public string content;

        public C2SRoomChat()
            : base((int)MessageID.C2S_ROOM_CHAT)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            content = byteBuf.ReadString();
        }

        public override byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(36);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteString(content);
            return byteBuf.ToArray();
        }
    }
}
