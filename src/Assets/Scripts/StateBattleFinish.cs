/*
 * Runs the end-of-battle screens. On entry it builds the UI root, closes the battle socket, clears
 * battle models and sounds, and fetches the player's attention and ban ID lists over HTTP; Init
 * shows the first panel only once that request is handled. Init picks a path from
 * BattleManager.m_nBattleType. BT_PERSON, BT_RANK, BT_MATCH and BT_ITEM first show a ranking panel
 * with the place, podium models, star change and loot, while BT_TEAM goes straight to the full
 * score table. OnUpdate and the click handlers then move mCurState from showrank through the
 * countdown to the score table, and for a grade change on to an upgrade or downgrade panel. Bag
 * items and coins are written to BattleStatus while the panels are built, and the BT_PERSON star
 * change is written when the screen closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

public class StateBattleFinish : SceneState
{
	/// <summary>
	/// Path appended to the town server address to add a player to the attention list; the request
	/// sends a body of the form id=&lt;ID&gt;.
	/// </summary>
	private string addAttentionUrl = "/game/friend/addattention";

	/// <summary>
	/// Latest add-attention request, read by WwwAddAttention once it completes.
	/// </summary>
	private WWW mWwwAddAttention;

	/// <summary>
	/// Path of the request whose response carries the Attention and Ban arrays read by WwwGetList.
	/// </summary>
	private string GetAttentionAndBan = "/game/friend/getsocialid";

	private WWW mWwwGetAttentionAndBan;

	/// <summary>
	/// IDs from both the Attention and Ban arrays of the response. Rank rows for these players get
	/// no attention button. The list is filled before Init runs, so rows built later see all of it.
	/// </summary>
	private List<int> attBanIDs = new List<int>();

	/// <summary>
	/// First result panel with the place, podium and star figures; it is hidden once the score
	/// table is shown.
	/// </summary>
	private GameObject ui_ranking;

	private GameObject ui_upgrade;

	private GameObject ui_downpgrade;

	/// <summary>
	/// Score table used for BT_PERSON and BT_TEAM.
	/// </summary>
	private GameObject ui_scene_ranking;

	/// <summary>
	/// Score table used for BT_ITEM.
	/// </summary>
	private GameObject ui_scene_rankProp;

	/// <summary>
	/// Score table used for BT_MATCH and BT_RANK.
	/// </summary>
	private GameObject ui_scene_rankMatch;

	/// <summary>
	/// Current step of the result-screen state machine. It starts at none and is first set by Init
	/// according to the battle type.
	/// </summary>
	private StateBattleFinish.stateType mCurState;

	/// <summary>
	/// Stars still to be moved into starNumber_cur by the countdown. It can be negative after a low
	/// place, in which case the countdown moves stars the other way.
	/// </summary>
	private int starNumber_get;

	/// <summary>
	/// Displayed star total. It starts at the pre-battle m_nStar, and after the countdown it holds
	/// the post-battle total used for the new trophy icon.
	/// </summary>
	private int starNumber_cur;

	/// <summary>
	/// Pre-battle star snapshot. Its grade supplies the trophy icon shown before the one-second
	/// switch on the upgrade and downgrade panels.
	/// </summary>
	private int starNumber_last;

	/// <summary>
	/// Score earned in this battle, gamesettle.Score, shown in two labels.
	/// </summary>
	private int jifenNumber_get;

	/// <summary>
	/// gamesettle.TotalScore at the time the ranking panel was built.
	/// </summary>
	private int jifenNumber_cur;

	private int jifenNumber_last;

	private UILabel label_starNumber_get;

	private UILabel label_starNumber_cur;

	private UILabel label_jifenNumber_get;

	private UILabel label_jifenNumber_cur;

	private UILabel label_jifenNumberFinal_get;

	/// <summary>
	/// Time carried between countdown ticks; each 0.03 s consumed moves one star.
	/// </summary>
	private float countDownTime;

	/// <summary>
	/// Every row created for the score table, plus Template_MyItem when it was filled; OnLeave
	/// destroys them all.
	/// </summary>
	private List<GameObject> mSceneRankingList = new List<GameObject>();

	/// <summary>
	/// Set when the post-battle star total reaches the next grade's threshold; it selects the
	/// upgrade panel.
	/// </summary>
	private bool isup;

	/// <summary>
	/// Set when the post-battle total falls below the current grade's threshold; it selects the
	/// downgrade panel.
	/// </summary>
	private bool isdown;

	/// <summary>
	/// Set together with isup when the new total also exceeds gamesettle.TopStar. Only then are
	/// grade rewards shown and the account level raised.
	/// </summary>
	private bool isrealup;

	private bool changeState;

	/// <summary>
	/// Set to the running instance in OnEnter and exposed through share.
	/// </summary>
	protected static StateBattleFinish mShare;

	public static StateBattleFinish share
	{
		get
		{
			return StateBattleFinish.mShare;
		}
	}

	/// <summary>
	/// The UI root is built before GetAttAndBanList, because Init can run inside that call when
	/// there is no session, and Init looks up children of mUIRoot. The steps after it tear down
	/// battle state. The socket close finishes later in a coroutine, while the model dictionaries
	/// and sounds are cleared at once.
	/// </summary>
	public override void OnEnter()
	{
		StateBattleFinish.mShare = this;
		this.CreateUI();
		this.GetAttAndBanList();
		this.closeGameSocket();
		ResManager.ClearUp();
		BattlePlayer.m_ModelDictionary.Clear();
		BattleManager.m_ModelDictionary.Clear();
		AudioManager.AudioMgr.StopSoundEffect();
		AudioManager.AudioMgr.StopSoundEffect2(null);
	}

	/// <summary>
	/// Creates the root from the ui_battlefinish layout; Init then finds every panel and label
	/// below it by name.
	/// </summary>
	private void CreateUI()
	{
		this.CreateUIRoot("ui_battlefinish");
	}

	private void Init() // 初始化战斗结束界面中的UI
	{
		// Init runs only after the attention and ban request is handled, or at once without a
		// session, so the first panel appears only then. Lookups are by child name, so renaming a
		// child in the layout breaks the field bound to it.
		this.ui_ranking = GenericHelper.FindChildByName(this.mUIRoot, "ui_ranking", true);
		this.ui_upgrade = GenericHelper.FindChildByName(this.mUIRoot, "ui_upgrade", true);
		this.ui_downpgrade = GenericHelper.FindChildByName(this.mUIRoot, "ui_downgrade", true);
		this.ui_scene_ranking = GenericHelper.FindChildByName(this.mUIRoot, "ui_scene_rank", true);
		this.ui_scene_rankProp = GenericHelper.FindChildByName(this.mUIRoot, "ui_scene_rank2", true);
		this.ui_scene_rankMatch = GenericHelper.FindChildByName(this.mUIRoot, "ui_scene_rank3", true);
		this.label_starNumber_get = GenericHelper.FindChildWidgetByName<UILabel>(this.mUIRoot, "label_starNumber_get", true);
		this.label_starNumber_cur = GenericHelper.FindChildWidgetByName<UILabel>(this.mUIRoot, "label_starNumber_cur", true);
		this.label_jifenNumber_get = GenericHelper.FindChildWidgetByName<UILabel>(this.mUIRoot, "label_jifenNumber_get", true);
		this.label_jifenNumber_cur = GenericHelper.FindChildWidgetByName<UILabel>(this.mUIRoot, "label_jifenNumber_cur", true);
		this.label_jifenNumberFinal_get = GenericHelper.FindChildWidgetByName<UILabel>(this.mUIRoot, "label_jifenNumberfinal_get", true);
		// BT_PERSON, BT_RANK, BT_MATCH and BT_ITEM all open on the ranking panel; they differ
		// later, in how clicks move the state on. BT_TEAM skips the ranking panel, so isup and
		// isdown keep their default false. Any other type leaves mCurState at none and only plays
		// the sound.
		if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_PERSON || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH)
		{
			this.mCurState = StateBattleFinish.stateType.showrank;
			this.ShowUiRanking();
		}
		else if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM)
		{
			this.mCurState = StateBattleFinish.stateType.showrank;
			this.ShowUiRanking();
		}
		else if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_TEAM)
		{
			this.mCurState = StateBattleFinish.stateType.showscenerank;
			this.ShowUiSceneRanking(null);
		}
		AudioManager.AudioMgr.PlaySoundEffect("sound_011", 1f, false);
	}

	public override void OnUpdate()
	{
		// For BT_PERSON, BT_RANK and BT_MATCH, a press in showrank starts the countdown. A press
		// in downgrade closes the screen, because the downgrade panel binds no buttons of its own.
		// For BT_ITEM a press only changes mCurState; the switch of panel comes from the
		// bg_texture handler bound in ShowUiRanking.
		if (Input.GetMouseButtonDown(0))
		{
			if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_PERSON || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH)
			{
				if (this.mCurState == StateBattleFinish.stateType.showrank)
				{
					this.mCurState = StateBattleFinish.stateType.countdown;
				}
				else if (this.mCurState == StateBattleFinish.stateType.downgrade)
				{
					this.OnUiSceneRankingBtnClose(null);
				}
			}
			else if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM)
			{
				if (this.mCurState == StateBattleFinish.stateType.showrank)
				{
					this.mCurState = StateBattleFinish.stateType.showscenerank;
				}
			}
		}
		// In countdown, BT_RANK and BT_MATCH skip the star animation and at once make bg_texture
		// open the score table. For BT_PERSON the stars tick across until starNumber_get is 0. The
		// next frame then takes the == 0 branch, binds bg_texture and leaves the countdown.
		// Example: a starNumber_get of 3 takes three ticks, then one binding frame.
		if (this.mCurState == StateBattleFinish.stateType.countdown)
		{
			if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK)
			{
				GameObject obj = GenericHelper.FindChildByName(this.ui_ranking, "bg_texture", true);
				GenericHelper.NGUIOnClickSound(obj, new UIEventListener.VoidDelegate(this.BtnAllInUIRanking), "sound_001");
				this.mCurState = StateBattleFinish.stateType.countdownfinish;
			}
			else if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH)
			{
				GameObject obj2 = GenericHelper.FindChildByName(this.ui_ranking, "bg_texture", true);
				GenericHelper.NGUIOnClickSound(obj2, new UIEventListener.VoidDelegate(this.BtnAllInUIRanking), "sound_001");
				this.mCurState = StateBattleFinish.stateType.countdownfinish;
			}
			else if (this.starNumber_get == 0)
			{
				GameObject obj3 = GenericHelper.FindChildByName(this.ui_ranking, "bg_texture", true);
				GenericHelper.NGUIOnClickSound(obj3, new UIEventListener.VoidDelegate(this.BtnAllInUIRanking), "sound_001");
				this.mCurState = StateBattleFinish.stateType.countdownfinish;
			}
			else
			{
				// Subtracting 0.03 instead of resetting keeps leftover time, but each frame still
				// moves at most one star.
				this.countDownTime += Time.deltaTime;
				if (this.countDownTime >= 0.03f)
				{
					this.countDownTime -= 0.03f;
					// A negative starNumber_get counts up toward zero while starNumber_cur drops,
					// so a loss is animated the same way as a gain.
					if (this.starNumber_get > 0)
					{
						this.starNumber_get--;
						this.starNumber_cur++;
					}
					else
					{
						this.starNumber_get++;
						this.starNumber_cur--;
					}
					this.label_starNumber_get.text = this.starNumber_get.ToString();
					this.label_starNumber_cur.text = this.starNumber_cur.ToString();
				}
			}
		}
		// The battle camera, the battle manager and the current object keep receiving updates
		// while the result screens are up.
		if (BattleCamera.share != null)
		{
			BattleCamera.share.OnUpdate();
		}
		if (BattleManager.share != null)
		{
			BattleManager.share.OnUpdate();
		}
		if (current != null)
		{
			current.OnUpdate();
		}
		if (this.changeState)
		{
			return;
		}
	}

	/// <summary>
	/// Handler bound to bg_texture when the countdown ends. It hides the ranking panel and opens
	/// the score table for this battle type.
	/// </summary>
	private void BtnAllInUIRanking(GameObject go)
	{
		this.ui_ranking.SetActive(false);
		this.mCurState = StateBattleFinish.stateType.showscenerank;
		this.ShowUiSceneRanking(null);
	}

	private void ShowUiRanking() // 战斗结束显示的界面
	{
		// Everything here is read from BattleStatus.gamesettle, which must already be set before
		// Init. The star figures computed at the end later decide between the upgrade and
		// downgrade panels.
		this.ui_ranking.SetActive(true);
		ProtoLib.S2CMsgGameSettle gamesettle = BattleStatus.gamesettle;
		UILabel uILabel = GenericHelper.FindChildWidgetByName<UILabel>(this.ui_ranking, "FinalRank", true);
		if (uILabel)
		{
			uILabel.text = string.Format(StaticString.finalRank, gamesettle.Rank);
		}
		// Each label set is shown only for its own battle type: label_txt and label_txt1 for
		// BT_PERSON, label_txtzhenba and label_txt1zhenba for BT_RANK, and label_txtzhenbafinal
		// for BT_MATCH.
		bool active = BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_PERSON;
		GameObject gameObject = GenericHelper.FindChildByName(this.ui_ranking, "label_txt", true);
		if (gameObject)
		{
			gameObject.SetActive(active);
		}
		GameObject gameObject2 = GenericHelper.FindChildByName(this.ui_ranking, "label_txt1", true);
		if (gameObject2)
		{
			gameObject2.SetActive(active);
		}
		bool active2 = BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK;
		GameObject gameObject3 = GenericHelper.FindChildByName(this.ui_ranking, "label_txtzhenba", true);
		if (gameObject3)
		{
			gameObject3.SetActive(active2);
		}
		GameObject gameObject4 = GenericHelper.FindChildByName(this.ui_ranking, "label_txt1zhenba", true);
		if (gameObject4)
		{
			gameObject4.SetActive(active2);
		}
		bool active3 = BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH;
		GameObject gameObject5 = GenericHelper.FindChildByName(this.ui_ranking, "label_txtzhenbafinal", true);
		if (gameObject5)
		{
			gameObject5.SetActive(active3);
		}
		// BT_ITEM moves the place label up and lists the loot. Each LootItems entry is read as [0]
		// item ID and [1] amount. The entry gets a row cloned from Template_Item, its ID is
		// recorded once in allItemRewardID, and the amount is added to the bag count, creating the
		// entry when absent. Example: an entry of amount 2, with 5 already in the bag, leaves 7.
		if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM)
		{
			if (uILabel)
			{
				uILabel.transform.localPosition = new Vector3(0f, 200f, 0f);
			}
			int count = gamesettle.LootItems.Count;
			if (count > 0)
			{
				GameObject gameObject6 = GenericHelper.FindChildByName(this.ui_ranking, "Scroll View", true);
				gameObject6.SetActive(true);
				GameObject gameObject7 = GenericHelper.FindChildByName(gameObject6, "Template_Item", true);
				GameObject parent = GenericHelper.FindChildByName(gameObject6, "UIGrid", true);
				for (int i = 0; i < count; i++)
				{
					GameObject child = NGUITools.AddChild(parent, gameObject7);
					child.SetActive(true);
					UISprite uISprite = GenericHelper.FindChildWidgetByName<UISprite>(child, "Icon", true);
					string expendItemIconName = ConfigInfoManager.CfgInfoMgr.GetExpendItemIconName(gamesettle.LootItems[i][0]);
					uISprite.spriteName = expendItemIconName;
					UILabel uILabel2 = GenericHelper.FindChildWidgetByName<UILabel>(child, "Amount", true);
					uILabel2.text = string.Format("X {0}", gamesettle.LootItems[i][1]);
					if (!BattleStatus.allItemRewardID.Contains(gamesettle.LootItems[i][0]))
					{
						BattleStatus.allItemRewardID.Add(gamesettle.LootItems[i][0]);
					}
					if (BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.ContainsKey(gamesettle.LootItems[i][0]))
					{
						int num = BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[gamesettle.LootItems[i][0]];
						BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[gamesettle.LootItems[i][0]] = num + gamesettle.LootItems[i][1];
					}
					else
					{
						BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Add(gamesettle.LootItems[i][0], gamesettle.LootItems[i][1]);
					}
				}
			}
		}
		// Places 1 to 9 use one digit sprite under OverTen. Larger places split into tens and
		// units under UnderTen. Example: place 23 gives num01_2 and num01_3.
		if (gamesettle.Rank < 10)
		{
			GameObject gameObject8 = GenericHelper.FindChildByName(this.ui_ranking, "OverTen", true);
			if (gameObject8 != null)
			{
				gameObject8.SetActive(true);
				UISprite uISprite2 = GenericHelper.FindChildWidgetByName<UISprite>(gameObject8, "Rank", true);
				if (uISprite2)
				{
					uISprite2.spriteName = "num01_" + gamesettle.Rank;
				}
			}
		}
		else
		{
			int rankTens = gamesettle.Rank / 10;
			int rankUnits = gamesettle.Rank % 10;
			GameObject gameObject9 = GenericHelper.FindChildByName(this.ui_ranking, "UnderTen", true);
			if (gameObject9)
			{
				gameObject9.SetActive(true);
				UISprite uISprite3 = GenericHelper.FindChildWidgetByName<UISprite>(gameObject9, "First", true);
				if (uISprite3)
				{
					uISprite3.spriteName = "num01_" + rankTens;
				}
				UISprite uISprite4 = GenericHelper.FindChildWidgetByName<UISprite>(gameObject9, "Second", true);
				if (uISprite4)
				{
					uISprite4.spriteName = "num01_" + rankUnits;
				}
			}
		}
		// The share button appears only for places 1 to 3. Its click is bound only when the button
		// is active in the hierarchy, so an inactive parent also leaves it unbound.
		GameObject gameObject10 = GenericHelper.FindChildByName(this.ui_ranking, "pengyouquan", true);
		gameObject10.SetActive(gamesettle.Rank <= 3);
		if (gameObject10.activeInHierarchy)
		{
			GenericHelper.NGUIOnClickSound(gameObject10, new UIEventListener.VoidDelegate(this.ShareWX), "sound_001");
		}
		UILabel uILabel3 = GenericHelper.FindChildWidgetByName<UILabel>(this.ui_ranking, "number", true);
		if (uILabel3)
		{
			uILabel3.text = gamesettle.Rank.ToString();
		}
		// Places 1 to 3 show font0N and light_0N for their place N; every other place shows
		// font00.
		if (gamesettle.Rank <= 3)
		{
			string name = "font0" + gamesettle.Rank;
			GameObject gameObject11 = GenericHelper.FindChildByName(this.ui_ranking, name, true);
			gameObject11.SetActive(true);
			name = "light_0" + gamesettle.Rank;
			GameObject gameObject12 = GenericHelper.FindChildByName(this.ui_ranking, name, true);
			gameObject12.SetActive(true);
		}
		else
		{
			string name2 = "font00";
			GameObject gameObject13 = GenericHelper.FindChildByName(this.ui_ranking, name2, true);
			gameObject13.SetActive(true);
		}
		// For BT_ITEM the background click opens the score table directly, because OnUpdate never
		// starts the countdown for that type.
		if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM)
		{
			GameObject go = GenericHelper.FindChildByName(this.ui_ranking, "bg_texture", true);
			GenericHelper.NGUIOnClickSound(go, new UIEventListener.VoidDelegate(this.ShowUiSceneRanking), "sound_001");
		}
		// The battle camera is turned off before the podium models are shown.
		GameObject gameObject14 = GameObject.Find("battle_camera");
		if (gameObject14)
		{
			gameObject14.SetActive(false);
		}
		// When the level has a lingjiangtai object, existing ui_playerName labels are destroyed
		// first, so only the podium names created below remain.
		GameObject gameObject15 = GenericHelper.FindChildByName(LevelRoot.share.gameObject, "lingjiangtai", true);
		if (gameObject15)
		{
			Transform transform = StateManager.share.gui_2d_root.transform;
			foreach (Transform transform2 in transform)
			{
				if (transform2.name.Contains("ui_playerName"))
				{
					UnityEngine.Object.Destroy(transform2.gameObject);
				}
			}
			gameObject15.SetActive(true);
			GameObject gameObject16 = GenericHelper.FindChildByName(gameObject15, "1", true);
			GameObject gameObject17 = GenericHelper.FindChildByName(gameObject15, "2", true);
			GameObject gameObject18 = GenericHelper.FindChildByName(gameObject15, "3", true);
			List<GameObject> list = new List<GameObject>();
			list.Add(gameObject16);
			list.Add(gameObject17);
			list.Add(gameObject18);
			// At most the first three settle players get a model, placed under children 1, 2 and 3
			// in list order.
			int playerCount = BattleStatus.gamesettle.settleplayer.Count;
			if (playerCount > 3)
			{
				playerCount = 3;
			}
			for (int j = 0; j < playerCount; j++)
			{
				int skin = BattleStatus.gamesettle.settleplayer[j].Skin;
				int pet = BattleStatus.gamesettle.settleplayer[j].Pet;
				// The skin config key combines pet and skin as (pet % PetID) * 10 + skin + PetID.
				// When a skin config exists, its model is loaded and the pet's own model name is
				// passed as the third argument; otherwise the plain pet model is loaded.
				int skinID = pet % StaticInt.PetID;
				skinID *= 10;
				skinID += skin + StaticInt.PetID;
				string modelName = ConfigInfoManager.CfgInfoMgr.GetPetModelName(pet);
				string unitySkin = null;
				SkinConfig skinConfig;
				if (ConfigInfoManager.CfgInfoMgr.m_SkinInfo.TryGetValue(skinID, out skinConfig) && skinConfig != null)
				{
					unitySkin = modelName;
					modelName = skinConfig.ModelName;
				}
				GameObject gameObject19 = ResManager.LoadModel(modelName, string.Empty, unitySkin);
				if (gameObject19 != null)
				{
					Animation component = gameObject19.GetComponent<Animation>();
					if (component)
					{
						component.wrapMode = WrapMode.Loop;
					}
					GameObject gameObject20 = NGUITools.AddChild(list[j], gameObject19);
					ItemConfig itemConfig = ConfigInfoManager.CfgInfoMgr.GetItemConfig(BattleStatus.gamesettle.settleplayer[j].Halo);
					// The halo item's Effect names the ring effect under Effects/. Without an item
					// config, ring_green is used.
					string path = string.Empty;
					if (itemConfig != null)
					{
						path = "Effects/" + itemConfig.Effect;
					}
					else
					{
						path = "Effects/ring_green";
					}
					GameObject prefab = ResManager.LoadNGUIRes(path);
					NGUITools.AddChild(gameObject20, prefab);
					// Start size and shape radius are multiplied by 1.5 (num6 over 1) for every
					// particle system in gameObject19, inactive ones included.
					float num6 = 1.5f;
					float num7 = num6 / 1f;
					ParticleSystem[] componentsInChildren = gameObject19.GetComponentsInChildren<ParticleSystem>(true);
					if (componentsInChildren != null)
					{
						for (int k = 0; k < componentsInChildren.Length; k++)
						{
							if (componentsInChildren[k] != null)
							{
								ParticleSystem obj3 = componentsInChildren[k];
								obj3.startSize *= num7;
								ParticleSystem.ShapeModule shape = componentsInChildren[k].shape;
								shape.radius *= num7;
							}
						}
					}
					// A Name child on the model anchors a ui_playerName label added under
					// gui_2d_root. The anchor is set 1.2 units above the model origin, and the
					// label shows the settle player's name.
					GameObject gameObject21 = GenericHelper.FindChildByName(gameObject20, "Name", true);
					if (gameObject21)
					{
						gameObject21.transform.localPosition = new Vector3(0f, 1.2f, 0f);
						GameObject gameObject22 = NGUITools.AddChildEx(StateManager.share.gui_2d_root, "ui_playerName");
						PlayerName component2 = gameObject22.GetComponent<PlayerName>();
						if (component2)
						{
							component2.SetRoot(gameObject21.transform);
						}
						UILabel uILabel4 = GenericHelper.FindChildWidgetByName<UILabel>(gameObject22, "Name", true);
						uILabel4.text = string.Format("{0}", BattleStatus.gamesettle.settleplayer[j].Name);
					}
					// Moves the whole podium hierarchy onto the skin2 layer.
					StateRoleInfo.setObjectChildLayer(gameObject20, LayerMask.NameToLayer("skin2"));
				}
			}
		}
		// Star figures start from the pre-battle m_nStar. The stars won or lost come from the
		// current grade's ranking table, indexed by place minus one, so place 1 reads index 0.
		this.starNumber_cur = BattleStatus.mSelfCharacterBaseInfo.m_nStar;
		this.starNumber_last = BattleStatus.mSelfCharacterBaseInfo.m_nStar;
		string gradeNameCorrect = ConfigInfoManager.CfgInfoMgr.GetGradeNameCorrect(this.starNumber_cur);
		this.starNumber_get = ConfigInfoManager.CfgInfoMgr.GetGradeRankingCorrect(gradeNameCorrect, gamesettle.Rank - 1);
		int needStarNumCorrect = ConfigInfoManager.CfgInfoMgr.GetNeedStarNumCorrect(gradeNameCorrect);
		int nextNeedStarNumCorrect = ConfigInfoManager.CfgInfoMgr.GetNextNeedStarNumCorrect(gradeNameCorrect);
		this.jifenNumber_get = gamesettle.Score;
		this.jifenNumber_cur = gamesettle.TotalScore;
		VipObbelorConfig vipObbelorConfig = null;
		if (BattleStatus.isObbelorUser && ConfigInfoManager.CfgInfoMgr.m_VipObbelorInfo.ContainsKey(BattleStatus.ObbelorUserType))
		{
			vipObbelorConfig = ConfigInfoManager.CfgInfoMgr.m_VipObbelorInfo[BattleStatus.ObbelorUserType];
		}
		this.isup = false;
		this.isdown = false;
		this.isrealup = false;
		// Thresholds are checked on the change before any bonus. Reaching the next grade's star
		// count sets isup, and isrealup also needs the new total to pass TopStar. Falling below
		// the current grade's count sets isdown. Example: 18 stars plus a gain of 3, with a next
		// threshold of 20, gives 21 and isup; with TopStar 25, isrealup stays false.
		int starNumber_new = this.starNumber_cur + this.starNumber_get;
		if (starNumber_new >= nextNeedStarNumCorrect)
		{
			this.isup = true;
			if (starNumber_new > gamesettle.TopStar)
			{
				this.isrealup = true;
			}
		}
		else if (starNumber_new < needStarNumCorrect)
		{
			this.isdown = true;
		}
		this.label_jifenNumber_get.text = this.jifenNumber_get.ToString();
		this.label_jifenNumber_cur.text = this.jifenNumber_cur.ToString();
		this.label_jifenNumberFinal_get.text = this.jifenNumber_get.ToString();
		// Only gains get the Star_add bonus, rounded down by integer division. Example: 3 stars
		// with Star_add 50 become 3 * 150 / 100 = 4. The boosted value is what the countdown later
		// moves.
		if (this.starNumber_get > 0)
		{
			if (vipObbelorConfig != null)
			{
				this.starNumber_get = this.starNumber_get * (100 + vipObbelorConfig.Star_add) / 100;
			}
			this.label_starNumber_get.text = "+" + this.starNumber_get.ToString();
		}
		else
		{
			this.label_starNumber_get.text = this.starNumber_get.ToString();
		}
		this.label_starNumber_cur.text = this.starNumber_cur.ToString();
		// This block needs isrealup, so starNumber_new already exceeds TopStar and is the value
		// chosen. The account level becomes the grade index of that total.
		if (BattleStatus.m_account != null && this.isrealup)
		{
			int topStar = (starNumber_new <= gamesettle.TopStar) ? gamesettle.TopStar : starNumber_new;
			int level = ConfigInfoManager.CfgInfoMgr.GetGradeIndexID(topStar);
			BattleStatus.m_account.SetLevel(level);
		}
	}

	/// <summary>
	/// Takes a GameObject so it can serve as an NGUI click handler. It hides the grade panels
	/// before the table is built.
	/// </summary>
	private void ShowUiSceneRanking(GameObject go = null)
	{
		this.ui_upgrade.SetActive(false);
		this.ui_downpgrade.SetActive(false);
		this.ShowUIScene();
	}

	private void InitRankItemByPersonalGame(GameObject item, ProtoLib.SettleInfo pi, int rank, bool isMe = false)
	{
		// Ranking, Name, Area, Score, KillNumber and Gold are used without null checks, so every
		// row must contain them; huanle and ui_effect_rank are optional.
		UILabel uILabel = GenericHelper.FindChildWidgetByName<UILabel>(item, "Ranking", true);
		UILabel uILabel2 = GenericHelper.FindChildWidgetByName<UILabel>(item, "Name", true);
		UILabel uILabel3 = GenericHelper.FindChildWidgetByName<UILabel>(item, "Area", true);
		UILabel uILabel4 = GenericHelper.FindChildWidgetByName<UILabel>(item, "Score", true);
		UILabel uILabel5 = GenericHelper.FindChildWidgetByName<UILabel>(item, "KillNumber", true);
		UILabel uILabel6 = GenericHelper.FindChildWidgetByName<UILabel>(item, "Gold", true);
		UILabel uILabel7 = GenericHelper.FindChildWidgetByName<UILabel>(item, "huanle", true);
		GameObject exp = GenericHelper.FindChildByName(item, "ui_effect_rank", true);
		uILabel.text = rank.ToString();
		// The rates are 1 plus the percentage bonuses of the player's VipObbelorConfig entry.
		// Example: IB_ticket_add 20 gives 1.2, so 7 tickets display as floor(8.4) = 8. The ticket
		// rate only changes the local row in BT_ITEM.
		float ticketRate = 1f;
		float coinRate = 1f;
		VipObbelorConfig vipObbelorConfig;
		ConfigInfoManager.CfgInfoMgr.m_VipObbelorInfo.TryGetValue(BattleStatus.ObbelorUserType, out vipObbelorConfig);
		if (vipObbelorConfig != null)
		{
			ticketRate += (float)vipObbelorConfig.IB_ticket_add / 100f;
			coinRate += (float)vipObbelorConfig.IB_Dimensity_add / 100f;
		}
		if (uILabel7)
		{
			if (isMe)
			{
				if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM)
				{
					int ticket = Mathf.FloorToInt((float)pi.Ticket * ticketRate);
					uILabel7.text = ticket.ToString();
				}
				else
				{
					uILabel7.text = pi.Ticket.ToString();
				}
			}
			else
			{
				uILabel7.text = pi.Ticket.ToString();
			}
		}
		// Places 1 to 3 get a rank0N background sprite; on every other row it is cleared.
		UISprite uISprite = GenericHelper.FindChildWidgetByName<UISprite>(uILabel.gameObject, "ranking_di", true);
		if (rank <= 3)
		{
			if (uISprite)
			{
				uISprite.spriteName = "rank0" + rank;
			}
		}
		else if (uISprite)
		{
			uISprite.spriteName = null;
		}
		uILabel2.text = pi.Name;
		uILabel3.text = pi.Area;
		uILabel5.text = pi.TotalEat.ToString();
		// Gold reads 0 on every row in BT_MATCH and BT_RANK. The local row in BT_ITEM shows the
		// boosted coins.
		if (isMe)
		{
			if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM)
			{
				int coin = Mathf.FloorToInt((float)pi.Coin * coinRate);
				uILabel6.text = coin.ToString();
			}
			else if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK)
			{
				uILabel6.text = "0";
			}
			else
			{
				uILabel6.text = pi.Coin.ToString();
			}
		}
		else if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK)
		{
			uILabel6.text = "0";
		}
		else
		{
			uILabel6.text = pi.Coin.ToString();
		}
		// The reward report uses the raw pi.Coin, whatever the row displays.
		if (isMe)
		{
			TDGAVirtualCurrency.OnReward((long)pi.Coin, StaticString.Fight1GetCoin);
		}
		// Displayed mass is (max(TotalMass, 0) - 1) squared plus 10, then given a unit by size
		// using integer division. Example: TotalMass 50 gives 49 * 49 + 10 = 2411, shown as 2千克;
		// TotalMass 0 gives 11克.
		int mass = pi.TotalMass;
		if (mass <= 0)
		{
			mass = 0;
		}
		mass--;
		mass *= mass;
		mass += 10;
		string text = string.Empty;
		if (mass < 1000)
		{
			text = mass.ToString() + "克";
		}
		else if (mass < 1000000)
		{
			double kilograms = (double)(mass / 1000);
			text = Math.Round(kilograms).ToString() + "千克";
		}
		else
		{
			double tons = (double)(mass / 1000000);
			text = Math.Round(tons).ToString() + "吨";
		}
		// In BT_MATCH and BT_RANK the score column shows pi.Score instead of the mass.
		if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK)
		{
			uILabel4.text = pi.Score.ToString();
		}
		else
		{
			uILabel4.text = text;
		}
		GameObject attention = GenericHelper.FindChildByName(item, "btn_attention", true);
		if (isMe)
		{
			// On the local row, the di2 marker shows on a new record and the attention button is
			// hidden. The coins, multiplied by the coin rate, are added to m_nCoin. The rate
			// applies here in every battle type except BT_MATCH and BT_RANK, which add 0.
			GameObject gameObject = GenericHelper.FindChildByName(item, "di2", true);
			if (gameObject && BattleStatus.gamesettle.NewRecord > 0)
			{
				gameObject.SetActive(true);
			}
			int addCoin = Mathf.FloorToInt((float)pi.Coin * coinRate);
			if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK)
			{
				addCoin = 0;
			}
			BattleStatus.mSelfCharacterBaseInfo.m_nCoin += addCoin;
			attention.SetActive(false);
			if (exp)
			{
				exp.SetActive(true);
			}
		}
		else if (attention)
		{
			// For other players, IDs below 1000000 never get a button, and IDs in attBanIDs hide
			// it. Otherwise a click sends OnAttention for that ID, and the button is hidden when
			// the server reports success.
			if (pi.ID < 1000000)
			{
				attention.SetActive(false);
			}
			else
			{
				bool flag = this.attBanIDs.Contains(pi.ID);
				attention.SetActive(!flag);
				if (!flag)
				{
					GenericHelper.NGUIOnClickSound(attention, delegate(GameObject tem)
					{
						this.OnAttention(pi.ID, attention);
					}, "sound_001");
				}
			}
		}
	}

	/// <summary>
	/// hasMe is false only for the Template_MyItem row, so the team coin reward is credited and
	/// reported from that row, not from the list rows.
	/// </summary>
	private void InitRankItemByTeamGame(GameObject item, ProtoLib.TeamSettleInfo pi, int teamRank, bool isMe = false, bool hasMe = true)
	{
		UILabel uILabel = GenericHelper.FindChildWidgetByName<UILabel>(item, "Ranking", true);
		UILabel uILabel2 = GenericHelper.FindChildWidgetByName<UILabel>(item, "Name", true);
		UILabel uILabel3 = GenericHelper.FindChildWidgetByName<UILabel>(item, "Area", true);
		UILabel uILabel4 = GenericHelper.FindChildWidgetByName<UILabel>(item, "Score", true);
		UILabel uILabel5 = GenericHelper.FindChildWidgetByName<UILabel>(item, "KillNumber", true);
		UILabel uILabel6 = GenericHelper.FindChildWidgetByName<UILabel>(item, "Gold", true);
		uILabel.text = teamRank.ToString();
		UISprite uISprite = GenericHelper.FindChildWidgetByName<UISprite>(uILabel.gameObject, "ranking_di", true);
		if (uISprite)
		{
			uISprite.spriteName = null;
		}
		GameObject gameObject = GenericHelper.FindChildByName(item, "Icon", true);
		gameObject.SetActive(true);
		UISprite uISprite2 = GenericHelper.FindChildWidgetByName<UISprite>(gameObject, "HeadIcon", true);
		UISprite uISprite3 = GenericHelper.FindChildWidgetByName<UISprite>(gameObject, "FrameIcon", true);
		if (uISprite2)
		{
			uISprite2.spriteName = StateRoleInfo.ConfigInfo.GetHeadIconName(pi.Head);
		}
		if (uISprite3)
		{
			uISprite3.spriteName = StateRoleInfo.ConfigInfo.GetHeadIconName(pi.Frame);
		}
		uILabel2.text = pi.Name;
		uILabel3.text = pi.Area;
		uILabel5.text = pi.TotalEat.ToString();
		// Mass follows the same rule as the personal table, (max(TotalMass, 0) - 1) squared plus
		// 10, but is shown without a unit.
		int mass = pi.TotalMass;
		if (mass <= 0)
		{
			mass = 0;
		}
		mass--;
		mass *= mass;
		mass += 10;
		uILabel4.text = mass.ToString();
		// Coins are (180 / teamRank * mass) / 100000 with integer division, plus 5, then rounded
		// up. Example: place 2 and mass 2411 give 90 * 2411 = 216990, then 2 + 5 = 7 coins.
		int coin = 180 / teamRank * mass;
		float coinFloat = (float)(coin / 100000) + 5f;
		coin = Mathf.CeilToInt(coinFloat);
		// BT_MATCH sets the team reward to 0.
		if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH)
		{
			coin = 0;
		}
		uILabel6.text = coin.ToString();
		// Button rules match the personal row: hidden for the local player, for IDs below 1000000,
		// and for IDs in attBanIDs.
		GameObject attention = GenericHelper.FindChildByName(item, "btn_attention", true);
		if (isMe)
		{
			if (!hasMe)
			{
				BattleStatus.mSelfCharacterBaseInfo.m_nCoin += coin;
				TDGAVirtualCurrency.OnReward((long)coin, StaticString.Fight2GetCoin);
			}
			attention.SetActive(false);
		}
		else if (attention)
		{
			if (pi.ID < 1000000)
			{
				attention.SetActive(false);
			}
			else
			{
				bool flag = this.attBanIDs.Contains(pi.ID);
				attention.SetActive(!flag);
				if (!flag)
				{
					GenericHelper.NGUIOnClickSound(attention, delegate(GameObject tem)
					{
						this.OnAttention(pi.ID, attention);
					}, "sound_001");
				}
			}
		}
	}

	/// <summary>
	/// Click handler on the BT_PERSON and BT_TEAM table background. It opens the upgrade or
	/// downgrade panel from the flags set in ShowUiRanking, or else closes the screen. For BT_TEAM
	/// those flags are never set, so a click there closes the screen.
	/// </summary>
	private void PersonalGameChangeState(GameObject go)
	{
		if (this.isup)
		{
			this.mCurState = StateBattleFinish.stateType.upgrade;
			this.ShowUiUpgrade();
		}
		else if (this.isdown)
		{
			this.mCurState = StateBattleFinish.stateType.downgrade;
			this.ShowUiDowngrade();
		}
		else
		{
			this.OnUiSceneRankingBtnClose(null);
		}
	}

	private void ShowUIScene()
	{
		GameObject gameObject = null;
		// BT_ITEM, BT_MATCH and BT_RANK close on a background click. The BT_PERSON and BT_TEAM
		// panel routes the click through PersonalGameChangeState, so a grade panel can come first.
		if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM)
		{
			this.ui_scene_rankProp.SetActive(true);
			gameObject = this.ui_scene_rankProp;
			GameObject obj = GenericHelper.FindChildByName(gameObject, "di_black", true);
			GenericHelper.NGUIOnClickSound(obj, new UIEventListener.VoidDelegate(this.OnUiSceneRankingBtnClose), "sound_001");
		}
		else if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK)
		{
			this.ui_scene_rankMatch.SetActive(true);
			gameObject = this.ui_scene_rankMatch;
			GameObject obj2 = GenericHelper.FindChildByName(gameObject, "di_black", true);
			GenericHelper.NGUIOnClickSound(obj2, new UIEventListener.VoidDelegate(this.OnUiSceneRankingBtnClose), "sound_001");
		}
		else
		{
			this.ui_scene_ranking.SetActive(true);
			gameObject = this.ui_scene_ranking;
			GameObject obj3 = GenericHelper.FindChildByName(gameObject, "di_black", true);
			GenericHelper.NGUIOnClickSound(obj3, new UIEventListener.VoidDelegate(this.PersonalGameChangeState), "sound_001");
		}
		this.ui_ranking.SetActive(false);
		this.ui_upgrade.SetActive(false);
		this.ui_downpgrade.SetActive(false);
		GameObject obj4 = GenericHelper.FindChildByName(gameObject, "btn_close", true);
		GenericHelper.NGUIOnClickSound(obj4, new UIEventListener.VoidDelegate(this.OnUiSceneRankingBtnClose), "sound_001");
		GameObject obj5 = GenericHelper.FindChildByName(gameObject, "pengyouquan", true);
		GenericHelper.NGUIOnClickSound(obj5, new UIEventListener.VoidDelegate(this.ShareWXByOriginPicture), "sound_001");
		GameObject parent = GenericHelper.FindChildByName(gameObject, "UIGrid", true);
		GameObject original = GenericHelper.FindChildByName(parent, "Template_Item", true);
		GameObject original2 = GenericHelper.FindChildByName(gameObject, "Template_MyItem", true);
		// Every settle player gets a row in server order, with places counted from 1, but only the
		// first 10 rows are filled; later rows keep the template content.
		if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_PERSON || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM)
		{
			int num = 1;
			bool flag = false;
			ProtoLib.S2CMsgGameSettle gamesettle = BattleStatus.gamesettle;
			foreach (ProtoLib.SettleInfo pi in gamesettle.settleplayer)
			{
				bool isMe = false;
				GameObject gameObject2 = NGUITools.AddChild(parent, original);
				gameObject2.SetActive(true);
				// The local player is found by matching controllerPlayer.id.
				if (pi.ID == BattleManager.share.controllerPlayer.id)
				{
					flag = true;
					isMe = true;
				}
				if (num <= 10)
				{
					this.InitRankItemByPersonalGame(gameObject2, pi, num, isMe);
				}
				this.mSceneRankingList.Add(gameObject2);
				num++;
			}
			// When the local player is not in the list, a SettleInfo is built from the message's
			// own totals and shown in Template_MyItem with gamesettle.Rank as the place, and the
			// grid is then set to reposition.
			if (!flag)
			{
				ProtoLib.SettleInfo settleInfo = new ProtoLib.SettleInfo();
				settleInfo.Area = gamesettle.Area;
				settleInfo.Coin = gamesettle.Coins;
				settleInfo.Name = BattleManager.share.controllerPlayer.name;
				settleInfo.TotalEat = gamesettle.TotalEat;
				settleInfo.TotalMass = gamesettle.TotalMass;
				settleInfo.Ticket = gamesettle.Tickets;
				settleInfo.Score = gamesettle.Score;
				if (original2)
				{
					original2.SetActive(true);
					this.InitRankItemByPersonalGame(original2, settleInfo, gamesettle.Rank, true);
					this.mSceneRankingList.Add(original2);
				}
				UIGrid component = parent.GetComponent<UIGrid>();
				component.repositionNow = true;
			}
			else if (original2)
			{
				original2.SetActive(false);
			}
		}
		else if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_TEAM)
		{
			// Team totals are the sums of TotalMass for each TeamID. The totals are sorted from
			// high to low, and each is mapped back to the first team whose total equals it, giving
			// the team order in list. Example: team A with 300 and team B with 500 give the order
			// B, A.
			ProtoLib.S2CMsgTeamSettle teamsettle = BattleStatus.teamsettle;
			Dictionary<int, int> dictionary = new Dictionary<int, int>();
			List<int> list = new List<int>();
			List<int> list2 = new List<int>();
			foreach (ProtoLib.TeamSettleInfo teamSettleInfo in teamsettle.settleplayer)
			{
				if (!dictionary.ContainsKey(teamSettleInfo.TeamID))
				{
					dictionary.Add(teamSettleInfo.TeamID, teamSettleInfo.TotalMass);
				}
				else
				{
					dictionary[teamSettleInfo.TeamID] += teamSettleInfo.TotalMass;
				}
			}
			foreach (KeyValuePair<int, int> keyValuePair in dictionary)
			{
				list2.Add(keyValuePair.Value);
			}
			if (list2.Count >= 2)
			{
				list2.Sort((int x, int y) => -x.CompareTo(y));
			}
			foreach (int num2 in list2)
			{
				foreach (KeyValuePair<int, int> keyValuePair2 in dictionary)
				{
					if (num2 == keyValuePair2.Value)
					{
						list.Add(keyValuePair2.Key);
						break;
					}
				}
			}
			// pi2 and teamRank keep these defaults when the local player is in no team.
			ProtoLib.TeamSettleInfo pi2 = new ProtoLib.TeamSettleInfo();
			int teamRank = 0;
			int count = list.Count;
			// Rows are grouped by team in ranked order, and each member shows the team's place j +
			// 1. The local player's entry and place are kept for Template_MyItem.
			for (int j = 0; j < count; j++)
			{
				foreach (ProtoLib.TeamSettleInfo teamSettleInfo2 in teamsettle.settleplayer)
				{
					if (teamSettleInfo2.TeamID == list[j])
					{
						bool isMe2 = false;
						GameObject gameObject3 = NGUITools.AddChild(parent, original);
						gameObject3.SetActive(true);
						if (teamSettleInfo2.ID == BattleManager.share.controllerPlayer.id)
						{
							isMe2 = true;
							pi2 = teamSettleInfo2;
							teamRank = j + 1;
						}
						this.InitRankItemByTeamGame(gameObject3, teamSettleInfo2, j + 1, isMe2, true);
						this.mSceneRankingList.Add(gameObject3);
					}
				}
			}
			// Template_MyItem repeats the local player's row with hasMe false; this is the only
			// call that credits and reports the team coin reward.
			if (original2)
			{
				original2.SetActive(true);
				this.InitRankItemByTeamGame(original2, pi2, teamRank, true, false);
				this.mSceneRankingList.Add(original2);
			}
			UIGrid component2 = parent.GetComponent<UIGrid>();
			component2.repositionNow = true;
		}
	}

	/// <summary>
	/// Sends a GET with the session cookie and a sequence header; Init runs once the response is
	/// handled. When m_sSession is empty, Init runs at once and attBanIDs stays empty.
	/// </summary>
	private void GetAttAndBanList()
	{
		if (GameEntry.m_sSession != string.Empty)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("Cookie", GameEntry.m_sSession);
			Dictionary<string, string> dictionary2 = dictionary;
			// The seq header takes the current NetSeqID, and the shared counter then advances by
			// one for the next request.
			string key = "seq";
			int netSeqID = GameEntry.NetSeqID;
			GameEntry.NetSeqID = netSeqID + 1;
			dictionary2.Add(key, netSeqID.ToString());
			string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + this.GetAttentionAndBan;
			this.mWwwGetAttentionAndBan = new WWW(url, null, dictionary);
			base.StartCoroutine(this.WwwGetList());
		}
		else
		{
			this.Init();
		}
	}

	private IEnumerator WwwGetList()
	{
		yield return this.mWwwGetAttentionAndBan;
		// Init runs after both a network error and a handled response. Only a response that
		// CheckLoginAnotherPlace flags ends the coroutine without it. Both arrays are appended
		// into attBanIDs as int IDs.
		if (this.mWwwGetAttentionAndBan.error != null)
		{
			Debug.LogWarning("fail to request: " + this.mWwwGetAttentionAndBan.error);
		}
		else if (this.mWwwGetAttentionAndBan.text != null && this.mWwwGetAttentionAndBan.text != string.Empty)
		{
			LitJson.JsonData jd = LitJson.JsonMapper.ToObject(this.mWwwGetAttentionAndBan.text);
			if (GameEntry.CheckLoginAnotherPlace(jd))
			{
				yield break;
			}
			LitJson.JsonData jdAtt = jd["Attention"];
			LitJson.JsonData jdBan = jd["Ban"];
			for (int i = 0; i < jdAtt.Count; i++)
			{
				this.attBanIDs.Add((int)jdAtt[i]);
			}
			for (int j = 0; j < jdBan.Count; j++)
			{
				this.attBanIDs.Add((int)jdBan[j]);
			}
		}
		this.Init();
		yield break;
	}

	/// <summary>
	/// Posts id=&lt;id&gt; as a UTF-8 body to the add-attention path, with the same cookie and
	/// sequence headers as the list request. Without a session nothing is sent.
	/// </summary>
	private void OnAttention(int id, GameObject go)
	{
		if (GameEntry.m_sSession != string.Empty)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("Cookie", GameEntry.m_sSession);
			Dictionary<string, string> dictionary2 = dictionary;
			string key = "seq";
			int netSeqID = GameEntry.NetSeqID;
			GameEntry.NetSeqID = netSeqID + 1;
			dictionary2.Add(key, netSeqID.ToString());
			string text = "id=" + id.ToString();
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + this.addAttentionUrl;
			this.mWwwAddAttention = new WWW(url, bytes, dictionary);
			base.StartCoroutine(this.WwwAddAttention(go));
		}
	}

	private IEnumerator WwwAddAttention(GameObject go)
	{
		yield return this.mWwwAddAttention;
		if (this.mWwwAddAttention.error != null)
		{
			Debug.LogWarning("fail to request: " + this.mWwwAddAttention.error);
		}
		else if (this.mWwwAddAttention.text != null && this.mWwwAddAttention.text != string.Empty)
		{
			LitJson.JsonData jd = LitJson.JsonMapper.ToObject(this.mWwwAddAttention.text);
			if (GameEntry.CheckLoginAnotherPlace(jd))
			{
				yield break;
			}
			// rt 0 shows the success tip and hides the clicked button so it can't be sent again.
			// rt 1 shows the failure tip, and any other value shows the alreadyblack tip.
			int nResult = (int)jd["rt"];
			if (nResult == 0)
			{
				TipsBox.Create(StaticString.attentionSuccess, 1f);
				go.SetActive(false);
			}
			else if (nResult == 1)
			{
				TipsBox.Create(StaticString.attentionFailure, 1f);
			}
			else
			{
				TipsBox.Create(StaticString.alreadyblack, 1f);
			}
		}
		yield break;
	}

	private void OnUiSceneRankingBtnClose(GameObject go)
	{
		// Calls ToNull and QuitBattle on StateBattleManager. For BT_PERSON it then adds the stars
		// for this place to m_nStar. The gain is taken from the pre-battle total with GetGradeName
		// and GetGradeRanking, and a positive gain gets the same Star_add bonus as the displayed
		// one. Example: 3 stars with Star_add 50 add 4.
		StateBattleManager.share.ToNull();
		StateBattleManager.share.QuitBattle();
		ProtoLib.S2CMsgGameSettle gamesettle = BattleStatus.gamesettle;
		if (gamesettle != null && BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_PERSON)
		{
			int star = BattleStatus.mSelfCharacterBaseInfo.m_nStar;
			string gradeName = ConfigInfoManager.CfgInfoMgr.GetGradeName(star);
			int num = ConfigInfoManager.CfgInfoMgr.GetGradeRanking(gradeName, gamesettle.Rank - 1);
			VipObbelorConfig vipObbelorConfig = null;
			if (BattleStatus.isObbelorUser && ConfigInfoManager.CfgInfoMgr.m_VipObbelorInfo.ContainsKey(BattleStatus.ObbelorUserType))
			{
				vipObbelorConfig = ConfigInfoManager.CfgInfoMgr.m_VipObbelorInfo[BattleStatus.ObbelorUserType];
			}
			if (num > 0 && vipObbelorConfig != null)
			{
				num = num * (100 + vipObbelorConfig.Star_add) / 100;
			}
			BattleStatus.mSelfCharacterBaseInfo.m_nStar += num;
		}
	}

	/// <summary>
	/// m_nStar is still the pre-battle total here, since it is only updated on close, so its grade
	/// is the old one and the labels show the grade after it. The trophy starts on the
	/// starNumber_last icon and after one second switches to the icon for starNumber_cur, the total
	/// after the countdown. The promotion is also posted to HorseRaceLamp with the character name
	/// and the new grade.
	/// </summary>
	private void ShowUiUpgrade()
	{
		if (this.ui_scene_ranking)
		{
			this.ui_scene_ranking.SetActive(false);
		}
		if (this.ui_scene_rankProp)
		{
			this.ui_scene_rankProp.SetActive(false);
		}
		UILabel uILabel = GenericHelper.FindChildWidgetByName<UILabel>(this.ui_upgrade.gameObject, "CurrentLevel", true);
		UILabel uILabel2 = GenericHelper.FindChildWidgetByName<UILabel>(this.ui_upgrade.gameObject, "GradeLabel1", true);
		UISprite uISprite = GenericHelper.FindChildWidgetByName<UISprite>(this.ui_upgrade.gameObject, "lv", true);
		int star = BattleStatus.mSelfCharacterBaseInfo.m_nStar;
		string gradeNameCorrect = ConfigInfoManager.CfgInfoMgr.GetGradeNameCorrect(star);
		string nextGradeNameCorrect = ConfigInfoManager.CfgInfoMgr.GetNextGradeNameCorrect(gradeNameCorrect);
		GradeConfig gradeConfigCorrect = ConfigInfoManager.CfgInfoMgr.GetGradeConfigCorrect(this.starNumber_last);
		GradeConfig gradeConfigCorrect2 = ConfigInfoManager.CfgInfoMgr.GetGradeConfigCorrect(this.starNumber_cur);
		if (uISprite)
		{
			uISprite.spriteName = gradeConfigCorrect.TrophyIcon;
		}
		base.StartCoroutine(this.SetLvSprite(uISprite, gradeConfigCorrect2.TrophyIcon));
		string text = string.Format(HorseRaceLamp.Share.strGrade, BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName, nextGradeNameCorrect);
		HorseRaceLamp.Share.AddInfoToContents(text);
		if (uILabel != null)
		{
			uILabel.text = nextGradeNameCorrect;
		}
		if (uILabel2 != null)
		{
			// A grade name containing a dash is shown on two lines, the parts before and after the
			// first dash; any later parts are left out.
			string[] array = nextGradeNameCorrect.Split(new char[]
			{
				'-'
			});
			if (array.Length == 1)
			{
				uILabel2.text = nextGradeNameCorrect;
			}
			else if (array.Length > 1)
			{
				uILabel2.text = string.Format("{0}\n{1}", array[0], array[1]);
			}
		}
		this.ui_upgrade.SetActive(true);
		GameObject obj = GenericHelper.FindChildByName(this.ui_upgrade, "pengyouquan", true);
		GenericHelper.NGUIOnClickSound(obj, new UIEventListener.VoidDelegate(this.ShareWX), "sound_001");
		GameObject obj2 = GenericHelper.FindChildByName(this.ui_upgrade, "bg_texture", true);
		// Clicking this panel's background closes the screen.
		GenericHelper.NGUIOnClickSound(obj2, new UIEventListener.VoidDelegate(this.OnUiSceneRankingBtnClose), "sound_001");
		// Rewards are shown only when isrealup is set. Each positive Reward1 to Reward3 ID is
		// recorded once in GradeRewardID. The daojuN group matching the reward count is then
		// shown, with item1 to itemN filled from the template atlas.
		if (this.isrealup)
		{
			List<int> list = new List<int>();
			List<string> list2 = new List<string>();
			List<string> list3 = new List<string>();
			GradeConfig gradeConfig = ConfigInfoManager.CfgInfoMgr.GetGradeConfig(nextGradeNameCorrect);
			if (gradeConfig != null)
			{
				if (gradeConfig.Reward1 > 0)
				{
					list.Add(gradeConfig.Reward1);
					this.SetIDsToCheckRewardID(gradeConfig.Reward1);
				}
				if (gradeConfig.Reward2 > 0)
				{
					list.Add(gradeConfig.Reward2);
					this.SetIDsToCheckRewardID(gradeConfig.Reward2);
				}
				if (gradeConfig.Reward3 > 0)
				{
					list.Add(gradeConfig.Reward3);
					this.SetIDsToCheckRewardID(gradeConfig.Reward3);
				}
			}
			if (list.Count > 0)
			{
				string name = "daoju" + list.Count;
				GameObject gameObject = GenericHelper.FindChildByName(this.ui_upgrade.gameObject, name, true);
				gameObject.SetActive(true);
				for (int i = 0; i < list.Count; i++)
				{
					UISprite uISprite2 = GenericHelper.FindChildWidgetByName<UISprite>(gameObject, "item" + (i + 1).ToString(), true);
					UILabel uILabel3 = GenericHelper.FindChildWidgetByName<UILabel>(uISprite2.gameObject, "Label", true);
					uISprite2.atlas = UIAltasManager.Share.getTemplateAtlasName(list[i]);
					uISprite2.spriteName = UIAltasManager.Share.GetTemplateSpriteName(list[i]);
					uILabel3.text = UIAltasManager.Share.GetTemplateName(list[i]);
				}
			}
		}
		AudioManager.AudioMgr.PlaySoundEffect("sound_012", 1f, false);
	}

	/// <summary>
	/// Waits one second so the old trophy icon is seen before the new one. The sprite check skips
	/// the change if the sprite was destroyed in the meantime.
	/// </summary>
	private IEnumerator SetLvSprite(UISprite sp, string spName)
	{
		yield return new WaitForSeconds(1f);
		if (sp)
		{
			sp.spriteName = spName;
		}
		yield break;
	}

	/// <summary>
	/// Builds the grade-down panel the same way as the upgrade panel, naming the grade before the
	/// current one. It binds no buttons, so OnUpdate closes the screen on the next press while in
	/// downgrade.
	/// </summary>
	private void ShowUiDowngrade()
	{
		if (this.ui_scene_ranking)
		{
			this.ui_scene_ranking.SetActive(false);
		}
		if (this.ui_scene_rankProp)
		{
			this.ui_scene_rankProp.SetActive(false);
		}
		UILabel uILabel = GenericHelper.FindChildWidgetByName<UILabel>(this.ui_downpgrade.gameObject, "CurrentLevel", true);
		UILabel uILabel2 = GenericHelper.FindChildWidgetByName<UILabel>(this.ui_downpgrade.gameObject, "GradeLabel1", true);
		UISprite uISprite = GenericHelper.FindChildWidgetByName<UISprite>(this.ui_downpgrade.gameObject, "lv", true);
		int star = BattleStatus.mSelfCharacterBaseInfo.m_nStar;
		string gradeNameCorrect = ConfigInfoManager.CfgInfoMgr.GetGradeNameCorrect(star);
		string preGradeNameCorrect = ConfigInfoManager.CfgInfoMgr.GetPreGradeNameCorrect(gradeNameCorrect);
		if (uILabel != null)
		{
			uILabel.text = preGradeNameCorrect;
		}
		GradeConfig gradeConfigCorrect = ConfigInfoManager.CfgInfoMgr.GetGradeConfigCorrect(this.starNumber_last);
		GradeConfig gradeConfigCorrect2 = ConfigInfoManager.CfgInfoMgr.GetGradeConfigCorrect(this.starNumber_cur);
		if (uISprite)
		{
			uISprite.spriteName = gradeConfigCorrect.TrophyIcon;
		}
		base.StartCoroutine(this.SetLvSprite(uISprite, gradeConfigCorrect2.TrophyIcon));
		if (uILabel2 != null)
		{
			string[] array = preGradeNameCorrect.Split(new char[]
			{
				'-'
			});
			if (array.Length == 1)
			{
				uILabel2.text = preGradeNameCorrect;
			}
			else if (array.Length > 1)
			{
				uILabel2.text = string.Format("{0}\n{1}", array[0], array[1]);
			}
		}
		this.ui_downpgrade.SetActive(true);
	}

	/// <summary>
	/// Adds a reward ID to GradeRewardID only when absent, so repeated grades don't duplicate it.
	/// </summary>
	private void SetIDsToCheckRewardID(int id)
	{
		if (!BattleStatus.GradeRewardID.Contains(id))
		{
			BattleStatus.GradeRewardID.Add(id);
		}
	}

	/// <summary>
	/// Destroys every row recorded in mSceneRankingList, including Template_MyItem when it was
	/// used, and clears the team player list in BattleStatus.
	/// </summary>
	public override void OnLeave()
	{
		base.OnLeave();
		foreach (GameObject gameObject in this.mSceneRankingList)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
		this.mSceneRankingList.Clear();
		BattleStatus.m_TeamPlayerList.Clear();
	}

	/// <summary>
	/// Starts closing the socket and leaves the teardown to a coroutine that waits for the
	/// disconnect.
	/// </summary>
	private void closeGameSocket()
	{
		GameEntry.mSocketIO.socket.Close();
		base.StartCoroutine(this.closeSocket());
	}

	/// <summary>
	/// Polls once per frame until the socket reports it is no longer connected. It then destroys
	/// the socket, its GameSocketIO component and the host object at once, and clears both static
	/// references.
	/// </summary>
	private IEnumerator closeSocket()
	{
		while (GameEntry.mSocketIO.socket.IsConnected)
		{
			yield return null;
		}
		GameObject obj = GameEntry.mSocketIO.gameObject;
		UnityEngine.Object.DestroyImmediate(GameEntry.mSocketIO.socket);
		UnityEngine.Object.DestroyImmediate(GameEntry.mSocketIO);
		UnityEngine.Object.DestroyImmediate(obj);
		GameSocketIO.share = null;
		GameEntry.mSocketIO = null;
		yield break;
	}

	/// <summary>
	/// Runs the ShareToWx coroutine with argument 0 on this state.
	/// </summary>
	private void ShareWX(GameObject go)
	{
		base.StartCoroutine(ShareSDKTest.share.ShareToWx(0));
	}

	/// <summary>
	/// Shares through ShareToWxByWebpage, bound to the score table's pengyouquan button.
	/// </summary>
	private void ShareWXByOriginPicture(GameObject go)
	{
		ShareSDKTest.share.ShareToWxByWebpage();
	}

	/// <summary>
	/// Steps of the result screen. none is the starting value. countdownfinish waits for the
	/// bg_texture click bound when the countdown ends.
	/// </summary>
	private enum stateType
	{
		none,
		showrank,
		countdown,
		countdownfinish,
		upgrade,
		downgrade,
		showscenerank
	}
}
