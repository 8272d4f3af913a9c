namespace ProtoLib
{
    // The battle scene is loaded.
    public class C2SPlayerReady : ProtoBase
    {
        /// <summary>
        /// Adds no fields and overrides nothing, so ProtoBase alone decides the frame.
        /// </summary>
        public C2SPlayerReady()
            : base((int)MessageID.C2S_PLAYER_READY)
        {
        }
    }
}
