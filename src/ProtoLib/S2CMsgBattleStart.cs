/*
 * Decodes a payload of the id int followed by one string stored in BattleUrl. The sender must
 * write these in the same order.
 */
namespace ProtoLib
{
    public class S2CMsgBattleStart : ProtoBase
    {
        public string BattleUrl;
        public S2CMsgBattleStart()
            : base((int)MessageID.S2C_BATTLE_START)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            BattleUrl = byteBuf.ReadString();
        }
    }

}
