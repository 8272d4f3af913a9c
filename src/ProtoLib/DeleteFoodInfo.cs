namespace ProtoLib
{
    // A food or battle item removed from the map; CellID = the cell that ate it (0 = it expired).
    public class DeleteFoodInfo
    {
        public int FoodID;
        public int CellID;

        public void Read(ByteBuffer byteBuf)
        {
            // 8 bytes: FoodID, then CellID; Write keeps the same order.
            FoodID = byteBuf.ReadInt();
            CellID = byteBuf.ReadInt();
        }

        public void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(FoodID);
            byteBuf.WriteInt(CellID);
        }
    }
}
