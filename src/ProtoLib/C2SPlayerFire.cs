/*
 * Frames a fire request as 12 bytes: MsgID, then TargetX and TargetY as big-endian IEEE floats.
 * The target goes out in server coordinates unchanged, and Deserialize reads the three values back
 * in the same order.
 */
namespace ProtoLib
{
    // Fires a food ball toward the target (server coordinates).
    public class C2SPlayerFire : ProtoBase
    {
        public float TargetX;
        public float TargetY;

        public C2SPlayerFire()
            : base((int)MessageID.C2S_PLAYER_FIRE)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            TargetX = byteBuf.ReadFloat();
            TargetY = byteBuf.ReadFloat();
        }

        public override byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(12);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteFloat(TargetX);
            byteBuf.WriteFloat(TargetY);
            return byteBuf.ToArray();
        }
    }
}
