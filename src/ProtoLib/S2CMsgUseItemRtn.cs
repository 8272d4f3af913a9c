/*
 * Decodes a fixed layout: four ints, six floats for three bomb positions, two ints and two floats.
 * Every field is read whatever the item, so all slots always occupy the stream.
 */
namespace ProtoLib
{
    public class S2CMsgUseItemRtn : ProtoBase
    {
        public int PlayerID;
        public int ItemID;
        public int Index;           // 种类
        public float[][] BombPos;

        public int RocketTarget;

        public int RocketID;
        public float TargetX;
        public float TargetY;

        public S2CMsgUseItemRtn()
            : base((int)MessageID.S2C_USE_ITEM_RTN)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            PlayerID = byteBuf.ReadInt();
            ItemID = byteBuf.ReadInt();
            Index = byteBuf.ReadInt();
            // BombPos always becomes three x,y pairs, filled in row order: [0][0], then [0][1],
            // and so on.
            BombPos = new float[3][];
            BombPos[0] = new float[2] { 0f, 0f };
            BombPos[1] = new float[2] { 0f, 0f };
            BombPos[2] = new float[2] { 0f, 0f };
            BombPos[0][0] = byteBuf.ReadFloat();
            BombPos[0][1] = byteBuf.ReadFloat();
            BombPos[1][0] = byteBuf.ReadFloat();
            BombPos[1][1] = byteBuf.ReadFloat();
            BombPos[2][0] = byteBuf.ReadFloat();
            BombPos[2][1] = byteBuf.ReadFloat();

            // The rocket fields follow the bomb floats: RocketTarget, RocketID, then the TargetX
            // and TargetY floats.
            RocketTarget = byteBuf.ReadInt();

            RocketID = byteBuf.ReadInt();
            TargetX = byteBuf.ReadFloat();
            TargetY = byteBuf.ReadFloat();
        }
    }
}
