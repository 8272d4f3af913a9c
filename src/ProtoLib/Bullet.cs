/*
 * Reads and writes a bullet as the GameUnit fields followed by CellID, oldx, oldy, Speed and
 * Direction, so Read and Write must keep the same order.
 */
namespace ProtoLib
{
    // A flying bullet (or rocket); Direction in radians, Speed in units per second.
    public class Bullet : GameUnit
    {
        public int CellID;
        public float oldx;
        public float oldy;
        public float Speed;
        public float Direction;

        /// <summary>
        /// Calls base first because the shared unit fields come first in the frame; a frame that is
        /// too short makes ByteBuffer throw EndOfStreamException.
        /// </summary>
        public override void Read(ByteBuffer byteBuf)
        {
            base.Read(byteBuf);
            CellID = byteBuf.ReadInt();
            oldx = byteBuf.ReadFloat();
            oldy = byteBuf.ReadFloat();
            Speed = byteBuf.ReadFloat();
            Direction = byteBuf.ReadFloat();
        }

        public override void Write(ByteBuffer byteBuf)
        {
            base.Write(byteBuf);
            byteBuf.WriteInt(CellID);
            byteBuf.WriteFloat(oldx);
            byteBuf.WriteFloat(oldy);
            byteBuf.WriteFloat(Speed);
            byteBuf.WriteFloat(Direction);
        }
    }
}
