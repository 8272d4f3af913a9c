/*
 * Runs the shop screen, where the player previews, buys and equips cosmetic items for the battle
 * pet, grouped into three tabs (ring, trace, ball) that map to the guanhuan, guiji and zidan item
 * types. On entry, Init builds the UI and GetShopList fetches the owned, equipped and sellable
 * items from the town server; the WWWGetList coroutine then sorts them into per-type lists, works
 * out which items are equipped, shows the default tab and builds its rows through InitItems.
 * Clicking a row previews the item on the 3D pet model without contacting the server, and the
 * confirm button on a row either sends a use request or opens a purchase dialog whose confirmation
 * sends a buy request. The static comefrom value switches the whole screen between a normal shop
 * mode and a "statepve" mode, which lists only reward items unlocked by grade and tracks its "new"
 * markers in PlayerPrefs instead of BattleStatus.allItemRewardID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using ProtoBuf;
using ProtoLib;

public class StateShop : SceneState
{
    /// <summary>
    /// Singleton handle set in Awake and OnEnter and cleared in OnLeave, so other states that read
    /// share get null while the shop is not active.
    /// </summary>
    protected static StateShop mShare;
    public static StateShop share
    {
        get
        {
            return mShare;
        }
    }

    /// <summary>
    /// Which tab is selected; none is the state before any tab has been opened and is the value
    /// ToOption compares against, so the first tab click always passes its guard.
    /// </summary>
    public enum OptionType
    {
        none,
        ring,
        trace,
        ball,
    }

    /// <summary>
    /// Paths appended to the town server host and port; getListUrl is fetched with GET, while the
    /// buy and use paths are sent an "id=N" body.
    /// </summary>
    string getListUrl = "/game/town/getshopitem";
    string buyitemUrl = "/game/town/buyshopitem";
    string useitemUrl = "/game/town/useshopitem";

    /// <summary>
    /// One WWW per request kind, kept in fields so the matching coroutine can yield on it and then
    /// read its error and text.
    /// </summary>
    WWW mWwwGetList;
    WWW mWwwBuyItem;
    WWW mWwwUseItem;

    /// <summary>
    /// Owned items: item id mapped to an expiry time in milliseconds, or -1, which the expiry
    /// checks skip so such entries are never dropped here. An id is owned exactly when it is a key
    /// here.
    /// </summary>
    Dictionary<int, long> mBuyItems = new Dictionary<int, long>();
    /// <summary>
    /// Ids of items currently equipped on the server side; WWWUseItem keeps at most one entry per
    /// category by removing the old one before adding the new one.
    /// </summary>
    List<int> mUsedItems = new List<int>();
    /// <summary>
    /// Every item the server sells, in server order; the per-type dictionaries below hold the same
    /// items (or RewardShopItem copies of reward items) split by category.
    /// </summary>
    List<ShopItem> mShopItems = new List<ShopItem>();
    /// <summary>
    /// Normal-mode rows per item type. Init creates lists for guanhuan, guiji, zidan and reward;
    /// the reward list holds RewardShopItem copies, which is why other methods cast its entries to
    /// RewardShopItem.
    /// </summary>
    Dictionary<int, List<ShopItem>> mTypeItems = new Dictionary<int, List<ShopItem>>();

    /// <summary>
    /// Reward item enriched with grade data: rwtype is the category the reward behaves as, group
    /// and grouporder give the sort order in the statepve tabs, and gradename and des are shown as
    /// the lock label and unlock description.
    /// </summary>
    public class RewardShopItem : ShopItem
    {
        public int rwtype;
        public int group;
        public int grouporder;
        public string gradename;
        public string des;
    }

    /// <summary>
    /// Statepve rows: reward items placed under the category given by their rwtype, sorted by group
    /// then grouporder; it has no reward key, only the three tab types.
    /// </summary>
    Dictionary<int, List<ShopItem>> mTypeItems4 = new Dictionary<int, List<ShopItem>>();

    OptionType mCurOptionType = OptionType.none;
    
    GameObject mRing;
    GameObject mTrace;
    GameObject mBall;
    GameObject redPotRingOn;
    GameObject redPotRingOff;
    GameObject redPotTraceOn;
    GameObject redPotTraceOff;
    GameObject redPotBulletOn;
    GameObject redPotBulletOff;

    GameObject mRingOff;
    GameObject mTraceOff;
    GameObject mBallOff;

    /// <summary>
    /// Row objects cloned from Template_Item for the open tab; they are destroyed and rebuilt every
    /// time InitItems runs, so nothing should keep references to them across tab switches.
    /// </summary>
    List<GameObject> mGideItems = new List<GameObject>();

    /// <summary>
    /// Currency of the item whose purchase dialog was last opened; set in OnShopItem and read again
    /// in WWWBuyItem to pick the right "not enough funds" message.
    /// </summary>
    int m_nCurrentType = (int)EResourceType.DIAMOND;

    GameObject m_objPetPanel = null;
    UILabel m_uiPetName = null;
    GameObject m_objPetModelPanel = null;
    GameObject m_objPetModel = null;
    GameObject m_objControlPanel = null;

    GameObject m_objHalo = null;
    GameObject m_objMove = null;
    GameObject m_objBullet = null;

    /// <summary>
    /// Cache of loaded effect prefabs keyed by their "Effects/..." resource path, so switching back
    /// to an effect already seen reuses the loaded prefab instead of loading it again.
    /// </summary>
    public Dictionary<string, GameObject> m_ModelDictionary = new Dictionary<string, GameObject>();

    /// <summary>
    /// Item ids currently shown on the pet model. Previewing a row changes these without telling
    /// the server; 0 means no item and makes the update methods fall back to a default effect.
    /// </summary>
    int m_nHaloID = 0;
    int m_nMoveID = 0;
    int m_nBulletID = 0;

    /// <summary>
    /// Snapshot of the equipped ids taken after the list loads and after each successful use;
    /// OnRollbackItem copies these back to undo any previews.
    /// </summary>
    int m_nOriHaloID = 0;
    int m_nOriMoveID = 0;
    int m_nOriBulletID = 0;

    /// <summary>
    /// Set by the caller before entering; "statepve" switches rows, red dots and the close button
    /// to the grade-reward mode, and OnBtnClose clears it on the way back.
    /// </summary>
    public static string comefrom = string.Empty;

    /// <summary>
    /// Tab to open once the list has loaded; the red-dot checks may overwrite it, and it is reset
    /// to none after being used.
    /// </summary>
    public static OptionType startoption = OptionType.none;

    /// <summary>
    /// Id of the item awaiting purchase confirmation; kept in a field because the dialog callback
    /// OnBuyItem takes no arguments.
    /// </summary>
    int toQuestId = 0;
    protected virtual void Awake()
    {
        mShare = this;
    }

    /// <summary>
    /// CreateUI must run before Init, because Init looks up every button and panel under mUIRoot,
    /// which CreateUIRoot creates.
    /// </summary>
    public override void OnEnter()
    {
        mShare = this;
        CreateUI();
        Init();
    }

    /// <summary>
    /// Besides forwarding to current when one is set, the per-frame update counts down item times
    /// and moves the preview bullet.
    /// </summary>
    public override void OnUpdate()
    {
        if (current != null)
            current.OnUpdate();
        UpdateItemTime();
        updateBulletAnimation();
    }

    public override void OnLeave()
    {
        mShare = null;
        base.OnLeave();
    }

    /// <summary>
    /// Switches the tab buttons by first setting all three to their off look and then turning on
    /// only the chosen one, so exactly one tab appears selected; with none, all three stay off.
    /// Returns at once if the tab is already selected.
    /// </summary>
    void ToOption(OptionType Type)
    {
        if (mCurOptionType == Type)
            return;

        mRing.SetActive(false);
        mTrace.SetActive(false);
        mBall.SetActive(false);

        mRingOff.SetActive(true);
        mTraceOff.SetActive(true);
        mBallOff.SetActive(true);

        mCurOptionType = Type;

        switch (mCurOptionType)
        {
            case OptionType.ring:
                mRing.SetActive(true);
                mRingOff.SetActive(false);
                break;
            case OptionType.trace:
                mTrace.SetActive(true);
                mTraceOff.SetActive(false);
                break;
            case OptionType.ball:
                mBall.SetActive(true);
                mBallOff.SetActive(false);
                break;
        }
    }

    void CreateUI()
    {
        CreateUIRoot("ui_scene_shop");
    }

    /// <summary>
    /// Resets all state from a previous visit, because the same instance can be entered again: the
    /// preview ids, lists and old rows are cleared before new buttons are bound and the list is
    /// requested.
    /// </summary>
    void Init()
    {
        m_nHaloID = 0;
        m_nMoveID = 0;
        m_nBulletID = 0;

        m_nOriHaloID = 0;
        m_nOriMoveID = 0;
        m_nOriBulletID = 0;

        mCurOptionType = OptionType.none;

        mBuyItems.Clear();
        mUsedItems.Clear();
        mShopItems.Clear();

        for (int i = 0; i < mGideItems.Count; i++)
        {
            GameObject.Destroy(mGideItems[i]);
        }
        mGideItems.Clear();

        // The per-type lists must exist before WWWGetList fills them, because that code indexes
        // the dictionaries directly and would throw on a missing key.
        mTypeItems.Clear();
        mTypeItems.Add((int)ShopItemType.guanhuan, new List<ShopItem>());
        mTypeItems.Add((int)ShopItemType.guiji, new List<ShopItem>());
        mTypeItems.Add((int)ShopItemType.zidan, new List<ShopItem>());
        mTypeItems.Add((int)ShopItemType.reward, new List<ShopItem>());

        mTypeItems4.Clear();
        mTypeItems4.Add((int)ShopItemType.guanhuan, new List<ShopItem>());
        mTypeItems4.Add((int)ShopItemType.guiji, new List<ShopItem>());
        mTypeItems4.Add((int)ShopItemType.zidan, new List<ShopItem>());

        GameObject goBtnReturn = GenericHelper.FindChildByName(mUIRoot, "ButtonReturn", true);
        GenericHelper.NGUIOnClickSound(goBtnReturn, OnBtnClose, "sound_001");

        GameObject goBtnRing = GenericHelper.FindChildByName(mUIRoot, "Button_guanhuan", true);
        GenericHelper.NGUIOnClickSound(goBtnRing, OnRing, "sound_001");
        // Each tab button has separate btn_on and btn_off children; ToOption toggles them as a
        // pair.
        mRing = GenericHelper.FindChildByName(goBtnRing, "btn_on", true);
        mRingOff = GenericHelper.FindChildByName(goBtnRing, "btn_off", true);
        mRing.SetActive(false);

        GameObject goBtnTrace = GenericHelper.FindChildByName(mUIRoot, "Button_guiji", true);
        GenericHelper.NGUIOnClickSound(goBtnTrace, OnTrace, "sound_001");
        mTrace = GenericHelper.FindChildByName(goBtnTrace, "btn_on", true);
        mTraceOff = GenericHelper.FindChildByName(goBtnTrace, "btn_off", true);
        mTrace.SetActive(false);

        GameObject goBtnBall = GenericHelper.FindChildByName(mUIRoot, "Button_zidang", true);
        GenericHelper.NGUIOnClickSound(goBtnBall, OnBall, "sound_001");
        mBall = GenericHelper.FindChildByName(goBtnBall, "btn_on", true);
        mBallOff = GenericHelper.FindChildByName(goBtnBall, "btn_off", true);
        mBall.SetActive(false);

        // The reward tab button is always hidden; reward items are shown inside the three category
        // tabs instead.
        GameObject goBtnReward = GenericHelper.FindChildByName(mUIRoot, "Button_jiangli", true);
        goBtnReward.SetActive(false);

        // In statepve mode the header swaps the Sprite_shop title for Sprite_duanwei.
        if(comefrom == "statepve")
        {
            GameObject goShopSp = GenericHelper.FindChildByName(mUIRoot, "Sprite_shop", true);
            goShopSp.SetActive(false);
            GameObject goUpgradeSp = GenericHelper.FindChildByName(mUIRoot, "Sprite_duanwei", true);
            goUpgradeSp.SetActive(true);
        }
        else
        {
            GameObject goShopSp = GenericHelper.FindChildByName(mUIRoot, "Sprite_shop", true);
            goShopSp.SetActive(true);
            GameObject goUpgradeSp = GenericHelper.FindChildByName(mUIRoot, "Sprite_duanwei", true);
            goUpgradeSp.SetActive(false);
        }

        // Red dots exist on both the on and off variant of each tab button and are always set
        // together, so the dot stays visible whichever variant is showing.
        redPotRingOn = GenericHelper.FindChildByName(mRing, "RedPot", true);
        redPotRingOff = GenericHelper.FindChildByName(mRingOff, "RedPot", true);
        redPotTraceOn = GenericHelper.FindChildByName(mTrace, "RedPot", true);
        redPotTraceOff = GenericHelper.FindChildByName(mTraceOff, "RedPot", true);
        redPotBulletOn = GenericHelper.FindChildByName(mBall, "RedPot", true);
        redPotBulletOff = GenericHelper.FindChildByName(mBallOff, "RedPot", true);

        // The pet model is built before the list request so that the effects added once the list
        // arrives have a model to attach to.
        updatePetInfo();
        GetShopList();
    }

    #region PetModel

    /// <summary>
    /// Builds the 3D preview of the player's battle pet from its skin config and attaches the
    /// default effects. Returns early without touching the panels when the skin id has no config
    /// entry.
    /// </summary>
    void updatePetInfo()
    {
        SkinConfig SkinConfigInfo;
        ConfigInfoManager.CfgInfoMgr.m_SkinInfo.TryGetValue(BattleStatus.mSelfCharacterBaseInfo.m_nBattlePetIcon, out SkinConfigInfo);
        if (SkinConfigInfo == null)
            return;

        string sModelName = string.Empty;
        string sSkinName = string.Empty;
        // A model name with an underscore uses its first segment as the skin name and the full
        // name as the model, so "abc_2" loads model "abc_2" with skin "abc"; without an underscore
        // both are the full name.
        string[] sStrs = SkinConfigInfo.ModelName.Split('_');
        if (sStrs.Length > 1)
        {
            sSkinName = sStrs[0];
            sModelName = SkinConfigInfo.ModelName;
        }
        else
        {
            sSkinName = SkinConfigInfo.ModelName;
            sModelName = SkinConfigInfo.ModelName;
        }

        string sPetName =string.Empty;
        // A positive skin id takes its display name from the skin config; otherwise the name comes
        // from the pet base info found by skin name, and stays empty if there is none.
        if (BattleStatus.mSelfCharacterBaseInfo.m_nBattlePetIcon > 0)
        {
            sPetName = ConfigInfoManager.CfgInfoMgr.GetSkinName(BattleStatus.mSelfCharacterBaseInfo.m_nBattlePetIcon);
        }
        else
        {
            PetBaseInfo petBaseInfo = ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByModelName(sSkinName);
            if (petBaseInfo != null)
            {
                sPetName = petBaseInfo.m_sPetName; 
            }
        }

        m_objPetPanel = GenericHelper.FindChildByName(mUIRoot, "PetPanel", true);
        if (m_objPetPanel != null)
        {
            m_objPetPanel.SetActive(true);
            m_uiPetName = GenericHelper.FindChildWidgetByName<UILabel>(m_objPetPanel, "petName", true);
            if (m_uiPetName != null)
            {
                m_uiPetName.gameObject.SetActive(true);
                m_uiPetName.text = sPetName;
            }
            m_objPetModelPanel = GenericHelper.FindChildByName(mUIRoot, "PetModel", true);
            if (m_objPetModelPanel != null)
            {
                m_objPetModelPanel.SetActive(true);
                // The loaded model is instantiated and parented under the PetModel panel, then
                // given a fixed local pose and a scale of 480 so it appears at a visible size
                // inside the UI.
                GameObject modelObj = GameObject.Instantiate(ResManager.LoadModel(sModelName, string.Empty, sSkinName)) as GameObject;
                if (modelObj != null)
                {
                    modelObj.transform.parent = m_objPetModelPanel.transform;
                    modelObj.transform.localEulerAngles = Vector3.zero;
                    modelObj.transform.localPosition = new Vector3(-75.0f, -150.0f, 500.0f);
                    // Angles are zeroed first, so this Rotate always leaves the model turned 165
                    // degrees about Y, whatever rotation the prefab had.
                    modelObj.transform.Rotate(new Vector3(0, 165, 0));
                    modelObj.transform.localScale = new Vector3(480, 480, 480);
                    Animation objAnimation = modelObj.GetComponent<Animation>();
                    if (objAnimation != null)
                    {
                        objAnimation.wrapMode = WrapMode.Loop;
                    }
                    Transform objShadowTransform = modelObj.transform.Find("shadow");
                    if(objShadowTransform != null)
                    {
                        // The shadow child is moved to y 0 so it sits at the model's base while
                        // keeping its x and z.
                        objShadowTransform.localPosition = new Vector3(objShadowTransform.localPosition.x,0,objShadowTransform.localPosition.z);
                    }
                    m_objPetModel = modelObj;

                    m_objControlPanel = GenericHelper.FindChildByName(mUIRoot, "ControlPanel", true);
                    if (m_objControlPanel != null)
                    {
                        m_objControlPanel.SetActive(true);
                        // CharacterControl gets this model as its target, so dragging on the
                        // control panel acts on the preview.
                        CharacterControl characterControl = m_objControlPanel.GetComponent<CharacterControl>();
                        if (characterControl != null)
                            characterControl.m_obj3DModelParent = m_objPetModel;
                    }

                    //-----------------------推模型到skin2层，用来显示---------------------------------------
                    StateRoleInfo.setObjectChildLayer(m_objPetModelPanel, LayerMask.NameToLayer("skin2"));
                    //-----------------------推模型到skin2层，用来显示---------------------------------------

                    updatePetItemInfo((int)ShopItemType.zidan);
                }
            }
        }
    }

    /// <summary>
    /// Recomputes the equipped ids from mUsedItems and then snapshots them for rollback. Reward
    /// items count toward the category in their rwtype. A category with no equipped item keeps its
    /// previous id, because the ids are not reset first.
    /// </summary>
    void updateItemEquipInfo()
    {
        for (int i = 0; i < mShopItems.Count; i++)
        {
            // List<int>.Find returns the matching value, or 0 when nothing matches, so comparing
            // the result with the id tests whether that id is in mUsedItems.
            if (mUsedItems.Find(x => x == mShopItems[i].Id) == mShopItems[i].Id)
            {
                if (mShopItems[i].Type == (int)ShopItemType.guanhuan)
                {
                    m_nHaloID = mShopItems[i].Id;
                }
                else if (mShopItems[i].Type == (int)ShopItemType.guiji)
                {
                    m_nMoveID = mShopItems[i].Id;
                }
                else if (mShopItems[i].Type == (int)ShopItemType.zidan)
                {
                    m_nBulletID = mShopItems[i].Id;
                }
                else if (mShopItems[i].Type == (int)ShopItemType.reward)
                {
                    RewardShopItem item = (RewardShopItem)mTypeItems[(int)ShopItemType.reward].Find(x => x.Id == mShopItems[i].Id);
                    if (item != null)
                    {
                        if (item.rwtype == (int)ShopItemType.guanhuan)
                        {
                            m_nHaloID = mShopItems[i].Id;
                        }
                        else if (item.rwtype == (int)ShopItemType.guiji)
                        {
                            m_nMoveID = mShopItems[i].Id;
                        }
                        else if (item.rwtype == (int)ShopItemType.zidan)
                        {
                            m_nBulletID = mShopItems[i].Id;
                        }
                    }
                }
            }
        }

        m_nOriHaloID = m_nHaloID;
        m_nOriMoveID = m_nMoveID;
        m_nOriBulletID = m_nBulletID;
    }

    /// <summary>
    /// Refreshes all three effects on the pet and shows those whose category is at or below nType
    /// in the ShopItemType order; every caller in this class passes zidan, so all three are shown
    /// and the walk animation plays.
    /// </summary>
    void updatePetItemInfo(int nType)
    {
        updatePetRingInfo();
        updatePetMoveInfo();
        updatePetBulletInfo();

        showRing(nType >= (int)ShopItemType.guanhuan);
        showSmoke(nType >= (int)ShopItemType.guiji);
        showBullet(nType >= (int)ShopItemType.zidan);

        if (m_objPetModel != null)
        {
            Animation objAnimation = m_objPetModel.GetComponentInChildren<Animation>();
            if (objAnimation != null)
            {
                // Trace or bullet previews play "walk" so the trail effect is seen in motion;
                // otherwise the pet idles. Both loop.
                if(nType >= (int)ShopItemType.guiji)
                {
                    objAnimation.Play("walk");
                    objAnimation.wrapMode = WrapMode.Loop;
                }
                else
                {
                    objAnimation.Play("idle");
                    objAnimation.wrapMode = WrapMode.Loop;
                }
            }
        }
    }

    void showRing(bool bShow)
    {
        if (m_objHalo != null)
        {
            m_objHalo.SetActive(bShow);
        }
    }

    void showSmoke(bool bShow)
    {
        if (m_objMove != null)
        {
            m_objMove.SetActive(bShow);
        }
    }

    void showBullet(bool bShow)
    {
        if (m_objBullet != null)
        {
            m_objBullet.SetActive(bShow);
        }
    }

    /// <summary>
    /// Makes sure the ring effect on the pet matches m_nHaloID. The effect object's name holds its
    /// resource path, so a matching name means it is already correct and nothing is rebuilt. A
    /// different name destroys the old object, and the new one is cloned from the cached prefab or
    /// loaded on first use.
    /// </summary>
    void updatePetRingInfo()
    {
        if (m_objPetModel == null)
            return;

        string sHaloPath = string.Empty;
        ItemConfig itemConfig = ConfigInfoManager.CfgInfoMgr.GetItemConfig(m_nHaloID);
        if (itemConfig != null)
        {
            sHaloPath = "Effects/" + itemConfig.Effect;
        }
        else
        {
            // An id with no item config, including 0 for nothing equipped, shows this default
            // ring.
            sHaloPath = "Effects/ring_green";
        }
        bool bNeedAddHalo = true;
        if (m_objHalo != null)
        {
            if (m_objHalo.name != sHaloPath)
            {
                GameObject.Destroy(m_objHalo);
            }
            else
            {
                bNeedAddHalo = false;
            }
        }
        if (bNeedAddHalo)
        {
            GameObject objHalo = null;
            if (!m_ModelDictionary.TryGetValue(sHaloPath, out objHalo))
            {
                // A failed load is not cached, so the next call tries to load it again.
                objHalo = ResManager.LoadNGUIRes(sHaloPath);
                if (objHalo != null)
                {
                    m_ModelDictionary.Add(sHaloPath, objHalo);
                }
            }
            // AddChild instantiates the prefab under the pet model; the name is then set to the
            // path so the next call can compare against it.
            m_objHalo = NGUITools.AddChild(m_objPetModel, objHalo);
            m_objHalo.name = sHaloPath;
            m_objHalo.transform.localPosition = new Vector3(0, -0.1f, 0);
            m_objHalo.transform.localEulerAngles = Vector3.zero;
            m_objHalo.transform.localScale = new Vector3(1, 1, 1);

            // The effect must be on the skin2 layer like the model, so it is drawn with the model
            // in the preview.
            StateRoleInfo.setObjectChildLayer(m_objHalo, LayerMask.NameToLayer("skin2"));
        }
    }

    /// <summary>
    /// Same flow as the ring effect, for the guiji category and m_nMoveID with a default smoke
    /// effect; it reuses the same cache and name-as-path check.
    /// </summary>
    void updatePetMoveInfo()
    {
        if (m_objPetModel == null)
            return;

        string sHaloPath = string.Empty;
        ItemConfig itemConfig = ConfigInfoManager.CfgInfoMgr.GetItemConfig(m_nMoveID);
        if (itemConfig != null)
        {
            sHaloPath = "Effects/" + itemConfig.Effect;
        }
        else
        {
            sHaloPath = "Effects/move_smoke";
        }
        bool bNeedAddHalo = true;
        if (m_objMove != null)
        {
            if (m_objMove.name != sHaloPath)
            {
                GameObject.Destroy(m_objMove);
            }
            else
            {
                bNeedAddHalo = false;
            }
        }
        if (bNeedAddHalo)
        {
            GameObject objHalo = null;
            if (!m_ModelDictionary.TryGetValue(sHaloPath, out objHalo))
            {
                objHalo = ResManager.LoadNGUIRes(sHaloPath);
                if (objHalo != null)
                {
                    m_ModelDictionary.Add(sHaloPath, objHalo);
                }
            }
            m_objMove = NGUITools.AddChild(m_objPetModel, objHalo);
            m_objMove.name = sHaloPath;
            m_objMove.transform.localPosition = new Vector3(0, -0.1f, 0);
            m_objMove.transform.localEulerAngles = Vector3.zero;
            m_objMove.transform.localScale = new Vector3(1, 1, 1);

            StateRoleInfo.setObjectChildLayer(m_objMove, LayerMask.NameToLayer("skin2"));
        }
    }

    /// <summary>
    /// Same flow as the ring effect, for the zidan category and m_nBulletID, but scaled to 0.45 and
    /// with its trail shortened and narrowed so it fits the preview. updateBulletAnimation applies
    /// the same trail values each time it resets the bullet.
    /// </summary>
    void updatePetBulletInfo()
    {
        if (m_objPetModel == null)
            return;

        string sHaloPath = string.Empty;
        ItemConfig itemConfig = ConfigInfoManager.CfgInfoMgr.GetItemConfig(m_nBulletID);
        if (itemConfig != null)
        {
            sHaloPath = "Effects/" + itemConfig.Effect;
        }
        else
        {
            sHaloPath = "Effects/emissionball";
        }
        bool bNeedAddHalo = true;
        if (m_objBullet != null)
        {
            if (m_objBullet.name != sHaloPath)
            {
                GameObject.Destroy(m_objBullet);
            }
            else
            {
                bNeedAddHalo = false;
            }
        }
        if (bNeedAddHalo)
        {
            GameObject objBullet = null;
            if (!m_ModelDictionary.TryGetValue(sHaloPath, out objBullet))
            {
                objBullet = ResManager.LoadNGUIRes(sHaloPath);
                if (objBullet != null)
                {
                    m_ModelDictionary.Add(sHaloPath, objBullet);
                }
            }
            m_objBullet = NGUITools.AddChild(m_objPetModel, objBullet);
            m_objBullet.name = sHaloPath;
            m_objBullet.transform.localPosition = new Vector3(0, -0.1f, 0);
            m_objBullet.transform.localEulerAngles = Vector3.zero;
            m_objBullet.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);

            TrailRenderer objTrail = m_objBullet.GetComponentInChildren<TrailRenderer>(true);
            if (objTrail != null)
            {
                objTrail.time = 0.4f;
                objTrail.startWidth = 0.1f;
                objTrail.endWidth = 0.1f;
            }
            StateRoleInfo.setObjectChildLayer(m_objBullet, LayerMask.NameToLayer("skin2"));
        }
    }

    /// <summary>
    /// Each frame, moves the bullet along the animated pet's forward direction at 5 units per
    /// second. Once it is more than 5 units from the model it jumps back to its start, so at 60
    /// frames per second each step is about 0.083 units and one flight lasts roughly a second.
    /// </summary>
    void updateBulletAnimation()
    {
        if (m_objBullet != null && m_objBullet.activeSelf && m_objPetModel != null)
        {
            Animation objAnimation = m_objPetModel.GetComponentInChildren<Animation>();
            m_objBullet.gameObject.transform.position += objAnimation.gameObject.transform.forward * 5 * Time.deltaTime;
            if (Vector3.Distance(m_objBullet.transform.position, m_objPetModel.transform.position) > 5)
            {
                TrailRenderer objTrail = m_objBullet.GetComponentInChildren<TrailRenderer>(true);
                if (objTrail != null)
                {
                    // The trail is cleared before the jump back, so no streak is drawn from the
                    // far point to the start; its time and widths are then set again.
                    objTrail.Clear();
                    objTrail.time = 0.4f;
                    objTrail.startWidth = 0.1f;
                    objTrail.endWidth = 0.1f;
                }
                m_objBullet.transform.localPosition = new Vector3(0, -0.1f, 0);
            }
        }
    }
    #endregion

    /// <summary>
    /// Leaves the shop: back to the PvE state when opened from there (clearing comefrom so later
    /// visits use normal mode), otherwise back through the main city.
    /// </summary>
    void OnBtnClose(GameObject go)
    {
        if(comefrom == "statepve")
        {
            comefrom = string.Empty;
            StateMainCity.share.ToPve();
        }
        else
        {
            StateMainCity.share.ToNull(true);
        }
    }

    /// <summary>
    /// Switches to the ring tab and rebuilds its rows; clicking the tab that is already open does
    /// nothing, so its rows are not rebuilt.
    /// </summary>
    void OnRing(GameObject go)
    {
        if (mCurOptionType == OptionType.ring)
            return;

        ToOption(OptionType.ring);
        InitItems((int)ShopItemType.guanhuan);
    }

    void OnTrace(GameObject go)
    {
        if (mCurOptionType == OptionType.trace)
            return;

        ToOption(OptionType.trace);
        InitItems((int)ShopItemType.guiji);
    }

    void OnBall(GameObject go)
    {
        if (mCurOptionType == OptionType.ball)
            return;

        ToOption(OptionType.ball);
        InitItems((int)ShopItemType.zidan);
    }

    /// <summary>
    /// Requests the owned, equipped and sellable item lists. The session cookie authenticates the
    /// request and seq carries the current counter before it is incremented. With no postData, WWW
    /// sends a GET.
    /// </summary>
    void GetShopList()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);

            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            string url;
            url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + getListUrl;

            mWwwGetList = new WWW(url, null, headers);
            StartCoroutine(WWWGetList());
        }
        // The waiting indicator is shown even when no request was started; WWWGetList is what
        // destroys it once its request completes.
        Waiting.Create();
    }
    
    /// <summary>
    /// Handles the list response: fills mBuyItems, mUsedItems and mShopItems, sorts items into the
    /// per-type lists, works out what is equipped, drops expired purchases, sets the red dots and
    /// opens the start tab. Everything after the parse runs even when the request failed, using
    /// empty lists.
    /// </summary>
    IEnumerator WWWGetList()
    {
        yield return mWwwGetList;

        Waiting.Destroy();
        if (mWwwGetList.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwGetList.error);
        }
        else if (mWwwGetList.text != null && mWwwGetList.text != string.Empty)
        {
            // The response is a JSON object with rt, BuyItems (an object keyed by item id),
            // UsedItems (an array of ids) and ShopItems (an array of item objects).
            JsonData jd = JsonMapper.ToObject(mWwwGetList.text);

            int rt = (int)jd["rt"];

            // When this response reports a login from another place, the coroutine stops before
            // reading any lists, so no tab is opened.
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;

            if (rt == 0)
            {
                JsonData BuyItems = jd["BuyItems"];
                if(BuyItems.Keys.Count > 0)
                {
                    foreach(string skey in BuyItems.Keys)
                    {
                        // Expiry times may arrive as JSON int or long depending on size, so both
                        // are read into a long; Dictionary.Add would throw on a repeated id.
                        JsonData val = BuyItems[skey];
                        int id = int.Parse(skey);
                        long time = val.IsLong?((long)val):((int)val);
                        mBuyItems.Add(id, time);
                    }
                }
                

                JsonData UsedItems = jd["UsedItems"];
                for (int i = 0; i < UsedItems.Count; i++)
                {
                    JsonData jd1 = UsedItems[i];
                    int id = (int)jd1;
                    mUsedItems.Add(id);
                }

                JsonData ShopItems = jd["ShopItems"];
                for (int i = 0; i < ShopItems.Count; i++)
                {
                    JsonData jd1 = ShopItems[i];
                    ShopItem si = new ShopItem();
                    si.Effect = jd1["Effect"].ToString();
                    si.Icon = jd1["Icon"].ToString();
                    si.Id = (int)jd1["Id"];
                    si.Name = jd1["Name"].ToString();
                    si.Price = (int)jd1["Price"];
                    // Item durations use the same int-or-long read as the expiry times above.
                    si.Time = jd1["Time"].IsLong?((long)jd1["Time"]):((int)jd1["Time"]);
                    si.Type = (int)jd1["Type"];
                    si.CostType = (int)jd1["Cost_type"];
                    mShopItems.Add(si);
                }
            }
        }

        // Sorts each item into its category list. Reward items are only kept when a grade config
        // lists them as one of its three rewards with a guanhuan, guiji or zidan reward type.
        for (int i = 0; i < mShopItems.Count; i++)
        {
            if (mShopItems[i].Type == (int)ShopItemType.guanhuan)
            {
                mTypeItems[(int)ShopItemType.guanhuan].Add(mShopItems[i]);
            }
            else if (mShopItems[i].Type == (int)ShopItemType.guiji)
            {
                mTypeItems[(int)ShopItemType.guiji].Add(mShopItems[i]);
            }
            else if (mShopItems[i].Type == (int)ShopItemType.zidan)
            {
                mTypeItems[(int)ShopItemType.zidan].Add(mShopItems[i]);
            }
            else if (mShopItems[i].Type == (int)ShopItemType.reward)
            {
                int rwtype = 0;
                int group = 0;
                int grouporder = 0;
                string gradename = string.Empty;
                string des = string.Empty;

                List<GradeConfig> gclist = ConfigInfoManager.CfgInfoMgr.m_GradeInfo;
                // Scans grade configs in order and stops at the first one that lists this item as
                // Reward1, Reward2 or Reward3. The group fields are copied before the match test,
                // so after a miss they hold the last config's values, but rwtype stays 0 and that
                // row is only kept if 0 equals one of the three types.
                for (int j = 0; j < gclist.Count; j++)
                {
                    group = gclist[j].Group;
                    grouporder = gclist[j].GroupOrder;
                    gradename = gclist[j].GradeName;
                    des = gclist[j].des;
                    if (gclist[j].Reward1 == mShopItems[i].Id)
                    {
                        rwtype = gclist[j].Reward1Type;
                        break;
                    }
                    else if (gclist[j].Reward2 == mShopItems[i].Id)
                    {
                        rwtype = gclist[j].Reward2Type;
                        break;
                    }
                    else if (gclist[j].Reward3 == mShopItems[i].Id)
                    {
                        rwtype = gclist[j].Reward3Type;
                        break;
                    }
                }

                if (rwtype == (int)ShopItemType.guanhuan || rwtype == (int)ShopItemType.guiji || rwtype == (int)ShopItemType.zidan)
                {
                    // A new RewardShopItem is built by copying every ShopItem field, because the
                    // item parsed from JSON is a plain ShopItem and cannot be cast.
                    RewardShopItem rshopitem = new RewardShopItem();
                    rshopitem.rwtype = rwtype;
                    rshopitem.group = group;
                    rshopitem.grouporder = grouporder;
                    rshopitem.gradename = gradename;
                    rshopitem.des = des;
                    rshopitem.Effect = mShopItems[i].Effect;
                    rshopitem.Icon = mShopItems[i].Icon;
                    rshopitem.Id = mShopItems[i].Id;
                    rshopitem.Name = mShopItems[i].Name;
                    rshopitem.Price = mShopItems[i].Price;
                    rshopitem.Time = mShopItems[i].Time;
                    rshopitem.Type = mShopItems[i].Type;
                    rshopitem.CostType = mShopItems[i].CostType;

                    mTypeItems[(int)ShopItemType.reward].Add(rshopitem);
                    if (rwtype == (int)ShopItemType.guanhuan)
                    {
                        mTypeItems4[(int)ShopItemType.guanhuan].Add(rshopitem);
                    }
                    else if (rwtype == (int)ShopItemType.guiji)
                    {
                        mTypeItems4[(int)ShopItemType.guiji].Add(rshopitem);
                    }
                    else if (rwtype == (int)ShopItemType.zidan)
                    {
                        mTypeItems4[(int)ShopItemType.zidan].Add(rshopitem);
                    }
                }
            }

            // Sets the preview ids from the equipped list in the same way as updateItemEquipInfo,
            // with reward items using their rwtype.
            if (mUsedItems.Find(x => x == mShopItems[i].Id) == mShopItems[i].Id)
            {
                if (mShopItems[i].Type == (int)ShopItemType.guanhuan)
                {
                    m_nHaloID = mShopItems[i].Id;
                }
                else if (mShopItems[i].Type == (int)ShopItemType.guiji)
                {
                    m_nMoveID = mShopItems[i].Id;
                }
                else if (mShopItems[i].Type == (int)ShopItemType.zidan)
                {
                    m_nBulletID = mShopItems[i].Id;
                }
                else if (mShopItems[i].Type == (int)ShopItemType.reward)
                {
                    RewardShopItem rshopItem = (RewardShopItem)mTypeItems[(int)ShopItemType.reward].Find(x => x.Id == mShopItems[i].Id);
                    if (rshopItem != null)
                    {
                        if (rshopItem.rwtype == (int)ShopItemType.guanhuan)
                        {
                            m_nHaloID = mShopItems[i].Id;
                        }
                        else if (rshopItem.rwtype == (int)ShopItemType.guiji)
                        {
                            m_nMoveID = mShopItems[i].Id;
                        }
                        else if (rshopItem.rwtype == (int)ShopItemType.zidan)
                        {
                            m_nBulletID = mShopItems[i].Id;
                        }
                    }
                }
            }
        }

        // The snapshot is taken after the equipped ids are known, so a rollback later returns to
        // what the server has equipped.
        m_nOriHaloID = m_nHaloID;
        m_nOriMoveID = m_nMoveID;
        m_nOriBulletID = m_nBulletID;
        updatePetItemInfo((int)ShopItemType.zidan);

        // Walks every int from guanhuan to zidan as a key of mTypeItems4, which only has those
        // three keys, so the three types must be consecutive values.
        for (int type = (int)ShopItemType.guanhuan; type <= (int)ShopItemType.zidan; type++)
        {
            List<ShopItem> items4 = mTypeItems4[type];
            // Orders reward rows by group, then by grouporder within a group: (group 1, order 3)
            // sorts before (group 2, order 1), which sorts before (group 2, order 2). Every entry
            // of mTypeItems4 is a RewardShopItem, so the casts hold.
            items4.Sort(delegate(ShopItem x, ShopItem y) {
                if (((RewardShopItem)x).group == ((RewardShopItem)y).group)
                {
                    return ((RewardShopItem)x).grouporder.CompareTo(((RewardShopItem)y).grouporder);
                }
                else
                {
                    return ((RewardShopItem)x).group.CompareTo(((RewardShopItem)y).group);
                }
            });
        }

        // Expiry times are in milliseconds and the server time in seconds: a value of 5,000,000 ms
        // ends at 5,000 s, so with a server time of 5,000 or more the item is removed from both
        // the owned and the equipped lists. Keys are collected first because a dictionary cannot
        // be changed while it is being enumerated.
        List<int> tmp = new List<int>();
        foreach (KeyValuePair<int,long> item in mBuyItems)
        {
            if (item.Value == -1)
            {
                continue;
            }
            long endsec = item.Value/1000;
            long nowsec = BattleStatus.now_server_time;
            long rsec = endsec - nowsec;
            if (rsec <= 0)
            {
                tmp.Add(item.Key);
            }
        }
        for (int i = 0; i < tmp.Count; i++)
        {
            mBuyItems.Remove(tmp[i]);
            mUsedItems.Remove(tmp[i]);
        }

        // The red-dot checks run bullet, then trace, then ring, and each one that finds a red dot
        // overwrites startoption, so the ring tab wins over trace, and trace over ball.
        SetBulletRedPot();
        SetTraceRedPot();
        SetRingRedPot();

        // Opening the tab through its click handler also builds its rows; with no tab requested
        // and no red dot, the ring tab is shown.
        switch (startoption)
        {
            case OptionType.ring:
                OnRing(null);
                break;
            case OptionType.trace:
                OnTrace(null);
                break;
            case OptionType.ball:
                OnBall(null);
                break;
            default:
                OnRing(null);
                break;
        }

        startoption = OptionType.none;
    }

    /// <summary>
    /// Shows the ring tab's red dot when some matching item is new. In statepve mode that means an
    /// owned id in the ring id range, present in this tab's reward list, with no PlayerPrefs
    /// seen-key for this character; in normal mode it means an id from allItemRewardID in that
    /// range that is present in the tab's list.
    /// </summary>
    void SetRingRedPot()
    {
        List<ShopItem> st = mTypeItems[(int)ShopItemType.guanhuan];
        List<int> nt = BattleStatus.allItemRewardID;
        if(comefrom == "statepve")
        {
            st = mTypeItems4[(int)ShopItemType.guanhuan];
            nt = BattleStatus.GradeRewardID;

            bool bRed = false;

            // The id range runs from StaticInt.ringID up to but not including traceID; the trace
            // and bullet checks use the next ranges in the same way.
            foreach (int id in mBuyItems.Keys)
            {
                if(id >=StaticInt.ringID && id < StaticInt.traceID)
                {
                    foreach (ShopItem item in st)
                    {
                        // The seen-key is per character and per item, so one character viewing an
                        // item does not clear it for another.
                        string key = string.Format("PVE_RewardID_{0}_{1}", BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID, item.Id);
                        if (item.Id == id && !PlayerPrefs.HasKey(key))
                        {
                            bRed = true;
                            break;
                        }
                    }
                }

                if (bRed)
                {
                    // A red dot also requests this tab as the start tab; the value is only used
                    // when GetShopList's switch runs after this.
                    startoption = OptionType.ring;
                    break;
                }
            }

            redPotRingOn.SetActive(bRed);
            redPotRingOff.SetActive(bRed);
        }
        else
        {
            bool bRed = false;
            foreach (int id in nt)
            {
                if (id >= StaticInt.ringID && id < StaticInt.traceID)
                {
                    foreach (ShopItem item in st)
                    {
                        if (item.Id == id)
                        {
                            bRed = true;
                            break;
                        }
                    }
                }

                if (bRed)
                {
                    startoption = OptionType.ring;
                    break;
                }
            }

            redPotRingOn.SetActive(bRed);
            redPotRingOff.SetActive(bRed);

        }
    }

    /// <summary>
    /// Trace version of SetRingRedPot, using the guiji lists and the id range from
    /// StaticInt.traceID up to bulletID.
    /// </summary>
    void SetTraceRedPot()
    {
        List<ShopItem> st = mTypeItems[(int)ShopItemType.guiji];
        List<int> nt = BattleStatus.allItemRewardID;
        if (comefrom == "statepve")
        {
            st = mTypeItems4[(int)ShopItemType.guiji];
            nt = BattleStatus.GradeRewardID;

            bool bRed = false;
            foreach (int id in mBuyItems.Keys)
            {
                if (id >= StaticInt.traceID && id < StaticInt.bulletID)
                {
                    foreach (ShopItem item in st)
                    {
                        string key = string.Format("PVE_RewardID_{0}_{1}", BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID, item.Id);

                        if (item.Id == id && !PlayerPrefs.HasKey(key))
                        {
                            bRed = true;
                            break;
                        }
                    }
                }

                if (bRed)
                {
                    startoption = OptionType.trace;
                    break;
                }
            }

            redPotTraceOn.SetActive(bRed);
            redPotTraceOff.SetActive(bRed);
        }
        else
        {
            bool bRed = false;
            foreach (int id in nt)
            {
                if (id >= StaticInt.traceID && id < StaticInt.bulletID)
                {
                    foreach (ShopItem item in st)
                    {
                        if (item.Id == id)
                        {
                            bRed = true;
                            break;
                        }
                    }
                }

                if (bRed)
                {
                    startoption = OptionType.trace;
                    break;
                }
            }

            redPotTraceOn.SetActive(bRed);
            redPotTraceOff.SetActive(bRed);
        }
    }

    /// <summary>
    /// Bullet version of SetRingRedPot, using the zidan lists and the id range from
    /// StaticInt.bulletID up to StaticInt.none.
    /// </summary>
    void SetBulletRedPot()
    {
        List<ShopItem> st = mTypeItems[(int)ShopItemType.zidan];
        List<int> nt = BattleStatus.allItemRewardID;
        if (comefrom == "statepve")
        {
            st = mTypeItems4[(int)ShopItemType.zidan];
            nt = BattleStatus.GradeRewardID;

            bool bRed = false;
            foreach (int id in mBuyItems.Keys)
            {
                if (id >= StaticInt.bulletID && id < StaticInt.none)
                {
                    foreach (ShopItem item in st)
                    {
                        string key = string.Format("PVE_RewardID_{0}_{1}", BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID, item.Id);

                        if (item.Id == id && !PlayerPrefs.HasKey(key))
                        {
                            bRed = true;
                            break;
                        }
                    }
                }

                if (bRed)
                {
                    startoption = OptionType.ball;
                    break;
                }
            }

            redPotBulletOn.SetActive(bRed);
            redPotBulletOff.SetActive(bRed);
        }
        else
        {
            bool bRed = false;
            foreach (int id in nt)
            {
                if (id >= StaticInt.bulletID && id < StaticInt.none)
                {
                    foreach (ShopItem item in st)
                    {
                        if (item.Id == id)
                        {
                            bRed = true;
                            break;
                        }
                    }
                }

                if (bRed)
                {
                    startoption = OptionType.ball;
                    break;
                }
            }

            redPotBulletOn.SetActive(bRed);
            redPotBulletOff.SetActive(bRed);
        }
    }

    /// <summary>
    /// Rebuilds the rows for one tab by cloning Template_Item into the UIGrid. Each row gets an
    /// AttachShopItem holding its item id, which every click handler uses to find the item. Normal
    /// mode lists mTypeItems[type]; statepve mode lists the grade rewards in mTypeItems4[type].
    /// </summary>
    void InitItems(int type)
    {
        for (int i = 0; i < mGideItems.Count; i++)
        {
            GameObject.Destroy(mGideItems[i]);
        }
        mGideItems.Clear();

        GameObject goItemshow = GenericHelper.FindChildByName(mUIRoot, "Template_Item", true);
        GameObject goGrid = GenericHelper.FindChildByName(mUIRoot, "UIGrid", true);

        List<ShopItem> shopitems = mTypeItems[type];
        if(comefrom == "statepve")
        {
            shopitems = mTypeItems4[type];
        }
        for (int i = 0; i<shopitems.Count; i++)
        {
            GameObject goItem = NGUITools.AddChild(goGrid, goItemshow);
            goItem.SetActive(true);
            mGideItems.Add(goItem);

            AttachShopItem asi = goItem.AddComponent<AttachShopItem>();
            asi.id = shopitems[i].Id;

            GameObject jizhong = GenericHelper.FindChildByName(goItem, "jizhong", true);
            if(jizhong != null)
            {
                jizhong.SetActive(false);
            }
            // The selection highlight starts on the first row; OnChangeItem moves it when another
            // row is clicked.
            if(i == 0)
            {
                if(jizhong != null)
                    jizhong.SetActive(true);
            }

            string key = string.Format("PVE_RewardID_{0}_{1}", BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID, shopitems[i].Id);
            // The "new" marker follows the mode's rule: no PlayerPrefs seen-key in statepve mode,
            // or presence in allItemRewardID in normal mode.
            if (comefrom == "statepve")
            {
                if(!PlayerPrefs.HasKey(key))
                {
                    GameObject objNew = GenericHelper.FindChildByName(goItem, "new", true);
                    objNew.SetActive(true);
                }
            }
            else
            {
                if (BattleStatus.allItemRewardID.Contains(shopitems[i].Id))
                {
                    GameObject objNew = GenericHelper.FindChildByName(goItem, "new", true);
                    objNew.SetActive(true);
                }
            }

            // The confirm button buys or equips through OnShopItem, while clicking the rest of the
            // row only previews through OnChangeItem.
            GameObject goBtnConfirm = GenericHelper.FindChildByName(goItem, "Sprite_confirm", true);
            GenericHelper.NGUIOnClickSound(goBtnConfirm, OnShopItem, "sound_001");
            GenericHelper.NGUIOnClickSound(goItem, OnChangeItem, "sound_001");

            // RollBackBtn sits outside the rows and is bound inside the loop, so it is only bound
            // when the tab has at least one row.
            GameObject goBtnRollBack = GenericHelper.FindChildByName(mUIRoot, "RollBackBtn", true);
            GenericHelper.NGUIOnClickSound(goBtnRollBack, OnRollbackItem, "sound_001");

            UISprite uiHeadSprite = GenericHelper.FindChildWidgetByName<UISprite>(goItem, "HeadSprite");
            UILabel uiName = GenericHelper.FindChildWidgetByName<UILabel>(goItem, "name");
            UILabel uiPrice = GenericHelper.FindChildWidgetByName<UILabel>(goItem, "jiage");
            UISprite uiGoldSprite = GenericHelper.FindChildWidgetByName<UISprite>(goItem, "Sprite_icon", true);
            UISprite uiCyrstalSprite = GenericHelper.FindChildWidgetByName<UISprite>(goItem, "Sprite_icon2", true);

            // Both currency icons start hidden and get their sprite names here; a GOLD price later
            // shows Sprite_icon2, which carries the "gold" sprite, and any other cost type shows
            // Sprite_icon, which carries "diamond".
            uiGoldSprite.gameObject.SetActive(false);
            uiCyrstalSprite.gameObject.SetActive(false);
            uiCyrstalSprite.spriteName = "gold";
            uiGoldSprite.spriteName = "diamond";

            GameObject guiji = GenericHelper.FindChildByName(goItem, "guiji", true);
            GameObject zidan = GenericHelper.FindChildByName(goItem, "zidan", true);
            GameObject guanghuan = GenericHelper.FindChildByName(goItem, "guanghuan", true);
            guiji.SetActive(false);
            zidan.SetActive(false);
            guanghuan.SetActive(false);


            GameObject zhuangbeizhong = GenericHelper.FindChildByName(goItem, "zhuangbeizhong", true);
            zhuangbeizhong.SetActive(false);

            // The lock icon lives under the price label and is shown only for reward items not yet
            // owned.
            GameObject goLock = GenericHelper.FindChildByName(uiPrice.gameObject, "suo", true);
            if (goLock != null)
            {
                goLock.SetActive(false);
            }

            uiHeadSprite.spriteName = shopitems[i].Icon;
            uiName.text = shopitems[i].Name;
            if (comefrom == "statepve")
            {
                // In statepve mode the category badge follows the reward's rwtype, since these
                // rows all come from reward items.
                switch (((RewardShopItem)shopitems[i]).rwtype)
                {
                    case (int)ShopItemType.guanhuan:
                        guanghuan.SetActive(true);
                        break;
                    case (int)ShopItemType.guiji:
                        guiji.SetActive(true);
                        break;
                    case (int)ShopItemType.zidan:
                        zidan.SetActive(true);
                        break;
                    case (int)ShopItemType.reward:
                        break;
                }

                // Owned rows show either the equipped marker or a grey click-to-equip hint; the
                // [B5B5B5] prefix is an NGUI colour tag.
                if (mBuyItems.ContainsKey(shopitems[i].Id))
                {
                    if (mUsedItems.Find(x => x == shopitems[i].Id) == shopitems[i].Id)
                    {
                        zhuangbeizhong.SetActive(true);
                        uiPrice.gameObject.SetActive(false);
                    }
                    else
                    {
                        uiPrice.gameObject.SetActive(true);
                        uiPrice.text = "[B5B5B5]" + StaticString.click2equip;
                    }
                }
                else
                {
                    // A reward not owned shows the grade that unlocks it instead of a price, and
                    // its "new" marker is turned off again.
                    uiPrice.gameObject.SetActive(true);
                    uiPrice.text = ((RewardShopItem)shopitems[i]).gradename;
                    if(goLock != null)
                    {
                        goLock.SetActive(true);
                    }

                    GameObject objNew = GenericHelper.FindChildByName(goItem, "new", true);
                    objNew.SetActive(false);
                }
            }
            else
            {
                // Normal-mode rows take their badge from the tab type, since each tab lists a
                // single category.
                switch (type)
                {
                    case (int)ShopItemType.guanhuan:
                        guanghuan.SetActive(true);
                        break;
                    case (int)ShopItemType.guiji:
                        guiji.SetActive(true);
                        break;
                    case (int)ShopItemType.zidan:
                        zidan.SetActive(true);
                        break;
                }

                if (mBuyItems.ContainsKey(shopitems[i].Id))
                {
                    if (mUsedItems.Find(x => x == shopitems[i].Id) == shopitems[i].Id)
                    {
                        zhuangbeizhong.SetActive(true);
                        uiPrice.gameObject.SetActive(false);
                    }
                    else
                    {
                        uiPrice.gameObject.SetActive(true);
                        uiPrice.text = "[B5B5B5]" + StaticString.click2equip;
                    }
                }
                else
                {
                    uiPrice.gameObject.SetActive(true);
                    if (shopitems[i].CostType == (int)EResourceType.GOLD)
                    {
                        uiCyrstalSprite.gameObject.SetActive(true);
                    }
                    else
                    {
                        uiGoldSprite.gameObject.SetActive(true);
                    }
                    uiPrice.text = "   " + shopitems[i].Price;
                }
            }
        }

        // The grid is only re-laid out and the scroll view reset after all rows exist, so new rows
        // line up from the top.
        UIGrid uiGrid = goGrid.GetComponent<UIGrid>();
        uiGrid.repositionNow = true;

        GameObject goScroll = GenericHelper.FindChildByName(mUIRoot, "Scroll View", true);
        UIScrollView uiUIScrollView = goScroll.GetComponent<UIScrollView>();
        uiUIScrollView.ResetPosition();
    }

    /// <summary>
    /// Refreshes the owned and equipped labels of the current rows in place, after an equip,
    /// without rebuilding them; rows the player does not own are left as they are.
    /// </summary>
    void UpdateItemUseState(int type)
    {
        for (int i = 0; i < mGideItems.Count; i++)
        {
            GameObject goItem = mGideItems[i];
            AttachShopItem sitem = goItem.GetComponent<AttachShopItem>();
            if (mBuyItems.ContainsKey(sitem.id))
            {
                UILabel uiPrice = GenericHelper.FindChildWidgetByName<UILabel>(goItem, "jiage", true);
                GameObject goPriceSprite = GenericHelper.FindChildByName(uiPrice.gameObject, "Sprite_icon", true);

                GameObject zhuangbeizhong = GenericHelper.FindChildByName(goItem, "zhuangbeizhong", true);
                zhuangbeizhong.SetActive(false);
                goPriceSprite.SetActive(false);
                // The equipped row also loses its "new" marker, since equipping counts as having
                // seen it.
                if (mUsedItems.Find(x => x == sitem.id) == sitem.id)
                {
                    zhuangbeizhong.SetActive(true);
                    uiPrice.gameObject.SetActive(false);

                    GameObject objNew = GenericHelper.FindChildByName(goItem, "new", true);
                    if (objNew && objNew.activeSelf)
                    {
                        objNew.SetActive(false);
                    }
                }
                else
                {
                    uiPrice.gameObject.SetActive(true);
                    uiPrice.text = "[B5B5B5]" + StaticString.click2equip;
                }
            }
        }
    }

    /// <summary>
    /// Previews a row's item on the pet without contacting the server, marks it as seen and moves
    /// the selection highlight to it. Rollback still restores the snapshot, since only the preview
    /// ids change here.
    /// </summary>
    void OnChangeItem(GameObject go)
    {
        AttachShopItem asi = go.GetComponent<AttachShopItem>();
        if (asi == null)
            return;

        // Marks the item as seen, through a PlayerPrefs key in statepve mode or by removing it
        // from allItemRewardID otherwise, so the following red-dot check can clear the dot of the
        // open tab.
        if(comefrom == "statepve")
        {
            string key = string.Format("PVE_RewardID_{0}_{1}", BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID, asi.id);
            if (!PlayerPrefs.HasKey(key))
            {
                GameObject objNew = GenericHelper.FindChildByName(go, "new", true);
                if (objNew && objNew.activeSelf)
                {
                    objNew.SetActive(false);
                }

                PlayerPrefs.SetInt(key, 1);
            }
        }
        else
        {
            if (BattleStatus.allItemRewardID.Contains(asi.id))
            {
                GameObject objNew = GenericHelper.FindChildByName(go, "new", true);
                if (objNew && objNew.activeSelf)
                {
                    objNew.SetActive(false);
                }
                
                BattleStatus.allItemRewardID.Remove(asi.id);
            }
        }
        
        if(mCurOptionType == OptionType.ring)
        {
            SetRingRedPot();
        }
        else if(mCurOptionType == OptionType.trace)
        {
            SetTraceRedPot();
        }
        else if(mCurOptionType == OptionType.ball)
        {

            SetBulletRedPot();
        }

        // The item is looked up in the full list; anything not of the three plain types is treated
        // as a reward and routed to a preview id by its rwtype.
        ShopItem si = mShopItems.Find(x => x.Id == asi.id);
        if (si != null)
        {
            int type = si.Type;
            if (si.Type == (int)ShopItemType.guanhuan)
            {
                m_nHaloID = asi.id;
            }
            else if (si.Type == (int)ShopItemType.guiji)
            {
                m_nMoveID = asi.id;
            }
            else if (si.Type == (int)ShopItemType.zidan)
            {
                m_nBulletID = asi.id;
            }
            else
            {
                RewardShopItem rshopItem = (RewardShopItem)mTypeItems[(int)ShopItemType.reward].Find(x => x.Id == asi.id);
                if (rshopItem != null)
                {
                    type = rshopItem.rwtype;
                    if (rshopItem.rwtype == (int)ShopItemType.guanhuan)
                    {
                        m_nHaloID = rshopItem.Id;
                    }
                    else if (rshopItem.rwtype == (int)ShopItemType.guiji)
                    {
                        m_nMoveID = rshopItem.Id;
                    }
                    else if (rshopItem.rwtype == (int)ShopItemType.zidan)
                    {
                        m_nBulletID = rshopItem.Id;
                    }
                }
            }
            
            updatePetItemInfo((int)ShopItemType.zidan);

            // Exactly one row keeps its highlight: the clicked row is switched on and every other
            // row off.
            for (int i = 0; i < mGideItems.Count; i++ )
            {
                GameObject jizhong = GenericHelper.FindChildByName(mGideItems[i], "jizhong", true);
                if(jizhong != null)
                {
                    if (mGideItems[i] == go)
                    {
                        jizhong.SetActive(true); 
                    }
                    else
                    {
                        jizhong.SetActive(false);
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Discards previews by restoring the ids saved when the list loaded or the last use succeeded.
    /// </summary>
    void OnRollbackItem(GameObject go)
    {
        m_nHaloID = m_nOriHaloID;
        m_nMoveID = m_nOriMoveID;
        m_nBulletID = m_nOriBulletID;

        updatePetItemInfo((int)ShopItemType.zidan);
    }

    /// <summary>
    /// Handles the confirm button: equips an owned item, does nothing for one already equipped, and
    /// for an item not owned either explains how to earn it (statepve) or asks to buy it.
    /// </summary>
    void OnShopItem(GameObject go)
    {
        // The click comes from the Sprite_confirm child, so the item id is found on the row
        // component above it.
        AttachShopItem asi = go.GetComponentInParent<AttachShopItem>();
        if (asi == null)
            return;

        if(comefrom == "statepve")
        {
            string key = string.Format("PVE_RewardID_{0}_{1}", BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID, asi.id);
            if (!PlayerPrefs.HasKey(key))
            {
                GameObject objNew = GenericHelper.FindChildByName(go, "new", true);
                if (objNew && objNew.activeSelf)
                {
                    objNew.SetActive(false);
                }
                PlayerPrefs.SetInt(key, 1);
            }
        }
        else
        {
            if (BattleStatus.allItemRewardID.Contains(asi.id))
            {
                GameObject objNew = GenericHelper.FindChildByName(go, "new", true);
                if (objNew && objNew.activeSelf)
                {
                    objNew.SetActive(false);
                }
                BattleStatus.allItemRewardID.Remove(asi.id);
            }
        }

        if (mCurOptionType == OptionType.ring)
        {
            SetRingRedPot();
        }
        else if (mCurOptionType == OptionType.trace)
        {
            SetTraceRedPot();
        }
        else if (mCurOptionType == OptionType.ball)
        {
            SetBulletRedPot();
        }

        if (mBuyItems.ContainsKey(asi.id))
        {
            if (mUsedItems.Find(x => x == asi.id) == asi.id)
            {
                //need not to do anything.
            }
            else
            {
                OnUseItem(asi.id);
            }
        }
        else
        {
            // Reward items cannot be bought; the dialog shows the grade description of how to
            // unlock them.
            if (comefrom == "statepve")
            {
                List<ShopItem> rlist = mTypeItems[(int)ShopItemType.reward];
                ShopItem item = rlist.Find(x => x.Id == asi.id);
                MessageBox.Create(((RewardShopItem)item).des, StaticString.yes);
            }
            else
            {
                // The id and currency are stored before the dialog opens, because OnBuyItem and
                // WWWBuyItem read them later. Cost types other than GOLD and DIAMOND open no
                // dialog.
                toQuestId = asi.id;
                ShopItem ri = mShopItems.Find(x => x.Id == asi.id);
                m_nCurrentType = ri.CostType;
                if(m_nCurrentType == (int)EResourceType.GOLD)
                {
                    string sMsg = string.Format(StaticString.querybuyitemusegold, ri.Price);
                    MessageBox.Create(sMsg, StaticString.buy, StaticString.no, OnBuyItem);
                }
                else if(m_nCurrentType == (int)EResourceType.DIAMOND)
                {
                    string sMsg = string.Format(StaticString.querybuyitem, ri.Price);
                    MessageBox.Create(sMsg, StaticString.buy, StaticString.no, OnBuyItem);
                }
            }
        }
    }

    /// <summary>
    /// Sends the buy request for toQuestId as a UTF-8 "id=N" form body, which makes WWW send a
    /// POST; nothing is sent without a session.
    /// </summary>
    void OnBuyItem()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);

            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            string param;
            param = "id=" + toQuestId.ToString();
            byte[] pdata = System.Text.Encoding.UTF8.GetBytes(param);

            string url;
            url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + buyitemUrl;
            mWwwBuyItem = new WWW(url, pdata, headers);
            StartCoroutine(WWWBuyItem());
        }
    }

    /// <summary>
    /// Sends the equip request for one owned item in the same form as OnBuyItem, to the use path.
    /// </summary>
    void OnUseItem(int id)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);

            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            string param;
            param = "id=" + id.ToString();
            byte[] pdata = System.Text.Encoding.UTF8.GetBytes(param);

            string url;
            url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + useitemUrl;
            mWwwUseItem = new WWW(url, pdata, headers);
            StartCoroutine(WWWUseItem());
        }
    }

    /// <summary>
    /// Handles the buy response. On success it records ownership, marks the item as new, rebuilds
    /// the open tab, updates the player's balances and reports the purchase; rt 1 and 2 show
    /// failure dialogs, and the second one offers a way to get more currency.
    /// </summary>
    IEnumerator WWWBuyItem()
    {
        yield return mWwwBuyItem;

        if (mWwwBuyItem.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwBuyItem.error);
        }
        else if (mWwwBuyItem.text != null && mWwwBuyItem.text != string.Empty)
        {
            JsonData jd = JsonMapper.ToObject(mWwwBuyItem.text);

            int rt = (int)jd["rt"];

            if (rt == 0)
            {
                int Coin = (int)jd["Coin"];
                int Diamond = (int)jd["Diamond"];
                int ID = (int)jd["ID"];
                // The new expiry may be an int or a long; Dictionary.Add would throw if the id
                // were already owned.
                long Time = jd["Time"].IsLong ? (long)jd["Time"] : (int)jd["Time"];

                mBuyItems.Add(ID, Time);

                // Adding the id to allItemRewardID makes the new row show its "new" marker when
                // InitItems rebuilds the tab.
                if (!BattleStatus.allItemRewardID.Contains(ID))
                {
                    BattleStatus.allItemRewardID.Add(ID);
                }

                if (mCurOptionType == OptionType.ring)
                {
                    InitItems((int)ShopItemType.guanhuan);
                    // The tab's red dot is switched on directly after a purchase rather than
                    // recomputed.
                    redPotRingOff.SetActive(true);
                    redPotRingOn.SetActive(true);
                }
                else if (mCurOptionType == OptionType.trace)
                {
                    InitItems((int)ShopItemType.guiji);
                    redPotTraceOff.SetActive(true);
                    redPotTraceOn.SetActive(true);
                }
                else if (mCurOptionType == OptionType.ball)
                {
                    InitItems((int)ShopItemType.zidan);
                    redPotBulletOff.SetActive(true);
                    redPotBulletOn.SetActive(true);
                }

                // The balances from the server replace the local ones and the shared header is
                // refreshed to show them.
                BattleStatus.mSelfCharacterBaseInfo.m_nCoin = Coin;
                BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = Diamond;
                StateCommon.share.UpdateCoinAndDimond();

                ShopItem si = mShopItems.Find(x => x.Id == ID);
                if (si != null)
                {
                    string sCostType = string.Empty;
                    // The analytics label joins the item name with one of two currency labels;
                    // other cost types are not reported.
                    if (si.CostType == (int)EResourceType.GOLD)
                    {
                        sCostType = "魔石";
                    }
                    else if (si.CostType == (int)EResourceType.DIAMOND)
                    {
                        sCostType = "水晶";
                    }
                    if (sCostType != string.Empty)
                    {
                        TDGAItem.OnPurchase("商城-" + si.Name + "(" + sCostType + ")", 1, si.Price);
                    }
                }

                TipsBox.Create(StaticString.buyok, 1.0f);
            }
            else if (rt == 1)
            {
                MessageBox.Create(StaticString.buyfail_noitem, StaticString.yes);
            }
            else if (rt == 2)
            {
                // rt 2 is answered by the currency chosen in OnShopItem, offering the gold or
                // diamond page of the store.
                if (m_nCurrentType == (int)EResourceType.GOLD)
                {
                    MessageBox.Create(StaticString.buyfail_nogold, StaticString.getmoney, StaticString.no, OnGetGold);
                }
                else if (m_nCurrentType == (int)EResourceType.DIAMOND)
                {
                    MessageBox.Create(StaticString.buyfail_nomoney, StaticString.getmoney, StaticString.no, OnGetMoney);
                }
            }
        }
    }

    /// <summary>
    /// Handles the equip response. On success the open tab's category is swapped to the new id, and
    /// the equipped ids and rollback snapshot are recomputed; rt 1 shows the expired message.
    /// </summary>
    IEnumerator WWWUseItem()
    {
        yield return mWwwUseItem;

        if (mWwwUseItem.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwUseItem.error);
        }
        else if (mWwwUseItem.text != null && mWwwUseItem.text != string.Empty)
        {
            JsonData jd = JsonMapper.ToObject(mWwwUseItem.text);

			if (GameEntry.CheckLoginAnotherPlace(jd))
				yield break;

            int rt = (int)jd["rt"];
            if (rt == 0)
            {
                int ID = (int)jd["ID"];
                int nType = (int)ShopItemType.guanhuan;
                if (mCurOptionType == OptionType.ring)
                {
                    // Within a category, one previous entry is removed from each of the normal
                    // list and the reward list before the new id is added, so each category keeps
                    // at most one equipped id; an equipped reward counts toward the category of
                    // its tab.
                    for (int i = 0; i < mUsedItems.Count; i++)
                    {
                        if (mTypeItems[(int)ShopItemType.guanhuan].Find(x => x.Id == mUsedItems[i]) != null)
                        {
                            mUsedItems.RemoveAt(i);
                            break;
                        }
                    }

                    for (int i = 0; i < mUsedItems.Count; i++)
                    {
                        if (mTypeItems4[(int)ShopItemType.guanhuan].Find(x => x.Id == mUsedItems[i]) != null)
                        {
                            mUsedItems.RemoveAt(i);
                            break;
                        }
                    }

                    mUsedItems.Add(ID);
                    UpdateItemUseState((int)ShopItemType.guanhuan);

                    nType = (int)ShopItemType.guanhuan;
                }
                else if (mCurOptionType == OptionType.trace)
                {
                    for (int i = 0; i < mUsedItems.Count; i++)
                    {
                        if (mTypeItems[(int)ShopItemType.guiji].Find(x => x.Id == mUsedItems[i]) != null)
                        {
                            mUsedItems.RemoveAt(i);
                            break;
                        }
                    }

                    for (int i = 0; i < mUsedItems.Count; i++)
                    {
                        if (mTypeItems4[(int)ShopItemType.guiji].Find(x => x.Id == mUsedItems[i]) != null)
                        {
                            mUsedItems.RemoveAt(i);
                            break;
                        }
                    }

                    mUsedItems.Add(ID);
                    UpdateItemUseState((int)ShopItemType.guiji);

                    nType = (int)ShopItemType.guiji;
                }
                else if (mCurOptionType == OptionType.ball)
                {
                    for (int i = 0; i < mUsedItems.Count; i++)
                    {
                        if (mTypeItems[(int)ShopItemType.zidan].Find(x => x.Id == mUsedItems[i]) != null)
                        {
                            mUsedItems.RemoveAt(i);
                            break;
                        }
                    }

                    for (int i = 0; i < mUsedItems.Count; i++)
                    {
                        if (mTypeItems4[(int)ShopItemType.zidan].Find(x => x.Id == mUsedItems[i]) != null)
                        {
                            mUsedItems.RemoveAt(i);
                            break;
                        }
                    }

                    mUsedItems.Add(ID);
                    UpdateItemUseState((int)ShopItemType.zidan);

                    nType = (int)ShopItemType.zidan;
                }
                else if (comefrom == "statepve")
                {
                    ShopItem si = mTypeItems4[(int)ShopItemType.guanhuan].Find(x => x.Id == ID);

                    if (si != null)
                    {
                        for (int i = 0; i < mUsedItems.Count; i++)
                        {
                            if (mTypeItems[(int)ShopItemType.guanhuan].Find(x => x.Id == mUsedItems[i]) != null)
                            {
                                mUsedItems.RemoveAt(i);
                                break;
                            }
                        }

                        for (int i = 0; i < mUsedItems.Count; i++)
                        {
                            if (mTypeItems4[(int)ShopItemType.guanhuan].Find(x => x.Id == mUsedItems[i]) != null)
                            {
                                mUsedItems.RemoveAt(i);
                                break;
                            }
                        }

                        nType = (int)ShopItemType.guanhuan;
                    }

                    if (si == null)
                    {
                        si = mTypeItems4[(int)ShopItemType.guiji].Find(x => x.Id == ID);
                        if (si != null)
                        {
                            for (int i = 0; i < mUsedItems.Count; i++)
                            {
                                if (mTypeItems[(int)ShopItemType.guiji].Find(x => x.Id == mUsedItems[i]) != null)
                                {
                                    mUsedItems.RemoveAt(i);
                                    break;
                                }
                            }

                            for (int i = 0; i < mUsedItems.Count; i++)
                            {
                                if (mTypeItems4[(int)ShopItemType.guiji].Find(x => x.Id == mUsedItems[i]) != null)
                                {
                                    mUsedItems.RemoveAt(i);
                                    break;
                                }
                            }

                            nType = (int)ShopItemType.guiji;
                        }
                    }

                    if (si == null)
                    {
                        si = mTypeItems4[(int)ShopItemType.zidan].Find(x => x.Id == ID);
                        if (si != null)
                        {
                            for (int i = 0; i < mUsedItems.Count; i++)
                            {
                                if (mTypeItems[(int)ShopItemType.zidan].Find(x => x.Id == mUsedItems[i]) != null)
                                {
                                    mUsedItems.RemoveAt(i);
                                    break;
                                }
                            }

                            for (int i = 0; i < mUsedItems.Count; i++)
                            {
                                if (mTypeItems4[(int)ShopItemType.zidan].Find(x => x.Id == mUsedItems[i]) != null)
                                {
                                    mUsedItems.RemoveAt(i);
                                    break;
                                }
                            }

                            nType = (int)ShopItemType.zidan;
                        }
                    }

                    mUsedItems.Add(ID);
                    UpdateItemUseState((int)ShopItemType.reward);
                }

                // updateItemEquipInfo resets the rollback snapshot, so after a successful equip a
                // rollback returns to the new item rather than the old one.
                updateItemEquipInfo();
                updatePetItemInfo((int)ShopItemType.zidan);

                TipsBox.Create(StaticString.useok, 1.0f);
            }
            else if (rt == 1)
            {
                MessageBox.Create(StaticString.usefail_overdate, StaticString.yes);
            }
        }
    }

    /// <summary>
    /// Opens the store on its diamond page, flagged as coming from the shop.
    /// </summary>
    public void OnGetMoney()
    {
        StateGameStore.fromShop = true;
        StateGameStore.m_nGoToState = StateGameStore.SWITCH_PANEL_STATE.SPS_DIAMOND;
        StateMainCity.share.ToGameStore();
    }

    /// <summary>
    /// Opens the store on its gold page, flagged as coming from the shop.
    /// </summary>
    public void OnGetGold()
    {
        StateGameStore.fromShop = true;
        StateGameStore.m_nGoToState = StateGameStore.SWITCH_PANEL_STATE.SPS_GOLD;
        StateMainCity.share.ToGameStore();
    }

    /// <summary>
    /// Runs every frame: writes each row's remaining time and drops items whose time has run out. A
    /// row with remaintime 0 has no timer and is skipped.
    /// </summary>
    void UpdateItemTime()
    {
        int useless = 0;
        for (int i = 0; i < mGideItems.Count; i++)
        {
            AttachShopItem asi = mGideItems[i].GetComponent<AttachShopItem>();
            if (asi == null)
                continue;

            if (asi.remaintime == 0)
                continue;

            // remaintime is an end time in milliseconds compared with the server time in seconds:
            // an end of 10,000,000 ms with the server at 6,335 s leaves 3,665 s, shown as 1:1:5,
            // because the parts are not zero-padded.
            long endsec = asi.remaintime / 1000;
            long nowsec = BattleStatus.now_server_time;
            long rsec = endsec - nowsec;
            if (rsec <= 0)
            {
                useless ++;

                mBuyItems.Remove(asi.id);
                mUsedItems.Remove(asi.id);

                // An expired row shows 0:0:0, and the counter makes the tab rebuild after the
                // loop.
                rsec = 0;
            }

            int hour = (int)(rsec / 3600);
            int minute = (int)((rsec % 3600) / 60);
            int second = (int)(rsec % 60);

            GameObject goTime = GenericHelper.FindChildByName(mGideItems[i], "time", false);
            UILabel uiTime = GenericHelper.FindChildWidgetByName<UILabel>(goTime, "time_remain", false);
            uiTime.text = hour + ":" + minute + ":" + second;
        }

        // The rebuild happens after the loop so that mGideItems is not replaced while it is being
        // walked.
        if(useless > 0)
        {
            if (mCurOptionType == OptionType.ring)
            {
                InitItems((int)ShopItemType.guanhuan);
            }
            else if (mCurOptionType == OptionType.trace)
            {
                InitItems((int)ShopItemType.guiji);
            }
            else if (mCurOptionType == OptionType.ball)
            {
                InitItems((int)ShopItemType.zidan);
            }
        }
    }
}
