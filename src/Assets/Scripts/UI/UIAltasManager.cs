/*
 * A lazily created singleton loads five shared atlases from "Atlas/" on first access. It maps an
 * item id to an atlas, a sprite name and a display name by checking which StaticInt range the id
 * falls in.
 */
using UnityEngine;

/// <summary>
/// 公用图集, 以及按物品ID取图集, 图标和名字
/// </summary>
public class UIAltasManager
{
    private const string m_sAtlasPath = "Atlas/";

    public UIAtlas image_new;       // 金币, 钻石等通用图标
    public UIAtlas image_pet;       // 召唤兽和皮肤
    public UIAtlas image_head;      // 头像
    public UIAtlas image_frame;     // 头像框
    public UIAtlas image_shopIcon;  // 商店物品和消耗品

    private static UIAltasManager m_Share = null;
    public static UIAltasManager Share
    {
        get
        {
            if (m_Share == null)
            {
                m_Share = new UIAltasManager();
                m_Share.Init();
            }
            return m_Share;
        }
    }

    private void Init()
    {
        // An atlas whose prefab is missing leaves its field null, and ResManager logs a warning
        // for it.
        image_new = LoadAtlas("image_new");
        image_pet = LoadAtlas("image_pet");
        image_head = LoadAtlas("image_head");
        image_frame = LoadAtlas("image_frame");
        image_shopIcon = LoadAtlas("image_shopIcon");
    }

    private UIAtlas LoadAtlas(string name)
    {
        GameObject prefab = ResManager.LoadRes<GameObject>(m_sAtlasPath + name);
        if (prefab == null)
        {
            return null;
        }
        return prefab.GetComponent<UIAtlas>();
    }

    public UIAtlas getTemplateAtlasName(int id)
    {
        // With the StaticInt values, 15000 gives image_pet, 25000 gives image_head and 35000 gives
        // image_frame. Ids from 40000 up and ids below 10000 all give image_shopIcon.
        if (id >= StaticInt.PetID && id < StaticInt.HeadID)
        {
            return image_pet;
        }
        else if (id >= StaticInt.HeadID && id < StaticInt.FrameID)
        {
            return image_head;
        }
        else if (id >= StaticInt.FrameID && id < StaticInt.propID)
        {
            return image_frame;
        }
        return image_shopIcon;
    }

    public string GetTemplateSpriteName(int id)
    {
        ConfigInfoManager cfg = ConfigInfoManager.CfgInfoMgr;
        string spriteName = string.Empty;

        if (id >= StaticInt.PetID && id < StaticInt.HeadID)
        {
            spriteName = cfg.GetPetIcon(id);
            // A pet-range id with an empty pet icon is looked up again as a skin, so pets and
            // skins share 10000-19999.
            if (spriteName == string.Empty)
            {
                spriteName = cfg.GetSkinIconName(id);
            }
        }
        else if (id >= StaticInt.HeadID && id < StaticInt.FrameID)
        {
            spriteName = cfg.GetHeadIconName(id);
        }
        else if (id >= StaticInt.FrameID && id < StaticInt.propID)
        {
            spriteName = cfg.GetFrameIconName(id);
        }
        else if (id >= StaticInt.propID && id < StaticInt.item2ID)
        {
            spriteName = cfg.GetPropIcon(id);
        }
        else if (id >= StaticInt.item2ID && id < StaticInt.item2ID + 10000)
        {
            spriteName = cfg.GetExpendItemIconName(id);
        }
        else if (id < StaticInt.PetID)
        {
            ItemConfig itemconfig = cfg.GetItemConfig(id);
            if (itemconfig != null)
            {
                spriteName = itemconfig.Icon;
            }
        }
        return spriteName;
    }

    public string GetTemplateName(int id)
    {
        ConfigInfoManager cfg = ConfigInfoManager.CfgInfoMgr;
        string name = string.Empty;

        // There is no head or frame branch here, so ids 20000-39999 return string.Empty.
        if (id >= StaticInt.PetID && id < StaticInt.HeadID)
        {
            name = cfg.GetPetName(id);
            if (string.IsNullOrEmpty(name))
            {
                name = cfg.GetSkinName(id);
            }
        }
        else if (id >= StaticInt.propID && id < StaticInt.item2ID)
        {
            // The ContainsKey check keeps the indexer from throwing on an unknown prop id, which
            // then returns string.Empty.
            if (cfg.m_PropInfo.ContainsKey(id))
            {
                name = cfg.m_PropInfo[id].propName;
            }
        }
        else if (id >= StaticInt.item2ID && id < StaticInt.item2ID + 10000)
        {
            name = cfg.GetExpendItemName(id);
        }
        else if (id < StaticInt.PetID)
        {
            ItemConfig itemconfig = cfg.GetItemConfig(id);
            if (itemconfig != null)
            {
                name = itemconfig.Name;
            }
        }
        return name;
    }
}
