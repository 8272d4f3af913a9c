using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;

public class StateSignin : SceneState
{
#region NormalAttr
	/// <summary>
	/// Declared but not read anywhere in this class; the reward layouts switch on the literal 3
	/// instead.
	/// </summary>
	const int kUseGridNumber = 3;
	// 左下角按钮，方便翻页
	private GameObject buttonAll;
	
	// 补签
	private GameObject reSignin;
	// 3个以上的奖励个数
	private GameObject rewardGrid;
	// 奖励界面
	private GameObject rewardScrollView;
	// 已经签到或点击宝箱后的边框效果
	private GameObject effect_border;
	// 宝箱的奖励显示单张
	private GameObject oneTemplate;
	// 宝箱的奖励显示两张
	private GameObject twoTem;
	// 宝箱奖励显示两张时的北京框
	List<GameObject> twoTemplate = new List<GameObject>();
	// 宝箱奖励显示三张或更多
	private GameObject threeTemplate;
	// 领取宝箱奖励时需要改变状态的模板列表
	List<GameObject> templateList = new List<GameObject>();
	// 领取宝箱奖励时3个以上奖励的列表临时数据点
	List<GameObject> rewardTemplate = new List<GameObject>();
	// 待加入奖励列表的物品ID
	List<int> IDsToUIAltas = new List<int>();
	// 领取宝箱奖励按钮
	private GameObject drawFundReward;
	// 签到模板，获得拷贝
	private GameObject template;
	// 签到时有效果的背景
	private GameObject signinEffect;
	// 签到图标1
	private UISprite spriteSignReward1;
	// 签到图标2
	private UISprite spriteSignReward2;
	// 签到数量1
	private UILabel labelSignReward1;
	// 签到数量2
	private UILabel labelSignReward2;
	// 签到按钮
	private UISprite signinSprite;
	// 签到按钮碰撞区域
	private BoxCollider signinCollider;
	// 签到状态label
	private UILabel signinLabel;
	// 宝箱信息
	List<DailyRewardConfig> signBoxDay = new List<DailyRewardConfig>();
	// 漏签天数
	int missDays;
	// 已签天数
	int fundDays;
	// 已签到 label
	private UILabel fundDaysLabel;
	// 没签到 label
	private UILabel missDaysLabel;
	// 当前选择的每日配置
	DailyRewardConfig selectDailyConfig;
	// 会员奖励倍数
	private float kNormalObbelorUser = 1.5f;
	/// <summary>
	/// Member reward multipliers, chosen by BattleStatus.ObbelorUserType 1, 2 or 3 (any other value
	/// leaves amounts unscaled). The result is cast to int, which truncates: 15 gold at type 1
	/// gives 22 (22.5), and 100 at type 2 gives 200.
	/// </summary>
	private float kSilverObbelorUser = 2f;
	private float kGoldObbelorUser = 2.5f;
#endregion

#region NetAttr
	string todaySignin = "/game/town/signin";
	string SetResignin = "/game/town/resignin";
	string getSignbox = "/game/town/getsignbox";
	WWW mWwwTodaySignin;
	/// <summary>
	/// Set when a today sign-in request is sent and cleared when its response arrives or the state
	/// is left, so repeated button clicks don't send a second request while one is in flight.
	/// </summary>
	bool mTodaySigninPending = false;
	WWW mWwwSetResignin;
	WWW mWwwGetSignbox;
	#endregion

#region Color
	/// <summary>
	/// Fill colour of the currently selected day tile; the three colours below are for signed
	/// tiles, unsigned past tiles and the sign-in button.
	/// </summary>
	Color mSelectColor = new Color(255/255f,188/255f,19/255f, 255/255f);
	Color mSignedColor = new Color(150/255f,150/255f,150/255f, 255/255f);
	Color mUnSignedBkg = new Color(230/255f,230/255f,230/255f, 255/255f);
	Color mSignedButtonColor = new Color(255/255f,187/255f,65/255f, 255/255f);
	Color mUnSignedWeekend = Color.black;
	Color mOtherUnSignedWeekend = new Color(5/255f,5/255f,5/255f, 255/255f);
	#endregion

#region Interface
	/// <summary>
	/// Only the first instance to enter assigns itself here; a later OnEnter leaves an existing
	/// value in place.
	/// </summary>
	protected static StateSignin mShare = null;
	public static StateSignin share
	{
		get { return mShare; }
	}

	/// <summary>
	/// Order matters: CreateUI makes mUIRoot, InitButton finds widgets and sets selectDailyConfig
	/// to today's config, and InitSigninInfo builds the day tiles, whose setup for today's tile
	/// reads both.
	/// </summary>
	public override void OnEnter()
	{
		if (mShare == null)
			mShare = this;

		CreateUI();
		InitButton();
		InitSigninInfo();
	}

	public override void OnUpdate()
	{
	}

	private void CreateUI()
	{
		// Loads the scene prefab into mUIRoot; every later lookup searches under this root.
		this.CreateUIRoot("ui_scene_signin");
	}

	private void InitButton()
	{
		// The return button takes the player back to the main city; see ToMainCity.
		GameObject buttonReturn = GenericHelper.FindChildByName(mUIRoot, "ButtonReturn", false);
		GenericHelper.NGUIOnClickSound(buttonReturn, ToMainCity, "sound_001");

		// A full-screen catcher that is shown whenever a popup (reward list or re-sign dialog) is
		// open; clicking it runs OnButtonAll, which closes everything.
		buttonAll = GenericHelper.FindChildByName(mUIRoot, "ButtonAll", true);
		// 全局按钮
		GenericHelper.NGUIOnClickSound(buttonAll, OnButtonAll, "sound_001");

		reSignin = GenericHelper.FindChildByName(mUIRoot, "ReSignin", true);

		rewardGrid = GenericHelper.FindChildByName(mUIRoot, "RewardUIGrid", true);
		rewardScrollView = GenericHelper.FindChildByName(mUIRoot, "RewardScrollView", true);
		effect_border = GenericHelper.FindChildByName(rewardScrollView, "ui_effect_border", true);
		oneTemplate = GenericHelper.FindChildByName(rewardScrollView, "OneTemplate", true);
		twoTem = GenericHelper.FindChildByName(rewardScrollView, "TwoTemplate", true);
		// The two-reward layout has two fixed slots, kept in order in twoTemplate so callers can
		// address them as slot 0 and slot 1.
		GameObject twoTemplate1 = GenericHelper.FindChildByName(twoTem, "Reward1", true);
		GameObject twoTemplate2 = GenericHelper.FindChildByName(twoTem, "Reward2", true);
		twoTemplate.Add(twoTemplate1);
		twoTemplate.Add(twoTemplate2);

		threeTemplate = GenericHelper.FindChildByName(rewardScrollView, "ThreeMoreTemplate", true);

		drawFundReward = GenericHelper.FindChildByName(rewardScrollView, "DrawReward", true);

		// Prefab loaded from resources and cloned once per calendar tile in InitSigninInfo.
		template = ResManager.LoadNGUIRes("ui_signin_template");

		GameObject signinButton = GenericHelper.FindChildByName(mUIRoot, "Signin", true);
		signinEffect = GenericHelper.FindChildByName(signinButton, "effect", true);
		signinSprite = signinButton.GetComponent<UISprite>();
		signinCollider = signinButton.GetComponent<BoxCollider>();
		signinLabel = GenericHelper.FindChildWidgetByName<UILabel>(signinButton, "Label", true);
		GenericHelper.NGUIOnClickSound(signinButton, OnSignIn, "sound_001");

		// 日期
		UILabel dateLabel = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "Date", false);
		if (dateLabel) {
			// Shows the current year and month, each followed by its localized suffix from
			// StaticString.
			dateLabel.text = string.Format("{0}{1}{2}{3}", DateTime.Now.Year, StaticString.year, DateTime.Now.Month, StaticString.month);
		}

		GameObject reward1 = GenericHelper.FindChildByName(mUIRoot, "SignReward1", true);
		GameObject reward2 = GenericHelper.FindChildByName(mUIRoot, "SignReward2", true);
		spriteSignReward1 = reward1.GetComponent<UISprite>();
		spriteSignReward2 = reward2.GetComponent<UISprite>();
		labelSignReward1 = GenericHelper.FindChildWidgetByName<UILabel>(reward1, "Amount", true);
		labelSignReward2 = GenericHelper.FindChildWidgetByName<UILabel>(reward2, "Amount", true);

		fundDaysLabel = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "TotalDays", true);
		missDaysLabel = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "MissDays", true);

		// Today's config is the initial selection; the config list is indexed by day-of-month
		// minus one, so the 1st maps to index 0.
		selectDailyConfig = ConfigInfoManager.CfgInfoMgr.m_DailyRewardInfo[(DateTime.Now.Day-1)];

		// 初始化已签和未签的天数
		int todayDaily = DateTime.Now.Day;
		// Counts days 1 through today inclusive, so an unsigned today counts as missed until
		// signed. Example: today is the 5th and signDays[0..4] is 1,0,1,1,0, giving fundDays 3 and
		// missDays 2; a successful sign-in then moves it to 4 and 1.
		for (int i=0; i < todayDaily ; i++) {
			if (BattleStatus.signDays[i] == 0) {
				missDays ++;
			} else {
				fundDays ++;
			}
		}

		UpdateFundAndMissDays();
		// Needs fundDays from the loop above, because chest red dots compare it to each chest's
		// required day.
		InitFundSigninList();

		// Starts with no pending pet rewards, so a leftover list can't trigger the pet reward
		// screen from this scene.
		BattleStatus.IDsToPetRward.Clear();
	}

	/// <summary>
	/// The three chest buttons in slot order; slot j lines up with signBoxDay[j] and
	/// BattleStatus.signBox[j].
	/// </summary>
	List<GameObject> fundSigninList = new List<GameObject>();
	// 初始化累计奖励列表
	private void InitFundSigninList()
	{
		// Looked up by name directly under the root (non-recursive), which keeps these distinct
		// from the Reward1/Reward2 children inside the two-reward layout.
		GameObject fundBox = GenericHelper.FindChildByName(mUIRoot, "Reward1", false);
		GameObject fundBox2 = GenericHelper.FindChildByName(mUIRoot, "Reward2", false);
		GameObject fundBox3 = GenericHelper.FindChildByName(mUIRoot, "Reward3", false);
		fundSigninList.Add(fundBox);
		fundSigninList.Add(fundBox2);
		fundSigninList.Add(fundBox3);

		// SetFundBox fills signBoxDay, which SetFundBoxRedPot then iterates, so this order is
		// required.
		SetFundBox();
		SetFundBoxRedPot();
	}

	// 设置宝箱时间和可点击状态
	private void SetFundBox()
	{
		// j counts chest configs found so far and is the slot they are assigned to; configs past
		// the third are ignored.
		int j = 0;
		foreach (DailyRewardConfig config in ConfigInfoManager.CfgInfoMgr.m_DailyRewardInfo) {
			// 处理可点击累计天数宝箱
			if (config.cheast_reward[0] != 0 && j < fundSigninList.Count) {
				// 设置月份和累计签到天数
				UILabel labelBoxMonth = GenericHelper.FindChildWidgetByName<UILabel>(fundSigninList[j], "Month", true);
				if (labelBoxMonth) {
					// The label format takes the config's month and its required cumulative day
					// count.
					labelBoxMonth.text = string.Format(StaticString.totalFundDays, config.month, config.day);
				}
				// The Contains check keeps the list from growing if this runs again with the same
				// configs.
				if (!signBoxDay.Contains(config)) {
					signBoxDay.Add(config);
				}

				GameObject boxGo = fundSigninList[j];
				// 累计宝箱的点击连接
				GenericHelper.NGUIOnClickSound(boxGo, ShowFundRewardContent, "sound_001");
				j++;
			}
		}
	}

	// 判断累计天数是否已领取累计奖励
	private void SetFundBoxRedPot()
	{
		// Runs over signBoxDay, not fundSigninList, so a month with fewer than three chest configs
		// leaves the extra boxes untouched.
		int fundBoxCount = signBoxDay.Count;
		for (int i = 0; i < fundBoxCount; i++) {
			// 红点
			GameObject redPotGo = GenericHelper.FindChildByName(fundSigninList[i], "RedPot", true);
			// A chest is claimable when enough days are signed and it is still unclaimed. Example:
			// required day 7, fundDays 8, signBox 0 shows the dot and plays the box animation;
			// after claiming, signBox is 1 and the animation is stopped.
			bool isRedPot = fundDays >= signBoxDay[i].day && BattleStatus.signBox[i] == 0;
			if (redPotGo) {
				redPotGo.SetActive(isRedPot);
			}
			Animation anim = fundSigninList[i].GetComponent<Animation>();
			if (isRedPot) {
				anim.Play();
			} else if (anim.isPlaying) {
				anim.Stop();
			}

			// 正面的箱子
			UISprite boxSprite = GenericHelper.FindChildWidgetByName<UISprite>(fundSigninList[i], "Sprite", true);
			// The sprite shows open or closed by claim state alone, independent of whether the day
			// count is reached.
			if (BattleStatus.signBox[i] == 0) {
				boxSprite.spriteName = "qiandao-dandan";
			} else {
				boxSprite.spriteName = "qiandao-dandan_open";
			}
		}
	}
	// 点击宝箱后显示奖励信息和点击无法返回
	private void ShowFundRewardContent(GameObject go)
	{
		// Index of the clicked box, used for signBoxDay and BattleStatus.signBox below.
		int index = fundSigninList.FindIndex(tem => tem == go);
		// 打开可点击交互按钮
		buttonAll.SetActive(true);
		UISprite titleSprite = GenericHelper.FindChildWidgetByName<UISprite>(rewardScrollView, "Title", true);
		if (titleSprite) {
			titleSprite.spriteName = "leijiqiandao";
		}
		// The border effect is only shown after a successful claim or sign-in, so it is hidden
		// while merely previewing.
		if (effect_border != null) {
			effect_border.SetActive(false);
		}
		rewardScrollView.SetActive(true);
		// 显示宝箱奖励
		int rewardAmount = signBoxDay[index].cheast_reward.Length;
		int start = 0;
		if (rewardAmount == 1) {
			oneTemplate.SetActive(true);
			int rewardID = signBoxDay[index].cheast_reward[0];
			string icon = GetTemplateSpriteName(rewardID);
			// start is shared by reference so InitRewardItem can count how many rewards it has
			// placed and refuse extras past rewardAmount.
			InitRewardItem(oneTemplate, ref start, rewardAmount, rewardID, icon, signBoxDay[index].cheast_count, false, false, true);
		} else {
			if (rewardAmount == 2) {
				twoTem.SetActive(true);
			} else if (rewardAmount >= 3) {
				threeTemplate.SetActive(true);
			}

			for (int i = 0; i < rewardAmount; i++) {
				int rewardID = signBoxDay[index].cheast_reward[i];
				string icon = GetTemplateSpriteName(rewardID);
				
				if (rewardAmount == 2) {
					InitRewardItem(twoTemplate[i], ref start, rewardAmount, rewardID, icon, signBoxDay[index].cheast_count, false, false, true);
				} else if (rewardAmount >= 3) {
					// For three or more rewards InitRewardItem ignores the passed object and
					// clones a grid entry instead, so null is passed here.
					InitRewardItem(null, ref start, rewardAmount, rewardID, icon, signBoxDay[index].cheast_count, false, false, true);
				}
			}

			// 重新定位grid是为了3个以上的情景设置
			if (rewardAmount >= 3) {
				// The grid lays out the clones on its next update; it is needed only for the
				// cloned entries.
				rewardGrid.GetComponent<UIGrid>().repositionNow = true;
			}

		}

		// 领取宝箱奖励
		drawFundReward.SetActive(true);
		UISprite drawFundSprite = drawFundReward.GetComponent<UISprite>();
		BoxCollider drawFundCollider = drawFundReward.GetComponent<BoxCollider>();
		UILabel labelDrawStatus = GenericHelper.FindChildWidgetByName<UILabel>(drawFundReward, "Label", true);
		if (labelDrawStatus) {
			// 已领取
			if (BattleStatus.signBox[index] == 1) {
				labelDrawStatus.text = StaticString.drawn;
			} else if (fundDays >= signBoxDay[index].day) {
				labelDrawStatus.text = StaticString.drawReward;	
			} else {
				labelDrawStatus.text = StaticString.notDraw;
			}
		}



		if (drawFundSprite && drawFundCollider) {
			// Same rule as the red dot; the collider is disabled when the chest can't be claimed,
			// so the greyed button ignores taps.
			bool canDrawAward = fundDays >= signBoxDay[index].day && BattleStatus.signBox[index] == 0;
			if (canDrawAward) {
				drawFundSprite.SetNormal();
			} else {
				drawFundSprite.SetGrey();
			}

			drawFundCollider.enabled = canDrawAward ? true : false;

			if (canDrawAward) {
				// The closure captures index, so the claim request is for the chest that was
				// opened.
				GenericHelper.NGUIOnClickSound(drawFundReward, tem=> {
					DrawFundReward(index);
				}, "sound_001");
			}
		}
	}

	// 领取累计奖励
	private void DrawFundReward(int index)
	{
		// Without a session nothing is sent and only a warning is logged.
		if (GameEntry.m_sSession != string.Empty)
		{
			Dictionary<string,string> params1 = new Dictionary<string,string>();
			params1.Add("Cookie",GameEntry.m_sSession);
			// NetSeqID is post-incremented, so each request carries a distinct sequence number and
			// the counter advances even if the request later fails.
			params1.Add("seq",(GameEntry.NetSeqID++).ToString());

			// The chest is identified to the server by its required day count, not by its slot.
			string text = "day=" + signBoxDay[index].day.ToString();
			byte[] postData = System.Text.Encoding.UTF8.GetBytes(text);

			string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() +getSignbox;
			mWwwGetSignbox =new WWW(url,postData,params1);

			StartCoroutine(DrawFundRewardCor(index));
		}
		else
		{
			Debug.LogWarning("StatePrivateChat no session!");
		}
	}

	// 领取累计奖励服务器反馈
	private IEnumerator DrawFundRewardCor(int index)
	{
		// Waits for the request started in DrawFundReward; a transport error is only logged and
		// leaves the UI as it was.
		yield return mWwwGetSignbox;
		if(mWwwGetSignbox.error != null)
		{
			Debug.LogWarning("fail to request: "+ mWwwGetSignbox.error);
		}
		else if(mWwwGetSignbox.isDone && mWwwGetSignbox.text != null)
		{
			JsonData jd = JsonMapper.ToObject(mWwwGetSignbox.text);
			// Stops without touching the UI when the response reports the session is in use
			// elsewhere.
			if(GameEntry.CheckLoginAnotherPlace(jd))
				yield break;

			if(jd.ContainsKey("rt"))
			{
				int nResult = (int)jd["rt"];
				if(nResult == 0)
				{
					// On success the claim button is hidden and the popup title switches to its
					// congratulation sprite.
					drawFundReward.SetActive(false);
					UISprite titleSprite = GenericHelper.FindChildWidgetByName<UISprite>(rewardScrollView, "Title", true);
					if (titleSprite) {
						titleSprite.spriteName = "gongxini";
					}
					// Marks the slot claimed locally, guarded by the list size, so the red dot
					// refresh below sees it as claimed.
					if (index < BattleStatus.signBox.Count) {
						BattleStatus.signBox[index] = 1;
					}
					SetFundBoxRedPot();
					if (effect_border != null) {
						effect_border.SetActive(true);
						// Stop before Play restarts the particles from the beginning even if they
						// were still running.
						ParticleSystem particle = effect_border.GetComponentInChildren<ParticleSystem>();
						if (particle != null) {
							particle.Stop();
							particle.Play();
						}
					}

					// Moves the chest's pending special IDs into the global list and may open the
					// pet reward screen.
					ChangeToPetReward();

					AudioManager.AudioMgr.PlaySoundEffect("sound_002");
				}
				else
				{
					MessageBox.Create(StaticString.getSigninListFail,StaticString.yes);
				}
			}
			else
			{
				MessageBox.Create(StaticString.getSigninListFail,StaticString.yes);
			}
		}
	}

	// 累计天数领取宝箱后处理对应的物品ID到奖励列表
	void ChangeToPetReward()
	{
		// Commits IDs that InitRewardItem deferred with addIDToUIAltas false; the Contains check
		// keeps allItemRewardID free of duplicates.
		if (IDsToUIAltas.Count > 0) {
			foreach (int ID in IDsToUIAltas) {
				if (!BattleStatus.allItemRewardID.Contains(ID)) {
					BattleStatus.allItemRewardID.Add(ID);
				}
			}
			IDsToUIAltas.Clear();
		}
		
		// Any pet ID collected while building the reward popup sends the player to the main city's
		// pet reward view.
		if (BattleStatus.IDsToPetRward.Count > 0) {
			StateMainCity.share.ToPetReward();
		}
	}

	// 设置累计签到和漏签天数
	private void UpdateFundAndMissDays()
	{
		if (fundDaysLabel) {
			fundDaysLabel.text = string.Format(StaticString.fundDayAmount, fundDays);
		}

		if (missDaysLabel) {
			missDaysLabel.text = string.Format(StaticString.missDayAmount, missDays);
		}
	}
	// 查看具体奖励信息
	private void ShowDailyReward(GameObject go)
	{
		// The tile's position in templateList matches its config index; a click on an unknown
		// object yields -1 and leaves the selection unchanged.
		int index = templateList.FindIndex(tem => tem == go);
		if (index >= 0 && index < ConfigInfoManager.CfgInfoMgr.m_DailyRewardInfo.Count) {
			UpdateRewardAmount(go, ConfigInfoManager.CfgInfoMgr.m_DailyRewardInfo[index]);
		}

		// 更新签到状态
		UpdateSigninStatus(BattleStatus.signDays[selectDailyConfig.day -1] == 0, selectDailyConfig.day == DateTime.Now.Day, index >= DateTime.Now.Day);
	}
	// 更新奖励显示
	private void UpdateRewardAmount(GameObject go, DailyRewardConfig config)
	{
		// 将之前的状态修改一下
		// 3m以外的遮罩取消
		GameObject rewardAmount3m = GenericHelper.FindChildByName(spriteSignReward2.gameObject, "jiaose", true);
		if (rewardAmount3m != null) {
			rewardAmount3m.SetActive(false);
		}
		// 头像框提示外框取消
		GameObject headFrameAmount3m = GenericHelper.FindChildByName(spriteSignReward2.gameObject, "headframe", true);
		if (headFrameAmount3m != null) {
			headFrameAmount3m.SetActive(false);
		}

		// Index of the previously selected day, used to restore that tile before the new one is
		// highlighted.
		int currSelectID = selectDailyConfig.day - 1;
		// 签到状态
		bool isSigned = BattleStatus.signDays[currSelectID] == 1;

		// 上一个选中的日期已签到则置灰色，未签到则为正常色
		if (selectDailyConfig.day < DateTime.Now.Day) {
			SetSignedOrUnsignedColor(templateList[currSelectID], isSigned);
		} else if (selectDailyConfig.day > DateTime.Now.Day) {
			// 上一个选中的日期为后天的日期则取消选择状态
			UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(templateList[currSelectID], "RewardSprite");
			sprite.color = new Color(255/255f,255/255f,255/255f, 255/255f);
			sprite.SetNormal();
		} else {
			if (isSigned) {
				SetSignedOrUnsignedColor(templateList[currSelectID], true);
			} else {
				UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(templateList[currSelectID], "RewardSprite");
				sprite.color = new Color(255/255f,255/255f,255/255f, 255/255f);
				sprite.SetNormal();
			}
		}
		
		// The selection changes only here; later code, including OnSignIn, reads it.
		selectDailyConfig = config;
		// 点击区域变色
		UISprite selectSprite = GenericHelper.FindChildWidgetByName<UISprite>(go, "RewardSprite", true);
		selectSprite.color = mSelectColor;
		selectSprite.SetNormal();


		// 改变当前选择的横幅信息
		if (config.rewardItemAmount1 != 0) {
			if (spriteSignReward1) {
				spriteSignReward1.spriteName = "gold";
			}
			if (labelSignReward1) {
				int amount = config.rewardItemAmount1;
				if (BattleStatus.ObbelorUserType == 1) {
					amount = (int)(amount * kNormalObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 2) {
					amount = (int)(amount * kSilverObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 3) {
					amount = (int)(amount * kGoldObbelorUser);
				}
				labelSignReward1.text = amount.ToString();
			}
			if (config.rewardItemAmount2 != 0) {
				// The diamond sprite lives in the image_new atlas; slot 2 may still hold another
				// atlas from an earlier special reward.
				spriteSignReward2.atlas = UIAltasManager.Share.image_new;
				if (spriteSignReward2) {
					spriteSignReward2.spriteName = "diamond";
				}
				if (labelSignReward2) {
					int amount = config.rewardItemAmount2;
					if (BattleStatus.ObbelorUserType == 1) {
						amount = (int)(amount * kNormalObbelorUser);
					} else if (BattleStatus.ObbelorUserType == 2) {
						amount = (int)(amount * kSilverObbelorUser);
					} else if (BattleStatus.ObbelorUserType == 3) {
						amount = (int)(amount * kGoldObbelorUser);
					}

					labelSignReward2.text = amount.ToString();
				}
			} else {
				// 希望确定的物品ID
				SetRewardSign2AtBottomRight(config);
			}
		} else {
			if (spriteSignReward1) {
				spriteSignReward1.spriteName = "diamond";
			}
			if (labelSignReward1) {
				// Slot 1 shows the diamond amount here because this day has no gold.
				int amount = config.rewardItemAmount2;
				if (BattleStatus.ObbelorUserType == 1) {
					amount = (int)(amount * kNormalObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 2) {
					amount = (int)(amount * kSilverObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 3) {
					amount = (int)(amount * kGoldObbelorUser);
				}
				labelSignReward1.text = amount.ToString();
			}
			// 希望ID右下角的物品
			SetRewardSign2AtBottomRight(config);
		}
	}

	// 受制于横幅空间只能设置一个特殊奖励
	private void SetRewardSign2AtBottomRight(DailyRewardConfig config)
	{
		// 将之前的状态修改一下
		// 3m以外的遮罩取消
		GameObject rewardAmount3m = GenericHelper.FindChildByName(spriteSignReward2.gameObject, "jiaose", true);
		if (rewardAmount3m != null) {
			rewardAmount3m.SetActive(false);
		}
		// 头像框提示外框取消
		GameObject headFrameAmount3m = GenericHelper.FindChildByName(spriteSignReward2.gameObject, "headframe", true);
		if (headFrameAmount3m != null) {
			headFrameAmount3m.SetActive(false);
		}

		// Atlas chosen by ID range, first match wins: [10000,20000) pet atlas plus its marker,
		// [20000,30000) head atlas plus its frame marker, [30000,40000) frame atlas, below 10000
		// image_new, then the item2ID range. An ID matching none keeps the atlas already set.
		if (config.special_reward >= 10000 && config.special_reward < 20000) {
			spriteSignReward2.atlas = UIAltasManager.Share.image_pet;
			if (rewardAmount3m != null) {
				rewardAmount3m.SetActive(true);
			}
		} else if (config.special_reward >= 20000 && config.special_reward < 30000) {
			spriteSignReward2.atlas = UIAltasManager.Share.image_head;
			if (headFrameAmount3m != null) {
				headFrameAmount3m.SetActive(true);
			}
		} else if (config.special_reward >= 30000 && config.special_reward < 40000) {
			spriteSignReward2.atlas = UIAltasManager.Share.image_frame;
		} else if (config.special_reward < 10000) {
			spriteSignReward2.atlas = UIAltasManager.Share.image_new;
		} else if (config.special_reward >= StaticInt.item2ID && config.special_reward < (StaticInt.item2ID + 10000)) {
			spriteSignReward2.atlas = UIAltasManager.Share.image_shopIcon;
		}
		// GetTemplateSpriteName returns an empty name for IDs below 10000, so those show no
		// sprite.
		string icon = GetTemplateSpriteName(config.special_reward);

		if (spriteSignReward2) {
			spriteSignReward2.spriteName = icon;
		}
		if (labelSignReward2) {
			// The special count is shown as configured, without the member multiplier.
			labelSignReward2.text = config.special_count.ToString();
		}
	}

	private void ToMainCity(GameObject go)
	{
		// Leaves this scene through the main city state; if the tutorial is running it redisplays
		// and advances it.
		StateMainCity.share.ToNull(true);
		if (TutorialManager.TutorialOpen) {
			TutorialManager.TutorialMgr.DisplayTutorialInMainCity();
			TutorialManager.TutorialMgr.NextStep();
		}
	}
#endregion

#region OtherAttr

	/// <summary>
	/// Init the template.
	/// </summary>
	private void InitSigninInfo()
	{
		// It must create/edit grid and reposition manually, use GetComponent<UIGrid>.Reposition() will has unknow problem
		GameObject uiGrid = GenericHelper.FindChildByName(mUIRoot, "UIGrid", false);
		DateTime currTime = DateTime.Now;
		DateTime firstDayTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
		// Number of placeholder tiles that push day 1 into its weekday column, Sunday being 0.
		// Example: a month starting on Wednesday gets 3 placeholders.
		int space = (int)firstDayTime.DayOfWeek;
		for (int i=0; i<space; ++i) {
			GameObject spaceGo = NGUITools.AddChild(uiGrid, template);
			spaceGo.SetActive(false);
		}
		
		int count = ConfigInfoManager.CfgInfoMgr.m_DailyRewardInfo.Count;
		for (int i=0; i < count; ++i) {
			// Each tile is added to templateList before InitDayTemplate runs, because today's
			// setup indexes templateList by day-1 and would fail if its own tile were not there
			// yet.
			GameObject go = NGUITools.AddChild(uiGrid, template);
			go.SetActive(true);
			templateList.Add(go);
			InitDayTemplate(go, ConfigInfoManager.CfgInfoMgr.m_DailyRewardInfo[i]);
			// 点击每日奖励的点击接口
			GenericHelper.NGUIOnClickSound(go, ShowDailyReward, "sound_001");
		}
		// 调用UIGrid.Reposition() 并在4.0下修改左边界是无效的（即使delayedchange改为false）
		// 调用UIGrid.RepositionNow() 修改左边界是有效的，但是里面的child必须是activ的状态，否则无效
		uiGrid.GetComponent<UIGrid>().repositionNow = true;

		// 销毁非激活的对象
		foreach (Transform part in uiGrid.transform) {
			if (!part.gameObject.activeInHierarchy) {
				GameObject.Destroy(part.gameObject);
			}
		}
		
	}

	// 具体某天的初始化
	private void InitDayTemplate(GameObject go, DailyRewardConfig config) 
	{
		// Fills day number, weekday text, past-day colouring, today's selection, the tick, the
		// extra reward marker and the status text.
		UILabel label = GenericHelper.FindChildWidgetByName<UILabel>(go, "Day", true);
		if (label) {
			label.text = config.day.ToString();
		}
		UILabel labelStatus = GenericHelper.FindChildWidgetByName<UILabel>(go, "Label", true);
		if (labelStatus) {
			labelStatus.text = string.Format(StaticString.dayOfWeek, config.dayOfWeek);
		}

		GameObject retic = GenericHelper.FindChildByName(go, "Yes", true);
		UILabel statusLabel = GenericHelper.FindChildWidgetByName<UILabel>(go, "Status", true);

		DateTime now = DateTime.Now;
		// 签到状态
		bool isSigned = BattleStatus.signDays[config.day -1] == 1;
		// 前一天的变灰
		if (config.day < now.Day) {
			SetSignedOrUnsignedColor(go, isSigned);
		}

		// 当天签到奖励展示
		if (now.Day == config.day) {
			UpdateSigninStatus(!isSigned, true);
			UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(go, "RewardSprite", true);
			if (sprite) {
				sprite.color = mSelectColor;
				sprite.SetNormal();
			}

			statusLabel.gameObject.SetActive(true);
			statusLabel.text = StaticString.today;
			UpdateRewardAmount(go, config);
		} 

		// 设置打对号和复签
		if (statusLabel) {
			// A signed day shows only the tick. An unsigned day shows the extra marker if it has a
			// special reward, hides the status for future days and shows the re-sign text for past
			// days.
			if (isSigned) {
				retic.SetActive(true);
			} else {
				if (config.special_reward != 0) {
					UISprite extraReward = GenericHelper.FindChildWidgetByName<UISprite>(go, "ExtraReward", true);
					if (extraReward) {
						extraReward.gameObject.SetActive(true);
					}
				}
				
				if (now.Day < config.day) {
					statusLabel.gameObject.SetActive(false);
				} else if (now.Day > config.day) {
					statusLabel.gameObject.SetActive(true);
					statusLabel.text = StaticString.reSigninStatus;
				}
			}
		}
	}
	
	// 设置已签到或未签到颜色状态
	private void SetSignedOrUnsignedColor(GameObject go, bool flag)
	{
		// flag true paints the tile as signed, false as unsigned; both branches also set normal or
		// grey shading on the weekend sprite.
		UISprite rewardSprite = GenericHelper.FindChildWidgetByName<UISprite>(go, "RewardSprite", false);
		if (rewardSprite) {
			rewardSprite.color = flag ? mSignedColor : mUnSignedBkg;
			rewardSprite.SetNormal();
		}
		UISprite rewardWeekend = GenericHelper.FindChildWidgetByName<UISprite>(go, "RewardWeekend", false);
		if (rewardWeekend) {
			// 如果因为模型 则设置为白色
			bool isSpecialModel = StateMainCity.share.CheckDeviceModel();
			if (!isSpecialModel) {
				rewardWeekend.color = flag ? mSignedColor : mSignedColor;
				if (flag) {
					rewardWeekend.SetNormal();
				} else {
					rewardWeekend.SetGrey();
				}
			} else {
				rewardWeekend.color = flag ? mSignedColor : mOtherUnSignedWeekend;
				if (flag) {
					rewardWeekend.SetNormal();
				} else {
					rewardWeekend.SetGrey();
					// 开关掉亮度
					rewardWeekend.panel.enabled = false;
					rewardWeekend.panel.enabled = true;
				}
			}
		}
	}

	// 点击后的签到按钮事件
	private void OnSignIn(GameObject go)
	{
		// No selection means nothing to sign.
		if (selectDailyConfig == null) {
			return ;
		}

		int selectDay = selectDailyConfig.day;

		// 当天重复点击
		if (selectDay < BattleStatus.signDays.Count && BattleStatus.signDays[selectDay-1] == 1) {
			return ;
		} 

		// Today's day signs in directly; any other selected day opens the re-sign dialog,
		// including future days if the button is enabled for them.
		if (selectDay == DateTime.Now.Day) {
			// 直接签到连接服务器
			TodaySignedinToServer(go);
		} else {
			// 补签逻辑
			// 显示大透明背景，隐藏特效，显示补签对话框
			buttonAll.SetActive(true);
			reSignin.SetActive(true);
			if (signinEffect) {
				signinEffect.SetActive(false);
			}

			// 补签需要
			UILabel needDiamond = GenericHelper.FindChildWidgetByName<UILabel>(reSignin, "NeedDiamond", true);
			if (needDiamond) {
				// Shows the diamond cost of re-signing the selected day.
				needDiamond.text = string.Format(StaticString.reSignin, selectDailyConfig.resigninDiamond);
			}
			// 马上补签
			GameObject resigninButton = GenericHelper.FindChildByName(reSignin, "ResigninAtOnce", true);
			// The dialog's confirm button sends the re-sign request; SetResigninToServer checks
			// the diamond balance first.
			GenericHelper.NGUIOnClickSound(resigninButton, tem => {
				// 钻石不够在此方法，连接服务器
				SetResigninToServer();
			}, "sound_001");
		}
	}

	// 请求当天签到服务器接口
	private void TodaySignedinToServer(GameObject go)
	{
		// Guards against a second request while the first is unanswered; the flag is cleared by
		// the response coroutine and ClearAllData.
		if (mTodaySigninPending) {
			return ;
		}

		if (GameEntry.m_sSession != string.Empty)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Cookie", GameEntry.m_sSession);
			headers.Add("seq", (GameEntry.NetSeqID++).ToString());
			
			// The day to sign is sent as the id field.
			string text = "id=" + selectDailyConfig.day.ToString();
			byte[] postData = Encoding.UTF8.GetBytes(text);

			string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + todaySignin;
			mWwwTodaySignin =new WWW(url,postData,headers);
			mTodaySigninPending = true;
			
			// go is the sign-in button and is passed along so the coroutine can grey it on
			// success.
			StartCoroutine(TodaySignedinAfterToServer(go));
		}
		else
		{
			Debug.LogWarning("StatePrivateChat no session!");
		}
	}

	// 当天签到完成后服务器返回
	private IEnumerator TodaySignedinAfterToServer(GameObject go)
	{
		// The pending flag is cleared before any result check, so an error or failed response also
		// re-allows clicking.
		yield return mWwwTodaySignin;
		mTodaySigninPending = false;
		if(mWwwTodaySignin.error != null)
		{
			Debug.LogWarning("fail to request: "+ mWwwTodaySignin.error);
		}
		else if(mWwwTodaySignin.isDone && mWwwTodaySignin.text != null)
		{
			JsonData jd = JsonMapper.ToObject(mWwwTodaySignin.text);
			if(GameEntry.CheckLoginAnotherPlace(jd))
				yield break;
			
			if(jd.ContainsKey("rt"))
			{
				int nResult = (int)jd["rt"];
				if(nResult == 0)
				{
					// 数据更新
					BattleStatus.signDays[selectDailyConfig.day-1] = 1;
					// 签到断判断
					UpdateSigninStatus(false, true);
					// 签到变灰
					UISprite sprite = go.GetComponent<UISprite>();
					if (sprite) {
						sprite.SetGrey();
					}
					// `暂时用index查找`如果有显示今天对勾 并且隐藏日期d“今天”
					if (templateList.Count >= selectDailyConfig.day) {
						int index = selectDailyConfig.day - 1;
						GameObject reticle = GenericHelper.FindChildByName(templateList[index], "Yes", true);
						if (reticle) {
							reticle.SetActive(true);
						}
						GameObject extra = GenericHelper.FindChildByName(templateList[index], "ExtraReward", true);
						if (extra.activeInHierarchy) {
							extra.SetActive(false);
						}
					}
					// 打开显示
					buttonAll.SetActive(true);

					// 核显示
					int rewardItemAmount = RewardItemAmount(selectDailyConfig);

					// Builds the reward popup, and along the way credits gold and diamonds to the
					// local character info.
					UpdateRewardGridWithoutFund(selectDailyConfig, rewardItemAmount);
					SetSignedOrUnsignedColor(templateList[selectDailyConfig.day-1], true);

					// 签到和未签到天数
					++ fundDays;
					-- missDays;
					UpdateFundAndMissDays();
					SetFundBoxRedPot();

					ChangeToPetReward();
					AudioManager.AudioMgr.PlaySoundEffect("sound_002");
				}
				else
				{
					MessageBox.Create(StaticString.SigninFail, StaticString.yes);	
				}
			}
			else
			{
				MessageBox.Create(StaticString.SigninFail, StaticString.yes);
			}
		}
	}

	// 返回奖励的数量
	private int RewardItemAmount(DailyRewardConfig config, bool isFundReward = false)
	{
		// Chest rewards are counted by array length; daily rewards by which of gold, diamonds and
		// special reward are non-zero. Example: gold 100, diamonds 0, special 10005 gives 2.
		if (isFundReward) {
			return config.cheast_reward.Length;
		} else {
			int num1 = config.rewardItemAmount1 == 0 ? 0 : 1;
			int num2 = config.rewardItemAmount2 == 0 ? 0 : 1;
			int num3 = config.special_reward == 0 ? 0 : 1;
			return num1 + num2 + num3;
		}
	}

	// 初始化奖励item  totalRewardAmount奖励总数量，rewardIndex已显示的数量
	private void InitRewardItem(GameObject go, ref int index, int totalRewardAmount, int itemID, string icon, int rewardNumber, bool addGold = false, bool addDiamond = false, bool addID = false, bool addIDToUIAltas = false, bool isNewYear = false)
	{
		// index counts items placed so far; once it reaches totalRewardAmount, further calls do
		// nothing.
		if (index >= totalRewardAmount) {
			return;
		}

		++ index;

		GameObject templateGo;
		// Three or more rewards clone the grid's DailyReward entry, ignoring go; fewer reuse the
		// passed fixed slot.
		if (totalRewardAmount >= 3) {
			// 复制并添加到grid(3个以上)
			GameObject reward3Template = GenericHelper.FindChildByName(rewardGrid, "DailyReward", true);
			templateGo = NGUITools.AddChild(rewardGrid, reward3Template);
		} else {
			templateGo = go;
		}

		if (totalRewardAmount < 3) {
			// For fixed slots the collider is disabled so the slot itself doesn't take clicks.
			BoxCollider child3Sender = templateGo.GetComponent<BoxCollider>();
			if (child3Sender) {
				child3Sender.enabled = false;
			}
		}
		UILabel rewardAmountLabel = GenericHelper.FindChildWidgetByName<UILabel>(templateGo, "RewardAmount", true);
		UISprite rewardItemSprite = GenericHelper.FindChildWidgetByName<UISprite>(templateGo, "RewardItem", true);
		// 描述
		if (rewardAmountLabel) {
			rewardAmountLabel.text = string.Format("X {0}", rewardNumber);
		}

		// 设置红外框
		GameObject rewardAmount3m = GenericHelper.FindChildByName(rewardItemSprite.gameObject, "jiaose", true);
		if (rewardAmount3m != null) {
			rewardAmount3m.SetActive(false);
		}
		// 头像框提示外框取消
		GameObject headFrameAmount3m = GenericHelper.FindChildByName(rewardItemSprite.gameObject, "headframe", true);
		if (headFrameAmount3m != null) {
			headFrameAmount3m.SetActive(false);
		}

		// 显示item图片
		if (rewardItemSprite) {
			// 宠物(10000-19999)
			if (itemID >= 10000 && itemID < 20000) {
				rewardItemSprite.atlas = UIAltasManager.Share.image_pet;
				// Pet IDs are queued for the pet reward screen only when addID is set, once per
				// ID.
				if (!BattleStatus.IDsToPetRward.Contains(itemID) && addID) {
					BattleStatus.IDsToPetRward.Add(itemID);
				}
				// Pet, head and frame IDs go either straight into allItemRewardID or into
				// IDsToUIAltas, depending on addIDToUIAltas.
				SetIDsToCheckRewardID(addIDToUIAltas, itemID);
				if (rewardAmount3m != null) {
					rewardAmount3m.SetActive(true);
				}
				// 头像框(20000-29999)
			} else if (itemID >= 20000 && itemID < 30000) {
				rewardItemSprite.atlas = UIAltasManager.Share.image_head;
				SetIDsToCheckRewardID(addIDToUIAltas, itemID);
				if (headFrameAmount3m != null) {
					headFrameAmount3m.SetActive(true);
				}
				// 头像框(30000-39999)
			} else if (itemID >= 30000 && itemID < 40000) {
				SetIDsToCheckRewardID(addIDToUIAltas, itemID);
				rewardItemSprite.atlas = UIAltasManager.Share.image_frame;
				// 宝石(999以内)
			} else if (itemID < 10000) {
				rewardItemSprite.atlas = UIAltasManager.Share.image_new;
				// 道具(StaticInt.ite2m)
			} else if (itemID >= StaticInt.item2ID && itemID < (StaticInt.item2ID + 10000)) {
				rewardItemSprite.atlas = UIAltasManager.Share.image_shopIcon;
			}
			
			rewardItemSprite.spriteName = icon;
		}

		// Clones are tracked so ClearRewardTemplate and ClearAllList can destroy them.
		if (totalRewardAmount >= 3) {
			rewardTemplate.Add(templateGo);	
		}
		templateGo.SetActive(true);

		// Credits the local gold balance and reports the reward to the analytics call; diamonds
		// are handled the same way below.
		if (addGold) {
			BattleStatus.mSelfCharacterBaseInfo.m_nCoin += rewardNumber;
			TDGAVirtualCurrency.OnReward(rewardNumber, StaticString.SignGetCoin);
		}
		if (addDiamond) {
			BattleStatus.mSelfCharacterBaseInfo.m_nDiamond += rewardNumber;
			TDGAVirtualCurrency.OnReward(rewardNumber, StaticString.SignGetDiamond);
		}
		
		// When set, the item is added to the bag (created at rewardNumber if absent) and its ID
		// recorded in allItemRewardID.
		if (isNewYear)
		{
			if (BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.ContainsKey(itemID))
			{
				BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[itemID] += rewardNumber;
			}
			else
			{
				BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Add(itemID, rewardNumber);
			}
			
			if (!BattleStatus.allItemRewardID.Contains(itemID))
			{
				BattleStatus.allItemRewardID.Add(itemID);
			}
		}

		// Runs after every placed item so the shared currency display reflects any credit above.
		StateCommon.share.UpdateCoinAndDimond();
	}

	private void SetIDsToCheckRewardID(bool flag, int id)
	{
		// true records the ID right away; false defers it in IDsToUIAltas until ChangeToPetReward
		// commits it or OnButtonAll discards it.
		if (flag) {
			if (!BattleStatus.allItemRewardID.Contains(id)) {
				BattleStatus.allItemRewardID.Add(id);
			}
		} else {
			if (!IDsToUIAltas.Contains(id)) {
				IDsToUIAltas.Add(id);
			}
		}
	}

	// 根据奖励ID返回预制中的图片名
	private string GetTemplateSpriteName(int id)
	{
		// Returns an empty name for IDs outside the four looked-up ranges.
		string icon = string.Empty;
		if (id >= 10000 && id < 20000) {
			icon = ConfigInfoManager.CfgInfoMgr.GetPetIcon(id);
		} else if (id >= 20000 && id < 30000) {
			icon = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(id);
		} else if (id >= 30000 && id < 40000) {
			icon = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(id);
		} else if (id >= StaticInt.item2ID && id < (StaticInt.item2ID + 10000)) {
			icon = ConfigInfoManager.CfgInfoMgr.GetExpendItemIconName(id);
		} 
		return icon;
	}

	// 签到后显示奖励(已领奖励的个数)
	private void UpdateRewardGridWithoutFund(DailyRewardConfig config, int rewardAmount)
	{
		// 用index 控制累计初始化了多少个
		int index = 0;

		// 如果3个以上 则需要重新定位奖励个数
		UIGrid uiGrid = rewardGrid.GetComponent<UIGrid>();
		bool moreThanThree = rewardAmount >= 3;
		// The grid is enabled only for the three-or-more layout.
		uiGrid.enabled = moreThanThree;

		// 签到物品为道具
		bool spsign2IsItem = config.special_reward >= StaticInt.item2ID && config.special_reward < (StaticInt.item2ID + 10000);
		


		if (effect_border != null) {
			effect_border.SetActive(true);
		}
		rewardScrollView.SetActive(true);

		// One reward: the first non-zero of gold, diamonds or special reward is shown, in that
		// order.
		if (rewardAmount == 1) {
			oneTemplate.SetActive(true);
			if (config.rewardItemAmount1 != 0) {
				int amount = config.rewardItemAmount1;
				if (BattleStatus.ObbelorUserType == 1) {
					amount = (int)(amount * kNormalObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 2) {
					amount = (int)(amount * kSilverObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 3) {
					amount = (int)(amount * kGoldObbelorUser);
				}
				InitRewardItem(oneTemplate, ref index, rewardAmount, 0, "gold", amount, true, false);
			} else if (config.rewardItemAmount2 != 0) {
				int amount = config.rewardItemAmount2;
				if (BattleStatus.ObbelorUserType == 1) {
					amount = (int)(amount * kNormalObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 2) {
					amount = (int)(amount * kSilverObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 3) {
					amount = (int)(amount * kGoldObbelorUser);
				}
				InitRewardItem(oneTemplate, ref index, rewardAmount, 0, "diamond", amount, false, true);
			} else if (config.special_reward != 0) {
				string icon = GetTemplateSpriteName(config.special_reward);
				InitRewardItem(oneTemplate, ref index, rewardAmount, config.special_reward, icon, config.special_count, false, false, true, true, spsign2IsItem);
			}
		} else if (rewardAmount == 2) {
			twoTem.SetActive(true);
			if (config.rewardItemAmount1 != 0) {
				int amount = config.rewardItemAmount1;
				if (BattleStatus.ObbelorUserType == 1) {
					amount = (int)(amount * kNormalObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 2) {
					amount = (int)(amount * kSilverObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 3) {
					amount = (int)(amount * kGoldObbelorUser);
				}
				// twoTemplate[index] is read before InitRewardItem increments index, so the first
				// present reward gets slot 0 and the second slot 1. Example: gold and special give
				// gold in slot 0 and special in slot 1.
				InitRewardItem(twoTemplate[index], ref index, rewardAmount, 0, "gold", amount, true, false);
			}
			if (config.rewardItemAmount2 != 0) {
				int amount = config.rewardItemAmount2;
				if (BattleStatus.ObbelorUserType == 1) {
					amount = (int)(amount * kNormalObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 2) {
					amount = (int)(amount * kSilverObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 3) {
					amount = (int)(amount * kGoldObbelorUser);
				}
				InitRewardItem(twoTemplate[index], ref index, rewardAmount, 0, "diamond", amount, false, true);
			}
			if (config.special_reward != 0) {
				string icon = GetTemplateSpriteName(config.special_reward);
				InitRewardItem(twoTemplate[index], ref index, rewardAmount, config.special_reward, icon, config.special_count, false, false, true, true, spsign2IsItem);
			}
		} else if (rewardAmount >= 3) {
			// 注意奖励数量大于3时Grid的数据点  反序的
			threeTemplate.SetActive(true);
			if (config.rewardItemAmount1 != 0) {
				int amount = config.rewardItemAmount1;
				if (BattleStatus.ObbelorUserType == 1) {
					amount = (int)(amount * kNormalObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 2) {
					amount = (int)(amount * kSilverObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 3) {
					amount = (int)(amount * kGoldObbelorUser);
				}
				InitRewardItem(twoTemplate[index], ref index, rewardAmount, 0, "gold", amount, true, false);
			}
			if (config.rewardItemAmount2 != 0) {
				int amount = config.rewardItemAmount2;
				if (BattleStatus.ObbelorUserType == 1) {
					amount = (int)(amount * kNormalObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 2) {
					amount = (int)(amount * kSilverObbelorUser);
				} else if (BattleStatus.ObbelorUserType == 3) {
					amount = (int)(amount * kGoldObbelorUser);
				}
				InitRewardItem(twoTemplate[index], ref index, rewardAmount, 0, "diamond", amount, false, true);
			}
			if (config.special_reward != 0) {
				string icon = GetTemplateSpriteName(config.special_reward); 
				InitRewardItem(null, ref index, rewardAmount, config.special_reward, icon, config.special_count, false, false, true, true, spsign2IsItem);
			}
		}

		
		// 如果是3个以上奖励则重新定位
		if (moreThanThree) {
			if (uiGrid) {
				uiGrid.repositionNow = true;
			}
		}
	}

	// 更新签到按钮状态
	private void UpdateSigninStatus(bool flag, bool isToday, bool overToday = false)
	{
		// For today or a past day, flag decides whether the button is active, and isToday picks
		// sign-in or re-sign text. A day past today is always greyed and disabled.
		if (!overToday) {
			signinSprite.color = mSignedButtonColor;
			if (flag) {
				signinSprite.SetNormal();
			} else {
				signinSprite.SetGrey();
			}
			signinCollider.enabled = flag;
			if (signinEffect) {
				signinEffect.SetActive(flag);
			}
			signinLabel.text = isToday ? StaticString.SigninStatus1 : StaticString.reSigninStatus1;
		} else {
			// 选择未补签的日期(过了今天)
			signinSprite.SetGrey();
			signinCollider.enabled = false;
			if (signinEffect) {
				signinEffect.SetActive(false);
			}
			signinLabel.text = StaticString.SigninStatus1;
		}
		
	}

	// 注意： 可交互区域
	private void OnButtonAll(GameObject go)
	{
		// Closes every popup part and discards pending pet and item IDs, so a chest that was only
		// previewed records nothing.
		buttonAll.SetActive(false);
		BattleStatus.IDsToPetRward.Clear();
		IDsToUIAltas.Clear();

		// Closing the re-sign dialog brings back the sign-in button effect it hid.
		if (reSignin.activeInHierarchy) {
			reSignin.SetActive(false);
			if (signinEffect) {
				signinEffect.SetActive(true);
			}
		} 
		if (drawFundReward.activeInHierarchy) {
			drawFundReward.SetActive(false);
		}
		if (oneTemplate.activeInHierarchy) {
			oneTemplate.SetActive(false);
		}
		if (twoTem.activeInHierarchy) {
			twoTem.SetActive(false);
		}
		if (threeTemplate.activeInHierarchy) {
			// Cloned grid entries are destroyed before the layout is hidden, so the next popup
			// starts with an empty grid.
			ClearRewardTemplate();
			threeTemplate.SetActive(false);
		}
		
		if (rewardScrollView.activeInHierarchy) {
			rewardScrollView.SetActive(false);
		}
	}

	// 补签钻石不足或是已签到
	// 连接服务器请求补签
	private void SetResigninToServer()
	{
		if (selectDailyConfig == null) {
			return ;
		}

		// Checks the local diamond balance first; too few shows a tip and sends nothing.
		if (BattleStatus.mSelfCharacterBaseInfo.m_nDiamond < selectDailyConfig.resigninDiamond) {
			TipsBox.Create(StaticString.buyfail_nomoney, 1.5f);
			return ;
		} 

		if (GameEntry.m_sSession != string.Empty)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Cookie", GameEntry.m_sSession);
			headers.Add("seq", (GameEntry.NetSeqID++).ToString());
						
			// The day to re-sign is sent as the date field.
			string text = "date=" + selectDailyConfig.day.ToString();
			byte[] postData = Encoding.UTF8.GetBytes(text);
			
			string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + SetResignin;
			mWwwSetResignin =new WWW(url,postData,headers);
			
			StartCoroutine(ResigninCor());
		} 
		else {
			Debug.LogWarning("StatePrivateChat no session!");
		}
	}

	// 补签完成后要关闭补签窗口
	private IEnumerator ResigninCor()
	{
		yield return mWwwSetResignin;
		if (mWwwSetResignin.error != null) {
			Debug.LogWarning("fail to request: "+ mWwwSetResignin.error);
		} else if (mWwwSetResignin.isDone && mWwwSetResignin.text != null) {
			JsonData jd = JsonMapper.ToObject(mWwwSetResignin.text);
			if(GameEntry.CheckLoginAnotherPlace(jd))
				yield break;
			
			if (jd.ContainsKey("rt")) {
				int nResult = (int)jd["rt"];
				if (nResult == 0) {
					// 修改数据
					// 'outbag'更新为'insigned'
					int index = selectDailyConfig.day - 1;
					BattleStatus.signDays[index] = 1;

					GameObject statusLabel = GenericHelper.FindChildByName(templateList[index], "Status", true); 
					statusLabel.SetActive(false);
					GameObject reticle = GenericHelper.FindChildByName(templateList[index], "Yes", true);
					reticle.SetActive(true);
					GameObject extra = GenericHelper.FindChildByName(templateList[index], "ExtraReward", true);
					if (extra.activeInHierarchy) {
						extra.SetActive(false);
					}

					// Diamonds are deducted locally by the configured cost, and the purchase is
					// reported to analytics.
					BattleStatus.mSelfCharacterBaseInfo.m_nDiamond -= selectDailyConfig.resigninDiamond;
					// 统计
					TDGAItem.OnPurchase("补签(水晶)",1,selectDailyConfig.resigninDiamond);
					// 更新钻石个数
					StateCommon.share.UpdateCoinAndDimond();
					// 关闭补签按钮
					reSignin.SetActive(false);

					// 更新奖励
					int amount = RewardItemAmount(selectDailyConfig);
					UpdateRewardGridWithoutFund(selectDailyConfig, amount);
					// Greys the button with re-sign text, since the selected day is now signed.
					UpdateSigninStatus(false, false);
					// 改变已补签模板颜色(默认generic中获得的颜色)
					SetSignedOrUnsignedColor(templateList[index], true);

					// 签到和未签到天数
					++ fundDays;
					-- missDays;
					UpdateFundAndMissDays();

					SetFundBoxRedPot();

					ChangeToPetReward();

					AudioManager.AudioMgr.PlaySoundEffect("sound_002");
				} else {
					MessageBox.Create(StaticString.reSigninFail, StaticString.yes, null);
				}
			} else {
				MessageBox.Create(StaticString.reSigninFail, StaticString.yes, null);
			}
		}
	}

	// 清理数据点
	private void ClearAllList()
	{
		// Destroys all objects this state created or referenced in its lists and empties them,
		// including the fixed two-reward slots.
		foreach (GameObject go in templateList) {
			GameObject.Destroy(go);
		}
		templateList.Clear();

		foreach (GameObject go in rewardTemplate) {
			GameObject.Destroy(go);
		}
		rewardTemplate.Clear();

		foreach (GameObject go in fundSigninList) {
			GameObject.Destroy(go);
		}
		fundSigninList.Clear();

		foreach (GameObject go in twoTemplate) {
			GameObject.Destroy(go);
		}
		twoTemplate.Clear();

		signBoxDay.Clear();
	}

	// 清理奖励模板的数据点(3个以上的奖励)
	private void ClearRewardTemplate()
	{
		// Destroys only the clones made for three-or-more reward popups.
		foreach (GameObject go in rewardTemplate) {
			GameObject.Destroy(go);
		}
		rewardTemplate.Clear();
	}

	// 清理数据
	private void ClearAllData()
	{
		// The counters must be reset because CreateUI adds to them with ++; without this a second
		// visit would double the counts.
		fundDays = 0;
		missDays = 0;
		mTodaySigninPending = false;
	}

	public override void OnLeave()
	{
		// Data and lists are cleared before the base class leaves the state.
		ClearAllData();
		this.ClearAllList();

		base.OnLeave();
	}

#endregion
}
