/*
 * Decodes three ints, id, RoomID and LimitPlayer, then the InviterName and RoomName strings. The
 * strings come last, so the ints must be read first.
 */
namespace ProtoLib
{
    public class S2CMsgRoomInvite : ProtoBase
    {
        public int RoomID;
        public int LimitPlayer;
        public string InviterName;
        public string RoomName;
        public S2CMsgRoomInvite()
            : base((int)MessageID.S2C_ROOM_INVITE)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            RoomID = byteBuf.ReadInt();
            LimitPlayer = byteBuf.ReadInt();
            InviterName = byteBuf.ReadString();
            RoomName = byteBuf.ReadString();
        }
    }
}
