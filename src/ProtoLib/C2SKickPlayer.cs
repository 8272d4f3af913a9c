/*
 * Frames the captain's kick request as 8 bytes, MsgID then the kicked player's id, both big-endian
 * ints; Deserialize reads them back in the same order.
 */
namespace ProtoLib
{
    // The captain puts a player out of the team.
    public class C2SKickPlayer : ProtoBase
    {
        public int PlayerID;

        public C2SKickPlayer()
            : base((int)MessageID.C2S_KICK_PLAYER)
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
