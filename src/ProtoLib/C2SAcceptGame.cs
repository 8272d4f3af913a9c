/*
 * Frames the team-accept request as two big-endian ints, MsgID then PlayerID, 8 bytes in all;
 * Deserialize reads them back in that order and overwrites MsgID with whatever id the frame
 * carries.
 */
namespace ProtoLib
{
    // Accepts the team invitation of the captain PlayerID.
    public class C2SAcceptGame : ProtoBase
    {
        public int PlayerID;

        public C2SAcceptGame()
            : base((int)MessageID.C2S_ACCEPT_GAME)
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
