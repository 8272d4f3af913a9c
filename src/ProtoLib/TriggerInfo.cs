namespace ProtoLib
{
    // A trap or scene item (TriggerID = its virus id) set off by a cell; TimeLeft in ms.
    public class TriggerInfo
    {
        public int TriggerID;
        public int TargetCellID;
        public int TimeLeft;

        /// <summary>
        /// Three int32 values, 12 bytes. The order must match Write.
        /// </summary>
        public void Read(ByteBuffer byteBuf)
        {
            TriggerID = byteBuf.ReadInt();
            TargetCellID = byteBuf.ReadInt();
            TimeLeft = byteBuf.ReadInt();
        }

        public void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(TriggerID);
            byteBuf.WriteInt(TargetCellID);
            byteBuf.WriteInt(TimeLeft);
        }
    }
}
