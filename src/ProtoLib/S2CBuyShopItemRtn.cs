/*
 * Reply type adding three int fields to HttpRtnBase, with no parsing code.
 */
namespace ProtoLib
{
    public class S2CBuyShopItemRtn : HttpRtnBase
    {
        public int Diamond;
        public int ID;
        public int Time;
    }
}
