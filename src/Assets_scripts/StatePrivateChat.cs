/*
 * Runs the one-to-one chat screen, which keeps a list of chat partners on the left and the message
 * history of the selected partner on the right. On entry it fetches every stored message from the
 * town server and groups them per partner in chatInfos. It then checks each partner's name, head
 * and frame one request at a time, and only after that builds the partner grid, with pinned
 * partners first and each group sorted newest first. Selecting a row draws that partner's history
 * with time separators. Messages are sent over ChatSocketIO, and incoming ones arrive through
 * ReceiveOtherPlayerChatInfo and OnChatRtn. Pin and mute toggles change the shared BattleStatus
 * lists at once but reach the server only on leave, through a chain of top upload, then ignore
 * upload, then base.OnLeave.
 */
using UnityEngine;
using ProtoLib;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;

public class StatePrivateChat : SceneState
{
    /// <summary>
    /// Instance reachable from elsewhere. OnEnter fills it only when it is empty, and OnLeave
    /// clears it again.
    /// </summary>
    protected static StatePrivateChat mShare = null;
    public static StatePrivateChat share
    {
        get
        {
            return mShare;
        }
        set
        {
            mShare = value;
        }
    }

    /// <summary>
    /// Pairs one cloned friend-grid row with the partner record it shows, so click and status
    /// updates can find the row again.
    /// </summary>
    class ChatTargetObj
    {
        public GameObject obj;
        public ChatTargetInfo info;
    }

    /// <summary>
    /// Gap in seconds above which a time separator is drawn. Message times are milliseconds, so
    /// SetTimeTemplate compares against this value times 1000.
    /// </summary>
    private const int kchatIntervalTime = 60;
    /// <summary>
    /// Partner records in display order: pinned partners first, then the rest. Each time is the
    /// millisecond stamp of that partner's latest known message.
    /// </summary>
    private List<ChatTargetInfo> chatBaseInfos = new List<ChatTargetInfo>();
    /// <summary>
    /// Partner ID mapped to that partner's messages in arrival order. The last element is treated
    /// as the newest message.
    /// </summary>
    private Dictionary<int, List<ChatInfo>> chatInfos = new Dictionary<int, List<ChatInfo>>();
    /// <summary>
    /// Rows currently in the friend grid, in the order they were added. SetPlayerStateInfo relies
    /// on this order matching the ID list it sent.
    /// </summary>
    private List<ChatTargetObj> chatTargetObjs = new List<ChatTargetObj>();
    /// <summary>
    /// Every object in the chat grid, both message bubbles and time separators.
    /// SetChatScrollViewPosition uses its count to scroll.
    /// </summary>
    private List<GameObject> chatItemObjs = new List<GameObject>();
    /// <summary>
    /// Partner to open with, set by another page through SetTargetFromOtherPage. While it is set,
    /// Init disables the automatic jump to an unread chat.
    /// </summary>
    protected static ChatTargetInfo targetFromOtherPage;
    /// <summary>
    /// One-shot flag. InitChatTargetGrid consumes it when it draws the row of targetFromOtherPage,
    /// which it then highlights and opens.
    /// </summary>
    private bool initSelectedTarget = false;
    private ChatTargetInfo selectedTarget;
    private UIInput searchInput;
    private UIInput chatInput;
    private UILabel chatName;
    private UIGrid friendUiGrid;
    private UIGrid chatUiGrid;
    private GameObject template_friend;
    private GameObject template_myChat;
    private GameObject template_otherChat;
    private GameObject template_timeTip;
    private GameObject startGame;
    private GameObject buttonClose;
    private GameObject buttonDetails;
    private GameObject buttonReturn;
    private GameObject scrollView;
    private GameObject chatScrollView;
    private GameObject chatList;
    private GameObject chatSettings;
    private GameObject buttonTopChat;
    private GameObject buttonDisturb;
    private GameObject buttonClearChat;
    private GameObject buttonDeleteAndQuit;
    private GameObject friendInfoPanel;
    private GameObject talkBar;

    /// <summary>
    /// Local toggle states of the settings panel for the selected partner, read from BattleStatus
    /// each time the panel opens.
    /// </summary>
    private bool isInTopChatList = false;
    private bool isInIngoreList = false;
    /// <summary>
    /// Set when the user changes pin or mute. UploadChatTop reads these on leave to decide which
    /// uploads to send before base.OnLeave.
    /// </summary>
    private bool uploadTopChatData = false;
    private bool uploadIngoreData = false;

    /// <summary>
    /// Town-server endpoint paths. Each request URL is built as http, then server IP, port and one
    /// of these paths.
    /// </summary>
    private const string getChatListUrl = "/game/friend/getchatlist";
    private const string SetChatTopUrl = "/game/friend/setchattop";
    private const string SetChatIgnoreUrl = "/game/friend/setchatignore";
    private const string DeleteChatRecordUrl = "/game/friend/delchatlog";
    private const string m_sGetStateInfoUrl = "/game/town/getstateinfo";
    private const string m_sResetChatFlag = "/game/friend/resetchatflag";
    private const string m_sGetChrUrl = "/game/town/getgeneralinfo";
    /// <summary>
    /// Visible height of the chat panel and row height of the chat grid. Both are read in Init and
    /// used to compute how far to scroll.
    /// </summary>
    private int kchatScrollViemSizeY = 0;
    private int kChatGridHeight = 0;
    /// <summary>
    /// Index into chatBaseInfos of the partner whose profile is being re-checked in the sequential
    /// name refresh.
    /// </summary>
    private int checkNameIndex = 0;

    /// <summary>
    /// Pending web requests. Each coroutine waits on its field, so starting a new request of the
    /// same kind replaces the one being watched.
    /// </summary>
    private WWW mWwwGetChatList;
    private WWW mWwwSetChatTop;
    private WWW mWwwSetChatIgnore;
    private WWW mWwwDeleteChatRecord;
    private WWW mWwwGetStateInfo;
    private WWW mWwwResetChatFlag;
    private WWW m_wwwGetCharacter;

    /// <summary>
    /// Marks info as the partner to select. Both fields are set so that either the next grid build
    /// or a settings action keeps this partner selected.
    /// </summary>
    public void SetTargetFromOtherPage(ChatTargetInfo info)
    {
        initSelectedTarget = true;
        targetFromOtherPage = info;
        selectedTarget = info;
    }

    /// <summary>
    /// Clears the rows and the selection, then starts the upload chain. base.OnLeave runs at the
    /// end of that chain, possibly after the server replies, not here.
    /// </summary>
    public override void OnLeave()
    {
        ClearChatTargetObjs();
        targetFromOtherPage = null;
        selectedTarget = null;
        UploadChatTop();
        mShare = null;
    }

    /// <summary>
    /// Registers this instance only if none is registered, builds the UI from the ui_scene_talk
    /// root, and starts loading.
    /// </summary>
    public override void OnEnter()
    {
        if(mShare == null)
        {
            mShare = this;
        }
        CreateUI();
        Init();
    }

    private void CreateUI()
    {
        CreateUIRoot("ui_scene_talk");
    }

    /// <summary>
    /// True when the screen opened without a preset partner. OnUpdate then opens the first partner
    /// with an unread flag once rows exist.
    /// </summary>
    bool checkNewChat = false;
    /// <summary>
    /// Looks up every widget and template by name, wires the button callbacks, hides the profile
    /// popup, empties the local data and starts the chat-list fetch. It must run after CreateUI,
    /// because every lookup searches under mUIRoot.
    /// </summary>
    private void Init()
    {
        checkNewChat = targetFromOtherPage == null;
        GameObject t_goTmp = GenericHelper.FindChildByName( mUIRoot, "search_rs", true);
        searchInput = t_goTmp.GetComponent<UIInput>();
        EventDelegate.Add( searchInput.onChange, OnSearchPlayerID);

        GameObject inputChat = GenericHelper.FindChildByName( mUIRoot, "input_rs", true);
        chatInput = inputChat.GetComponent<UIInput>();

        GameObject expression = GenericHelper.FindChildByName( mUIRoot, "Expression", true);
        GenericHelper.NGUIOnClickSound(expression, OnExpression, "sound_001");

        GameObject groupChat = GenericHelper.FindChildByName( mUIRoot, "qunliao", true);
        GenericHelper.NGUIOnClickSound(groupChat, OnGroupChat, "sound_001");

        GameObject friendGrid = GenericHelper.FindChildByName(mUIRoot, "FriendUIGrid", true);
        friendUiGrid = friendGrid.GetComponent<UIGrid>();

        GameObject chatGrid = GenericHelper.FindChildByName(mUIRoot, "ChatUIGrid", true);
        chatUiGrid = chatGrid.GetComponent<UIGrid>();

        // Row height and visible height are captured once here. SetChatScrollViewPosition divides
        // by the row height.
        kChatGridHeight = (int)chatUiGrid.cellHeight;

        scrollView = GenericHelper.FindChildByName(mUIRoot, "Scroll View", false);
        chatScrollView = GenericHelper.FindChildByName(mUIRoot, "ChatScrollView", false);
        UIPanel chatPanel = chatScrollView.GetComponent<UIPanel>();
        kchatScrollViemSizeY = (int)chatPanel.GetViewSize().y;

        // Templates are children of the grids. Clones are made with NGUITools.AddChild and
        // switched on, while the templates themselves stay as they are.
        template_friend = GenericHelper.FindChildByName(friendGrid, "Template_Friend", true);
        template_myChat = GenericHelper.FindChildByName(chatGrid, "Template_MyChat", true);
        template_otherChat = GenericHelper.FindChildByName(chatGrid, "Template_OtherChat", true);
        template_timeTip = GenericHelper.FindChildByName(chatGrid, "TimeTip", true);

        chatName = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "ChatName", false);

        startGame = GenericHelper.FindChildByName(mUIRoot, "StartGame", false);
        GenericHelper.NGUIOnClickSound(startGame, InviteTeammate, "sound_001");

        buttonClose = GenericHelper.FindChildByName(mUIRoot, "btn_close", false);
        GenericHelper.NGUIOnClickSound(buttonClose, ToMainCity, "sound_001");

        buttonDetails = GenericHelper.FindChildByName(mUIRoot, "ButtonDetails", true);
        GenericHelper.NGUIOnClickSound( buttonDetails, (GameObject tem) => { ChangeToChatSettings();}, "sound_001");
        chatList = GenericHelper.FindChildByName(mUIRoot, "ChatList", true);
        chatSettings = GenericHelper.FindChildByName(mUIRoot, "ChatSettings", true);
        buttonTopChat = GenericHelper.FindChildByName(chatSettings, "ButtonTopChat", true);
        buttonDisturb = GenericHelper.FindChildByName(chatSettings, "ButtonDisturb", true);
        buttonClearChat = GenericHelper.FindChildByName(chatSettings, "ClearChat", true);
        buttonDeleteAndQuit = GenericHelper.FindChildByName(chatSettings, "DeleteAndQuit", true);

        GenericHelper.NGUIOnClickSound(buttonTopChat, OnClickButtonTopChat, "sound_001");
        GenericHelper.NGUIOnClickSound(buttonDisturb, OnClickButtonDisturb, "sound_001");
        GenericHelper.NGUIOnClickSound(buttonClearChat, OnClickButtonDeleteChatRecord, "sound_001");
        GenericHelper.NGUIOnClickSound(buttonDeleteAndQuit, OnClickButtonDeleteAndQuit, "sound_001");

        buttonReturn = GenericHelper.FindChildByName(mUIRoot, "ButtonReturn", true);
        GenericHelper.NGUIOnClickSound( buttonReturn, (GameObject tem)=>{ReturnToChatList();}, "sound_001");

        GameObject buttonSend = GenericHelper.FindChildByName( mUIRoot, "ButtonSend", false);
        GenericHelper.NGUIOnClickSound( buttonSend, SendMessageToFriend, "sound_001");

        friendInfoPanel = GenericHelper.FindChildByName(mUIRoot, "FriendInfoPanel", true);
        GameObject BlackBG = GenericHelper.FindChildByName( friendInfoPanel, "BlackBG", false);
        GenericHelper.NGUIOnClickSound( BlackBG, OnDisableFriendInfoPanel, "sound_001");
        friendInfoPanel.SetActive(false);
        talkBar = GenericHelper.FindChildByName(mUIRoot, "talk_bar", false);

		// The data starts empty so that the fetch started below fills it from the server alone.
		chatBaseInfos.Clear();
		chatInfos.Clear();
		ClearChatItemObjs();

		initCharaterInfo();
    }

    /// <summary>
    /// Runs on every change of the search text. It drops the current selection and history, returns
    /// the partner list to the top, and rebuilds the list.
    /// </summary>
    void OnSearchPlayerID()
    {
        chatName.text = string.Empty;
        selectedTarget = null;
        targetFromOtherPage = null;
        ClearChatItemObjs();
        chatSettings.SetActive(false);
        chatList.SetActive(true);
        scrollView.transform.localPosition = Vector3.zero;
        UIPanel panel = scrollView.GetComponent<UIPanel>();
        panel.clipOffset = Vector2.zero;
        ShowMoreFunction(false);
        // Starting the coroutine by name lets StopCoroutine by name cancel a rebuild still waiting
        // from the previous keystroke.
        StopCoroutine("InitChatGridForInputChange");
        StartCoroutine("InitChatGridForInputChange");
    }

    /// <summary>
    /// With search text, shows only the partners whose numeric ID contains it, in the current list
    /// order. For example, "12" matches 312 and 1200. With empty text it does a full rebuild with
    /// nothing selected and the chat controls hidden.
    /// </summary>
    private IEnumerator InitChatGridForInputChange()
    {
        if(searchInput.value != string.Empty)
        {
            ClearChatTargetObjs();
            // Destroy takes effect at the end of the frame, so this wait lets the old rows leave
            // before the new ones are added and repositioned.
            yield return new WaitForSeconds(0.1f);
            foreach(ChatTargetInfo info in chatBaseInfos)
            {
                if(info.ID.ToString().Contains(searchInput.value))
                {
                    SetTemplate(info);
                }
            }
        }
        else
        {
            StartCoroutine( InitChatTargetGrid(false, false, false, false));
        }
        friendUiGrid.repositionNow = true;
    }

    /// <summary>
    /// Rebuilds the partner grid and can choose a partner. initOtherPage and isSendMessage together
    /// decide whether the selected row is highlighted again after a send. checkTargetInfo allows an
    /// automatic pick when no partner is preset. showMore shows or hides the header, details
    /// button, talk bar and chat grid.
    /// </summary>
    private IEnumerator InitChatTargetGrid(bool initOtherPage = true, bool isSendMessage=false, bool checkTargetInfo=false, bool showMore=true)
    {
        ClearChatTargetObjs();
        yield return new WaitForSeconds(0.1f);
        List<ChatTargetInfo> NotTopList = new List<ChatTargetInfo>();
        List<ChatTargetInfo> InTopList = new List<ChatTargetInfo>();
        List<int> statusInfos = new List<int>();

        // Splits partners by the shared pin list. chatBaseInfos is then rebuilt from the two
        // parts, so pinned partners always come first.
        foreach(ChatTargetInfo info in chatBaseInfos)
        {
            if(BattleStatus.chatTop.Contains(info.ID))
            {
                InTopList.Add(info);
            }
            else
            {
                NotTopList.Add(info);
            }
        }
        chatBaseInfos.Clear();
        // Negating CompareTo sorts by time in descending order, so the newest conversation comes
        // first in each group.
        NotTopList.Sort(delegate(ChatTargetInfo x, ChatTargetInfo y){return -x.time.CompareTo(y.time);});
        InTopList.Sort(delegate(ChatTargetInfo x, ChatTargetInfo y){return -x.time.CompareTo(y.time);});
        ShowMoreFunction(showMore);
        // Automatic pick: the first pinned partner, otherwise the first unpinned one. With no
        // partners at all, a message box is shown whose confirm returns to the main city.
        if(targetFromOtherPage == null && checkTargetInfo == true)
        {
            initSelectedTarget = true;
            if(InTopList.Count > 0)
            {
                targetFromOtherPage = InTopList[0];
            }
            else if(NotTopList.Count > 0)
            {
                targetFromOtherPage = NotTopList[0];
            }
            else
            {
                MessageBox.Create(StaticString.hasNoChatTarget, StaticString.yes, null, delegate(){ToMainCity(null);});
                ShowMoreFunction(false);
            }
            selectedTarget = targetFromOtherPage;
        }
        // Moves the preset partner to the front of its own group. A partner with no history yet,
        // for example one opened from a friend page, is inserted at the front of the unpinned
        // group, which still comes after every pinned row.
        if(initSelectedTarget && targetFromOtherPage != null)
        {
            int tempCount = InTopList.Count;
            bool isIntopList = false;
            for(int i = 0; i < tempCount; ++i)
            {
                if(InTopList[i].ID == targetFromOtherPage.ID)
                {
                    ChatTargetInfo info = InTopList[i];
                    InTopList.Remove(InTopList[i]);
                    InTopList.Insert(0, info);
                    isIntopList = true;
                    break;
                }
            }
            if(isIntopList == false)
            {
                tempCount = NotTopList.Count;
                for(int i = 0; i < tempCount; ++i)
                {
                    if(NotTopList[i].ID == targetFromOtherPage.ID)
                    {
                        ChatTargetInfo info = NotTopList[i];
                        NotTopList.Remove(NotTopList[i]);
                        NotTopList.Insert(0, info);
                        isIntopList = true;
                        break;
                    }
                }
            }
            if(isIntopList == false)
            {
                NotTopList.Insert(0 ,targetFromOtherPage);
            }
        }
        foreach(ChatTargetInfo info in InTopList)
        {
            chatBaseInfos.Add(info);
        }
        foreach(ChatTargetInfo info in NotTopList)
        {
            chatBaseInfos.Add(info);
        }
        InTopList.Clear();
        NotTopList.Clear();
        // Draws every row. IDs are collected in the same order for the online-state request, so
        // reply index i matches row i.
        foreach(ChatTargetInfo info in chatBaseInfos)
        {
            GameObject template = SetTemplate(info);
            // Only the first matching row uses the flag. After that the flag is cleared, the
            // header shows the name, and the unread flag is reset on the server.
            if(initSelectedTarget && targetFromOtherPage != null && targetFromOtherPage.ID == info.ID)
            {
                GameObject targetSelected = GenericHelper.FindChildByName(template, "Selected", true);
                if( targetSelected)
                {
                    targetSelected.SetActive(true);
                }
                initSelectedTarget = false;
                chatName.text = targetFromOtherPage.Name;
                ResetChatFlag(targetFromOtherPage.ID);
            }
            statusInfos.Add(info.ID);
        }
        // After a send the rows are rebuilt, so the row of the current chat is highlighted again
        // here. The history itself is already on screen.
        if(isSendMessage && !initOtherPage)
        {
            foreach(ChatTargetObj target in chatTargetObjs)
            {
                if(target.info.ID == selectedTarget.ID)
                {
                    GameObject selected = GenericHelper.FindChildByName(target.obj, "Selected", true);
                    if( selected)
                    {
                        selected.SetActive(true);
                        break;
                    }
                }
            }
        }
        // Draws the preset partner's history except after a send, where the new bubble was already
        // added and a redraw would duplicate work.
        if(targetFromOtherPage != null && !isSendMessage)
        {
            UpdateChatRecord(targetFromOtherPage.ID);
        }
        InitPlayerStateInfo(statusInfos);
        friendUiGrid.repositionNow = true;
    }

    /// <summary>
    /// Clones one friend row under the grid, records it in chatTargetObjs and fills it in. Returns
    /// the clone so callers can highlight it.
    /// </summary>
    private GameObject SetTemplate(ChatTargetInfo info)
    {
        GameObject go = NGUITools.AddChild(friendUiGrid.gameObject, template_friend);
        go.SetActive(true);

        ChatTargetObj chatObj = new ChatTargetObj();
        chatObj.obj = go;
        chatObj.info = info;
        chatTargetObjs.Add(chatObj);

        InitChatTargetItem(go, info);
        return go;
    }

    /// <summary>
    /// Fills name, head and frame sprites through the config lookups. The time comes from the
    /// partner's last stored message and is left as in the template when there is no history. A red
    /// dot shows when BattleStatus.chatFlags holds the ID. Clicking the row selects it.
    /// </summary>
    private void InitChatTargetItem(GameObject go, ChatTargetInfo info)
    {
        UILabel Name = GenericHelper.FindChildWidgetByName<UILabel>(go, "Name", false);
        Name.text = info.Name;
        UISprite PlayerHead = GenericHelper.FindChildWidgetByName<UISprite>(go, "PlayerHead", false);
        PlayerHead.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(info.HeadIcon);
        UISprite PlayerHeadframe = GenericHelper.FindChildWidgetByName<UISprite>(go, "PlayerHeadframe", false);
        PlayerHeadframe.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(info.Border);
        UILabel Time = GenericHelper.FindChildWidgetByName<UILabel>(go, "Time", false);
        if(chatInfos.ContainsKey(info.ID))
        {
            int lastIndex = chatInfos[info.ID].Count;
            string time = GetSpecificDate(chatInfos[info.ID][lastIndex-1].time);
            Time.text = time;
        }
        if(BattleStatus.chatFlags.Contains(info.ID))
        {
            GameObject RedPot = GenericHelper.FindChildByName(go, "RedPot", true);
            if( RedPot)
            {
                RedPot.SetActive(true);
            }
        }
        GenericHelper.NGUIOnClickSound( go, (GameObject tem) => {OnSelectedChatTarget(go, info);}, "sound_001");
    }

    /// <summary>
    /// sinceTime is milliseconds after ServerTime.BaseTime, and times 10000 converts it to ticks.
    /// Adding the message's time of day to the elapsed span gives the time since midnight of the
    /// message's day, so whole calendar days are counted. A message from yesterday at 23:00, seen
    /// today at 01:00, gives 2 h + 23 h = 25 h, which is 1 day and so the days-ago label. One from
    /// today at 08:05 shows as 08:05. At 30 days or more a fixed month label is returned.
    /// </summary>
    private string GetSpecificDate(long sinceTime)
    {
        TimeSpan ts = new TimeSpan(sinceTime * 10000);
        DateTime dt = ServerTime.BaseTime.Add(ts); 
        TimeSpan t = DateTime.Now - dt;
        TimeSpan t2 = new TimeSpan(dt.Hour, dt.Minute, dt.Second);
        t += t2;
        float Days = t.Days;
        if(Days >= 30)
        {
            return "一个月前";
        }
        else if(Days >= 1 && Days < 30)
        {
            return string.Format("{0}天前", Days);
        }
        else
        {
            return string.Format("{0:00}:{1:00}", dt.Hour, dt.Minute);
        }
    }

    /// <summary>
    /// Maps 1 to 6, and 0, to single characters. Any other value gives an empty string.
    /// </summary>
    private string ChangeFormOfDate(int date)
    {
        string changeFromOfDate = string.Empty;
        switch(date)
        {
        case 1: changeFromOfDate = "一"; break;
        case 2: changeFromOfDate = "二"; break;
        case 3: changeFromOfDate = "三"; break;
        case 4: changeFromOfDate = "四"; break;
        case 5: changeFromOfDate = "五"; break;
        case 6: changeFromOfDate = "六"; break;
        case 0: changeFromOfDate = "天"; break;
        }
        return changeFromOfDate;
    }

    /// <summary>
    /// Handles a click on a row: closes the settings panel, shows the chat controls, moves the
    /// highlight to this row, hides its red dot, then clears the unread flag and redraws this
    /// partner's history. The header text is copied from the row's own Name label.
    /// </summary>
    private void OnSelectedChatTarget(GameObject go, ChatTargetInfo info)
    {
        if (chatSettings.activeInHierarchy)
        {
            chatSettings.SetActive(false);
            chatList.SetActive(true);
        }
        ShowMoreFunction(true);
        // Stops at the first highlighted row, since at most one row is expected to be highlighted.
        foreach( ChatTargetObj obj in chatTargetObjs)
        {
            GameObject o = GenericHelper.FindChildByName( obj.obj, "Selected", true);
            if( o.activeInHierarchy)
            {
                o.SetActive(false);
                break;
            }
        }
        UILabel Name = GenericHelper.FindChildWidgetByName<UILabel>(go, "Name", false);
        chatName.text =  Name.text;
        GameObject Selected = GenericHelper.FindChildByName(go, "Selected", true);
        if( Selected)
        {
            Selected.SetActive(true);
        }
        GameObject RedPot = GenericHelper.FindChildByName(go, "RedPot", false);
        if( RedPot && RedPot.activeInHierarchy )
        {
            RedPot.SetActive(false);
        }
        selectedTarget = info;
        ResetChatFlag(info.ID);
        UpdateChatRecord(selectedTarget.ID);
    }

    /// <summary>
    /// Clears the unread flag for id, refreshes every red dot through StateCommon, and tells the
    /// server. Without a local flag nothing is sent. The request is fired and its reply is not
    /// awaited.
    /// </summary>
    void ResetChatFlag(int id)
    {
        if(!BattleStatus.chatFlags.Contains(id))
        {
            return;
        }
        if(BattleStatus.chatFlags.Contains(id))
        {
            BattleStatus.chatFlags.Remove(id);
            StateCommon.share.SetAllRedPot();
        }

        if( GameEntry.m_sSession != string.Empty)
        {
            // Every town-server request carries the session as a Cookie header and a seq header
            // taken from the incrementing GameEntry.NetSeqID.
            Dictionary<string, string> authorHeader = new Dictionary<string, string> ();
            authorHeader.Add("Cookie", GameEntry.m_sSession);
            authorHeader.Add("seq", (GameEntry.NetSeqID++).ToString());
            string var = "id="+ id.ToString();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(var);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sResetChatFlag;
            mWwwResetChatFlag = new WWW(url, bytes, authorHeader);
        }
        else
        {
            Debug.LogWarning("StatePrivateChat no session!");
        }
    }

    /// <summary>
    /// Redraws the whole history from chatInfos. The first message always gets a separator, and
    /// each later one gets a separator only after a gap of more than 60 s. A partner without stored
    /// history leaves the chat grid empty.
    /// </summary>
    private void UpdateChatRecord(int chatID)
    {
        ClearChatItemObjs();
        List<ChatInfo> chatInfo;
        chatInfos.TryGetValue(chatID, out chatInfo);
        if(chatInfo != null)
        {
            int listCount = chatInfo.Count;
            for(int i = 0;i < listCount; ++i)
            {
                if(i == 0)
                {
                    SetTimeTemplate(0, chatInfo[i].time, true);
                }
                else
                {
                    SetTimeTemplate(chatInfo[i-1].time, chatInfo[i].time);
                }

                GameObject template;
                // Messages typed OTHER use the other-side bubble, and every other type uses the
                // player's own bubble.
                if(chatInfo[i].Type == (int)ChatInfo.ChatType.OTHER)
                {
                    template = NGUITools.AddChild(chatUiGrid.gameObject, template_otherChat);
                }
                else
                {
                    template = NGUITools.AddChild(chatUiGrid.gameObject, template_myChat);
                }
                chatItemObjs.Add(template);
                template.SetActive(true);
                chatUiGrid.repositionNow = true;
                HandleChatInfo HandleInfo = HandleChatInfo.Get(template);
                HandleInfo.Init(chatInfo[i]);
            }
            // Scrolls by the number of chat-grid items, which includes separators, so the newest
            // message is in view.
            SetChatScrollViewPosition(chatItemObjs.Count);
        }
    }

    /// <summary>
    /// Requests the full chat list. With null post data, WWW sends a GET. Without a session only a
    /// warning is logged and the list stays empty.
    /// </summary>
    private void initCharaterInfo()
    {
        if( GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> authorHeader = new Dictionary<string, string> ();
            authorHeader.Add("Cookie", GameEntry.m_sSession);
            authorHeader.Add("seq", (GameEntry.NetSeqID++).ToString());

            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + getChatListUrl;
            mWwwGetChatList = new WWW(url, null, authorHeader);
            StartCoroutine(GetChatListToServer());
        }
        else
        {
            Debug.LogWarning("StatePrivateChat no session!");
        }
    }

    /// <summary>
    /// Parses the reply: ChatList is a flat array of messages, each with ID, Name, Head, Frame,
    /// time, Type and Content, and ChatTop is a list of pinned partner IDs. Pinned IDs are merged
    /// into BattleStatus.chatTop without duplicates. The first message from each ID creates its
    /// partner entry, pinned at the front and others at the end, and every message is appended to
    /// that partner's history.
    /// </summary>
    private IEnumerator GetChatListToServer()
    {
        yield return mWwwGetChatList;

        if(mWwwGetChatList.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwGetChatList.error );
        }
        else if(mWwwGetChatList.isDone && mWwwGetChatList.text != null)
        {
            JsonData jd = JsonMapper.ToObject(mWwwGetChatList.text);
            // When the account is logged in elsewhere, CheckLoginAnotherPlace reports true and
            // processing stops here.
            if( GameEntry.CheckLoginAnotherPlace(jd) )
                yield break;
            JsonData jBaseInfo = jd["ChatList"];
            JsonData jChatTop = jd["ChatTop"];
            JsonData[] jDataArray = new JsonData[jBaseInfo.Count];
            for(int i = 0; i < jBaseInfo.Count; ++i)
            {
                jDataArray[i] = jBaseInfo[i];
            }
            if(jd == null)
            {
                Debug.LogWarning("StatePrivateChat error: no charInfo!");
                yield break;
            }
            int chatTopCount = jChatTop.Count;
            for(int i = 0; i < chatTopCount; ++i)
            {
                int id = (int)jChatTop[i];
                if(!BattleStatus.chatTop.Contains(id))
                {
                    BattleStatus.chatTop.Add(id);
                }
            }
            int count = jBaseInfo.Count;
            for(int i = 0; i < count; ++i)
            {
                bool containsID = false;
                foreach(ChatTargetInfo info in chatBaseInfos)
                {
                    if(info.ID == (int)jDataArray[i]["ID"])
                    {
                        containsID = true;
                        break;
                    }
                }
                if(!containsID)
                {
                    ChatTargetInfo targetInfo = new ChatTargetInfo();
                    targetInfo.ID = (int)jDataArray[i]["ID"];
                    targetInfo.time = 0;
                    targetInfo.Name = (string)jDataArray[i]["Name"];
                    targetInfo.HeadIcon = (int)jDataArray[i]["Head"];
                    targetInfo.Border = (int)jDataArray[i]["Frame"];
                    if(BattleStatus.chatTop.Contains(targetInfo.ID))
                    {
                        chatBaseInfos.Insert(0, targetInfo);
                    }
                    else
                    {
                        chatBaseInfos.Add(targetInfo);
                    }
                }

                ChatInfo chat = new ChatInfo();
                chat.ID = (int)jDataArray[i]["ID"];
                chat.time = (long)jDataArray[i]["time"];
                chat.Type = (int)jDataArray[i]["Type"];
                chat.content = (string)jDataArray[i]["Content"];
                chat.headSprite = (int)jDataArray[i]["Head"];
                chat.frameSprite = (int)jDataArray[i]["Frame"];
                SetChatInfos(chat);
            }
            // Sets each partner's sort time to the time of the last message stored for it.
            foreach(ChatTargetInfo info in chatBaseInfos)
            {
                List<ChatInfo> chatInfo = new List<ChatInfo>();
                chatInfos.TryGetValue(info.ID, out chatInfo);
                if(chatInfo.Count > 0)
                {
                    info.time = chatInfo[chatInfo.Count - 1].time;
                }
            }
            // Grid building continues only after the sequential profile refresh reaches its end.
            CheckPlayerNameForChangeName();
        }
    }

    /// <summary>
    /// Appends info to its partner's history, creating the list for the first message of an ID.
    /// </summary>
    private void SetChatInfos(ChatInfo info)
    {
        if(!chatInfos.ContainsKey(info.ID))
        {
            List<ChatInfo> infos = new List<ChatInfo>();
            infos.Add(info);
            chatInfos.Add(info.ID, infos);
        }
        else
        {
            chatInfos[info.ID].Add(info);
        }
    }

    /// <summary>
    /// Sends the text in the input to the selected partner. Nothing happens when the input is empty
    /// or no partner is selected. Masked words are replaced in the input itself, so both the sent
    /// and the displayed text are masked.
    /// </summary>
    void SendMessageToFriend( GameObject go)
    {
        if(string.IsNullOrEmpty(chatInput.value) || selectedTarget == null)
        {
            return;
        }
        if( ConfigInfoManager.CfgInfoMgr.ContainMaskingWord( chatInput.value))
        {
            chatInput.value = ConfigInfoManager.CfgInfoMgr.ReplaceMaskingWord( chatInput.value);
        }
        ChatInfo info = new ChatInfo();
        info.content = chatInput.value;
        info.Type = (int)ChatInfo.ChatType.SELF;
        info.headSprite = BattleStatus.mSelfCharacterBaseInfo.m_nIconID;
        info.frameSprite = BattleStatus.mSelfCharacterBaseInfo.m_nBorderID;
        info.ID = selectedTarget.ID;
        // Local send time in milliseconds: GameEntry.m_sServerTime plus the milliseconds since app
        // start.
        info.time = GameEntry.m_sServerTime + (long)(Time.realtimeSinceStartup * 1000f);

        // Updates the partner's sort time so the rebuild below moves this conversation to the top
        // of its group.
        foreach(ChatTargetInfo tempInfo in chatBaseInfos)
        {
            if(tempInfo.ID == info.ID)
            {
                tempInfo.time = info.time;
                break;
            }
        }

        C2SFriendChat sendChatInfo = new C2SFriendChat();
        sendChatInfo.PlayerID = selectedTarget.ID;
        sendChatInfo.Content = chatInput.value;
        Byte[] arry = sendChatInfo.Serialize();
        ChatSocketIO.share.EmitBinary(arry);

        // The previous time is read before SetChatInfos stores this message, otherwise the gap
        // would be zero and no separator could appear.
        long lastTime = GetLastChatInfoTimeCountByID(info.ID);
        SetTimeTemplate(lastTime, info.time);

        GameObject template = NGUITools.AddChild(chatUiGrid.gameObject, template_myChat);
        template.SetActive(true);
        chatItemObjs.Add(template);
        chatUiGrid.repositionNow = true;
        HandleChatInfo HandleInfo = HandleChatInfo.Get(template);
        HandleInfo.Init(info);
        SetChatInfos(info);
        SetChatScrollViewPosition(chatItemObjs.Count);
        // Rebuilds the partner list in send mode, which keeps the highlight and does not redraw
        // the history.
        StartCoroutine( InitChatTargetGrid(false, true, false, true));
        chatInput.value = string.Empty;
    }

    /// <summary>
    /// Handles an incoming message. The sender gets an unread flag unless already flagged or muted,
    /// even while the chat UI is not built. If the sender is the open chat, a bubble is appended.
    /// Otherwise the message is stored and the sender's entry is moved to the top of its group, or
    /// created there, before the rows are redrawn without re-sorting.
    /// </summary>
    public void ReceiveOtherPlayerChatInfo(byte[] bytes)
    {
        S2CMsgFriendChat chatInfo = new S2CMsgFriendChat();
        chatInfo.Deserialize(bytes);
        ChatInfo info = new ChatInfo();
        info.content = chatInfo.Content;
        info.Type = (int)ChatInfo.ChatType.OTHER;
        info.headSprite = chatInfo.Head;
        info.frameSprite = chatInfo.Frame;
        info.ID = chatInfo.PlayerID;
        info.time = chatInfo.Time;
        if(!BattleStatus.chatFlags.Contains(chatInfo.PlayerID) && !BattleStatus.chatIgnore.Contains(chatInfo.PlayerID))
        {
            BattleStatus.chatFlags.Add(chatInfo.PlayerID);
            StateCommon.share.SetAllRedPot();
        }
        if(mUIRoot == null)
        {
            return;
        }
        // As in SendMessageToFriend, the separator gap is measured before this message is stored.
        if(selectedTarget != null && selectedTarget.ID == chatInfo.PlayerID)
        {
            long lastTime = GetLastChatInfoTimeCountByID(chatInfo.PlayerID);
            SetTimeTemplate(lastTime, chatInfo.Time);

            GameObject template = NGUITools.AddChild(chatUiGrid.gameObject, template_otherChat);
            template.SetActive(true);
            chatItemObjs.Add(template);
            chatUiGrid.repositionNow = true;
            HandleChatInfo HandleInfo = HandleChatInfo.Get(template);
            HandleInfo.Init(info);
            SetChatInfos(info);
            SetChatScrollViewPosition(chatItemObjs.Count);
        }
        else
        {
            SetChatInfos(info);
            bool updateTemplate = false;
            // Counted before removal. Removing an unpinned entry leaves the count unchanged, so
            // inserting at this index puts the entry just after the pinned ones. With 2 pinned
            // rows, an unpinned sender at index 5 moves to index 2.
            int topChatCount = GetTopChatCount();
            foreach(ChatTargetInfo tempInfo in chatBaseInfos)
            {
                if(tempInfo.ID == chatInfo.PlayerID)
                {
                    chatBaseInfos.Remove(tempInfo);
                    if(BattleStatus.chatTop.Contains(tempInfo.ID))
                    {
                        chatBaseInfos.Insert(0, tempInfo);
                    }
                    else
                    {
                        chatBaseInfos.Insert(topChatCount, tempInfo);
                    }
                    updateTemplate = true;
                    break;
                }
            }
            // First message from this sender in this session: a new entry is built from the
            // message's own name, head and frame.
            if(!updateTemplate)
            {
                ChatTargetInfo targetInfo = new ChatTargetInfo();
                targetInfo.time = chatInfo.Time;
                targetInfo.ID = chatInfo.PlayerID;
                targetInfo.HeadIcon = chatInfo.Head;
                targetInfo.Border = chatInfo.Frame;
                targetInfo.Name = chatInfo.Name;
                if(BattleStatus.chatTop.Contains(targetInfo.ID))
                {
                    chatBaseInfos.Insert(0, targetInfo);
                }
                else
                {
                    chatBaseInfos.Insert(topChatCount, targetInfo);
                }
            }
            InitFriendGridForReceiveInfo();
        }
    }

    /// <summary>
    /// Starts the handling of the server's result for a sent message.
    /// </summary>
    public void OnChatRtn(byte[] bytes)
    {
        StartCoroutine(OnChatRtnMsg(bytes));
    }

    /// <summary>
    /// After a 0.1 s wait, finds the newest stored message to TargetID whose text equals the
    /// returned content. That message gets a red exclamation mark in NGUI colour markup, the
    /// partner is re-selected so the history redraws, and a tip is shown for Result 1
    /// (StaticString.chatTargetBlack) or Result 2 (StaticString.chatTargetdel).
    /// </summary>
    private IEnumerator OnChatRtnMsg(byte[] bytes)
    {
        yield return new WaitForSeconds(0.1f);
        S2CMsgChatRtn msg = new S2CMsgChatRtn();
        msg.Deserialize(bytes);
        int id = msg.TargetID;
        string content = msg.Content;
        if(chatInfos.ContainsKey(id))
        {
            List<ChatInfo> infos = chatInfos[id];
            bool find = false;
            // Searches from the end so the most recent identical message is marked. Messages
            // already marked no longer match, because of the prefix.
            for(int i = infos.Count - 1; i >= 0;i--)
            {
                if(infos[i].content == content)
                {
                    infos[i].content = "[ff0000]！[-]" + content;
                    find = true;
                    break;
                }
            }
            if(find)
            {
                foreach(ChatTargetObj item in chatTargetObjs)
                {
                    if(item.info.ID == id)
                    {
                        OnSelectedChatTarget(item.obj, item.info);
                        break;
                    }
                }
                if(msg.Result == 1)
                {
                    TipsBox.Create(StaticString.chatTargetBlack, 1.0f);
                }
                else if(msg.Result == 2)
                {
                    TipsBox.Create(StaticString.chatTargetdel, 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// Redraws the rows in the current chatBaseInfos order and keeps the selected partner
    /// highlighted. Unlike InitChatTargetGrid, it does not sort and does not request online states.
    /// </summary>
    private void InitFriendGridForReceiveInfo()
    {
        ClearChatTargetObjs();
        foreach(ChatTargetInfo info in chatBaseInfos)
        {
            GameObject template = SetTemplate(info);
            if(selectedTarget != null && info.ID == selectedTarget.ID)
            {
                GameObject targetSelected = GenericHelper.FindChildByName(template, "Selected", true);
                if( targetSelected)
                {
                    targetSelected.SetActive(true);
                }
            }
        }
        friendUiGrid.repositionNow = true;
    }

    /// <summary>
    /// Time of the last stored message for id, or 0 when there is none. A 0 makes SetTimeTemplate
    /// always add a separator.
    /// </summary>
    private long GetLastChatInfoTimeCountByID(int id)
    {
        long lastChatInfoTimeCount = 0;
        foreach(KeyValuePair<int, List<ChatInfo>> pair in chatInfos)
        {
            if(id == pair.Key)
            {
                if(pair.Value.Count > 0)
                {
                    lastChatInfoTimeCount = pair.Value[pair.Value.Count - 1].time;
                }
                break;
            }
        }
        return lastChatInfoTimeCount;
    }

    /// <summary>
    /// Scrolls the chat panel so the last items fill the view. With a 400 high view and 100 high
    /// rows, 4 items fit. With 6 items, 2 overflow, so the panel moves up by 200 and clipOffset
    /// becomes -200. With 4 or fewer it resets to the top.
    /// </summary>
    private void SetChatScrollViewPosition(int listCount)
    {
        int chatCountForShow = kchatScrollViemSizeY / kChatGridHeight;
        UIPanel panel = chatScrollView.GetComponent<UIPanel>();
        if(listCount > chatCountForShow)
        {
            int exceedChatCount = listCount - chatCountForShow;
            chatScrollView.transform.localPosition = new Vector3(chatScrollView.transform.localPosition.x, exceedChatCount * kChatGridHeight, 0);
            panel.clipOffset = new Vector2(0, -exceedChatCount * kChatGridHeight);
        }
        else
        {
            chatScrollView.transform.localPosition = new Vector3(chatScrollView.transform.localPosition.x, 0, 0);
            panel.clipOffset = Vector2.zero;
        }
    }

    /// <summary>
    /// Adds a separator before a message when there is no previous time, when init is set, or when
    /// the gap in milliseconds is over 60000. A gap of 90000 ms adds one, and a gap of 30000 ms
    /// does not.
    /// </summary>
    private void SetTimeTemplate(long lastTime, long currentTime, bool init = false)
    {
        int deltaTime = 0;
        if(lastTime != 0)
        {
            deltaTime = (int)(currentTime - lastTime);
        }
        if(deltaTime > kchatIntervalTime * 1000 || lastTime == 0 || init)
        {
            GameObject timeTemplate = NGUITools.AddChild( chatUiGrid.gameObject, template_timeTip);
            timeTemplate.SetActive(true);
            chatItemObjs.Add(timeTemplate);
            chatUiGrid.repositionNow = true;
            UILabel date = GenericHelper.FindChildWidgetByName<UILabel>(timeTemplate, "Label", true);
            string currentDate = string.Empty;
            currentDate = GetSpecificDate(currentTime);
            // Days-ago and month labels contain no colon, so the clock time is appended. An
            // example result is a days-ago label followed by 14:07.
            if(!currentDate.Contains(":"))
            {
                TimeSpan ts = new TimeSpan(currentTime * 10000);
                DateTime dt = ServerTime.BaseTime.Add(ts);
                currentDate += string.Format(" {0:00}:{1:00}", dt.Hour, dt.Minute);
            }
            date.text = currentDate;
        }
    }

    /// <summary>
    /// Leaves this screen through the main-city state. The close button and the no-partner message
    /// box both come here.
    /// </summary>
    private void ToMainCity(GameObject go)
    {
        StateMainCity.share.ToNull(true);
    }

    /// <summary>
    /// Opens the settings panel for the selected partner, and does nothing without one. The head is
    /// wired to open the profile popup. The switches start from the current BattleStatus pin and
    /// mute lists.
    /// </summary>
    private void ChangeToChatSettings()
    {
        if(selectedTarget == null)
        {
            return;
        }
        chatList.SetActive(false);
        chatSettings.SetActive(true);
        UISprite playerHead = GenericHelper.FindChildWidgetByName<UISprite>(chatSettings, "PlayerHead", true);
        // The lambda reads selectedTarget when the head is clicked, not when the panel opens.
        UIEventListener.Get(playerHead.gameObject).onClick = (GameObject tem) => { GetPlayerInfo(selectedTarget.ID); };
        UISprite playerHeadFrame = GenericHelper.FindChildWidgetByName<UISprite>(chatSettings, "PlayerHeadFrame", true);
        UILabel playerID = GenericHelper.FindChildWidgetByName<UILabel>(chatSettings, "PlayerID", true);
        if(playerHead)
        {
            playerHead.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(selectedTarget.HeadIcon);
        }
        if(playerHeadFrame)
        {
            playerHeadFrame.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(selectedTarget.Border);
        }
        if(playerID)
        {
            playerID.text = selectedTarget.ID.ToString();
        }

        isInTopChatList = BattleStatus.chatTop.Contains(selectedTarget.ID);
        InitButtonTopChat(isInTopChatList);
        isInIngoreList = BattleStatus.chatIgnore.Contains(selectedTarget.ID);
        InitButtoDisturb(isInIngoreList);
    }

    /// <summary>
    /// Draws a slide switch: the knob sits at plus half the background width when on and at minus
    /// half when off, so a width of 80 gives x = 40 or -40. The status sprite is green when on and
    /// grey when off.
    /// </summary>
    private void InitButtonTopChat(bool isTopChat)
    {
        UISprite buttonBg = buttonTopChat.GetComponent<UISprite>();
        UISprite statusSprite = GenericHelper.FindChildWidgetByName<UISprite>(chatSettings, "TopSprite", false);
        int halfWidth = buttonBg.width/2;
        buttonBg.gameObject.transform.localPosition = isTopChat ? new Vector3(halfWidth, 0, 0) : new Vector3(-halfWidth, 0, 0);
        statusSprite.color = isTopChat ? new Color(10f/255f, 234f/255f, 10f/255f, 1f) : Color.grey;
    }

    private void InitButtoDisturb(bool isDisturb)
    {
        UISprite buttonBg = buttonDisturb.GetComponent<UISprite>();
        UISprite statusSprite = GenericHelper.FindChildWidgetByName<UISprite>(chatSettings, "DisturbSprite", false);
        int halfWidth = buttonBg.width/2;
        buttonBg.gameObject.transform.localPosition = isDisturb ? new Vector3(halfWidth, 0, 0) : new Vector3(-halfWidth, 0, 0);
        statusSprite.color = isDisturb ? new Color(10f/255f, 234f/255f, 10f/255f, 1f) : Color.grey;
    }

    /// <summary>
    /// Flips the pin state and marks it for upload on leave. Pinning also records the partner as
    /// the preset target and rebuilds the list, so the partner stays selected and moves into the
    /// pinned group. Unpinning only edits the shared list, and the row moves at the next rebuild.
    /// </summary>
    private void OnClickButtonTopChat(GameObject go)
    {
        isInTopChatList = !isInTopChatList;
        InitButtonTopChat(isInTopChatList);
        uploadTopChatData = true;
        if(isInTopChatList && !BattleStatus.chatTop.Contains(selectedTarget.ID))
        {
            SetTargetFromOtherPage(selectedTarget);
            BattleStatus.chatTop.Add(selectedTarget.ID);
            StartCoroutine(InitChatGridForInputChange());
        }
        else if(!isInTopChatList && BattleStatus.chatTop.Contains(selectedTarget.ID))
        {
            BattleStatus.chatTop.Remove(selectedTarget.ID);
        }
    }

    /// <summary>
    /// Flips the mute state locally and marks it for upload on leave. Muted IDs get no unread flag
    /// in ReceiveOtherPlayerChatInfo.
    /// </summary>
    private void OnClickButtonDisturb(GameObject go)
    {
        isInIngoreList = !isInIngoreList;
        InitButtoDisturb(isInIngoreList);
        uploadIngoreData = true;
        if(isInIngoreList && !BattleStatus.chatIgnore.Contains(selectedTarget.ID))
        {
            BattleStatus.chatIgnore.Add(selectedTarget.ID);
        }
        else if(!isInIngoreList && BattleStatus.chatIgnore.Contains(selectedTarget.ID))
        {
            BattleStatus.chatIgnore.Remove(selectedTarget.ID);
        }
    }

    /// <summary>
    /// Chooses what a confirmed delete does: false only clears the history, and true also removes
    /// the partner from the list. It is set before the confirm box opens and read when the server
    /// replies.
    /// </summary>
    bool isQuit = false;
    private void OnClickButtonDeleteChatRecord(GameObject go)
    {
        isQuit = false;
        MessageBox.Create(StaticString.deleteChatRecord, StaticString.yes, StaticString.no, DeleteChatRecord);
    }

    /// <summary>
    /// Asks the server to delete the history with the selected partner. Local data changes only
    /// after a successful reply, in DeleteChatRecordToServer.
    /// </summary>
    private void DeleteChatRecord()
    {
        if(selectedTarget == null)
        {
            return;
        }
        Dictionary<string, string> authorHeader = new Dictionary<string, string> ();
        authorHeader.Add("Cookie", GameEntry.m_sSession);
        authorHeader.Add("seq", (GameEntry.NetSeqID++).ToString());
        string var = "id=" + selectedTarget.ID;
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(var);
        string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + DeleteChatRecordUrl;
        mWwwDeleteChatRecord = new WWW(url, bytes, authorHeader);
        StartCoroutine(DeleteChatRecordToServer());
    }

    private void OnClickButtonDeleteAndQuit(GameObject go)
    {
        isQuit = true;
        MessageBox.Create(StaticString.deleteAndQuit, StaticString.yes, StaticString.no, DeleteChatRecord);
    }

    /// <summary>
    /// On a successful reply it removes the partner's history and bubbles. Plain clear also removes
    /// every highlight and hides the chat controls. Delete-and-quit also drops the partner from the
    /// list, clears the header and input, and rebuilds the rows. Both cases return to the list view
    /// with nothing selected.
    /// </summary>
    private IEnumerator DeleteChatRecordToServer()
    {
        yield return mWwwDeleteChatRecord;

        if(mWwwDeleteChatRecord.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwDeleteChatRecord.error );
        }
        else if(mWwwDeleteChatRecord.isDone)
        {
            JsonData jd = JsonMapper.ToObject(mWwwDeleteChatRecord.text);
            if( GameEntry.CheckLoginAnotherPlace(jd) )
                yield break;
            ClearChatItemObjs();
            if(chatInfos.ContainsKey(selectedTarget.ID))
            {
                chatInfos.Remove(selectedTarget.ID);
            }
            if(!isQuit)
            {
                foreach(ChatTargetObj item in chatTargetObjs)
                {
                    GameObject targetSelected = GenericHelper.FindChildByName(item.obj, "Selected", true);
                    if( targetSelected && targetSelected.activeInHierarchy)
                    {
                        targetSelected.SetActive(false);
                    }
                }
                ShowMoreFunction(false);
            }
            else
            {
                if(chatBaseInfos.Contains(selectedTarget))
                {
                    chatBaseInfos.Remove(selectedTarget);
                }
                if(chatInfos.ContainsKey(selectedTarget.ID))
                {
                    chatInfos.Remove(selectedTarget.ID);
                }
                chatName.text = string.Empty;
                chatInput.value = null;
                ClearChatTargetObjs();
                StartCoroutine(InitChatTargetGrid(false, false, false, false));
            }
            chatList.SetActive(true);
            chatSettings.SetActive(false);
            selectedTarget = null;
        }
    }

    private void ReturnToChatList()
    {
        chatList.SetActive(true);
        chatSettings.SetActive(false);
        ShowMoreFunction(true);
    }

    /// <summary>
    /// Runs once per entry, after the first rows exist: opens the first partner with an unread
    /// flag. It is disabled when a preset partner was given.
    /// </summary>
    public override void OnUpdate()
    {
        if(checkNewChat && chatTargetObjs.Count > 0)
        {
            CheckNewChat();
            checkNewChat = false;
        }
    }

    private void CheckNewChat()
    {
        foreach(ChatTargetObj item in chatTargetObjs)
        {
            if(BattleStatus.chatFlags.Contains(item.info.ID))
            {
                OnSelectedChatTarget(item.obj, item.info);
                break;
            }
        }
    }

    /// <summary>
    /// Destroys every partner row and forgets it. The partner data in chatBaseInfos stays.
    /// </summary>
    private void ClearChatTargetObjs()
    {
        foreach(ChatTargetObj item in chatTargetObjs)
        {
            Destroy(item.obj);
        }
        chatTargetObjs.Clear();
    }

    /// <summary>
    /// Destroys every bubble and separator in the chat grid. The stored messages stay in chatInfos.
    /// </summary>
    private void ClearChatItemObjs()
    {
        foreach(GameObject item in chatItemObjs)
        {
            Destroy(item);
        }
        chatItemObjs.Clear();
    }

    /// <summary>
    /// Number of entries in chatBaseInfos that are in the shared pin list. Because pinned entries
    /// come first, this is also the index of the first unpinned entry.
    /// </summary>
    private int GetTopChatCount()
    {
        int count = 0;
        foreach(ChatTargetInfo info in chatBaseInfos)
        {
            if(BattleStatus.chatTop.Contains(info.ID))
            {
                count ++;
            }
        }
        return count;
    }

    /// <summary>
    /// Start of the leave chain. If pins changed, the whole pin list is uploaded and the ignore
    /// upload follows. If only mutes changed, the mute list is uploaded first. If nothing changed,
    /// base.OnLeave runs at once.
    /// </summary>
    private void UploadChatTop()
    {
        if(uploadTopChatData)
        {
            Dictionary<string, string> authorHeader = new Dictionary<string, string> ();
            authorHeader.Add("Cookie", GameEntry.m_sSession);
            authorHeader.Add("seq", (GameEntry.NetSeqID++).ToString());
            // The body is id= followed by a JSON array of ID strings, for example
            // id=["101","205"]. It holds the full list, not just the change.
            string[] list = new string[BattleStatus.chatTop.Count];
            for(int i = 0; i < list.Length; i++)
            {
                list[i] = BattleStatus.chatTop[i].ToString();
            }
            string json = JsonMapper.ToJson(list);
            string var = "id=" + json;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(var);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + SetChatTopUrl;
            mWwwSetChatTop = new WWW(url, bytes, authorHeader);
            StartCoroutine(SetChatTopToServer());
        }
        else if(uploadIngoreData)
        {
            UploadChatIgnore();
        }
        else
        {
            base.OnLeave();
        }
    }

    /// <summary>
    /// Whether the pin upload fails or succeeds, the chain continues to the mute upload or to
    /// base.OnLeave. When CheckLoginAnotherPlace reports true, the coroutine stops without either.
    /// </summary>
    private IEnumerator SetChatTopToServer()
    {
        yield return mWwwSetChatTop;

        if(mWwwSetChatTop.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwSetChatTop.error );
            if(uploadIngoreData)
            {
                UploadChatIgnore();
            }
            else
            {
                base.OnLeave();
            }
        }
        else if(mWwwSetChatTop.isDone)
        {
            JsonData jd = JsonMapper.ToObject(mWwwSetChatTop.text);
            if( GameEntry.CheckLoginAnotherPlace(jd) )
                yield break;
            if(uploadIngoreData)
            {
                UploadChatIgnore();
            }
            else
            {
                base.OnLeave();
            }
        }
    }

    /// <summary>
    /// Uploads the full mute list in the same id=[...] form. Called only after uploadIngoreData was
    /// found true.
    /// </summary>
    private void UploadChatIgnore()
    {
        if(uploadIngoreData)
        {
            Dictionary<string, string> authorHeader = new Dictionary<string, string> ();
            authorHeader.Add("Cookie", GameEntry.m_sSession);
            authorHeader.Add("seq", (GameEntry.NetSeqID++).ToString());
            string[] list = new string[BattleStatus.chatIgnore.Count];
            for(int i = 0; i < list.Length; i++)
            {
                list[i] = BattleStatus.chatIgnore[i].ToString();
            }
            string json = JsonMapper.ToJson(list);
            string var = "id=" + json;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(var);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + SetChatIgnoreUrl;
            mWwwSetChatIgnore = new WWW(url, bytes, authorHeader);
            StartCoroutine(SetChatIgnoreToServer());
        }
    }

    /// <summary>
    /// Final step of the leave chain: base.OnLeave runs after the mute upload, whether it failed or
    /// succeeded.
    /// </summary>
    private IEnumerator SetChatIgnoreToServer()
    {
        yield return mWwwSetChatIgnore;

        if(mWwwSetChatIgnore.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwSetChatIgnore.error );
            base.OnLeave();
        }
        else if(mWwwSetChatIgnore.isDone)
        {
            JsonData jd = JsonMapper.ToObject(mWwwSetChatIgnore.text);
            if( GameEntry.CheckLoginAnotherPlace(jd) )
                yield break;
            base.OnLeave();
        }
    }

    /// <summary>
    /// The invite button first checks the partner's state, and the invite is sent only if they are
    /// online and free.
    /// </summary>
    void InviteTeammate( GameObject go)
    {
        GetStateInfo();
    }

    private void GetStateInfo()
    {
        if( GameEntry.m_sSession != string.Empty && selectedTarget != null)
        {
            Dictionary<string, string> authorHeader = new Dictionary<string, string> ();
            authorHeader.Add("Cookie", GameEntry.m_sSession);
            authorHeader.Add("seq", (GameEntry.NetSeqID++).ToString());
            // The state endpoint takes a JSON array of IDs, here holding only the selected
            // partner.
            string[] list = new string[]{selectedTarget.ID.ToString()};
            string json = JsonMapper.ToJson(list);
            string var = "id=" + json;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(var);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sGetStateInfoUrl;
            mWwwGetStateInfo = new WWW(url, bytes, authorHeader);
            StartCoroutine(SetInvitation());
        }
    }

    /// <summary>
    /// Reads State[0]: 0 shows an offline tip, 1 sends the invite and opens team battle through the
    /// main city, and any other value shows an in-game tip.
    /// </summary>
    private IEnumerator SetInvitation()
    {
        yield return mWwwGetStateInfo;

        if(mWwwGetStateInfo.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwGetStateInfo.error );
        }
        else if(mWwwGetStateInfo.isDone && mWwwGetStateInfo.text != null)
        {
            JsonData jd = JsonMapper.ToObject(mWwwGetStateInfo.text);
            if( GameEntry.CheckLoginAnotherPlace(jd) )
                yield break;
            int state = (int)jd["State"][0];
            if(state == 0)
            {
                TipsBox.Create(StaticString.inviteFailForOffline, 1.5f);
            }
            else if(state == 1)
            {
                OnSendInviteFriend(selectedTarget.ID);
                StateMainCity.share.ToTeamBattle();
            }
            else
            {
                TipsBox.Create(StaticString.inviteFailForInGame, 1.5f);
            }
        }
    }

    /// <summary>
    /// Sends a game invite with a one-element player list over the chat socket. The success tip is
    /// shown right after sending, without waiting for a reply.
    /// </summary>
    private void OnSendInviteFriend(int id)
    {
        C2SInviteGame inviteGame = new C2SInviteGame();
        List<int> playerIDs = new List<int>();
        playerIDs.Add(id);
        inviteGame.PlayerIDs = playerIDs;
        Byte[] arry = inviteGame.Serialize();
        ChatSocketIO.share.EmitBinary(arry);
        TipsBox.Create(StaticString.sendinviteSuccess, 1.0f);
    }

    void OnExpression(GameObject go)
    {
        TipsBox.Create(StaticString.nofunction, 1.5f);
    }

    void OnGroupChat( GameObject go)
    {
        TipsBox.Create(StaticString.nofunction, 1.5f);
    }

    /// <summary>
    /// Requests online states for the IDs in row order. Without a session nothing is requested and
    /// the status labels stay hidden.
    /// </summary>
    private void InitPlayerStateInfo(List<int> IDs)
    {
        if( GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> authorHeader = new Dictionary<string, string> ();
            authorHeader.Add("Cookie", GameEntry.m_sSession);
            authorHeader.Add("seq", (GameEntry.NetSeqID++).ToString());
            string[] list = new string[IDs.Count];
            for(int i = 0; i < list.Length; i++)
            {
                list[i] = IDs[i].ToString();
            }
            string json = JsonMapper.ToJson(list);
            string var = "id=" + json;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(var);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sGetStateInfoUrl;
            mWwwGetStateInfo = new WWW(url, bytes, authorHeader);
            StartCoroutine(SetPlayerStateInfo());
        }
    }

    /// <summary>
    /// Fills each row's status label from State, by position: 0 offline, 1 online, anything else in
    /// battle. If the reply has more entries than there are rows, for example after a search
    /// filtered the rows, no label is changed.
    /// </summary>
    private IEnumerator SetPlayerStateInfo()
    {
        yield return mWwwGetStateInfo;

        if(mWwwGetStateInfo.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwGetStateInfo.error );
        }
        else if(mWwwGetStateInfo.isDone && mWwwGetStateInfo.text != null)
        {
            JsonData jd = JsonMapper.ToObject(mWwwGetStateInfo.text);
            if( GameEntry.CheckLoginAnotherPlace(jd) )
                yield break;
            JsonData state = jd["State"];
            int count = state.Count;
            int chatCount = chatTargetObjs.Count;
            if(chatCount >= count)
            {
                for(int i = 0; i < count; ++i)
                {
                    int status = (int)state[i];
                    UILabel Status = GenericHelper.FindChildWidgetByName<UILabel>(chatTargetObjs[i].obj, "Status", true);
                    Status.gameObject.SetActive(true);
                    if(status == 0)
                    {
                        Status.text = "不在线";
                    }
                    else if(status == 1)
                    {
                        Status.text = "在线";
                    }
                    else
                    {
                        Status.text = "战斗中";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills and shows the profile popup from BaseInfo. Star gives the grade name, trophy and star
    /// text through the config lookups. Head and Frame give the icons, and Name the nickname. The
    /// team label always shows StaticString.noBattleTeam. A missing Location gives an empty label,
    /// and an empty Desc gives the no-description text.
    /// </summary>
    private void updateFriendInfoPanel(JsonData jd)
    {
        if( friendInfoPanel == null)
        {
            return;
        }
        friendInfoPanel.SetActive(true);
        GameObject gradeInfo = GenericHelper.FindChildByName( friendInfoPanel, "GradeInfo", false);
        if( gradeInfo != null)
        {
            string gradeName = ConfigInfoManager.CfgInfoMgr.GetGradeName( (int)jd["Star"]);
            int starNum = ConfigInfoManager.CfgInfoMgr.GetNeedStarNum( gradeName);
            UILabel GradeName = GenericHelper.FindChildWidgetByName<UILabel>(gradeInfo, "GradeName", false);
            if( GradeName != null)
            {
                GradeName.text = gradeName;
            }
            UISprite GradeTrophy = GenericHelper.FindChildWidgetByName<UISprite>(gradeInfo, "GradeTrophy", false);
            if( GradeTrophy != null)
            {
                GradeTrophy.spriteName = ConfigInfoManager.CfgInfoMgr.GetTrophyIcon( gradeName);
            }
            UILabel StarInfo = GenericHelper.FindChildWidgetByName<UILabel>(gradeInfo, "StarInfo", false);
            if( StarInfo != null)
            {
                StarInfo.text = jd["Star"].ToString();
            }
        }

        GameObject headFrameInfo = GenericHelper.FindChildByName( friendInfoPanel, "HeadFrameInfo", false);
        if( headFrameInfo != null)
        {
            UISprite HeadIcon = GenericHelper.FindChildWidgetByName<UISprite>(headFrameInfo, "HeadIcon", false);
            if( HeadIcon != null)
            {
                HeadIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName((int)jd["Head"]);
            }
            UISprite HeadFrameIcon = GenericHelper.FindChildWidgetByName<UISprite>(headFrameInfo, "HeadFrameIcon", false);
            if( HeadFrameIcon != null)
            {
                HeadFrameIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName((int)jd["Frame"]);
            }
        }
        UILabel NickName = GenericHelper.FindChildWidgetByName<UILabel>(friendInfoPanel, "NickName", false);
        if( NickName != null)
        {
            NickName.text =  (string)jd["Name"];
        }
        GameObject battleTeamInfo = GenericHelper.FindChildByName( friendInfoPanel, "BattleTeamInfo", false);
        if( battleTeamInfo != null)
        {
            UILabel TeamName = GenericHelper.FindChildWidgetByName<UILabel>(battleTeamInfo, "TeamName", false);
            if(TeamName != null)
            {
                TeamName.text = StaticString.noBattleTeam;
            }
        }
        GameObject locationInfo = GenericHelper.FindChildByName( friendInfoPanel, "LocationInfo", false);
        if( locationInfo != null)
        {
            UILabel Label = GenericHelper.FindChildWidgetByName<UILabel>(locationInfo, "Label", false);
            string locationStr = (jd["Location"] != null) ? (string)jd["Location"] : string.Empty;
            if(Label != null)
            {
                Label.text = locationStr;
            }            
        }
        GameObject Des = GenericHelper.FindChildByName( friendInfoPanel, "Des", false);
        if( Des != null)
        {
            UILabel Label = GenericHelper.FindChildWidgetByName<UILabel>(Des, "Label", false);
            string str = (string)jd["Desc"];
            if(str == null || str == string.Empty)
            {
                str = StaticString.noSelfDescription;
            }
            Label.text = str;
        }
    }

    /// <summary>
    /// Starts the sequential profile refresh at checkNameIndex. With no partners it requests the ID
    /// -1.
    /// </summary>
    private void CheckPlayerNameForChangeName()
    {
        int count = chatBaseInfos.Count;
        int id = count == 0 ? -1 : chatBaseInfos[checkNameIndex].ID;
        GetPlayerInfo(id, true);
    }

    /// <summary>
    /// Requests one player's profile. isCheckName chooses between the name-refresh chain and the
    /// profile popup. Both paths use m_wwwGetCharacter, so a newer request replaces the one being
    /// watched.
    /// </summary>
    public void GetPlayerInfo( int playerID, bool isCheckName = false)
    {
        if( GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> authorHeader = new Dictionary<string, string> ();
            authorHeader.Add("Cookie", GameEntry.m_sSession);
            authorHeader.Add("seq", (GameEntry.NetSeqID++).ToString());
            byte[] bytes = null;
            string var = "id="+ playerID.ToString();
            bytes = System.Text.Encoding.UTF8.GetBytes(var);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sGetChrUrl; 
            m_wwwGetCharacter = new WWW(url, bytes, authorHeader);
            if(!isCheckName)
            {
                StartCoroutine(GetCharacterInfoToServer());
            }
            else
            {
                StartCoroutine(GetCharacterInfoForChangeName());
            }
        }
    }

    /// <summary>
    /// One step of the refresh chain: copies the current name, head and frame into the entry at
    /// checkNameIndex, then requests the next entry. After the last entry it resets the index and
    /// builds the grid with automatic partner choice. With 3 partners, indices 0, 1 and 2 are
    /// requested in turn, and only then is the grid built.
    /// </summary>
    private IEnumerator GetCharacterInfoForChangeName()
    {
        yield return m_wwwGetCharacter;
        while (!m_wwwGetCharacter.isDone)//连续读取
        {
            yield return null;
        }
        if(m_wwwGetCharacter.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetCharacter.error );
        }
        else if(m_wwwGetCharacter.isDone && m_wwwGetCharacter.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwGetCharacter.text);
            if( GameEntry.CheckLoginAnotherPlace(jd) )
                yield break;
            // An empty reply also ends the chain and builds the grid, so the list still appears.
            if(m_wwwGetCharacter.text == string.Empty)
            {
                checkNameIndex = 0;
                StartCoroutine( InitChatTargetGrid(false, false, true, true));
                yield break;
            }
            JsonData jBaseInfo = jd["BaseInfo"];
            if(jBaseInfo == null)
            {
                Debug.LogError("StateRoleInfo error: no characterinfo!");
                yield break;
            }
            if(checkNameIndex < chatBaseInfos.Count)
            {
                if(chatBaseInfos[checkNameIndex].Name != (string)jBaseInfo["Name"])
                {
                    chatBaseInfos[checkNameIndex].Name = (string)jBaseInfo["Name"];
                }
                int headID = (int)jBaseInfo["Head"];
                int ID = chatBaseInfos[checkNameIndex].ID;
                if(chatBaseInfos[checkNameIndex].HeadIcon != headID)
                {
                    chatBaseInfos[checkNameIndex].HeadIcon = headID;
                    // Head and frame changes are copied into every stored message of that partner,
                    // so redrawn bubbles use the new icons.
                    if(chatInfos.ContainsKey(ID))
                    {
                        foreach(ChatInfo info in chatInfos[ID])
                        {
                            info.headSprite = headID;
                        }
                    }
                }
                int frameID = (int)jBaseInfo["Frame"];
                if(chatBaseInfos[checkNameIndex].Border != frameID)
                {
                    chatBaseInfos[checkNameIndex].Border = frameID;
                    if(chatInfos.ContainsKey(ID))
                    {
                        foreach(ChatInfo info in chatInfos[ID])
                        {
                            info.frameSprite = frameID;
                        }
                    }
                }
                if(checkNameIndex != chatBaseInfos.Count -1)
                {
                    checkNameIndex++;
                    GetPlayerInfo(chatBaseInfos[checkNameIndex].ID, true);
                }
                else
                {
                    checkNameIndex = 0;
                    StartCoroutine( InitChatTargetGrid(false, false, true, true));
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Profile-popup path: shows the popup only when the reply has BaseInfo, and only logs a
    /// warning on error or an empty reply.
    /// </summary>
    private IEnumerator GetCharacterInfoToServer()
    {
        yield return m_wwwGetCharacter;
        while (!m_wwwGetCharacter.isDone)//连续读取
        {
            yield return null;
        }
        if(m_wwwGetCharacter.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetCharacter.error );
        }
        else if(m_wwwGetCharacter.isDone && m_wwwGetCharacter.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwGetCharacter.text);
            if( GameEntry.CheckLoginAnotherPlace(jd) )
                yield break;
            if(m_wwwGetCharacter.text == string.Empty)
            {
                Debug.LogWarning("StateRoleInfo error: server error!");
                yield break;
            }
            JsonData jBaseInfo = jd["BaseInfo"];
            if(jBaseInfo == null)
            {
                Debug.LogWarning("StateRoleInfo error: no characterinfo!");
                yield break;
            }
            updateFriendInfoPanel(jBaseInfo);
        }
    }

    /// <summary>
    /// Clicking the popup's black background hides it.
    /// </summary>
    private void OnDisableFriendInfoPanel(GameObject go)
    {
        if( friendInfoPanel != null)
        {
            friendInfoPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Shows or hides the parts that need a selected partner: the header name, the details button,
    /// the talk bar and the chat grid.
    /// </summary>
    private void ShowMoreFunction(bool flag)
    {
        if( chatName !=  null)
        {
            chatName.gameObject.SetActive(flag);
        }
        if( buttonDetails != null)
        {
            buttonDetails.SetActive(flag);
        }
        if( talkBar != null)
        {
            talkBar.SetActive(flag);
        }
        if( chatUiGrid.gameObject != null)
        {
            chatUiGrid.gameObject.SetActive(flag);
        }
    }
}
