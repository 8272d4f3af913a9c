namespace ProtoLib
{
    // A player lost his last cell; KillerID is the id of the cell that ate it.
    public class S2CMsgPlayerDead : ProtoBase
    {
        public int PlayerID;
        public int KillerID;

        public S2CMsgPlayerDead()
            : base((int)MessageID.S2C_PLAYER_DEAD)
        {
        }

        /// <summary>
        /// Three int32 values, 12 bytes in all, matching the Allocate(12) in Serialize.
        /// </summary>
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            // KillerID holds the eating cell's id, not a player id.
            KillerID = byteBuf.ReadInt();
        }

        public override byte[] Serialize()
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(12);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(PlayerID);
            byteBuf.WriteInt(KillerID);
            return byteBuf.ToArray();
        }
    }
}
