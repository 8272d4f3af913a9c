/*
 * Frames a spectator's switch as 8 bytes, MsgID then TargetID, both big-endian; Deserialize takes
 * the id from the frame rather than keeping the one set by the constructor.
 */
namespace ProtoLib
{
    // A spectator switches to watching player TargetID.
    public class C2SSwitchWatcher : ProtoBase
    {
        public int TargetID;

        public C2SSwitchWatcher()
            : base((int)MessageID.C2S_SWITCH_WATCHER)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            TargetID = byteBuf.ReadInt();
        }

        public override byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(8);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(TargetID);
            return byteBuf.ToArray();
        }
    }
}
