namespace ProtoLib
{
    // A food ball fired by a cell (CellID = the shooter).
    public class BulletFood : GameUnit
    {
        public int CellID;

        public override void Read(ByteBuffer byteBuf)
        {
            // GameUnit fields first, then CellID; Write keeps the same order.
            base.Read(byteBuf);
            CellID = byteBuf.ReadInt();
        }

        public override void Write(ByteBuffer byteBuf)
        {
            base.Write(byteBuf);
            byteBuf.WriteInt(CellID);
        }
    }
}
