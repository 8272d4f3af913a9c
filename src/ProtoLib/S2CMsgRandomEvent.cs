/*
 * Decodes a fixed payload of the id and then four ints: EventID, EventParam, TimeLeft and, last on
 * the wire, Type.
 */
namespace ProtoLib
{
    public class S2CMsgRandomEvent : ProtoBase
    {

        public int EventID;
        public int EventParam;
        public int TimeLeft;
        public int Type;
        public S2CMsgRandomEvent()
            : base((int)MessageID.S2C_RANDOM_EVENT)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();

            EventID = byteBuf.ReadInt();
            EventParam = byteBuf.ReadInt();
            TimeLeft = byteBuf.ReadInt();

            Type = byteBuf.ReadInt();
        }
    }
}
