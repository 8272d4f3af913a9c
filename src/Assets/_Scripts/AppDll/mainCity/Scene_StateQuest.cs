/*
 * Drives the main city's activity screen. It builds the activity list, decides which entries stay,
 * and opens four panels: the seven-day goals, the first-recharge pack and two seasonal
 * item-collection panels. Requests go to the town server with the session as a Cookie header and
 * an incremented seq header. A coroutine then parses each JSON reply, checks rt, and updates
 * shared BattleStatus data and the UI. OnEnter computes the player's day count, builds the UI and
 * starts a chain: the pet list fetch triggers the remaining-prize count fetch, which in turn
 * finishes a pending seasonal claim. Red dots on list entries are recomputed from the cached task
 * lists and bag contents whenever a panel closes or a claim completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateHuodong : SceneState
{
    #region 静态
    /// <summary>
    /// Endpoint paths, appended to the address built from GameEntry.m_sTownServerIp and
    /// m_nTownServerPort when each request is sent.
    /// </summary>
    private const string m_sGetHuodongInfo = "/game/town/getmissions";
    private const string m_s7DayGetReward = "/game/town/sevendayaward";
    /// <summary>
    /// Set in Awake to the latest instance, so other states reach this one through share.
    /// </summary>
    protected static StateHuodong mShare = null;
    public static StateHuodong share
    {
        get { return mShare; }
    }
    #endregion

    #region 字段

    #region http
    /// <summary>
    /// Request handles are assigned by the reply coroutines from HttpHandler.instance.currentWWW.
    /// The value handed to Send is whatever the previous request left in the field.
    /// </summary>
    private WWW m_wwwGetHuodongInfo = null;
    #endregion

    /// <summary>
    /// Seven-day tasks grouped by config day, with keys 1 to 7 created in Awake. Each list is kept
    /// sorted by task ID, so element 0 decides the day's claim state, name and rewards.
    /// </summary>
    Dictionary<int, List<DailyTaskInfo>> m_7dayInfoDict;


    #region 领取奖励http
    private WWW m_www7DayGetReward = null;
    #endregion

    #region 领取首充礼包
    private string drawFirstChargeReward = "/game/town/firstrechargeaward";
    private WWW mWwwFirstChargeReward = null;

    private string m_sSpringaward = "/game/town/springaward";
    private WWW m_wwwSpringaward = null;
    private string m_sGetChrUrl = "/game/town/getgeneralinfo";  //获取角色信息
    private WWW m_wwwGetChrUrl = null;          //查询宠物
    /// <summary>
    /// Nonzero only while a seasonal claim is in flight. GetCWActivityPetNumToServer calls
    /// updateinfo when it sees a nonzero value, and both updateinfo and a failed claim reset it to
    /// 0.
    /// </summary>
    private int m_nCurrentID = 0;               //请求领取奖励是的组ID

    private string m_sGetCWActivityPetNum = "/game/town/lionremain";  //获取新春Leon宠物数量
    private WWW m_wwwGetCWActivityPetNum = null;          //新春Leon宠物数量
    private string m_sGetCWActivityPet = "/game/town/getbuicklion";  //获取新春Leon宠物
    private WWW m_wwwGetCWActivityPet = null;          //新春Leon宠物
    private string m_sTelphoneNumber = string.Empty;
    /// <summary>
    /// Starts at -1 until the first count reply arrives. ShowCollectWordsPanelInfo waits on that,
    /// and onCollectWords refuses claims while it is 0 or less.
    /// </summary>
    private int m_nCollectWordsActivityPetNum = -1;
    #endregion

    /// <summary>
    /// Panels found in CreateUI. m_objPetModel holds the first seasonal panel's model once built,
    /// so that model is created only once per instance.
    /// </summary>
    private GameObject m_objXinChunPanel = null;
    private GameObject m_objPetModel = null;
    private GameObject m_objControlPanel = null;
    private GameObject m_objCollectWordsPanel = null;
    private GameObject m_objObbelorInfoPanel = null;
    private GameObject m_objTipsBtn = null;
    #endregion

    #region Unity接口
    /// <summary>
    /// Normal and highlighted looks for the seven day tabs. CreateUI copies them from the textures
    /// named 1 and 3, and on7dayDay swaps them.
    /// </summary>
    private Texture tnormal;
    private Texture tlight;
    private UILabel titleLabel;
    private GameObject petPanel;
    protected virtual void Awake()
    {
        mShare = this;

        // Pre-creating keys 1 to 7 lets getHuodongInfo clear and GetHuodongInfoToServer add by day
        // without checking for missing keys. It also lets CheckRedPoint treat any count other than
        // 7 as not ready.
        if (m_7dayInfoDict == null)
        {
            m_7dayInfoDict = new Dictionary<int, List<DailyTaskInfo>>();
            m_7dayInfoDict.Add((int)1, new List<DailyTaskInfo>());
            m_7dayInfoDict.Add((int)2, new List<DailyTaskInfo>());
            m_7dayInfoDict.Add((int)3, new List<DailyTaskInfo>());
            m_7dayInfoDict.Add((int)4, new List<DailyTaskInfo>());
            m_7dayInfoDict.Add((int)5, new List<DailyTaskInfo>());
            m_7dayInfoDict.Add((int)6, new List<DailyTaskInfo>());
            m_7dayInfoDict.Add((int)7, new List<DailyTaskInfo>());
        }
    }

    /// <summary>
    /// 1-based count of calendar days since account creation, computed in OnEnter. It hides the
    /// 7-day goals once above 9 and blocks claims for days later than itself.
    /// </summary>
    private int DaysOf7days;
    public override void OnEnter()
    {
        Debug.LogWarning("StateHuodong start!");
        // Both server timestamps go through the same conversion, so only their difference matters.
        // Using just Days and Hours drops the minutes.
        DateTime createtime = StateLogin.ConvertLongDateTime(GameEntry.m_sServerPlayerCreateTime);
        DateTime svrTime = StateLogin.ConvertLongDateTime(GameEntry.m_sServerTime);
        TimeSpan lastDay = svrTime.Subtract(createtime);
        DaysOf7days = 0;
        int totalhours = lastDay.Days * 24 + lastDay.Hours;
        // Removes the hours left in the creation day, so totalhours counts roughly from the first
        // midnight after creation. Example: created at 20:00, now 2 days 5 hours later gives 53
        // hours, minus 4 gives 49. 49 / 24 = 2 with remainder 1, rounded up to 3, so DaysOf7days =
        // 4.
        if (createtime.Hour > 0)
        {
            int kk = 24 - createtime.Hour;
            totalhours = totalhours - kk;
        }
        // Zero or negative remaining hours means still inside the creation day, which is day 1.
        // Otherwise partial days round up, and 1 is added for the creation day itself.
        if (totalhours <= 0)
        {
            DaysOf7days = 1;
        }
        else
        {
            int jj = totalhours / 24;
            if (totalhours - jj * 24 > 0)
            {
                jj++;
            }
            DaysOf7days = 1 + jj;
        }
        // The UI must exist before the fetch chain starts, because the count reply shows
        // m_objTipsBtn, which CreateUI looks up.
        CreateUI();

        // 从服务器查询数据
        initCharaterPetInfo();
    }

    public override void OnUpdate()
    {
        // Pins the center anchor to the origin every frame. ac is found in CreateUI and stays null
        // until then, hence the check.
        if (ac)
        {
            ac.transform.localPosition = Vector3.zero;
        }
        if (current != null)
        {
            current.OnUpdate();
        }
    }

    #endregion
    private GameObject ac = null;
    /// <summary>
    /// Builds the activity list from the ui_scene_huodong prefab. Each entry gets its click handler
    /// and red dot, and entries whose activity is not running are destroyed. Then at most one panel
    /// is opened right away, depending on the flags this state was entered with.
    /// </summary>
    void CreateUI()
    {
        CreateUIRoot("ui_scene_huodong");
        ac = GenericHelper.FindChildByName(mUIRoot, "Anchor_center", true);
        GameObject close = GenericHelper.FindChildByName(mUIRoot, "btn_close", false);
        GenericHelper.NGUIOnClickSound(close, onBtnClose);

        #region 比赛预告
        GameObject huodong4 = GenericHelper.FindChildByName(mUIRoot, "Huodong_Item_4", false);
        GameObject gonggao4 = GenericHelper.FindChildByName(huodong4, "gonggao", false);
        UILabel lab41 = GenericHelper.FindChildWidgetByName<UILabel>(gonggao4, "Label", true);
        UILabel lab42 = GenericHelper.FindChildWidgetByName<UILabel>(gonggao4, "shijian", true);
        _objRedPointMatch4 = GenericHelper.FindChildByName(huodong4, "Redpoint", true);
        lab42.text = BattleStatus.MatchTimeRange;
        // ispointredpoint turns true once the match entry has been clicked, after which its dot
        // stays hidden. Before that the dot follows BattleStatus.IsMatch.
        if (!ispointredpoint)
        {
            _objRedPointMatch4.SetActive(BattleStatus.IsMatch);
        }
        else
        {
            _objRedPointMatch4.SetActive(!ispointredpoint);
        }
        GenericHelper.NGUIOnClickSound(huodong4, onHuodongMatch);
        // Without an active match the entry is removed entirely. DestroyImmediate takes it out at
        // once, before the grid is repositioned at the end of CreateUI.
        if (BattleStatus.IsMatch == false)
        {
            DestroyImmediate(huodong4);
        }
        #endregion

        #region 首冲大礼包
        GameObject huodong0 = GenericHelper.FindChildByName(mUIRoot, "Huodong_Item_0", false);
        GenericHelper.NGUIOnClickSound(huodong0, onHuodongItem0);
        GameObject redpointBuyDiamond = GenericHelper.FindChildByName(huodong0, "Redpoint", true);
        // The first-recharge dot shows only in the one case that needs action: recharged but
        // reward not yet drawn. Not recharged and already drawn both hide it.
        if (BattleStatus.isFirstBuyDiamond == false)
        {
            redpointBuyDiamond.SetActive(false);  
        }
        else if(BattleStatus.hasDrawnFirstBuyReward == false)
        {
            redpointBuyDiamond.SetActive(true); 
        }
        else
        {
            redpointBuyDiamond.SetActive(false);
        }
        
        #endregion
        GameObject title = GenericHelper.FindChildByName(mUIRoot, "title", true);
        titleLabel = GenericHelper.FindChildWidgetByName<UILabel>(title, "Label", true);
        // The parent grid of the first entry is kept so the list can be laid out again after
        // entries are destroyed.
        UIGrid grid = huodong0.transform.GetComponentInParent<UIGrid>();

        GameObject huodong1 = GenericHelper.FindChildByName(mUIRoot, "Huodong_Item_1", false);
        GameObject gonggao1 = GenericHelper.FindChildByName(huodong1, "gonggao", false);
        UILabel lab11 = GenericHelper.FindChildWidgetByName<UILabel>(gonggao1, "Label", true);
        UILabel lab12 = GenericHelper.FindChildWidgetByName<UILabel>(gonggao1, "shijian", true);
        // From day 10 on, the 7-day entry shows its notice and a click only sets the title. Up to
        // day 9 a click fetches the goals, and the dot is set from the cached lists. While those
        // lists are still empty, CheckRedPoint returns 0 and the dot starts hidden.
        if (DaysOf7days > 9)
        {
            gonggao1.SetActive(true);
            GenericHelper.NGUIOnClickSound(huodong1, onHuodongItem1OverDeadline);
        }
        else
        {
            gonggao1.SetActive(false);
            GenericHelper.NGUIOnClickSound(huodong1, onHuodongItem1);
            Set7DayRedpoint();
        }
        GameObject huodong2 = GenericHelper.FindChildByName(mUIRoot, "Huodong_Item_2", false);
        GameObject gonggao2 = GenericHelper.FindChildByName(huodong2, "gonggao", false);
        UILabel lab21 = GenericHelper.FindChildWidgetByName<UILabel>(gonggao2, "Label", true);
        UILabel lab22 = GenericHelper.FindChildWidgetByName<UILabel>(gonggao2, "shijian", true);

        DateTime svrTime = StateLogin.ConvertLongDateTime(GameEntry.m_sServerTime);
        // The sortable "s" format writes year down to second in fixed-width digits, so comparing
        // these strings orders them by time. A Compare result above 0 means now is after the
        // cutoff.
        string strnowtime = svrTime.ToString("s");

        int isover = string.Compare(strnowtime, "2017-02-28T23:59:59");
        int isnotstart = string.Compare(strnowtime, "2017-01-22T23:59:59");
        int isactivityover = string.Compare(strnowtime, "2017-02-28T23:59:59");
        // After the end cutoff the entry is destroyed. In the middle branch it stays, Label shows
        // the not-started or over text, shijian is hidden and no click is bound. Otherwise the
        // deadline text is shown, the click is bound, and the dot lights when
        // CheckActivity2RedPoint finds a complete group-1 set.
        if (isover > 0)
        {
            DestroyImmediate(huodong2);

        }
        else if (isnotstart <= 0 || isactivityover > 0)
        {
            if (lab21 != null)
            {
                lab21.gameObject.SetActive(true);
                if (isnotstart <= 0)
                {
                    lab21.text = StaticString.sActivityNotStart;
                }
                else
                {
                    lab21.text = StaticString.sActivityOver;
                }
            }
            if (lab22 != null)
            {
                lab22.gameObject.SetActive(false);
                lab22.text = string.Empty;
            }
        }
        else
        {
            if (lab21 != null)
            {
                lab21.gameObject.SetActive(false);
                lab21.text = string.Empty;
            }
            if (lab22 != null)
            {
                lab22.gameObject.SetActive(true);
                lab22.text = "截止时间：2017/02/28";
            }
            GenericHelper.NGUIOnClickSound(huodong2, onHuodongItem2);
            GameObject redpointObj2 = GenericHelper.FindChildByName(huodong2, "Redpoint", true);
            redpointObj2.SetActive(false);
            if (CheckActivity2RedPoint())
            {
                redpointObj2.SetActive(true);
            }
        }
        // Same cutoff logic as the entry above. It reuses lab21 and lab22 for this item's labels,
        // and its dot is driven by the group-2 check CheckActivity3RedPoint.
        GameObject huodong3 = GenericHelper.FindChildByName(mUIRoot, "Huodong_Item_3", false);
        GameObject gonggao3 = GenericHelper.FindChildByName(huodong3, "gonggao", false);
        lab21 = GenericHelper.FindChildWidgetByName<UILabel>(gonggao3, "Label", true);
        lab22 = GenericHelper.FindChildWidgetByName<UILabel>(gonggao3, "shijian", true);
        isover = string.Compare(strnowtime, "2017-02-28T23:59:59");
        isnotstart = string.Compare(strnowtime, "2017-01-22T23:59:59");
        isactivityover = string.Compare(strnowtime, "2017-02-28T23:59:59");
        if (isover > 0)
        {
            DestroyImmediate(huodong3);
        }
        else if (isnotstart <= 0 || isactivityover > 0)
        {
            if (lab21 != null)
            {
                lab21.gameObject.SetActive(true);
                if (isnotstart <= 0)
                {
                    lab21.text = StaticString.sActivityNotStart;
                }
                else
                {
                    lab21.text = StaticString.sActivityOver;
                }
            }
            if (lab22 != null)
            {
                lab22.gameObject.SetActive(false);
                lab22.text = string.Empty;
            }
        }
        else
        {
            if (lab21 != null)
            {
                lab21.gameObject.SetActive(false);
                lab21.text = string.Empty;
            }
            if (lab22 != null)
            {
                lab22.gameObject.SetActive(true);
                lab22.text = "截止时间：2017/02/28";
            }
            GenericHelper.NGUIOnClickSound(huodong3, onHuodongItem3);
            GameObject redpointObj3 = GenericHelper.FindChildByName(huodong3, "Redpoint", true);
            redpointObj3.SetActive(false);
            if (CheckActivity3RedPoint())
            {
                redpointObj3.SetActive(true);
            }
        }
        GameObject _7day = GenericHelper.FindChildByName(mUIRoot, "7day", true);

        petPanel = GenericHelper.FindChildByName(_7day, "KuangPanel", true);
        UITexture ut1 = GenericHelper.FindChildWidgetByName<UITexture>(_7day, "1", true);
        UITexture ut2 = GenericHelper.FindChildWidgetByName<UITexture>(_7day, "3", true);
        // Read once here, before on7dayDay starts overwriting tab textures, so the two looks stay
        // available.
        tnormal = ut1.mainTexture;
        tlight = ut2.mainTexture;
        // Picks which panel opens on entry. With toOtherFromFirstCharge set, returning from the
        // store or the pet reward screen reopens the first-recharge pack. With
        // StateMainCity.ShowActivity, the pack opens while its reward is pending; otherwise the
        // 7-day goals are fetched and shown if within day 9. Each flag is cleared when used, so
        // later entries show the plain list.
        if (toOtherFromFirstCharge)
        {
            toOtherFromFirstCharge = false;
            ShowFirstBuyDiamond();
        }
        else if (StateMainCity.ShowActivity)
        {
            StateMainCity.ShowActivity = false;

            if (BattleStatus.isFirstBuyDiamond == false)
            {
                ShowFirstBuyDiamond();
            }
            else
            {
                if (BattleStatus.hasDrawnFirstBuyReward == false)
                {
                    ShowFirstBuyDiamond();
                }
                else
                {
                    if (DaysOf7days <= 9)
                    {
                        getHuodongInfo();   // 连续登陆7天首先从服务器获取数据
                    }                   
                }                
            }
        }
        #region 新春活动
        m_objXinChunPanel = GenericHelper.FindChildByName(mUIRoot, "xinchun", true);
        #endregion

        #region Leon新春送公仔
        m_objCollectWordsPanel = GenericHelper.FindChildByName(mUIRoot, "obbelor", true);
        #endregion

        #region 领取奖励
        // Binds btnget1Sprite to btnget3Sprite to one handler. onGetReward tells them apart by
        // object name and maps them to config positions 0 to 2.
        for (int i = 0; i < 3; i++)
        {
            GameObject btnget = GenericHelper.FindChildByName(m_objXinChunPanel, "btnget" + (i + 1).ToString() + "Sprite", true);
            if (btnget != null)
            {
                GenericHelper.NGUIOnClickSound(btnget, onGetReward);
            }
        }
        #endregion

        #region Leon新春送公仔
        GameObject btnget_ = GenericHelper.FindChildByName(m_objCollectWordsPanel, "btnget", true);
        if (btnget_ != null)
        {
            GenericHelper.NGUIOnClickSound(btnget_, onCollectWords);
        }
        #endregion

        // Repositioning after the DestroyImmediate calls above closes the gaps left by removed
        // entries.
        if (grid != null)
        {
            grid.repositionNow = true;
        }
        #region 领取成功信息
        // The reward popup starts hidden. Its dark backdrop closes it through onBlackSprite, which
        // also refreshes the 7-day state and dots.
        GameObject rewardtipsObj = GenericHelper.FindChildByName(mUIRoot, "GetRewardTips", true);
        rewardtipsObj.SetActive(false);
        GameObject blackspriteObj = GenericHelper.FindChildByName(rewardtipsObj, "BlackSprite", true);
        GenericHelper.NGUIOnClickSound(blackspriteObj, onBlackSprite);
        #endregion

        #region 替补
        // The info panel and its button. The button stays hidden until the count reply reports
        // GetCount above 0 or a prize claim succeeds.
        m_objObbelorInfoPanel = GenericHelper.FindChildByName(mUIRoot, "buickinfo", true);
        m_objTipsBtn = GenericHelper.FindChildByName(mUIRoot, "TipsButton", true);
        GenericHelper.NGUIOnClickSound(m_objTipsBtn, onObbelorInfo);
        m_objTipsBtn.SetActive(false);
        #endregion
    }

    /// <summary>
    /// Lights the 7-day entry dot when CheckRedPoint finds any claimable day. The dot is switched
    /// off first so a stale dot disappears.
    /// </summary>
    private void Set7DayRedpoint()
    {
        GameObject Huodong_Item_1 = GenericHelper.FindChildByName(mUIRoot, "Huodong_Item_1", true);
        GameObject red1 = GenericHelper.FindChildByName(Huodong_Item_1, "Redpoint", true);
        if (red1 != null)
        {
            red1.SetActive(false);
        }
        if (CheckRedPoint() > 0)
        {
            red1.SetActive(true);
        }
    }


    #region UI回调
    /// <summary>
    /// Close works as a back button with three levels. From the info panel it returns to the
    /// collection panel. From any sub-panel it returns to the main list and refreshes the
    /// first-recharge and both seasonal dots. From the main list it leaves the activity state
    /// through ToNull.
    /// </summary>
    private void onBtnClose(GameObject go)
    {
        if (m_objObbelorInfoPanel != null && m_objObbelorInfoPanel.activeSelf)
        {
            if (m_objObbelorInfoPanel != null)
            {
                m_objObbelorInfoPanel.SetActive(false);
            }
            if (m_objCollectWordsPanel != null)
            {
                m_objCollectWordsPanel.SetActive(true);
            }
        }
        else
        {
            titleLabel.text = "活动";
            GameObject _mainObj0 = GenericHelper.FindChildByName(mUIRoot, "main", true);
            if (_mainObj0.activeSelf == false)
            {
                _mainObj0.SetActive(true);
                GameObject _7dayObj0 = GenericHelper.FindChildByName(mUIRoot, "7day", true);
                _7dayObj0.SetActive(false);
                GameObject shouchongObj0 = GenericHelper.FindChildByName(mUIRoot, "shouchong", true);
                shouchongObj0.SetActive(false);
                // Entries may have been destroyed in CreateUI, so each lookup is null-checked
                // before its dot is refreshed.
                GameObject huodong0go = GenericHelper.FindChildByName(mUIRoot, "Huodong_Item_0", false);
                if (huodong0go != null)
                {
                    GameObject red0 = GenericHelper.FindChildByName(huodong0go, "Redpoint", true);
                    if (BattleStatus.isFirstBuyDiamond == false)
                    {
                        red0.SetActive(false);
                    }
                    else
                    {
                        if (BattleStatus.hasDrawnFirstBuyReward == false)
                        {
                            red0.SetActive(true);
                        }
                        else
                        {
                            red0.SetActive(false);
                        }
                    }
                }
                if (m_objXinChunPanel != null)
                {
                    m_objXinChunPanel.SetActive(false);
                    GameObject huodong1go = GenericHelper.FindChildByName(mUIRoot, "Huodong_Item_2", false);
                    if (huodong1go != null)
                    {
                        GameObject red1 = GenericHelper.FindChildByName(huodong1go, "Redpoint", true);
                        red1.SetActive(false);
                        if (CheckActivity2RedPoint())
                        {
                            red1.SetActive(true);
                        }
                    }
                }
                if (m_objCollectWordsPanel != null)
                {
                    m_objCollectWordsPanel.SetActive(false);
                    GameObject huodong1go = GenericHelper.FindChildByName(mUIRoot, "Huodong_Item_3", false);
                    if (huodong1go != null)
                    {
                        GameObject red1 = GenericHelper.FindChildByName(huodong1go, "Redpoint", true);
                        red1.SetActive(false);
                        if (CheckActivity3RedPoint())
                        {
                            red1.SetActive(true);
                        }
                    }
                }
            }
            else
            {
                StateMainCity.share.ToNull();
            }
        }


    }
    private void onBtnClose1(GameObject go)
    {
        StateMainCity.share.ToNull();
    }

    private void onHuodongItem0(GameObject go)
    {
        ShowFirstBuyDiamond();   
    }

    private void onHuodongItem1(GameObject go)
    {
        getHuodongInfo();   // 连续登陆7天
    }

    private void onHuodongItem1OverDeadline(GameObject go)
    {
        titleLabel.text = "7日目标";
    }

    /// <summary>
    /// The seasonal panel relies on the fetched pet list, so it opens through a coroutine that
    /// waits for that list.
    /// </summary>
    private void onHuodongItem2(GameObject go)
    {
        StartCoroutine(ShowXinChunPanelInfo());
    }

    private void onHuodongItem3(GameObject go)
    {
        StartCoroutine(ShowCollectWordsPanelInfo());   // Leon新春送公仔
    }

    /// <summary>
    /// Set when the match entry is clicked. From then on CreateUI keeps the match dot hidden for
    /// the rest of this instance's life.
    /// </summary>
    private bool ispointredpoint = false;

    private GameObject _objRedPointMatch4;

    private void onHuodongMatch(GameObject go)
    {
        ispointredpoint = true;
        StateMatchNotice.isFromHuodong = true;
        StateMainCity.share.ToMatchNotice();
    }

    #endregion

    #region 连续登陆http
    private bool blnshowH = false;
    /// <summary>
    /// Clears all seven lists first, so a repeated fetch rebuilds them instead of appending
    /// duplicates. show chooses between opening the 7-day panel and only refreshing the shared red
    /// dot when the reply arrives. Without a session nothing is sent and the lists stay empty.
    /// </summary>
    public void getHuodongInfo(bool show = true)
    {
        for (int i = 1; i <= 7; i++)
        {
            m_7dayInfoDict[i].Clear();
        }
        blnshowH = show;
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            // The session goes in as the Cookie header, and the post-increment advances NetSeqID
            // once per request sent.
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            byte[] postData = null;
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_sGetHuodongInfo;
            // The coroutine is created here but does not run until started. Its first step reads
            // the live request from HttpHandler.instance.currentWWW.
            HttpHandler.instance.Send(m_wwwGetHuodongInfo, url, postData, headers, GetHuodongInfoToServer());
        }
        else
        {
            Debug.LogWarning("StateQuest no session!");
        }

    }

    /// <summary>
    /// Copies blnshowH on its first step, so a later getHuodongInfo call with a different flag does
    /// not change how this reply is shown.
    /// </summary>
    private IEnumerator GetHuodongInfoToServer()
    {
        bool show = blnshowH;
        m_wwwGetHuodongInfo = HttpHandler.instance.currentWWW;
        yield return m_wwwGetHuodongInfo;
        if (m_wwwGetHuodongInfo.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetHuodongInfo.error);
        }
        else if (m_wwwGetHuodongInfo.isDone && m_wwwGetHuodongInfo.text != null)
        {
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(m_wwwGetHuodongInfo.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            // rt 0 means success. Any other value leaves the cleared lists empty and changes no
            // UI.
            int nResult = (int)jd["rt"];
            if (nResult == 0)
            {
                bool bHaveNewReward = false;
                LitJson.JsonData[] jDataArray = new LitJson.JsonData[jd["Missions"].Count];
                for (int i = 0; i < jd["Missions"].Count; ++i)
                {
                    jDataArray[i] = jd["Missions"][i];
                    DailyTaskInfo info = new DailyTaskInfo();
                    info.DailyConfig = ConfigInfoManager.CfgInfoMgr.GetDailyTaskByID((int)jDataArray[i]["MissionID"]);
                    info.DailyTaskState = (DailyTaskInfo.DAILY_TASK_STATE)((int)jDataArray[i]["State"]);
                    info.DailyTaskSchedule = (int)jDataArray[i]["Schedule"];
                    // Only missions whose config typeid is 2 belong to the 7-day goals. Their
                    // config day picks the list, so it must be one of the keys 1 to 7 created in
                    // Awake.
                    if (info.DailyConfig.typeid == 2)
                    {
                        m_7dayInfoDict[info.DailyConfig.day].Add(info);
                        if (info.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED)
                        {
                            bHaveNewReward = true;
                        }
                    }
                }
                // Sorting by DailyTaskID makes element 0 the lowest-ID task of each day. Init7day,
                // on7dayDay and CheckRedPoint use it for the day's claimed state, name and
                // rewards.
                for (int i = 1; i <= 7; i++)
                {
                    m_7dayInfoDict[i].Sort(delegate(DailyTaskInfo x, DailyTaskInfo y)
                    {
                        return x.DailyConfig.DailyTaskID.CompareTo(y.DailyConfig.DailyTaskID);
                    });
                }
                // With show, the main list is hidden and the 7day panel is shown and filled by
                // Init7day. Otherwise only the shared activity dot is recomputed.
                if (show)
                {
                    GameObject main = GenericHelper.FindChildByName(mUIRoot, "main", true);
                    main.SetActive(false);
                    GameObject _7day = GenericHelper.FindChildByName(mUIRoot, "7day", true);
                    _7day.SetActive(true);
                    Init7day();
                }
                else
                {
                    StateCommon.share.SetHuodongRedpoint();
                }
            }
        }
    }
    #endregion
    #region 加减
    /// <summary>
    /// Returns the first claimable day from 1 to 7. A day qualifies when its first task is not
    /// marked claimed, every task is DTS_COMPLETED, and it is not later than DaysOf7days. Returns 0
    /// when no day qualifies or the dictionary is not fully set up; empty lists are skipped.
    /// Example: day 1 claimed and day 2 all completed gives 0 with DaysOf7days 1, because day 2 is
    /// too late, but 2 with DaysOf7days 3.
    /// </summary>
    public int CheckRedPoint()
    {
        if (m_7dayInfoDict.Count != 7)
        {
            return 0;
        }
        for (int i = 1; i <= 7; i++)
        {
            List<DailyTaskInfo> l = m_7dayInfoDict[i];
            if (l.Count == 0)
            {
                continue;
            }
            bool bcomplete = true;
            if (l[0].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
            {
                bcomplete = false;
            }
            else
            {
                for (int j = 0; j < l.Count; j++)
                {
                    if (l[j].DailyTaskState != DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED)
                    {
                        bcomplete = false;
                        break;
                    }
                }
            }
            if (bcomplete && i <= DaysOf7days)
            {
                return i;
            }
        }
        return 0;
    }
    #endregion

    #region 初始化 加减

    /// <summary>
    /// Refreshes the seven tabs and opens the first unclaimed day. Each tab shows a check sprite
    /// once its first task is claimed, else the task image. A tab's dot lights only for the single
    /// day CheckRedPoint returns, so at most one tab has a dot. Element 0 of every day is read, so
    /// each day must hold at least one task.
    /// </summary>
    private void Init7day()
    {
        titleLabel.text = "7日目标";
        GameObject _7dayObj = GenericHelper.FindChildByName(mUIRoot, "7day", true);
        GameObject btn1 = GenericHelper.FindChildByName(_7dayObj, "btn_1", true);
        GenericHelper.NGUIOnClickSound(btn1, on7dayBtn1);
        // "gouxuan" replaces the task image once the day's reward has been taken. The same pattern
        // repeats for tabs 2 to 7 below.
        if (m_7dayInfoDict[1][0].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
        {
            btn1.GetComponent<UISprite>().spriteName = "gouxuan";
        }
        else
        {
            btn1.GetComponent<UISprite>().spriteName = m_7dayInfoDict[1][0].DailyConfig.DailyTaskImg;
        }
        GameObject red1 = GenericHelper.FindChildByName(btn1.transform.parent.gameObject, "Redpoint", true);
        red1.SetActive(false);
        if(CheckRedPoint() == 1)
        {
            red1.SetActive(true);
        }


        GameObject btn2 = GenericHelper.FindChildByName(_7dayObj, "btn_2", true);
        GenericHelper.NGUIOnClickSound(btn2, on7dayBtn2);
        if (m_7dayInfoDict[2][0].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
        {
            btn2.GetComponent<UISprite>().spriteName = "gouxuan";
        }
        else
        {
            btn2.GetComponent<UISprite>().spriteName = m_7dayInfoDict[2][0].DailyConfig.DailyTaskImg;
        }
        GameObject red2 = GenericHelper.FindChildByName(btn2.transform.parent.gameObject, "Redpoint", true);
        red2.SetActive(false);
        if (CheckRedPoint() == 2)
        {
            red2.SetActive(true);
        }

        GameObject btn3 = GenericHelper.FindChildByName(_7dayObj, "btn_3", true);
        GenericHelper.NGUIOnClickSound(btn3, on7dayBtn3);
        if (m_7dayInfoDict[3][0].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
        {
            btn3.GetComponent<UISprite>().spriteName = "gouxuan";
        }
        else
        {
            btn3.GetComponent<UISprite>().spriteName = m_7dayInfoDict[3][0].DailyConfig.DailyTaskImg;
        }
        GameObject red3 = GenericHelper.FindChildByName(btn3.transform.parent.gameObject, "Redpoint", true);
        red3.SetActive(false);
        if (CheckRedPoint() == 3)
        {
            red3.SetActive(true);
        }

        GameObject btn4 = GenericHelper.FindChildByName(_7dayObj, "btn_4", true);
        GenericHelper.NGUIOnClickSound(btn4, on7dayBtn4);
        if (m_7dayInfoDict[4][0].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
        {
            btn4.GetComponent<UISprite>().spriteName = "gouxuan";
        }
        else
        {
            btn4.GetComponent<UISprite>().spriteName = m_7dayInfoDict[4][0].DailyConfig.DailyTaskImg;
        }
        GameObject red4 = GenericHelper.FindChildByName(btn4.transform.parent.gameObject, "Redpoint", true);
        red4.SetActive(false);
        if (CheckRedPoint() == 4)
        {
            red4.SetActive(true);
        }

        GameObject btn5 = GenericHelper.FindChildByName(_7dayObj, "btn_5", true);
        GenericHelper.NGUIOnClickSound(btn5, on7dayBtn5);
        if (m_7dayInfoDict[5][0].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
        {
            btn5.GetComponent<UISprite>().spriteName = "gouxuan";
        }
        else
        {
            btn5.GetComponent<UISprite>().spriteName = m_7dayInfoDict[5][0].DailyConfig.DailyTaskImg;
        }
        GameObject red5 = GenericHelper.FindChildByName(btn5.transform.parent.gameObject, "Redpoint", true);
        red5.SetActive(false);
        if (CheckRedPoint() == 5)
        {
            red5.SetActive(true);
        }

        GameObject btn6 = GenericHelper.FindChildByName(_7dayObj, "btn_6", true);
        GenericHelper.NGUIOnClickSound(btn6, on7dayBtn6);
        if (m_7dayInfoDict[6][0].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
        {
            btn6.GetComponent<UISprite>().spriteName = "gouxuan";
        }
        else
        {
            btn6.GetComponent<UISprite>().spriteName = m_7dayInfoDict[6][0].DailyConfig.DailyTaskImg;
        }
        GameObject red6 = GenericHelper.FindChildByName(btn6.transform.parent.gameObject, "Redpoint", true);
        red6.SetActive(false);
        if (CheckRedPoint() == 6)
        {
            red6.SetActive(true);
        }

        GameObject btn7 = GenericHelper.FindChildByName(_7dayObj, "btn_7", true);
        GenericHelper.NGUIOnClickSound(btn7, on7dayBtn7);
        if (m_7dayInfoDict[7][0].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
        {
            btn7.GetComponent<UISprite>().spriteName = "gouxuan";
        }
        else
        {
            btn7.GetComponent<UISprite>().spriteName = m_7dayInfoDict[7][0].DailyConfig.DailyTaskImg;
        }
        GameObject red7 = GenericHelper.FindChildByName(btn7.transform.parent.gameObject, "Redpoint", true);
        red7.SetActive(false);
        if (CheckRedPoint() == 7)
        {
            red7.SetActive(true);
        }

        // The claim button is bound once here. The day it acts on is curday, which on7dayDay sets.
        GameObject btnget = GenericHelper.FindChildByName(_7dayObj, "btnget", true);
        GenericHelper.NGUIOnClickSound(btnget, on7dayBtnget);
        //任务完成状态


        int shoudshowday = 1;
        // Opens on the first day whose first task is unclaimed, keeping the default 1 if all seven
        // are claimed. Example: days 1 and 2 claimed gives day 3.
        for (int i = 1; i <= 7; i++)
        {
            if (m_7dayInfoDict[i][0].DailyTaskState != DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
            {
                shoudshowday = i;
                break;
            }
        }
        GameObject panel = GenericHelper.FindChildByName(mUIRoot, "KuangPanel", true);

        on7dayDay(shoudshowday);

    }
    private void on7dayBtn1(GameObject go)
    {
        on7dayDay(1);
    }
    private void on7dayBtn2(GameObject go)
    {
        on7dayDay(2);
    }
    private void on7dayBtn3(GameObject go)
    {
        on7dayDay(3);
    }
    private void on7dayBtn4(GameObject go)
    {
        on7dayDay(4);
    }
    private void on7dayBtn5(GameObject go)
    {
        on7dayDay(5);
    }
    private void on7dayBtn6(GameObject go)
    {
        on7dayDay(6);
    }
    private void on7dayBtn7(GameObject go)
    {
        on7dayDay(7);
    }
    /// <summary>
    /// Locks day switching while a 7-day claim is in flight, so curday, which the reply and popup
    /// handlers read, cannot change under them.
    /// </summary>
    private bool nochangeday = false;
    /// <summary>
    /// Whether every shown task of curday has reached its target. on7dayDay recomputes it and
    /// on7dayBtnget checks it.
    /// </summary>
    private bool istaskcomplete = true;
    /// <summary>
    /// The selected day, 0 until on7dayDay first succeeds. on7dayBtnget ignores clicks while it is
    /// 0.
    /// </summary>
    private int curday = 0;
    private UILabel btnGet;
    /// <summary>
    /// Shows one day's tasks, progress, claim button state and rewards, and makes that day curday.
    /// It does nothing while a claim is in flight or when the day has no tasks. Up to three tasks
    /// are shown in mb1 to mb3; a fourth or later task is neither displayed nor counted in
    /// istaskcomplete.
    /// </summary>
    private void on7dayDay(int day)
    {
        if (nochangeday)
        {
            return;
        }
        List<DailyTaskInfo> l = m_7dayInfoDict[day];
        if (l.Count == 0)
        {
            return;
        }
        curday = day;
        GameObject _7dayObj = GenericHelper.FindChildByName(mUIRoot, "7day", true);
        List<UITexture> tlist = new List<UITexture>();
        UITexture ut = GenericHelper.FindChildWidgetByName<UITexture>(_7dayObj, "1", true);
        tlist.Add(ut);
        ut = GenericHelper.FindChildWidgetByName<UITexture>(_7dayObj, "2", true);
        tlist.Add(ut);
        ut = GenericHelper.FindChildWidgetByName<UITexture>(_7dayObj, "3", true);
        tlist.Add(ut);
        ut = GenericHelper.FindChildWidgetByName<UITexture>(_7dayObj, "4", true);
        tlist.Add(ut);
        ut = GenericHelper.FindChildWidgetByName<UITexture>(_7dayObj, "5", true);
        tlist.Add(ut);
        ut = GenericHelper.FindChildWidgetByName<UITexture>(_7dayObj, "6", true);
        tlist.Add(ut);
        ut = GenericHelper.FindChildWidgetByName<UITexture>(_7dayObj, "7", true);
        tlist.Add(ut);
        // All seven tabs get the normal texture first, then the chosen one gets the highlight. The
        // day number minus 1 is the list index.
        for (int i = 0; i < 7; i++)
        {
            tlist[i].mainTexture = tnormal;
        }
        tlist[day - 1].mainTexture = tlight;
        UILabel ltext = GenericHelper.FindChildWidgetByName<UILabel>(_7dayObj, "task_title", true);
        ltext.text = l[0].DailyConfig.DailyTaskName;
        //获取每个任务的Label

        string stext = string.Empty;
        istaskcomplete = true;
        UILabel lab1 = GenericHelper.FindChildWidgetByName<UILabel>(_7dayObj, "mb1", true);
        UILabel shuzi1 = GenericHelper.FindChildWidgetByName<UILabel>(lab1.gameObject, "shuzi", true);
        // The target is DailyTaskParam1, except type 11 tasks, whose target is 1. Schedule at or
        // above the target shows the completed text. Below it, progress is shown and
        // istaskcomplete becomes false; for example schedule 3 against a target of 5 shows 3/5.
        int ptr1 = l[0].DailyConfig.DailyTaskParam1;

        if (l[0].DailyConfig.DailyTaskType == 11)
        {
            ptr1 = 1;
        }
        if (l[0].DailyTaskSchedule >= ptr1)
        {
            stext = StaticString.s7daycompleted;
        }
        else
        {
            istaskcomplete = false;
            stext = l[0].DailyTaskSchedule.ToString() + "/" + ptr1.ToString();
        }
        lab1.text = l[0].DailyConfig.DailyTaskDes;
        shuzi1.text = stext;

        UILabel lab2 = GenericHelper.FindChildWidgetByName<UILabel>(_7dayObj, "mb2", true);
        UILabel shuzi2 = GenericHelper.FindChildWidgetByName<UILabel>(lab2.gameObject, "shuzi", true);
        if (l.Count > 1)
        {
            lab2.gameObject.SetActive(true);
            int ptr2 = l[1].DailyConfig.DailyTaskParam1;
            if (l[1].DailyConfig.DailyTaskType == 11)
            {
                ptr2 = 1;
            }
            if (l[1].DailyTaskSchedule >= ptr2)
            {
                stext = StaticString.s7daycompleted;
            }
            else
            {
                istaskcomplete = false;
                stext = l[1].DailyTaskSchedule.ToString() + "/" + ptr2.ToString();
            }
            lab2.text = l[1].DailyConfig.DailyTaskDes;
            shuzi2.text = stext;
        }
        else
        {
            lab2.gameObject.SetActive(false);
        }

        UILabel lab3 = GenericHelper.FindChildWidgetByName<UILabel>(_7dayObj, "mb3", true);
        UILabel shuzi3 = GenericHelper.FindChildWidgetByName<UILabel>(lab3.gameObject, "shuzi", true);
        if (l.Count > 2)
        {
            lab3.gameObject.SetActive(true);
            int ptr3 = l[2].DailyConfig.DailyTaskParam1;
            if (l[2].DailyConfig.DailyTaskType == 11)
            {
                ptr3 = 1;
            }
            if (l[2].DailyTaskSchedule >= ptr3)
            {
                stext = StaticString.s7daycompleted;
            }
            else
            {
                istaskcomplete = false;
                stext = l[2].DailyTaskSchedule.ToString() + "/" + ptr3.ToString();
            }
            lab3.text = l[2].DailyConfig.DailyTaskDes;
            shuzi3.text = stext;
        }
        else
        {
            lab3.gameObject.SetActive(false);
        }
        //获取领取按钮
        GameObject btnget = GenericHelper.FindChildByName(_7dayObj, "btnget", true);
        UISprite dailyimg = btnget.GetComponent<UISprite>();
        UILabel labelget = GenericHelper.FindChildWidgetByName<UILabel>(btnget, "Label", true);
        // The button starts normal with its effect on. It greys for unfinished tasks, greys with
        // the claimed text after a claim, and also greys for days later than DaysOf7days.
        labelget.text = StaticString.s7dayget;
        GameObject eff = GenericHelper.FindChildByName(btnget, "fx_label", true);
        eff.SetActive(true);
        dailyimg.SetNormal();
        if (istaskcomplete == false)
        {
            dailyimg.SetGrey();
            eff.SetActive(false);
        }
        else if (l[0].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
        {
            dailyimg.SetGrey();
            labelget.text = StaticString.s7daygeted;
            eff.SetActive(false);
        }

        if (DaysOf7days < curday)
        {
            dailyimg.SetGrey();
            eff.SetActive(false);
        }

        #region 奖励物品

        // Rewards fill Item1 to Item3 in order: money, jewels, then config items, each item with
        // amount 1. Items past slot 3 are dropped and unused slots hidden. Only the first task's
        // config supplies rewards. Example: money plus two items puts money in Item1 and the items
        // in Item2 and Item3.
        int itemindex = 1;
        if (l[0].DailyConfig.DailyTaskMoney > 0)
        {
            GameObject itemobj1 = GenericHelper.FindChildByName(_7dayObj, "Item" + itemindex, true);
            InitItem(itemobj1, 1, 0, l[0].DailyConfig.DailyTaskMoney);
            itemindex++;
        }
        if (l[0].DailyConfig.DailyTaskJewel > 0)
        {
            GameObject itemobj2 = GenericHelper.FindChildByName(_7dayObj, "Item" + itemindex, true);
            InitItem(itemobj2, 2, 0, l[0].DailyConfig.DailyTaskJewel);
            itemindex++;
        }

        for (int i = 0; i < l[0].DailyConfig.items.Count; i++)
        {
            GameObject itemobj3 = GenericHelper.FindChildByName(_7dayObj, "Item" + itemindex, true);
            InitItem(itemobj3, 3, l[0].DailyConfig.items[i], 1);
            itemindex++;
            if (itemindex > 3)
            {
                break;
            }
        }
        for (int i = itemindex; i <= 3; i++)
        {
            GameObject itemobj3 = GenericHelper.FindChildByName(_7dayObj, "Item" + i, true);
            itemobj3.SetActive(false);
        }

        #endregion

    }

    /// <summary>
    /// Fills one reward slot. Types 1 and 2 use fixed sprites from the shop icon atlas. Type 3
    /// picks the atlas and marker children by id range and gets its sprite from
    /// GetTemplateSpriteName. The Amount label is hidden when amount is 1. IDs from 40000 to 49999
    /// and 60000 up keep the slot's current atlas and get an empty sprite name.
    /// </summary>
    private void InitItem(GameObject item, int type, int id, int amount)
    {
        GameObject _7dayObj = GenericHelper.FindChildByName(mUIRoot, "7day", true);
        item.SetActive(true);
        UISprite frame = GenericHelper.FindChildWidgetByName<UISprite>(item, "HeadSprite", true);
        UILabel nums = GenericHelper.FindChildWidgetByName<UILabel>(item, "Amount", true);
        if (amount == 1)
        {
            nums.gameObject.SetActive(false);
        }
        else
        {
            nums.gameObject.SetActive(true);
            nums.text = amount.ToString();
        }
        if (type == 1)//金钱
        {
            frame.atlas = UIAltasManager.Share.image_shopIcon;
            frame.spriteName = "item_fushi";
        }
        else if (type == 2)//钻石
        {
            frame.atlas = UIAltasManager.Share.image_shopIcon;
            frame.spriteName = "item_shuijin";
        }
        else
        {
            GameObject guangque = GenericHelper.FindChildByName(item, "juese", true);
            GameObject guanghuan = GenericHelper.FindChildByName(item, "guanghuan", true);
            GameObject guiji = GenericHelper.FindChildByName(item, "guiji", true);
            GameObject zidan = GenericHelper.FindChildByName(item, "zidan", true);
            // IDs 10000 to 19999 use the pet atlas, show only the juese marker, and make the slot
            // open the preview for that id. The lambda captures id, so each slot keeps its own.
            if (id >= 10000 && id < 20000)
            {
                frame.atlas = UIAltasManager.Share.image_pet;
                if (guangque)
                {
                    guangque.SetActive(true);
                }
                if (guanghuan)
                {
                    guanghuan.SetActive(false);
                }
                if (guiji)
                {
                    guiji.SetActive(false);
                }
                if (zidan)
                {
                    zidan.SetActive(false);
                }
                GenericHelper.NGUIOnClickSound(item, (GameObject tem) => {
                    ShowPetPanel(id);
                });
            }
            else if (id >= 20000 && id < 30000)
            {
                frame.atlas = UIAltasManager.Share.image_head;
            }
            else if (id >= 30000 && id < 40000)
            {
                frame.atlas = UIAltasManager.Share.image_frame;
            }
            else if (id >= 50000 && id < 60000)
            {
                frame.atlas = UIAltasManager.Share.image_shopIcon;
            }
            else if (id < 10000)
            {
                frame.atlas = UIAltasManager.Share.image_shopIcon;
                // Below 10000 the thousands range selects one marker child: 1000s guanghuan, 2000s
                // guiji, 3000s zidan. Other IDs below 10000 leave the markers as they were.
                if (id >= 1000 && id < 2000)
                {
                    if (guangque)
                    {
                        guangque.SetActive(false);
                    }
                    if (guanghuan)
                    {
                        guanghuan.SetActive(true);
                    }
                    if (guiji)
                    {
                        guiji.SetActive(false);
                    }
                    if (zidan)
                    {
                        zidan.SetActive(false);
                    }
                }
                else if (id >= 2000 && id < 3000)
                {
                    if (guangque)
                    {
                        guangque.SetActive(false);
                    }
                    if (guanghuan)
                    {
                        guanghuan.SetActive(false);
                    }
                    if (guiji)
                    {
                        guiji.SetActive(true);
                    }
                    if (zidan)
                    {
                        zidan.SetActive(false);
                    }
                }
                else if (id >= 3000 && id < 4000)
                {
                    if (guangque)
                    {
                        guangque.SetActive(false);
                    }
                    if (guanghuan)
                    {
                        guanghuan.SetActive(false);
                    }
                    if (guiji)
                    {
                        guiji.SetActive(false);
                    }
                    if (zidan)
                    {
                        zidan.SetActive(true);
                    }
                }
            }
            frame.spriteName = GetTemplateSpriteName(id);
        }
    }
    /// <summary>
    /// Opens the preview panel found in CreateUI with the pet's model and name; clicking its
    /// Texture hides it again. changePetModel replaces any model it already made, including the
    /// first-recharge one.
    /// </summary>
    private void ShowPetPanel(int id)
    {
        petPanel.SetActive(true);
        changePetModel(id, petPanel);
        GameObject texture = GenericHelper.FindChildByName(petPanel, "Texture", true);
        GenericHelper.NGUIOnClickSound(texture, HidePetPanel);
        UILabel lbName = GenericHelper.FindChildWidgetByName<UILabel>(petPanel, "Label", true);
        lbName.text = ConfigInfoManager.CfgInfoMgr.GetPetName(id);
        
    }

    void HidePetPanel(GameObject go)
    {
        petPanel.SetActive(false);
    }

    /// <summary>
    /// Atlas for a reward ID, using the same ranges as InitItem. Any ID outside the pet, head and
    /// frame ranges falls back to the shop icon atlas.
    /// </summary>
    private UIAtlas getTemplateAtlasName(int nID)
    {
        if (nID >= 10000 && nID < 20000)
        {
            return UIAltasManager.Share.image_pet;
        }
        else if (nID >= 20000 && nID < 30000)
        {
            return UIAltasManager.Share.image_head;
        }
        else if (nID >= 30000 && nID < 40000)
        {
            return UIAltasManager.Share.image_frame;
        }
        else if (nID >= 50000 && nID < 60000)
        {
            return UIAltasManager.Share.image_shopIcon;
        }
        return UIAltasManager.Share.image_shopIcon;
    }
    /// <summary>
    /// Sprite name for a reward ID, empty when no range matches or the lookup finds nothing.
    /// Pet-range IDs fall back to the skin icon when the pet icon is empty. IDs below 10000 use the
    /// item config icon when that config exists.
    /// </summary>
    private string GetTemplateSpriteName(int id)
    {
        string spriteName = string.Empty;

        if (id >= 10000 && id < 20000)
        {
            spriteName = ConfigInfoManager.CfgInfoMgr.GetPetIcon(id);
            if (spriteName == string.Empty)
            {
                spriteName = ConfigInfoManager.CfgInfoMgr.GetSkinIconName(id);
            }
        }
        else if (id >= 20000 && id < 30000)
        {
            spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(id);
        }
        else if (id >= 30000 && id < 40000)
        {
            spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(id);
        }
        else if (id >= 50000 && id < 60000)
        {
            spriteName = ConfigInfoManager.CfgInfoMgr.GetExpendItemIconName(id);
        }
        else if (id < 10000)
        {
            ItemConfig itemconfig = ConfigInfoManager.CfgInfoMgr.GetItemConfig(id);
            if (itemconfig != null)
                spriteName = itemconfig.Icon;
        }
        return spriteName;
    }
    /// <summary>
    /// Checks run in order: nothing selected, a day not reached yet (tip), unfinished tasks (tip),
    /// already claimed (silent). Only after all pass is day switching locked and the claim sent.
    /// </summary>
    private void on7dayBtnget(GameObject go)
    {
        if (curday == 0)
        {
            return;
        }
        if (DaysOf7days < curday)
        {
            TipsBox.Create(StaticString.s7daytimeless, 2f);
            return;
        }
        if (istaskcomplete == false)
        {
            TipsBox.Create(StaticString.s7daynocomplete, 2f);
            return;
        }
        if (m_7dayInfoDict[curday][0].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
        {
            return;
        }
        nochangeday = true;
        get7DayReward(curday);
    }
    #endregion

    #region 领取奖励
    /// <summary>
    /// Posts the day number as day=N in a UTF-8 body.
    /// </summary>
    private void get7DayReward(int day)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string sdata = "day=" + day.ToString();
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(sdata);

            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_s7DayGetReward;
            HttpHandler.instance.Send(m_www7DayGetReward, url, postData, headers, Get7DayGetRewardToServer());
        }
    }

    /// <summary>
    /// On rt 0 the reward from curday's first task config is added to the local coin and diamond
    /// totals; nothing is read back from the reply. Each amount is reported through OnReward, and
    /// the shared top bar and the reward popup are updated. The day is marked claimed only when the
    /// popup is dismissed in onBlackSprite.
    /// </summary>
    private IEnumerator Get7DayGetRewardToServer()
    {
        m_www7DayGetReward = HttpHandler.instance.currentWWW;
        yield return m_www7DayGetReward;

        #region 检查是否登录
        if (m_www7DayGetReward.error != null)
        {
            nochangeday = false;
            Debug.LogWarning("fail to request: " + m_www7DayGetReward.error);
            yield break;
        }

        if (m_www7DayGetReward.isDone == false)
        {
            yield break;
        }

        if (m_www7DayGetReward.text == null)
        {
            nochangeday = false;
            yield break;
        }

        LitJson.JsonData jd = LitJson.JsonMapper.ToObject(m_www7DayGetReward.text);
        if (GameEntry.CheckLoginAnotherPlace(jd))
            yield break;
        #endregion

        int nResult = (int)jd["rt"];

        if (nResult == 0)
        {
            DailyTaskConfig config = m_7dayInfoDict[curday][0].DailyConfig;
            int nGetCoin = config.DailyTaskMoney;
            int nGetDiamond = config.DailyTaskJewel;
            TDGAVirtualCurrency.OnReward(nGetCoin, StaticString.QuestGetCoin);
            TDGAVirtualCurrency.OnReward(nGetDiamond, StaticString.QuestGetDiamond);
            BattleStatus.mSelfCharacterBaseInfo.m_nCoin = BattleStatus.mSelfCharacterBaseInfo.m_nCoin + nGetCoin;
            BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = BattleStatus.mSelfCharacterBaseInfo.m_nDiamond + nGetDiamond;
            StateCommon.share.UpdateCoinAndDimond();
            ShowRewardTips();
            AudioManager.AudioMgr.PlaySoundEffect("sound_002");
        }
        // Unlocks day switching whatever rt was, so a refused claim lets the player change days
        // again.
        nochangeday = false;
    }

    /// <summary>
    /// Same slot layout as the reward area in on7dayDay, applied to the popup's Item1 to Item3 for
    /// curday.
    /// </summary>
    private void ShowRewardTips()
    {
        GameObject _GetRewardTipsObj = GenericHelper.FindChildByName(mUIRoot, "GetRewardTips", true);
        _GetRewardTipsObj.SetActive(true);
        List<DailyTaskInfo> l = m_7dayInfoDict[curday];

        int itemindex = 1;
        if (l[0].DailyConfig.DailyTaskMoney > 0)
        {
            GameObject itemobj1 = GenericHelper.FindChildByName(_GetRewardTipsObj, "Item" + itemindex, true);
            InitItem(itemobj1, 1, 0, l[0].DailyConfig.DailyTaskMoney);
            itemindex++;
        }
        if (l[0].DailyConfig.DailyTaskJewel > 0)
        {
            GameObject itemobj2 = GenericHelper.FindChildByName(_GetRewardTipsObj, "Item" + itemindex, true);
            InitItem(itemobj2, 2, 0, l[0].DailyConfig.DailyTaskJewel);
            itemindex++;
        }
        for (int i = 0; i < l[0].DailyConfig.items.Count; i++)
        {
            GameObject itemobj3 = GenericHelper.FindChildByName(_GetRewardTipsObj, "Item" + itemindex, true);
            InitItem(itemobj3, 3, l[0].DailyConfig.items[i], 1);
            itemindex++;
            if (itemindex > 3)
            {
                break;
            }
        }
        for (int i = itemindex; i <= 3; i++)
        {
            GameObject itemobj3 = GenericHelper.FindChildByName(_GetRewardTipsObj, "Item" + i, true);
            itemobj3.SetActive(false);
        }
    }

    /// <summary>
    /// Dismissing the popup while the 7-day panel is open marks curday's first task claimed locally
    /// and redraws the tabs. That element-0 state is what makes CheckRedPoint and Init7day treat
    /// the day as done. The list entry dot and the shared activity dot are then refreshed.
    /// </summary>
    private void onBlackSprite(GameObject go)
    {
        GameObject _GetRewardTipsObj = GenericHelper.FindChildByName(mUIRoot, "GetRewardTips", true);
        _GetRewardTipsObj.SetActive(false);
        GameObject _Season7Day = GenericHelper.FindChildByName(mUIRoot, "7day", true);
        if (_Season7Day != null && _Season7Day.activeSelf)
        {
            m_7dayInfoDict[curday][0].DailyTaskState = DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD;
            Init7day();
        }
        Set7DayRedpoint();
        StateCommon.share.SetHuodongRedpoint();
    }

    #endregion

    #region 首充大礼包

    /// <summary>
    /// Static so it survives leaving this state. It is set before going to the store or the pet
    /// reward screen, and CreateUI consumes it to reopen the first-recharge pack on return.
    /// </summary>
    public static bool toOtherFromFirstCharge = false;
    /// <summary>
    /// Shows the first-recharge pack. The button reads recharge, claim or claimed from the two
    /// BattleStatus flags, and its Label sprite greys in the claimed case. Only the first entry of
    /// m_FirstChargeConfig supplies the pet, gold and diamond shown. With no entries, the pet id
    /// and both amounts stay 0 and no model is built.
    /// </summary>
    private void ShowFirstBuyDiamond()
    {
        GameObject _mainObj = GenericHelper.FindChildByName(mUIRoot, "main", true);
        _mainObj.SetActive(false);
        GameObject shouchongObj = GenericHelper.FindChildByName(mUIRoot, "shouchong", true);
        shouchongObj.SetActive(true);
        titleLabel.text = "首充大礼包";
        btnGet = GenericHelper.FindChildWidgetByName<UILabel>(shouchongObj, "btnget", true);
        if (BattleStatus.isFirstBuyDiamond == false)
        {
            btnGet.text = "充值";
        }
        else
        {
            if (BattleStatus.hasDrawnFirstBuyReward == false)
            {
                btnGet.text = "领取";
            }
            else
            {
                btnGet.text = "已领取";
                UISprite btnLogo = GenericHelper.FindChildWidgetByName<UISprite>(btnGet.gameObject, "Label", true);
                btnLogo.SetGrey();
            }
        }

        GenericHelper.NGUIOnClickSound(btnGet.gameObject, OnDrawFirstChargeReward);
        
        int nPetid = 0;
        int nGold = 0;
        int nDiamond = 0;
        // foreach with break takes just the first entry in the dictionary's enumeration order.
        foreach (KeyValuePair<int, FirstChangeConfig> kp in ConfigInfoManager.CfgInfoMgr.m_FirstChargeConfig)
        {
            nPetid = kp.Value.item[0];
            nGold = kp.Value.gold;
            nDiamond = kp.Value.diamond;
            changePetModel(nPetid, shouchongObj);
            break;
        }

        //改对应图片
        UILabel lbName;
        UILabel lbAmount;
        UISprite spIcon;
        GameObject shouchongObj1 = GenericHelper.FindChildByName(shouchongObj, "Item1", true);
        spIcon = GenericHelper.FindChildWidgetByName<UISprite>(shouchongObj1, "HeadSprite", true);

        lbName = GenericHelper.FindChildWidgetByName<UILabel>(shouchongObj1, "name", true);
        string spriteName = ConfigInfoManager.CfgInfoMgr.GetPetIcon(nPetid);
        string petName = ConfigInfoManager.CfgInfoMgr.GetPetName(nPetid);
        if (spriteName != string.Empty)
        {
            spIcon.spriteName = spriteName;
        }
        lbName.text = petName;

        GameObject shouchongObj2 = GenericHelper.FindChildByName(shouchongObj, "Item2", true);
        spIcon = GenericHelper.FindChildWidgetByName<UISprite>(shouchongObj2, "HeadSprite", true);
        lbAmount = GenericHelper.FindChildWidgetByName<UILabel>(shouchongObj2, "Amount", true);
        lbName = GenericHelper.FindChildWidgetByName<UILabel>(shouchongObj2, "name", true);
        spIcon.spriteName = "gold";
        lbAmount.text = nGold.ToString();
        lbName.text = "魔石";

        GameObject shouchongObj3 = GenericHelper.FindChildByName(shouchongObj, "Item3", true);
        spIcon = GenericHelper.FindChildWidgetByName<UISprite>(shouchongObj3, "HeadSprite", true);
        lbAmount = GenericHelper.FindChildWidgetByName<UILabel>(shouchongObj3, "Amount", true);
        lbName = GenericHelper.FindChildWidgetByName<UILabel>(shouchongObj3, "name", true);
        spIcon.spriteName = "diamond";
        lbAmount.text = nDiamond.ToString();
        lbName.text = "水晶";
    }

    private GameObject objNewPet = null; 
    /// <summary>
    /// Instantiates a pet model under the PetModel child of go, destroying the one made before. The
    /// Image and Plane children move to the player layer, and the CharacterRotate child is pointed
    /// at the new model. If the id has a skin entry, the skin's model is loaded and the base model
    /// name is passed as the third LoadModel argument.
    /// </summary>
    private void changePetModel(int petID, GameObject go)
    {
        if (objNewPet != null)
        {
            DestroyImmediate(objNewPet.gameObject);
            objNewPet = null;
        }
        string newModelName = ConfigInfoManager.CfgInfoMgr.GetPetModelName(petID);
        string oldModelName = null;

        SkinConfig skin = null;
        if (ConfigInfoManager.CfgInfoMgr.m_SkinInfo.TryGetValue(petID, out skin))
        {
            if (skin != null)
            {
                oldModelName = newModelName;
                newModelName = skin.ModelName;
            }
        }

        objNewPet = (GameObject)GameObject.Instantiate(ResManager.LoadModel(newModelName, string.Empty, oldModelName));
        if (objNewPet != null)
        {
            GameObject goPetModel = GenericHelper.FindChildByName(go, "PetModel", true);
            GameObject goImage = GenericHelper.FindChildByName(go, "Image", true);
            if (goImage != null)
            {
                goImage.layer = LayerMask.NameToLayer("player");
            }
            GameObject goPlane = GenericHelper.FindChildByName(go, "Plane", true);
            if (goPlane != null)
            {
                goPlane.layer = LayerMask.NameToLayer("player");
            }
            objNewPet.transform.parent = goPetModel.transform;
            GameObject goCharacterRotate = GenericHelper.FindChildByName(go, "CharacterRotate", true);
            goCharacterRotate.GetComponent<CharacterRotate>().rotateGroup = objNewPet.transform;
           
            // Preview pose: rotation reset, local offset (-50, -40, 0), turned 180 degrees about
            // Y, scaled 450.
            objNewPet.transform.localEulerAngles = Vector3.zero;
            objNewPet.transform.localPosition = new Vector3(-50, -40, 0);
            objNewPet.transform.Rotate(new Vector3(0, 180, 0));
            objNewPet.transform.localScale = new Vector3(450, 450, 450);
            
            Animation animatoin = objNewPet.GetComponent<Animation>();
            animatoin.Play("walk");
            if (animatoin != null)
            {
                animatoin.wrapMode = WrapMode.Loop;
            }
            // A child named shadow, if present, is moved to local y 0 while keeping x and z.
            Transform shadow = objNewPet.transform.Find("shadow");
            if (shadow != null)
            {
                shadow.localPosition = new Vector3(shadow.localPosition.x, 0, shadow.localPosition.z);
            }
        }
    }

    /// <summary>
    /// Button action by state. Not recharged: go to the store with the return flag set. Recharged
    /// and not drawn: send the claim. Already drawn: show a tip.
    /// </summary>
    private void OnDrawFirstChargeReward(GameObject go)
    {
        if (BattleStatus.isFirstBuyDiamond == false)
        {
            toOtherFromFirstCharge = true;
            StateMainCity.share.ToGameStore();
        }
        else
        {
            if (BattleStatus.hasDrawnFirstBuyReward == false)
            {
                OnSell();
            }
            else
            {
                TipsBox.Create(StaticString.firstChargeDrawn, 2.0f);
            }
        }
    }

    private void OnSell()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + drawFirstChargeReward;
            HttpHandler.instance.Send(mWwwFirstChargeReward, url, null, headers, WwwSellItem());
        }
    }

    /// <summary>
    /// On rt 0, coin and diamond are replaced by the totals in the reply. The first config entry's
    /// gold, diamond and first item are stored in BattleStatus before switching to the pet reward
    /// state. The drawn flag is set, and the return flag makes CreateUI reopen this pack on the
    /// next entry. A nonzero rt shows a failure tip, and empty text does nothing.
    /// </summary>
    private IEnumerator WwwSellItem()
    {
        mWwwFirstChargeReward = HttpHandler.instance.currentWWW;
        yield return mWwwFirstChargeReward;
        if (mWwwFirstChargeReward.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwFirstChargeReward.error);
        }
        else if (mWwwFirstChargeReward.text != null && mWwwFirstChargeReward.text != string.Empty)
        {
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(mWwwFirstChargeReward.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;

            int nResult = (int)jd["rt"];

            if (nResult == 0)
            {
                BattleStatus.mSelfCharacterBaseInfo.m_nCoin = (int)jd["Coin"];
                BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = (int)jd["Diamond"];
                StateCommon.share.UpdateCoinAndDimond();

                foreach (KeyValuePair<int, FirstChangeConfig> kp in ConfigInfoManager.CfgInfoMgr.m_FirstChargeConfig)
                {
                    BattleStatus.ObbelorRewardDimensity = kp.Value.gold;
                    BattleStatus.ObbelorRewardCrystal = kp.Value.diamond;
                    if (kp.Value.item.Length > 0)
                    {
                        BattleStatus.IDsToPetRward.Clear();
                        BattleStatus.IDsToPetRward.Add(kp.Value.item[0]);
                    }
                    break;
                }

                BattleStatus.hasDrawnFirstBuyReward = true;
                toOtherFromFirstCharge = true;
                StateMainCity.share.ToPetReward();
            }
            else
            {
                TipsBox.Create("领取失败。", 2.0f);
            }

        }
    }
    #endregion

    #region 新春送祝福

    /// <summary>
    /// Opens the first seasonal panel: hides the main list, sets the title and deadline text, and
    /// stops early with no config. InitPanel(true) fills items and rewards. The pet model is built
    /// only while m_objPetModel is null, from the first config entry's reward ID looked up in
    /// m_PetBaseInfo.
    /// </summary>
    void showXinChunPanel()
    {
        GameObject _mainObj = GenericHelper.FindChildByName(mUIRoot, "main", true);
        _mainObj.SetActive(false);

        if (m_objXinChunPanel != null)
        {
            m_objXinChunPanel.SetActive(true);
            titleLabel.text = "新春送福利";
            UILabel lbTime = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "shijian", true);
            if (lbTime != null)
            {
                lbTime.text = "截止时间：2017/02/28";
            }
            List<NewYearRewardConfig> l = ConfigInfoManager.CfgInfoMgr.m_lNewYearRewardConfig;
            if (l == null || l.Count <= 0)
            {
                return;
            }

            InitPanel(true);
            GameObject goPetModel = GenericHelper.FindChildByName(m_objXinChunPanel, "PetModel", true);
            if (goPetModel != null && null == m_objPetModel)
            {
                goPetModel.SetActive(true);
                string sPetModelName = string.Empty;
                PetBaseInfo petbaseinfo = ConfigInfoManager.CfgInfoMgr.m_PetBaseInfo[l[0].m_nItemRewardID];
                if (petbaseinfo != null)
                {
                    sPetModelName = petbaseinfo.m_sModelName;
                }
                if (sPetModelName != string.Empty)
                {
                    GameObject objPetModel = (GameObject)GameObject.Instantiate(ResManager.LoadModel(sPetModelName, string.Empty, null));
                    if (objPetModel != null)
                    {
                        objPetModel.transform.parent = goPetModel.transform;
                        objPetModel.transform.localEulerAngles = Vector3.zero;
                        // Model pose: local offset (-75, -150, 500), turned 165 degrees about Y,
                        // scaled 600.
                        objPetModel.transform.localPosition = new Vector3(-75, -150, 500);
                        objPetModel.transform.Rotate(new Vector3(0, 165, 0));
                        objPetModel.transform.localScale = new Vector3(600, 600, 600);

                        Animation pet_ani = objPetModel.GetComponent<Animation>();
                        if (pet_ani != null)
                            pet_ani.wrapMode = WrapMode.Loop;

                        // newScale is 1.5 / 1.0 = 1.5. Every particle system, inactive ones
                        // included, has its start size and shape radius multiplied by it.
                        float scale = 1.5f;
                        float newScale = scale / 1.0f;
                        ParticleSystem[] particleSystems = objPetModel.GetComponentsInChildren<ParticleSystem>(true);
                        if (particleSystems != null)
                        {
                            for (int i = 0; i < particleSystems.Length; i++)
                            {
                                if (particleSystems[i] != null)
                                {
                                    particleSystems[i].startSize *= newScale;
                                    ParticleSystem.ShapeModule shape = particleSystems[i].shape;
                                    shape.radius *= newScale;
                                }
                            }

                        }
                        Transform shadow = objPetModel.transform.Find("shadow");
                        if (shadow != null)
                        {
                            shadow.localPosition = new Vector3(shadow.localPosition.x, 0, shadow.localPosition.z);
                        }
                        m_objPetModel = objPetModel;

                        // The control panel's CharacterControl gets the model as its
                        // m_obj3DModelParent. The whole PetModel subtree is then moved to the
                        // skin2 layer.
                        m_objControlPanel = GenericHelper.FindChildByName(m_objXinChunPanel, "ControlPanel", true);
                        if (m_objControlPanel != null)
                        {
                            m_objControlPanel.SetActive(true);
                            CharacterControl control = m_objControlPanel.GetComponent<CharacterControl>();
                            if (control != null)
                            {
                                control.m_obj3DModelParent = m_objPetModel;
                            }
                        }
                        StateRoleInfo.setObjectChildLayer(goPetModel, LayerMask.NameToLayer("skin2"));
                        UILabel lbPetName = GenericHelper.FindChildWidgetByName<UILabel>(m_objXinChunPanel, "petname", true);
                        if (lbPetName != null && petbaseinfo != null)
                        {
                            lbPetName.text = petbaseinfo.m_sPetName;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when any group-1 config (m_nID / 100 == 1, so IDs 100 to 199) has every required item
    /// ID present in the bag. Config 101 does not count once its reward pet is owned. Presence is
    /// checked by key, not count, so one copy satisfies a repeated ID.
    /// </summary>
    private bool CheckActivity2RedPoint()
    {
        List<NewYearRewardConfig> l = ConfigInfoManager.CfgInfoMgr.m_lNewYearRewardConfig;

        if (l == null)
        {
            return false;
        }

        for (int i = 0; i < l.Count; ++i)
        {
            if(l[i].m_nID / 100 != 1)
                continue;

            bool bCanGetReward = true;

            for (int j = 0; j < l[i].m_lItemID.Count; ++j)
            {
                if (BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.ContainsKey(l[i].m_lItemID[j]) == false)
                {
                    bCanGetReward = false;
                }
            }

            if (l[i].m_nID == 101 && BattleStatus.mSelfCharacterBaseInfo.m_PetList.ContainsKey(l[i].m_nItemRewardID))
            {
                bCanGetReward = false;
            }

            if (bCanGetReward)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Maps the clicked button name to list position 0 to 2; an unknown name stays 0. Checks run in
    /// order: at position 0, reward pet already owned; then every item count above 0; then server
    /// time strictly after the start cutoff and not after the end cutoff. Each failed check shows a
    /// tip. The request carries the entry's m_nID, not its position.
    /// </summary>
    private void onGetReward(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        int nID = 0;

        if (obj.name == "btnget1Sprite")
        {
            nID = 0;
        }
        else if (obj.name == "btnget2Sprite")
        {
            nID = 1;
        }
        else if (obj.name == "btnget3Sprite")
        {
            nID = 2;
        }

        List<NewYearRewardConfig> l = ConfigInfoManager.CfgInfoMgr.m_lNewYearRewardConfig;

        if (l != null && l.Count > nID)
        {
            bool bCanGetReward = true;
            for (int j = 0; j < l[nID].m_lItemID.Count; ++j)
            {
                int nNumber = 0;
                if (BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.ContainsKey(l[nID].m_lItemID[j]))
                {
                    nNumber = BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[l[nID].m_lItemID[j]];
                }
                if (nNumber <= 0)
                {
                    bCanGetReward = false;
                }
            }

            if (nID == 0 && BattleStatus.mSelfCharacterBaseInfo.m_PetList.ContainsKey(l[nID].m_nItemRewardID))
            {
                TipsBox.Create(StaticString.sActivityGetCompleted, 2.0f);
                return;
            }

            if (bCanGetReward == false)
            {
                TipsBox.Create(StaticString.sActivityUnCompleted,2.0f);
                return;
            }

            string svrTime = StateLogin.ConvertLongDateTime(GameEntry.m_sServerTime).ToString("s");
            int isnotstart = string.Compare(svrTime, "2017-01-22T23:59:59");
            int isactivityover = string.Compare(svrTime, "2017-02-28T23:59:59");
            if(isnotstart <= 0 || isactivityover > 0)
            {
                TipsBox.Create(StaticString.sActivityNotInRightTime,2.0f);
                return;
            }

            getReward(l[nID].m_nID);
        }
    }

    /// <summary>
    /// Records m_nCurrentID before sending, so the chain started on success can finish the claim in
    /// updateinfo. This request builds its WWW directly and starts its own coroutine rather than
    /// going through HttpHandler.
    /// </summary>
    private void getReward(int nID)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string sdata = "id=" + nID.ToString();
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(sdata);
            m_nCurrentID = nID;
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_sSpringaward;
            m_wwwSpringaward = new WWW(url, postData, headers);
            StartCoroutine(GetRewardToServer(nID));
        }
        else
        {
            Debug.LogWarning("StateHuodong no session!");
        }
    }

    /// <summary>
    /// rt 0 does not touch the bag here. It refetches the pet list, whose reply fetches the
    /// remaining count, whose reply calls updateinfo because m_nCurrentID is still set. rt 1 and 3
    /// show specific tips, other values a generic failure, and every nonzero rt clears
    /// m_nCurrentID.
    /// </summary>
    private IEnumerator GetRewardToServer(int nID)
    {
        yield return m_wwwSpringaward;
        if (m_wwwSpringaward.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwSpringaward.error);
        }
        else if (m_wwwSpringaward.isDone && m_wwwSpringaward.text != null)
        {
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(m_wwwSpringaward.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }
            int nResult = (int)jd["rt"];
            if (nResult == 0)
            {
                initCharaterPetInfo();
            }
            else
            {
                if (nResult == 1)
                {
                    TipsBox.Create(StaticString.sActivityGetCompleted, 2.0f);
                }
                else if (nResult == 3)
                {
                    TipsBox.Create(StaticString.sActivityUnCompleted, 2.0f);
                }
                else
                {
                    TipsBox.Create(StaticString.sActivityGetFailed, 2.0f);
                }
                m_nCurrentID = 0;
            }
        }
    }

    /// <summary>
    /// Finishes a successful seasonal claim for m_nCurrentID. The popup is shown with only Item2
    /// visible; without the popup object a success tip is used instead. InitPanel(false) then
    /// re-greys the panel, m_nCurrentID is cleared, and the main city dots are refreshed.
    /// </summary>
    private void updateinfo()
    {
        GameObject objItem = null;
        GameObject objGetRewardTips = GenericHelper.FindChildByName(mUIRoot, "GetRewardTips", true);
        if (objGetRewardTips != null)
        {
            objGetRewardTips.SetActive(true);
            objItem = GenericHelper.FindChildByName(objGetRewardTips, "Item1", true);
            if (objItem != null)
            {
                objItem.SetActive(false);
            }
            objItem = GenericHelper.FindChildByName(objGetRewardTips, "Item3", true);
            if (objItem != null)
            {
                objItem.SetActive(false);
            }
            objItem = GenericHelper.FindChildByName(objGetRewardTips, "Item2", true);
            if (objItem != null)
            {
                objItem.SetActive(true);
            }
        }
        else
        {
            TipsBox.Create(StaticString.sActivityGetSuccess, 2.0f);
        }

        List<NewYearRewardConfig> l = ConfigInfoManager.CfgInfoMgr.m_lNewYearRewardConfig;
        if (l != null)
        {
            for (int i = 0; i < l.Count; ++i)
            {
                // Only the config whose m_nID matches the claim is applied. One of each required
                // item is removed from the local bag, and entries at 1 or less are deleted and
                // dropped from allItemRewardID.
                if (l[i].m_nID != m_nCurrentID)
                    continue;

                for (int j = 0; j < l[i].m_lItemID.Count; ++j)
                {
                    if (BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.ContainsKey(l[i].m_lItemID[j]))
                    {
                        int nNumber = BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[l[i].m_lItemID[j]];
                        if (nNumber > 1)
                        {
                            BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[l[i].m_lItemID[j]] = nNumber - 1;
                        }
                        else
                        {
                            BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Remove(l[i].m_lItemID[j]);
                            if (BattleStatus.allItemRewardID.Contains(l[i].m_lItemID[j]))
                            {
                                BattleStatus.allItemRewardID.Remove(l[i].m_lItemID[j]);
                            }
                        }
                    }
                }
                // Only these two reward IDs change currency locally, adding m_nNumber to coins or
                // diamonds. The pet list was already refetched earlier in the chain.
                if (l[i].m_nItemRewardID == 50012)
                {
                    BattleStatus.mSelfCharacterBaseInfo.m_nCoin += l[i].m_nNumber;
                }
                else if (l[i].m_nItemRewardID == 50013)
                {
                    BattleStatus.mSelfCharacterBaseInfo.m_nDiamond += l[i].m_nNumber;
                }

                StateCommon.share.UpdateCoinAndDimond();

                if (objItem != null)
                {
                    UISprite spInfo = GenericHelper.FindChildWidgetByName<UISprite>(objItem, "HeadSprite", true);
                    UILabel lbAmount = GenericHelper.FindChildWidgetByName<UILabel>(objItem, "Amount", true);
                    if (spInfo != null)
                    {
                        spInfo.gameObject.SetActive(true);
                        spInfo.atlas = getTemplateAtlasName(l[i].m_nItemRewardID);
                        spInfo.spriteName = GetTemplateSpriteName(l[i].m_nItemRewardID);
                    }
                    if (lbAmount != null)
                    {
                        if (l[i].m_nNumber > 1)
                        {
                            lbAmount.gameObject.SetActive(true);
                            lbAmount.text = l[i].m_nNumber.ToString();
                        }
                        else
                        {
                            lbAmount.gameObject.SetActive(false);
                            lbAmount.text = string.Empty;
                        }
                    }
                }
            }
        }
        InitPanel(false);
        m_nCurrentID = 0;
        StateMainCity.share.SetAllRedBall();
    }

    /// <summary>
    /// Refetches the player's pets. Its reply starts the remaining-count fetch, so this one call
    /// refreshes pets, the count and any pending seasonal claim.
    /// </summary>
    private void initCharaterPetInfo()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            byte[] postData = null;
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_sGetChrUrl;
            HttpHandler.instance.Send(m_wwwGetChrUrl, url, postData, headers, GetCharacterInfoToServer());
        }
        else
        {
            Debug.LogWarning("StateHuodong no session!");
        }
    }

    /// <summary>
    /// Waits for the request, then keeps yielding until isDone. When the reply has BaseInfo, the
    /// shared pet list is cleared and rebuilt from Pets, keyed by ID. The count fetch then starts
    /// for any finished request without error, even when BaseInfo is absent. It does not start if
    /// the reply was a login-elsewhere one or empty.
    /// </summary>
    private IEnumerator GetCharacterInfoToServer()
    {
        m_wwwGetChrUrl = HttpHandler.instance.currentWWW;
        yield return m_wwwGetChrUrl;
        while (!m_wwwGetChrUrl.isDone)
        {
            yield return null;
        }
        if (m_wwwGetChrUrl.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetChrUrl.error);
        }
        else if (m_wwwGetChrUrl.isDone)
        {
            if (m_wwwGetChrUrl.text != null)
            {
                LitJson.JsonData jd = LitJson.JsonMapper.ToObject(m_wwwGetChrUrl.text);
                if (GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;
                if (m_wwwGetChrUrl.text == string.Empty)
                {
                    Debug.LogWarning("StateHuodong error: server error!");
                    yield break;
                }

                LitJson.JsonData jBaseInfo = jd["BaseInfo"];
                if (jBaseInfo == null)
                {
                    Debug.LogWarning("StateHuodong error: no characterinfo!");
                }
                else
                {
                    BattleStatus.mSelfCharacterBaseInfo.m_PetList.Clear();
                    LitJson.JsonData[] jDataArray = new LitJson.JsonData[jBaseInfo["Pets"].Count];
                    for (int i = 0; i < jBaseInfo["Pets"].Count; ++i)
                    {
                        jDataArray[i] = jBaseInfo["Pets"][i];
                        PetInfo petinfo = new PetInfo();
                        petinfo.Init((int)jDataArray[i]["ID"], (int)jDataArray[i]["SkinChoice"], (int)jDataArray[i]["AllSkins"]);
                        BattleStatus.mSelfCharacterBaseInfo.m_PetList.Add((int)jDataArray[i]["ID"], petinfo);
                    }
                }
            }
            initCollectWordsActivityPetNumberInfo();
        }
    }

    /// <summary>
    /// Fills the first seasonal panel. For config i, the panel's Item(i+1) shows each required item
    /// in children 1, 2 and so on. An item absent from the bag greys its slot and marks the set
    /// incomplete. bFirst also fills reward slot 5. The matching btnget(i+1) shows its on marker
    /// when the set is complete. For configs with m_bReset false, it switches to the claimed label
    /// once the reward pet is owned.
    /// </summary>
    private void InitPanel(bool bFirst)
    {
        List<NewYearRewardConfig> l = ConfigInfoManager.CfgInfoMgr.m_lNewYearRewardConfig;

        if (l == null || l.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < l.Count; ++i)
        {
            bool m_bCanGetPetReward = true;//标记是否凑齐

            GameObject objItem = GenericHelper.FindChildByName(m_objXinChunPanel, "Item" + (i + 1).ToString(), true);
            if (objItem != null)
            {
                for (int j = 0; j < l[i].m_lItemID.Count; ++j)
                {
                    GameObject objChild = GenericHelper.FindChildByName(objItem, (j + 1).ToString(), true);
                    if (objChild != null)
                    {
                        UISprite spInfo = GenericHelper.FindChildWidgetByName<UISprite>(objChild, "HeadSprite", true);
                        if (spInfo != null)
                        {
                            spInfo.spriteName = GetTemplateSpriteName(l[i].m_lItemID[j]);
                            spInfo.SetNormal();
                        }

                        int nNumber = 0;
                        if (BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.ContainsKey(l[i].m_lItemID[j]))
                        {
                            nNumber = BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[l[i].m_lItemID[j]];
                        }
                        
                        UILabel lbAmount = GenericHelper.FindChildWidgetByName<UILabel>(objChild, "Amount", true);
                        if (lbAmount != null)
                        {
                            lbAmount.gameObject.SetActive(false);
                            if (nNumber > 0)
                            {
                                // An owned item keeps its normal look; continue only skips the
                                // missing-item branch below.
                                continue;
                            }
                            else
                            {
                                if (spInfo != null)
                                {
                                    spInfo.SetGrey();
                                }
                                m_bCanGetPetReward = false;
                            }
                        }
                    }
                }

                if (bFirst)
                {
                    GameObject objReward = GenericHelper.FindChildByName(objItem, "5", true);
                    if (objReward != null)
                    {
                        UISprite spInfo = GenericHelper.FindChildWidgetByName<UISprite>(objReward, "HeadSprite", true);
                        if (spInfo != null)
                        {
                            spInfo.spriteName = GetTemplateSpriteName(l[i].m_nItemRewardID);
                            spInfo.SetNormal();
                        }

                        int nNumber = l[i].m_nNumber;

                        UILabel lbAmount = GenericHelper.FindChildWidgetByName<UILabel>(objReward, "Amount", true);
                        if (lbAmount != null)
                        {
                            if (nNumber > 1)
                            {
                                lbAmount.gameObject.SetActive(true);
                                lbAmount.text = nNumber.ToString();
                            }
                            else
                            {
                                lbAmount.gameObject.SetActive(false);
                                lbAmount.text = string.Empty;
                                if (spInfo != null && nNumber <= 0)
                                {
                                    spInfo.SetGrey();
                                }
                            }
                        }
                    }
                }
            }

            GameObject objBtnGetReward = GenericHelper.FindChildByName(m_objXinChunPanel, "btnget" + (i + 1).ToString(), true);
            if (objBtnGetReward != null)
            {
                UILabel lbGetReward = GenericHelper.FindChildWidgetByName<UILabel>(objBtnGetReward, "GetReward", true);
                UILabel lbGetRewarded = GenericHelper.FindChildWidgetByName<UILabel>(objBtnGetReward, "GetRewarded", true);
                if (lbGetReward != null)
                {
                    lbGetReward.gameObject.SetActive(true);
                }
                if (lbGetRewarded != null)
                {
                    lbGetRewarded.gameObject.SetActive(false);
                }
                GameObject objOn = GenericHelper.FindChildByName(lbGetReward.gameObject, "on", true);
                if (m_bCanGetPetReward)
                {
                    if (objOn != null)
                    {
                        objOn.SetActive(true);
                    }
                }
                else
                {
                    if (objOn != null)
                    {
                        objOn.SetActive(false);
                    }
                }

                if (l[i].m_bReset == false)
                {                        
                    if (BattleStatus.mSelfCharacterBaseInfo.m_PetList.ContainsKey(l[i].m_nItemRewardID))
                    {
                        if (lbGetReward != null)
                        {
                            lbGetReward.gameObject.SetActive(false);
                        }
                        if (lbGetRewarded != null)
                        {
                            lbGetRewarded.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Polls each frame until the list filled by initCharaterPetInfo has entries, so the owned-pet
    /// checks in the panel use server data.
    /// </summary>
    private IEnumerator ShowXinChunPanelInfo()
    {
        while (BattleStatus.mSelfCharacterBaseInfo.m_PetList.Count <= 0)
        {
            yield return null;
        }
        showXinChunPanel();
    }
    #endregion

    #region Leon新春送公仔

    /// <summary>
    /// Opens the second seasonal panel: hides the main list and sets the title and deadline.
    /// InitCollectWordsPanel fills it when config exists.
    /// </summary>
    void showCollectWordsPanel()
    {
        GameObject _mainObj = GenericHelper.FindChildByName(mUIRoot, "main", true);
        _mainObj.SetActive(false);

        if (m_objCollectWordsPanel != null)
        {
            m_objCollectWordsPanel.SetActive(true);
            titleLabel.text = "Leon新春公仔";
            UILabel lbTime = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "shijian", true);
            if (lbTime != null)
            {
                lbTime.text = "截止时间：2017/02/28";
            }
            List<NewYearRewardConfig> l = ConfigInfoManager.CfgInfoMgr.m_lNewYearRewardConfig;
            if (l == null || l.Count <= 0)
            {
                return;
            }

            InitCollectWordsPanel();
        }
    }

    /// <summary>
    /// Same as CheckActivity2RedPoint but for group-2 configs (m_nID / 100 == 2), with no owned-pet
    /// exception.
    /// </summary>
    private bool CheckActivity3RedPoint()
    {
        List<NewYearRewardConfig> l = ConfigInfoManager.CfgInfoMgr.m_lNewYearRewardConfig;

        if (l == null)
        {
            return false;
        }

        for (int i = 0; i < l.Count; ++i)
        {
            if (l[i].m_nID / 100 != 2)
                continue;

            bool bCanGetReward = true;

            for (int j = 0; j < l[i].m_lItemID.Count; ++j)
            {
                if (BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.ContainsKey(l[i].m_lItemID[j]) == false)
                {
                    bCanGetReward = false;
                }
            }

            if (bCanGetReward)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Claim button for the second panel. The grey state set by InitCollectWordsPanel decides
    /// whether the set is complete, and then some prizes must remain. The tel label must parse as a
    /// long whose quotient by 10000000000 is 1, i.e. 10000000000 to 19999999999: 11 digits starting
    /// with 1. A confirmation box then runs getObbelorPet on yes.
    /// </summary>
    private void onCollectWords(GameObject obj)
    {
        if (m_objCollectWordsPanel == null || obj == null)
        {
            return;
        }

        bool bCanGetPetReward = false;
        UISprite spBtn = obj.GetComponent<UISprite>();
        if (spBtn != null)
        {
            if (spBtn.IsGrey() == false)
            {
                bCanGetPetReward = true;
            }
            else
            {
                bCanGetPetReward = false;
            }
        }

        if (bCanGetPetReward == false)
        {
            TipsBox.Create(StaticString.sActivityUnCompleted, 2.0f);
            return;
        }

        if (m_nCollectWordsActivityPetNum <= 0)
        {
            TipsBox.Create(StaticString.sActivityNoPet, 2.0f);
            return;
        }

        UILabel lbTel = GenericHelper.FindChildWidgetByName<UILabel>(m_objCollectWordsPanel, "tel", true);
        if (lbTel != null)
        {
            long tel = 0;
            if (long.TryParse(lbTel.text, out tel))
            {
                if (tel / 10000000000L != 1)
                {
                    TipsBox.Create(StaticString.sActivityNotRightTel, 2.0f);
                    return;
                }
                m_sTelphoneNumber = lbTel.text;
                string sContent = string.Format(StaticString.sActivityTelConfirm, m_sTelphoneNumber);


                MessageBox.Create(sContent, StaticString.yes, StaticString.no, getObbelorPet);
            }
            else
            {
                TipsBox.Create(StaticString.sActivityNotRightTel, 2.0f);
                return;
            }
        }
    }

	/// <summary>
	/// Swaps the collection panel for the info panel, but only while the collection panel is
	/// visible; onBtnClose swaps back. obj is not read, which lets the claim reply call this with
	/// null.
	/// </summary>
	private void onObbelorInfo(GameObject obj)
    {
        if (m_objCollectWordsPanel != null && m_objCollectWordsPanel.activeSelf)
        {
            if (m_objCollectWordsPanel != null)
            {
                m_objCollectWordsPanel.SetActive(false);
            }
            if (m_objObbelorInfoPanel != null)
            {
                m_objObbelorInfoPanel.SetActive(true);
            }            
        }
    }

    /// <summary>
    /// Rebuilds the second panel. It shows the remaining prize count, clears the tel label, and
    /// checks each group-2 config against a copy of the bag, drawing into the fuzhi object's
    /// children. Each required item uses up one copy, so a repeated ID needs that many. Example:
    /// required A, A, B with A:1 and B:1 gives A normal, the second A grey and B normal, so the
    /// button greys. The button sprite, label colour and effect follow the result.
    /// </summary>
    private void InitCollectWordsPanel()
    {
        if (m_objCollectWordsPanel == null)
        {
            return;
        }

        UILabel lbNumber = GenericHelper.FindChildWidgetByName<UILabel>(m_objCollectWordsPanel, "shu", true);
        if (lbNumber != null)
        {
            lbNumber.text = m_nCollectWordsActivityPetNum.ToString();
        }

        UILabel lbTel = GenericHelper.FindChildWidgetByName<UILabel>(m_objCollectWordsPanel, "tel", true);
        if (lbTel != null)
        {
            lbTel.text = string.Empty;
        }

        bool bEnougth = true;

        List<NewYearRewardConfig> l = ConfigInfoManager.CfgInfoMgr.m_lNewYearRewardConfig;
        if (l != null)
        {
            for (int i = 0; i < l.Count; ++i)
            {
                if (l[i].m_nID / 100 != 2)
                    continue;
                GameObject objItem = GenericHelper.FindChildByName(m_objCollectWordsPanel, "fuzhi", true);
                if (objItem != null)
                {
                    //拷贝一份背包数据，用于查找物品
                    Dictionary<int, int> dTemp = new Dictionary<int, int>();                    
                    // The copy is rebuilt for each group-2 config, so counts used for one do not
                    // affect the next, and the real bag is left unchanged.
                    foreach (KeyValuePair<int, int> kp in BattleStatus.mSelfCharacterBaseInfo.m_nBagItem)
                    {
                        dTemp.Add(kp.Key, kp.Value);
                    }

                    for (int j = 0; j < l[i].m_lItemID.Count; ++j)
                    {
                        GameObject objChild = GenericHelper.FindChildByName(objItem, (j + 1).ToString(), true);
                        if (objChild != null)
                        {
                            UISprite spInfo = objChild.GetComponent<UISprite>();
                            if (spInfo != null)
                            {
                                spInfo.spriteName = GetTemplateSpriteName(l[i].m_lItemID[j]);

                                if (dTemp.ContainsKey(l[i].m_lItemID[j]))
                                {
                                    if (dTemp[l[i].m_lItemID[j]] <= 1)
                                    {
                                        dTemp.Remove(l[i].m_lItemID[j]);
                                    }
                                    else
                                    {
                                        dTemp[l[i].m_lItemID[j]] = dTemp[l[i].m_lItemID[j]] - 1;
                                    }
                                    spInfo.SetNormal();
                                }
                                else
                                {
                                    spInfo.SetGrey();

                                    bEnougth = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        GameObject objBtnGetReward = GenericHelper.FindChildByName(m_objCollectWordsPanel, "btnget", true);
        if (objBtnGetReward != null)
        {
            UISprite btnBack = objBtnGetReward.GetComponent<UISprite>();
            if (btnBack != null)
            {
                if (bEnougth)
                {
                    btnBack.SetNormal();
                }
                else
                {
                    btnBack.SetGrey();
                }
            }

            UILabel lbBtn = GenericHelper.FindChildWidgetByName<UILabel>(objBtnGetReward, "Label", true);
            if (lbBtn != null)
            {
                if (bEnougth)
                {
                    lbBtn.color = new Color(101.0f / 255.0f, 42.0f / 255.0f, 4.0f / 255.0f);                   
                }
                else
                {
                    lbBtn.color = Color.gray;                    
                }
            }

            GameObject goEffect = GenericHelper.FindChildByName(objBtnGetReward, "fx_label", true);
            if (goEffect != null)
            {
                if (bEnougth)
                {
                    goEffect.SetActive(true);
                }
                else
                {
                    goEffect.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Waits until the first count reply replaces the -1 start value before opening the panel.
    /// </summary>
    private IEnumerator ShowCollectWordsPanelInfo()
    {
        while (m_nCollectWordsActivityPetNum < 0)
        {
            yield return null;
        }
        showCollectWordsPanel();
    }
    #endregion

    #region Leon活动http
    private void initCollectWordsActivityPetNumberInfo()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            byte[] postData = null;
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_sGetCWActivityPetNum;
            HttpHandler.instance.Send(m_wwwGetCWActivityPetNum, url, postData, headers, GetCWActivityPetNumToServer());
        }
        else
        {
            Debug.LogWarning("StateHuodong no session!");
        }
    }

    /// <summary>
    /// Stores the remaining prize count, and a GetCount above 0 reveals the info button. A nonzero
    /// m_nCurrentID means this fetch is the last step of a seasonal claim chain, so updateinfo runs
    /// here.
    /// </summary>
    private IEnumerator GetCWActivityPetNumToServer()
    {
        m_wwwGetCWActivityPetNum = HttpHandler.instance.currentWWW;
        yield return m_wwwGetCWActivityPetNum;
        while (!m_wwwGetCWActivityPetNum.isDone)
        {
            yield return null;
        }
        if (m_wwwGetCWActivityPetNum.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetCWActivityPetNum.error);
        }
        else if (m_wwwGetCWActivityPetNum.isDone && m_wwwGetCWActivityPetNum.text != null)
        {
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(m_wwwGetCWActivityPetNum.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            if (m_wwwGetCWActivityPetNum.text == string.Empty)
            {
                Debug.LogWarning("StateHuodong error: server error!");
                yield break;
            }
            int nResult = (int)jd["rt"];
            if (nResult == 0)
            {
                m_nCollectWordsActivityPetNum = (int)jd["Count"];
                int nGetCount = (int)jd["GetCount"];
                if (m_objTipsBtn != null && nGetCount > 0)
                {
                    m_objTipsBtn.SetActive(true);
                }
                if (m_nCurrentID != 0)
                {
                    updateinfo();
                }
            }
        }
    }

    /// <summary>
    /// Posts the confirmed tel number as phoneno in a UTF-8 body.
    /// </summary>
    private void getObbelorPet()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string sdata = "phoneno=" + m_sTelphoneNumber;
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(sdata);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_sGetCWActivityPet;
            HttpHandler.instance.Send(m_wwwGetCWActivityPet, url, postData, headers, GetCWActivityPetToServer());
        }
        else
        {
            Debug.LogWarning("StateHuodong no session!");
        }
    }

    /// <summary>
    /// On rt 0 the remaining count is updated from the reply and one of each group-2 required item
    /// is removed from the local bag. The panel is then rebuilt, the info button shown and the info
    /// panel opened. rt 3 shows the no-prize tip and other values a failure tip. Unless the reply
    /// was login-elsewhere or empty, the tel number is then cleared and the main city dots
    /// refreshed, including after a request error.
    /// </summary>
    private IEnumerator GetCWActivityPetToServer()
    {
        m_wwwGetCWActivityPet = HttpHandler.instance.currentWWW;
        yield return m_wwwGetCWActivityPet;
        while (!m_wwwGetCWActivityPet.isDone)
        {
            yield return null;
        }
        if (m_wwwGetCWActivityPet.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetCWActivityPet.error);
        }
        else if (m_wwwGetCWActivityPet.isDone && m_wwwGetCWActivityPet.text != null)
        {
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(m_wwwGetCWActivityPet.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            if (m_wwwGetCWActivityPet.text == string.Empty)
            {
                Debug.LogWarning("StateHuodong error: server error!");
                yield break;
            }
            int nResult = (int)jd["rt"];
            if (nResult == 0)
            {
                m_nCollectWordsActivityPetNum = (int)jd["Count"];

                List<NewYearRewardConfig> l = ConfigInfoManager.CfgInfoMgr.m_lNewYearRewardConfig;
                if (l != null)
                {
                    for (int i = 0; i < l.Count; ++i)
                    {
                        if (l[i].m_nID / 100 != 2)
                            continue;
                        for (int j = 0; j < l[i].m_lItemID.Count; ++j)
                        {
                            if (BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.ContainsKey(l[i].m_lItemID[j]))
                            {
                                int nNumber = BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[l[i].m_lItemID[j]];
                                if (nNumber > 1)
                                {
                                    BattleStatus.mSelfCharacterBaseInfo.m_nBagItem[l[i].m_lItemID[j]] = nNumber - 1;
                                }
                                else
                                {
                                    BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Remove(l[i].m_lItemID[j]);
                                    if (BattleStatus.allItemRewardID.Contains(l[i].m_lItemID[j]))
                                    {
                                        BattleStatus.allItemRewardID.Remove(l[i].m_lItemID[j]);
                                    }
                                }
                            }
                        }                        
                    }
                }
                InitCollectWordsPanel();
                if (m_objTipsBtn != null)
                {
                    m_objTipsBtn.SetActive(true);
                }
               
                onObbelorInfo(null);
            }
            else if (nResult == 3)
            {
                TipsBox.Create(StaticString.sActivityNoPet, 2.0f);
            }
            else
            {
                TipsBox.Create(StaticString.sActivityGetFailed, 2.0f);
            }
        }
        m_sTelphoneNumber = string.Empty;
        StateMainCity.share.SetAllRedBall();
    }    
    #endregion

    /// <summary>
    /// True when either seasonal panel has a complete item set, combining the group-1 and group-2
    /// checks.
    /// </summary>
    public bool CheckRedPointActivity23()
    {
        return CheckActivity2RedPoint() || CheckActivity3RedPoint();
    }
}
