namespace ProtoLib
{
    // Base of every socket message: a frame is the int32 message id, then the fields.
    public class ProtoBase
    {
        public int MsgID;

        public ProtoBase(int msgId)
        {
            MsgID = msgId;
        }

        /// <summary>
        /// Reads only the leading message id. Subclasses override this and read the id again
        /// themselves before their own fields.
        /// </summary>
        public virtual void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);
            MsgID = byteBuf.ReadInt();
        }

        public virtual byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(4);
            byteBuf.WriteInt(MsgID);
            return byteBuf.ToArray();
        }
    }
}
