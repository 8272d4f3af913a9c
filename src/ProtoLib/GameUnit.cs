/*
 * Reads and writes the shared fields of a map object, ID, x, y, Radius and Class, 20 bytes;
 * Bullet, BulletFood and Food call base first and append their own fields after these.
 */
namespace ProtoLib
{
    // Something on the battle map (server coordinates).
    public class GameUnit
    {
        public int ID;
        public float x;
        public float y;
        public float Radius;
        public int Class;

        public virtual void Read(ByteBuffer byteBuf)
        {
            ID = byteBuf.ReadInt();
            x = byteBuf.ReadFloat();
            y = byteBuf.ReadFloat();
            Radius = byteBuf.ReadFloat();
            Class = byteBuf.ReadInt();
        }

        public virtual void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(ID);
            byteBuf.WriteFloat(x);
            byteBuf.WriteFloat(y);
            byteBuf.WriteFloat(Radius);
            byteBuf.WriteInt(Class);
        }
    }
}
