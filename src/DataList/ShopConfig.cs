/*
 * Holds one shop entry: store ID, product ID string, sale as a float, an int type, image, two int
 * values and a description. The constructor's init sets every field to zero or an empty string.
 * Type is stored as a plain int, so comparing it with SHOP_STORE_TYPE needs a cast, and nothing
 * limits it to the enum's values.
 */
using UnityEngine;

public class ShopConfig
{
    private int m_nShopStoreID;
    private string m_sProductID;
    /// <summary>
    /// Starts at 0.0f, and the setter stores any float without range checks.
    /// </summary>
    private float m_fSale;
    private int m_nType;
    private string m_sImage;
    private int m_nValue1;
    private int m_nValue2;
    private string m_sDes;

    public enum SHOP_STORE_TYPE
    {
        SST_GOLD = 1,     // 水晶
        SST_DIAMOND = 2,     // 钻石
        SST_MAX = 2,     // 类型最大值
    };

    public ShopConfig()
    {
        init();
    }

    private void init()
    {
        m_nShopStoreID = 0;
        m_sProductID = string.Empty;
        m_fSale = 0.0f;
        m_nType = 0;
        m_sImage = string.Empty;
        m_nValue1 = 0;
        m_nValue2 = 0;
        m_sDes = string.Empty;
    }

    //m_nShopStoreID
    public int ShopStoreID
    {
        get { return m_nShopStoreID; }
        set { m_nShopStoreID = value; }
    }

    //m_sProductID
    public string ProductID
    {
        get { return m_sProductID; }
        set { m_sProductID = value; }
    }

    //m_fSale
    public float Sale
    {
        get { return m_fSale; }
        set { m_fSale = value; }
    }

    //m_nType
    public int Type
    {
        get { return m_nType; }
        set { m_nType = value; }
    }

    //m_sImage
    public string Image
    {
        get { return m_sImage; }
        set { m_sImage = value; }
    }

    //m_nValue1
    public int Value1
    {
        get { return m_nValue1; }
        set { m_nValue1 = value; }
    }

    //m_nValue2
    public int Value2
    {
        get { return m_nValue2; }
        set { m_nValue2 = value; }
    }

    //m_sDes
    public string Des
    {
        get { return m_sDes; }
        set { m_sDes = value; }

    }

}
