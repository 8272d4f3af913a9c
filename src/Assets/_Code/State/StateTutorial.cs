/*
 * Runs the tutorial scene: entering builds the tutorial UI from "ui_scene_tutorial", hides most of
 * it, and starts loading the "Tutorial" scene while TutorialManager's loading coroutine runs on
 * this component. Progress is held in TutorialManager.TutorialStep. That step picks the config row
 * for the NPC's position and lines, and this class moves it on through NextStep and NPCTalkOver
 * when buttons or the NPC are clicked. The public methods show, hide, enable or grey out each UI
 * piece, and other code reaches them through the static instance. InitNPCInMainCity later points
 * the NPC fields at a main-city UI, and onNextStep then sends clicks to other states by step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StateTutorial : SceneState
{
	// ngui
	private UIAnchor m_uiNPCAnchor;
	/// <summary>
	/// Split-skill button. DisplaySpliteBotton shows or hides it, and EnableSpliteBotton switches
	/// it between usable and greyed out.
	/// </summary>
	GameObject m_objBtnSplite = null;
	GameObject m_objBtnFire = null;
	GameObject m_objNPC = null;
	GameObject m_objNPCBG = null;
	/// <summary>
	/// Instance of "ui_tutorialAnimation" that carries a TutorialAnimation component. OnLeave
	/// destroys it immediately.
	/// </summary>
	GameObject m_objTutoAnim = null;
	/// <summary>
	/// Bound only in InitNPCInMainCity, where its clicks go to onNextStep.
	/// </summary>
	GameObject m_objTutoClick = null;

	GameObject m_objGetPet = null;
	GameObject m_objReward = null;
	GameObject m_obj3DPetModel = null;
	GameObject m_objAddPet = null;
	GameObject m_objDragon = null;
	GameObject m_objStaAnim = null;

	/// <summary>
	/// Both stay null in the tutorial scene, so ShowItemBattleTips and HideItemBattleTips do
	/// nothing until InitNPCInMainCity sets them.
	/// </summary>
	GameObject m_objNPCPanel = null;
	GameObject m_objPlayerArrow = null;
	
	//NPC说话的各个阶段
	private int m_nNPCTalkContentCount = 0;
	//玩家攻击次数
	public int m_nFireCount;

	// 创建标签的时间计数
	private float m_fRewardTimeCount = 0f;

	//新手指导相关
	//tutorial npc width
	private float m_fTutorialNPCWidth = 400f;
	//tutorial npc height
	private float m_fTutorialNPCHeight = 360f;
	
	/// <summary>
	/// Assigned in Awake, so it points at whichever instance woke most recently.
	/// </summary>
	static protected StateTutorial m_StTutorial = null;
	static public StateTutorial StTutorial
	{
		get
		{
			return m_StTutorial;
		}
	}
	
	#region begin and update
	protected virtual void Awake()
	{
		m_StTutorial = this;
	}
	
	public override void OnEnter() 
	{
		Debug.LogWarning("StateTutorial start!"); 

		CreateUI();
		initInfo();
	}
	
	public override void OnUpdate()
	{
		// current comes from the base state and is forwarded its update each frame.
		if (current != null)
		{
			current.OnUpdate();
		}
		// Example: DisplayReward at Time.time 10 means this fires on the first frame after 12.
		// OnGetReward then sets the stamp back to 0, so it fires only once.
		if (m_fRewardTimeCount != 0 && (Time.time - m_fRewardTimeCount) > 2.0f)
		{
			OnGetReward(null);
		}
	}
	
	public override void OnLeave()
	{
		Debug.LogWarning("StateTutorial over!"); 
		
		//尽快过渡掉新手指导的相关资源,为了释放资源

		if (m_objTutoAnim != null)
		{
			// Destroyed before the bulk unload calls below so the animation object no longer holds
			// its assets.
			GameObject.DestroyImmediate(m_objTutoAnim);
		}

        base.OnLeave();
		ResManager.UnloadAllAssets();
		AssetBundleManager.Get().UnloadAll();
		
		RemoveChildren();
		BattleCamera.share.DestroyMe();
	}
	#endregion
	
	#region GUI
	/// <summary>
	/// Each skill button starts with its normal sprite and its "hit" and "FingerAnim" children
	/// active, then is hidden. A later DisplayXBotton(true) therefore shows it ready to press.
	/// </summary>
	private void CreateUI()
	{
		CreateUIRoot("ui_scene_tutorial");

		//NGUI
		m_objTutoAnim = NGUITools.AddChildEx(mUIRoot.transform.parent.gameObject, "ui_tutorialAnimation");
		m_objTutoAnim.SetActive(false);

		//技巧分身按钮
		m_objBtnSplite = GenericHelper.FindChildByName(mUIRoot, "Btn_Split", true);
		GenericHelper.NGUIOnClickSound(m_objBtnSplite, OnBtnSplite);
		m_objBtnSplite.GetComponent<UISprite>().spriteName = "skill_01";

		GenericHelper.FindChildByName(m_objBtnSplite, "hit", true).gameObject.SetActive(true);
		GenericHelper.FindChildByName(m_objBtnSplite, "FingerAnim", true).gameObject.SetActive(true);
		
		m_objBtnSplite.SetActive(false);
		
		//技巧攻击按钮
		m_objBtnFire = GenericHelper.FindChildByName(mUIRoot, "Btn_Fire", true);
		GenericHelper.NGUIOnClickSound(m_objBtnFire, OnBtnFire);
		m_objBtnFire.GetComponent<UISprite>().spriteName = "skill_02";

		GenericHelper.FindChildByName(m_objBtnFire, "hit", true).gameObject.SetActive(true);
		GenericHelper.FindChildByName(m_objBtnFire, "FingerAnim", true).gameObject.SetActive(true);
		
		m_objBtnFire.SetActive(false);
		
		//新手指导的NPC
		m_uiNPCAnchor = GenericHelper.FindChildByName(mUIRoot, "Anchor_TopRight", false).GetComponent<UIAnchor>();
		m_objNPC = GenericHelper.FindChildByName(mUIRoot, "TutorialNPC", false);
		m_objNPCBG = GenericHelper.FindChildByName(m_objNPC, "BgBoxCollider", true);
		GenericHelper.NGUIOnClickSound(m_objNPCBG, OnBtnNPCTalk);
		m_objNPC.SetActive(false);

		//领取宠物界面
		m_objGetPet = GenericHelper.FindChildByName(mUIRoot, "GetPet", true);
		// The 3D pet preview viewport is tied to the "Camera_2d" under the same parent as the UI
		// root.
		UIViewport viewport = m_objGetPet.transform.Find("3DPetModel/PetCamera").GetComponent<UIViewport>();
		viewport.sourceCamera = mUIRoot.transform.parent.Find("Camera_2d").GetComponent<Camera>();
		UILabel labelPetName = GenericHelper.FindChildWidgetByName<UILabel>(m_objGetPet, "PetName", true);
		// Pet config entry 0 supplies the name here and the voice clip in OnGetReward and
		// DisplayerPetReward.
		labelPetName.text = ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByIndex(0).m_sPetName;
		
		m_objAddPet = GenericHelper.FindChildByName(m_objGetPet, "AddPet", true);
		m_objAddPet.SetActive(false);
		
		m_objGetPet.SetActive(false);
		
		m_obj3DPetModel = GenericHelper.FindChildByName(m_objGetPet, "3DPetModel", true);
		m_objDragon = GenericHelper.FindChildByName(m_obj3DPetModel, "Dragon", true);
		// Puts the dragon model on the "player" layer. OnGetReward and DisplayerPetReward repeat
		// this when the pet panel opens.
		StateRoleInfo.setObjectChildLayer(m_objDragon, LayerMask.NameToLayer("player"));
		
		//领取侏儒砂界面
		m_objReward = GenericHelper.FindChildByName(mUIRoot, "Reward", true);
		GameObject objCraichReward = GenericHelper.FindChildByName(mUIRoot, "RewardSprite", true);
		GenericHelper.NGUIOnClickSound(objCraichReward, OnGetReward);
		GameObject objCraichRewardBG = GenericHelper.FindChildByName(mUIRoot, "RewardBackground", true);
		// The reward container stays active while its sprite and background are hidden.
		// DisplayReward turns those two back on.
		m_objReward.SetActive(true);
		objCraichReward.SetActive(false);
		objCraichRewardBG.SetActive(false);

		//领取宠物按钮
		GameObject objGetPetBtn = GenericHelper.FindChildByName(m_objGetPet, "AddPet", true);
		GenericHelper.NGUIOnClickSound(objGetPetBtn, OnBtnAddPet, "sound_001");
		
		//START异动画
		m_objStaAnim = GenericHelper.FindChildByName(mUIRoot, "startanimation", true);
		m_objStaAnim.SetActive(false);

		//初始化提示界面
		m_objNPCPanel = null;
		m_objPlayerArrow = null;
	}
	
	/// <summary>
	/// The scene load is started without waiting for it, and the manager's coroutine runs alongside
	/// on this component. Clearing the reward stamp stops any leftover value from firing OnUpdate's
	/// auto-claim.
	/// </summary>
	private void initInfo()
	{
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Tutorial");
        StartCoroutine(TutorialManager.TutorialMgr.LoadTutorialScene());

		m_fRewardTimeCount = 0f;
	}
	
	/// <summary>
	/// The split works once. The button is greyed right after the manager is told to split, and a
	/// visible NPC is hidden with the manager's NPC timer reset to 0.
	/// </summary>
	private void OnBtnSplite(GameObject go)
	{
		TutorialManager.TutorialMgr.PlayerSplit();		
		EnableSpliteBotton(false);

		if (IsNPCShow())
		{
			HideNPC();
			TutorialManager.TutorialMgr.NPCCountTime = 0;
		}
		AudioManager.AudioMgr.PlaySoundEffect("sound_008", 1f);
	}
	
	/// <summary>
	/// Reached by clicking RewardSprite, or with go null from OnUpdate's two-second timer. The
	/// stamp is cleared first so the timer cannot call this again. It then advances the step, swaps
	/// the reward panel for the pet panel and plays the pet's voice.
	/// </summary>
	private void OnGetReward(GameObject go)
	{
		m_fRewardTimeCount = 0f;

		TutorialManager.TutorialMgr.NextStep();
		if (m_objReward != null)
		{
			m_objReward.SetActive(false);
		}
		
		if (m_objGetPet != null)
		{
			m_objGetPet.SetActive(true);
		}
		
		StateRoleInfo.setObjectChildLayer(m_objDragon, LayerMask.NameToLayer("player"));
		
		AudioManager.AudioMgr.PlaySoundEffect2("sound_002", 0.4f);
		
		// Reuses the AudioSource on 3DPetModel, or adds one the first time, so repeated calls
		// never stack sources. Any clip that is still playing is stopped before the new one is
		// set.
		AudioSource sound = null;
		if (m_obj3DPetModel.GetComponent<AudioSource>() == null)
		{
			sound = m_obj3DPetModel.AddComponent<AudioSource>();
		}
		else
		{
			sound = m_obj3DPetModel.GetComponent<AudioSource>();
		}
		if (sound.isPlaying)
		{
			sound.Stop();
		}
		sound.clip = AudioManager.AudioMgr.LoadSound(ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByIndex(0).m_sSound, string.Empty);
		// Volume is 0 when sound effects are off, otherwise 20% of m_fMusicVolume, e.g. 0.5 gives
		// 0.1.
		if (!StateSettings.isSoundEffectOn)
		{
			sound.volume = 0;
		}
		else
		{
			sound.volume = AudioManager.AudioMgr.m_fMusicVolume * 0.2f;
		}
		sound.Play();
	}
	
	//直接显示宠物的奖励界面
	public IEnumerator DisplayerPetReward()
	{
		while(!LoadingUI.IsOver())
		{
			yield return null;
		}
		
		if (m_objReward != null)
		{
			m_objReward.SetActive(false);
		}
		
		if (m_objGetPet != null)
		{
			m_objGetPet.SetActive(true);
		}
		
		StateRoleInfo.setObjectChildLayer(m_objDragon, LayerMask.NameToLayer("player"));
		
		AudioManager.AudioMgr.PlaySoundEffect("sound_002", 1f);
		
		AudioSource sound = null;
		if (m_obj3DPetModel.GetComponent<AudioSource>() == null)
		{
			sound = m_obj3DPetModel.AddComponent<AudioSource>();
		}
		else
		{
			sound = m_obj3DPetModel.GetComponent<AudioSource>();
		}
		if (sound.isPlaying)
		{
			sound.Stop();
		}
		sound.clip = AudioManager.AudioMgr.LoadSound(ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByIndex(0).m_sSound, string.Empty);
		if (!StateSettings.isSoundEffectOn)
		{
			sound.volume = 0;
		}
		else
		{
			sound.volume = AudioManager.AudioMgr.m_fMusicVolume * 0.2f;
		}
		sound.Play();
	}
	
	/// <summary>
	/// With the threshold at 1, the first click greys the button. Only InitTutorialUI at TS_6
	/// resets the counter.
	/// </summary>
	private void OnBtnFire(GameObject go)
	{
		TutorialManager.TutorialMgr.PlayerFire();
		m_nFireCount++;
		//只能攻击一次
		if (m_nFireCount >= 1)
		{
			EnableFireBotton(false);
		}

		if (IsNPCShow())
		{
			HideNPC();
			TutorialManager.TutorialMgr.NPCCountTime = 0;
		}
		AudioManager.AudioMgr.PlaySoundEffect("sound_007", 1f);
	}
	
	private void OnBtnNPCTalk(GameObject go)
	{
		//如果NPC显示，点击任意点使NPC说下一句话
		if (m_objNPC != null && m_objNPC.activeSelf == true)
		{
			string sText = getNPCTalkContent(false);
			
			if (sText == null)
			{
				m_nNPCTalkContentCount = 0;
				//最后一次说话隐藏NPC，反之使NPC一直存在
				if (TutorialManager.TutorialMgr.TutorialStep < TutorialManager.TUTORIAL_STEP.TS_9)
				{
					HideNPC();
				}
				TutorialManager.TutorialMgr.NPCTalkOver();
			}
			else
			{
				UILabel uiLabel = m_objNPC.GetComponentInChildren<UILabel>();
				if (uiLabel != null)
				{
					uiLabel.text = sText;
				}
			}
		}
		
		//当说完这一轮话后，自动进入下一个教学环节
		if (TutorialManager.TutorialMgr.TutorialStep == TutorialManager.TUTORIAL_STEP.TS_17
		    || TutorialManager.TutorialMgr.TutorialStep == TutorialManager.TUTORIAL_STEP.TS_21)
		{
			TutorialManager.TutorialMgr.NextStep();
		}
	}
	
	/// <summary>
	/// The step number, cast to int, indexes the tutorial config rows. bTips picks the tip position
	/// and offset, and it hides BgBoxCollider so a tip NPC takes no talk clicks.
	/// </summary>
	public void ShowNPC(bool bTips = false)
	{
		if (m_objNPC != null)
		{
			m_objNPC.SetActive(true);

			if (bTips)
			{
				//修改NPC的位置
				changeNpcAnchor(ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].TipsPosition);
				// changeNpcAnchor sets an absolute position, and the step's offset is added after
				// it. Reversing the order would lose the offset.
				m_objNPC.transform.localPosition += ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].NpcTipsLocalPosition;
			}
			else
			{
				//修改NPC的位置
				changeNpcAnchor(ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].Position);
				m_objNPC.transform.localPosition += ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].NpcLocalPosition;
			}

			//NPC转向左面
			if (ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].TurnRight)
			{
				// Turns the NPC 180 degrees about Y.
				m_objNPC.transform.localEulerAngles = new Vector3(0, 180f, 0);
			}
			else
			{
				m_objNPC.transform.localEulerAngles = new Vector3(0, 0, 0);
			}

			if (m_objNPCBG != null)
			{
				m_objNPCBG.SetActive(!bTips);
			}
			
			//NPC的提示语初始化
			UILabel uiLabel = m_objNPC.GetComponentInChildren<UILabel>();
			if (uiLabel != null)
			{
				//提示NPC的文字正常显示
				if (ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].TurnRight)
				{
					// When the label is a child of the NPC, this second 180-degree turn cancels
					// the NPC's turn, so the text is not mirrored.
					uiLabel.transform.localEulerAngles = new Vector3(0, 180f, 0);
				}
				else
				{
					uiLabel.transform.localEulerAngles = new Vector3(0, 0, 0);
				}

				// Resets the index so the first line shown is entry 0. getNPCTalkContent then
				// moves it to 1.
				m_nNPCTalkContentCount = 0;
				
				uiLabel.text = getNPCTalkContent(bTips);
				//如果第一句话没有，NPC就不用出现
				if (uiLabel.text == null || uiLabel.text == string.Empty)
					HideNPC();					
			}
		}
	}
	
	/// <summary>
	/// Hiding also stops sound effects, which cuts off a voice line that is still playing.
	/// </summary>
	public void HideNPC()
	{
		if (m_objNPC != null)
		{
			m_objNPC.SetActive(false);
			AudioManager.AudioMgr.StopSoundEffect();
		}
	}

	public bool IsNPCShow()
	{
		if (m_objNPC != null)
		{
			return m_objNPC.activeSelf;
		}
		return false;
	}
	#endregion
	
	#region NewPlayerStep
	/// <summary>
	/// PlayTutorialAnimArrow starts only after m_objself has been set here.
	/// </summary>
	public void SetTutorialAnimInfo(GameObject objSelf, GameObject objFollow)
	{
		if (m_objTutoAnim != null && m_objTutoAnim.GetComponent<TutorialAnimation>() != null)
		{
			m_objTutoAnim.GetComponent<TutorialAnimation>().m_objself = objSelf;
			m_objTutoAnim.GetComponent<TutorialAnimation>().m_objFollowPlayer = objFollow;
		}
	}
	
	public void PlayTutorialAnimArrow()
	{
		if (m_objTutoAnim != null && m_objTutoAnim.GetComponent<TutorialAnimation>() != null)
		{
			// The animation starts only from the inactive state, so calling this again while it
			// runs does not restart it.
			if (m_objTutoAnim.activeSelf == false && m_objTutoAnim.GetComponent<TutorialAnimation>().m_objself != null)
			{
				m_objTutoAnim.SetActive(true);
				m_objTutoAnim.GetComponent<TutorialAnimation>().StartAnim();
			}
		}
	}

	public void StopTutorialAnimArrow()
	{
		if (m_objTutoAnim != null)
		{
			if (m_objTutoAnim.activeSelf == true)
			{
				m_objTutoAnim.SetActive(false);
			}
		}
	}
	
	//根据关卡来动态的初始化UI界面
	public void InitTutorialUI()
	{
		switch(TutorialManager.TutorialMgr.TutorialStep)
		{
		case TutorialManager.TUTORIAL_STEP.TS_1:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_2:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_3:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_4:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_5:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_6:
			m_nFireCount = 0;
			break;
		case TutorialManager.TUTORIAL_STEP.TS_7:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_8:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_9:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_10:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_11:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_12:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_13:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_14:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_15:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_16:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_17:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_18:
			break;		
		case TutorialManager.TUTORIAL_STEP.TS_19:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_20:
			break;
		case TutorialManager.TUTORIAL_STEP.TS_21:
			break;
		}
	}
	
	/// <summary>
	/// Has two modes. Tip mode returns the step's single DescribeTips string, or null if it is
	/// empty, and leaves the index alone. Normal mode returns DescribeList at the current index, or
	/// null past the end, and always increments the index, even when it returns null. Either mode
	/// plays the matching voice clip, so each call has side effects.
	/// </summary>
	private string getNPCTalkContent(bool bTips = false)
	{
		//新手指导的HINT NPC只显示一句话
		if (bTips)
		{
			string sTips = ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].DescribeTips;
			if (sTips == string.Empty)
			{
				sTips = null;
			}
			else
			{
				string sSound = ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].TutorialTipsSound;
				if (sSound != null)
				{
					AudioManager.AudioMgr.PlaySoundEffect(sSound, 1.0f);
				}
			}

			return sTips;
		}

		//新手指导NPC
		string sRet = string.Empty;
		//根据关卡的次序，找出下一句要讲的消息
		if (m_nNPCTalkContentCount < ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].DescribeList.Count)
		{
			sRet = ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].DescribeList[m_nNPCTalkContentCount];
		}
		else
		{
			sRet = null;
		}
		
		//获得相应下一句话的声音
		if (sRet != null && sRet != string.Empty
		    && m_nNPCTalkContentCount < ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].TutorialSoundList.Count)
		{
			string sSound = ConfigInfoManager.CfgInfoMgr.m_TutorialConfigInfo[(int)TutorialManager.TutorialMgr.TutorialStep].TutorialSoundList[m_nNPCTalkContentCount];
			if (sSound != null)
			{
				AudioManager.AudioMgr.PlaySoundEffect(sSound, 1.0f);
			}
		}
		
		++m_nNPCTalkContentCount;
		
		return sRet;
	}

	#region Display
	//新手指导临时让技巧按钮不显示
	public void DisplaySpliteBotton(bool bEnable)
	{
		if (m_objBtnSplite != null)
		{
			m_objBtnSplite.SetActive(bEnable);
		}
	}
	
	/// <summary>
	/// The two branches differ only in the sprite name, "skill_01" or "skill_01_black". The
	/// collider and the "hit" and "FingerAnim" hints simply follow bEnable.
	/// </summary>
	public void EnableSpliteBotton(bool bEnable)
	{
		if (m_objBtnSplite != null)
		{
			if (bEnable)
			{
				m_objBtnSplite.GetComponent<UISprite>().spriteName = "skill_01";
				m_objBtnSplite.GetComponentInChildren<BoxCollider>().enabled = bEnable;
				GenericHelper.FindChildByName(m_objBtnSplite, "hit", true).gameObject.SetActive(bEnable);
				GenericHelper.FindChildByName(m_objBtnSplite, "FingerAnim", true).gameObject.SetActive(bEnable);
			}
			else
			{
				m_objBtnSplite.GetComponent<UISprite>().spriteName = "skill_01_black";
				m_objBtnSplite.GetComponentInChildren<BoxCollider>().enabled = bEnable;
				GenericHelper.FindChildByName(m_objBtnSplite, "hit", true).gameObject.SetActive(bEnable);
				GenericHelper.FindChildByName(m_objBtnSplite, "FingerAnim", true).gameObject.SetActive(bEnable);
			}
		}
	}
	
	//新手指导临时让技巧按钮不显示
	public void DisplayFireBotton(bool bEnable)
	{
		if (m_objBtnFire != null)
		{
			m_objBtnFire.SetActive(bEnable);
		}
	}
	
	/// <summary>
	/// Does for the fire button what EnableSpliteBotton does for the split button, using "skill_02"
	/// and "skill_02_black".
	/// </summary>
	public void EnableFireBotton(bool bEnable)
	{
		if (m_objBtnSplite != null)
		{
			if (bEnable)
			{
				m_objBtnFire.GetComponent<UISprite>().spriteName = "skill_02";
				m_objBtnFire.GetComponentInChildren<BoxCollider>().enabled = bEnable;

				GenericHelper.FindChildByName(m_objBtnFire, "hit", true).gameObject.SetActive(bEnable);
				GenericHelper.FindChildByName(m_objBtnFire, "FingerAnim", true).gameObject.SetActive(bEnable);
			}
			else
			{
				m_objBtnFire.GetComponent<UISprite>().spriteName = "skill_02_black";
				m_objBtnFire.GetComponentInChildren<BoxCollider>().enabled = bEnable;
				
				GenericHelper.FindChildByName(m_objBtnFire, "hit", true).gameObject.SetActive(bEnable);
				GenericHelper.FindChildByName(m_objBtnFire, "FingerAnim", true).gameObject.SetActive(bEnable);
			}
		}
	}
	
	//显示领取侏儒砂界面
	public void DisplayReward()
	{
		if (m_objReward == null)
		{
			return;
		}
		
		GameObject objCraichReward = GenericHelper.FindChildByName(m_objReward, "RewardSprite", true);
		GameObject objCraichRewardBG = GenericHelper.FindChildByName(mUIRoot, "RewardBackground", true);
		objCraichReward.SetActive(true);
		objCraichRewardBG.SetActive(true);
		
		Animation anim = m_objReward.GetComponentInChildren<Animation>();
		if (anim != null)
		{
			anim.Play();
		}
		m_fRewardTimeCount = Time.time;
	}
	
	/// <summary>
	/// The loading UI is created before the step advances and the state moves to the main city.
	/// </summary>
	public void OnBtnAddPet(GameObject obj)	//GetPets界面中领取宠物
	{
		LoadingUI.Create();
		TutorialManager.TutorialMgr.NextStep();
		StateManager.share.ToMainCity();
	}
	#endregion
	
	#region MainCity
	/// <summary>
	/// Points the NPC anchor, NPC and talk collider at objects under obj, so ShowNPC, HideNPC and
	/// changeNpcAnchor act on the main-city UI from then on. A null obj leaves the earlier bindings
	/// in place. ClickCollider clicks go to onNextStep, and both "Panel" objects start active.
	/// </summary>
	public void InitNPCInMainCity(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}

		m_uiNPCAnchor = GenericHelper.FindChildByName(obj, "Anchor_TopRight", false).GetComponent<UIAnchor>();
		m_objNPC = GenericHelper.FindChildByName(obj, "TutorialNPC", true);
		// Here the talk collider is searched from the NPC's parent, whereas CreateUI searches
		// inside the NPC.
		m_objNPCBG = GenericHelper.FindChildByName(m_objNPC.transform.parent.gameObject, "BgBoxCollider", true);
		GenericHelper.NGUIOnClickSound(m_objNPCBG, OnBtnNPCTalk);

		UIAnchor uiAchor = GenericHelper.FindChildByName(obj, "Anchor_Center", false).GetComponent<UIAnchor>();
		m_objTutoClick = GenericHelper.FindChildByName(uiAchor.gameObject, "ClickCollider", true);
		GenericHelper.NGUIOnClickSound(m_objTutoClick, onNextStep, "sound_001");

		m_objNPCPanel = GenericHelper.FindChildByName(m_uiNPCAnchor.gameObject, "Panel", true);
		m_objNPCPanel.SetActive(true);

		m_objPlayerArrow = GenericHelper.FindChildByName(uiAchor.gameObject, "Panel", true);
		m_objPlayerArrow.SetActive(true);
	}

	/// <summary>
	/// Handles one click per step. Most branches open another screen through a state singleton and
	/// then call NextStep. TS_16 and TS_19 do not advance the step, and TS_21 does nothing. TS_15
	/// and TS_20 also hide the main-city tutorial and show the loading UI because they start a
	/// fight.
	/// </summary>
	private void onNextStep(GameObject obj)
	{

		switch (TutorialManager.TutorialMgr.TutorialStep)
		{			
		case TutorialManager.TUTORIAL_STEP.TS_10:
			StateRoleInfo.isFromMatch = false;
			StateMainCity.share.ToRoleInfo();
			TutorialManager.TutorialMgr.NextStep();
			break;
		case TutorialManager.TUTORIAL_STEP.TS_11:
			StateRoleInfo.share.ShowPetInfo(null);
			TutorialManager.TutorialMgr.NextStep();

			// 因为更换层次导致模型变化,但是ngui界面上实际位置未发生变大,此处手动变大处理
			GameObject objForSetScale = GameObject.Find("3DPetModel");
			if (objForSetScale)
			{
				// GameObject.Find returns an active object named "3DPetModel". Its first
				// BoxCollider's object is moved to the "ngui" layer, given a fixed position and
				// scale, and a render queue of 5000 so it draws above the UI.
				GameObject dupCollider_1 = objForSetScale.GetComponentInChildren<BoxCollider>().gameObject;
				
				StateRoleInfo.setObjectChildLayer(dupCollider_1, LayerMask.NameToLayer("ngui"));
				dupCollider_1.transform.localPosition = new Vector3(-220f, -145f, 500f);
                dupCollider_1.transform.localScale = new Vector3(150f, 150f,150f);
				RenderQueueSetting rQueue = dupCollider_1.AddComponent<RenderQueueSetting>();
				rQueue.renderQueue = 5000;
				// The shadow is flattened, tilted and moved under the collider's parent, then
				// given the same render queue so it draws with the model.
				Transform shadow = dupCollider_1.transform.Find("shadow");
				if (shadow != null)
				{
					shadow.localPosition = new Vector3(shadow.localPosition.x, 0, shadow.localPosition.z);
					shadow.eulerAngles = new Vector3(-80f, 180f, 0f);
					shadow.parent = dupCollider_1.transform.parent;
					shadow.localPosition = new Vector3(shadow.localPosition.x, shadow.localPosition.x + 55, shadow.localPosition.z);
					rQueue = shadow.gameObject.AddComponent<RenderQueueSetting>();
					rQueue.renderQueue = 5000;
				}
			}
			break;
		case TutorialManager.TUTORIAL_STEP.TS_12:
			// The role-info screen is set up for the tutorial battle, with its to-battle button
			// turned off.
			StateRoleInfo.share.SetTutorialToBattle();
			StateRoleInfo.share.SetToBattleButton(false);
			StateRoleInfo.share.SetBattleStatusToBattle();
			TutorialManager.TutorialMgr.NextStep();
			break;
		case TutorialManager.TUTORIAL_STEP.TS_13:
			StateMainCity.share.ToNull(true);
			TutorialManager.TutorialMgr.NextStep();
			break;
		case TutorialManager.TUTORIAL_STEP.TS_14:
			StateMainCity.share.ToPve();
			TutorialManager.TutorialMgr.NextStep();
			break;
		case TutorialManager.TUTORIAL_STEP.TS_15:
			StateCommon.share.ToNull();
			StateMainCity.share.PveToFight();
			TutorialManager.TutorialMgr.NextStep();
			TutorialManager.TutorialMgr.HideTutorialInMainCity();

			LoadingUI.Create();
			break;
		case TutorialManager.TUTORIAL_STEP.TS_16:
			StateMainCity.share.ToSignin();
			TutorialManager.TutorialMgr.HideTutorialInMainCity();
			break;
		case TutorialManager.TUTORIAL_STEP.TS_17:
			TutorialManager.TutorialMgr.NextStep();
			break;
		case TutorialManager.TUTORIAL_STEP.TS_18:
			HideNPC();
			StateMainCity.share.ToProp();
			TutorialManager.TutorialMgr.NextStep();
			break;
		case TutorialManager.TUTORIAL_STEP.TS_19:
			// Shows the item tips and then hides this class's NPC panel and arrow.
			// HideItemBattleTips restores them.
			StateProp.share.ShowItemBattleTips(null);
			ShowItemBattleTips();
			break;
		case TutorialManager.TUTORIAL_STEP.TS_20:
			StateCommon.share.ToNull();
			StateMainCity.share.ItemToFight();
			TutorialManager.TutorialMgr.NextStep();
			TutorialManager.TutorialMgr.HideTutorialInMainCity();
			LoadingUI.Create();
			break;
		case TutorialManager.TUTORIAL_STEP.TS_21:
			break;
		}
	}
	#endregion

	#region PleyerStarAnimation
	/// <summary>
	/// Callers can then poll IsPlayerStartAnimationOver until it returns true.
	/// </summary>
	public void PlayerStartAnimation()
	{
		if (m_objStaAnim != null)
		{
			m_objStaAnim.SetActive(true);
		}
	}
	
	//玩家脱困动画是否完成
	public bool IsPlayerStartAnimationOver()
	{
		if (m_objStaAnim != null)
		{
			Animator anim = m_objStaAnim.GetComponentInChildren<Animator>();
			if (anim != null)
			{
				AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
				if (info.normalizedTime >= 1f)
				{
					return true;
				} 
				else if (info.normalizedTime >= 0.93f)
				{
					TutorialManager.TutorialMgr.PlayStartAnimationRotatePlayer();
				}
				else if (info.normalizedTime >= 0.25f)
				{
					TutorialManager.TutorialMgr.PlayStartAnimationShowPlayer();
				}
			}
		}
		return false;
	}
	#endregion

	// 修改npc位置
	private void changeNpcAnchor(int nIndex)
	{
		if (m_uiNPCAnchor == null)
		{
			return;
		}

		if (nIndex == 1)
		{
			m_uiNPCAnchor.side = UIAnchor.Side.TopLeft;
			if (m_objNPC != null)
			{
				m_objNPC.transform.localPosition = new Vector3(m_fTutorialNPCWidth / 2, -m_fTutorialNPCHeight / 2, m_objNPC.transform.localPosition.z);
			}
		}
		else if (nIndex == 2)
		{
			m_uiNPCAnchor.side = UIAnchor.Side.Top;
			if (m_objNPC != null)
			{
				m_objNPC.transform.localPosition = new Vector3(0, -m_fTutorialNPCHeight / 2, m_objNPC.transform.localPosition.z);
			}
		}
		else if (nIndex == 3)
		{
			m_uiNPCAnchor.side = UIAnchor.Side.TopRight;
			if (m_objNPC != null)
			{
				m_objNPC.transform.localPosition = new Vector3(-m_fTutorialNPCWidth / 2, -m_fTutorialNPCHeight / 2, m_objNPC.transform.localPosition.z);
			}
		}
		else if (nIndex == 4)
		{
			m_uiNPCAnchor.side = UIAnchor.Side.Right;
			if (m_objNPC != null)
			{
				m_objNPC.transform.localPosition = new Vector3(-m_fTutorialNPCWidth / 2, 0, m_objNPC.transform.localPosition.z);
			}
		}
		else if (nIndex == 5)
		{
			m_uiNPCAnchor.side = UIAnchor.Side.BottomRight;
			if (m_objNPC != null)
			{
				m_objNPC.transform.localPosition = new Vector3(-m_fTutorialNPCWidth / 2, m_fTutorialNPCHeight / 2, m_objNPC.transform.localPosition.z);
			}
		}
		else if (nIndex == 6)
		{
			m_uiNPCAnchor.side = UIAnchor.Side.Bottom;
			if (m_objNPC != null)
			{
				m_objNPC.transform.localPosition = new Vector3(0, m_fTutorialNPCHeight / 2, m_objNPC.transform.localPosition.z);
			}
		}
		else if (nIndex == 7)
		{
			m_uiNPCAnchor.side = UIAnchor.Side.BottomLeft;
			if (m_objNPC != null)
			{
				m_objNPC.transform.localPosition = new Vector3(0 + m_fTutorialNPCWidth / 2, m_fTutorialNPCHeight / 2, m_objNPC.transform.localPosition.z);
			}
		}
		else if (nIndex == 8)
		{
			m_uiNPCAnchor.side = UIAnchor.Side.Left;
			if (m_objNPC != null)
			{
				m_objNPC.transform.localPosition = new Vector3(-m_fTutorialNPCWidth / 2, 0, m_objNPC.transform.localPosition.z);
			}
		}
	}

	/// <summary>
	/// CreateUI hides the AddPet button, and this is the only place that shows it again.
	/// </summary>
	public void DisplayAddPetBtn()
	{
		if (m_objAddPet != null)
		{
			m_objAddPet.SetActive(true);
		}
	}

	// 显示道具界面
	public void ShowItemBattleTips()
	{
		if (m_objNPCPanel != null)
		{
			m_objNPCPanel.SetActive(false);
		}

		if (m_objPlayerArrow != null)
		{
			m_objPlayerArrow.SetActive(false);
		}
	}

	// 关闭道具界面
	public void HideItemBattleTips()
	{
		if (m_objNPCPanel != null)
		{
			m_objNPCPanel.SetActive(true);
		}
		
		if (m_objPlayerArrow != null)
		{
			m_objPlayerArrow.SetActive(true);
		}
	}
	#endregion
}
