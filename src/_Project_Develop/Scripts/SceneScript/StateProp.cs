/*
 * Runs the item-battle screen. On entry it builds the UI root, then asks the town server for the
 * player's item-battle info. When that JSON arrives, Init wires the buttons, marks which of the
 * four item columns are open, draws the starting items and fills a grid with one template per
 * configured prop. Clicking a prop or a locked column opens a purchase panel; confirming sends a
 * request to the town server, and a coroutine applies a successful result locally by deducting
 * diamonds and updating columns and templates. startItems, slotCount and the two unlock flags are
 * shared by all these paths, and the purchase handlers only exist once Init has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class StateProp : SceneState {
	
	/// <summary>
	/// Assigned only on the first OnEnter while it is still null; later instances do not replace
	/// it.
	/// </summary>
	protected static StateProp mShare = null;
	public static StateProp share {
		get {
			return mShare;
		}
	}
	private const int kMaxColumnAmount = 4;
	private const int kThirdColumnStars = 900;
	private const int kFourthColumnStars = 2000;

	private GameObject template;

	/// <summary>
	/// These mirror whether columns 3 and 4 are open. Init sets them from SlotCount, and
	/// WaitForOpenSlot sets them after a successful purchase.
	/// </summary>
	private bool unlockThirdSlot = false;
	private bool unlockFourthSlot = false;

	private UIGrid grid;
	private GameObject buttonAll;
	private GameObject purchaseColumn;
	private GameObject unlockColumn;
	private UILabel columnContents;
	private UILabel columnPrice;
	
	private GameObject purchaseProp;
	private UILabel description;
	private UILabel percentage;
	private UILabel propName;
	private GameObject unlockProp;
	private UILabel propPrice;
	private UISprite propLevel;
	private UISprite propIcon;

	private GameObject panelHelp;

	/// <summary>
	/// Grid children created by InitPropTemplates and destroyed by ClearTemplate.
	/// </summary>
	private List<GameObject> propTemplates = new List<GameObject>();
	/// <summary>
	/// Holds Column0 to Column3 in that order, so startItems[i] is drawn into columns[i].
	/// </summary>
	private List<GameObject> columns = new List<GameObject>();
	private List<int> startItems = new List<int>();
	/// <summary>
	/// Number of open columns; it stays at 2 until the server reply overwrites it.
	/// </summary>
	private int slotCount = 2;

	private GameObject m_objItemBattle;
	/// <summary>
	/// 1-based number of the visible tutorial page, matching the TutorialInfo01 to TutorialInfo04
	/// child names.
	/// </summary>
	private int m_nItemBattleTipsIndex = 1;

	private string m_getItemBattleInfo = "/game/town/itembattleinfo";
	private WWW m_wwwGetItemBattleInfo;

	private string m_openSlot = "/game/town/openslot";
	private WWW m_wwwOpenSlot;

	private string m_buyBattleItem = "/game/town/buybattleitem";
	private WWW m_wwwBuyBattleItem;

	public override void OnEnter ()
	{
		if (mShare == null)
		{
			mShare = this;
		}
		// CreateUI must run first so mUIRoot exists before the Init coroutine searches it.
		CreateUI ();
		GetItemInfo ();
	}

	public override void OnLeave ()
	{
		// ClearColumn also empties startItems, so the next entry rebuilds the owned items from the
		// server reply.
		ClearColumn ();
		ClearTemplate ();
		base.OnLeave ();
	}

	void CreateUI()
	{
		CreateUIRoot ("ui_scene_prop");
		GameObject btn_close = GenericHelper.FindChildByName (mUIRoot, "Btn_close", false);
		GenericHelper.NGUIOnClickSound (btn_close, ToMainCity);

		m_objItemBattle = GenericHelper.FindChildByName(mUIRoot, "ItemBattleTutorialTips", true);
		// The tips panel stays hidden until the Tutorial button calls ShowItemBattleTips.
		m_objItemBattle.SetActive(false);
		GameObject objHelp = GenericHelper.FindChildByName(mUIRoot, "Tutorial", true);
		GenericHelper.NGUIOnClickSound(objHelp, ShowItemBattleTips);

		objHelp = GenericHelper.FindChildByName(m_objItemBattle, "NextButton", true);
		GenericHelper.NGUIOnClickSound(objHelp, onNextTutorialInfo);
	}

	void GetItemInfo()
	{
		// With an empty session no request is sent, so the screen keeps only the close and
		// tutorial wiring from CreateUI.
		if (GameEntry.m_sSession != "") {
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Cookie", GameEntry.m_sSession);
			// Post-increment: this request sends the current shared sequence number, and the
			// counter moves on for the next request.
			headers.Add ("seq",(GameEntry.NetSeqID++).ToString());

			string urlString = "http://" + GameEntry.m_sTownServerIp+":"+GameEntry.m_nTownServerPort.ToString()+m_getItemBattleInfo;
			m_wwwGetItemBattleInfo = new WWW (urlString, null, headers);
			StartCoroutine (Init ());
		}
	}

	/// <summary>
	/// A transport error is only logged and an empty body is ignored. A login-elsewhere reply
	/// aborts. rt 0 builds the screen, and any other rt shows the noItemBattle tip.
	/// </summary>
	IEnumerator Init(){
		yield return m_wwwGetItemBattleInfo;
		if (m_wwwGetItemBattleInfo.error != null) {
			Debug.LogWarning ("fail to request: " + m_wwwGetItemBattleInfo.error);
		} else if (m_wwwGetItemBattleInfo.isDone && m_wwwGetItemBattleInfo.text != null && m_wwwGetItemBattleInfo.text != "") {
			JsonData jd = LitJson.JsonMapper.ToObject (m_wwwGetItemBattleInfo.text);
			if (GameEntry.CheckLoginAnotherPlace (jd)) {
				yield break;
			}
			int nResult = (int)jd ["rt"];
			if (nResult == 0) {
				UILabel title = GenericHelper.FindChildWidgetByName<UILabel> (mUIRoot, "Title", true);
				// The grade config is looked up from the player's star count, and GetGroupName
				// reduces its group name to a short label for the title.
				GradeConfig gradeconfig = ConfigInfoManager.CfgInfoMgr.GetGradeConfigCorrect (BattleStatus.mSelfCharacterBaseInfo.m_nStar);
				string group = GetGroupName (gradeconfig.GroupName);
				title.text = string.Format ("{0}-道具场", group);

				GameObject uiGrid = GenericHelper.FindChildByName (mUIRoot, "UIGrid", true);
				grid = uiGrid.GetComponent<UIGrid> ();
				template = ResManager.LoadNGUIRes ("ui_prop_template");

				GameObject rank = GenericHelper.FindChildByName (mUIRoot, "Rank", false);
				GenericHelper.NGUIOnClickSound (rank, ToRankList);

				GameObject matchBattle = GenericHelper.FindChildByName (mUIRoot, "MatchBattle", false);
				GenericHelper.NGUIOnClickSound (matchBattle, ToItemBattle);

				panelHelp = GenericHelper.FindChildByName (mUIRoot, "PanelHelp", true);
				GameObject btn_helpclose = GenericHelper.FindChildByName (panelHelp, "btn_helpclose", true);
				GenericHelper.NGUIOnClickSound (btn_helpclose, delegate(GameObject tem) {
					SetPanelHelp (false);
				});
				GameObject help = GenericHelper.FindChildByName (mUIRoot, "help", true);
				GenericHelper.NGUIOnClickSound (help, delegate(GameObject tem) {
					SetPanelHelp (true);
				});

				GameObject column0 = GenericHelper.FindChildByName (mUIRoot, "Column0", true);
				GameObject column1 = GenericHelper.FindChildByName (mUIRoot, "Column1", true);
				GameObject column2 = GenericHelper.FindChildByName (mUIRoot, "Column2", true);
				GameObject column3 = GenericHelper.FindChildByName (mUIRoot, "Column3", true);
				this.columns.Add (column0);
				this.columns.Add (column1);
				this.columns.Add (column2);
				this.columns.Add (column3);

				
				GameObject columnPanel = GenericHelper.FindChildByName (mUIRoot, "Panel", true);
				this.buttonAll = GenericHelper.FindChildByName (columnPanel, "ButtonAll", true);
				this.purchaseColumn = GenericHelper.FindChildByName (columnPanel, "PurchaseColumn", true);
				this.unlockColumn = GenericHelper.FindChildByName (columnPanel, "Unlock", true);
				this.columnContents = GenericHelper.FindChildWidgetByName<UILabel> (columnPanel, "Contents", true);
				this.columnPrice = GenericHelper.FindChildWidgetByName<UILabel> (columnPanel, "Price", true);
				
				this.purchaseProp = GenericHelper.FindChildByName (columnPanel, "PurchaseProp", true);
				this.percentage = GenericHelper.FindChildWidgetByName<UILabel> (purchaseProp, "Percentage", true);
				this.description = GenericHelper.FindChildWidgetByName<UILabel> (purchaseProp, "Description", true);
				this.propLevel = GenericHelper.FindChildWidgetByName<UISprite> (purchaseProp, "PropLevel", true);
				this.propName = GenericHelper.FindChildWidgetByName<UILabel> (purchaseProp, "PropName", true);
				this.propIcon = GenericHelper.FindChildWidgetByName<UISprite> (purchaseProp, "PropIcon", true);
				this.unlockProp = GenericHelper.FindChildByName (purchaseProp, "Unlock", true);
				this.propPrice = GenericHelper.FindChildWidgetByName<UILabel> (purchaseProp, "Price", true);
				
				GenericHelper.NGUIOnClickSound (this.buttonAll, OnButtonAll);
				
				unlockThirdSlot = false;
				unlockFourthSlot = false;
				// Example: SlotCount 3 hides column2's Lock and sets only unlockThirdSlot. Column3
				// stays locked and gets the purchase handler below.
				this.slotCount = (int)jd ["SlotCount"];
				if (this.slotCount == 3) {
					GameObject unlock = GenericHelper.FindChildByName (column2, "Lock",true);
					unlock.SetActive (false);
					unlockThirdSlot = true;
				} else if (this.slotCount == 4) {
					GameObject unlock = GenericHelper.FindChildByName (column2, "Lock",true);
					unlock.SetActive (false);
					unlockThirdSlot = true;
					GameObject unlock1 = GenericHelper.FindChildByName (column3, "Lock",true);
					unlock1.SetActive (false);
					unlockFourthSlot = true;
				}
				// Each still-locked column opens the purchase panel with its label, its 1-based
				// column number and its price.
				if (!unlockThirdSlot) {
					GenericHelper.NGUIOnClickSound (column2, delegate(GameObject tem) {
						ShowPurchaseColumn ("白银-老司机", 3, 300);
					});
				}
				if (!unlockFourthSlot) {
					GenericHelper.NGUIOnClickSound (column3, delegate(GameObject tem) {
						ShowPurchaseColumn ("黄金-老司机", 4, 500);
					});
				}
				
				// Duplicate ids in the reply are dropped, so each owned item takes one column.
				JsonData jdBi = jd ["BattleItem"];
				if (jdBi != null) {
					for (int i = 0; i < jdBi.Count; i++) {
						int id = (int)jdBi [i];
						if (!this.startItems.Contains (id)) {
							this.startItems.Add (id);
						}
					}
				}
				for (int i = 0; i < startItems.Count; i++) {
					string str = ConfigInfoManager.CfgInfoMgr.GetPropIcon (startItems [i]);
					// The column's Lock sprite doubles as the item icon slot; an item with an
					// empty icon name hides it.
					UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite> (columns [i], "Lock", true);
					if (string.IsNullOrEmpty (str)) {
						sprite.gameObject.SetActive (false);
					} else {
						sprite.spriteName = str;
						sprite.gameObject.SetActive (true);
					}
				}
				
				// Runs after startItems is filled so owned props get the owned effect instead of
				// the tween.
				InitPropTemplates ();
			} else {
				TipsBox.Create (StaticString.noItemBattle, 2.0f);
			}
		}
	}

	/// <summary>
	/// Closes the panel first, then checks in order: already owned, all four columns filled, no
	/// free open column, not enough diamonds; otherwise it asks for confirmation. Example:
	/// slotCount 3 with 3 items gives notEnoughColumn.
	/// </summary>
	private void OnBuyProp(PropConfig config)
	{
		OnButtonAll (null);
		if (startItems.Contains (config.propID)) {
			MessageBox.Create(StaticString.isStartItem , StaticString.yes);
			return;
		}
		if (this.startItems.Count < 4) {
			if (this.slotCount <= this.startItems.Count) {
				MessageBox.Create(StaticString.notEnoughColumn, StaticString.yes);
			} else if(config.price > BattleStatus.mSelfCharacterBaseInfo.m_nDiamond ) {
				MessageBox.Create ("您没有足够的水晶", StaticString.getmoney,StaticString.no, OnGetDiamond);
			}else {
				string str = string.Format(StaticString.confirmBuyProp , config.price ,config.propName);
				MessageBox.Create(str, StaticString.yes, StaticString.no, delegate() {
					ConfirmBuyProp(config);
				});
			}
		} else {
			MessageBox.Create(StaticString.hasFullColumn, StaticString.yes);
		}
	}

	private void ConfirmBuyProp(PropConfig config)
	{
		if (GameEntry.m_sSession != "") {
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Cookie", GameEntry.m_sSession);
    		// Passing body bytes to WWW makes this a POST with the form "id=<propID>" in UTF-8.
    		string postData = "id=" + config.propID.ToString ();
    		byte[] testByteTypeData = System.Text.Encoding.UTF8.GetBytes(postData);
			headers.Add ("seq",(GameEntry.NetSeqID++).ToString());

			string urlString = "http://" + GameEntry.m_sTownServerIp+":"+GameEntry.m_nTownServerPort.ToString()+m_buyBattleItem;
			m_wwwBuyBattleItem = new WWW (urlString, testByteTypeData, headers);
			StartCoroutine (WaitForBuyProp (config));
		}
	}

	IEnumerator WaitForBuyProp(PropConfig config){
		yield return m_wwwBuyBattleItem;
		if (m_wwwBuyBattleItem.error != null) {
			Debug.LogWarning ("fail to request: " + m_wwwBuyBattleItem.error);
		} else if (m_wwwBuyBattleItem.isDone && m_wwwBuyBattleItem.text != null && m_wwwBuyBattleItem.text != "") {
			JsonData jd = LitJson.JsonMapper.ToObject (m_wwwBuyBattleItem.text);
			if (GameEntry.CheckLoginAnotherPlace (jd)) {
				yield break;
			}
			int nResult = (int)jd ["rt"];
			if (nResult == 0) {
				// Diamonds are deducted locally by config.price; the reply is only checked for rt.
				BattleStatus.mSelfCharacterBaseInfo.m_nDiamond -= config.price;
				StateCommon.share.UpdateCoinAndDimond ();
				TipsBox.Create(StaticString.buyok,1.0f);

				// Indexed before the new id is added, so the icon goes into the next empty column.
				// Example: with 2 owned items it lands in columns[2].
				UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite> (columns [startItems.Count], "Lock", true);
				if (sprite) {
					sprite.spriteName = config.icon;
					sprite.gameObject.SetActive (true);
				}
				if (!startItems.Contains (config.propID)) {
					startItems.Add (config.propID);
				}
				int count = this.propTemplates.Count;
				// Templates are matched by their displayed name text, not by id. A match gets the
				// same owned look that InitPropTemplates gives: tween stopped, icon reset, get
				// effect and animator on.
				for (int i = 0; i < count; ++i) {
					UILabel propName = GenericHelper.FindChildWidgetByName<UILabel> (this.propTemplates [i], "PropName", true);
					if (propName && propName.text == config.propName) {
						GameObject propIcon = GenericHelper.FindChildByName (this.propTemplates [i], "PropIcon",true);
						propIcon.GetComponent<TweenPosition> ().enabled = false;
						propIcon.transform.localPosition = new Vector3 (2.0f, 31.0f, 0.0f);
						propIcon.transform.localRotation = Quaternion.identity;
						GameObject effect = GenericHelper.FindChildByName(this.propTemplates [i],"effect_geticon",true);
						GameObject getIcon = GenericHelper.FindChildByName (effect, "Effect",true);
						if(getIcon){
							getIcon.SetActive(true);
						}
						Animator ani = propIcon.gameObject.GetComponent<Animator> () as Animator;
						if (ani) {
							ani.enabled = true;
						}
					}
				}
			} else {
				TipsBox.Create (StaticString.buyItemBattleFail, 1.0f);
			}
		}
	}

	/// <summary>
	/// The first matching substring wins, in the order checked; a name matching none falls back to
	/// the first label.
	/// </summary>
	private string GetGroupName(string str)
	{
		string ret = string.Empty;
		if (str.Contains ("青铜")) {
			ret = "青铜";
		} else if (str.Contains ("白银")) {
			ret = "白银";
		} else if (str.Contains ("黄金")) {
			ret = "黄金";
		} else if (str.Contains ("大师")) {
			ret = "大师";
		} else if (str.Contains ("王者")) {
			ret = "王者";
		} else {
			ret = "青铜";
		}
		return ret;
	}
	
	/// <summary>
	/// Types 2, 3 and 4 get their own labels; any other value, including 0 or negatives, gets the
	/// default label.
	/// </summary>
	private string GetLevelString(int type)
	{
		string ret = string.Empty;
		if (type == 2) {
			ret = "稀有";
		}else if (type == 3) {
			ret = "史诗";
		}else if (type == 4) {
			ret = "传奇";
		}else {
			ret = "普通";
		}
		return ret;
	}

	public override void OnUpdate ()
	{
	}

	void ToMainCity(GameObject go)
	{
		StateMainCity.share.ToNull (true);
	}

	void ToRankList(GameObject go)
	{
		StateRank.SetCurOption(StateRank.RankOptions.gameItem);
		// The flag is set before switching to the rank state.
		BattleStatus.ToRankFromProp = true;
		StateMainCity.share.ToRank ();
	}

	/// <summary>
	/// Builds one template per PropInfo entry whose type is non-zero. Rarity 2 shows the badge
	/// sprite. Owned props get the effect and animator, and unowned ones get their TweenPosition
	/// enabled.
	/// </summary>
	void InitPropTemplates()
	{
		foreach (KeyValuePair<int,PropConfig> kvp in ConfigInfoManager.CfgInfoMgr.m_PropInfo ) {
			if(kvp.Value.type != 0){
				GameObject temp = NGUITools.AddChild (grid.gameObject, template);
				UILabel propName = GenericHelper.FindChildWidgetByName<UILabel> (temp, "PropName", true);
				if (propName) {
					propName.text = kvp.Value.propName;
				}
				UISprite propIcon = GenericHelper.FindChildWidgetByName<UISprite> (temp, "PropIcon", true);
				if (propIcon) {
					propIcon.spriteName = kvp.Value.icon;
				}
				UISprite propLevel = GenericHelper.FindChildWidgetByName<UISprite> (temp, "PropLevel", true);
				if (propLevel) {
					if(kvp.Value.rarity == 2) {
						propLevel.spriteName = "daoju-xiaopaizi";
						propLevel.gameObject.SetActive(true);
					}
					else{
						propLevel.gameObject.SetActive(false);
					}
				}
				if (startItems.Contains (kvp.Key)) {
					GameObject effect = GenericHelper.FindChildByName(temp,"effect_geticon",true);
					GameObject getIcon = GenericHelper.FindChildByName (effect, "Effect",true);
					if(getIcon){
						getIcon.SetActive(true);
					}
					Animator ani = propIcon.gameObject.GetComponent<Animator> () ;
					if (ani) {
						ani.enabled = true;
					}
				} else {
					if(propIcon){
						TweenPosition position = propIcon.gameObject.GetComponent<TweenPosition>() ;
						if(position){
							position.enabled = true;
						}
					}
				}
				// Copied into a local so each click handler keeps its own entry's config.
				PropConfig config = kvp.Value;
				GenericHelper.NGUIOnClickSound (temp, delegate(GameObject go) {
					ShowPurchaseProp (config);
				});
				temp.SetActive (true);
				this.propTemplates.Add (temp);
			}
		}
		// Asks the UIGrid to lay out the newly added children.
		this.grid.repositionNow = true;
	}

	void ClearTemplate()
	{
		foreach (GameObject item in this.propTemplates) {
			GameObject.Destroy(item);
		}
		this.propTemplates.Clear ();
	}

	void ClearColumn()
	{
		foreach (GameObject item in this.columns) {
			GameObject.Destroy(item);
		}
		this.columns.Clear ();
		this.startItems.Clear();
	}


	/// <summary>
	/// The unlock handler is re-registered on each call with this index and price. Its collider is
	/// off when that column is already unlocked. Example: index 4 with unlockFourthSlot false
	/// leaves it clickable.
	/// </summary>
	void ShowPurchaseColumn(string level,int index,int price)
	{
		string str = string.Format ("{0}段位才可以解锁第{1}个道具栏位哦", level, index);
		columnContents.text = str;
		columnPrice.text = price.ToString();
		GenericHelper.NGUIOnClickSound (unlockColumn, delegate(GameObject tem) {
			OnBuyColumn (index, price);
		});
		bool bEnable = (index == 3 && !unlockThirdSlot) || (index == 4 && !unlockFourthSlot) ;
		this.unlockColumn.GetComponent<BoxCollider> ().enabled = bEnable;
		buttonAll.SetActive (true);
		purchaseColumn.SetActive (true);
	}

	/// <summary>
	/// Column 4 requires column 3 first; then the diamond balance is checked against price.
	/// Example: 250 diamonds against a price of 300 gives the top-up prompt. The panel is closed in
	/// every branch.
	/// </summary>
	void OnBuyColumn(int index,int price)
	{
		if (index == 4 && !unlockThirdSlot) {
			MessageBox.Create (StaticString.unlockFormerColumn, StaticString.yes);
		} else if(BattleStatus.mSelfCharacterBaseInfo.m_nDiamond >= price ){
			MessageBox.Create (StaticString.confirmBuyColumn, StaticString.yes, StaticString.no, delegate() {
				ConfirmBuyColumn (index ,price);
			});
		}else {
			MessageBox.Create (StaticString.buycoinnotenoughdiamond, StaticString.getmoney,StaticString.no, OnGetDiamond);
		}
		OnButtonAll (null);
		
	}

	/// <summary>
	/// Sent without a body, and the request carries no column index.
	/// </summary>
	void ConfirmBuyColumn(int index,int price)
	{
		if (GameEntry.m_sSession != "") {
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Cookie", GameEntry.m_sSession);
			headers.Add ("seq",(GameEntry.NetSeqID++).ToString());

			string urlString = "http://" + GameEntry.m_sTownServerIp+":"+GameEntry.m_nTownServerPort.ToString()+m_openSlot;
			m_wwwOpenSlot = new WWW (urlString, null, headers);
			StartCoroutine (WaitForOpenSlot (index,price));
		}
	}

	/// <summary>
	/// On rt 0 the price is deducted locally. The lock spins and the effect plays until
	/// WaitForUnlockAni hides both, the column's collider is turned off so its purchase handler no
	/// longer fires, and slotCount grows by one.
	/// </summary>
	IEnumerator WaitForOpenSlot(int index,int price){
		yield return m_wwwOpenSlot;
		if (m_wwwOpenSlot.error != null) {
			Debug.LogWarning ("fail to request: " + m_wwwOpenSlot.error);
		} else if (m_wwwOpenSlot.isDone && m_wwwOpenSlot.text != null && m_wwwOpenSlot.text != "") {
			JsonData jd = LitJson.JsonMapper.ToObject (m_wwwOpenSlot.text);
			if (GameEntry.CheckLoginAnotherPlace (jd)) {
				yield break;
			}
			int nResult = (int)jd ["rt"];
			if (nResult == 0) {

				BattleStatus.mSelfCharacterBaseInfo.m_nDiamond -= price;
				StateCommon.share.UpdateCoinAndDimond();
				// index is 1-based, so column 3 maps to columns[2].
				GameObject column = GenericHelper.FindChildByName (columns [index-1], "Lock",true);
				GameObject effect = GenericHelper.FindChildByName(columns[index-1], "ui_dj_daojishi",true);
				effect.SetActive(true);
				StartCoroutine( WaitForUnlockAni( column,effect));


				TweenRotation tr = column.GetComponent<TweenRotation> () ;
				if (tr) {
					tr.enabled = true;
				}
				columns [index-1].GetComponent<BoxCollider> ().enabled = false;
				if (index == 3) {
					unlockThirdSlot = true;					
				} else if (index == 4) {
					unlockFourthSlot = true;
				}
				slotCount ++;

				AudioManager.AudioMgr.PlaySoundEffect("sound_027", 1.0f, false);
			} else {
				MessageBox.Create(StaticString.unlockColumnFail,StaticString.yes);
			}
		}
	}

	/// <summary>
	/// After 1.5 seconds the spin stops and the lock and effect are hidden; the null checks cover
	/// objects destroyed in the meantime.
	/// </summary>
	IEnumerator WaitForUnlockAni(GameObject go, GameObject effect)
	{
		yield return new WaitForSeconds(1.5f);
		TweenRotation tr = go.GetComponent<TweenRotation> () ;
		if (tr) {
			tr.enabled = false;
		}
		if(go){
			go.SetActive(false);
		}
		if(effect){
			effect.SetActive(false);
		}
	}

	public void OnGetDiamond()
	{
		// Sets the store's entry panel before switching so the store opens on the diamond panel.
		StateGameStore.fromShop = false;
		StateGameStore.m_nGoToState = StateGameStore.SWITCH_PANEL_STATE.SPS_DIAMOND;
		StateMainCity.share.ToGameStore ();
	}

	void ShowPurchaseProp(PropConfig config)
	{
		percentage.text = string.Format ("{0}%", config.probability);
		if (config.rarity == 2) {
			propLevel.spriteName = "daoju-xiaopaizi";
			propLevel.gameObject.SetActive(true);
		}
		else{
			propLevel.gameObject.SetActive(false);
		}
		propName.text = config.propName;
		propPrice.text = config.price.ToString ();
		description.text = config.des;
		propIcon.spriteName = config.icon;
		// An owned prop shows no price, a greyed sprite and an unclickable button, so it cannot be
		// bought twice.
		UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite> (unlockProp, "Sprite", true);
		bool haveProp = startItems.Contains (config.propID);
		propPrice.gameObject.SetActive (!haveProp);
		if (sprite) {
			if (haveProp) {
				sprite.SetGrey ();
			} else {
				sprite.SetNormal();
			}
		}
		GenericHelper.NGUIOnClickSound (unlockProp, delegate(GameObject template) {
			OnBuyProp (config);
		});
		unlockProp.GetComponent<BoxCollider> ().enabled = !haveProp;
		buttonAll.SetActive (true);
		purchaseProp.SetActive (true);
	}

	/// <summary>
	/// Hides the backdrop and both purchase panels; code also calls it with null because the
	/// argument is unused.
	/// </summary>
	void OnButtonAll(GameObject go)
	{
		this.buttonAll.SetActive (false);
		this.purchaseProp.SetActive (false);
		this.purchaseColumn.SetActive (false);
	}

	void ToItemBattle(GameObject go)
	{
		StateCommon.share.ToNull ();
		StateMainCity.share.ItemToFight ();
	}

	void SetPanelHelp(bool flag)
	{
		this.panelHelp.SetActive (flag);
	}

	public bool CheckPropInStartItem(int id)
	{
		if (this.startItems.Contains (id)) {
			return true;
		}
		return false;
	}

	public void ShowItemBattleTips(GameObject obj)
	{
		if(m_objItemBattle != null) {
			m_objItemBattle.SetActive(true);
		}
		// Resets to page 1 and activates TutorialInfo01; other pages are left in whatever state
		// they were.
		m_nItemBattleTipsIndex = 1;
		if (m_objItemBattle != null) {
			GameObject objTip = GenericHelper.FindChildByName (m_objItemBattle, "TutorialInfo01", true);
			if (objTip != null)
				objTip.SetActive (true);
		}
	}
	
	public void HideItemBattleTips()
	{
		if(m_objItemBattle != null) {
			m_objItemBattle.SetActive(false);
		}
	}

	/// <summary>
	/// Example: from page 2 it hides TutorialInfo02 and shows TutorialInfo03. From page 4 the index
	/// becomes 5, which is past the last page, so the panel closes.
	/// </summary>
	void onNextTutorialInfo(GameObject obj)
	{
		int nLastIndex = m_nItemBattleTipsIndex;

		m_nItemBattleTipsIndex++;

		if(m_nItemBattleTipsIndex > 4)
		{
			if (m_objItemBattle != null) 
			{
				GameObject objTip = GenericHelper.FindChildByName(m_objItemBattle, "TutorialInfo04", true);
				if(objTip != null)
					objTip.SetActive(false);
			}
			HideItemBattleTips();
			
			// While the tutorial is running, closing the tips also hides the tutorial state's tips
			// and advances the tutorial a step.
			if(TutorialManager.TutorialOpen)
			{
				// 进入第二步
				StateTutorial.StTutorial.HideItemBattleTips();
				TutorialManager.TutorialMgr.NextStep();
			}
		}
		else
		{
			if (m_objItemBattle != null) 
			{
				GameObject objTip = GenericHelper.FindChildByName(m_objItemBattle, "TutorialInfo0" + nLastIndex.ToString(), true);
				if(objTip != null)
					objTip.SetActive(false);
				
				objTip = GenericHelper.FindChildByName(m_objItemBattle, "TutorialInfo0" + m_nItemBattleTipsIndex.ToString(), true);
				if(objTip != null)
					objTip.SetActive(true);
			}
		}
	}
}
