/*
 * Encodes and decodes the notice that a player left: exactly 8 bytes, the int32 MsgID followed by
 * the int32 PlayerID, which is why Serialize asks for 8.
 */
namespace ProtoLib
{
    // A player left the battle.
    public class S2CMsgPlayerExit : ProtoBase
    {
        public int PlayerID;

        public S2CMsgPlayerExit()
            : base((int)MessageID.S2C_PLAYER_EXIT)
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
