/*
 * Drives a leaderboard scene. On entry it builds the UI and fetches the player's equipped items,
 * and only when that reply succeeds does it wire the category buttons and request the starting
 * ranking. Each category handler posts a type code to the rank endpoint. A matching coroutine then
 * parses the reply, stores the category in the static curOption, retitles the panel and rebuilds
 * the rows. Picking a row (the first is picked automatically) loads that player's pet with halo,
 * trail and projectile effects, and OnUpdate then fires projectile volleys from it. Static flags
 * set by other screens choose the starting category on entry and the screen returned to on close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// 状态：排行榜
/// </summary>
public class StateRank : SceneState
{
    /// <summary>
    /// Highest seeding-match place that earns the qualification tip in InitRankLists. A rank from 1
    /// to 200 qualifies; 0, a negative value or anything above 200 does not.
    /// </summary>
    const int MATCHRANKLIMIT = 200;
    const string m_sGetChrUrl = "/game/town/getgeneralinfo";
    #region --变量定义--
    /// <summary>
    /// Holds the first instance that entered. Later OnEnter calls keep the existing value rather
    /// than replacing it.
    /// </summary>
    protected static StateRank mShare;
    public static StateRank share { get { return mShare; } }

    //从其它界面传值设置旧值
    static private bool initFromOtherPage = false;
    /// <summary>
    /// Current category. It is static, so it outlives the instance until OnLeave resets it. The
    /// Show* methods use it to ignore a click on the category already shown, and both row
    /// formatters choose the value text from it. none means nothing has been chosen yet, which
    /// makes Init open the level list.
    /// </summary>
    static RankOptions curOption = RankOptions.none;
    /// <summary>
    /// Raises initFromOtherPage so that the next Show* call skips its "already showing this
    /// category" early return once and then clears the flag. This lets a caller force a reload even
    /// when curOption already holds the same category.
    /// </summary>
    public static void SetCurOption(RankOptions op)
    {
        initFromOtherPage = true;
        curOption = op;
    }

    /// <summary>
    /// Each member's integer is sent unchanged as the type field of the rank request, so
    /// renumbering changes which list the server returns. none (100) is only a local "nothing
    /// selected" marker and is never posted.
    /// </summary>
    public enum RankOptions
    {
        level = 0,
        gameTimes = 1,
        gamePerson = 2,
        gameTeam = 3,
        gameItem = 4,
        fans = 5,
        match = 6,
        none = 100,
    }

    #region PlayerInfo
    /// <summary>
    /// One leaderboard row, or the local player's own card. Rows are filled from the RankList JSON
    /// in InitRankLists, and the own card from BattleStatus in WWWGetList. ShowFriendInfoPanel
    /// reads isFriend as 0 for not followed, 1 for followed and any other value for blacklisted.
    /// </summary>
    class PlayerInfo
    {
        public int playerID;       //玩家ID
        /// <summary>
        /// Position in the received list (loop index plus one), not a rank value read from the
        /// server.
        /// </summary>
        public int ranking;        //名次

        public int headID;         //头像
        public int frameID;        //头像框

        public string playerName;  //玩家名字
        /// <summary>
        /// Raw Score from the server. Its display form depends on the category: a grade name for
        /// level, a count for games and fans, a weight string for the three score lists.
        /// </summary>
        public int refProperty;    //排序参考值

        public int stars;          //激励之星数
        /// <summary>
        /// Combined pet-and-skin code built in InitRankLists; changePetModel splits it back to find
        /// the pet model name.
        /// </summary>
        public int skinID;         //宠物外形
        public int traceID;        //拖尾效果
        public int haloID;         //光环效果
        public int bulletID;       //抛射物效果
        public int score;          //积分
        public string description;  //宣言
        public string area;        //区域
        public int isFriend;
    }
    #endregion
    private UILabel title;
    private GameObject grid;           //滚动列表处理
    /// <summary>
    /// Pinned row for the local player. It sits outside the scrolling grid and outside
    /// templateItems, so ClearTemplates never destroys it.
    /// </summary>
    private GameObject myTemplate;     //自己的模板
    /// <summary>
    /// Inactive row prototype under the grid; SetTemplate clones it once per entry.
    /// </summary>
    private GameObject template;       //行列榜附属物
    /// <summary>
    /// Scroll view panel whose position and clip offset SetTemplate zeroes, so a freshly built list
    /// starts at the top.
    /// </summary>
    private UIPanel panelInRankInfo;   //用来还原位置

    //人物信息
    private UISprite playerHead;
    private UISprite playerFrame;
    private UILabel playerLevel;
    private UILabel playerName;
    private GameObject btn_attention;
    private GameObject petModel;
    private GameObject modelDisplay;

    private string addAttentionUrl = "/game/friend/addattention";
    private string getListUrl = "/game/town/getshopitem";
    private string m_getRank = "/game/town/getranklist";

    private GameObject friendInfoPanel;   //好友信息
    private GameObject blackBG;

    /// <summary>
    /// Each request handle lives in a field because its coroutine reads error and text from the
    /// field after the yield.
    /// </summary>
    private WWW mWwwAddAttention;
    private WWW m_wwwGetCharacter;

    private WWW mWwwGetList;

    private bool playTrace = false;

    //右上角下拉菜单，修改其显示与其它页面相同
    private GameObject arrowDown;
    private GameObject tips5;
    private GameObject tips5Collider;
    private GameObject btnTeam;
    private GameObject btnItem;
    private GameObject btnPerson;
    private bool showTips5 = false;

    //选项
    List<GameObject> options = new List<GameObject>();
    /// <summary>
    /// Row clones currently in the grid. ShowSelectedTemplate walks it to clear highlights and
    /// toggle colliders, and ClearTemplates destroys and empties it.
    /// </summary>
    List<GameObject> templateItems = new List<GameObject>();
    /// <summary>
    /// Highlight tint for the picked row. ShowSelectedTemplate finds the previously picked row by
    /// comparing a row's color exactly with this value.
    /// </summary>
    Color selectedColor = new Color(1.0f, 0.8156863f, 0.5372549f, 1.0f);

    /// <summary>
    /// Parsed rows of the current category, rebuilt from scratch on each successful rank reply.
    /// </summary>
    private List<PlayerInfo> rankLists = new List<PlayerInfo>();
    /// <summary>
    /// SelfRank from the last successful rank reply. InitMyTemplate shows it as "not ranked" when
    /// it is 0 or less, or above 200 for the seeding match and 1000 otherwise.
    /// </summary>
    private int myRank = 0;
    /// <summary>
    /// SelfScore from the last rank reply; InitMyTemplate clamps negatives to 0 before formatting.
    /// </summary>
    private int myProperty = 0;

    /// <summary>
    /// Built in WWWGetList before Init runs, so the pinned row's click handlers, which are
    /// registered later, find it set.
    /// </summary>
    private PlayerInfo myInfo;
    #endregion
    //------------------------------------------------------------------

    #region 覆盖函数
    private WWW m_wwwGetRank;

    /// <summary>
    /// Set by other screens. When true, Init opens the arena-score list, and ToMainCity returns to
    /// the PvE screen and clears the flag.
    /// </summary>
    public static bool isFromPve;
    /// <summary>
    /// Set by other screens. When true, Init opens the seeding-match list, and ToMainCity returns
    /// to the match notice and clears the flag.
    /// </summary>
    public static bool isFromMatchNotice;
    public bool isshowMatchNotice;

    /// <summary>
    /// CreateUI only loads the root and the close button. Everything else is wired in Init, which
    /// the GetMyInfo coroutine calls after a successful reply.
    /// </summary>
    public override void OnEnter()
    {
        if (mShare == null)
        {
            mShare = this;
        }
        CreateUI();
        GetMyInfo();
    }

    void CreateUI()
    {
        CreateUIRoot("ui_scene_rankList");
        //右上角的关闭
        GameObject closeBtn = GenericHelper.FindChildByName(mUIRoot, "btn_close");
        // Wired before any request, so closing works even when Init never runs.
        GenericHelper.NGUIOnClickSound(closeBtn, ToMainCity);
    }

    /// <summary>
    /// Sends the equipped-item request with the session cookie and a sequence number. The waiting
    /// overlay is created here and removed by WWWGetList once the response arrives.
    /// </summary>
    void GetMyInfo()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            #region 得到自身的信息
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Cookie", GameEntry.m_sSession);
            // Post-increment, so every request consumes one value of the shared GameEntry counter.
            dic.Add("seq", (GameEntry.NetSeqID++).ToString());

            // Plain HTTP to the town server. No body is passed, so WWW issues a GET.
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + getListUrl;

            mWwwGetList = new WWW(url, null, dic);
            StartCoroutine(WWWGetList());
            #endregion
        }
        Waiting.Create();
    }

    /// <summary>
    /// Only rt 0 leads to Init. On a network error, an empty body or any other rt, the screen stays
    /// without category handlers or a list.
    /// </summary>
    IEnumerator WWWGetList()
    {
        yield return mWwwGetList;
        Waiting.Destroy();
        if (mWwwGetList.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwGetList.error);
        }
        else
        {
            if (mWwwGetList.text != null && mWwwGetList.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(mWwwGetList.text);

                // When the server reports the account logged in elsewhere, the coroutine stops
                // before reading rt.
                if (GameEntry.CheckLoginAnotherPlace(jd)) yield break;

                int rt = (int)jd["rt"];
                if (rt == 0)
                {
                    //加载角色头像
                    myInfo = new PlayerInfo();
                    myInfo.playerName = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;
                    myInfo.stars = BattleStatus.mSelfCharacterBaseInfo.m_nStar;
                    myInfo.headID = BattleStatus.mSelfCharacterBaseInfo.m_nIconID;
                    myInfo.frameID = BattleStatus.mSelfCharacterBaseInfo.m_nBorderID;
                    myInfo.skinID = BattleStatus.mSelfCharacterBaseInfo.m_nBattlePetIcon;
                    myInfo.description = BattleStatus.mSelfCharacterBaseInfo.m_sDesc;
                    myInfo.area = BattleStatus.mSelfCharacterBaseInfo.m_nLocation;
                    myInfo.playerID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID;
                    //根据装扮显示模型与特效
                    JsonData UsedItems = jd["UsedItems"];
                    // UsedItems holds item IDs. Each ID is sorted into halo, trail or projectile
                    // by the band it falls in, with the bands bounded by StaticInt.ringID,
                    // traceID, bulletID and none. An ID outside all three bands is ignored, and
                    // when two IDs share a band the later one wins.
                    for (int i = 0, Count = UsedItems.Count; i < Count; i++)
                    {
                        JsonData jd1 = UsedItems[i];
                        int id = (int)jd1;
                        if (id >= StaticInt.ringID && id < StaticInt.traceID)
                        {
                            myInfo.haloID = id;
                        }
                        else if (id >= StaticInt.traceID && id < StaticInt.bulletID)
                        {
                            myInfo.traceID = id;
                        }
                        else if (id >= StaticInt.bulletID && id < StaticInt.none)
                        {
                            myInfo.bulletID = id;
                        }
                    }
                    // Reached only after myInfo is complete, which the own-card handlers rely on.
                    Init();
                }
            }
        }
    }

    //初始化选项  添加回调函数
    void Init()
    {
        #region 段位,游戏局数,游戏总积分,宠物粉丝数,玩家关注数
        //绑定回调函数并且存储到List中
        GameObject btnLevel = GenericHelper.FindChildByName(mUIRoot, "Level");
        GenericHelper.NGUIOnClickSound(btnLevel, ShowLevel);
        // options keeps the order level, games, top score, fans and then, when present, match. The
        // team, item and arena handlers highlight options[2], the TopScore button, so this order
        // must hold.
        options.Add(btnLevel);
        GameObject btnGameTimes = GenericHelper.FindChildByName(mUIRoot, "GameTimes");
        GenericHelper.NGUIOnClickSound(btnGameTimes, ShowGameTimes);
        options.Add(btnGameTimes);
        GameObject btnTopScore = GenericHelper.FindChildByName(mUIRoot, "TopScore");
        GenericHelper.NGUIOnClickSound(btnTopScore, ((GameObject tem) => { ShowGamePersonScore(); }));
        options.Add(btnTopScore);
        GameObject btnFans = GenericHelper.FindChildByName(mUIRoot, "Fans");
        GenericHelper.NGUIOnClickSound(btnFans, ShowFans);
        options.Add(btnFans);
        GameObject btnMatch = GenericHelper.FindChildByName(mUIRoot, "zhenba");
        GenericHelper.NGUIOnClickSound(btnMatch, ShowMatch);
        // The click handler is registered either way. Outside a match period the button is hidden
        // and kept out of options, so SetOptionObjects never scans it.
        if (BattleStatus.IsMatch)
        {
            options.Add(btnMatch);
        }
        else
        {
            btnMatch.SetActive(false);
        }
        #endregion

        #region 获取滚动排名列表的相关数据和资源 
        GameObject rankInfo = GenericHelper.FindChildByName(mUIRoot, "RankInfo");
        title = GenericHelper.FindChildWidgetByName<UILabel>(rankInfo, "Title");
        grid = GenericHelper.FindChildByName(mUIRoot, "UIGrid");
        template = GenericHelper.FindChildByName(grid, "Template_Item");
        // The prototype stays hidden so that only its clones appear in the grid.
        template.SetActive(false);
        myTemplate = GenericHelper.FindChildByName(rankInfo, "MyTemplate");
        GameObject scrollView = GenericHelper.FindChildByName(rankInfo, "Scroll View");
        panelInRankInfo = scrollView.GetComponent<UIPanel>();
        #endregion

        #region 获取选中玩家人物信息组件
        GameObject roleInfo = GenericHelper.FindChildByName(mUIRoot, "RoleInfo");
        playerHead = GenericHelper.FindChildWidgetByName<UISprite>(roleInfo, "PlayerHead");
        playerFrame = GenericHelper.FindChildWidgetByName<UISprite>(roleInfo, "PlayerFrame");
        playerLevel = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "PlayerLevel");
        playerName = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "Playername");
        petModel = GenericHelper.FindChildByName(roleInfo, "3DPetModel");
        btn_attention = GenericHelper.FindChildByName(roleInfo, "Btn_Attention");
        modelDisplay = GenericHelper.FindChildByName(mUIRoot, "InfoBackground");

        //模型中添加相机
        GameObject camera = GenericHelper.FindChildByName(StateManager.share.gui_2d_root, "Camera_2d", false);
        // Points the pet preview's UIViewport at the 2D UI camera. Each link is null-checked, so a
        // missing piece leaves the viewport unchanged instead of throwing.
        if (petModel != null)
        {
            Camera cm = petModel.GetComponentInChildren<Camera>();
            if (cm != null)
            {
                UIViewport viewPort = cm.GetComponent<UIViewport>();
                if (viewPort != null && camera != null && camera.GetComponent<Camera>())
                {
                    viewPort.sourceCamera = camera.GetComponent<Camera>();
                }
            }
        }
        #endregion

        //设置下拉菜单
        #region 下拉菜单，暂时没有显现，但是为了与主城中战力榜统一
        arrowDown = GenericHelper.FindChildByName(mUIRoot, "ArrowDown");
        tips5 = GenericHelper.FindChildByName(mUIRoot, "ui_tips_5");
        tips5Collider = GenericHelper.FindChildByName(tips5, "btn_bg");
        btnTeam = GenericHelper.FindChildByName(tips5, "btn_team");
        btnItem = GenericHelper.FindChildByName(tips5, "btn_item");
        btnPerson = GenericHelper.FindChildByName(tips5, "btn_person");
        // The drop-down switches among the team, item and arena score lists. Tapping its
        // background closes it, and the HideTips5(null) call makes it start closed.
        GenericHelper.NGUIOnClickSound(arrowDown, ShowTips5);
        GenericHelper.NGUIOnClickSound(btnTeam, ((GameObject tem) => { ShowGameTeamScore(); }));
        GenericHelper.NGUIOnClickSound(btnItem, ((GameObject tem) => { ShowGameItemScore(); }));
        GenericHelper.NGUIOnClickSound(btnPerson, ((GameObject tem) => { ShowGamePersonScore(); }));
        GenericHelper.NGUIOnClickSound(tips5Collider, HideTips5);
        HideTips5(null);
        #endregion

        //设置遮罩
        friendInfoPanel = GenericHelper.FindChildByName(mUIRoot, "FriendInfoPanel");
        blackBG = GenericHelper.FindChildByName(friendInfoPanel, "BlackBG");
        GenericHelper.NGUIOnClickSound(blackBG, HideFriendInfoPanel);
        // The popup starts hidden; tapping its dark background hides it again.
        HideFriendInfoPanel(null);

        //默认进来为段位，如果是从战力榜过来的请求
        if (isFromPve)
        {
            SetCurOption(RankOptions.gamePerson);
        }
        if (isFromMatchNotice)
            SetCurOption(RankOptions.match);

        // Buttons are passed along so their Selected marker lights up on success. The three score
        // lists take no button and highlight options[2] themselves.
        if (curOption == RankOptions.none) ShowLevel(btnLevel);
        else if (curOption == RankOptions.gameTimes) ShowGameTimes(btnGameTimes);
        else if (curOption == RankOptions.gameTeam) ShowGameTeamScore();
        else if (curOption == RankOptions.gameItem) ShowGameItemScore();
        else if (curOption == RankOptions.gamePerson) ShowGamePersonScore();
        else if (curOption == RankOptions.fans) ShowFans(btnFans);
        else if (curOption == RankOptions.match) ShowMatch(btnMatch);
    }

    //好友信息的弹窗
    void ShowFriendInfoPanel(PlayerInfo info)
    {
        // Fills the popup from info alone, with no request. Most child lookups are null-checked,
        // so a prefab that lacks a section simply skips it.
        friendInfoPanel.SetActive(true);
        GameObject gradeInfo = GenericHelper.FindChildByName(friendInfoPanel, "GradeInfo");
        if (gradeInfo != null)
        {
            // The grade name is derived from the star count and then selects the trophy icon; the
            // label itself shows the raw star count.
            string gradeName = ConfigInfoManager.CfgInfoMgr.GetGradeName(info.stars);
            int star = ConfigInfoManager.CfgInfoMgr.GetNeedStarNum(gradeName);
            UILabel gradeNameText = GenericHelper.FindChildWidgetByName<UILabel>(gradeInfo, "GradeName");
            if (gradeNameText != null) gradeNameText.text = gradeName;
            UISprite gradeIcon = GenericHelper.FindChildWidgetByName<UISprite>(gradeInfo, "GradeTrophy");
            if (gradeIcon != null) gradeIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetTrophyIcon(gradeName);
            UILabel gradeStars = GenericHelper.FindChildWidgetByName<UILabel>(gradeInfo, "StarInfo");
            if (gradeStars != null) gradeStars.text = info.stars.ToString();
        }

        GameObject headIconInfo = GenericHelper.FindChildByName(friendInfoPanel, "HeadFrameInfo");
        if (headIconInfo != null)
        {
            UISprite headIcon = GenericHelper.FindChildWidgetByName<UISprite>(headIconInfo, "HeadIcon");
            if (headIcon != null) headIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(info.headID);
            UISprite headFrameIcon = GenericHelper.FindChildWidgetByName<UISprite>(headIconInfo, "HeadFrameIcon");
            if (headFrameIcon != null) headFrameIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(info.frameID);
        }

        UILabel nickName = GenericHelper.FindChildWidgetByName<UILabel>(friendInfoPanel, "NickName");
        if (nickName != null) nickName.text = info.playerName;

        GameObject battleTeamInfo = GenericHelper.FindChildByName(friendInfoPanel, "BattleTeamInfo");
        if (battleTeamInfo != null)
        {
            UILabel teamName = GenericHelper.FindChildWidgetByName<UILabel>(battleTeamInfo, "TeamName");
            // The team line always shows the no-team placeholder; PlayerInfo carries no team data.
            if (teamName != null) teamName.text = StaticString.noBattleTeam;
        }

        GameObject locationInfo = GenericHelper.FindChildByName(friendInfoPanel, "LocationInfo");
        if (locationInfo != null)
        {
            UILabel location = GenericHelper.FindChildWidgetByName<UILabel>(locationInfo, "Label");
            string areaName = info.area;
            if (location != null) location.text = areaName;
        }
        GameObject desInfo = GenericHelper.FindChildByName(friendInfoPanel, "Des");
        if (desInfo != null)
        {
            UILabel teamName = GenericHelper.FindChildWidgetByName<UILabel>(desInfo, "Label");
            // A null or empty description falls back to the placeholder text.
            if (!string.IsNullOrEmpty(info.description))
                teamName.text = info.description;
            else
                teamName.text = StaticString.noSelfDescription;
        }

        GameObject btnPanel = GenericHelper.FindChildByName(friendInfoPanel, "ButtonPanel");
        if (btnPanel != null)
        {
            GameObject objFollowButton = GenericHelper.FindChildByName(btnPanel, "FollowButton");
            if (objFollowButton != null)
            {
                // The follow button is hidden on the player's own card, matched by character ID.
                if (info.playerID == BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID)
                {
                    objFollowButton.SetActive(false);
                }
                else
                {
                    objFollowButton.SetActive(true);
                    UILabel uiFollowButtonlbl = GenericHelper.FindChildWidgetByName<UILabel>(objFollowButton, "Label");
                    if (uiFollowButtonlbl != null)
                    {
                        //已关注或已拉黑时点击无效，不沿用上一张名片的关注
                        GenericHelper.NGUIOnClickSound(objFollowButton, (GameObject tem) => { });
                        // Only isFriend 0 re-registers the click to OnAttention with this row's
                        // info; a successful follow then greys the button and sets isFriend to 1.
                        // Value 1 shows the followed text on a greyed sprite. Any other value
                        // shows the blacklisted text on a normal sprite, and clicking it does
                        // nothing.
                        if (info.isFriend == 0)
                        {
                            uiFollowButtonlbl.text = StaticString.addattention;
                            objFollowButton.GetComponent<UISprite>().SetNormal();
                            GenericHelper.NGUIOnClickSound(objFollowButton, (GameObject tem) => { OnAttention(info, objFollowButton); });
                        }
                        else if (info.isFriend == 1)
                        {
                            objFollowButton.GetComponent<UISprite>().SetGrey();
                            uiFollowButtonlbl.text = StaticString.attentioned;
                        }
                        else
                        {
                            objFollowButton.GetComponent<UISprite>().SetNormal();
                            uiFollowButtonlbl.text = StaticString.blacked;
                        }
                        
                    }
                }
            }
        }
    }

    //关掉弹窗
    void HideFriendInfoPanel(GameObject go)
    {
        // Also called with null from Init, so it must not use its argument.
        friendInfoPanel.SetActive(false);
    }
    #region 更改显示
    void ShowTips5(GameObject go)
    {
        tips5.SetActive(true);
    }

    void HideTips5(GameObject go)
    {
        tips5.SetActive(false);
    }
    void SetLabelText(string str)
    {
        title.text = str;
    }
    /// <summary>
    /// Turns off the first active Selected marker found among options, then turns on the one under
    /// go. A null go returns before anything changes.
    /// </summary>
    private void SetOptionObjects(GameObject go)
    {
        if (go == null)
            return;
        foreach (var op in options)
        {
            GameObject obj = GenericHelper.FindChildByName(op, "Selected");
            if (obj && obj.activeInHierarchy)
            {
                obj.SetActive(false);
                break;
            }
        }
        if (go != null)
        {
            GameObject obj = GenericHelper.FindChildByName(go, "Selected", true);
            obj.SetActive(true);
        }
    }
    #endregion

    #region --5个类排列--
    #region 段位，局数，总积分，宠物粉丝，玩家关注数
    /// <summary>
    /// 段位 (只请求点击段位那一次，向服务器发送请求，服务器返回信息初始化)
    /// </summary>
    void ShowLevel(GameObject go)
    {
        // A click on the category already shown is ignored, unless initFromOtherPage is set; in
        // that case the flag is consumed here and the request goes out.
        if (!initFromOtherPage)
        {
            if (curOption == RankOptions.level) return;
        }
        else
        {
            initFromOtherPage = false;
        }
        // With an empty session nothing is sent, and the click has no effect.
        if (GameEntry.m_sSession != string.Empty)
        {
            #region 请求服务器数据
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Cookie", GameEntry.m_sSession);
            dic.Add("seq", (GameEntry.NetSeqID++).ToString());
            // Form body such as "type=0"; the enum value is the server's category code.
            string postData = "type=" + ((int)RankOptions.level).ToString();
            byte[] bData = System.Text.Encoding.UTF8.GetBytes(postData);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_getRank;

            m_wwwGetRank = new WWW(url, bData, dic);
            // The button is passed on so the coroutine moves the Selected marker only after a
            // successful reply.
            StartCoroutine(WaitForLevelInfo(go));
            #endregion
        }
    }

    IEnumerator WaitForLevelInfo(GameObject go)
    {
        // curOption, the title and the highlight change only when rt is 0. A failed or rejected
        // request therefore leaves the previous category active, and clicking level again retries
        // it.
        yield return m_wwwGetRank;
        if (m_wwwGetRank.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetRank.error);
        }
        else
        {
            if (m_wwwGetRank.isDone && m_wwwGetRank.text != null && m_wwwGetRank.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetRank.text);

                if (GameEntry.CheckLoginAnotherPlace(jd)) yield break;

                int nResult = (int)jd["rt"];
                if (nResult == 0)
                {
                    // The drop-down arrow is hidden for every category outside the three score
                    // lists.
                    arrowDown.SetActive(false);
                    curOption = RankOptions.level;
                    SetOptionObjects(go);

                    string level = "段位";
                    SetLabelText(level);

                    //填充数据
                    InitRankLists(jd, RankOptions.level);
                }
                else
                {
                    TipsBox.Create(StaticString.getRankFail, 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// 局数
    /// </summary>
    void ShowGameTimes(GameObject go)
    {
        // Same flow as ShowLevel, with type code 1 and the reply handled by WaitForGameTimesInfo.
        if (!initFromOtherPage)
        {
            if (curOption == RankOptions.gameTimes) return;
        }
        else
        {
            initFromOtherPage = false;
        }
        if (GameEntry.m_sSession != string.Empty)
        {
            #region 请求服务器数据
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Cookie", GameEntry.m_sSession);
            dic.Add("seq", (GameEntry.NetSeqID++).ToString());
            string postData = "type=" + ((int)RankOptions.gameTimes).ToString();
            byte[] bData = System.Text.Encoding.UTF8.GetBytes(postData);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_getRank;

            m_wwwGetRank = new WWW(url, bData, dic);
            StartCoroutine(WaitForGameTimesInfo(go));
            #endregion
        }
    }

    IEnumerator WaitForGameTimesInfo(GameObject go)
    {
        // Same handling as WaitForLevelInfo; the row values are later formatted as a number of
        // games.
        yield return m_wwwGetRank;
        if (m_wwwGetRank.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetRank.error);
        }
        else
        {
            if (m_wwwGetRank.isDone && m_wwwGetRank.text != null && m_wwwGetRank.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetRank.text);

                if (GameEntry.CheckLoginAnotherPlace(jd)) yield break;

                int nResult = (int)jd["rt"];
                if (nResult == 0)
                {
                    arrowDown.SetActive(false);

                    curOption = RankOptions.gameTimes;
                    SetOptionObjects(go);

                    string times = "游戏局数";
                    SetLabelText(times);

                    //填充数据
                    InitRankLists(jd, RankOptions.gameTimes);
                }
                else
                {
                    TipsBox.Create(StaticString.getRankFail, 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// 团体积分 (PVE战斗)
    /// </summary>
    void ShowGameTeamScore()
    {
        // The drop-down closes first, even when the click turns out to be for the category already
        // shown.
        HideTips5(null);
        if (!initFromOtherPage)
        {
            if (curOption == RankOptions.gameTeam) return;
        }
        else
        {
            initFromOtherPage = false;
        }
        if (GameEntry.m_sSession != string.Empty)
        {
            #region 请求服务器数据
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Cookie", GameEntry.m_sSession);
            dic.Add("seq", (GameEntry.NetSeqID++).ToString());
            // Team score uses type code 3.
            string postData = "type=" + ((int)RankOptions.gameTeam).ToString();
            byte[] bData = System.Text.Encoding.UTF8.GetBytes(postData);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_getRank;

            m_wwwGetRank = new WWW(url, bData, dic);
            StartCoroutine(WaitForGameTeamInfo());
            #endregion
        }
    }

    IEnumerator WaitForGameTeamInfo()
    {
        yield return m_wwwGetRank;
        if (m_wwwGetRank.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetRank.error);
        }
        else
        {
            if (m_wwwGetRank.isDone && m_wwwGetRank.text != null && m_wwwGetRank.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetRank.text);

                if (GameEntry.CheckLoginAnotherPlace(jd)) yield break;

                int nResult = (int)jd["rt"];
                if (nResult == 0)
                {
                    // The arrow stays visible, so the player can switch among team, item and
                    // arena.
                    arrowDown.SetActive(true);

                    curOption = RankOptions.gameTeam;
                    // Team, item and arena share the TopScore tab, so the highlight always goes to
                    // options[2] rather than to a passed button. This relies on the order built in
                    // Init.
                    SetOptionObjects(options[2]);

                    string score = "团战";
                    SetLabelText(score);

                    //填充数据
                    InitRankLists(jd, RankOptions.gameTeam);
                }
                else
                {
                    TipsBox.Create(StaticString.getRankFail, 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// 道具赛 积分 (道具赛战斗)
    /// </summary>
    void ShowGameItemScore()
    {
        // Same as ShowGameTeamScore, with type code 4.
        HideTips5(null);
        if (!initFromOtherPage)
        {
            if (curOption == RankOptions.gameItem) return;
        }
        else
        {
            initFromOtherPage = false;
        }
        if (GameEntry.m_sSession != string.Empty)
        {
            #region 请求服务器数据
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Cookie", GameEntry.m_sSession);
            dic.Add("seq", (GameEntry.NetSeqID++).ToString());
            string postData = "type=" + ((int)RankOptions.gameItem).ToString();
            byte[] bData = System.Text.Encoding.UTF8.GetBytes(postData);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_getRank;

            m_wwwGetRank = new WWW(url, bData, dic);
            StartCoroutine(WaitForGameItemInfo());
            #endregion
        }
    }

    IEnumerator WaitForGameItemInfo()
    {
        yield return m_wwwGetRank;
        if (m_wwwGetRank.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetRank.error);
        }
        else
        {
            if (m_wwwGetRank.isDone && m_wwwGetRank.text != null && m_wwwGetRank.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetRank.text);

                if (GameEntry.CheckLoginAnotherPlace(jd)) yield break;

                int nResult = (int)jd["rt"];
                if (nResult == 0)
                {
                    // As in the team list, the arrow stays visible and the TopScore tab takes the
                    // highlight.
                    arrowDown.SetActive(true);

                    curOption = RankOptions.gameItem;
                    SetOptionObjects(options[2]);

                    string score = "道具赛";
                    SetLabelText(score);

                    //填充数据
                    InitRankLists(jd, RankOptions.gameItem);
                }
                else
                {
                    TipsBox.Create(StaticString.getRankFail, 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// 总积分 (个别竞技场)
    /// </summary>
    void ShowGamePersonScore()
    {
        // Also reached from the TopScore tab and from the drop-down's arena entry; it sends type
        // code 2.
        HideTips5(null);
        if (!initFromOtherPage)
        {
            if (curOption == RankOptions.gamePerson) return;
        }
        else
        {
            initFromOtherPage = false;
        }
        if (GameEntry.m_sSession != string.Empty)
        {
            #region 请求服务器数据
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Cookie", GameEntry.m_sSession);
            dic.Add("seq", (GameEntry.NetSeqID++).ToString());
            string postData = "type=" + ((int)RankOptions.gamePerson).ToString();
            byte[] bData = System.Text.Encoding.UTF8.GetBytes(postData);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_getRank;

            m_wwwGetRank = new WWW(url, bData, dic);
            StartCoroutine(WaitForGamePersonInfo());
            #endregion
        }
    }

    IEnumerator WaitForGamePersonInfo()
    {
        yield return m_wwwGetRank;
        if (m_wwwGetRank.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetRank.error);
        }
        else
        {
            if (m_wwwGetRank.isDone && m_wwwGetRank.text != null && m_wwwGetRank.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetRank.text);

                if (GameEntry.CheckLoginAnotherPlace(jd)) yield break;

                int nResult = (int)jd["rt"];
                if (nResult == 0)
                {
                    // Arena completes the trio of score lists that share options[2] and the
                    // drop-down arrow.
                    arrowDown.SetActive(true);

                    curOption = RankOptions.gamePerson;
                    SetOptionObjects(options[2]);

                    string score = "竞技场";
                    SetLabelText(score);

                    //填充数据
                    InitRankLists(jd, RankOptions.gamePerson);
                }
                else
                {
                    TipsBox.Create(StaticString.getRankFail, 1.0f);
                }
            }
        }
    }


    #endregion

    /// <summary>
    /// 莫相好匹赛(比赛中的相好匹)
    /// </summary>
    void ShowMatch(GameObject go)
    {

        // Type code 6. This can be reached through isFromMatchNotice even when Init hid the match
        // button.
        if (!initFromOtherPage)
        {
            if (curOption == RankOptions.match) return;
        }
        else
        {
            initFromOtherPage = false;
        }
        if (GameEntry.m_sSession != string.Empty)
        {
            #region 请求服务器数据
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Cookie", GameEntry.m_sSession);
            dic.Add("seq", (GameEntry.NetSeqID++).ToString());
            string postData = "type=" + ((int)RankOptions.match).ToString();
            byte[] bData = System.Text.Encoding.UTF8.GetBytes(postData);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_getRank;

            m_wwwGetRank = new WWW(url, bData, dic);
            StartCoroutine(WaitForMatchInfo(go));
            #endregion
        }
    }

    IEnumerator WaitForMatchInfo(GameObject go)
    {
        yield return m_wwwGetRank;
        if (m_wwwGetRank.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetRank.error);
        }
        else
        {
            if (m_wwwGetRank.isDone && m_wwwGetRank.text != null && m_wwwGetRank.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetRank.text);

                if (GameEntry.CheckLoginAnotherPlace(jd)) yield break;

                int nResult = (int)jd["rt"];
                if (nResult == 0)
                {
                    // Here the reply also feeds the one-time qualification tip in InitRankLists.
                    arrowDown.SetActive(false);

                    curOption = RankOptions.match;
                    SetOptionObjects(go);

                    string fan = "海选赛";
                    SetLabelText(fan);

                    //填充数据
                    InitRankLists(jd, RankOptions.match);
                }
                else
                {
                    TipsBox.Create(StaticString.getRankFail, 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// 粉丝 (排名不固定)
    /// </summary>
    void ShowFans(GameObject go)
    {
        // Type code 5; otherwise the same flow as ShowLevel.
        if (!initFromOtherPage)
        {
            if (curOption == RankOptions.fans) return;
        }
        else
        {
            initFromOtherPage = false;
        }
        if (GameEntry.m_sSession != string.Empty)
        {
            #region 请求服务器数据
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Cookie", GameEntry.m_sSession);
            dic.Add("seq", (GameEntry.NetSeqID++).ToString());
            string postData = "type=" + ((int)RankOptions.fans).ToString();
            byte[] bData = System.Text.Encoding.UTF8.GetBytes(postData);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + m_getRank;

            m_wwwGetRank = new WWW(url, bData, dic);
            StartCoroutine(WaitForFansInfo(go));
            #endregion
        }
    }

    IEnumerator WaitForFansInfo(GameObject go)
    {
        yield return m_wwwGetRank;
        if (m_wwwGetRank.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetRank.error);
        }
        else
        {
            if (m_wwwGetRank.isDone && m_wwwGetRank.text != null && m_wwwGetRank.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetRank.text);

                if (GameEntry.CheckLoginAnotherPlace(jd)) yield break;

                int nResult = (int)jd["rt"];
                if (nResult == 0)
                {
                    // Fans is outside the score group, so the drop-down arrow is hidden.
                    arrowDown.SetActive(false);

                    curOption = RankOptions.fans;
                    SetOptionObjects(go);

                    string fan = "粉丝数";
                    SetLabelText(fan);

                    //填充数据
                    InitRankLists(jd, RankOptions.fans);
                }
                else
                {
                    TipsBox.Create(StaticString.getRankFail, 1.0f);
                }
            }
        }
    }

    #endregion

    #region 填充和初始化数据
    //传宠物外形ID
    void InitRankLists(JsonData jd, RankOptions o)
    {
        // Old rows are cleared before anything is read, so even an empty reply leaves the grid
        // empty.
        rankLists.Clear();
        ClearTemplates();

        JsonData subjd = jd["RankList"];
        // SelfRank and SelfScore are cast straight to int, so every rank reply is expected to
        // include both.
        myRank = (int)jd["SelfRank"];
        Debug.Log("名次：" + myRank);
        int rank = myRank;

        //比赛（特殊处理）
        if (BattleStatus.IsMatchTimeEnd && !PlayerPrefs.HasKey(BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID + "isshowMatchNotice"))
        {
            if (o == RankOptions.match)
            {
                if (rank > 0 && rank <= MATCHRANKLIMIT)
                {
                    TipsBox.Create("你获得了海选赛第" + rank + "名，恭喜您获得参与淘汰赛的资格", 2);
                    PlayerPrefs.SetInt(BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID + "isshowMatchNotice", 0);
                }
                else
                {
                    TipsBox.Create("很遗憾你没有获得前" + MATCHRANKLIMIT + "名，无法参加正式比赛", 2);
                    PlayerPrefs.SetInt(BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID + "isshowMatchNotice", 1);
                }
            }
        }

        myProperty = (int)jd["SelfScore"];
        int nListCount = subjd.Count;
        // Empty list: stops projectile firing (OnUpdate then destroys live projectiles) and
        // removes the pet model. It returns before SetTemplate, so the pinned row keeps its
        // previous text.
        if (nListCount == 0)
        {
            playTrace = false;
            canPlayBullet = false;
            TipsBox.Create(StaticString.noRank, 1.0f);
            #region 移除模型
            if (objNewPet != null)
            {
                DestroyImmediate(objNewPet.gameObject);
                objNewPet = null;
            }
            #endregion
            return;
        }

        // The match list shows up to 200 rows and the others 30; longer lists are cut. The same
        // number becomes the grid's maxPerLine, so the rows never wrap to a second line.
        if (o == RankOptions.match) kGridNumber = 200;
        else kGridNumber = 30;

        grid.GetComponent<UIGrid>().maxPerLine = kGridNumber;
        if (nListCount > kGridNumber)
            nListCount = kGridNumber;

        for (int i = 0; i < nListCount; i++)
        {
            PlayerInfo info = new PlayerInfo();
            info.ranking = i + 1;
            info.playerID = (int)subjd[i]["ID"];
            info.playerName = (string)subjd[i]["Name"];

            info.headID = (int)subjd[i]["Icon"];
            info.frameID = (int)subjd[i]["Border"];

            info.refProperty = (int)subjd[i]["Score"];
            info.isFriend = (int)subjd[i]["bFriend"];

            info.stars = (int)subjd[i]["Star"];
            info.haloID = (int)subjd[i]["Halo"];
            info.traceID = (int)subjd[i]["Trail"];
            info.bulletID = (int)subjd[i]["Bullet"];
            // Pet 0 maps to StaticInt.PetID; otherwise the code is (Pet % PetID) * 10 + PetID, and
            // Skin is then added. With PetID written P and larger than the numbers involved, Pet 3
            // and Skin 2 give 3*10 + P + 2 = P + 32.
            int p = (int)subjd[i]["Pet"];
            if (p == 0)
            {
                p = StaticInt.PetID;
            }
            else
            {
                p = p % StaticInt.PetID;
                p = p * 10;
                p = p + StaticInt.PetID;
            }
            info.skinID = p + (int)subjd[i]["Skin"];
            // A missing or null Desc becomes an empty string, so ShowFriendInfoPanel shows its
            // placeholder.
            if (subjd[i]["Desc"] == null)
            {
                info.description = string.Empty;
            }
            else
            {
                info.description = (string)subjd[i]["Desc"];
            }

            // Area goes straight into the location line of the info popup.
            info.area = (string)subjd[i]["Area"];
            rankLists.Add(info);
        }
        SetTemplate(rankLists);
    }

    //设置模板
    void SetTemplate(List<PlayerInfo> lists)
    {
        for (int i = 0, count = lists.Count; i < count; i++)
        {
            // Each clone is added to templateItems so ClearTemplates can remove it on the next
            // rebuild or on leave.
            GameObject go = NGUITools.AddChild(grid, template);
            go.SetActive(true);
            templateItems.Add(go);
            InitTemplateByOptions(go, lists[i]);
            // The first row is selected automatically, which highlights it and loads its pet
            // model.
            if (i == 0)
            {
                changePetModel(lists[i], go);
            }
        }

        // Zeroing the panel position and the clip offset scrolls back to the top; otherwise a new
        // list would open at the old scroll offset.
        panelInRankInfo.gameObject.transform.localPosition = Vector3.zero;
        panelInRankInfo.clipOffset = Vector2.zero;
        // repositionNow makes UIGrid lay out the new clones on its next update.
        grid.GetComponent<UIGrid>().repositionNow = true;
        // The pinned row is refreshed after the list because it reads curOption, myRank and
        // myProperty set by the same reply.
        InitMyTemplate();
        myTemplate.SetActive(true);
        petModel.SetActive(true);
    }

    //固定的模板
    void InitMyTemplate()
    {
        #region 记录值1
        // The value text uses the same category rules as InitTemplateByOptions, applied to
        // SelfScore.
        UILabel rankLabel = GenericHelper.FindChildWidgetByName<UILabel>(myTemplate, "Label");
        if (rankLabel)
        {
            if (myProperty < 0)
            {
                myProperty = 0;
            }

            string value = string.Empty;
            if (curOption == RankOptions.level) value = StateRoleInfo.ConfigInfo.GetGradeName(myProperty);
            else if (curOption == RankOptions.gameTimes) value = string.Format("{0}场", myProperty);
            else if (curOption == RankOptions.gamePerson || curOption == RankOptions.gameTeam || curOption == RankOptions.gameItem)
            {
                //这里要特殊编辑
                int s = myProperty;
                // A nonzero score s becomes (s-1)^2 + 10 grams; 0 stays 0. For example, 5 gives 26
                // grams, 41 gives 1610 grams and shows as 2 kilograms, and 1001 gives 1000010
                // grams and shows as 1 ton. The arithmetic is done in int.
                if (s != 0) { s--; s *= s; s += 10; }
                string weight = string.Empty;
                // Below 1000 the gram count is shown as is, below 1000000 in kilograms, and above
                // that in tons. Math.Round rounds halves to even, so 2500 grams shows as 2
                // kilograms.
                if (s < 1000) weight = s.ToString() + "克";
                else if (s < 1000000)
                {
                    double p = s / 1000.0;
                    weight = Math.Round(p).ToString() + "千克";
                }
                else
                {
                    double p = s / 1000000.0;
                    weight = Math.Round(p).ToString() + "吨";
                }
                value = weight;
            }
            else if (curOption == RankOptions.fans) value = string.Format("{0}位", myProperty);
            else if (curOption == RankOptions.match) value = string.Format("{0}分", myProperty);

            rankLabel.text = value;
        }
        #endregion
        #region 记录值2
        UILabel rank = GenericHelper.FindChildWidgetByName<UILabel>(myTemplate, "Rank");
        if (rank)
        {
            string rankCount;
            int lessValue;
            // Example: rank 150 shows "150" in the match list; rank 1200 in any other list, or
            // rank 0, shows the not-ranked text.
            if (curOption == RankOptions.match)
            {
                rankCount = myRank.ToString();
                lessValue = 200;
            }
            else
            {
                rankCount = myRank.ToString();
                lessValue = 1000;
            }
            if (myRank > lessValue || myRank <= 0)
            {
                rankCount = "未上榜";
            }
            rank.text = rankCount;
        }
        #endregion

        #region 记录值3--过多
        UILabel nickName = GenericHelper.FindChildWidgetByName<UILabel>(myTemplate, "Name");
        if (nickName)
        {
            // The name and icons come from BattleStatus rather than from the reply, so they stay
            // correct even when the player is not in the list.
            nickName.text = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;
        }
        UISprite headIcon = GenericHelper.FindChildWidgetByName<UISprite>(myTemplate, "HeadIcon");
        if (headIcon)
        {
            headIcon.spriteName = StateRoleInfo.ConfigInfo.GetHeadIconName(BattleStatus.mSelfCharacterBaseInfo.m_nIconID);
        }
        UISprite frameIcon = GenericHelper.FindChildWidgetByName<UISprite>(myTemplate, "FrameIcon");
        if (frameIcon)
        {
            frameIcon.spriteName = StateRoleInfo.ConfigInfo.GetFrameIconName(BattleStatus.mSelfCharacterBaseInfo.m_nBorderID);
            // Tapping the frame icon opens the player's own card, built from myInfo.
            GenericHelper.NGUIOnClickSound(frameIcon.gameObject, ((GameObject tem) => { ShowFriendInfoPanel(myInfo); }));
        }
        #endregion

        // Tapping the pinned row shows the player's own pet with the items equipped in WWWGetList.
        GenericHelper.NGUIOnClickSound(myTemplate, (GameObject tem) => { changePetModel(myInfo, myTemplate); });
        //model skin and effects
    }

    //初始化列表
    void InitTemplateByOptions(GameObject go, PlayerInfo info)
    {
        #region 记录值
        UILabel rank = GenericHelper.FindChildWidgetByName<UILabel>(go, "Rank");
        if (rank)
        {
            // Shows the list position, not SelfRank; the pinned row shows SelfRank instead.
            rank.text = info.ranking.ToString();
        }

        UISprite headIcon = GenericHelper.FindChildWidgetByName<UISprite>(go, "HeadIcon");
        if (headIcon)
        {
            headIcon.spriteName = StateRoleInfo.ConfigInfo.GetHeadIconName(info.headID);
            // Tapping a row's head icon opens that player's card; the lambda captures this row's
            // info.
            GenericHelper.NGUIOnClickSound(headIcon.gameObject, ((GameObject tem) => { ShowFriendInfoPanel(info); }));
        }

        UISprite frameIcon = GenericHelper.FindChildWidgetByName<UISprite>(go, "FrameIcon");
        if (frameIcon)
        {
            frameIcon.spriteName = StateRoleInfo.ConfigInfo.GetFrameIconName(info.frameID);
        }

        UILabel nickName = GenericHelper.FindChildWidgetByName<UILabel>(go, "Name");
        if (nickName)
        {
            nickName.text = info.playerName;
        }

        UILabel totalRating = GenericHelper.FindChildWidgetByName<UILabel>(go, "Label");
        if (totalRating)
        {
            string value = string.Empty;
            if (curOption == RankOptions.level) value = StateRoleInfo.ConfigInfo.GetGradeName(info.refProperty);
            else if (curOption == RankOptions.gameTimes) value = string.Format("{0}场", info.refProperty);
            else if (curOption == RankOptions.gamePerson || curOption == RankOptions.gameTeam || curOption == RankOptions.gameItem)
            {
                double p = info.refProperty;
                // Same weight formula as the pinned row, computed in double. A score of 1 gives
                // 0*0 + 10 = 10 grams, while 0 skips the formula and shows 0 grams.
                if (p != 0) { p--; p *= p; p += 10; }
                string weight = string.Empty;
                if (p < 1000) weight = p.ToString() + "克";
                else if (p < 1000000)
                {
                    double q = p / 1000;
                    weight = Math.Round(q).ToString() + "千克";
                }
                else
                {
                    double q = p / 1000000;
                    weight = Math.Round(q).ToString() + "吨";
                }
                value = weight;
            }
            else if (curOption == RankOptions.fans) value = string.Format("{0}位", info.refProperty);
            else if (curOption == RankOptions.match) value = string.Format("{0}分", info.refProperty);
            totalRating.text = value;
        }
        #endregion

        #region 关注信息
        GameObject attention = GenericHelper.FindChildByName(go, "Attention");
        // The row's Attention child sends a follow request directly, without opening the popup.
        GenericHelper.NGUIOnClickSound(attention, (GameObject tem) => { OnAttention(info, attention); });
        #endregion

        // Tapping anywhere else on the row loads that player's pet and highlights the row.
        GenericHelper.NGUIOnClickSound(go, (GameObject tem) => { changePetModel(info, go); });
        //model skin and effects
    }

    /// <summary>
    /// Returns the first of five tier keywords found in str, tested in a fixed order. When none is
    /// found it returns the first keyword.
    /// </summary>
    string GetGroupName(string str)
    {
        string ret = string.Empty;
        if (str.Contains("青铜")) ret = "青铜";
        else if (str.Contains("白银")) ret = "白银";
        else if (str.Contains("黄金")) ret = "黄金";
        else if (str.Contains("大师")) ret = "大师";
        else if (str.Contains("王者")) ret = "王者";
        else ret = "青铜";
        return ret;
    }

    //显示被选中的模板
    void ShowSelectedTemplate(GameObject go)
    {
        // Every row's collider is disabled and any row still wearing selectedColor is reset to
        // white, including its UIButton default color so hover does not restore the tint.
        foreach (var item in templateItems)
        {
            item.GetComponent<BoxCollider>().enabled = false;
            UISprite bg = GenericHelper.FindChildWidgetByName<UISprite>(item,"Button" );
            if (bg && bg.color == selectedColor)
            {
                UIButton button = item.GetComponent<UIButton>();
                if (button)
                    button.defaultColor = Color.white;
                bg.color = Color.white;
            }
        }
        UISprite select = GenericHelper.FindChildWidgetByName<UISprite>(go, "Button");
        if (select)
        {
            UIButton button = go.GetComponent<UIButton>();
            if (button)
                button.defaultColor = selectedColor;
            select.color = selectedColor;
        }
        // Started by name. The colliders come back after 0.2 s, which blocks a second pick while
        // the previous model is being replaced.
        StartCoroutine("WaitForBoxCollider");
    }

    IEnumerator WaitForBoxCollider()
    {
        yield return new WaitForSeconds(0.2f);
        foreach (var item in templateItems)
        {
            item.GetComponent<BoxCollider>().enabled = true;
        }
    }
    #endregion

    /// <summary>
    /// Sets the layer on obj and, depth first, on every descendant; null does nothing.
    /// </summary>
    public static void setObjectChildLayer(GameObject obj, int nLayer)
    {
        if (obj != null)
        {
            obj.layer = nLayer;
            for (int i = 0; i < obj.transform.childCount; ++i)
            {
                setObjectChildLayer(obj.transform.GetChild(i).gameObject, nLayer);
            }
        }
    }

    /// <summary>
    /// The pet instance currently shown. changePetModel and the empty-list path destroy it before
    /// clearing it, and projectiles copy its position.
    /// </summary>
    private GameObject objNewPet = null;
    /// <summary>
    /// Effect prefab loaded in changePetModel and cloned by InitBullet for each projectile.
    /// </summary>
    private GameObject bulletPrefab = null;
    /// <summary>
    /// Seconds left until the next volley; OnUpdate counts it down while canPlayBullet is set.
    /// </summary>
    private float countTime = 0.0f;
    private bool canPlayBullet = false;//超时不发射子弹

    /// <summary>
    /// Row cap for the current list, set in InitRankLists to 200 for the match list and 30 for the
    /// others.
    /// </summary>
    private int kGridNumber = 30;
    /// <summary>
    /// Local position of the pet under petModel; projectiles start just below it.
    /// </summary>
    private Vector3 startPost = new Vector3(-162f, -630f, 2700f);

    private float kIntervalTime = 3.0f;//Time.now忽略外部时间影响

    //改变宠物模型
    void changePetModel(PlayerInfo info, GameObject go)
    {
        // A null info does nothing, so the previous model and highlight stay.
        if (info != null)
        {
            #region 移除之前模型
            // The old pet is destroyed immediately, so only one model ever sits under petModel.
            if (objNewPet != null)
            {
                DestroyImmediate(objNewPet.gameObject);
                objNewPet = null;
            }
            #endregion
            ShowSelectedTemplate(go);
            if (playerHead)
            {
                playerHead.spriteName = StateRoleInfo.ConfigInfo.GetHeadIconName(info.headID);
            }
            if (playerFrame)
            {
                playerFrame.spriteName = StateRoleInfo.ConfigInfo.GetFrameIconName(info.frameID);
            }
            if (playerName)
            {
                playerName.text = info.playerName;
            }
            if (playerLevel)
            {
                string str = StateRoleInfo.ConfigInfo.GetGradeName(info.stars);
                playerLevel.text = str;
            }
            #region 模型
            // Reverses the InitRankLists encoding. With PetID written P and larger than the
            // numbers involved, skinID P + 32 gives 32 / 10 = 3, so the model key is P + 3. The
            // skin part is dropped here.
            int skinID = info.skinID % StaticInt.PetID;
            skinID = skinID / 10;
            skinID = skinID + StaticInt.PetID;
            string modelID = ConfigInfoManager.CfgInfoMgr.GetPetModelName(skinID);
            string alternatePath = null;

            SkinConfig value;
            // When the full skinID has a skin entry, that entry's model name is loaded, and the
            // plain pet model becomes the alternate path passed to ResManager.LoadModel.
            if (ConfigInfoManager.CfgInfoMgr.m_SkinInfo.TryGetValue(info.skinID, out value) && value != null)
            {
                alternatePath = modelID;
                modelID = value.ModelName;
            }
            objNewPet = (GameObject)Instantiate(ResManager.LoadModel(modelID, string.Empty, alternatePath));
            #endregion
            if (objNewPet != null)
            {
                objNewPet.transform.parent = petModel.transform;
                // Hands the new pet to CharacterRotate on the background, so dragging turns this
                // model.
                modelDisplay.GetComponent<CharacterRotate>().rotateGroup = objNewPet.transform;
                objNewPet.transform.localEulerAngles = Vector3.zero;
                objNewPet.transform.localPosition = startPost;
                // The pet is placed at startPost, turned 165 degrees about Y and scaled to
                // 500x450x450 to fit the preview.
                objNewPet.transform.Rotate(new Vector3(0, 165, 0));
                objNewPet.transform.localScale = new Vector3(500, 450, 450);

                //播放动画
                Animation animation = objNewPet.GetComponent<Animation>();
                if (animation != null)
                {
                    // The walk clip loops, so the preview keeps moving while projectiles fire.
                    animation.Play("walk");
                    animation.wrapMode = WrapMode.Loop;
                }

                //阴影贴图
                Transform shadowNode = objNewPet.transform.Find("shadow");
                if (shadowNode != null)
                {
                    // The shadow's Y is set to 0 so that it sits at the pet's base.
                    shadowNode.localPosition = new Vector3(shadowNode.localPosition.x, 0.0f, shadowNode.localPosition.z);
                }

                #region 添加光环
                string haloResPath = string.Empty; 
                ItemConfig haloConfig = ConfigInfoManager.CfgInfoMgr.GetItemConfig(info.haloID);
                if (haloConfig != null)
                {
                    haloResPath = "Effects/" + haloConfig.Effect;
                }
                else
                    haloResPath = "Effects/ring_green";

                GameObject halo = ResManager.LoadNGUIRes(haloResPath);

                // The halo and trail are instantiated as children of the pet, so destroying the
                // pet also removes them.
                GameObject haloObj = NGUITools.AddChild(objNewPet, halo);
                setObjectChildLayer(halo, LayerMask.NameToLayer("player"));
                #endregion

                #region 添加拖尾
                string traceResPath = string.Empty;
                ItemConfig traceConfig = ConfigInfoManager.CfgInfoMgr.GetItemConfig(info.traceID); 
                if (traceConfig != null)
                {
                    traceResPath = "Effects/" + traceConfig.Effect;
                }
                else
                {
                    traceResPath = "Effects/move_smoke";
                }

                GameObject trace = ResManager.LoadNGUIRes(traceResPath);
                setObjectChildLayer(trace, LayerMask.NameToLayer("player"));

                GameObject traceObj = NGUITools.AddChild(objNewPet, trace);
                setObjectChildLayer(halo, LayerMask.NameToLayer("player"));
                #endregion

                #region 添加子弹特效
                string bulletResPath = string.Empty;
                ItemConfig bulletConfig = ConfigInfoManager.CfgInfoMgr.GetItemConfig(info.bulletID);
                if (bulletConfig != null)
                {
                    bulletResPath = "Effects/" + bulletConfig.Effect;
                }
                else
                    bulletResPath = "Effects/emissionball";

                // Only the projectile prefab is stored; InitBullet clones it for each shot.
                bulletPrefab = ResManager.LoadNGUIRes(bulletResPath);
                setObjectChildLayer(bulletPrefab, LayerMask.NameToLayer("player"));
                #endregion

                playTrace = true;
                canPlayBullet = true;
                // Arming the countdown with the full interval makes the first volley fire
                // kIntervalTime seconds after the pet appears.
                countTime = kIntervalTime;
            }
        }
    }

    List<GameObject> bullets = new List<GameObject>();
    float kBulletSpeed = 10.0f;

    /// <summary>
    /// While canPlayBullet is set, the countdown fires a volley every kIntervalTime seconds and
    /// moves every live projectile. Once it is cleared, all live projectiles are destroyed and the
    /// list is emptied.
    /// </summary>
    public override void OnUpdate()
    {
        if (canPlayBullet)
        {
            countTime -= Time.deltaTime;
            //发射子弹
            if (countTime <= 0.0f)
            {
                countTime = kIntervalTime;
                // Started by name, so that the else branch can stop a volley that is still
                // spawning.
                StartCoroutine("InitBullet");
            }
            #region 移动子弹位置
            if (bullets.Count > 0)
            {
                foreach (var buleet in bullets)
                {
                    // Each projectile moves along its own forward direction by kBulletSpeed units
                    // each frame, so its speed follows the frame rate.
                    buleet.transform.localPosition += (buleet.transform.forward*kBulletSpeed);
                }
            }
            #endregion
        }
        else
        {
            //子弹销毁
            if (bullets.Count > 0)
            {
                StopCoroutine("InitBullet");
                foreach (var buleet in bullets)
                {
                    StopCoroutine("DestroyBullet");
                    Destroy(buleet);
                }
                bullets.Clear();
            }
        }
    }

    /// <summary>
    /// Spawns three projectiles 0.5 s apart under petModel, each with a thin 0.4 s trail. Each one
    /// is scheduled for removal 1.5 s after it spawns, so a volley lasts about 2.5 s before the
    /// next one starts at 3 s.
    /// </summary>
    IEnumerator InitBullet()
    {
        GameObject bullet1 = NGUITools.AddChild(petModel, bulletPrefab);
        TrailRenderer tr1 = bullet1.GetComponentInChildren<TrailRenderer>();
        if (tr1)
        {
            tr1.time = 0.4f;
            tr1.startWidth = 0.1f;
            tr1.endWidth = 0.1f;
        }

        if (bullet1)
        {
            bullets.Add(bullet1);
        }
        // Aligns the projectile with the pet's current position and rotation; with no pet it is
        // destroyed.
        SetBulletProperty(bullet1);
        StartCoroutine("DestroyBullet", bullet1);
        yield return new WaitForSeconds(0.5f);
        GameObject bullet2 = NGUITools.AddChild(petModel, bulletPrefab);
        TrailRenderer tr2 = bullet2.GetComponentInChildren<TrailRenderer>();
        if (tr2)
        {
            tr2.time = 0.4f;
            tr2.startWidth = 0.1f;
            tr2.endWidth = 0.1f;
        }
        if (bullet2)
        {
            bullets.Add(bullet2);
        }
        SetBulletProperty(bullet2);
        StartCoroutine( "DestroyBullet",bullet2);
        yield return new WaitForSeconds(0.5f);
        
        GameObject bullet3 = NGUITools.AddChild(petModel, bulletPrefab);
        TrailRenderer tr3 = bullet3.GetComponentInChildren<TrailRenderer>();
        if (tr3)
        {
            tr3.time = 0.4f;
            tr3.startWidth = 0.1f;
            tr3.endWidth = 0.1f;
        }
        if (bullet3)
        {
            bullets.Add(bullet3);
        }
        SetBulletProperty(bullet3);
        StartCoroutine("DestroyBullet", bullet3);
    }

    void SetBulletProperty(GameObject go)
    {
        go.transform.localEulerAngles = Vector3.zero;
        if (objNewPet != null)
        {
            // 0.1 units below the pet and scaled by 100; the angles are copied so the projectile
            // flies the way the pet faces.
            go.transform.localPosition = objNewPet.transform.localPosition + new Vector3(0, -0.1f, 0);
            go.transform.localScale = new Vector3(100, 100, 100);
            if (objNewPet != null && go!=null)
            {
                go.transform.localEulerAngles = objNewPet.transform.localEulerAngles;
            }
        }
        else
        {
            Destroy(go);
        }
    }

    /// <summary>
    /// Removes the projectile from bullets before destroying it, so OnUpdate never moves a
    /// destroyed object through the list.
    /// </summary>
    IEnumerator DestroyBullet(GameObject go)
    {
        yield return new WaitForSeconds(1.5f);
        if (bullets.Contains(go))
        {
            bullets.Remove(go);
        }
        Destroy(go);
    }

    /// <summary>
    /// Destroys every row clone; the hidden prototype and the pinned row are not in the list.
    /// </summary>
    void ClearTemplates()
    {
        foreach (var item in templateItems)
        {
            Destroy(item);
        }
        templateItems.Clear();
    }

    /// <summary>
    /// The return target follows the first flag set, checked in the order PvE, match notice, then
    /// item-match screen, and that flag is cleared before leaving. With no flag set, it goes back
    /// to the plain main city.
    /// </summary>
    void ToMainCity(GameObject go)
    {
        if (isFromPve)
        {
            isFromPve = false;
            StateMainCity.share.ToPve();
        }
        else if (isFromMatchNotice)
        {
            isFromMatchNotice = false;
            StateMainCity.share.ToMatchNotice();
        }
        else if (BattleStatus.ToRankFromProp)
        {
            BattleStatus.ToRankFromProp = false;
            StateMainCity.share.ToProp();
        }
        else
        {
            StateMainCity.share.ToNull(true);
        }
    }

    public override void OnLeave()
    {
        // Resetting curOption makes the next entry open the level list, unless another screen
        // calls SetCurOption first.
        curOption = RankOptions.none;
        // Init appends to options on every entry, so it must be emptied here to keep options[2]
        // pointing at the TopScore button.
        options.Clear();
        foreach (var bullet in bullets)
        {
            // Stops every coroutine on this state, including pending rank and follow replies,
            // before the projectiles are destroyed.
            StopAllCoroutines();
            Destroy(bullet);
        }
        bullets.Clear();
        rankLists.Clear();
        ClearTemplates();
        base.OnLeave();
    }

    //记粉
    void OnAttention(PlayerInfo info, GameObject go)
    {
        // With an empty session the tap does nothing.
        if (GameEntry.m_sSession != string.Empty)
        {
            #region 请求关注信息
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Cookie", GameEntry.m_sSession);
            dic.Add("seq", (GameEntry.NetSeqID++).ToString());

            string postData;
            // The body carries only the target's player ID, e.g. "id=12345".
            postData = "id=" + info.playerID.ToString();
            byte[] bData = System.Text.Encoding.UTF8.GetBytes(postData);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + addAttentionUrl;

            mWwwAddAttention = new WWW(url, bData, dic);
            StartCoroutine(WwwAddAttention(go, info));
            #endregion
        }
    }

    /// <summary>
    /// On rt 0 it shows success, relabels and greys the button, and sets info.isFriend to 1, so
    /// reopening the card shows the followed state. rt 1 shows the failure tip, and any other rt
    /// shows the blacklisted tip without changing the button.
    /// </summary>
    IEnumerator WwwAddAttention(GameObject go, PlayerInfo info)
    {
        yield return mWwwAddAttention;
        if (mWwwAddAttention.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwAddAttention.error);
        }
        else
        {
            if (mWwwAddAttention.text != null && mWwwAddAttention.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(mWwwAddAttention.text);

                if (GameEntry.CheckLoginAnotherPlace(jd)) yield break;

                int nResult = (int)jd["rt"];
                if (nResult == 0)
                {
                    TipsBox.Create(StaticString.attentionSuccess, 1.0f);
                    UILabel uiFollowButtonlbl = GenericHelper.FindChildWidgetByName<UILabel>(go, "Label");
                    if (uiFollowButtonlbl)
                    {
                        uiFollowButtonlbl.text = StaticString.attentioned;
                    }
                    go.GetComponent<UISprite>().SetGrey();
                    info.isFriend = 1;
                }
                else if (nResult == 1)
                {
                    TipsBox.Create(StaticString.attentionFailure, 1.0f);
                }
                else
                {
                    TipsBox.Create(StaticString.alreadyblack, 1.0f);
                }
            }
        }
    }
    #endregion

}
