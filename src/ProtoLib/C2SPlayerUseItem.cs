/*
 * Frames an item use as 12 bytes: MsgID, then ItemID, then the slot Index, all big-endian ints.
 * Swapping ItemID and Index in one method but not the other would mix up the two fields.
 */
namespace ProtoLib
{
    // Uses the battle item ItemID of slot Index.
    public class C2SPlayerUseItem : ProtoBase
    {
        public int ItemID;
        public int Index;

        public C2SPlayerUseItem()
            : base((int)MessageID.C2S_PLAYER_USE_ITEM)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            ItemID = byteBuf.ReadInt();
            Index = byteBuf.ReadInt();
        }

        public override byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(12);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(ItemID);
            byteBuf.WriteInt(Index);
            return byteBuf.ToArray();
        }
    }
}
