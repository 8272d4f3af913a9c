/*
 * Runs the main-town scene state: OnEnter starts an async load of one of several town scenes,
 * chosen by GameEntry flags, and SetInit polls until that scene's "start_building" object exists,
 * then wires up the camera, the red dots and the tutorial, and starts the HTTP chain. The chain
 * runs one request at a time: match time, then ticket reward info, then PVE chest info. Each
 * response handler sends the next request only on success. OnUpdate pans the 3D camera on
 * horizontal drags and raycasts short taps against building colliders, and ChangeDifferentState
 * routes each tap to a To* method that switches the active child state through ChangeState. City
 * input is gated by static BattleStatus flags such as SkipTouchInMainCity, which most To* methods
 * set and ToNull, SetOtherPage and CloseCamera3DAnim clear.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using ProtoLib;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using LitJson;

public class StateMainCity : SceneState
{
    private const string m_sTicketRewardInfo = "/game/town/ticketrewardinfo";

    // 掉落临时修改 2015/12/02
    public const int bronzeDriver = 50;
    public const int itemDriver = 50;

    /// <summary>
    /// Camera on the "Camera3d" child of start_building; EventMouseHeld pans it along local x and
    /// EventMouseUp casts tap rays from it.
    /// </summary>
    private Camera camera3D;
    private Animator _camera3DAnim;
    private GameObject _camera3DEffect;
    /// <summary>
    /// Seconds between SetInit enabling the intro camera animation and the Invoke of
    /// CloseCamera3DAnim that stops it and restores input.
    /// </summary>
    private float _cameraAnimOffset = 3f;
    /// <summary>
    /// Multiplier from a horizontal drag in viewport units to camera local x; a drag of 0.1 of the
    /// screen width moves the camera by 0.14.
    /// </summary>
    public float cameraMoveSpeed = 1.4f;
    /// <summary>
    /// Single-bit mask for the "scene_building" layer, built in SetInit; only colliders on that
    /// layer can be tapped.
    /// </summary>
    private LayerMask mask;

    /// <summary>
    /// Set by SetInit once the scene objects are found; until then OnUpdate returns at once, so
    /// camera3D and the red dots are assigned before any input is read.
    /// </summary>
    private bool m_init = false;

    #region 场景点击按钮
    /// <summary>
    /// Seconds the primary button has been held; EventMouseUp ignores presses longer than 0.2 s and
    /// resets it to zero in both cases.
    /// </summary>
    private float timer;
    /// <summary>
    /// Set while the button is held and cleared in EventMouseHeld as soon as the pointer moves
    /// horizontally.
    /// </summary>
    private bool isClickEvent;
    /// <summary>
    /// Viewport position of the previous pointer sample; each drag frame replaces it, so the pan
    /// deltas are incremental.
    /// </summary>
    private Vector3 origin;
    #endregion

    #region 红点显示部分
    private GameObject redBallCharacter;
    private GameObject redBallShop;
    private GameObject redBallContest;
    private GameObject redBallGift;
    private GameObject superGiftObj;
    private GameObject superGiftShadow;
    #endregion

    #region 建筑物晃动效果
    /// <summary>
    /// Chest object shown only when BattleStatus.isObbelorUser is set; its child Animation plays
    /// when it is tapped.
    /// </summary>
    private GameObject obbelorChest;
    #endregion

    #region 套票奖励信息请求消息
    /// <summary>
    /// Assigned from HttpHandler.instance.currentWWW inside the response coroutine, not when the
    /// request is sent.
    /// </summary>
    private WWW m_wwwTicketRewardInfo;
    /// <summary>
    /// Created directly with new WWW in GetHasAllPet instead of through HttpHandler.
    /// </summary>
    private WWW m_wwwGetHasAllPet;
    #endregion

    // 保存本场景首次进入时判断的各种状态值
    #region
    public bool m_bPVECheatBoxCompleted = false;

    public bool skipForHelp;
    /// <summary>
    /// When true and no tutorial is open, WWWpveRedPoint opens the activity child state once the
    /// intro camera animation has stopped.
    /// </summary>
    public static bool ShowActivity = false;
    #endregion

    #region 计时器
    /// <summary>
    /// Seconds since midnight of the corrected server time; SetNowTime sets it and JudgeNowTime
    /// advances it by frame time.
    /// </summary>
    private float nowTime;
    /// <summary>
    /// 12 × 3600, the noon boundary in seconds of the day.
    /// </summary>
    private int timeTwelve = 43200;
    /// <summary>
    /// 18 × 3600, the 18:00 boundary in seconds of the day.
    /// </summary>
    private int timeEighteen = 64800;
    /// <summary>
    /// True only when the state was entered before noon; JudgeNowTime hands over to the 18:00 watch
    /// when noon passes.
    /// </summary>
    private bool needToJudgeTimeTwelve;
    private bool needToJudgeTimeEighteen;
    /// <summary>
    /// Created once and kept across scene loads; ReceiveGetMatchTime writes the remaining
    /// milliseconds before the match into its timerange.
    /// </summary>
    private TimerManager _timer;
    #endregion

    #region 比赛时间
    /// <summary>
    /// Filled from the deserialized invite message in S2CMsgRoomInviteNotify and shared statically
    /// with other states.
    /// </summary>
    public static int inviteroomid;
    public static string inviteroomname;
    public static string inviteroomcreater;
    public static int inviteroommaxplayer;
    /// <summary>
    /// Set when ReceiveGetMatchTime starts a pre-match countdown.
    /// </summary>
    private bool lasttimerstate = false;
    /// <summary>
    /// Set after a successful match-time response has been applied to the UI.
    /// </summary>
    public bool isrequestmatch = false;
    #endregion

    #region PVE红点
    private WWW mWwwPVERedPoint;
    #endregion

    #region preparebattle
    private WWW mWwwpreparebattle;
    /// <summary>
    /// The same endpoint and the same "id=" body serve both pveRedPoint (red dot check) and
    /// preparebattle (entering PVE).
    /// </summary>
    private string preparebattleUrl = "/game/town/preparebattle";
    #endregion

    #region 宝藏门战斗开关
    /// <summary>
    /// When true at init, the gift red dot is shown; ToSuperGift clears it.
    /// </summary>
    public static bool FromItemGame = false;
    #endregion

    #region PVE宝箱完成标志
    /// <summary>
    /// IDs of PVE chests the server lists as already claimed; cleared in OnEnter and refilled
    /// without duplicates by CheckPVECheatBoxInfo.
    /// </summary>
    public static List<int> m_PVECheatBoxCompletedList = new List<int>();
    #endregion

    #region SubState
    /// <summary>
    /// Each child state is created once in AddStates, and ChangeState makes at most one of them
    /// current.
    /// </summary>
    protected StatePrivateChat mStatePrivateChat = null;
    protected StateStartup mStateStartUp;
    protected StatePetReward mPetReward;
    protected StateQuest mStateQuest = null;
    protected StatePve mStatePve = null;
    protected StateBag mStateBag = null;
    protected StateGetSpringFesGiftReward mStateGetGiftReward = null;
    protected StateExchangeGift mStateExchangeGift = null;
    protected StateHuodong mStateHuodong = null;
    protected StateRoleInfo mStateRoleInfo = null;
    protected StateTeamBattle mStateTeamBattle = null;
    protected StateFriend mStateFriend = null;
    protected StateSettings mStateSettings = null;
    protected StateGameStore mStateGameStore = null;
    protected StateRank mStateRank = null;
    protected StateShop mStateShop = null;
    protected StateSignin mStateSignin = null;
    protected StateProp mStateProp = null;
    protected StateSuperGift mStateSuperGift = null;
    private StateMatchLobby mStateMatchLobby = null;
    private StateMatchRoom mStateMatchRoom = null;
    private StateCreateRoom mStateCreateRoom = null;
    private StateMatchNotice mStateMatchNotice = null;
    protected StateObbelorReward mStateObbelorReward = null;
    private WWW wwwGetMatchTime;
    #endregion


    private string strwwwGetMatchTime = "/game/town/getmatchtime";

    /// <summary>
    /// Set in Awake, so share returns the last instance that awoke.
    /// </summary>
    protected static StateMainCity mShare = null;
    public static StateMainCity share
    {
        get { return mShare; }
    }

    public override void OnEnter()
    {
        if (_timer == null)
        {
            // Created only on the first entry and kept across loads, so re-entering the town
            // reuses the same timer.
            _timer = new GameObject("TimeManager").AddComponent<TimerManager>();
            DontDestroyOnLoad(_timer.gameObject);
        }
        #region 在此加载不同主城
        // Flags are tested in order and the first true one picks the scene; with both bUse20 and
        // bUseChristmasMainCity set, "MainCity_20year" loads.
        if (GameEntry.bUse20)
        {
            SceneManager.LoadSceneAsync("MainCity_20year");
        }
        else if (GameEntry.bUseChristmasMainCity)
        {
            SceneManager.LoadSceneAsync("MainCity_MC");
        }
        else if (GameEntry.bUseSpringFestMainCity)
        {
            SceneManager.LoadSceneAsync("MainCity_XN");
        }
        else if (GameEntry.bUseNewMainCity)
        {
            SceneManager.LoadSceneAsync("MainCity_NEW");
        }
        else
        {
            SceneManager.LoadSceneAsync("MainCity");
        }
        #endregion
        // The load is async, so SetInit polls for the scene's objects instead of reading them
        // here.
        StartCoroutine(SetInit());
        DestroyPlayerName();
        SetNowTime();
        // Claimed-chest IDs are rebuilt from the next PVE response on each entry.
        m_PVECheatBoxCompletedList.Clear();
    }

    private void GetTicketRewardInfo()
    {
        // Without a session no request is sent, so the gift and PVE red-dot steps of the chain do
        // not run.
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            // Post-increment: the header carries the current counter value and the next request
            // gets a higher one.
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sTicketRewardInfo;

            // Body is null, so this is a GET; SetGiftRedPoint handles the response.
            HttpHandler.instance.Send(m_wwwTicketRewardInfo, url, null, headers, SetGiftRedPoint());
        }
    }
    /// <summary>
    /// 设置暗黑神庙入口是否可见
    /// </summary>
    /// <param name="flag">false不可见,true可见</param>
    public void SetGiftActive(bool flag)
    {
        if (superGiftObj)
        {
            superGiftObj.SetActive(flag);
        }
        if (superGiftShadow)
        {
            superGiftShadow.SetActive(flag);
        }
    }
    /// <summary>
    /// Must run through HttpHandler.Send, so that currentWWW refers to this request when the
    /// coroutine first runs.
    /// </summary>
    private IEnumerator SetGiftRedPoint()
    {
        m_wwwTicketRewardInfo = HttpHandler.instance.currentWWW;

        yield return m_wwwTicketRewardInfo;
        if (m_wwwTicketRewardInfo.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwTicketRewardInfo.error);
        }
        else if (m_wwwTicketRewardInfo.isDone && m_wwwTicketRewardInfo.text != null && m_wwwTicketRewardInfo.text != string.Empty)
        {
            // Daily-task tips are refreshed for any non-empty response, before its result code is
            // checked.
            StateQuest.StQuest.GetDailyTaskNewTips();

            JsonData jd = JsonMapper.ToObject(m_wwwTicketRewardInfo.text);
            // A login from another place ends the coroutine, and no later request in the chain is
            // sent.
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;

            // Only rt 0 updates the gift entry and continues to pveRedPoint.
            int nResult = (int)jd["rt"];
            if (nResult == 0)
            {
                int superGiftID = (int)jd["TicketReward"];
                int duration = (int)jd["PeriodTime"];

                // Both branches show the gift entry and its shadow; only an active gift with time
                // left touches the per-character PlayerPrefs flag.
                if (superGiftID == 0 || duration <= 0)
                {
                    if (superGiftObj)
                    {
                        superGiftObj.SetActive(true);
                    }
                    if (superGiftShadow)
                    {
                        superGiftShadow.SetActive(true);
                    }
                }
                else
                {
                    if (superGiftObj)
                    {
                        superGiftObj.SetActive(true);
                    }
                    if (superGiftShadow)
                    {
                        superGiftShadow.SetActive(true);
                    }
                    // Key is the character ID followed by "GiftID"; character 1234 gives
                    // "1234GiftID". ToSuperGift writes 0 to the same key.
                    string str = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID + "GiftID";
                    int isNew = 0;
                    // On the first visit the key is missing and is created with 0.
                    if (PlayerPrefs.HasKey(str))
                    {
                        isNew = PlayerPrefs.GetInt(str);
                        if (isNew != 1)
                        {
                            int ticket = (int)jd["Ticket"];

                            // 根据套餐ID计算（配置表读取）
                            int neededTicket = 10000;
                            SuperGiftConfig config;
                            // TryGetValue leaves config null for an unknown ID, so neededTicket
                            // keeps its default of 10000.
                            ConfigInfoManager.CfgInfoMgr.m_SuperGiftInfo.TryGetValue(superGiftID, out config);
                            if (config != null)
                            {
                                neededTicket = config.diamondNeeded;
                            }
                        }
                    }
                    else
                    {
                        PlayerPrefs.SetInt(str, 0);
                    }
                }
                // Sends the next request only after a successful response, so the chained requests
                // never overlap.
                pveRedPoint();
            }
        }
    }

    /// <summary>
    /// Posts "id=" to the prepare-battle endpoint; WWWpveRedPoint uses the response for the PVE
    /// chest red dot instead of opening PVE.
    /// </summary>
    private void pveRedPoint()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            System.Text.Encoding utf8Encoder = System.Text.Encoding.UTF8;
            string postDataString = "id=";
            byte[] postData = utf8Encoder.GetBytes(postDataString);

            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + preparebattleUrl;

            HttpHandler.instance.Send(mWwwPVERedPoint, url, postData, headers, WWWpveRedPoint());
        }
    }

    private IEnumerator WWWpveRedPoint()
    {
        // As in SetGiftRedPoint, the request is taken from HttpHandler once the coroutine starts.
        mWwwPVERedPoint = HttpHandler.instance.currentWWW;
        yield return mWwwPVERedPoint;
        if (mWwwPVERedPoint.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwPVERedPoint.error);
        }
        else
        {
            if (mWwwPVERedPoint.text != null && mWwwPVERedPoint.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(mWwwPVERedPoint.text);
                if (GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;

                int rt = (int)jd["rt"];
                if (rt != 0)
                    yield break;

                // Stored statically so that CheckPVECheatBoxInfo, called next, reads this
                // response.
                BattleStatus.baoxiangJdInPve = jd;

                CheckPVECheatBoxInfo();

                if (ShowActivity && !TutorialManager.TutorialOpen)
                {
                    // Waits frame by frame while the intro camera Animator is on;
                    // CloseCamera3DAnim turns it off after _cameraAnimOffset seconds.
                    while (_camera3DAnim.enabled)
                    {
                        yield return null;
                    }
                    ToStartHuodong();
                }
            }
        }
    }

    /// <summary>
    /// Adds seconds since startup to GameEntry.m_sServerTime, converts the sum as milliseconds to a
    /// TimeSpan added to ServerTime.BaseTime, and keeps only the time of day.
    /// </summary>
    private void SetNowTime()
    {
        long correctedServerTime = GameEntry.m_sServerTime + (long)Time.realtimeSinceStartup;
        TimeSpan ts = new TimeSpan(correctedServerTime * (long)TimeSpan.TicksPerMillisecond);
        DateTime dt = ServerTime.BaseTime + ts;

        // For 14:30:00, nowTime is 52200, so only the 18:00 watch is armed; for 09:00 only the
        // noon watch is armed; from 18:00 on neither is.
        nowTime = dt.Hour * 3600 + dt.Minute * 60 + dt.Second;
        needToJudgeTimeTwelve = nowTime < timeTwelve;
        needToJudgeTimeEighteen = nowTime < timeEighteen && nowTime >= timeTwelve;
    }

    /// <summary>
    /// Runs every OnUpdate after init, and each boundary crossing refreshes the daily-task tips
    /// once.
    /// </summary>
    private void JudgeNowTime()
    {
        if (needToJudgeTimeTwelve)
        {
            nowTime += Time.deltaTime;
            if (nowTime > timeTwelve)
            {
                needToJudgeTimeTwelve = false;
                // Arms the 18:00 watch when noon passes, so a session started in the morning gets
                // both refreshes.
                needToJudgeTimeEighteen = true;
                StateQuest.StQuest.GetDailyTaskNewTips();
            }
        }

        if (needToJudgeTimeEighteen)
        {
            nowTime += Time.deltaTime;
            if (nowTime > timeEighteen)
            {
                needToJudgeTimeEighteen = false;
                StateQuest.StQuest.GetDailyTaskNewTips();
            }
        }
    }

    /// <summary>
    /// Only direct children of the 2D GUI root are checked; any whose name contains "ui_playerName"
    /// is destroyed.
    /// </summary>
    private void DestroyPlayerName()
    {
        Transform obj = StateManager.share.gui_2d_root.transform;
        foreach (Transform aaa in obj)
        {
            if (aaa.name.Contains("ui_playerName"))
                Destroy(aaa.gameObject);
        }
    }

    private IEnumerator SetInit()
    {
        // The async load has not finished until the new scene's start_building object can be
        // found.
        while (GameObject.Find("start_building") == null)
        {
            yield return null;
        }

        mUIRoot = GameObject.Find("start_building");
        GameObject ca3d = GenericHelper.FindChildByName(mUIRoot, "Camera3d", false);
        _camera3DEffect = GenericHelper.FindChildByName(ca3d, "line", true);
        camera3D = ca3d.GetComponent<Camera>();
        _camera3DAnim = ca3d.GetComponent<Animator>();
        // 2 raised to the layer index sets one bit; layer 9 gives a mask of 512.
        mask = (LayerMask)(int)Mathf.Pow(2, LayerMask.NameToLayer("scene_building"));

        // Set before the remaining lookups, so OnUpdate may run in later frames while this
        // coroutine waits on LoadingUI.
        m_init = true;

        GameObject tem = GenericHelper.FindChildByName(mUIRoot, "jiaose_title_root", true);
        redBallCharacter = GenericHelper.FindChildByName(tem, "redball", true);
        tem = GenericHelper.FindChildByName(mUIRoot, "shop_title_root", true);
        redBallShop = GenericHelper.FindChildByName(tem, "redball", true);
        tem = GenericHelper.FindChildByName(mUIRoot, "jinjichang_title_root", true);
        redBallContest = GenericHelper.FindChildByName(tem, "redball", true);

        // Runs only after the three red-dot references above are found, because SetAllRedBall
        // null-checks them.
        SetAllRedBall();

        superGiftObj = GenericHelper.FindChildByName(mUIRoot, "Map_Zhucheng_liwuhe", true);
        redBallGift = GenericHelper.FindChildByName(superGiftObj, "redball", true);

        superGiftShadow = GenericHelper.FindChildByName(mUIRoot, "shadow", true);
        if (FromItemGame)
        {
            redBallGift.SetActive(true);
        }

        // This response coroutine may later hide redBallGift once every super-gift pet is owned.
        GetHasAllPet();

        // 引导步骤及状态设置 2015/10/09
        int nTutorial = 0;
        // Scans bits 25–29 of settingsFlag and stops at the first clear bit, giving step bit − 7.
        // If bits 25 and 26 are set and bit 27 is clear, the step is 20; if bit 25 is clear it is
        // 18; if all five are set it is 22.
        for (int i = 25; i < 30; ++i)
        {
            nTutorial = i - 7;

            bool bCompleted = ((BattleStatus.settingsFlag >> i) & 0x01) == 0x01;
            if (!bCompleted)
            {
                break;
            }
        }

        // The cast requires the TUTORIAL_STEP values to match these integers.
        TutorialManager.TUTORIAL_STEP nTutorialStep = (TutorialManager.TUTORIAL_STEP)nTutorial;

        // Resumes the tutorial only at star 50 or more, for a step after TS_17 and before
        // TS_TUTORL_OVER2, and only if no manager exists yet.
        if (BattleStatus.mSelfCharacterBaseInfo.m_nStar >= 50 && nTutorialStep > TutorialManager.TUTORIAL_STEP.TS_17 && nTutorialStep < TutorialManager.TUTORIAL_STEP.TS_TUTORL_OVER2 && TutorialManager.TutorialMgr == null)
        {
            // Bit 24 marks the tutorial as initialized; 2^24 is added only when the bit is clear,
            // so the addition never carries into bit 25.
            bool bInit = ((BattleStatus.settingsFlag >> 24) & 0x01) == 0x01;
            if (!bInit)
            {
                BattleStatus.settingsFlag += 1 * (int)Mathf.Pow(2, 24);
            }

            GameObject objTutoralMgr = new GameObject("TutorialManager");
            objTutoralMgr.AddComponent<TutorialManager>();
            TutorialManager.TutorialMgr.Init(nTutorialStep, true, BattleStatus.settingsFlag);
        }
        
        // 若是引导步骤未完成，则取消加载进度提示
        if (!TutorialManager.TutorialOpen || (TutorialManager.TutorialMgr != null && TutorialManager.TutorialMgr.TutorialInCity))
        {
            // 停止主城加载进度提示 2015/03/10
            LoadingUI.SetProgress(1.0f);
            // The loading screen is finished only when no tutorial is open or the tutorial runs in
            // the city, and the coroutine waits here until it reports over.
            StartCoroutine(LoadingUI.Clear());
            while (!LoadingUI.IsOver())
            {
                yield return null;
            }
        }

        // Shows the shared common UI, which OnLeave hides again.
        StateManager.share.ShowCommon(true);

        // 开启跑马灯
        BattleStatus.canPlayHorseLamp = true;

        AudioManager.AudioMgr.PlayAudio("bgm_003", true, string.Empty);

        obbelorChest = GenericHelper.FindChildByName(mUIRoot, "Map_Zhucheng_baoxiang", true);
        bool showChest = BattleStatus.isObbelorUser == true ? true : false;
        // The chest is visible only for users flagged with isObbelorUser.
        obbelorChest.SetActive(showChest);

        // Starts the request chain: match time, then ticket reward info, then PVE chest info.
        GetMatchTime();

        // The intro camera animation is considered at step TS_18 or at TS_TUTORL_OVER2 and later.
        if (nTutorialStep == TutorialManager.TUTORIAL_STEP.TS_18 || nTutorialStep >= TutorialManager.TUTORIAL_STEP.TS_TUTORL_OVER2)
        {
            // isPlayCameraAnim is static, so the animation plays at most once until something
            // resets that flag.
            if (!TutorialManager.TutorialOpen && !BattleStatus.isPlayCameraAnim) // 引导新手期间不会播放
            {
                _camera3DAnim.enabled = true;
                _camera3DEffect.SetActive(true);
                BattleStatus.isPlayCameraAnim = true;
                StateManager.share.gui_2d_camera.enabled = false;
                BattleStatus.SkipTouchInMainCity = true;
                // Invoke calls the method by its string name, so renaming CloseCamera3DAnim stops
                // this call from finding it.
                Invoke("CloseCamera3DAnim", _cameraAnimOffset);
            }
        }

    }

    /// <summary>
    /// Reverses the intro setup: Animator off, 2D GUI camera and city touches back on, line effect
    /// hidden.
    /// </summary>
    private void CloseCamera3DAnim()
    {
        camera3D.gameObject.GetComponent<Animator>().enabled = false;
        StateManager.share.gui_2d_camera.enabled = true;
        _camera3DEffect.SetActive(false);
        BattleStatus.SkipTouchInMainCity = false;
    }

    // 以下函数修改 2015/11/21
    public void SetAllRedBall()
    {
        // Computes three entrance red dots from the reward ID lists: the shop range is [ringID,
        // PetID), the character range is [PetID, propID), and a contest dot needs a grade reward
        // in the shop range that has no PlayerPrefs seen key.
        bool shopred = false, characterred = false, contestred = false;

        // 获取商店是否有红点信息
        foreach (int item in BattleStatus.allItemRewardID)
        {
            if (item < StaticInt.PetID && item >= StaticInt.ringID)
            {
                shopred = true;
                break;
            }
        }

        // 获取角色是否有红点信息
        foreach (int item in BattleStatus.allItemRewardID)
        {
            if (item >= StaticInt.PetID && item < StaticInt.propID)
            {
                characterred = true;
                break;
            }
        }

        // 获取竞技场红点信息
        foreach (int item in BattleStatus.GradeRewardID)
        {
            if (item < StaticInt.PetID && item >= StaticInt.ringID)
            {
                // Character 1234 with reward 5 gives "PVE_RewardID_1234_5"; if that key is absent,
                // the contest dot is lit.
                string tem = string.Format("PVE_RewardID_{0}_{1}", BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID, item);
                if (!PlayerPrefs.HasKey(tem))
                {
                    contestred = true;
                    break;
                }

            }
        }


        #region 20151201
        // 设置主城入口红点信息
        if (redBallShop != null)
        {
            redBallShop.SetActive(shopred);
        }

        if (redBallContest != null)
        {
            // A claimable PVE chest also lights the contest dot.
            redBallContest.SetActive(contestred || m_bPVECheatBoxCompleted);
        }

        if (redBallCharacter != null)
        {
            redBallCharacter.SetActive(characterred);
        }
        #endregion

        // Also refreshes the activity red point on the common UI when it exists.
        if (StateCommon.share != null)
            StateCommon.share.SetHuodongRedpoint();
    }
    // added end 2015/11/21

    public override void OnUpdate()
    {
        // Nothing runs until SetInit has found the scene objects.
        if (!m_init)
        {
            return;
        }

        // The time watch runs even while a child state is open.
        JudgeNowTime();

        // An active child state gets the update and blocks all city input below.
        if (current != null)
        {
            current.OnUpdate();
        }

        if (current != null)
        {
            return;
        }

        if (MessageBox.MessageBoxOpen)
        {
            return;
        }

        if (TutorialManager.TutorialOpen)
        {
            return;
        }

        if (skipForHelp)
        {
            return;
        }

        // Effects are switched off each frame while SkipEffectInMainCity holds, before the touch
        // gates.
        if (BattleStatus.SkipEffectInMainCity && StateCommon.share != null)
        {
            StateCommon.share.SetEffect(false);
        }

        if (BattleStatus.SkipTouchInMainCity || BattleStatus.SDKSkipTouchInMainCity)
        {
            return;
        }

        // Multi-touch is ignored, so pinches do not pan the camera or count as taps.
        if (Input.touchCount > 1)
        {
            return;
        }

        // Finds the 3D camera again if the reference was lost, for example after the scene object
        // was rebuilt.
        if (!camera3D)
        {
            mUIRoot = GameObject.Find("start_building");
            if (mUIRoot)
            {
                GameObject ca3d = GenericHelper.FindChildByName(mUIRoot, "Camera3d", false);
                if (ca3d)
                {
                    camera3D = ca3d.GetComponent<Camera>();                    
                }
            }
        }

        if (BattleStatus.SkipTouchInMainCity == false && BattleStatus.SDKSkipTouchInMainCity == false)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Start point in viewport units, so drag distance does not depend on screen
                // resolution.
                origin = camera3D.ScreenToViewportPoint(Input.mousePosition);
            }
            if (Input.GetMouseButton(0))//按住鼠标
            {
                // The threshold is tiny, so isClickEvent becomes true on the first held frame.
                timer += Time.deltaTime;
                if (timer >= 0.0001f)
                {
                    isClickEvent = true;
                }
                // Runs on every held frame, including the press frame, where the delta is zero and
                // it returns early.
                EventMouseHeld();
            }
            if (Input.GetMouseButtonUp(0))
            {
                EventMouseUp();
            }
        }
    }

    private void EventMouseHeld()
    {
        // The pan delta is origin minus current; dragging left from 0.5 to 0.4 gives 0.1 × 1.4 =
        // 0.14 added to camera x.
        Vector3 current = camera3D.ScreenToViewportPoint(Input.mousePosition);
        float distence = origin.x - current.x;

        // No horizontal movement this frame leaves both the camera and isClickEvent unchanged.
        if (distence == 0)
        {
            return;
        }

        isClickEvent = false;
        // Resetting the origin makes each frame's delta relative to the last frame, not to the
        // press point.
        origin = current;

        if (camera3D)
        {
            float x = distence * cameraMoveSpeed + camera3D.transform.localPosition.x;

            // Camera local x is clamped to [−7, 7]; 6.9 + 0.14 becomes 7.
            if (x >= 7.0f)
            {
                x = 7.0f;
            }
            else if (x <= -7.0f)
            {
                x = -7.0f;
            }

            Vector3 tem = camera3D.gameObject.transform.localPosition;
            camera3D.transform.localPosition = new Vector3(x, tem.y, tem.z);
        }

        // Quest arrows track positions on screen, so they are moved after the camera moves.
        StateQuest.UpdateArrowPos();
    }

    private void EventMouseUp()
    {
        // Releases after more than 0.2 s of holding are not taps; shorter releases count as taps
        // whether or not the pointer moved.
        if (timer > 0.2f) //在屏幕上停留时间过长时才会进入
        {
            timer = 0.0f;
            return;
        }

        timer = 0.0f;

        Vector3 tem = Input.mousePosition;
        Ray ray;

        if (camera3D)
        {
            ray = camera3D.ScreenPointToRay(tem);
        }
        else
        {
            // Falls back to the 2D GUI camera when the 3D camera is missing.
            GameObject newCamera = GenericHelper.FindChildByName(StateManager.share.gui_2d_root, "Camera_2d", false);
            Camera camera = newCamera.GetComponent<Camera>();
            ray = camera.ScreenPointToRay(tem);
        }

        RaycastHit hit;
        #region 确认点击事件
        // Rays reach up to 1000 units and hit only the scene_building layer; the hit object's name
        // picks the target.
        if (Physics.Raycast(ray, out hit, 1000, mask))
        {
            ChangeDifferentState(hit.transform.name);
        }
        #endregion
    }

    /// <summary>
    /// Matches substrings in a fixed order and the first match wins; a name containing both "pvp"
    /// and "pve" opens ToProp. Quest arrows close after any tap outside a tutorial, even on an
    /// unmatched name.
    /// </summary>
    private void ChangeDifferentState(string name)
    {
        if (TutorialManager.TutorialOpen)
        {
            return;
        }

        if (name.Contains("character"))
        {
            // Static flags read by the role-info state: open on pets, not entered from a match.
            StateRoleInfo.ToShowPetInfo = true;
            StateRoleInfo.isFromMatch = false;
            ToRoleInfo();
        }
        else if (name.Contains("pvp"))
        {
            ToProp();
        }
        else if (name.Contains("shop"))
        {
            ToShop();
        }
        else if (name.Contains("xuyuan"))
        {
            ToPrivateChat();
        }
        else if (name.Contains("pve"))
        {
            // PVE opens only after the prepare-battle request succeeds.
            preparebattle();
        }
        else if (name.Contains("Fountain_eff"))
        {
        }
        else if (name.Contains("Map_Zhucheng_liwuhe"))
        {
            ToSuperGift();
        }
        else if (name.Contains("Map_Zhucheng_baoxiang"))
        {
            StartCoroutine(ToObbelorReward());
        }
        StateQuest.CloseArrow();
    }

    /// <summary>
    /// Sends the same request as pveRedPoint, but its handler opens the PVE child state.
    /// </summary>
    private void preparebattle()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            System.Text.Encoding utf8Encoder = System.Text.Encoding.UTF8;
            string postDataString = "id=";
            byte[] postData = utf8Encoder.GetBytes(postDataString);

            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + preparebattleUrl;

            HttpHandler.instance.Send(mWwwpreparebattle, url, postData, headers, WWWpreparebattle());
        }
    }

    private IEnumerator WWWpreparebattle()
    {
        mWwwpreparebattle = HttpHandler.instance.currentWWW;
        yield return mWwwpreparebattle;
        if (mWwwpreparebattle.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwpreparebattle.error);
        }
        else
        {
            if (mWwwpreparebattle.text != null && mWwwpreparebattle.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(mWwwpreparebattle.text);
                if (GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;

                int rt = (int)jd["rt"];
                if (rt != 0)
                    yield break;

                // Stored statically for the PVE state before switching to it.
                BattleStatus.baoxiangJdInPve = jd;

                ToPve();
            }
        }
    }

    public void PveToFight()
    {
        // Requires StateCommon.share and the startup child state, so it is usable only after Awake
        // and after the common UI exists.
        StateCommon.share.SetEffect(false);
        mStateStartUp.startBattle(null);
        StateQuest.CloseArrow();
    }

    public void ItemToFight()
    {
        StateCommon.share.SetEffect(false);
        mStateStartUp.startItemBattle(null);
        StateQuest.CloseArrow();
    }

    private void Awake()
    {
        // Publishes the instance through share and builds all child states once, when the
        // component awakes.
        mShare = this;
        AddStates();
    }

    protected void AddStates()
    {
        mStateStartUp = AddChild<StateStartup>();
        mStateRoleInfo = AddChild<StateRoleInfo>();
        mStatePrivateChat = AddChild<StatePrivateChat>();
        mStateShop = AddChild<StateShop>();
        mStateTeamBattle = AddChild<StateTeamBattle>();
        mStateFriend = AddChild<StateFriend>();
        mStateSignin = AddChild<StateSignin>();
        mStateQuest = AddChild<StateQuest>();
        mStateSettings = AddChild<StateSettings>();
        mStatePve = AddChild<StatePve>();
        mStateGameStore = AddChild<StateGameStore>();
        mPetReward = AddChild<StatePetReward>();
        mStateRank = AddChild<StateRank>();
        mStateProp = AddChild<StateProp>();
        mStateSuperGift = AddChild<StateSuperGift>();
        mStateObbelorReward = AddChild<StateObbelorReward>();
        mStateGetGiftReward = AddChild<StateGetSpringFesGiftReward>();
        mStateExchangeGift = AddChild<StateExchangeGift>();
        mStateBag = AddChild<StateBag>();
        mStateHuodong = AddChild<StateHuodong>();
        mStateCreateRoom = AddChild<StateCreateRoom>();
        mStateMatchNotice = AddChild<StateMatchNotice>();
        mStateMatchLobby = AddChild<StateMatchLobby>();
        mStateMatchRoom = AddChild<StateMatchRoom>();

        // Keeps any existing StatePrivateChat.share and fills it only when empty.
        if (StatePrivateChat.share == null) StatePrivateChat.share = mStatePrivateChat;

        // Starts with no child state current, so city input is live.
        ChangeState(null, true);
    }

    public void ToNullMatch(bool useCor = false)
    {
        // Returns to the bare city: refreshes the common red points, re-enables effects, restores
        // touches, recomputes the entrance dots and clears the current child state.
        StateCommon.share.SetAllRedPot(); // 2015/06/11
        StateCommon.share.SetEffect(true);
       
        // With useCor, touches stay blocked for 0.1 s more through SetOtherPage instead of being
        // restored at once.
        if (!useCor)
            BattleStatus.SkipTouchInMainCity = false;
        else
            StartCoroutine("SetOtherPage");

        SetAllRedBall();
        ChangeState(null, true);
    }

    public void ToNull(bool useCor = false)
    {
        // Takes the same steps as ToNullMatch.
        StateCommon.share.SetAllRedPot(); // 2015/06/11

        StateCommon.share.SetEffect(true);

        if (!useCor)
            BattleStatus.SkipTouchInMainCity = false;
        else
            StartCoroutine("SetOtherPage");

        SetAllRedBall();
        ChangeState(null, true);
    }

    public void ToPrivateChat(bool target = false, ChatTargetInfo info = null)
    {
        // Private chat cannot open during a tutorial.
        if (TutorialManager.TutorialOpen)
        {
            return;
        }

        // A chat target is preset only when both target and info are given.
        if (target && info != null)
        {
            mStatePrivateChat.SetTargetFromOtherPage(info);
        }

        StateQuest.CloseArrow();
        SetRenderSettings();
        ChangeState(mStatePrivateChat, true);
    }

    private void ToStartUp()
    {
        SetRenderSettings();
        ChangeState(mStateStartUp, true);
    }

    public void ToPetReward()
    {
        SetRenderSettings();
        ChangeState(mPetReward, true);
    }

    public void ToStartQuest()
    {
        SetRenderSettings();
        ChangeState(mStateQuest, true);
    }

    public void ToPve()
    {
        // Unlike most To* methods, this skips SetRenderSettings, so effects and ambient light are
        // left as they are.
        BattleStatus.SkipTouchInMainCity = true;
        ChangeState(mStatePve, true);
        StateQuest.CloseArrow();
    }
    //StateBag增加
    public void ToBag()
    {
        BattleStatus.SkipTouchInMainCity = true;

        ChangeState(mStateBag, true);
    }

    public void ToStartGetGiftReward()
    {
        SetRenderSettings();
        ChangeState(mStateGetGiftReward, true);
    }


    public void ToStartExchangeGift()
    {
        SetRenderSettings();
        ChangeState(mStateExchangeGift, true);
    }

    public void ToStartHuodong()
    {
        SetRenderSettings();
        ChangeState(mStateHuodong, true);
    }


    public override void OnLeave()
    {
        // 添加一个延迟标记
        StartCoroutine("SetOtherPage");
        StateManager.share.ShowCommon(false);
        base.OnLeave();
    }

    /// <summary>
    /// Started by string name from ToNull, ToNullMatch and OnLeave, so the method name must not
    /// change.
    /// </summary>
    public IEnumerator SetOtherPage()
    {
        yield return new WaitForSeconds(0.1f);
        BattleStatus.SkipTouchInMainCity = false;
    }

    public void ToRoleInfo()
    {
        SetRenderSettings();
        ChangeState(mStateRoleInfo, true);
    }


    public void ToTeamBattle()
    {
        // Team battle requires star 2000 or more; as captain the player clears the team list and
        // becomes captain.
        if (BattleStatus.mSelfCharacterBaseInfo.m_nStar < 2000)
        {
            MessageBox.Create(StaticString.unarrivedlevel, StaticString.yes);
        }
        else
        {
            StateQuest.CloseArrow();

            BattleStatus.m_TeamPlayerList.Clear();
            BattleStatus.m_nCaptainID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID;

            SetRenderSettings();
            ChangeState(mStateTeamBattle, true);
        }
    }

    public void ToFriend()
    {
        SetRenderSettings();
        ChangeState(mStateFriend, true);
    }

    public void ToSettings()
    {
        SetRenderSettings();
        ChangeState(mStateSettings, true);
    }


    public void ToGameStore()
    {
        SetRenderSettings();
        ChangeState(mStateGameStore, true);
    }

    public void ToRank()
    {
        SetRenderSettings();
        ChangeState(mStateRank, true);
    }

    public void ToTeamBattleNotCaptain()
    {
        // Uses the same star gate as ToTeamBattle but keeps the current team list and captain.
        if (BattleStatus.mSelfCharacterBaseInfo.m_nStar < 2000)
        {
            MessageBox.Create(StaticString.unarrivedlevel, StaticString.yes);
        }
        else
        {
            SetRenderSettings();
            ChangeState(mStateTeamBattle, true);
        }
    }

    /// <summary>
    /// Shared by most To* methods before a child state opens: effects off, city touches blocked,
    /// flat ambient light at intensity 1.
    /// </summary>
    private void SetRenderSettings()
    {
        StateCommon.share.SetEffect(false);
        BattleStatus.SkipTouchInMainCity = true;
        RenderSettings.ambientMode = AmbientMode.Flat;
        RenderSettings.ambientIntensity = 1.0f;
    }

    public void ToShop()
    {
        SetRenderSettings();
        ChangeState(mStateShop, true);
    }

    public void ToSignin()
    {
        SetRenderSettings();
        ChangeState(mStateSignin, true);
    }

    public void ToProp()
    {
        // Below star 50 a tip shows for 1 s and the state does not change.
        if (BattleStatus.mSelfCharacterBaseInfo.m_nStar < 50)
        {
            TipsBox.Create(StaticString.PropConditon, 1.0f);
        }
        else
        {
            SetRenderSettings();
            ChangeState(mStateProp, true);
        }
    }

    public void ToSuperGift()
    {
        if (BattleStatus.mSelfCharacterBaseInfo.m_nStar < 50)
        {
            TipsBox.Create(StaticString.superGiftConditon, 1.0f);
        }
        else
        {
            SetRenderSettings();

            // Writes 0 to the same per-character key that SetGiftRedPoint creates.
            string str = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID + "GiftID";
            PlayerPrefs.SetInt(str, 0);
            // Relies on redBallGift found by SetInit.
            redBallGift.SetActive(false);
            FromItemGame = false;
            ChangeState(mStateSuperGift, true);
            StateQuest.CloseArrow();
        }
    }

    public void ToMatchNotice()
    {
        // Turns effects off and blocks touches without changing ambient light.
        BattleStatus.SkipTouchInMainCity = true;
        StateCommon.share.SetEffect(false);
        ChangeState(mStateMatchNotice, true);
    }

    public void ToMatchLobby()
    {
        BattleStatus.SkipTouchInMainCity = true;
        ChangeState(mStateMatchLobby, true);
    }

    public void ToCreateRoom()
    {
        BattleStatus.SkipTouchInMainCity = true;
        StateCommon.share.SetEffect(false);
        ChangeState(mStateCreateRoom, true);
    }

    public void ToMatchRoom()
    {
        // Switches directly, leaving touch and effect flags as they are.
        ChangeState(mStateMatchRoom, true);
    }

    private IEnumerator ToObbelorReward()
    {
        // Blocks touches at once, plays the chest clip, and opens the reward state after 1 s.
        BattleStatus.SkipTouchInMainCity = true;
        Animation ani = obbelorChest.GetComponentInChildren<Animation>();
        ani.Play("Take 001");
        yield return new WaitForSeconds(1.0f);
        SetRenderSettings();
        ChangeState(mStateObbelorReward, true);
    }

    public void PlayObbelorChestAni()
    {
        Animation ani = obbelorChest.GetComponentInChildren<Animation>();
        ani.Play("Take 001");
        // Starts the clip and stops it about 0.01 s later through WaitForAni.
        StartCoroutine("WaitForAni");
    }

    private IEnumerator WaitForAni()
    {
        yield return new WaitForSeconds(0.01f);
        Animation ani = obbelorChest.GetComponentInChildren<Animation>();
        ani.Stop();
    }

    /// <summary>
    /// 检测是否是特定机型
    /// </summary>
    /// <returns>是特定机型，返回true</returns>
    public bool CheckDeviceModel()
    {
        string deviceModel = UnityEngine.SystemInfo.deviceModel;
        // Compares three spellings case-sensitively; other casings return false.
        if (deviceModel.Contains("oppo") || deviceModel.Contains("Oppo") || deviceModel.Contains("OPPO"))
        {
            return true;
        }

        return false;
    }

    public void CheckPVECheatBoxInfo()
    {
        // Reset first, so the flag reflects only the current PVE response.
        m_bPVECheatBoxCompleted = false;

        // 检测是否有可领取的PVE宝箱
        if (BattleStatus.baoxiangJdInPve.ContainsKey("ChestReward"))
        {
            // Merges the server's claimed chest IDs into the static list, skipping IDs already
            // present.
            JsonData chestRewardList = BattleStatus.baoxiangJdInPve["ChestReward"];
            for (int index = 0; index < chestRewardList.Count; index++)
            {
                int chestRewardID = (int)chestRewardList[index];
                if (!m_PVECheatBoxCompletedList.Contains(chestRewardID))
                {
                    m_PVECheatBoxCompletedList.Add(chestRewardID);
                }
            }
        }

        if (BattleStatus.baoxiangJdInPve.ContainsKey("ChestCount"))
        {
            JsonData chestCountList = BattleStatus.baoxiangJdInPve["ChestCount"];
            // Each key is a chest ID as text with its count; int.Parse throws on a non-numeric
            // key.
            foreach (string chestCountID in chestCountList.Keys)
            {
                JsonData chestCount = chestCountList[chestCountID];
                int chestID = int.Parse(chestCountID);
                int count = (int)chestCount;

                List<ChestRewardConfig> configList = ConfigInfoManager.CfgInfoMgr.m_ChestRewardConfigInfo;
                for(int i = 0; i < configList.Count; i++)
                {
                    // With ChestCount {"3": 5}, a config of id 3 needing geren_time 4 and chest 3
                    // unclaimed, the flag turns on.
                    if ((configList[i].id == chestID) && // 和宝箱ID匹配
                        (!m_PVECheatBoxCompletedList.Contains(chestID)) && // 该宝箱还没领取
                        (configList[i].geren_time <= count)) // 宝箱所需次数 小于 现次次数
                    {
                        m_bPVECheatBoxCompleted = true;

                        // Only ever turns the contest dot on here; SetAllRedBall turns it off.
                        if (redBallContest != null)
                        {
                            redBallContest.SetActive(m_bPVECheatBoxCompleted);
                        }

                        // Leaves only the config loop; the remaining chest IDs are still checked
                        // and the flag stays true.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 收到裁判邀请进入比赛的通知
    /// </summary>
    public void GetInviteToMatch()
    {
        // The yes button calls AcceptInvite; no has no callback.
        MessageBox.Create("裁判邀请您进入比赛", StaticString.yes, StaticString.no, AcceptInvite, null, 0);
    }

    private void AcceptInvite()
    {
        // Sets the room entry type before switching, so the match room knows it was entered by
        // invite.
        StateMatch.Instance._currentEnterRoomType = global::StateMatch.EnterRoomType.WJFROMINVITE;
        ChangeState(mStateMatchRoom, true);
    }

    private void RefuseInvite()
    {

    }

    #region 比赛时间控制
    public void GetMatchTime()
    {
        // Without a session it only logs a warning, and the rest of the request chain does not
        // run.
        if (GameEntry.m_sSession != string.Empty)
        {
            Debug.Log("[http]请求比赛时间");
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            byte[] postData = null;
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + strwwwGetMatchTime;

            // Body is null, so this is a GET; ReceiveGetMatchTime handles the response.
            HttpHandler.instance.Send(wwwGetMatchTime, url, postData, headers, ReceiveGetMatchTime());
        }
        else
        {
            Debug.LogWarning("StateMatchNotice no session!");
        }
    }


    private IEnumerator ReceiveGetMatchTime()
    {
        wwwGetMatchTime = HttpHandler.instance.currentWWW;
        yield return wwwGetMatchTime;
        if (wwwGetMatchTime.error != null)
        {
            Debug.LogWarning("fail to request: " + wwwGetMatchTime.error);
        }
        else
        {
            if (wwwGetMatchTime.text != null && wwwGetMatchTime.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(wwwGetMatchTime.text);
                if(GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;

                int nResult = (int)jd["rt"];
                if (nResult == 0)
                {
                    // All times are milliseconds since 1970-01-01 and are compared with
                    // ServerTime.
                    long enrollbegin = (long)jd["EnrollBegin"];
                    long enrollend = (long)jd["EnrollEnd"];
                    long matchbegin = (long)jd["YXSBegin"];
                    long matchend = (long)jd["YXSEnd"];
                    long finalmatchbegin = (long)jd["ZBSBegin"];
                    long finalmatchend = (long)jd["ZBSMatchEnd"];
                    long totalmatchbegin = (long)jd["TotalBegin"];
                    long totalmatchend = (long)jd["TotalMatchEnd"];
                    long ServerTime = (long)jd["ServerTime"];
                    Debug.Log("[http]请求比赛时间成功  报名时间："+enrollbegin+"-"+enrollend+",淘汰赛时间："+matchbegin+"-"+matchend+",总决赛时间："+finalmatchbegin+"-"+finalmatchend+",比赛日期："+totalmatchbegin+"-"+totalmatchend+",当前时间："+ServerTime);

                    // No time-zone conversion is applied; the dates are formatted as "yyyy/M/d"
                    // for MatchTimeRange.
                    System.DateTime dt = new System.DateTime(1970, 1, 1);
                    dt = dt.AddMilliseconds(totalmatchbegin);
                    var databegin = dt.ToString("yyyy/M/d");
                    Debug.Log(databegin);
                    dt = new System.DateTime(1970, 1, 1);
                    dt = dt.AddMilliseconds(totalmatchend);
                    var dataend = dt.ToString("yyyy/M/d");
                    Debug.Log(dataend);
                    dt = new System.DateTime(1970, 1, 1);
                    dt = dt.AddMilliseconds(ServerTime);
                    var serverdate = dt.ToString("yyyy/M/d");
                    Debug.Log(serverdate);

                    BattleStatus.MatchTimeRange = databegin+"~"+dataend;

                    // With enrollend 100, matchbegin 200 and a server time of 150, IsShowTimer is
                    // true and IsMatchTime false; IsMatch and IsMatchTime use inclusive bounds,
                    // IsShowTimer and IsMatchTimeEnd strict ones.
                    BattleStatus.IsMatch = ServerTime >= totalmatchbegin && ServerTime <= totalmatchend;
                    BattleStatus.IsShowTimer = ServerTime > enrollend && ServerTime < matchbegin;
                    BattleStatus.IsMatchTime = ServerTime >= matchbegin && ServerTime <= matchend;
                    BattleStatus.IsMatchTimeEnd = ServerTime > matchend && ServerTime < finalmatchbegin;
                    BattleStatus.isMatchReward1 = ServerTime >= matchend;
                    BattleStatus.isMatchReward2 = ServerTime >= finalmatchend;
                    Debug.Log("ismatch: " + BattleStatus.IsMatch + ",isShowTimer: " + BattleStatus.IsShowTimer + " ,IsMatchTime: " + BattleStatus.IsMatchTime);
                    // The timer display and match state are reset before the new flags decide what
                    // to show.
                    StateCommon.share._blnShowTimer = false;
                    StateCommon.share._objMatchState.SetActive(false);
                    if (BattleStatus.IsMatch)
                    {
                        // The key is per day of the year on the device clock; the icon dot shows
                        // while no key exists for today.
                        if (!UnityEngine.PlayerPrefs.HasKey("objMatchIconRedPoint" + System.DateTime.Now.DayOfYear))
                        {
                            StateCommon.share._objMatchIconRedPoint.SetActive(true);
                        }
                        else
                        {
                            StateCommon.share._objMatchIconRedPoint.SetActive(false);
                        }

                        if (BattleStatus.IsShowTimer)
                        {
                            
                            long offsettime = matchbegin - ServerTime;
                            Debug.Log("距离比赛开始还有：" + offsettime);
                            // 1800000 ms is 30 minutes, so the kick-off marker appears only in the
                            // last half hour before the match.
                            if (offsettime > 0 && offsettime < 1800000)
                            {
                                StateCommon.share._objMatchState.SetActive(true);
                                StateCommon.share._matchkaisai.gameObject.SetActive(true);
                            }
                            // The countdown gets the remaining milliseconds even when the kick-off
                            // marker is not shown.
                            _timer.timerange = offsettime;
                            lasttimerstate = true;
                            StateCommon.share._matchTimer.gameObject.SetActive(true);
                            StateCommon.share._blnShowTimer = true;
                        }
                        else
                        {
                            StateCommon.share._objMatchState.SetActive(false);
                        }
                    }
                    isrequestmatch = true;
                    // Only referee and GM characters get the create-room button, and only during
                    // the match period.
                    if (BattleStatus.mSelfCharacterBaseInfo.m_type == CharacterBaseInfoType.Referee || BattleStatus.mSelfCharacterBaseInfo.m_type == CharacterBaseInfoType.GM)
                    {
                        StateCommon.share.btn_createRoom.SetActive(BattleStatus.IsMatch);
                    }
                    if (StateCommon.share.huodongredpoint != null)
                    {
                        StateCommon.share.huodongredpoint.SetActive(BattleStatus.IsMatch);
                    }
                    StateCommon.share.btn_match.SetActive(false); //比赛公告暂时不用
                    StateCommon.share.btn_match_notice.SetActive(BattleStatus.IsMatch);
                }
            }

            // 此请求容易发生排队问题
            if (!GameEntry.m_bSendHttpPkgInThisFrame)
            {
                GetTicketRewardInfo();
            }
            else
            {
                GameEntry.m_bSendHttpPkgInThisFrame = false;
            }
        }
    }

    public void S2CMsgRoomInviteNotify(byte[] bytes) //添加到玩家邀请
    {
        S2CMsgRoomInvite inviteMsg = new S2CMsgRoomInvite();
        // The incoming bytes are deserialized into the invite message before its fields are copied
        // into the static invite fields.
        inviteMsg.Deserialize(bytes);
        inviteroomid = inviteMsg.RoomID;
        inviteroomname = inviteMsg.RoomName;
        inviteroomcreater = inviteMsg.InviterName;
        inviteroommaxplayer = inviteMsg.LimitPlayer;
        Debug.Log("inviteroommaxplayer" + inviteroommaxplayer);
        // Invites are not shown during battle and are not queued for later.
        if (BattleStatus.IsInBattle == false)
        {
            MessageBox.Create(inviteroomcreater + "邀请你进入 " + inviteroomname + " 房间", StaticString.accept, StaticString.unaccept, AcceptInvite, null);
        }
    }




    private void CloseSaishikaiqi()
    {
    }

    private void OpenSaishitimer()
    {
        // Requires StateCommon.share and its match timer.
        StateCommon.share._matchTimer.gameObject.SetActive(true);
    }
    #endregion


    #region 获得当前宠物图鉴详情
    private void GetHasAllPet()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            byte[] postData = null;
            // Posts the character ID to the general-info endpoint, without the HttpHandler queue.
            string postDataString = "id=" + BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID.ToString();
            postData = System.Text.Encoding.UTF8.GetBytes(postDataString);
            string url = "/game/town/getgeneralinfo";
            string url1 = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + url;

            m_wwwGetHasAllPet = new WWW(url1, postData, headers);

            StartCoroutine(WaitForGetMyPetInfo());
        }
    }

    private IEnumerator WaitForGetMyPetInfo()
    {
        // Waits directly on the request created in GetHasAllPet.
        yield return m_wwwGetHasAllPet;

        if (m_wwwGetHasAllPet.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetHasAllPet.error);
        }
        else
        {
            if (m_wwwGetHasAllPet.text != null && m_wwwGetHasAllPet.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetHasAllPet.text);

                if (GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;

                JsonData jBaseInfo = jd["BaseInfo"];
                JsonData[] jDataArray = new JsonData[jBaseInfo["Pets"].Count];

                List<int> petIDs = new List<int>();
                // Collects distinct owned IDs in [PetID, HeadID).
                for (int i = 0; i < jBaseInfo["Pets"].Count; i++)
                {
                    jDataArray[i] = jBaseInfo["Pets"][i];
                    int id = (int)jDataArray[i]["ID"];
                    if (id >= StaticInt.PetID && id < StaticInt.HeadID)
                    {
                        if (!petIDs.Contains(id))
                            petIDs.Add(id);
                    }
                }

                int count = 0;
                // Counts super-gift configs whose pet is owned; with four configs and three owned
                // pets, the dot stays.
                foreach (KeyValuePair<int, SuperGiftConfig> item in ConfigInfoManager.CfgInfoMgr.m_SuperGiftInfo)
                {
                    if (petIDs.Contains(item.Value.petID))
                    {
                        count++;
                    }
                }
                // The count equals the total only if every config's pet is owned; an empty config
                // table also gives true.
                bool hasAllRewardPet = count == ConfigInfoManager.CfgInfoMgr.m_SuperGiftInfo.Count;

                // 已经获得4大等级宠物，关闭套餐红点显示
                if (hasAllRewardPet)
                {
                    redBallGift.SetActive(false);
                }
            }
            else
            {
                // An empty response hides the gift dot as well.
                redBallGift.SetActive(false);
            }
        }
    }
    #endregion
}
