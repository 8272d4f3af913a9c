/*
 * Redeems a gift code typed by the player by posting it to the town server and showing what it
 * granted. Clicking the draw button copies the input text and starts a web request, which a
 * coroutine waits on. On success the response updates the player's cached coin, diamond and bag
 * counts, and one row per reward is cloned from a template into a grid. Those rows are kept in a
 * list and destroyed when the state is left. Error codes show a short tip box instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Collections;
using LitJson;


public class StateExchangeGift : SceneState
{
    /// <summary>
    /// Instance reference set by Awake; if several instances wake, the last one to run Awake is the
    /// one returned.
    /// </summary>
    protected static StateExchangeGift m_StExchangeGift = null;
    public static StateExchangeGift StExchangeGift
    {
        get { return m_StExchangeGift; }
    }
    protected virtual void Awake()
    {
        m_StExchangeGift = this;
    }

    #region for ExchangeGift

    /// <summary>
    /// Path appended to the town server's host and port to form the request URL.
    /// </summary>
    private const string m_sExchangeGift = "/game/town/cdkeyaward";
    /// <summary>
    /// Pending or last request; exchangeGift checks it so that a new send cannot start while one is
    /// still running.
    /// </summary>
    private WWW m_wwwExchangeGift = null;

    #endregion

    #region UI


    private GameObject m_objRewardPanel = null;
    private GameObject m_objTwoItemPanel = null;
    private GameObject m_objThreeItemPanel = null;
    private UIInput m_uiInput = null;
    private TipsBox m_uiTipsBox = null;
    private GameObject grid = null;
    private GameObject template = null;
    private string m_sCDKey = string.Empty;

    #endregion

    /// <summary>
    /// Every reward row cloned from the template is added here so that OnLeave can destroy it.
    /// </summary>
    List<GameObject> templates = new List<GameObject>();

    // init
    public override void OnEnter()
    {
        Debug.LogWarning("StateExchangeGift start!");

        CreateUI();
        initInfo();
    }

    // update
    public override void OnUpdate()
    {
        // Forwards the per-frame update to whatever current holds, when it is set.
        if (current != null)
        {
            current.OnUpdate();
        }
    }

    // clear
    public override void OnLeave()
    {
        base.OnLeave();
        // Destroys the cloned reward rows so that entering the state again starts with an empty
        // grid.
        foreach (var t in templates)
            UnityEngine.Object.Destroy(t);
        templates.Clear();
    }

    private void CreateUI()
    {
        CreateUIRoot("ui_duihuan");

        GameObject buttonall = GenericHelper.FindChildByName(mUIRoot, "ButtonAll", false);
        GenericHelper.NGUIOnClickSound(buttonall, onBtnClose, "sound_001");

        GameObject objBtnStart = GenericHelper.FindChildByName(mUIRoot, "DrawReward", false);
        GenericHelper.NGUIOnClickSound(objBtnStart, onBtnExchangeGift, "sound_001");

        // Stays hidden until a successful exchange response switches it on.
        m_objRewardPanel = GenericHelper.FindChildByName(mUIRoot, "reward", true);
        m_objRewardPanel.SetActive(false);

        var objReward = GenericHelper.FindChildByName(m_objRewardPanel, "Panelhuodong", true);
        grid = GenericHelper.FindChildByName(objReward, "UIGrid", true);
        template = GenericHelper.FindChildByName(objReward, "template_item", true);
        m_objTwoItemPanel = GenericHelper.FindChildByName(m_objRewardPanel, "TwoItemPanel", true);
        m_objTwoItemPanel.SetActive(false);
        m_objThreeItemPanel = GenericHelper.FindChildByName(m_objRewardPanel, "ThreeItemPanel", true);
        m_objThreeItemPanel.SetActive(false);

        m_uiInput = GenericHelper.FindChildByName(mUIRoot, "txt", true).GetComponent<UIInput>();
    }

    private void initInfo()
    {

    }

    /// <summary>
    /// Leaves through the main city state, then dismisses any tip box still open from an earlier
    /// error.
    /// </summary>
    void onBtnClose(GameObject obj)
    {
        StateMainCity.share.ToNull(true);

        if (m_uiTipsBox != null)
        {
            m_uiTipsBox.CloseTips();
        }
    }

    void onBtnExchangeGift(GameObject obj)
    {
        if (m_uiInput != null)
        {
            // If no input was found, the previously stored key is sent again.
            m_sCDKey = m_uiInput.value;
        }

        exchangeGift();
    }

    void exchangeGift()
    {
        // Ignores clicks while an earlier request has not finished.
        if (m_wwwExchangeGift != null && !m_wwwExchangeGift.isDone)
            return;

        // A session is required; with an empty one only a warning is logged and nothing is sent.
        if (GameEntry.m_sSession != string.Empty)
        {
            // send to server
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Cookie", GameEntry.m_sSession);
            // Sends the counter's current value and then increments it; for example, 7 is sent and
            // the counter becomes 8.
            header.Add("seq", GameEntry.NetSeqID++ + "");

            string sCDKEY = "cdkey=" + m_sCDKey;
            byte[] bs = System.Text.Encoding.UTF8.GetBytes(sCDKEY);

            string sUrl = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_sExchangeGift;

            m_wwwExchangeGift = new WWW(sUrl, bs, header);

            StartCoroutine(ExchangeGiftToServer());
        }
        else
        {
            Debug.LogWarning("StateExchangeGift no session!");
        }
    }

    private IEnumerator ExchangeGiftToServer()
    {
        // Keeps a local reference so that this coroutine reads the request it was started for.
        WWW wwwExchangeGift = m_wwwExchangeGift;
        yield return wwwExchangeGift;
        if (wwwExchangeGift.error != null)
        {
            Debug.LogWarning("fail to request: " + wwwExchangeGift.error);
        }
        else
        {
            if (wwwExchangeGift.isDone && wwwExchangeGift.text != null)
            {
                JsonData jd = JsonMapper.ToObject(wwwExchangeGift.text);

                // When this check reports that the account logged in elsewhere, the coroutine
                // stops without handling the result.
                if (GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;

                int nResult = (int)jd["rt"];
                if (nResult == (int)ProtoErrorCode.SUCCESS)
                {
                    int nSkin = (int)jd["Skin"];
                    int nGold = (int)jd["Coin"];
                    int nDiamond = (int)jd["Diamond"];
                    JsonData itemJd = jd["Items"];
                    // The server returns new totals rather than amounts gained, so the gain is the
                    // new total minus the cached one; a cached 500 coins and a returned 800 give
                    // 300, shown as X300.
                    int nAddGold = nGold - BattleStatus.mSelfCharacterBaseInfo.m_nCoin;
                    int nAddDiamond = nDiamond - BattleStatus.mSelfCharacterBaseInfo.m_nDiamond;
                    BattleStatus.mSelfCharacterBaseInfo.m_nCoin = nGold;
                    BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = nDiamond;
                    StateCommon.share.UpdateCoinAndDimond();
                    // Reports the computed gains under the exchange coin and diamond labels.
                    TDGAVirtualCurrency.OnReward(nAddGold, StaticString.ExchangeGetCoin);
                    TDGAVirtualCurrency.OnReward(nAddDiamond, StaticString.ExchangeDiamond);


                    if (m_objRewardPanel != null)
                    {
                        m_objRewardPanel.SetActive(true);
                    }

                    // The reward panel's own close button uses the same close handler as the main
                    // one.
                    GameObject buttonall = GenericHelper.FindChildByName(m_objRewardPanel, "ButtonAll", true);
                    GenericHelper.NGUIOnClickSound(buttonall, onBtnClose, "sound_001");

                    // The gold and diamond rows are added on every success, even when the gain is
                    // zero.
                    var go = NGUITools.AddChild(grid, template);
                    templates.Add(go);
                    go.SetActive(true);
                    var label = GenericHelper.FindChildWidgetByName<UILabel>(go, "Label", true);
                    label.text = "X" + nAddGold;
                    var icon = GenericHelper.FindChildWidgetByName<UISprite>(go, "Icon", true);
                    icon.spriteName = "gold";
                    icon.atlas = UIAltasManager.Share.image_new;

                    var go1 = NGUITools.AddChild(grid, template);
                    templates.Add(go1);
                    go1.SetActive(true);
                    var label1 = GenericHelper.FindChildWidgetByName<UILabel>(go1, "Label", true);
                    label1.text = "X" + nAddDiamond;
                    var icon1 = GenericHelper.FindChildWidgetByName<UISprite>(go1, "Icon", true);
                    icon1.spriteName = "diamond";
                    icon1.atlas = UIAltasManager.Share.image_new;

                    // A skin row is added only when a skin config exists for the returned id.
                    SkinConfig item = ConfigInfoManager.CfgInfoMgr.GetSkinInfo(nSkin);
                    if (item != null)
                    {
                        var go2 = NGUITools.AddChild(grid, template);
                        templates.Add(go2);
                        go2.SetActive(true);
                        var label2 = GenericHelper.FindChildWidgetByName<UILabel>(go2, "Label", true);
                        label2.text = "X 1";
                        var icon2 = GenericHelper.FindChildWidgetByName<UISprite>(go2, "Icon", true);
                        icon2.spriteName = item.SkinIcon;
                        icon2.atlas = UIAltasManager.Share.image_pet;
                    }

                    // Items is an array of ids; only ids from item2ID up to item2ID plus 9999 are
                    // shown and added to the bag, and all others are skipped.
                    for (int i = 0; i < itemJd.Count; i++)
                    {
                        int id = (int)itemJd[i];
                        if (id >= StaticInt.item2ID && id < StaticInt.item2ID + 10000)
                        {
                            var temProp = NGUITools.AddChild(grid, template);
                            var labelProp = GenericHelper.FindChildWidgetByName<UILabel>(temProp, "Label", true);
                            var iconProp = GenericHelper.FindChildWidgetByName<UISprite>(temProp, "Icon", true);
                            ExpendItemConfig config;
                            ConfigInfoManager.CfgInfoMgr.m_ExpendItemConfig.TryGetValue(id, out config);
                            if (config != null)
                            {
                                iconProp.atlas = UIAltasManager.Share.image_shopIcon;
                                iconProp.spriteName = config.Icon;
                                labelProp.text = "X 1";
                            }
                            temProp.SetActive(true);
                            templates.Add(temProp);
                            //和后端约定10000内的id为消耗品id
                            if (BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.ContainsKey(id))
                            {
                                BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[id] += 1;
                            }
                            else
                            {
                                BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Add(id, 1);
                            }
                        }
                    }
                    // Asks the grid to lay out the newly added rows again.
                    grid.GetComponent<UIGrid>().repositionNow = true;
                }
                else if (nResult == (int)ProtoErrorCode.CDKEY_HAVE_USED)
                {
                    // Each error tip lasts 2 seconds; the reference is kept so that the close
                    // button can dismiss it.
                    m_uiTipsBox = TipsBox.Create(StaticString.exchangegifterror2, 2.0f);
                }
                else if (nResult == (int)ProtoErrorCode.CDKEY_INVALID)
                {
                    m_uiTipsBox = TipsBox.Create(StaticString.exchangegifterror3, 2.0f);
                }
                else
                {
                    // Any result code other than success, used key or invalid key gets the generic
                    // error tip.
                    m_uiTipsBox = TipsBox.Create(StaticString.exchangegifterror1, 2.0f);
                }
            }
        }
    }
}
