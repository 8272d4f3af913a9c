/*
 * Frames the battle-enter request as MsgID and PlayerID, 8 bytes in all, matching the pre-sized
 * buffer so Serialize never has to grow it.
 */
namespace ProtoLib
{
    // First message on the battle socket: the player enters the battle.
    public class C2SPlayerEnter : ProtoBase
    {
        public int PlayerID;

        public C2SPlayerEnter()
            : base((int)MessageID.C2S_PLAYER_ENTER)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
        }

        public override byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(8);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(PlayerID);
            return byteBuf.ToArray();
        }
    }
}
