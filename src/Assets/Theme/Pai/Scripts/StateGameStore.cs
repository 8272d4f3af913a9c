/*
 * Runs the store scene. On entering, it loads the store info and builds the UI from the
 * ui_scene_jifeishop root. It then fills the diamond and gold grids from the shop config lists and
 * opens the tab named by m_nGoToState. The State property drives both the visible panel and the
 * tab highlight sprites. Diamond items go straight to GameStore.BuyProduct, while gold items ask
 * for confirmation, keep the product id and post a trade to the town server, whose JSON reply
 * replaces the player's coin and diamond totals. The clicked item's position is kept so a particle
 * effect can play there after a purchase.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class StateGameStore : SceneState 
{
	public enum SWITCH_PANEL_STATE
	{
		SPS_NONE = -1,
		SPS_DIAMOND = 0,	//宝石
		SPS_GOLD = 1,		//金币
		SPS_MEMBER = 2,		//包月
		SPS_MAX = 3,
	};

	/// <summary>
	/// Path appended to the town server's address and port in coinTradeByServer to form the trade
	/// URL.
	/// </summary>
	private const string m_sCointradeUrl = "/game/town/cointrade";
	
	private GameObject m_uiDiamondPanel = null;
	private GameObject m_uiGoldPanel = null;
	private GameObject m_uiMemberPanel = null;
	
	private UISprite m_uibtnDiamondMarkOn = null;
	private UISprite m_uibtnDiamondMarkOff = null;
	
	private UISprite m_uibtnGoldMarkOn = null;
	private UISprite m_uibtnGoldMarkOff = null;
	
	private UISprite m_uibtnMemberMarkOn = null;
	private UISprite m_uibtnMemberMarkOff = null;

    /// <summary>
    /// Inactive copy of the diamond panel's Template_Item; every diamond grid item is cloned from
    /// it.
    /// </summary>
    private GameObject m_objDiamondItem = null;
    private GameObject m_objUIGridInDiamond = null;
    private GameObject m_objGoldItem = null;
    private GameObject m_objUIGridInGold = null;

    /// <summary>
    /// Request built by coinTradeByServer and read by the CoinTradeToServer coroutine; each new
    /// trade replaces it.
    /// </summary>
    private WWW m_wwwCointrade = null;
    /// <summary>
    /// Product id of the gold item waiting for confirmation; empty means no trade is pending, and
    /// BuyCoin then does nothing.
    /// </summary>
    public string m_sCurrentBuyCoinPID = string.Empty;
    private GameObject m_objGetDiamond = null;
    private GameObject m_objGetGold = null;
    /// <summary>
    /// World position of the last clicked item's HeadSprite, where the get effect plays;
    /// Vector3.zero means no effect is pending.
    /// </summary>
    private Vector3 m_vEffectParticlePos = Vector3.zero;
    /// <summary>
    /// Local x and y for each diamond item's HeadSprite, with the row chosen by the item's config
    /// index; for example, item 1 is placed at (59, -18) and keeps its own z.
    /// </summary>
    private float[,] m_vDiamondImgPos = 
    { 
        {49, -30},
        {59, -18},
		{47, -20},
		{49, -21},
		{48, -21},
		{49, -24}
    };

    /// <summary>
    /// Same layout for gold items; for example, item 4 is placed at (47, -17).
    /// </summary>
    private float[,] m_vGoldImgPos = 
    { 
        {47, -30},
        {47, -21},
		{47, -21},
		{47, -21},
		{47, -17},
		{47, -19}
    };
    
    //初始位置
    public static SWITCH_PANEL_STATE m_nGoToState = SWITCH_PANEL_STATE.SPS_DIAMOND;
    /// <summary>
    /// Set by callers before entering; OnBtnReturn clears it and goes back to the shop instead of
    /// the main city.
    /// </summary>
    public static bool fromShop = false;
	
	public SWITCH_PANEL_STATE State
	{
		get { return m_nState; }
		// Setting the value already held is ignored, so the panels refresh only on a real change;
		// SPS_NONE is stored without touching the UI.
		set
		{
			if (m_nState == value)
			{
				return;
			}
			m_nState = value;
			if (m_nState != SWITCH_PANEL_STATE.SPS_NONE)
			{
				changeMainPanel();
				changeSwitchPanel();
			}
		}
	}

	private SWITCH_PANEL_STATE m_nState = SWITCH_PANEL_STATE.SPS_NONE;
	
	/// <summary>
	/// Set in Awake to the instance that woke last and read through StGameStore.
	/// </summary>
	protected static StateGameStore m_StGameStore = null;
	public static StateGameStore StGameStore
	{
		get { return m_StGameStore; }
	}
	protected virtual void Awake()
	{
		m_StGameStore = this;
		// Starts at SPS_NONE so the first ShowDiamondPanel or ShowGoldPanel counts as a change and
		// switches the panels.
		this.m_nState = SWITCH_PANEL_STATE.SPS_NONE;
	}

	public override void OnEnter()
	{
		Debug.LogWarning("StateGameStore start!");
        // CreateUI must run before initInfo, because initInfo uses the grids, templates and panels
        // that CreateUI looks up.
        GameStore.GameStoreInfo.LoadStoreInfo();
		CreateUI();
        initInfo();
	}
	
	// called every frame
	public override void OnUpdate()
	{
	    // current is inherited state; the frame update is forwarded only when it is set.
	    if (current != null)
	    {
	        current.OnUpdate();
	    }
	}
	
	public override void OnLeave()
	{
		Debug.LogWarning("StateGameStore over!");

        // The next entry opens on the diamond tab unless a caller sets m_nGoToState again.
        StateGameStore.m_nGoToState = SWITCH_PANEL_STATE.SPS_DIAMOND;
        base.OnLeave();
		ResManager.UnloadAllAssets();
		AssetBundleManager.Get().UnloadAll();
		RemoveChildren();

        // Reset so that State's same-value check does not skip the panel switch on the next
        // OnEnter; leaving on the diamond tab and coming back to it would otherwise change
        // nothing.
        this.m_nState = SWITCH_PANEL_STATE.SPS_NONE;
    }
	
	/// <summary>
	/// Each tab mark gets a click handler: diamond and gold set State through ShowDiamondPanel and
	/// ShowGoldPanel, while the member mark only shows a tip.
	/// </summary>
	private void CreateUI()
	{
		CreateUIRoot("ui_scene_jifeishop");
		
		GameObject obj = GenericHelper.FindChildByName(mUIRoot, "ButtonReturn", false);
		GenericHelper.NGUIOnClickSound(obj, OnBtnReturn, "sound_001");
		
		m_uiDiamondPanel = GenericHelper.FindChildByName(mUIRoot, "DiamondPanel", true);
		m_uiGoldPanel = GenericHelper.FindChildByName(mUIRoot, "GoldPanel", true);
		m_uiMemberPanel = GenericHelper.FindChildByName(mUIRoot, "MemberPanel", true);
		
		GameObject goDiamondMark = GenericHelper.FindChildByName(mUIRoot, "DiamondMark", true);
		m_uibtnDiamondMarkOn = GenericHelper.FindChildWidgetByName<UISprite>(goDiamondMark, "btn_on", true);
		m_uibtnDiamondMarkOff = GenericHelper.FindChildWidgetByName<UISprite>(goDiamondMark, "btn_off", true);
		GenericHelper.NGUIOnClickSound(goDiamondMark, ShowDiamondPanel, "sound_001");
		
		GameObject goGoldMark = GenericHelper.FindChildByName(mUIRoot, "GoldMark", true);
		m_uibtnGoldMarkOn = GenericHelper.FindChildWidgetByName<UISprite>(goGoldMark, "btn_on", true);
		m_uibtnGoldMarkOff = GenericHelper.FindChildWidgetByName<UISprite>(goGoldMark, "btn_off", true);
		GenericHelper.NGUIOnClickSound(goGoldMark, ShowGoldPanel, "sound_001");
				
		GameObject goMemberMark = GenericHelper.FindChildByName(mUIRoot, "MemberMark", true);
		m_uibtnMemberMarkOn = GenericHelper.FindChildWidgetByName<UISprite>(goMemberMark, "btn_on", true);
		m_uibtnMemberMarkOff = GenericHelper.FindChildWidgetByName<UISprite>(goMemberMark, "btn_off", true);
		GenericHelper.NGUIOnClickSound(goMemberMark, ShowMemberPanel, "sound_001");

        m_objDiamondItem = GenericHelper.FindChildByName(m_uiDiamondPanel.gameObject, "Template_Item", true);
        // The copy is made at the scene root, outside the grid, so clearGridObjs, which destroys
        // every grid child, cannot remove the template; NGUITools.AddChild clones this copy.
        m_objDiamondItem = GameObject.Instantiate(m_objDiamondItem) as GameObject;
        m_objDiamondItem.SetActive(false);
        m_objUIGridInDiamond = GenericHelper.FindChildByName(m_uiDiamondPanel.gameObject, "UIGrid", true);


        m_objGoldItem = GenericHelper.FindChildByName(m_uiGoldPanel.gameObject, "Template_Item", true);
        m_objGoldItem = GameObject.Instantiate(m_objGoldItem) as GameObject;
        m_objGoldItem.SetActive(false);
        m_objUIGridInGold = GenericHelper.FindChildByName(m_uiGoldPanel.gameObject, "UIGrid", true);

        // Effect holders for a finished purchase, positioned and shown by PlayGetDiamondEffect and
        // PlayGetGoldEffect.
        m_objGetDiamond = GenericHelper.FindChildByName(m_uiDiamondPanel, "getdiamond", true);
        m_objGetGold = GenericHelper.FindChildByName(m_uiGoldPanel, "getgold", true);
	}

    /// <summary>
    /// 初始化信息
    /// </summary>
    private void initInfo()
    {
        // Drops any gold trade left pending from an earlier visit.
        m_sCurrentBuyCoinPID = string.Empty;

        initDiamondPanel();
        initGoldPanel();

        // The tab comes from the static m_nGoToState; ShowMemberPanel only shows a tip and leaves
        // State as it is.
        switch (m_nGoToState)
        {
            case SWITCH_PANEL_STATE.SPS_DIAMOND:
                {
                    ShowDiamondPanel(null);
                }
                break;
            case SWITCH_PANEL_STATE.SPS_GOLD:
                {
                    ShowGoldPanel(null);
                }
                break;
            case SWITCH_PANEL_STATE.SPS_MEMBER:
                {
                    ShowMemberPanel(null);
                }
                break;
            default:
                {
                    ShowDiamondPanel(null);
                }
                break;
        }
    }
	
	private void OnBtnReturn(GameObject go)
	{
        // Return target priority: the shop if fromShop is set, then the Huodong start when
        // StateHuodong.toOtherFromFirstCharge is set, otherwise ToNull(true); fromShop is cleared
        // when used.
        if (StateGameStore.fromShop){
            StateGameStore.fromShop = false;
			StateMainCity.share.ToShop();
			return;
		}
		if (StateHuodong.toOtherFromFirstCharge) {
			StateMainCity.share.ToStartHuodong();
			return;
		}
		StateMainCity.share.ToNull(true);
	}
	
	private void ShowDiamondPanel(GameObject go)
	{
		this.State = SWITCH_PANEL_STATE.SPS_DIAMOND;
	}
	
	private void ShowGoldPanel(GameObject go)
	{
		this.State = SWITCH_PANEL_STATE.SPS_GOLD;
	}
	
	private void ShowMemberPanel(GameObject go)
	{
		// Shows the nofunction tip for 1 second without changing State.
		TipsBox.Create(StaticString.nofunction, 1f);
	}
	
	private void changeSwitchPanel()
	{
		// Turns on the on sprite for the current tab and the off sprites for the other two;
		// default shares the diamond branch, so any unlisted value highlights diamond.
		switch(this.m_nState)
		{
			case SWITCH_PANEL_STATE.SPS_DIAMOND:
			default:
				{
					if (this.m_uibtnDiamondMarkOn != null)
					{
						this.m_uibtnDiamondMarkOn.gameObject.SetActive(true);
					}
					if (this.m_uibtnDiamondMarkOff != null)
					{
						this.m_uibtnDiamondMarkOff.gameObject.SetActive(false);
					}
					if (this.m_uibtnGoldMarkOn != null)
					{
						this.m_uibtnGoldMarkOn.gameObject.SetActive(false);
					}
					if (this.m_uibtnGoldMarkOff != null)
					{
						this.m_uibtnGoldMarkOff.gameObject.SetActive(true);
					}
					if (this.m_uibtnMemberMarkOn != null)
					{
						this.m_uibtnMemberMarkOn.gameObject.SetActive(false);
					}
					if (this.m_uibtnMemberMarkOff != null)
					{
						this.m_uibtnMemberMarkOff.gameObject.SetActive(true);
					}
				}
				break;
			case SWITCH_PANEL_STATE.SPS_GOLD:
				{
					if (this.m_uibtnDiamondMarkOn != null)
					{
						this.m_uibtnDiamondMarkOn.gameObject.SetActive(false);
					}
					if (this.m_uibtnDiamondMarkOff != null)
					{
						this.m_uibtnDiamondMarkOff.gameObject.SetActive(true);
					}
					if (this.m_uibtnGoldMarkOn != null)
					{
						this.m_uibtnGoldMarkOn.gameObject.SetActive(true);
					}
					if (this.m_uibtnGoldMarkOff != null)
					{
						this.m_uibtnGoldMarkOff.gameObject.SetActive(false);
					}
					if (this.m_uibtnMemberMarkOn != null)
					{
						this.m_uibtnMemberMarkOn.gameObject.SetActive(false);
					}
					if (this.m_uibtnMemberMarkOff != null)
					{
						this.m_uibtnMemberMarkOff.gameObject.SetActive(true);
					}
				}
				break;
			case SWITCH_PANEL_STATE.SPS_MEMBER:
				{
					if (this.m_uibtnDiamondMarkOn != null)
					{
						this.m_uibtnDiamondMarkOn.gameObject.SetActive(false);
					}
					if (this.m_uibtnDiamondMarkOff != null)
					{
						this.m_uibtnDiamondMarkOff.gameObject.SetActive(true);
					}
					if (this.m_uibtnGoldMarkOn != null)
					{
						this.m_uibtnGoldMarkOn.gameObject.SetActive(false);
					}
					if (this.m_uibtnGoldMarkOff != null)
					{
						this.m_uibtnGoldMarkOff.gameObject.SetActive(true);
					}
					if (this.m_uibtnMemberMarkOn != null)
					{
						this.m_uibtnMemberMarkOn.gameObject.SetActive(true);
					}
					if (this.m_uibtnMemberMarkOff != null)
					{
						this.m_uibtnMemberMarkOff.gameObject.SetActive(false);
					}
				}
				break;
		}
	}
	
	private void changeMainPanel()
	{
		// Shows the panel for the current state and hides the others; each case also hides the get
		// effect of the other currency, so an effect does not stay over another tab.
		switch(this.m_nState)
		{
			case SWITCH_PANEL_STATE.SPS_DIAMOND:
			default:
				{
					if (this.m_uiDiamondPanel != null)
					{
						this.m_uiDiamondPanel.gameObject.SetActive(true);
                        this.m_objGetGold.SetActive(false);
					}
					if (this.m_uiGoldPanel != null)
					{
                        this.m_uiGoldPanel.gameObject.SetActive(false);
					}
					if (this.m_uiMemberPanel != null)
					{
						this.m_uiMemberPanel.gameObject.SetActive(false);
					}
				}
				break;
			case SWITCH_PANEL_STATE.SPS_GOLD:
				{
					if (this.m_uiDiamondPanel != null)
					{
						this.m_uiDiamondPanel.gameObject.SetActive(false);
					}
					if (this.m_uiGoldPanel != null)
					{
                        this.m_objGetDiamond.SetActive(false);
						this.m_uiGoldPanel.gameObject.SetActive(true);
					}
					if (this.m_uiMemberPanel != null)
					{
						this.m_uiMemberPanel.gameObject.SetActive(false);
					}
				}
				break;
			case SWITCH_PANEL_STATE.SPS_MEMBER:
				{
					if (this.m_uiDiamondPanel != null)
					{
						this.m_uiDiamondPanel.gameObject.SetActive(false);
					}
					if (this.m_uiGoldPanel != null)
					{
						this.m_uiGoldPanel.gameObject.SetActive(false);
					}
					if (this.m_uiMemberPanel != null)
					{
                        this.m_objGetDiamond.SetActive(false);
                        this.m_objGetGold.SetActive(false);
						this.m_uiMemberPanel.gameObject.SetActive(true);
					}
				}
				break;
		}
	}

    /// <summary>
    /// 创建宝石商店信息
    /// </summary>
    private void initDiamondPanel()
    {
        // Empties the grid first, so calling this again does not duplicate items.
        clearGridObjs(this.m_objUIGridInDiamond);

        List<GameObject> objItemList = new List<GameObject>();

        List<ShopConfig> cfgList = null;
        // Key 2 selects the list read here and again in buyDiamondProduct.
        if (ConfigInfoManager.CfgInfoMgr.m_ShopConfigInfo.TryGetValue(2, out cfgList))
        {
            for (int i = 0; i < cfgList.Count; ++i)
            {
                // Null entries are skipped but the index still advances, so item names keep the
                // config index; with entry 3 null, the items are named 0, 1, 2, 4 and 5.
                if (cfgList[i] == null)
                {
                    continue;
                }

                GameObject objItem = NGUITools.AddChild(this.m_objUIGridInDiamond, this.m_objDiamondItem);
                // buyDiamondProduct parses this name back to look up the same config entry.
                objItem.name = i.ToString();
                // Items stay inactive while they are filled in and are all activated together
                // after the grid reposition is requested.
                objItem.SetActive(false);
                objItemList.Add(objItem);

                UISprite uiSpriteHeadSprite = GenericHelper.FindChildWidgetByName<UISprite>(objItem, "HeadSprite", true);
                uiSpriteHeadSprite.spriteName = cfgList[i].Image;
                // The sprite is resized to its atlas sprite's native size.
                uiSpriteHeadSprite.width = uiSpriteHeadSprite.GetAtlasSprite().width;
                uiSpriteHeadSprite.height = uiSpriteHeadSprite.GetAtlasSprite().height;
                uiSpriteHeadSprite.transform.localPosition = 
                    new Vector3(m_vDiamondImgPos[i,0], m_vDiamondImgPos[i,1], 
                                uiSpriteHeadSprite.transform.localPosition.z);

                UILabel uiLabelName = GenericHelper.FindChildWidgetByName<UILabel>(objItem, "name", true);
                uiLabelName.text = cfgList[i].Des;

                UISprite uiSpriteSprite = GenericHelper.FindChildWidgetByName<UISprite>(objItem, "Sprite", true);
                UILabel uiLabelSale = uiSpriteSprite.GetComponentInChildren<UILabel>(true);
                // The sale fraction is shown as a whole percent, so 0.15 gives 15 in
                // saleProductName; a sale of zero hides the badge's parent.
                uiLabelSale.text = string.Format(StaticString.saleProductName, (int)(cfgList[i].Sale * 100));
                if (cfgList[i].Sale == 0)
                {
                    uiLabelSale.parent.gameObject.SetActive(false);
                }

                UILabel uiLabelPrice = GenericHelper.FindChildWidgetByName<UILabel>(objItem, "jiage", true);
                // Diamond prices get a ¥ prefix, unlike gold prices.
                uiLabelPrice.text = "¥" + string.Format("{0}", cfgList[i].Value1);

                GenericHelper.NGUIOnClickSound(objItem, buyDiamondProduct, "sound_001");
            }
            
            // Asks the UIGrid to lay out the newly added children.
            this.m_objUIGridInDiamond.GetComponent<UIGrid>().repositionNow = true;

            for (int i = 0; i < objItemList.Count; ++i)
            {
                objItemList[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// 创建金币商店信息
    /// </summary>
    private void initGoldPanel()
    {
        clearGridObjs(this.m_objUIGridInGold);

        List<GameObject> objItemList = new List<GameObject>();

        List<ShopConfig> cfgList = null;
        // Key 1 selects the gold list, which buyGoldProduct reads again with the same key.
        if (ConfigInfoManager.CfgInfoMgr.m_ShopConfigInfo.TryGetValue(1, out cfgList))
        {
            for (int i = 0; i < cfgList.Count; ++i)
            {
                if (cfgList[i] == null)
                {
                    continue;
                }

                GameObject objItem = NGUITools.AddChild(this.m_objUIGridInGold, this.m_objGoldItem);
                objItem.name = i.ToString();
                objItem.SetActive(false);
                objItemList.Add(objItem);


                UISprite uiSpriteHeadSprite = GenericHelper.FindChildWidgetByName<UISprite>(objItem, "HeadSprite", true);
                uiSpriteHeadSprite.spriteName = cfgList[i].Image;
                uiSpriteHeadSprite.width = uiSpriteHeadSprite.GetAtlasSprite().width;
                uiSpriteHeadSprite.height = uiSpriteHeadSprite.GetAtlasSprite().height;
                uiSpriteHeadSprite.transform.localPosition = 
                    new Vector3(m_vGoldImgPos[i,0], m_vGoldImgPos[i,1], 
                                uiSpriteHeadSprite.transform.localPosition.z);

                UILabel uiLabelName = GenericHelper.FindChildWidgetByName<UILabel>(objItem, "name", true);
                uiLabelName.text = cfgList[i].Des;

                UISprite uiSpriteSprite = GenericHelper.FindChildWidgetByName<UISprite>(objItem, "Sprite", true);
                UILabel uiLabelSale = uiSpriteSprite.GetComponentInChildren<UILabel>(true);
                uiLabelSale.text = string.Format(StaticString.saleProductName, (int)(cfgList[i].Sale * 100));
                if (cfgList[i].Sale == 0)
                {
                    uiLabelSale.parent.gameObject.SetActive(false);
                }
                    
                UILabel uiLabelPrice = GenericHelper.FindChildWidgetByName<UILabel>(objItem, "jiage", true);
                // Gold prices are shown as the bare Value1, with no currency sign.
                uiLabelPrice.text = string.Format("{0}", cfgList[i].Value1);
            
                GenericHelper.NGUIOnClickSound(objItem, buyGoldProduct, "sound_001");
            }
            this.m_objUIGridInGold.GetComponent<UIGrid>().repositionNow = true;

            for (int i = 0; i < objItemList.Count; ++i)
            {
                objItemList[i].SetActive(true);
            }
        }
    }

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    /// <summary>
    /// 清空GridObjs的items
    /// </summary>
    /// <param name="objUIGrid"></param>
    private void clearGridObjs(GameObject objUIGrid)
    {
        // Children are collected first and destroyed afterwards, since destroying while indexing
        // would shift later children down and skip some of them.
        List<GameObject> objRemoveList = new List<GameObject>();
        if (objUIGrid != null)
        {
            for (int i = 0; i < objUIGrid.transform.childCount; ++i)
            {
                Transform trans = objUIGrid.transform.GetChild(i);
                if (trans != null && trans.gameObject != null)
                {
                    objRemoveList.Add(trans.gameObject);
                }
            }

            for (int i = 0; i < objRemoveList.Count; ++i)
            {
                // DestroyImmediate removes each child at once, so the items added right after this
                // do not sit beside old ones waiting for deferred destruction.
                GameObject.DestroyImmediate(objRemoveList[i]);
            }
            objUIGrid.GetComponent<UIGrid>().repositionNow = true;
        }
    }

    /// <summary>
    /// 购买宝石
    /// </summary>
    /// <param name="obj"></param>
    private void buyDiamondProduct(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        int nIndex = 0;
        // The name is the config index set by initDiamondPanel; a name that does not parse is
        // ignored.
        if (int.TryParse(obj.name, out nIndex))
        {
            ShopConfig config = ConfigInfoManager.CfgInfoMgr.GetShopConfigByIndex(2, nIndex);
            if (config != null)
            {               
                // Hands ProductID, Des and Value1 (the price shown) to GameStore, then keeps the
                // HeadSprite position for PlayGetDiamondEffect.
                GameStore.GameStoreInfo.BuyProduct(config.ProductID, config.Des, config.Value1);
                this.m_vEffectParticlePos = obj.transform.Find("HeadSprite").transform.position;   
            }
        }

    }

    /// <summary>
    /// 购买金币
    /// </summary>
    /// <param name="obj"></param>
    private void buyGoldProduct(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        int nIndex = 0;
        if (int.TryParse(obj.name, out nIndex))
        {
            ShopConfig config = ConfigInfoManager.CfgInfoMgr.GetShopConfigByIndex(1, nIndex);
            if (config != null)
            {   
                // Asks for confirmation with Value1 and Value2 filled into buycoinusediamond; yes
                // calls BuyCoin and no calls CannelBuyCoin. The product id is stored so BuyCoin
                // knows what to trade.
                MessageBox.Create(string.Format(StaticString.buycoinusediamond, config.Value1, config.Value2),
                                  StaticString.yes1, StaticString.no1, BuyCoin, CannelBuyCoin);
                this.m_sCurrentBuyCoinPID = config.ProductID;
                this.m_vEffectParticlePos = obj.transform.Find("HeadSprite").transform.position;
            }
        }
    }
	
	/// <summary>
	/// 使用宝石购买金币
	/// </summary>
	public void BuyCoin()
	{
        // Does nothing after CannelBuyCoin or a finished trade has cleared the id.
        if (this.m_sCurrentBuyCoinPID != string.Empty)
        {
            coinTradeByServer(this.m_sCurrentBuyCoinPID);
        }
	}
	
    /// <summary>
    /// 取消购买金币
    /// </summary>
	public void CannelBuyCoin()
	{
        this.m_sCurrentBuyCoinPID = string.Empty;
	}


    /// <summary>
    /// 到服务器发送购买金币消息
    /// </summary>
    /// <param name="sProductID"></param>
    private void coinTradeByServer(string sProductID)
    {
        // A session cookie is required; without one the trade is only logged.
        if (GameEntry.m_sSession != string.Empty)
        {
            ShopConfig shopConfig = ConfigInfoManager.CfgInfoMgr.GetShopConfigByProductID(sProductID);
            if (shopConfig != null)
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();

                headers.Add("Cookie", GameEntry.m_sSession);
                // seq takes the current NetSeqID and then increments the shared counter, so each
                // request carries the next number.
                headers.Add("seq", (GameEntry.NetSeqID++).ToString());

                // The body is form data carrying the config's ShopStoreID, not the ProductID used
                // to find the config.
                string szPostData = "id=" + shopConfig.ShopStoreID.ToString();
                byte[] postData = System.Text.Encoding.UTF8.GetBytes(szPostData);

                string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() +
                            StateGameStore.m_sCointradeUrl;

                // Giving post data makes this a POST; the coroutine waits for the reply and reads
                // it.
                m_wwwCointrade = new WWW(url, postData, headers);
                StartCoroutine(CoinTradeToServer());
            }
        }
        else
        {
            Debug.LogWarning("StateGameStore no session!");
            return;
        }
    }

    /// <summary>
    /// 购买金币结果
    /// </summary>
    /// <returns></returns>
    IEnumerator CoinTradeToServer()
    {
        yield return m_wwwCointrade;

        // A network error ends the coroutine after logging it.
        if (null != m_wwwCointrade.error)
        {
            Debug.LogWarning("fail to request: " + m_wwwCointrade.error);
            yield break;
        }

        if (m_wwwCointrade.isDone)
        {
            if (null != m_wwwCointrade.text)
            {
                LitJson.JsonData jd = LitJson.JsonMapper.ToObject(m_wwwCointrade.text);
                // Stops handling the reply when CheckLoginAnotherPlace returns true for it.
                if (GameEntry.CheckLoginAnotherPlace(jd))
                {
                    yield break;
                }

                // When rt is not the success code, a not-enough-diamond result offers a button
                // that switches to the diamond panel through changToDiamondPanel; any other result
                // shows the generic failure box.
                int nResult = (int)jd["rt"];
                if (nResult != (int)Consts.CoinTradeReturnValue.CORR_SUCC)
                {
                    if (nResult == (int)Consts.CoinTradeReturnValue.CORR_NOTENOUGH_DIAMOND)
                    {
                        MessageBox.Create(StaticString.buycoinnotenoughdiamond, StaticString.getmoney,
                                          StaticString.no, changToDiamondPanel, null);
                    }
                    else
                    {
                        MessageBox.Create(StaticString.buyappleproductfail, StaticString.yes);
                    }
                }
                else
                {
                    // PlayGetGoldEffect is passed to the success box as its callback.
                    MessageBox.Create(StaticString.buyok, StaticString.yes, null, PlayGetGoldEffect);

                    // The server totals replace the local ones, and the differences are taken from
                    // the old values first; coins going from 1000 to 6000 and diamonds from 100 to
                    // 90 give nAddCoin 5000 and nUseDaimond 10.
                    int nCoin = (int)jd["Coin"];
                    int nDiamond = (int)jd["Diamond"];

                    //设置TD统计元宝
                    int nAddCoin = nCoin - BattleStatus.mSelfCharacterBaseInfo.m_nCoin;
                    int nUseDaimond = BattleStatus.mSelfCharacterBaseInfo.m_nDiamond - nDiamond;

                    BattleStatus.mSelfCharacterBaseInfo.m_nCoin = nCoin;
                    BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = nDiamond;

                    // Refreshes the shared coin and diamond display with the new totals.
                    StateCommon.share.UpdateCoinAndDimond();

                    // Only positive differences are reported to the analytics calls.
                    if (nAddCoin > 0){
                        TDGAVirtualCurrency.OnReward(nAddCoin, StaticString.PurchaseGetCoin);
                    }
                    if (nUseDaimond > 0){
                        TDGAItem.OnPurchase(StaticString.PurchaseUseDiamond, nUseDaimond, nAddCoin);
                    }
                }
            }

            // Clears the pending id once a finished reply has been handled.
            this.m_sCurrentBuyCoinPID = string.Empty;
        }
    }

    /// <summary>
    /// 播放购买宝石特效
    /// </summary>
    public void PlayGetDiamondEffect()
    {
        // Runs only when a position is stored; resetting it to zero means one purchase plays the
        // effect once.
        if (this.m_objGetDiamond != null && this.m_vEffectParticlePos != Vector3.zero)
        {
            this.m_objGetDiamond.transform.position = this.m_vEffectParticlePos;
            this.m_vEffectParticlePos = Vector3.zero;
            this.m_objGetDiamond.SetActive(true);

            ParticleSystem particle = this.m_objGetDiamond.GetComponentInChildren<ParticleSystem>(true);
            if (particle != null)
            {
                // Stop before Play restarts the particle from the beginning even if it is still
                // playing.
                particle.Stop();
                particle.Play();
                AudioManager.AudioMgr.PlaySoundEffect("sound_028");
            }

            // Restarting the hide coroutine leaves only one loop waiting on this particle.
            StopCoroutine("HideDiamondEffect");
            StartCoroutine("HideDiamondEffect");
        }
    }

    public void PlayGetGoldEffect()
    {
        if (this.m_objGetGold != null && this.m_vEffectParticlePos != Vector3.zero)
        {
            this.m_objGetGold.transform.position = this.m_vEffectParticlePos;
            this.m_vEffectParticlePos = Vector3.zero;
            this.m_objGetGold.SetActive(true);

            ParticleSystem particle = this.m_objGetGold.GetComponentInChildren<ParticleSystem>(true);
            if (particle != null)
            {
                particle.Stop();
                particle.Play();
                AudioManager.AudioMgr.PlaySoundEffect("sound_029");
            }

            StopCoroutine("HideGoldEffect");
            StartCoroutine("HideGoldEffect");
        }
    }

    /// <summary>
    /// Waits frame by frame until the particle stops playing, then hides the holder; the repeated
    /// null checks cover objects destroyed while waiting.
    /// </summary>
    private IEnumerator HideGoldEffect()
    {
        if (this.m_objGetGold != null)
        {
            ParticleSystem particle = this.m_objGetGold.GetComponentInChildren<ParticleSystem>(true);
            if (particle != null)
            {
                while (particle != null && particle.isPlaying == true)
                {
                    yield return null;
                }
                if (this.m_objGetGold != null)
                {
                    this.m_objGetGold.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Diamond counterpart of HideGoldEffect, started by PlayGetDiamondEffect.
    /// </summary>
    private IEnumerator HideDiamondEffect()
    {
        if (this.m_objGetDiamond != null)
        {
            ParticleSystem particle = this.m_objGetDiamond.GetComponentInChildren<ParticleSystem>(true);
            if (particle != null)
            {
                while (particle != null && particle.isPlaying == true)
                {
                    yield return null;
                }
                if (this.m_objGetDiamond != null)
                {
                    this.m_objGetDiamond.SetActive(false);
                }
            }
        }
    }
	
	/// <summary>
	/// Parameterless callback for the not-enough-diamond box, forwarding to ShowDiamondPanel.
	/// </summary>
	private void changToDiamondPanel()
	{
		 ShowDiamondPanel (null);
	}
}
