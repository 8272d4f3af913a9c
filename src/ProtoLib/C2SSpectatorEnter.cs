/*
 * Frames a spectator's entry as 12 bytes: MsgID, RoomID and TargetID in that order, each a
 * big-endian int; a frame shorter than 12 bytes makes Deserialize throw EndOfStreamException.
 */
namespace ProtoLib
{
    // Enters a battle room as a spectator (TargetID 0 = any player).
    public class C2SSpectatorEnter : ProtoBase
    {
        public int RoomID;
        public int TargetID;

        public C2SSpectatorEnter()
            : base((int)MessageID.C2S_SPECTATOR_ENTER)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            RoomID = byteBuf.ReadInt();
            TargetID = byteBuf.ReadInt();
        }

        public override byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(12);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(RoomID);
            byteBuf.WriteInt(TargetID);
            return byteBuf.ToArray();
        }
    }
}
