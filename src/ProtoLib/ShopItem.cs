namespace ProtoLib
{
    /// <summary>
    /// 商店中的光环, 轨迹, 子弹
    /// </summary>
    public class ShopItem
    {
        public int Id;
        public string Name;
        public string Icon;
        public string Effect;
        public int Type;            // ShopItemType
        public int CostType;        // EResourceType
        public int Price;
        /// <summary>
        /// 64-bit, unlike the other numeric fields, so the wire size differs if this is ever
        /// serialized.
        /// </summary>
        public long Time;           // 有效时间
    }
}
