namespace ProtoLib
{
    // Keep-alive of the chat socket.
    public class C2SMsgPing : ProtoBase
    {
        /// <summary>
        /// Adds no fields and overrides nothing, so ProtoBase alone decides the frame.
        /// </summary>
        public C2SMsgPing()
            : base((int)MessageID.C2S_PING)
        {
        }
    }
}
