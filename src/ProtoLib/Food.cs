namespace ProtoLib
{
    // A food on the map, or a battle item lying on the map (Type = item id, TimeLeft in ms).
    public class Food : GameUnit
    {
        public int Weight;
        public int Type;
        public int TimeLeft;

        public override void Read(ByteBuffer byteBuf)
        {
            // After the GameUnit part come Weight, Type and TimeLeft, 12 bytes more.
            base.Read(byteBuf);
            Weight = byteBuf.ReadInt();
            Type = byteBuf.ReadInt();
            // An int of milliseconds holds at most about 24.8 days.
            TimeLeft = byteBuf.ReadInt();
        }

        public override void Write(ByteBuffer byteBuf)
        {
            base.Write(byteBuf);
            byteBuf.WriteInt(Weight);
            byteBuf.WriteInt(Type);
            byteBuf.WriteInt(TimeLeft);
        }
    }
}
