/*
 * Drives the home screen. On entry it builds the UI root once, then re-reads the player's name,
 * grade, counters, head icons and badge states from BattleStatus each time it is entered. The
 * static share reference is claimed by the first instance to enter and is cleared on leave, so
 * other states reach this screen through it only while it is active. Many buttons check
 * TutorialOpen, forward to StateMainCity.share and close the quest arrow. The Update* and
 * Set*RedPot methods let other code refresh parts of the screen without a full rebuild. SetUiInfo
 * pads signDays and signBox before it calls SetAllRedPot, and SetSigninRedPot indexes into both
 * lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using ProtoLib;

public class StateCommon : SceneState
{
	/// <summary>
	/// Cached by SetUiInfo so that UpdateCoinAndDimond can refresh the top counters without
	/// searching the hierarchy again. They stay null until SetUiInfo runs, and the update checks
	/// allow for that.
	/// </summary>
	private UILabel starLabel;
	private UILabel goldLabel;
	private UILabel diamondLabel;

	/// <summary>
	/// Cached for UpdateNickName in the same way as the counter labels above.
	/// </summary>
	private UILabel nameLabel;

	public UILabel _matchkaisai;
	public UILabel _matchTimer;
	public bool _blnShowTimer;

	public GameObject _objMatchState;
	public GameObject _objMatchIconRedPoint;
	
	public GameObject btn_createRoom, btn_match, btn_match_notice;

	/// <summary>
	/// Reset to false on each SetUiInfo and flipped by each OnBtnScale call that gets past the
	/// tutorial guard.
	/// </summary>
	private bool m_bScale;
	private TweenScaleAnimation m_scaleTweenScale;
	private AndroidJavaClass jc;
	private AndroidJavaObject jo;

	/// <summary>
	/// Set by OnEnter only when it is empty, and cleared by OnLeave, so share is null whenever this
	/// screen is not active.
	/// </summary>
	protected static StateCommon mShare = null;
	public static StateCommon share
	{
		get {
			return mShare;
		}
	}
	
	/// <summary>
	/// A second instance that enters while share is already set does not replace it. AddStates and
	/// CreateUI run only while mUIRoot is null, which means on the first entry. Later entries reuse
	/// the hidden root and only refresh its contents.
	/// </summary>
	public override void OnEnter ()
	{  
		if (mShare == null)
		{
			mShare = this;
		}

		if (mUIRoot == null)
		{
			AddStates();
			CreateUI();
		}
		
		mUIRoot.SetActive(true);
		SetUiInfo();
	}
	
	void CreateUI ()
	{
		CreateUIRoot("ui_scene_home");
	}
	
	public override void OnUpdate ()
	{
		if (current != null)
			current.OnUpdate();
	}
	
	/// <summary>
	/// Finds each widget by child name under the root and fills it from mSelfCharacterBaseInfo.
	/// Label and sprite lookups are null-checked, but most button lookups are used directly, so
	/// those named children must exist in the prefab.
	/// </summary>
	private void SetUiInfo()
	{
		GameObject playerKuanGameObject = GenericHelper.FindChildByName(mUIRoot, "player_kuan");
		nameLabel = GenericHelper.FindChildWidgetByName <UILabel>(playerKuanGameObject, "name");
		if (nameLabel)
		{
			nameLabel.text = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;
		}
		BoxCollider bc = playerKuanGameObject.GetComponentInChildren<BoxCollider>();
		if (bc != null)
		{
			GenericHelper.NGUIOnClickSound(bc.gameObject, gotoRoleInfoSetHeadFream);
		}

		UILabel gradeLabel = GenericHelper.FindChildWidgetByName<UILabel>(playerKuanGameObject, "grade");
		if (gradeLabel)
		{
			string gradeName = StateRoleInfo.ConfigInfo.GetGradeName(BattleStatus.mSelfCharacterBaseInfo.m_nStar);
			int nextStar = StateRoleInfo.ConfigInfo.GetNextNeedStarNum(gradeName);
			// Shows the fixed prefix, the grade name, the current stars and the next grade's star
			// requirement. For example, 12 stars with a next requirement of 20 ends in "12/20".
			gradeLabel.text = "段位" + "   " + gradeName + "   " + BattleStatus.mSelfCharacterBaseInfo.m_nStar.ToString() + "/" + nextStar.ToString();
		}
		
		// Cleared first so that repeated entries do not pile up duplicates. The "star" children of
		// jianbei, gold and diamond are then added, three entries in all, and any of them may be
		// null.
		effect.Clear();
		GameObject starGameObject = GenericHelper.FindChildByName(mUIRoot, "jianbei");
		GameObject effectStar = GenericHelper.FindChildByName(starGameObject, "star");
		effect.Add(effectStar);
		starLabel = GenericHelper.FindChildWidgetByName<UILabel>(starGameObject, "Label");
		if (starLabel)
		{
			starLabel.text = BattleStatus.mSelfCharacterBaseInfo.m_nStar.ToString();
		}
		
		GameObject goldGameObject = GenericHelper.FindChildByName(mUIRoot, "gold");
		effectStar = GenericHelper.FindChildByName(goldGameObject, "star");
		effect.Add(effectStar);
		goldLabel = GenericHelper.FindChildWidgetByName <UILabel>(goldGameObject, "Label");
		if (goldLabel)
		{
			goldLabel.text = BattleStatus.mSelfCharacterBaseInfo.m_nCoin.ToString();
		}
		
		GameObject diamondGameObject = GenericHelper.FindChildByName(mUIRoot, "diamond");
		effectStar = GenericHelper.FindChildByName(diamondGameObject, "star");
		effect.Add(effectStar);
		diamondLabel = GenericHelper.FindChildWidgetByName <UILabel>(diamondGameObject, "Label");
		if (diamondLabel)
		{
			diamondLabel.text = BattleStatus.mSelfCharacterBaseInfo.m_nDiamond.ToString();
		}
		
		GameObject headInfoGameObject = GenericHelper.FindChildByName(mUIRoot, "HeadInfo");
		UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(headInfoGameObject, "HeadIcon");
		if (sprite)
		{
			sprite.spriteName = StateRoleInfo.ConfigInfo.GetHeadIconName(BattleStatus.mSelfCharacterBaseInfo.m_nIconID);
		}
		sprite = GenericHelper.FindChildWidgetByName<UISprite>(headInfoGameObject, "HeadFrameIcon");
		if (sprite)
		{
			sprite.spriteName = StateRoleInfo.ConfigInfo.GetFrameIconName(BattleStatus.mSelfCharacterBaseInfo.m_nBorderID);
		}

		GameObject signinButton = GenericHelper.FindChildByName(mUIRoot, "Signin");
		GenericHelper.NGUIOnClickSound(signinButton, OnBtnSignin);

		GameObject btn_friend = GenericHelper.FindChildByName(mUIRoot, "btn_friend");
		GenericHelper.NGUIOnClickSound(btn_friend, OnBtnFriend);

		GameObject privatebutton = GenericHelper.FindChildByName(mUIRoot, "PrivateChat");
		GenericHelper.NGUIOnClickSound(privatebutton, (tem) => { StateMainCity.share.ToPrivateChat(false, null); });
		
		GameObject btn_Quest = GenericHelper.FindChildByName(mUIRoot, "Quest");
		GenericHelper.NGUIOnClickSound(btn_Quest, OnBtnQuest);

		GameObject btn_Bag = GenericHelper.FindChildByName(mUIRoot, "btn_bag");
		GenericHelper.NGUIOnClickSound(btn_Bag, OnBtnBag);
		bool bhaveRealItem = false;
		// The scan stops at the first reward id in the range from item2ID inclusive to item2ID +
		// 10000 exclusive.
		foreach(int itemId in BattleStatus.allItemRewardID)
		{
			if (itemId >= StaticInt.item2ID && itemId < StaticInt.item2ID + 10000)
			{
				bhaveRealItem = true;
				break;
			}
		}

		//Title
		btn_createRoom = GenericHelper.FindChildByName(mUIRoot, "btn_CreateRoom");
		GenericHelper.NGUIOnClickSound(btn_createRoom, ToCreateRoom);
		// Create-room and match buttons are wired but hidden. The match-notice button is visible
		// only while BattleStatus.IsMatch is set.
		btn_createRoom.SetActive(false);

		btn_match = GenericHelper.FindChildByName(mUIRoot, "btn_Match");
		GenericHelper.NGUIOnClickSound(btn_match, ToMatchLobby);
		btn_match.SetActive(false);

		btn_match_notice = GenericHelper.FindChildByName(mUIRoot, "btn_MatchNotic");
		GenericHelper.NGUIOnClickSound(btn_match_notice, ToMatchNotice);
		btn_match_notice.SetActive(BattleStatus.IsMatch);

		_objMatchIconRedPoint = GenericHelper.FindChildByName(mUIRoot, "redpoint", true);
		// The match badge and state marker start hidden on every entry, and ToMatchNotice hides
		// them again when the notice is opened.
		_objMatchIconRedPoint.SetActive(false);

		_objMatchState = GenericHelper.FindChildByName(btn_match_notice, "saishikaiqi", true);
		_objMatchState.SetActive(false);
		
		_matchkaisai = GenericHelper.FindChildWidgetByName<UILabel>(_objMatchState, "saishikaiqilabel", true);
		_matchTimer = GenericHelper.FindChildWidgetByName<UILabel>(btn_match_notice, "timekaiqilabel", true);
		_matchTimer.text = string.Empty;
		_matchTimer.gameObject.SetActive(false);

		GameObject btn_RedPot = GenericHelper.FindChildByName(btn_Bag, "RedPot");
		// SetAllRedPot, called further down, recomputes this same badge through SetBagRedPot with
		// its own id test, so that result is the one left showing.
		btn_RedPot.SetActive(bhaveRealItem);

		GameObject btn_Settings = GenericHelper.FindChildByName(mUIRoot, "Settings");
		GenericHelper.NGUIOnClickSound(btn_Settings, ToSettings);
		
		GameObject btn_GameStore = GenericHelper.FindChildByName(mUIRoot, "GameStore");
		btn_GameStore.SetActive(true);
		GenericHelper.NGUIOnClickSound(btn_GameStore, ToGameStore);

		GameObject btn_GameStoreCoin = GenericHelper.FindChildByName(mUIRoot, "button_add");
		btn_GameStoreCoin.SetActive(true);
		GenericHelper.NGUIOnClickSound(btn_GameStoreCoin, ToGameStoreCoin);

		GameObject btn_Rank = GenericHelper.FindChildByName(mUIRoot, "btn_rank");
		btn_Rank.SetActive(true);
		GenericHelper.NGUIOnClickSound(btn_Rank, ToRank);
		
		GameObject btn_ExGift = GenericHelper.FindChildByName(mUIRoot, "btn_duihuan");
		btn_ExGift.SetActive(true);
		GenericHelper.NGUIOnClickSound(btn_ExGift, OnBtnExchangeGift);

		GameObject btn_GetGift = GenericHelper.FindChildByName(mUIRoot, "btn_shousuo");
		btn_GetGift.SetActive(true);
		// Puts the toggle sprite and m_bScale back to the unscaled state. The tween on ScalePanel
		// is fetched afterwards for OnBtnScale to use.
		ChangeScaleImage(false);
		GenericHelper.NGUIOnClickSound(btn_GetGift, OnBtnScale);
		m_bScale = false;
		m_scaleTweenScale = GenericHelper.FindChildByName(mUIRoot, "ScalePanel").GetComponent<TweenScaleAnimation>();

		
		if (BattleStatus.isObbelorUser)
		{
			GameObject getHuodongButton = GenericHelper.FindChildByName(mUIRoot, "btn_jifeng", true);
			getHuodongButton.SetActive(true);
			GenericHelper.NGUIOnClickSound(getHuodongButton, ToBtnHuodong);

			GameObject GetGiftRewardButton = GenericHelper.FindChildByName(mUIRoot, "btn_huodong", true);
			GetGiftRewardButton.SetActive(true);
			GenericHelper.NGUIOnClickSound(GetGiftRewardButton, OnBtnGetGiftReward);
		}

		GameObject hdbtn = GenericHelper.FindChildByName(mUIRoot, "btn_huodong2");
		GenericHelper.NGUIOnClickSound(hdbtn, OnBtnHuodong2);
		
		// Adds one 0 per daily-reward config entry, and only when the list is empty, so loaded
		// sign-in data is kept. SetSigninRedPot indexes this list by day of month.
		if (BattleStatus.signDays.Count == 0)
		{
			for (int i = 0, imax = ConfigInfoManager.CfgInfoMgr.m_DailyRewardInfo.Count; i < imax; i++)
			{
				BattleStatus.signDays.Add(0);
			}
		}
		
		// Three chest slots, matching the box < 3 limit in SetSigninRedPot.
		if (BattleStatus.signBox.Count == 0)
		{
			for (int i = 0; i < 3; i++)
			{
				BattleStatus.signBox.Add(0);
			}
		}
		
		SetAllRedPot();
		if (BattleStatus.haveNewFansInFriend)
		{
			SetFriendRedpot(true);
		}

		// Only hides the glow objects. When the flag is off, they keep whatever state the prefab
		// gave them.
		if (BattleStatus.SkipEffectInMainCity) {
						SetEffect (false);
				}

		StateHuodong.share.getHuodongInfo (false);
	}

	private void ToBtnHuodong(GameObject go)
	{

	}

	/// <summary>
	/// Works through share rather than this, and skips the tutorial check. The PlayerPrefs key ends
	/// with the day of the year, so a flag stored on day 45 uses suffix 45 and does not match day
	/// 46's key.
	/// </summary>
	private void ToMatchNotice(GameObject go)
	{
		share._objMatchState.SetActive(false);
		share._objMatchIconRedPoint.SetActive(false);
		PlayerPrefs.SetInt("objMatchIconRedPoint" + DateTime.Now.DayOfYear,1);
		StateMainCity.share.ToMatchNotice();
		StateQuest.CloseArrow();
	}

	private void ToCreateRoom(GameObject go)
	{
		StateMainCity.share.ToCreateRoom();
	}
	private void ToMatchLobby(GameObject go)
	{
		StateMainCity.share.ToMatchLobby();
	}


	private void ToMatchRoom(GameObject go)
	{		
		StateMainCity.share.ToMatchRoom();
	}

	
	private void ToSettings(GameObject go)
	{		
		if (TutorialManager.TutorialOpen)
		{
			return;
		}

		StateMainCity.share.ToSettings();
	
		StateQuest.CloseArrow();
	}
	
	private void ToRank(GameObject go)
	{		
		if (TutorialManager.TutorialOpen)
		{
			return;
		}

		StateMainCity.share.ToRank();

		StateQuest.CloseArrow();
	}
	
	private void ToGameStore(GameObject go)
	{		
		if (TutorialManager.TutorialOpen)
		{
			return;
		}

		// The panel choice is written before ToGameStore so the store opens on the diamond panel;
		// ToGameStoreCoin picks the gold panel the same way.
		StateGameStore.m_nGoToState = StateGameStore.SWITCH_PANEL_STATE.SPS_DIAMOND;
		StateMainCity.share.ToGameStore();
	}
	
	private void ToGameStoreCoin(GameObject go)
	{		
		if (TutorialManager.TutorialOpen)
		{
			return;
		}

		StateGameStore.m_nGoToState = StateGameStore.SWITCH_PANEL_STATE.SPS_GOLD;
		StateMainCity.share.ToGameStore();
	}

	/// <summary>
	/// Filled by SetUiInfo and may hold nulls when a "star" child is missing; SetEffect skips
	/// those.
	/// </summary>
	List<GameObject> effect = new List<GameObject>();

	public void SetEffect(bool flag)
	{
		foreach (GameObject obj in effect)
		{
			if (obj == null)
			{
				continue;
			}

			obj.SetActive(flag);
		}
	}

	/// <summary>
	/// Recomputes the chat, sign-in and bag badges. SetUiInfo, ToNull and
	/// ReceiveOtherPlayerChatInfo all call it.
	/// </summary>
	public void SetAllRedPot()
	{
		SetPrivateChatRedPot();
		SetSigninRedPot();
		SetBagRedPot();
	}
	
	void SetBagRedPot()
	{
		GameObject btn_Bag = GenericHelper.FindChildByName(mUIRoot, "btn_bag");
		GameObject btn_RedPot = GenericHelper.FindChildByName(btn_Bag, "RedPot", true);
		bool bhaveRealItem = false;
		foreach(int itemId in BattleStatus.allItemRewardID)
		{
			// This test excludes item2ID itself and uses a fixed upper bound of 60000.
			if (itemId > StaticInt.item2ID && itemId < 60000)
			{
				bhaveRealItem = true;
				break;
			}
		}
		
		btn_RedPot.SetActive(bhaveRealItem);
	}
	
	void SetPrivateChatRedPot()
	{
		GameObject button = GenericHelper.FindChildByName(mUIRoot, "PrivateChat");
		GameObject button02 = GenericHelper.FindChildByName(button, "RedPot", true);
		if (button02)
		{
			// The badge shows while any sender is waiting in chatFlags.
			button02.SetActive(BattleStatus.chatFlags.Count > 0);
		}
	}
	
	/// <summary>
	/// Reads signDays[day - 1], so the list needs at least as many entries as today's day of month.
	/// bTodaySigned is true when today's entry is 0, and that alone shows the badge. Otherwise the
	/// method counts the entries equal to 1 from day 1 to today, then looks for a chest that is
	/// reachable and unclaimed. Example: on day 10, with seven 1s, chests at days 3, 7 and 15, and
	/// signBox {1,0,0}, slot 0 is claimed and slot 1 (day 7) lights the badge.
	/// </summary>
	void SetSigninRedPot()
	{
		int day = DateTime.Now.Day;
		bool bTodaySigned = BattleStatus.signDays[day - 1] == 0;
		bool bHaveSignBoxCanFetch = false;
		if (!bTodaySigned)
		{
			int signDayNumber = 0;
			for (int i = 0; i < day; i++)
			{
				if (BattleStatus.signDays[i] == 1)
				{
					signDayNumber++;
				}
			}
			int box = 0;
			foreach (DailyRewardConfig dailyReward in ConfigInfoManager.CfgInfoMgr.m_DailyRewardInfo)
			{
				// Only configs whose first chest reward is nonzero take a box slot, in config
				// order. Once three slots are used, later configs are ignored.
				if (dailyReward.cheast_reward[0] != 0 && box < 3)
				{
					if (signDayNumber >= dailyReward.day && BattleStatus.signBox[box] == 0)
					{
						bHaveSignBoxCanFetch = true;
						break;
					}
					
					box++;
				}
			}
		}
		
		GameObject buttonsign = GenericHelper.FindChildByName(mUIRoot, "Signin");
		GameObject button02 = GenericHelper.FindChildByName(buttonsign, "RedPot", true);
		if (button02)
		{
			button02.SetActive(bTodaySigned || bHaveSignBoxCanFetch);
		}
	}
	
	public void UpdateNickName()
	{
		if (nameLabel)
		{
			nameLabel.text = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;
		}
	}
	
	/// <summary>
	/// Repeats SetUiInfo's head lookups each call instead of caching the sprites.
	/// </summary>
	public void UpdateHeadFrame()
	{
		GameObject headInfoGameObject = GenericHelper.FindChildByName(mUIRoot, "HeadInfo");
		UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(headInfoGameObject, "HeadIcon");
		if (sprite)
		{
			sprite.spriteName = StateRoleInfo.ConfigInfo.GetHeadIconName(BattleStatus.mSelfCharacterBaseInfo.m_nIconID);
		}
		sprite = GenericHelper.FindChildWidgetByName<UISprite>(headInfoGameObject, "HeadFrameIcon");
		if (sprite)
		{
			sprite.spriteName = StateRoleInfo.ConfigInfo.GetFrameIconName(BattleStatus.mSelfCharacterBaseInfo.m_nBorderID);
		}
	}

	/// <summary>
	/// Refreshes only the three cached counters. The grade label is rebuilt only by SetUiInfo.
	/// </summary>
	public void UpdateCoinAndDimond()
	{
		// Top
		if (starLabel)
		{
			starLabel.text = BattleStatus.mSelfCharacterBaseInfo.m_nStar.ToString();
		}
		if (goldLabel)
		{
			goldLabel.text = BattleStatus.mSelfCharacterBaseInfo.m_nCoin.ToString();
		}
		if (diamondLabel)
		{
			diamondLabel.text = BattleStatus.mSelfCharacterBaseInfo.m_nDiamond.ToString();
		}
	}
	
	/// <summary>
	/// Hides the root instead of destroying it, so the next OnEnter skips the rebuild. share is
	/// cleared so callers see null while the screen is away.
	/// </summary>
	public override void OnLeave ()
	{
		if (mUIRoot)
		{
			mUIRoot.SetActive(false);
		}
		
		base.OnLeave ();
		
		mShare = null;
	}
	
	void OnBtnFriend (GameObject go)
	{
		if (TutorialManager.TutorialOpen)
		{
			return;
		}
		StateMainCity.share.ToFriend();
		StateQuest.CloseArrow();
	}

	void OnBtnSignin(GameObject go)
	{

		if (TutorialManager.TutorialOpen)
		{
			return;
		}

		StateMainCity.share.ToSignin();
		StateQuest.CloseArrow();
	}
	
	void OnBtnQuest(GameObject go)
	{
		if (TutorialManager.TutorialOpen)
		{
			return;
		}

		StateMainCity.share.ToStartQuest();
		StateQuest.CloseArrow();
	}
	
	void OnBtnBag(GameObject go)
	{	
		if (TutorialManager.TutorialOpen)
		{
			return;
		}

		StateMainCity.share.ToBag();
		StateQuest.CloseArrow();
	}


	void OnBtnGetGiftReward(GameObject go)
	{
		if (TutorialManager.TutorialOpen)
		{
			return;
		}
		
		StateMainCity.share.ToStartGetGiftReward();
		StateQuest.CloseArrow();
	}
	
	void OnBtnExchangeGift(GameObject go)
	{
		if (TutorialManager.TutorialOpen)
		{
			return;
		}
		
		StateMainCity.share.ToStartExchangeGift();
		StateQuest.CloseArrow();
	}

	/// <summary>
	/// Flips the flag and plays the tween toggle. It does not change the button sprite;
	/// ChangeScaleImage does that.
	/// </summary>
	void OnBtnScale(GameObject go)
	{
		if (TutorialManager.TutorialOpen)
		{
			return;
		}
		
		m_bScale = !m_bScale;
		if (m_scaleTweenScale != null)
		{
			m_scaleTweenScale.Toggle();
		}
	}

	public void ChangeScaleImage(bool bScaled)
	{
		// true shows "homebtn_jia" and false shows "homebtn_jian". SetUiInfo passes false on each
		// entry.
		UISprite uiSprit = GenericHelper.FindChildByName(mUIRoot, "btn_shousuo").GetComponent<UISprite>();
		if (uiSprit != null)
		{
			if (bScaled)
			{
				uiSprit.spriteName = "homebtn_jia";
			}
			else
			{
				uiSprit.spriteName = "homebtn_jian";
			}
		}
	}
	
	protected void AddStates()
	{
		ToState ();
	}
	
	
	
	private void ToState ()
	{
		ChangeState (null, true);
	}
	
	/// <summary>
	/// Badges are recomputed before the sub-state is cleared, so they reflect anything that changed
	/// while the sub-state was open.
	/// </summary>
	public void ToNull ()
	{
		SetAllRedPot();
		ChangeState(null, true);
	}
	
	//Friend
	public void ReceiveOtherPlayerChatInfo(byte[] bytes)
	{
		S2CMsgFriendChat s2cFriendChat = new S2CMsgFriendChat();
		s2cFriendChat.Deserialize(bytes);
		
		// A sender is flagged only once and never while listed in chatIgnore. Repeat messages from
		// a flagged sender do not trigger a refresh.
		if (!BattleStatus.chatFlags.Contains(s2cFriendChat.PlayerID) && !BattleStatus.chatIgnore.Contains(s2cFriendChat.PlayerID))
		{
			BattleStatus.chatFlags.Add(s2cFriendChat.PlayerID);

			SetAllRedPot();
		}
	}
	
	public void SetFriendRedpot(bool flag)
	{
		GameObject btn_friend = GenericHelper.FindChildByName(mUIRoot, "btn_friend");
		GameObject btn_RedPot = GenericHelper.FindChildByName(btn_friend, "RedPot", true);
		if (btn_RedPot)
		{
			btn_RedPot.SetActive(flag);
		}
	}

	private void gotoRoleInfoSetHeadFream(GameObject obj) {
		StateQuest.CloseArrow();
		StateRoleInfo.IsFromStateHome = true;
		StateMainCity.share.ToRoleInfo();
	}

	/// <summary>
	/// Set by the first OnBtnHuodong2 click and never reset in this class. After that,
	/// SetHuodongRedpoint stops forcing the badge on during matches.
	/// </summary>
	public bool isPointHuodongredpoint = false;
	private void OnBtnHuodong2 (GameObject go)
	{
		huodongredpoint.SetActive (false);
		isPointHuodongredpoint = true;

		StateQuest.CloseArrow();

		StateMainCity.share.ToStartHuodong();
	}
	
	public GameObject huodongredpoint;
	/// <summary>
	/// Hides the badge first, then shows it when StateHuodong reports a positive red-point count or
	/// a first diamond purchase reward is still undrawn. While a match is on, it forces the badge
	/// on until the button has been clicked. The badge object is stored in huodongredpoint for
	/// OnBtnHuodong2 to hide.
	/// </summary>
	public void SetHuodongRedpoint()
	{
		GameObject btn_huodong = GenericHelper.FindChildByName (mUIRoot, "btn_huodong2");
		GameObject btn_RedPot = GenericHelper.FindChildByName (btn_huodong, "RedPot", true);
		btn_RedPot.SetActive (false);
		
		bool bHaveFirstBuyReward = BattleStatus.isFirstBuyDiamond && !BattleStatus.hasDrawnFirstBuyReward;
		if (StateHuodong.share.CheckRedPoint() > 0 || bHaveFirstBuyReward)
		{
			btn_RedPot.SetActive(true);
		}

		huodongredpoint = btn_RedPot;

		if(BattleStatus.IsMatch && isPointHuodongredpoint == false){
			huodongredpoint.SetActive(true);
		}
	}
}
