/*
 * Frames leaving a team as 8 bytes, MsgID followed by the captain's LeaderID; a frame shorter than
 * 8 bytes makes Deserialize throw EndOfStreamException.
 */
namespace ProtoLib
{
    // Leaves the team of the captain LeaderID.
    public class C2SLeaveGame : ProtoBase
    {
        public int LeaderID;

        public C2SLeaveGame()
            : base((int)MessageID.C2S_LEAVE_GAME)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            LeaderID = byteBuf.ReadInt();
        }

        public override byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(8);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(LeaderID);
            return byteBuf.ToArray();
        }
    }
}
