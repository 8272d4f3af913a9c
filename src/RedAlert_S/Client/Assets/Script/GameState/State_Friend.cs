/*
 * Drives a social screen with Find, Love, Fans and black tabs, whose lists are fetched a page at a
 * time from the town server over HTTP POST and shown as NGUI rows cloned from a template. OnEnter
 * builds the UI root, and Init then wires every button, restores the remembered sort choices and
 * opens the starting tab. Each tab handler calls ToOption to switch the visuals and then
 * QuestGetList, whose coroutine WWWGetList parses the JSON, updates the shared totals and page
 * label, and calls the matching Init*Items method. Row buttons lead to ID searches, a per-row
 * action menu, the role-info and private-chat screens, or follow, unfollow, ban and unban
 * requests; those request coroutines reload a list when the server answers. Static fields keep the
 * sort orders and the last found player alive between instances, and OnLeave clears them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;
using ProtoLib;
using System.IO;

public class StateFriend : SceneState
{
    /// <summary>
    /// Red dot under the fans_off tab. OnUpdate shows it when new fans arrive while another tab is
    /// open, and ToOption hides it when the Fans tab is entered.
    /// </summary>
    GameObject newFansRedpot;

    /// <summary>
    /// Backing field for share. OnEnter sets it and OnLeave nulls it, so it is null whenever this
    /// screen is not active.
    /// </summary>
    protected static StateFriend mShare = null;

    public enum OptionType
    {
        none,
        Find,
        Love,
        Fans,
        black,
    }
    /// <summary>
    /// The tab currently shown. Init sets it to none so the first ToOption call is not skipped by
    /// its same-tab check. WWWGetList and WWWFindFriendById read it when a response arrives to
    /// decide which list the response fills.
    /// </summary>
    OptionType mCurOptionType;

    // find页
    GameObject FindOption;
    // love页
    GameObject LoveOption;
    /// <summary>
    /// The shown page of followed players, parsed from the last list response. Every response or
    /// search hit replaces it rather than appending. It stays null until the first Love response,
    /// and OnLoveSort treats null as nothing loaded yet.
    /// </summary>
    List<FriendBaseInfo> mAttentions;
    /// <summary>
    /// Offset of the first entry on the shown Love page. It only moves in steps of pagenum or
    /// resets to 0, so it stays a multiple of 8 (0, 8, 16, …). It is sent to the server and used to
    /// work out the page number.
    /// </summary>
    int loveNextOffset = 0;
    // fans页
    GameObject FansOption;
    List<FriendBaseInfo> mFans;
    /// <summary>
    /// Same role as loveNextOffset, for the Fans tab.
    /// </summary>
    int fansNextOffset = 0;
    // black页
    GameObject BlackOption;
    /// <summary>
    /// The shown page of banned players, built by CreateBlackInfo, so it holds BanInfo and not
    /// FriendBaseInfo.
    /// </summary>
    List<BanInfo> mBlacks;
    /// <summary>
    /// Same role as loveNextOffset, for the black tab.
    /// </summary>
    int BlackNextOffset = 0;
    /// <summary>
    /// Entries per page. Every offset step, page count and page number divides or multiplies by it;
    /// offsets 0, 8 and 16 map to pages 1, 2 and 3.
    /// </summary>
    int pagenum = 8;

    // 页签find
    GameObject find;
    // 页签love
    GameObject love;
    // 页签fans
    GameObject fans;
    // 页签black
    GameObject black;
    // 页签duishou
    GameObject duishou;

    /// <summary>
    /// ToOption shows the four "_off" variants and then hides the one belonging to the chosen tab,
    /// so exactly one of those tabs shows its selected look. duishouoff is never touched by
    /// ToOption.
    /// </summary>
    GameObject findoff;
    GameObject loveoff;
    GameObject fansoff;
    GameObject blackoff;
    GameObject duishouoff;

    // love屏页面数
    int lovenum = 0;
    // fans屏页面数
    int fansnum = 0;
    // black屏页面数
    int blacknum = 0;

    /// <summary>
    /// "current/total" page labels. The *ListReset methods and every search result set them back to
    /// "1/1".
    /// </summary>
    UILabel labelLovePage;
    UILabel labelFansPage;
    UILabel labelBlackPage;

    /// <summary>
    /// Static so the chosen sort survives leaving and re-entering. Init maps 1/2 back to the Love
    /// popup's first/second item and 3/4 to the Fans popup's first/second item. Only the sort
    /// handlers write them. ResetAllPrivateStatic sets them to 0, which leaves each popup on its
    /// default value.
    /// </summary>
    static int loveorder = 0;
    static int fansorder = 0;

    string getListUrl = "/game/friend/getsociallist";    
    /// <summary>
    /// Each WWW field holds the in-flight request its coroutine waits on. Starting another request
    /// of the same kind overwrites the field.
    /// </summary>
    WWW mWwwGetList = null;

    string searchPlayerUrl = "/game/friend/searchplayer";
    WWW mWwwSearchPlayer = null;

    string addAttentionUrl = "/game/friend/addattention";
    WWW mWwwAddAttention = null;
    string removeAttentionUrl = "/game/friend/removeattention";
    WWW mWwwRemoveAttention = null;

    /// <summary>
    /// One endpoint serves all three tab searches. The body's type selects the list searched: 0 for
    /// Love, 1 for Fans, 2 for black.
    /// </summary>
    string searchFriendUrl = "/game/friend/searchinfriend";
    WWW mWwwSearchFriend = null;

    string addBanUrl = "/game/friend/addban";
    WWW mWwwAddBan = null;
    string delBanUrl = "/game/friend/removeban";
    WWW mWwwDelBan = null;

    /// <summary>
    /// Input components kept so the onChange handlers can read the typed text directly.
    /// </summary>
    UIInput loveSearchInput;
    UIInput fansSearchInput;
    UIInput blackSearchInput;
    /// <summary>
    /// Last ID parsed from a tab search box and passed to the tab's search method.
    /// </summary>
    int findid = 0;

    /// <summary>
    /// Action menu currently open under a Love row, or null when none is open. OnBtnMore toggles it
    /// and HidePanelMore closes it.
    /// </summary>
    GameObject Panel_more;

    /// <summary>
    /// Find-tab state is static so it outlives this instance. OnPlayerHead sets autoShowFindPlayer
    /// before opening role info, and OnFind later replays ShowPlayer from findPlayerJd and
    /// findPlayerIsFriend. The -1 start value matches none of ShowPlayer's isfriend branches.
    /// </summary>
    static int findPlayerId = 0;
    static LitJson.JsonData findPlayerJd = null;
    static int findPlayerIsFriend = -1;
    static bool autoShowFindPlayer = false;

    /// <summary>
    /// Row objects cloned into each grid. The Init*Items and *ListReset methods destroy and clear
    /// them before new rows are built, so each list holds only the rows currently on screen.
    /// </summary>
    List<GameObject> mattentionitems = new List<GameObject>();
    List<GameObject> mFansitems = new List<GameObject>();
    List<GameObject> mBlackitems = new List<GameObject>();

    /// <summary>
    /// Static access to the active instance; null while the screen is not entered.
    /// </summary>
    public static StateFriend share
    {
        get{ return mShare; }
    }

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// share is published first. CreateUI must come before Init, because Init looks up every widget
    /// under mUIRoot.
    /// </summary>
    public override void OnEnter()
    {
        mShare = this;

        CreateUI();
 
        Init();   
	}

    /// <summary>
    /// Forwards the frame to current when it is set, then polls BattleStatus.haveNewFansInFriend.
    /// Away from the Fans tab, the red dot is shown and the flag is kept. On the Fans tab, the flag
    /// and the common friend red dot are cleared instead, so fans arriving while that tab is open
    /// never light the dot.
    /// </summary>
    public override void OnUpdate()
    {
        if (current != null)
        {
            current.OnUpdate();
        }
        if (BattleStatus.haveNewFansInFriend)
        {
            if (mCurOptionType != OptionType.Fans)
            {
                // Checking activeSelf first avoids calling SetActive every frame once the dot is
                // already on.
                if (!newFansRedpot.activeSelf)
                {
                    newFansRedpot.SetActive(true);
                }
            }
            else
            {
                
                BattleStatus.haveNewFansInFriend = false;
                StateCommon.share.SetFriendRedpot(false);
            }
        }        
    }

    /// <summary>
    /// Puts every static back to its starting value. Sort orders go to 0, so the next Init
    /// preselects nothing. The found-player cache is cleared, findPlayerIsFriend goes to -1 and
    /// autoShowFindPlayer to false.
    /// </summary>
    void ResetAllPrivateStatic()
    {
        loveorder = 0;
        fansorder = 0;

        findPlayerId = 0;
        findPlayerJd = null;
        findPlayerIsFriend = -1;
        autoShowFindPlayer = false;
    }

    /// <summary>
    /// Statics are reset and share cleared before the base class runs its own leave logic.
    /// </summary>
    public override void OnLeave()
    {
        ResetAllPrivateStatic();
        mShare = null;
        base.OnLeave();
    }

    /// <summary>
    /// Builds the screen's UI root from the "ui_friend" asset name; Init depends on it.
    /// </summary>
    void CreateUI()
    {
        CreateUIRoot("ui_friend");
    }

    /// <summary>
    /// Switches tabs. It hides all four panels and all highlighted tab objects, shows every "_off"
    /// tab, then shows the chosen panel and highlight and hides that tab's "_off" twin. It returns
    /// at once when the tab is already current, but callers such as OnLove still go on and refetch.
    /// mCurOptionType is only assigned inside the cases, so a type with no case leaves it
    /// unchanged.
    /// </summary>
    void ToOption(OptionType Type)
    {
        if (mCurOptionType == Type)
        {
            return;
        }
        FindOption.SetActive(false);
        LoveOption.SetActive(false);
        FansOption.SetActive(false);
        BlackOption.SetActive(false);

        find.SetActive(false);
        love.SetActive(false);
        fans.SetActive(false);
        black.SetActive(false);
        // duishou is hidden on every switch and has no case of its own.
        duishou.SetActive(false);

        findoff.SetActive(true);
        loveoff.SetActive(true);
        fansoff.SetActive(true);
        blackoff.SetActive(true);

        switch (Type)
        {
            case OptionType.Find:
                FindOption.SetActive(true);
                mCurOptionType = Type;
                find.SetActive(true);
                findoff.SetActive(false);
                break;
            case OptionType.Love:
                LoveOption.SetActive(true);
                mCurOptionType = Type;
                love.SetActive(true);
                loveoff.SetActive(false);
                break;
            case OptionType.Fans:
                FansOption.SetActive(true);
                mCurOptionType = Type;
                fans.SetActive(true);
                fansoff.SetActive(false);
                // Entering Fans counts as seeing the new fans: the local dot, the BattleStatus
                // flag and the common friend dot are all cleared.
                newFansRedpot.SetActive(false);
                BattleStatus.haveNewFansInFriend = false;
                StateCommon.share.SetFriendRedpot(false);
                break;
            case OptionType.black:
                BlackOption.SetActive(true);
                mCurOptionType = Type;
                black.SetActive(true);
                blackoff.SetActive(false);
                break;
        }
    }

    // -----------------------------------------------------

    void Init()
    {
        // Resets mCurOptionType to none so the opening-tab call at the end of Init cannot be
        // swallowed by ToOption's same-tab check. The rest of the method finds the widgets and
        // binds every click with the same sound.
        mCurOptionType = OptionType.none;
        FindOption = GenericHelper.FindChildByName(mUIRoot, "FindOption", true);
        LoveOption = GenericHelper.FindChildByName(mUIRoot, "LoveOption", true);
        FansOption = GenericHelper.FindChildByName(mUIRoot, "FansOption", true);
        BlackOption = GenericHelper.FindChildByName(mUIRoot, "BlackOption", true);

        find = GenericHelper.FindChildByName(mUIRoot, "find", true);
        GenericHelper.NGUIOnClickSound(find, OnFind, "sound_001");
        love = GenericHelper.FindChildByName(mUIRoot, "love", true);
        GenericHelper.NGUIOnClickSound(love, OnLove, "sound_001");
        fans = GenericHelper.FindChildByName(mUIRoot, "fans", true);
        GenericHelper.NGUIOnClickSound(fans, OnFans, "sound_001");
        black = GenericHelper.FindChildByName(mUIRoot, "black", true);
        GenericHelper.NGUIOnClickSound(black, OnBlack, "sound_001");
        duishou = GenericHelper.FindChildByName(mUIRoot, "duishou", true);

        findoff = GenericHelper.FindChildByName(mUIRoot, "find_off", true);
        GenericHelper.NGUIOnClickSound(findoff, OnFindOff, "sound_001");
        loveoff = GenericHelper.FindChildByName(mUIRoot, "love_off", true);
        GenericHelper.NGUIOnClickSound(loveoff, OnLoveOff, "sound_001");
        fansoff = GenericHelper.FindChildByName(mUIRoot, "fans_off", true);
        GenericHelper.NGUIOnClickSound(fansoff, OnFansOff, "sound_001");
        blackoff = GenericHelper.FindChildByName(mUIRoot, "black_off", true);
        GenericHelper.NGUIOnClickSound(blackoff, OnBlackOff, "sound_001");
        duishouoff = GenericHelper.FindChildByName(mUIRoot, "duishou_off", true);
        GenericHelper.NGUIOnClickSound(duishouoff, OnDuishouOff, "sound_001");

        // The red dot is found under the fans_off tab, so it can only be seen while Fans is not
        // the selected tab.
        newFansRedpot = GenericHelper.FindChildByName(fansoff, "redpot", true);

        // 互相关注按钮
        GameObject huxian = GenericHelper.FindChildByName(LoveOption, "huxian", true);
        GameObject huxianbutton = GenericHelper.FindChildByName(huxian, "Sprite_btn", true);
        GenericHelper.NGUIOnClickSound(huxianbutton, OnLoveHuxian, "sound_001");
        // The huxian mark doubles as a toggle state. QuestGetList sends bfans=1 while it is
        // active, and WWWGetList then uses EachOtherCount as the Love total. It starts hidden on
        // every entry.
        GameObject huxianmark = GenericHelper.FindChildByName(huxian, "Sprite_mark", true);
        huxianmark.SetActive(false);
 

        // 搜索按钮
        GameObject loveresearch = GenericHelper.FindChildByName(LoveOption, "research", true);
        GenericHelper.NGUIOnClickSound(loveresearch, OnLoveResearch, "sound_001");
        GameObject lovesearchinput = GenericHelper.FindChildByName(loveresearch, "input_rs", true);
        loveSearchInput = lovesearchinput.GetComponent<UIInput>();
        // onChange fires on each edit; OnLoveResearchAuto only sends a request when exactly seven
        // characters are present.
        EventDelegate.Add(loveSearchInput.onChange, OnLoveResearchAuto);

        // 排序按钮
        GameObject lovepaixu = GenericHelper.FindChildByName(LoveOption, "paixu", true);
        GameObject lovelist = GenericHelper.FindChildByName(lovepaixu, "popup_list", true);        
        UIPopupList lovepopuplist = lovelist.GetComponent<UIPopupList>();
        // Items are appended in a fixed order, so index 0 corresponds to order 1 and index 1 to
        // order 2. The sort handlers compare against these same strings.
        lovepopuplist.items.Add(StaticString.sortbystate);
        lovepopuplist.items.Add(StaticString.sortbystar);
        // Restores the remembered sort. With loveorder 0 (after a reset) the popup keeps its
        // default value. The onChange handler is attached only after this assignment.
        if (loveorder == 1)
        {
            lovepopuplist.value = lovepopuplist.items[0];
        }
        else if (loveorder == 2)
        {
            lovepopuplist.value = lovepopuplist.items[1];
        }
        EventDelegate.Add(lovepopuplist.onChange, OnLoveSort);

        // 翻页按钮
        GameObject lovepage = GenericHelper.FindChildByName(LoveOption, "page", true);
        GameObject lovelobtn = GenericHelper.FindChildByName(lovepage, "btn_left", true);
        GenericHelper.NGUIOnClickSound(lovelobtn, OnLoveLeft, "sound_001");
        GameObject lovergbtn = GenericHelper.FindChildByName(lovepage, "btn_right", true);
        GenericHelper.NGUIOnClickSound(lovergbtn, OnLoveRight, "sound_001");

        labelLovePage = GenericHelper.FindChildWidgetByName<UILabel>(lovepage, "Label", true);

        // 排序按钮
        GameObject fanspaixu = GenericHelper.FindChildByName(FansOption, "paixu", true);
        GameObject fanslist = GenericHelper.FindChildByName(fanspaixu, "popup_list", true);
        UIPopupList fanspopuplist = fanslist.GetComponent<UIPopupList>();
        // Fans popup items: index 0 corresponds to order 3 and index 1 to order 4.
        fanspopuplist.items.Add(StaticString.sortbylove);
        fanspopuplist.items.Add(StaticString.sortbyfans);
        // Same restore as for Love, keyed on fansorder 3 or 4.
        if (fansorder == 3)
        {
            fanspopuplist.value = fanspopuplist.items[0];
        }
        else if (fansorder == 4)
        {
            fanspopuplist.value = fanspopuplist.items[1];
        }
        EventDelegate.Add(fanspopuplist.onChange, OnFansSort);

        // 搜索按钮
        GameObject fansresearch = GenericHelper.FindChildByName(FansOption, "research", true);
        GenericHelper.NGUIOnClickSound(fansresearch, OnFansResearch, "sound_001");
        GameObject fanssearchinput = GenericHelper.FindChildByName(fansresearch, "input_rs", true);
        fansSearchInput = fanssearchinput.GetComponent<UIInput>();
        EventDelegate.Add(fansSearchInput.onChange, OnFansResearchAuto);

        // 翻页按钮
        GameObject fanspage = GenericHelper.FindChildByName(FansOption, "page", true);
        GameObject fanslobtn = GenericHelper.FindChildByName(fanspage, "btn_left", true);
        GenericHelper.NGUIOnClickSound(fanslobtn, OnFansLeft, "sound_001");
        GameObject fansergbtn = GenericHelper.FindChildByName(fanspage, "btn_right", true);
        GenericHelper.NGUIOnClickSound(fansergbtn, OnFansRight, "sound_001");

        labelFansPage = GenericHelper.FindChildWidgetByName<UILabel>(fanspage, "Label", true);

        // 搜索按钮
        GameObject blackresearch = GenericHelper.FindChildByName(BlackOption, "research", true);
        GenericHelper.NGUIOnClickSound(blackresearch, OnBlackResearch, "sound_001");
        GameObject blacksearchinput = GenericHelper.FindChildByName(blackresearch, "input_rs", true);
        blackSearchInput = blacksearchinput.GetComponent<UIInput>();
        EventDelegate.Add(blackSearchInput.onChange, OnBlackResearchAuto);

        // 翻页按钮
        GameObject blackpage = GenericHelper.FindChildByName(BlackOption, "page", true);
        GameObject blacklobtn = GenericHelper.FindChildByName(blackpage, "btn_left", true);
        GenericHelper.NGUIOnClickSound(blacklobtn, OnBlackLeft, "sound_001");
        GameObject blackergbtn = GenericHelper.FindChildByName(blackpage, "btn_right", true);
        GenericHelper.NGUIOnClickSound(blackergbtn, OnBlackRight, "sound_001");

        labelBlackPage = GenericHelper.FindChildWidgetByName<UILabel>(blackpage, "Label", true);

        // 关闭按钮
        GameObject btnclose = GenericHelper.FindChildByName(mUIRoot, "btn_close", true);
        GenericHelper.NGUIOnClickSound(btnclose, OnBtnClose, "sound_001");

        // find 页面
        GameObject FindPlayer = GenericHelper.FindChildByName(mUIRoot, "FindPlayer", true);
        GenericHelper.NGUIOnClickSound(FindPlayer, OnFindPlayerById, "sound_001");

        // 底部更多操作界面底图
        GameObject panelbtnmoremask = GenericHelper.FindChildByName(mUIRoot, "Panel_btnmore_mask", true);
        GameObject mask = GenericHelper.FindChildByName(panelbtnmoremask, "bg", true);
        GenericHelper.NGUIOnClickSound(mask, OnBtnMoreMask, "sound_001");

        // Clears leftover rows and sets each page label to "1/1" before the first fetch. Offsets
        // start at 0, so the first request asks for page 1.
        LoveListReset();
        FansListReset();
        BlackListReset();
        loveNextOffset = 0;
        fansNextOffset = 0;
        BlackNextOffset = 0;

        // Chooses the opening tab: 1 Love, 2 Fans, 3 black, 4 Find, and any other value Love.
        // Every choice except Find also sends that tab's first list request.
        switch (BattleStatus.StartOptionInFriend)
        {
            case 1:
                OnLove(null);
                break;
            case 2:
                OnFans(null);
                break;
            case 3:
                OnBlack(null);
                break;
            case 4:
                OnFind(null);
                break;
            default:
                OnLove(null);
                break;
        }
        // Set back to 1 so the next entry opens on Love unless a caller sets another value first.
        BattleStatus.StartOptionInFriend = 1;
    }

    void OnBtnMoreMask(GameObject go)
    {
        HidePanelMore();
    }

    /// <summary>
    /// Destroys the Love row objects and sets the page label to "1/1". mAttentions and lovenum are
    /// left as they are, so callers follow it with a refetch.
    /// </summary>
    void LoveListReset()
    {
        if (mattentionitems != null)
        {
            for (int i = 0; i < mattentionitems.Count; i++)
            {
                GameObject.Destroy(mattentionitems[i]);
            }
            mattentionitems.Clear();
        }
        labelLovePage.text = "1/1";
    }

    /// <summary>
    /// Fans counterpart of LoveListReset; mFans and fansnum stay unchanged.
    /// </summary>
    void FansListReset()
    {
        if (mFansitems != null)
        {
            for (int i = 0; i < mFansitems.Count; i++)
            {
                GameObject.Destroy(mFansitems[i]);
            }
            mFansitems.Clear();
        }
        labelFansPage.text = "1/1";
    }

    /// <summary>
    /// Black counterpart of LoveListReset; mBlacks and blacknum stay unchanged.
    /// </summary>
    void BlackListReset()
    {
        if (mBlackitems != null)
        {
            for (int i = 0; i < mBlackitems.Count; i++)
            {
                GameObject.Destroy(mBlackitems[i]);
            }
            mBlackitems.Clear();
        }
        labelBlackPage.text = "1/1";
    }

    /// <summary>
    /// Fired by the Love popup. It maps the chosen text to order 1 (sortbystate) or 2 (sortbystar),
    /// falling back to 1 for any other text. It stores the order in the static loveorder and
    /// refetches from page 1. It does nothing until the first Love response has created
    /// mAttentions.
    /// </summary>
    void OnLoveSort()
    {
        if (mAttentions == null)
        {
            return;
        }
        GameObject lovepaixu = GenericHelper.FindChildByName(LoveOption, "paixu", true);
        GameObject lovelist = GenericHelper.FindChildByName(lovepaixu, "popup_list", true);
        UIPopupList popuplist = lovelist.GetComponent<UIPopupList>();
        string val = popuplist.value;
        int order = 1;
        if (val == StaticString.sortbystate)
        {
            order = 1;
        }
        else if (val == StaticString.sortbystar)
        {
            order = 2;
        }
        loveorder = order;
        loveNextOffset = 0;
        QuestGetList(0, order);
    }

    /// <summary>
    /// Fans counterpart of OnLoveSort: sortbylove gives 3, sortbyfans gives 4, and other text falls
    /// back to 3. It stores the order in fansorder and refetches page 1.
    /// </summary>
    void OnFansSort()
    {
        if (mFans == null)
        {
            return;
        }
        GameObject fanspaixu = GenericHelper.FindChildByName(FansOption, "paixu", true);
        GameObject fanslist = GenericHelper.FindChildByName(fanspaixu, "popup_list", true);
        UIPopupList popuplist = fanslist.GetComponent<UIPopupList>();
        string val = popuplist.value;
        int order = 3;
        if (val == StaticString.sortbylove)
        {
            order = 3;
        }
        else if (val == StaticString.sortbyfans)
        {
            order = 4;
        }
        fansorder = order;
        fansNextOffset = 0;
        QuestGetList(0, order);
    }

    /// <summary>
    /// Rebuilds the black rows from the current mBlacks without sending a request. It returns when
    /// nothing has been loaded yet.
    /// </summary>
    void OnBlackSort()
    {
        if (mBlacks == null)
        {
            return;
        }

        InitBlackItems();
    }

    /// <summary>
    /// Flips the huxian mark, destroys the Love rows and reloads page 1 through OnLove.
    /// QuestGetList reads the mark's new state: turning it on sends bfans=1, and the page total
    /// then comes from EachOtherCount.
    /// </summary>
    void OnLoveHuxian(GameObject go)
    {
        GameObject huxian = GenericHelper.FindChildByName(LoveOption, "huxian", true);
        GameObject huxianmark = GenericHelper.FindChildByName(huxian, "Sprite_mark", true);
        if (huxianmark.activeSelf)
        {
            huxianmark.SetActive(false);
        }
        else
        {
            huxianmark.SetActive(true);
        }
        LoveListReset();
        loveNextOffset = 0;
        OnLove(null);
    }

    /// <summary>
    /// Search button on the Love tab. An empty box reloads the first Love page instead of
    /// searching. Otherwise the text is parsed as a player ID and searched within the Love list.
    /// </summary>
    void OnLoveResearch(GameObject go)
    {

        GameObject loveresearch = GenericHelper.FindChildByName(LoveOption, "research", true);
        GameObject lovesearchinput = GenericHelper.FindChildByName(loveresearch, "input_rs", true);
        UIInput loveinput = lovesearchinput.GetComponent<UIInput>();
        if (loveinput.value == string.Empty)
        {
            loveNextOffset = 0;
            OnLove(null);
            return;
        }
        findid = int.Parse(loveinput.value);
        LoveSearch(findid);
    }

    /// <summary>
    /// Posts id and type=0 to the in-list search endpoint; nothing is sent when there is no
    /// session. WWWFindFriendById shows the result in whichever tab is current when the response
    /// arrives.
    /// </summary>
    void LoveSearch(int findid)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headerPlus = new Dictionary<string, string>();
            headerPlus.Add("Cookie", GameEntry.m_sSession);
            // Post-increment: the current NetSeqID is sent and the shared counter moves on for the
            // next request.
            headerPlus.Add("seq", (GameEntry.NetSeqID++).ToString());
            string reqString = "id=" + findid.ToString() + "&type=0";
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reqString);
            string weburl = GameEntry.m_sTownServerIp + ':' + GameEntry.m_nTownServerPort;
            mWwwSearchFriend = new WWW("http://" + weburl + searchFriendUrl, bytes, headerPlus);
            StartCoroutine(WWWFindFriendById());
        }
    }

    /// <summary>
    /// Search-as-you-type for Love. Only input of exactly seven characters triggers a request, so a
    /// six-character prefix sends nothing. Clearing the box does not reload the list; that needs
    /// the search button.
    /// </summary>
    void OnLoveResearchAuto()
    {
        if (loveSearchInput.value == string.Empty)
        {
            return;
        }
        string input = loveSearchInput.value;
        if (input.Length != 7)
        {
            return;
        }
        findid = int.Parse(input);
        LoveSearch(findid);
    }

    /// <summary>
    /// Fans counterpart of OnLoveResearch: an empty box reloads the first Fans page, otherwise the
    /// parsed ID is searched with type=1.
    /// </summary>
    void OnFansResearch(GameObject go)
    {

        GameObject loveresearch = GenericHelper.FindChildByName(FansOption, "research", true);
        GameObject lovesearchinput = GenericHelper.FindChildByName(loveresearch, "input_rs", true);
        UIInput loveinput = lovesearchinput.GetComponent<UIInput>();
        if (loveinput.value == string.Empty)
        {
            fansNextOffset = 0;
            OnFans(null);
            return;
        }
        findid = int.Parse(loveinput.value);
        FansSearch(findid);
    }

    /// <summary>
    /// Same request as LoveSearch with type=1, so the server searches the fans list.
    /// </summary>
    void FansSearch(int findid)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headerPlus = new Dictionary<string, string>();
            headerPlus.Add("Cookie", GameEntry.m_sSession);
            headerPlus.Add("seq", (GameEntry.NetSeqID++).ToString());
            string reqString = "id=" + findid.ToString() + "&type=1";
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reqString);
            string weburl = GameEntry.m_sTownServerIp + ':' + GameEntry.m_nTownServerPort;
            mWwwSearchFriend = new WWW("http://" + weburl + searchFriendUrl, bytes, headerPlus);
            StartCoroutine(WWWFindFriendById());
        }
    }

    /// <summary>
    /// Seven-character auto search for the Fans box.
    /// </summary>
    void OnFansResearchAuto()
    {
        if (fansSearchInput.value == string.Empty)
        {
            return;
        }
        string input = fansSearchInput.value;
        if (input.Length != 7)
        {
            return;
        }
        findid = int.Parse(input);
        FansSearch(findid);
    }

    /// <summary>
    /// Black-tab counterpart: an empty box reloads the first black page, otherwise the parsed ID is
    /// searched with type=2.
    /// </summary>
    void OnBlackResearch(GameObject go)
    {
        GameObject loveresearch = GenericHelper.FindChildByName(BlackOption, "research", true);
        GameObject lovesearchinput = GenericHelper.FindChildByName(loveresearch, "input_rs", true);
        UIInput loveinput = lovesearchinput.GetComponent<UIInput>();
        if (loveinput.value == string.Empty)
        {
            BlackNextOffset = 0;
            OnBlack(null);
            return;
        }
        findid = int.Parse(loveinput.value);
        BlackSearch(findid);
    }

    /// <summary>
    /// Same request as LoveSearch with type=2, so the server searches the ban list.
    /// </summary>
    void BlackSearch(int findid)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headerPlus = new Dictionary<string, string>();
            headerPlus.Add("Cookie", GameEntry.m_sSession);
            headerPlus.Add("seq", (GameEntry.NetSeqID++).ToString());
            string reqString = "id=" + findid.ToString() + "&type=2";
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reqString);
            string weburl = GameEntry.m_sTownServerIp + ':' + GameEntry.m_nTownServerPort;
            mWwwSearchFriend = new WWW("http://" + weburl + searchFriendUrl, bytes, headerPlus);
            StartCoroutine(WWWFindFriendById());
        }
    }

    /// <summary>
    /// Seven-character auto search for the black box.
    /// </summary>
    void OnBlackResearchAuto()
    {
        if (blackSearchInput.value == string.Empty)
        {
            return;
        }
        string input = blackSearchInput.value;
        if (input.Length != 7)
        {
            return;
        }
        findid = int.Parse(input);
        BlackSearch(findid);
    }

    /// <summary>
    /// Shared response handler for all three tab searches. Transport errors are only logged, an
    /// empty body is ignored, and CheckLoginAnotherPlace can end the coroutine early. rt 0 replaces
    /// the current tab's list with the single PlayerInfo entry. Any other rt empties that tab's
    /// list, sets its total to 0 and its label to "1/1", so a miss shows an empty list rather than
    /// a message.
    /// </summary>
    IEnumerator WWWFindFriendById()
    {
        yield return mWwwSearchFriend;
        if (mWwwSearchFriend.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwSearchFriend.error);
        }
        else
        {
            if (mWwwSearchFriend.text != null && mWwwSearchFriend.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(mWwwSearchFriend.text);
                if (GameEntry.CheckLoginAnotherPlace(jd))
                {
                    yield break;
                }
                int rt = (int)jd["rt"];
                if (rt == 0)
                {
                    if (mCurOptionType == OptionType.Love)
                    {
                        ShowLoveSearchFriend(jd["PlayerInfo"]);
                    }
                    else if (mCurOptionType == OptionType.Fans)
                    {
                        ShowFansSearchFriend(jd["PlayerInfo"]);
                    }
                    else if (mCurOptionType == OptionType.black)
                    {
                        ShowBlackSearchFriend(jd["PlayerInfo"]);
                    }
                }
                else
                {
                    if (mCurOptionType == OptionType.Love)
                    {
                        mAttentions.Clear();
                        lovenum = 0;
                        InitAttentionItems();
                        labelLovePage.text = "1/1";
                    }
                    else if (mCurOptionType == OptionType.Fans)
                    {
                        mFans.Clear();
                        fansnum = 0;
                        InitFansItems();
                        labelFansPage.text = "1/1";
                    }
                    else if (mCurOptionType == OptionType.black)
                    {
                        mBlacks.Clear();
                        blacknum = 0;
                        InitBlackItems();
                        labelBlackPage.text = "1/1";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows a Love search hit as a one-entry page with total 1 and label "1/1". OnLoveRight then
    /// stops, because loveNextOffset + 8 is always at least 1.
    /// </summary>
    void ShowLoveSearchFriend(JsonData jd)
    {
        mAttentions.Clear();
        FriendBaseInfo fb = CreateFriendBaseInfo(jd);
        mAttentions.Add(fb);
        lovenum = 1;
        InitAttentionItems();
        labelLovePage.text = "1/1";
    }

    /// <summary>
    /// Fans search hit shown as a one-entry page with total 1.
    /// </summary>
    void ShowFansSearchFriend(JsonData jd)
    {
        mFans.Clear();
        FriendBaseInfo fb = CreateFriendBaseInfo(jd);
        mFans.Add(fb);
        fansnum = 1;
        InitFansItems();
        labelFansPage.text = "1/1";
    }

    /// <summary>
    /// Black search hit, built with CreateBlackInfo because the black rows need BanInfo.
    /// </summary>
    void ShowBlackSearchFriend(JsonData jd)
    {
        mBlacks.Clear();
        BanInfo bi = CreateBlackInfo(jd);
        mBlacks.Add(bi);
        blacknum = 1;
        InitBlackItems();
        labelBlackPage.text = "1/1";
    }

    /// <summary>
    /// Switches to Find and shows the ID input with the result card hidden. If autoShowFindPlayer
    /// was set before role info was opened, the flag is cleared and the cached result is shown
    /// again instead of the empty input.
    /// </summary>
    void OnFind(GameObject go)
    {
        ToOption(OptionType.Find);
        GameObject inputname = GenericHelper.FindChildByName(FindOption, "input_name", true);
        inputname.SetActive(true);
        GameObject showplayer = GenericHelper.FindChildByName(FindOption, "ShowPlayer", true);
        showplayer.SetActive(false);

        if (autoShowFindPlayer)
        {
            autoShowFindPlayer = false;
            ShowPlayer(findPlayerJd, findPlayerIsFriend);
        }
    }

    /// <summary>
    /// Opens Love at page 1, using the sort currently shown in the popup rather than the static
    /// loveorder: sortbystate gives 1, sortbystar gives 2, anything else 1. It is also the refresh
    /// path after follow, unfollow, ban and huxian toggling.
    /// </summary>
    void OnLove(GameObject go)
    {
        ToOption(OptionType.Love);
        loveNextOffset = 0;

        GameObject lovepaixu = GenericHelper.FindChildByName(LoveOption, "paixu", true);
        GameObject lovelist = GenericHelper.FindChildByName(lovepaixu, "popup_list", true);
        UIPopupList popuplist = lovelist.GetComponent<UIPopupList>();
        string val = popuplist.value;
        int order = 1;
        if (val == StaticString.sortbystate)
        {
            order = 1;
        }
        else if (val == StaticString.sortbystar)
        {
            order = 2;
        }
        QuestGetList(0, order);
    }

    /// <summary>
    /// Opens Fans at page 1 with order 3 or 4 from the popup, defaulting to 3.
    /// </summary>
    void OnFans(GameObject go)
    {
        ToOption(OptionType.Fans);
        fansNextOffset = 0;
        GameObject fanspaixu = GenericHelper.FindChildByName(FansOption, "paixu", true);
        GameObject fanslist = GenericHelper.FindChildByName(fanspaixu, "popup_list", true);
        UIPopupList popuplist = fanslist.GetComponent<UIPopupList>();
        string val = popuplist.value;
        int order = 3;
        if (val == StaticString.sortbylove)
        {
            order = 3;
        }
        else if (val == StaticString.sortbyfans)
        {
            order = 4;
        }
        QuestGetList(0, order);
    }

    /// <summary>
    /// The black list has no sort popup, so order 0 is sent.
    /// </summary>
    void OnBlack(GameObject go)
    {
        ToOption(OptionType.black);
        BlackNextOffset = 0;
        QuestGetList(0, 0);
    }

    void OnDuishou(GameObject go)
    {
        MessageBox.Create(StaticString.nofunction, StaticString.yes, null, null, null);
    }

    /// <summary>
    /// The "_off" tabs only forward to the tab handlers, so tapping an inactive tab both switches
    /// tabs and fetches its first page.
    /// </summary>
    void OnFindOff(GameObject go)
    {
        OnFind(null);
    }
    void OnLoveOff(GameObject go)
    {
        OnLove(null);
    }

    void OnFansOff(GameObject go)
    {
        OnFans(null);
    }

    void OnBlackOff(GameObject go)
    {
        OnBlack(null);
    }

    /// <summary>
    /// The duishou tab has no screen of its own; its off twin only shows a no-function tip.
    /// </summary>
    void OnDuishouOff(GameObject go)
    {
        TipsBox.Create(StaticString.nofunction);
    }

    /// <summary>
    /// Builds the list request for the current tab: type 0 Love with bfans taken from the huxian
    /// mark, type 1 Fans, type 2 black, then appends order. For example, Love page 2 with the mark
    /// on and star sorting gives "type=0&amp;offset=8&amp;bfans=1&amp;order=2". Nothing is sent
    /// without a session.
    /// </summary>
    void QuestGetList(int offset, int order)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headerPlus = new Dictionary<string, string>();
            headerPlus.Add("Cookie", GameEntry.m_sSession);
            headerPlus.Add("seq", (GameEntry.NetSeqID++).ToString());

            int type = 0;
            string reqString = string.Empty;
            if (mCurOptionType == OptionType.Love)
            {
                type = 0;
                int huhuhu = 0;
                GameObject huxian = GenericHelper.FindChildByName(LoveOption, "huxian", true);
                GameObject huxianmark = GenericHelper.FindChildByName(huxian, "Sprite_mark", true);
                if (huxianmark.activeSelf)
                {
                    huhuhu = 1;
                }
                reqString = "type=" + type.ToString() + "&offset=" + offset.ToString() + "&bfans=" + huhuhu.ToString();
            }
            else if (mCurOptionType == OptionType.Fans)
            {
                type = 1;
                reqString = "type=" + type.ToString() + "&offset=" + offset.ToString();
            }
            else if (mCurOptionType == OptionType.black)
            {
                type = 2;
                reqString = "type=" + type.ToString() + "&offset=" + offset.ToString();
            }
            reqString = reqString + "&order=" + order.ToString();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reqString);
            string weburl = GameEntry.m_sTownServerIp + ':' + GameEntry.m_nTownServerPort;
            mWwwGetList = new WWW("http://" + weburl + getListUrl, bytes, headerPlus);
            StartCoroutine(WWWGetList());
        }
    }

    /// <summary>
    /// Polls isDone before reading the result. On success it first stores all three totals from the
    /// response, whatever tab is active, then rebuilds only the current tab's list, page label and
    /// rows. The response is routed by mCurOptionType as it is when the response arrives.
    /// </summary>
    IEnumerator WWWGetList()
    {
        while (!mWwwGetList.isDone)
        {
            yield return mWwwGetList;
        }
        if (mWwwGetList.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwGetList.error);
        }
        else
        {
            if (mWwwGetList.text != null)
            {
                JsonData jd = JsonMapper.ToObject(mWwwGetList.text);
                if (GameEntry.CheckLoginAnotherPlace(jd))
                {
                    yield break;
                }                
                // Totals for every tab are refreshed on each response, so the right-arrow limits
                // of the other tabs also follow the server.
                lovenum = (int)jd["AttentionCount"];
                fansnum = (int)jd["FansCount"];
                blacknum = (int)jd["BansCount"];

                int EachOtherCount = (int)jd["EachOtherCount"];

                if (mCurOptionType == OptionType.Love)
                {
                    // The list is cleared and refilled, never appended to, so it always holds
                    // exactly the page just received.
                    if (mAttentions != null)
                    {
                        mAttentions.Clear();
                    }
                    else
                    {
                        mAttentions = new List<FriendBaseInfo>();
                    }
                    JsonData tmp = jd["Attentions"];

                    for (int i = 0; i < tmp.Count; i++)
                    {
                        JsonData jd1 = tmp[i];
                        FriendBaseInfo fb = CreateFriendBaseInfo(jd1);
                        mAttentions.Add(fb);
                    }
                    GameObject huxian = GenericHelper.FindChildByName(LoveOption, "huxian", true);
                    GameObject huxianmark = GenericHelper.FindChildByName(huxian, "Sprite_mark", true);
                    // With the huxian mark on, the Love total and page count use EachOtherCount
                    // instead of AttentionCount.
                    if (huxianmark.activeSelf)
                    {
                        lovenum = EachOtherCount;
                    }

                    // Ceiling division with a floor of one page. 17 entries: 17/8 = 2 and 2*8 = 16
                    // < 17, so 3 pages. 16 entries give exactly 2. 0 entries give 0, raised to 1,
                    // so the label reads "1/1".
                    int pageall = lovenum / pagenum;
                    if (pageall * pagenum < lovenum)
                    {
                        pageall ++;
                    }
                    if (pageall == 0)
                    {
                        pageall = 1;
                    }
                    // Page number from offset: offset 16 gives 16/8 + 1 = 3, so the label reads
                    // "3/3" with 17 entries.
                    int pagecur = loveNextOffset / pagenum + 1;
                    labelLovePage.text = (pagecur).ToString() + "/" + pageall.ToString();
                    InitAttentionItems();
                }
                else if (mCurOptionType == OptionType.Fans)
                {
                    if (mFans != null)
                    {
                        mFans.Clear();
                    }
                    else
                    {
                        mFans = new List<FriendBaseInfo>();
                    }
                    JsonData tmp = jd["Fans"];

                    for (int i = 0; i < tmp.Count; i++)
                    {
                        JsonData jd1 = tmp[i];
                        FriendBaseInfo fb = CreateFriendBaseInfo(jd1);
                        mFans.Add(fb);
                    }
                    
                    // Same ceiling-with-floor page count as Love, using fansnum.
                    int pageall = fansnum / pagenum;
                    if (pageall * pagenum < fansnum)
                    {
                        pageall++;
                    }
                    if (pageall == 0)
                    {
                        pageall = 1;
                    }
                    int pagecur = fansNextOffset / pagenum + 1;
                    labelFansPage.text = (pagecur).ToString() + "/" + pageall.ToString();
                    InitFansItems();
                }
                else if (mCurOptionType == OptionType.black)
                {
                    if (mBlacks != null)
                    {
                        mBlacks.Clear();
                    }
                    else
                    {
                        mBlacks = new List<BanInfo>();
                    }
                    JsonData tmp = jd["Bans"];

                    for (int i = 0; i < tmp.Count; i++)
                    {
                        JsonData jd1 = tmp[i];
                        BanInfo fb = CreateBlackInfo(jd1);
                        mBlacks.Add(fb);
                    }
                    
                    // Same page count, using blacknum.
                    int pageall = blacknum / pagenum;
                    if (pageall * pagenum < blacknum)
                    {
                        pageall++;
                    }
                    if (pageall == 0)
                    {
                        pageall = 1;
                    }
                    int pagecur = BlackNextOffset / pagenum + 1;
                    labelBlackPage.text = (pagecur).ToString() + "/" + pageall.ToString();
                    InitBlackItems();
                }
            }
        }
    }

    /// <summary>
    /// Maps one player JSON object into FriendBaseInfo. Area is the only field with an explicit
    /// fallback: a JSON null becomes an empty string.
    /// </summary>
    FriendBaseInfo CreateFriendBaseInfo(JsonData jd)
    {
        FriendBaseInfo fb = new FriendBaseInfo();

        fb.ID = (int)jd["ID"];
        fb.Name = jd["Name"].ToString();
        fb.Star = (int)jd["Star"];
        // BattleTime may arrive as a JSON int or a JSON long depending on its size, so IsInt
        // chooses the cast that matches the stored kind.
        if (jd["BattleTime"].IsInt)
        {
            fb.BattleTime = (int)jd["BattleTime"];
        }
        else
        {
            fb.BattleTime = (long)jd["BattleTime"];
        }
        fb.BattleRank = (int)jd["BattleRank"];
        fb.Icon = (int)jd["Icon"];
        fb.Border = (int)jd["Border"];
        fb.State = (int)jd["State"];
        if (jd["Area"] == null)
        {
            fb.Area = string.Empty;
        }
        else
        {
            fb.Area = (string)jd["Area"];
        }
        fb.Attentions = (int)jd["Attentions"];
        fb.Fans = (int)jd["Fans"];
        fb.EachOther = (int)jd["EachOther"];

        return fb;
    }

    /// <summary>
    /// Ban entries carry only ID, name, ban time and the two icon indices. Bantime is read with the
    /// same int-or-long check as BattleTime.
    /// </summary>
    BanInfo CreateBlackInfo(JsonData jd)
    {
        BanInfo fb = new BanInfo();

        fb.ID = (int)jd["ID"];
        fb.Name = jd["Name"].ToString();
        if (jd["Bantime"].IsInt)
        {
            fb.Bantime = (int)jd["Bantime"];
        }
        else
        {
            fb.Bantime = (long)jd["Bantime"];
        }
        fb.Icon = (int)jd["Icon"];
        fb.Border = (int)jd["Border"];

        return fb;
    }

    /// <summary>
    /// Rebuilds the Love rows from mAttentions. Old clones are destroyed and the total label is set
    /// from lovenum. For each entry the template is cloned under the grid and filled in, and the
    /// grid is finally flagged to reposition so the new rows are laid out.
    /// </summary>
    void InitAttentionItems()
    {
        for (int i = 0; i < mattentionitems.Count; i++)
        {
            GameObject.Destroy(mattentionitems[i]);
        }
        mattentionitems.Clear();

        UILabel amountnum = GenericHelper.FindChildWidgetByName<UILabel>(LoveOption, "amount_num", false);
        amountnum.text = lovenum.ToString();
        


        GameObject itemTemplate = GenericHelper.FindChildByName(LoveOption, "Template_Item", true);
        GameObject grid = GenericHelper.FindChildByName(LoveOption, "UIGrid", true);
        for (int i = 0; i < mAttentions.Count; i++)
        {
            GameObject newobj = NGUITools.AddChild(grid, itemTemplate);
            newobj.SetActive(true);
            mattentionitems.Add(newobj);
            // The row's FriendItem carries the data OnLoveItem copies into StateRoleInfo when the
            // row is tapped.
            FriendItem fi = newobj.AddComponent<FriendItem>();
            fi.id = mAttentions[i].ID;
            fi.name = mAttentions[i].Name;
            fi.HeadIcon = mAttentions[i].Icon;
            fi.Border = mAttentions[i].Border;
            fi.state = mAttentions[i].State;
            GenericHelper.NGUIOnClickSound(newobj, OnLoveItem, "sound_001");

            UISprite head = GenericHelper.FindChildWidgetByName<UISprite>(newobj, "PlayerHead", false);
            UISprite frame = GenericHelper.FindChildWidgetByName<UISprite>(newobj, "PlayerHeadfram", false);
            UILabel name = GenericHelper.FindChildWidgetByName<UILabel>(newobj, "Name", false);
            UILabel grade = GenericHelper.FindChildWidgetByName<UILabel>(newobj, "ranking", false);
            UILabel lastbattle = GenericHelper.FindChildWidgetByName<UILabel>(newobj, "state", false);
            UILabel status = GenericHelper.FindChildWidgetByName<UILabel>(newobj, "status", false);

            GameObject siliao = GenericHelper.FindChildByName(newobj, "siliao", true);
            GameObject btnmore = GenericHelper.FindChildByName(newobj, "btn_more", true);
            GenericHelper.NGUIOnClickSound(btnmore, OnBtnMore, "sound_001");
            // On the menu button's FriendItem, Border holds the row index rather than a frame.
            // OnBtnMore reads it to choose where the menu opens.
            FriendItem fimore = btnmore.AddComponent<FriendItem>();
            fimore.id = mAttentions[i].ID;
            fimore.Border = i;           

            // The siliao button appears only for mutual follows (EachOther 1), and then carries
            // the chat target data OnLoveItemSiliao needs.
            if (mAttentions[i].EachOther == 1)
            {
                siliao.SetActive(true);
                FriendItem filiao = siliao.AddComponent<FriendItem>();
                filiao.id = mAttentions[i].ID;
                filiao.name = mAttentions[i].Name;
                filiao.HeadIcon = mAttentions[i].Icon;
                filiao.Border = mAttentions[i].Border;
                GenericHelper.NGUIOnClickSound(siliao, OnLoveItemSiliao, "sound_001");
            }
            else
            {
                siliao.SetActive(false);
            }
          

            head.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(mAttentions[i].Icon);
            frame.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(mAttentions[i].Border);
            string gradename = ConfigInfoManager.CfgInfoMgr.GetGradeName(mAttentions[i].Star);
            int needstarnum = ConfigInfoManager.CfgInfoMgr.GetNextNeedStarNum(gradename);
            name.text = mAttentions[i].Name;
            grade.text = gradename;
            // BattleTime is in milliseconds and now_server_time in seconds; the difference becomes
            // whole hours. Example: now 100000 and BattleTime 96400000 give 100000 − 96400 = 3600
            // s, which is 1 hour.
            int lastbat = BattleStatus.now_server_time - (int)(mAttentions[i].BattleTime/1000);
            lastbat /= 3600;
            int lastrank = mAttentions[i].BattleRank;
            // A BattleTime of 0 shows hours and rank both as 0. Under 24 hours the hour text is
            // used. Otherwise the hours are divided down to whole days with the other text, so 50
            // hours shows 2.
            if (mAttentions[i].BattleTime == 0)
            {
                lastbattle.text = string.Format(StaticString.zuijindongtai, 0, 0);
            }
            else
            {
                if (lastbat < 24)
                {
                    lastbattle.text = string.Format(StaticString.zuijindongtai, lastbat, lastrank);
                }
                else
                {
                    lastbat /= 24;
                    lastbattle.text = string.Format(StaticString.zuijindongtai1, lastbat, lastrank);
                }
            }
            
            // State 0 shows offline, 1 online, and any other value fighting.
            if (mAttentions[i].State == 0)
            {
                status.text = StaticString.offline;
            }
            else if (mAttentions[i].State == 1)
            {
                status.text = StaticString.online;
            }
            else
            {
                status.text = StaticString.fighting;
            }

        }

        UIGrid g = grid.GetComponent<UIGrid>();
        g.repositionNow = true;
    }

    /// <summary>
    /// Builds the Fans rows the same way as the Love rows, but every fan row gets a siliao button.
    /// The info line shows that fan's own attention and fan counts, and the location label shows
    /// their area.
    /// </summary>
    void InitFansItems()
    {
        for (int i = 0; i < mFansitems.Count; i++)
        {
            GameObject.Destroy(mFansitems[i]);
        }
        mFansitems.Clear();

        UILabel amountnum = GenericHelper.FindChildWidgetByName<UILabel>(FansOption, "amount_num", false);
        amountnum.text = fansnum.ToString();

        GameObject itemTemplate = GenericHelper.FindChildByName(FansOption, "Template_Item", true);
        GameObject grid = GenericHelper.FindChildByName(FansOption, "UIGrid", true);
        for (int i = 0; i < mFans.Count; i++)
        {
            GameObject newobj = NGUITools.AddChild(grid, itemTemplate);
            newobj.SetActive(true);
            mFansitems.Add(newobj);
            FriendItem fi = newobj.AddComponent<FriendItem>();
            fi.id = mFans[i].ID;
            fi.name = mFans[i].Name;
            fi.HeadIcon = mFans[i].Icon;
            fi.Border = mFans[i].Border;
            fi.state = mFans[i].State;
            GenericHelper.NGUIOnClickSound(newobj, OnFansItem, "sound_001");

            UISprite head = GenericHelper.FindChildWidgetByName<UISprite>(newobj, "PlayerHead", false);
            UISprite frame = GenericHelper.FindChildWidgetByName<UISprite>(newobj, "PlayerHeadfram", false);
            UILabel name = GenericHelper.FindChildWidgetByName<UILabel>(newobj, "Name", false);
            UILabel grade = GenericHelper.FindChildWidgetByName<UILabel>(newobj, "ranking", false);
            UILabel info = GenericHelper.FindChildWidgetByName<UILabel>(newobj, "Info", false);
            UILabel location = GenericHelper.FindChildWidgetByName<UILabel>(newobj, "Location", false);

            GameObject siliao = GenericHelper.FindChildByName(newobj, "siliao ", true);
            siliao.SetActive(true);
            FriendItem filiao = siliao.AddComponent<FriendItem>();
            filiao.id = mFans[i].ID;
            filiao.name = mFans[i].Name;
            filiao.HeadIcon = mFans[i].Icon;
            filiao.Border = mFans[i].Border;
            GenericHelper.NGUIOnClickSound(siliao, OnFansItemSiliao, "sound_001");

            head.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(mFans[i].Icon);
            frame.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(mFans[i].Border);
            string gradename = ConfigInfoManager.CfgInfoMgr.GetGradeName(mFans[i].Star);
            int needstarnum = ConfigInfoManager.CfgInfoMgr.GetNextNeedStarNum(gradename);
            name.text = mFans[i].Name;
            grade.text = gradename;
            info.text = string.Format(StaticString.attsFans, mFans[i].Attentions, mFans[i].Fans);
            location.text = mFans[i].Area;
        }

        UIGrid g = grid.GetComponent<UIGrid>();
        g.repositionNow = true;
    }

    /// <summary>
    /// Builds the black rows. Each clone gets a btn_del whose FriendItem carries the ID for
    /// OnBlackDel, and the ban time is shown as local date-time text. Rows always get state 0.
    /// </summary>
    void InitBlackItems()
    {
        for (int i = 0; i < mBlackitems.Count; i++)
        {
            GameObject.Destroy(mBlackitems[i]);
        }
        mBlackitems.Clear();

        GameObject itemTemplate = GenericHelper.FindChildByName(BlackOption, "Template_Item", true);
        GameObject grid = GenericHelper.FindChildByName(BlackOption, "UIGrid", true);
        for (int i = 0; i < mBlacks.Count; i++)
        {
            GameObject newobj = NGUITools.AddChild(grid, itemTemplate);
            newobj.SetActive(true);
            mBlackitems.Add(newobj);
            FriendItem fi = newobj.AddComponent<FriendItem>();
            fi.id = mBlacks[i].ID;
            fi.name = mBlacks[i].Name;
            fi.HeadIcon = mBlacks[i].Icon;
            fi.Border = mBlacks[i].Border;
            fi.state = 0;
            GenericHelper.NGUIOnClickSound(newobj, OnBlackItem, "sound_001");

            UISprite head = GenericHelper.FindChildWidgetByName<UISprite>(newobj, "PlayerHead", false);
            UISprite frame = GenericHelper.FindChildWidgetByName<UISprite>(newobj, "PlayerHeadfram", false);
            UILabel name = GenericHelper.FindChildWidgetByName<UILabel>(newobj, "Name", false);
            UILabel time = GenericHelper.FindChildWidgetByName<UILabel>(newobj, "time", false);

            GameObject btndel = GenericHelper.FindChildByName(newobj, "btn_del", false);
            GenericHelper.NGUIOnClickSound(btndel, OnBlackDel, "sound_001");
            FriendItem fidel = btndel.AddComponent<FriendItem>();
            fidel.id = mBlacks[i].ID;

            head.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(mBlacks[i].Icon);
            frame.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(mBlacks[i].Border);

            name.text = mBlacks[i].Name;
            // Bantime is milliseconds since 1970, and t * 10000 converts it to 100-ns ticks
            // (10,000 per millisecond). The epoch is first converted to local time, so the printed
            // fields are local. Example: 90000000 ms becomes 900000000000 ticks, which is 25 hours
            // after the epoch.
            long t = mBlacks[i].Bantime;
            DateTime dt_1970 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            TimeSpan toNow = new TimeSpan(t * 10000);
            DateTime time1 = dt_1970.Add(toNow);
             
            time.text = time1.Year + StaticString.year + time1.Month + StaticString.month + time1.Day + StaticString.day
                                + time1.Hour + StaticString.hour + time1.Minute + StaticString.min + time1.Second + StaticString.sec;
        }

        UIGrid g = grid.GetComponent<UIGrid>();
        g.repositionNow = true;
    }

    /// <summary>
    /// Opens role info for a Love row. The row's data is written into StateRoleInfo's static fields
    /// with From 1 (Fans rows use 2, black rows 3, the found player 4), the common overlay is
    /// cleared, and the main city switches screens. A row without a FriendItem is ignored.
    /// </summary>
    void OnLoveItem(GameObject go)
    {
        FriendItem fi = go.GetComponent<FriendItem>();
        if (fi == null)
        {
            return;
        }
        StateRoleInfo.ToShowFriendId = fi.id;
        StateRoleInfo.ToShowFriendName = fi.name;
        StateRoleInfo.ToShowFriendIcon = fi.HeadIcon;
        StateRoleInfo.ToShowFriendFrame = fi.Border;
        StateRoleInfo.ToShowFriendState = fi.state;
        StateRoleInfo.ToShowFriendFrom = 1;
        StateCommon.share.ToNull();
        StateRoleInfo.isFromMatch = false;
        StateMainCity.share.ToRoleInfo();
    }

    /// <summary>
    /// Toggles the row action menu. A second tap on the same row closes it; a tap on another row
    /// closes the old menu and opens the new one. The mask is shown so that a tap elsewhere closes
    /// it. Each menu button gets the row's player ID in a FriendItem for its handler.
    /// </summary>
    void OnBtnMore(GameObject go)
    {
        GameObject panel_more_new = GenericHelper.FindChildByName(go.transform.parent.gameObject, "Panel_more", true);
        if (Panel_more != null)
        {
            Panel_more.SetActive(false);
            if (Panel_more == panel_more_new)
            {
                Panel_more = null;
                return;
            }
            else
            {
                Panel_more = null;
            }
        }
        Panel_more = panel_more_new;
        Panel_more.SetActive(true);
        GameObject panelbtnmoremask = GenericHelper.FindChildByName(mUIRoot, "Panel_btnmore_mask", true);
        panelbtnmoremask.SetActive(true);

        FriendItem fiitem = go.GetComponent<FriendItem>();
        Vector3 pos = go.transform.localPosition;
        // Uses the row index from InitAttentionItems: rows 0 to 4 place the menu 162 units below
        // the button, and rows 5 onward place it 68 units above.
        if (fiitem.Border < 5)
        {
            Panel_more.transform.localPosition = new Vector3(pos.x - 43, pos.y - 162, pos.z);
        }
        else
        {
            Panel_more.transform.localPosition = new Vector3(pos.x - 43, pos.y + 68, pos.z);
        }
        

        GameObject btn1 = GenericHelper.FindChildByName(Panel_more, "btn_1", true);
        GenericHelper.NGUIOnClickSound(btn1, OnBtn1, "sound_001");
        FriendItem fitemp1 = btn1.GetComponent<FriendItem>();
        if (fitemp1 == null)
        {
            fitemp1 = btn1.AddComponent<FriendItem>();
        }
        fitemp1.id = fiitem.id;
        bool off = false;
        // btn_1 is greyed when the row's player appears in mAttentions with State 0.
        for (int i = 0; i < mAttentions.Count; i++)
        {
            if (mAttentions[i].ID == fitemp1.id)
            {
                if (mAttentions[i].State == 0)
                {
                    off = true;
                }
                break;
            }
        }
        if (off)
        {
            UISprite huitiao = btn1.GetComponentInChildren<UISprite>();
            huitiao.SetGrey();
            UILabel huilabel = btn1.GetComponentInChildren<UILabel>();
            huilabel.color = Color.grey;
        }

        GameObject btn2 = GenericHelper.FindChildByName(Panel_more, "btn_2", true);
        GenericHelper.NGUIOnClickSound(btn2, OnBtn2, "sound_001");
        FriendItem fitemp2 = btn2.AddComponent<FriendItem>();
        if (fitemp2 == null)
        {
            fitemp2 = btn2.AddComponent<FriendItem>();
        }
        fitemp2.id = fiitem.id;
        // btn_2 is always greyed, and its collider is disabled so it receives no taps.
        UISprite hui2 = btn2.GetComponentInChildren<UISprite>();
        hui2.SetGrey();
        UILabel hui2label = btn2.GetComponentInChildren<UILabel>();
        hui2label.color = Color.grey;
        btn2.GetComponent<BoxCollider>().enabled = false;

        GameObject btn3 = GenericHelper.FindChildByName(Panel_more, "btn_3", true);
        GenericHelper.NGUIOnClickSound(btn3, OnBtn3, "sound_001");
        FriendItem fitemp3 = btn3.AddComponent<FriendItem>();
        if (fitemp3 == null)
        {
            fitemp3 = btn3.AddComponent<FriendItem>();
        }
        fitemp3.id = fiitem.id;

        GameObject btn4 = GenericHelper.FindChildByName(Panel_more, "btn_4", true);
        GenericHelper.NGUIOnClickSound(btn4, OnBtn4, "sound_001");
        FriendItem fitemp4 = btn4.AddComponent<FriendItem>();
        if (fitemp4 == null)
        {
            fitemp4 = btn4.AddComponent<FriendItem>();
        }
        fitemp4.id = fiitem.id;
    }

    /// <summary>
    /// Re-checks that the target is not offline, showing a two-second tip if they are. Otherwise it
    /// closes the menu and starts the invite coroutine.
    /// </summary>
    void OnBtn1(GameObject go)
    {
        FriendItem fitemp1 = go.GetComponent<FriendItem>();
        bool off = false;
        for (int i = 0; i < mAttentions.Count; i++)
        {
            if (mAttentions[i].ID == fitemp1.id)
            {
                if (mAttentions[i].State == 0)
                {
                    off = true;
                }
                break;
            }
        }
        if (off)
        {
            TipsBox.Create(StaticString.playeroffline, 2f);
            return;
        }
        HidePanelMore();
        FriendItem fi = go.GetComponent<FriendItem>();
        int id = fi.id;
        StartCoroutine(InviteFriendToTeamBattle(id));
    }

    void OnBtn2(GameObject go)
    {
        HidePanelMore();
        FriendItem fi = go.GetComponent<FriendItem>();
        int id = fi.id;
    }

    /// <summary>
    /// btn_3 unfollows the row's player; WwwRemoveAttention then reloads the first Love page.
    /// </summary>
    void OnBtn3(GameObject go)
    {
        HidePanelMore();
        FriendItem fi = go.GetComponent<FriendItem>();
        int id = fi.id;
        RemoveAttention(id);
    }
    
    /// <summary>
    /// btn_4 asks for confirmation before banning; the ID waits in ToAddBanId until the dialog
    /// calls back.
    /// </summary>
    void OnBtn4(GameObject go)
    {
         HidePanelMore();
         FriendItem fi = go.GetComponent<FriendItem>();
         int id = fi.id;
         AddBanConfirm(id);
    }

    /// <summary>
    /// Hides the mask and any open menu. Panel_more is checked, so the method also works when no
    /// menu is open.
    /// </summary>
    void HidePanelMore()
    {
        GameObject panelbtnmoremask = GenericHelper.FindChildByName(mUIRoot, "Panel_btnmore_mask", true);
        panelbtnmoremask.SetActive(false);
        if (Panel_more != null)
        {
            Panel_more.SetActive(false);
            Panel_more = null;
        }
    }

    /// <summary>
    /// Fans counterpart of OnLoveItem with From 2; it does not pass an online state.
    /// </summary>
    void OnFansItem(GameObject go)
    {
        FriendItem fi = go.GetComponent<FriendItem>();
        if (fi == null)
        {
            return;
        }
        StateRoleInfo.ToShowFriendId = fi.id;
        StateRoleInfo.ToShowFriendName = fi.name;
        StateRoleInfo.ToShowFriendIcon = fi.HeadIcon;
        StateRoleInfo.ToShowFriendFrame = fi.Border;
        StateRoleInfo.ToShowFriendFrom = 2;
        StateRoleInfo.isFromMatch = false;
        StateCommon.share.ToNull();
        StateMainCity.share.ToRoleInfo();
    }

    /// <summary>
    /// Black counterpart of OnLoveItem with From 3.
    /// </summary>
    void OnBlackItem(GameObject go)
    {
        FriendItem fi = go.GetComponent<FriendItem>();
        if (fi == null)
        {
            return;
        }
        StateRoleInfo.ToShowFriendId = fi.id;
        StateRoleInfo.ToShowFriendName = fi.name;
        StateRoleInfo.ToShowFriendIcon = fi.HeadIcon;
        StateRoleInfo.ToShowFriendFrame = fi.Border;
        StateRoleInfo.ToShowFriendFrom = 3;
        StateCommon.share.ToNull();
        StateMainCity.share.ToRoleInfo();
    }

    /// <summary>
    /// Opens a private chat with the row's player through the main city; the chat target's time is
    /// set to 0.
    /// </summary>
    void OnLoveItemSiliao(GameObject go)
    {
        FriendItem fi = go.GetComponent<FriendItem>();
        if (fi == null)
        {
            return;
        }
        ChatTargetInfo ct = new ChatTargetInfo();
        ct.ID = fi.id;
        ct.Name = fi.name;
        ct.HeadIcon = fi.HeadIcon;
        ct.Border = fi.Border;
        ct.time = 0;
        StateCommon.share.ToNull();
        StateMainCity.share.ToPrivateChat(true, ct);
    }

    void OnFansItemSiliao(GameObject go)
    {
        FriendItem fi = go.GetComponent<FriendItem>();
        if (fi == null)
        {
            return;
        }
        ChatTargetInfo ct = new ChatTargetInfo();
        ct.ID = fi.id;
        ct.Name = fi.name;
        ct.HeadIcon = fi.HeadIcon;
        ct.Border = fi.Border;
        ct.time = 0;
        StateCommon.share.ToNull();
        StateMainCity.share.ToPrivateChat(true, ct);
    }

    /// <summary>
    /// Posts the unban for the button's player ID. WWWDelBan then clears the black rows and reloads
    /// that tab's first page.
    /// </summary>
    void OnBlackDel(GameObject go)
    {
        FriendItem fi = go.GetComponent<FriendItem>();
        if (fi == null)
        {
            return;
        }
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headerPlus = new Dictionary<string, string>();
            headerPlus.Add("Cookie", GameEntry.m_sSession);
            headerPlus.Add("seq", (GameEntry.NetSeqID++).ToString());
            string reqString = "id=" + fi.id.ToString();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reqString);
            string weburl = GameEntry.m_sTownServerIp + ':' + GameEntry.m_nTownServerPort;
            mWwwDelBan = new WWW("http://" + weburl + delBanUrl, bytes, headerPlus);
            StartCoroutine(WWWDelBan());
        }
    }

    IEnumerator WWWDelBan()
    {
        yield return mWwwDelBan;
        if (mWwwDelBan.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwDelBan.error);
        }
        else
        {
            JsonData jd = JsonMapper.ToObject(mWwwDelBan.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }
            BlackListReset();
            OnBlack(null);
        }
    }

    /// <summary>
    /// Closes this screen through the main city state.
    /// </summary>
    void OnBtnClose(GameObject go)
    {
        StateMainCity.share.ToNull(true);
    }

    /// <summary>
    /// Parses the Find box as a numeric ID and keeps it in the static findPlayerId, which
    /// OnPlayerHead and OnAttention use later. It then posts a player search. An empty box does
    /// nothing.
    /// </summary>
    void OnFindPlayerById(GameObject go)
    {
        GameObject inputname = GenericHelper.FindChildByName(FindOption, "input_name", true);
        UIInput input = inputname.GetComponent<UIInput>();
        if (input.value == string.Empty)
        {
            return;
        }
        findPlayerId = int.Parse(input.value);
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headerPlus = new Dictionary<string, string>();
            headerPlus.Add("Cookie", GameEntry.m_sSession);
            headerPlus.Add("seq", (GameEntry.NetSeqID++).ToString());
            string reqString = "id=" + findPlayerId.ToString();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reqString);
            string weburl = GameEntry.m_sTownServerIp + ':' + GameEntry.m_nTownServerPort;
            mWwwSearchPlayer = new WWW("http://" + weburl + searchPlayerUrl, bytes, headerPlus);
            StartCoroutine(WWWFindPlayerById());
        }
    }

    /// <summary>
    /// On rt 0 shows the player card together with the server's IsFriend value; any other rt shows
    /// a not-found tip. Errors are only logged.
    /// </summary>
    IEnumerator WWWFindPlayerById()
    {
        yield return mWwwSearchPlayer;
        if (mWwwSearchPlayer.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwSearchPlayer.error);
        }
        else
        {
            if (mWwwSearchPlayer.text != null && mWwwSearchPlayer.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(mWwwSearchPlayer.text);
                if (GameEntry.CheckLoginAnotherPlace(jd))
                {
                    yield break;
                }
                int rt = (int)jd["rt"];
                if (rt == 0)
                {
                    int isfriend = (int)jd["IsFriend"];
                    ShowPlayer(jd["PlayerInfo"], isfriend);
                }
                else
                {
                    TipsBox.Create(StaticString.nofind);
                }
            }
        }
    }

    /// <summary>
    /// Caches the result in statics for later redisplay, swaps the input for the player card, and
    /// sets up the attention button by isfriend. 0 makes it an "add attention" button bound to
    /// OnAttention. 1 and 2 grey it and bind a null handler. Other values leave the button as it
    /// was.
    /// </summary>
    void ShowPlayer(JsonData jd, int isfriend)
    {
        findPlayerJd = jd;
        findPlayerIsFriend = isfriend;
        GameObject inputname = GenericHelper.FindChildByName(FindOption, "input_name", true);
        inputname.SetActive(false);
        GameObject showplayer = GenericHelper.FindChildByName(FindOption, "ShowPlayer", true);
        showplayer.SetActive(true);
        GameObject lookupplayer = GenericHelper.FindChildByName(showplayer, "LookupPlayer", true);
        GenericHelper.NGUIOnClickSound(lookupplayer, OnLookupPlayer, "sound_001");

        UISprite head = GenericHelper.FindChildWidgetByName<UISprite>(showplayer, "PlayerHead", true);
        UISprite frame = GenericHelper.FindChildWidgetByName<UISprite>(showplayer, "PlayerHeadfram", true);
        UILabel name = GenericHelper.FindChildWidgetByName<UILabel>(showplayer, "PlayerName", true);
        GenericHelper.NGUIOnClickSound(head.gameObject, OnPlayerHead, "sound_001");
        name.text = jd["Name"].ToString();
        string iconname = ConfigInfoManager.CfgInfoMgr.GetHeadIconName((int)jd["Icon"]);
        head.spriteName = iconname;
        string framename = ConfigInfoManager.CfgInfoMgr.GetFrameIconName((int)jd["Border"]);
        frame.spriteName = framename;

        GameObject Attention = GenericHelper.FindChildByName(FindOption, "Attention", true);
        UILabel attentionname = Attention.GetComponent<UILabel>();
        UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(Attention, "Sprite", true);
        if (isfriend == 0)
        {
            attentionname.text = StaticString.addattention;
            attentionname.color = new Color(0.5647059f, 0.39215687f, 0.078431375f, 1f);
            sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            sprite.SetNormal();
            GenericHelper.NGUIOnClickSound(Attention, OnAttention, "sound_001");
            
        }
        else if (isfriend == 1)
        {
            attentionname.text = StaticString.attentioned;
            attentionname.color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
            sprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
            sprite.SetNormal();
            GenericHelper.NGUIOnClickSound(Attention, null, "sound_001");
        }
        else if (isfriend == 2)
        {
            attentionname.text = StaticString.blacked;
            attentionname.color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
            sprite.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
            sprite.SetNormal();
            GenericHelper.NGUIOnClickSound(Attention, null, "sound_001");
        }
        
    }

    /// <summary>
    /// Opens role info for the found player and sets autoShowFindPlayer so that OnFind shows the
    /// card again on return. Icon and frame indices go from index to name and back to an ID through
    /// the config manager.
    /// </summary>
    void OnPlayerHead(GameObject go)
    {
        autoShowFindPlayer = true;
        StateRoleInfo.ToShowFriendId = findPlayerId;
        StateRoleInfo.ToShowFriendName = findPlayerJd["Name"].ToString();
        string iconname = ConfigInfoManager.CfgInfoMgr.GetHeadIconName((int)findPlayerJd["Icon"]);
        StateRoleInfo.ToShowFriendIcon = ConfigInfoManager.CfgInfoMgr.GetHeadIconID(iconname);
        string framename = ConfigInfoManager.CfgInfoMgr.GetFrameIconName((int)findPlayerJd["Border"]);
        StateRoleInfo.ToShowFriendFrame = ConfigInfoManager.CfgInfoMgr.GetFrameIconID(framename);
        StateRoleInfo.ToShowFriendFrom = 4;
        StateCommon.share.ToNull();
        StateMainCity.share.ToRoleInfo();
    }

    /// <summary>
    /// Goes back to the ID input view through OnFind.
    /// </summary>
    void OnLookupPlayer(GameObject go)
    {
        OnFind(null);
    }

    /// <summary>
    /// Follows the found player by findPlayerId. When the response arrives, WwwAddAttention
    /// switches to the Love tab and reloads its first page.
    /// </summary>
    void OnAttention(GameObject go)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headerPlus = new Dictionary<string, string>();
            headerPlus.Add("Cookie", GameEntry.m_sSession);
            headerPlus.Add("seq", (GameEntry.NetSeqID++).ToString());
            string reqString = "id=" + findPlayerId.ToString();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reqString);
            string weburl = GameEntry.m_sTownServerIp + ':' + GameEntry.m_nTownServerPort;
            mWwwAddAttention = new WWW("http://" + weburl + addAttentionUrl, bytes, headerPlus);
            StartCoroutine(WwwAddAttention());
        }
    }

    IEnumerator WwwAddAttention()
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
                if (GameEntry.CheckLoginAnotherPlace(jd))
                {
                    yield break;
                }
                LoveListReset();
                OnLove(null);
            }
        }
    }

    /// <summary>
    /// Posts an unfollow for the given ID; nothing is sent without a session.
    /// </summary>
    void RemoveAttention(int id)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headerPlus = new Dictionary<string, string>();
            headerPlus.Add("Cookie", GameEntry.m_sSession);
            headerPlus.Add("seq", (GameEntry.NetSeqID++).ToString());
            string reqString = "id=" + id.ToString();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reqString);
            string weburl = GameEntry.m_sTownServerIp + ':' + GameEntry.m_nTownServerPort;
            mWwwRemoveAttention = new WWW("http://" + weburl + removeAttentionUrl, bytes, headerPlus);
            StartCoroutine(WwwRemoveAttention());
        }
    }

    /// <summary>
    /// After a response without a transport error, and unless CheckLoginAnotherPlace ends the
    /// coroutine, reloads Love from page 1.
    /// </summary>
    IEnumerator WwwRemoveAttention()
    {
        yield return mWwwRemoveAttention;
        if (mWwwRemoveAttention.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwRemoveAttention.error);
        }
        else
        {
            JsonData jd = JsonMapper.ToObject(mWwwRemoveAttention.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }
            LoveListReset();
            loveNextOffset = 0;
            OnLove(null);

        }
    }

    /// <summary>
    /// Holds the target ID between AddBanConfirm and AddBan, because the message-box callback takes
    /// no arguments.
    /// </summary>
    int ToAddBanId = 0;

    void AddBanConfirm(int id)
    {
        ToAddBanId = id;
        MessageBox.Create(StaticString.confireBlack, StaticString.yes, StaticString.no, AddBan);
    }

    void AddBan()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headerPlus = new Dictionary<string, string>();
            headerPlus.Add("Cookie", GameEntry.m_sSession);
            headerPlus.Add("seq", (GameEntry.NetSeqID++).ToString());
            string reqString = "id=" + ToAddBanId.ToString();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reqString);
            string weburl = GameEntry.m_sTownServerIp + ':' + GameEntry.m_nTownServerPort;
            mWwwAddBan = new WWW("http://" + weburl + addBanUrl, bytes, headerPlus);
            StartCoroutine(WwwAddBan());
        }
    }

    /// <summary>
    /// Any response without a transport error reloads the Love tab from page 1; the body is not
    /// parsed.
    /// </summary>
    IEnumerator WwwAddBan()
    {
        yield return mWwwAddBan;
        if (mWwwAddBan.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwAddBan.error);
        }
        else
        {
            LoveListReset();
            loveNextOffset = 0;
            OnLove(null);
        }
    }

    /// <summary>
    /// Steps one page back and refuses on the first page (offset below 8). Example: offset 16 goes
    /// to 8, which requests page 2. It reuses the sort the popup currently shows.
    /// </summary>
    void OnLoveLeft(GameObject go)
    {
        if (loveNextOffset < pagenum)
        {
            return;
        }
        GameObject lovepaixu = GenericHelper.FindChildByName(LoveOption, "paixu", true);
        GameObject lovelist = GenericHelper.FindChildByName(lovepaixu, "popup_list", true);
        UIPopupList popuplist = lovelist.GetComponent<UIPopupList>();
        string val = popuplist.value;
        int order = 1;
        if (val == StaticString.sortbystate)
        {
            order = 1;
        }
        else if (val == StaticString.sortbystar)
        {
            order = 2;
        }
        loveNextOffset -= pagenum;
        QuestGetList(loveNextOffset, order);
    }

    /// <summary>
    /// Steps forward only if a further page exists. With 17 entries, offset 8 moves to 16, while
    /// offset 16 stays put because 24 ≥ 17.
    /// </summary>
    void OnLoveRight(GameObject go)
    {
        if (loveNextOffset + pagenum >= lovenum)
        {
            return;
        }
        GameObject lovepaixu = GenericHelper.FindChildByName(LoveOption, "paixu", true);
        GameObject lovelist = GenericHelper.FindChildByName(lovepaixu, "popup_list", true);
        UIPopupList popuplist = lovelist.GetComponent<UIPopupList>();
        string val = popuplist.value;
        int order = 1;
        if (val == StaticString.sortbystate)
        {
            order = 1;
        }
        else if (val == StaticString.sortbystar)
        {
            order = 2;
        }
        loveNextOffset += pagenum;
        QuestGetList(loveNextOffset, order);
    }

    /// <summary>
    /// Fans counterpart of OnLoveLeft with orders 3/4.
    /// </summary>
    void OnFansLeft(GameObject go)
    {
        if (fansNextOffset < pagenum)
        {
            return;
        }
        GameObject fanspaixu = GenericHelper.FindChildByName(FansOption, "paixu", true);
        GameObject fanslist = GenericHelper.FindChildByName(fanspaixu, "popup_list", true);
        UIPopupList popuplist = fanslist.GetComponent<UIPopupList>();
        string val = popuplist.value;
        int order = 3;
        if (val == StaticString.sortbylove)
        {
            order = 3;
        }
        else if (val == StaticString.sortbyfans)
        {
            order = 4;
        }
        fansNextOffset -= pagenum;
        QuestGetList(fansNextOffset, order);
    }

    /// <summary>
    /// Fans counterpart of OnLoveRight, bounded by fansnum.
    /// </summary>
    void OnFansRight(GameObject go)
    {
        if (fansNextOffset + pagenum >= fansnum)
        {
            return;
        }
        GameObject fanspaixu = GenericHelper.FindChildByName(FansOption, "paixu", true);
        GameObject fanslist = GenericHelper.FindChildByName(fanspaixu, "popup_list", true);
        UIPopupList popuplist = fanslist.GetComponent<UIPopupList>();
        string val = popuplist.value;
        int order = 3;
        if (val == StaticString.sortbylove)
        {
            order = 3;
        }
        else if (val == StaticString.sortbyfans)
        {
            order = 4;
        }
        fansNextOffset += pagenum;
        QuestGetList(fansNextOffset, order);
    }

    /// <summary>
    /// Black paging sends order 0 because that list has no sort.
    /// </summary>
    void OnBlackLeft(GameObject go)
    {
        if (BlackNextOffset < pagenum)
        {
            return;
        }
        BlackNextOffset -= pagenum;
        QuestGetList(BlackNextOffset, 0);
    }

    /// <summary>
    /// Stops once the next offset would reach blacknum; for example, 9 bans allow offsets 0 and 8
    /// only.
    /// </summary>
    void OnBlackRight(GameObject go)
    {
        if (BlackNextOffset + pagenum >= blacknum)
        {
            return;
        }
        BlackNextOffset += pagenum;
        QuestGetList(BlackNextOffset, 0);
    }

    /// <summary>
    /// Waits 0.1 s and opens the team-battle screen. It sends the invite only when the player's own
    /// star count is at least 2000; below that the screen opens with no invite sent.
    /// </summary>
    IEnumerator InviteFriendToTeamBattle(int nFriendId)
    {
        yield return new WaitForSeconds(0.1f);

        StateMainCity.share.ToTeamBattle();
        if (BattleStatus.mSelfCharacterBaseInfo.m_nStar < 2000)
        {
            yield break;
        }

        List<int> lFriendID = new List<int>();
        lFriendID.Add(nFriendId);
        StateTeamBattle.StTeamBattle.SendInviteFriend(lFriendID);
    }

}
