namespace ProtoLib
{
    // Asks to be reborn after death.
    public class C2SPlayerRespawn : ProtoBase
    {
        /// <summary>
        /// Adds no fields and overrides nothing, so ProtoBase alone decides the frame.
        /// </summary>
        public C2SPlayerRespawn()
            : base((int)MessageID.C2S_PLAYER_RESPAWN)
        {
        }
    }
}
