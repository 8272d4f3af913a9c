/*
 * Reply type with an int-to-long dictionary and two lists, none initialized, so each starts null.
 */
using System.Collections.Generic;

namespace ProtoLib
{
    public class S2CGetShopItemRtn : HttpRtnBase
    {
        public Dictionary<int, long> BuyItems;
        public List<ShopItem> ShopItems;
        public List<int> UsedItems;
    }
}
