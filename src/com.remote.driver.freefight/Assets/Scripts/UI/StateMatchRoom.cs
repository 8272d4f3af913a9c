/*
 * Runs a match room screen as a scene state. On entry it builds one empty placeholder slot per
 * seat, then asks the town server over HTTP to join a room. The room comes from the lobby
 * selection, an invite, or room creation. Server push notifications fill, empty and restyle those
 * slots and keep the occupancy label current. A separate chat socket feeds a shared, capped chat
 * history that is drawn into a scrolling grid with time tips. Players toggle ready behind a 3
 * second lock, while Referee and GM accounts can invite by ID and start the battle, which opens a
 * game socket and sends a spectator-enter request once it is open.
 */
using ProtoLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LitJson;

public class StateMatchRoom : SceneState
{
    /// <summary>
    /// Holds the first instance whose OnEnter runs, since OnEnter only assigns it while it is still
    /// null; every seat's mr is set from it, so all seats point back to that first instance.
    /// </summary>
    protected static StateMatchRoom mShare = null;

    const string strwwwStartBattle = "/game/town/startbattle";
    const string strwwwInvite = "/game/town/roominvite";

    /// <summary>
    /// Role of the local character, copied from BattleStatus in OnEnter and again in Init; CreateUI
    /// reads it to choose which button set is shown and wired.
    /// </summary>
    public CharacterBaseInfoType _playerType;

    private GameObject _root;

    private GameObject _root_title;
    private GameObject _root_pet;

    private GameObject _btnwanjia;
    private GameObject _btnwanjia_ready;
    private GameObject _btnwanjia_leave;
    /// <summary>
    /// Password label; CreateUI hides it, and InitRoomPlayerList shows it again only for GM or
    /// Referee roles.
    /// </summary>
    private UILabel _labelPWD;

    private GameObject _btncaipan;
    private GameObject _btncaipan_start;
    private GameObject _btncaipan_invite;

    private GameObject _btnclose;

    private GameObject _btnresearch;


    /// <summary>
    /// Inactive copy of the seat template made in CreateUI; each seat is cloned from it, and
    /// OnLeave destroys it.
    /// </summary>
    private GameObject _matchplayerObj;
    private GameObject _matchUIGrid;
    private GameObject _matchScrollView;
    private GameObject _spchoose;
    public GameObject _panelChakandi;//查看
    private GameObject _spchakandi;

    public int roomid;//初始化提供       传入值
    public string roomname;
    public string roompwd;

    public int roommaxnums;
    public int roomcurrentnums;

    public string roomcreater;

    /// <summary>
    /// _currentSelectedPlayer must be set before OnBtnMoreMask runs, because that handler uses its
    /// menus without a null check. _me is the seat whose id matches the local character, found in
    /// UpdateEnterPlayer; the ready button refuses to act while it is null.
    /// </summary>
    public RoomPlayer _currentSelectedPlayer;
    public RoomPlayer _me;

    private UILabel _labelzhubei;
    private UILabel _labelmima;

    private UILabel _labelroomname;
    private UILabel _labelcreatername;
    private UILabel _labelroomrenshu;
    private UILabel _labelroomcreatename;


    private GameObject _btnmimaok;

    /// <summary>
    /// Relative paths for the kick, ready-state, leave and enter requests, combined with the town
    /// server base in the same way as the constants above.
    /// </summary>
    public string strwwwRoomKick = "/game/town/roomkick";
    private string strwwwUpdateRoomState = "/game/town/updateroomstate";
    private string strwwwLeaveMatchRoom = "/game/town/leavematchroom";
    private string strwwwEnterMatchRoom = "/game/town/entermatchroom";

    /// <summary>
    /// One entry per seat, indexed by the server's seat position. InitRoomPlayerList creates them
    /// all empty, and later notifications overwrite entries in place instead of adding or removing
    /// them.
    /// </summary>
    private List<RoomPlayer> _roomplayerlist;

    /// <summary>
    /// Seat data for the room member whose position is negative. It is kept outside the seat list,
    /// so it never takes a grid slot, and it is consulted when resolving chat senders.
    /// </summary>
    private RoomPlayer Referee;

    //Chat---------------------
    private class ChatItem
    {
        /// <summary>
        /// Sender ID, with 0 reserved for time tips; content is either the chat text or an HH:mm
        /// stamp; item is the drawn GameObject and stays null until the entry is drawn.
        /// </summary>
        public int playerid;
        public string content;
        public GameObject item;
    }
    /// <summary>
    /// Static, so the chat history outlives one room visit: OnLeave leaves it alone and only
    /// ClearChatItemList empties it. LastChatTime is the server time of the last time tip, with 0
    /// meaning no tip yet.
    /// </summary>
    private static List<ChatItem> ChatItemList = new List<ChatItem>();
    private static int LastChatTime = 0;

    private GameObject ChatList;
    private GameObject chatScrollView;
    /// <summary>
    /// Visible height of the chat panel and height of one chat grid cell, both read once in
    /// CreateUI; SetChatScrollViewPosition divides the first by the second.
    /// </summary>
    private int kchatScrollViemSizeY;
    private GameObject chatgrid;
    private int kChatGridHeight;
    //Chat--------------------- END

    //Invite-------------------
    private GameObject _panInvite;
    private UILabel _lableInvite;
    private GameObject _btnInvite;
    private GameObject _btnInviteClose;
    //Invite------------------- END

    public static StateMatchRoom Share
    {
        get { return mShare; }
    }

    /// <summary>
    /// Init and CreateUI must run before InitRoomPlayerList, which writes the password label and
    /// clones seats into the grid. The two labels below are set after it because it assigns
    /// roomcreater and the seat count. The join request goes last, with room ID and password taken
    /// from the source that matches the entry type; entry from room creation sends it only while
    /// isCPToRoleInfo is set, and clears that flag.
    /// </summary>
    public override void OnEnter()
    {
        if (mShare == null)
        {
            mShare = this;
        }

        _playerType = BattleStatus.mSelfCharacterBaseInfo.m_type;

        CreateUIRoot("ui_matchroom");

        Init();
        CreateUI();
        InitRoomPlayerList();

        // roomcurrentnums is 0 here because InitRoomPlayerList reset it, so a 4 seat room shows
        // 0/4 until enter notifications arrive.
        _labelroomcreatename.text = "来自“" + roomcreater + "”的房间";
        _labelroomrenshu.text = roomcurrentnums + "/" + roommaxnums;

        if (StateMatch.Instance._currentEnterRoomType == StateMatch.EnterRoomType.NULL ||
            StateMatch.Instance._currentEnterRoomType == StateMatch.EnterRoomType.WJFROMLOBBY ||
            StateMatch.Instance._currentEnterRoomType == StateMatch.EnterRoomType.CPFROMLLOBBY)
        {
            // Lobby entry, and the NULL type, use the selection remembered by the lobby screen.
            roomid = StateMatchLobby.Share._selectedRoomid;
            roompwd = StateMatchLobby.Share._selectedRoompwd;
            roomname = StateMatchLobby.Share._selectedRoomname;
            GetEnterMatchRoom();
        }
        else if (StateMatch.Instance._currentEnterRoomType == StateMatch.EnterRoomType.WJFROMINVITE)
        {
            roomid = StateMainCity.inviteroomid;
            roomname = StateMainCity.inviteroomname;
            // An invited join sends an empty password.
            roompwd = string.Empty;
            GetEnterMatchRoom();
        }
        else if (StateMatch.Instance._currentEnterRoomType == StateMatch.EnterRoomType.CPFROMCREATE)
        {
            if (isCPToRoleInfo)
            {
                roomid = StateCreateRoom.Share.roomid;
                roomname = StateCreateRoom.Share._roomName;
                roompwd = StateCreateRoom.Share._roompwd;

                isCPToRoleInfo = false;
                GetEnterMatchRoom();
            }
        }
    }

    public override void OnUpdate()
    {
    }

    /// <summary>
    /// Resets the counts and trace strings, destroys the seat objects and the template copy, and
    /// releases the ready lock so the next visit can ready at once. The static chat history is
    /// kept.
    /// </summary>
    public override void OnLeave()
    {
        debug1 = string.Empty;
        debug2 = string.Empty;

        roomcurrentnums = 0;
        roommaxnums = 0;

        if (_matchUIGrid != null)
        {
            clearGridObjs();
        }

        UnityEngine.Object.Destroy(_matchplayerObj);
        if (_matchplayerObj != null)
        {
            GameObject.DestroyImmediate(_matchplayerObj);
        }

        _roomplayerlist.Clear();

        Referee = null;

        readylock = false;

        base.OnLeave();
    }

    /// <summary>
    /// Clears any old seat objects, then takes the seat count, room ID and creator from the source
    /// that matches the entry type; for NULL or any other type the count stays 0 and no seats are
    /// built. Each seat starts empty, unready and without a head icon, with its id and object name
    /// set to its index, so a 4 seat room gets objects named 0 to 3. UpdateEnterPlayer later
    /// renames an occupied seat to its player ID.
    /// </summary>
    private void InitRoomPlayerList()
    {
        clearGridObjs();

        int roommaxplayer = 0;
        switch (StateMatch.Instance._currentEnterRoomType)
        {
            case StateMatch.EnterRoomType.WJFROMINVITE:
                roommaxplayer = StateMainCity.inviteroommaxplayer;
                roomid = StateMainCity.inviteroomid;
                roomcreater = StateMainCity.inviteroomcreater;
                break;
            case StateMatch.EnterRoomType.CPFROMLLOBBY:
            case StateMatch.EnterRoomType.WJFROMLOBBY:
                roommaxplayer = StateMatchLobby.Share._selectedRoomPlayerNumMax;
                roomid = StateMatchLobby.Share._selectedRoomid;
                roomcreater = StateMatchLobby.Share._selectedRoomCreateName;
                _labelPWD.text = StateMatchLobby.Share._selectedRoompwd;
                break;
            case StateMatch.EnterRoomType.CPFROMCREATE:
                roommaxplayer = StateCreateRoom.Share.nums;
                _labelroomname.text = StateCreateRoom.Share._roomName;
                _labelPWD.text = StateCreateRoom.Share._roompwd;
                roomid = StateCreateRoom.Share.roomid;
                roomcreater = StateCreateRoom.Share.roomcreater;
                break;
        }
        roommaxnums = roommaxplayer;
        roomcurrentnums = 0;

        if (BattleStatus.mSelfCharacterBaseInfo.m_type == CharacterBaseInfoType.GM ||
            BattleStatus.mSelfCharacterBaseInfo.m_type == CharacterBaseInfoType.Referee)
        {
            _labelPWD.gameObject.SetActive(true);
        }

        debug2 += "init,";

        for (int i = 0; i < roommaxplayer; ++i)
        {
            RoomPlayer rp = new RoomPlayer();
            rp.isEmpty = true;
            rp.mr = mShare;
            rp.id = i;
            rp.name = string.Empty;
            rp.state = RoomPlayer.RoomPlayerState.unReady;
            rp.headid = -1;
            rp.index = i;
            GameObject obj = NGUITools.AddChild(_matchUIGrid, _matchplayerObj);
            obj.SetActive(true);

            obj.name = rp.id.ToString();

            rp.SetPrefab(obj);

            _roomplayerlist.Add(rp);

            rp.labelname.text = rp.name;

            rp.unready();
            rp.DisChoose();

            rp.sphead.enabled = false;
        }

        // Asks the UIGrid to lay out the new children on its next update.
        _matchUIGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Posts a form body of roomid=&lt;id&gt;&amp;password=&lt;pwd&gt; with the session cookie and
    /// a fresh sequence number; NetSeqID++ hands out the current value before advancing it. Without
    /// a session nothing is sent and the room is never joined.
    /// </summary>
    private void GetEnterMatchRoom()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string postData = "roomid=" + roomid.ToString() + "&password=" + roompwd;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
            string uri = "http://" + GameEntry.m_sTownServerIp+":"+GameEntry.m_nTownServerPort.ToString() + strwwwEnterMatchRoom;

            HttpHandler.instance.Send(wwwEnterMatchRoom, uri, bytes, headers, ReceiveEnterMatchRoom());

        }
        else
        {
            Debug.LogWarning("StateMatchRoom no session!");
        }
    }

    /// <summary>
    /// Each receive coroutine here takes the pending request from HttpHandler.instance.currentWWW
    /// when it is first stepped, then waits on it. An error or an empty body ends quietly, and a
    /// login-elsewhere reply stops further handling. rt 0 shows the room name; rt 5 (room full) or
    /// any other code shows a tip and returns to the main city.
    /// </summary>
    private System.Collections.IEnumerator ReceiveEnterMatchRoom()
    {
        wwwEnterMatchRoom = HttpHandler.instance.currentWWW;
        yield return wwwEnterMatchRoom;
        if (wwwEnterMatchRoom.error != null)
        {
            Debug.LogWarning("fail to request: " + wwwEnterMatchRoom.error);
            yield break;
        }
        else if (wwwEnterMatchRoom.text != null && wwwEnterMatchRoom.text != string.Empty)
        {
            JsonData jd = JsonMapper.ToObject(wwwEnterMatchRoom.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }

            int nResult = (int)jd["rt"];
            if (nResult == 0)
            {
                Debug.Log("[http]成功进入房间" + this.roomid);
                _labelroomname.text = this.roomname;
            }
            else if (nResult == 5)//房间满了
            {
                TipsBox.Create("房间已满", 2.0f);
                StateMainCity.share.ToNull(true);
            }
            else
            {
                TipsBox.Create("[http]请求进入房间错误" + nResult, 2.0f);
                StateMainCity.share.ToNull(true);
            }
        }
    }

    /// <summary>
    /// Entry point for room push messages: the Type value selects enter, leave, state change or
    /// close, and other values fall through unhandled. The occupancy label is refreshed after every
    /// message either way.
    /// </summary>
    public void S2CUpdateRoomPlayerStateNotiy(byte[] bytes)
    {
        S2CMsgRoomNotify msg = new S2CMsgRoomNotify();
        msg.Deserialize(bytes);
        S2CRoomUpdateType type = (S2CRoomUpdateType)msg.Type;

        switch (type)
        {
            case S2CRoomUpdateType.PlayerEnter:
                PlayerEnter(msg);
                break;
            case S2CRoomUpdateType.PlayerLeave:
                PlayerLeave(msg);
                break;
            case S2CRoomUpdateType.PlayerStateModify:
                PlayerStateModify(msg);
                break;
            case S2CRoomUpdateType.RoomClose:
                RoomClose();
                break;
        }
        _labelroomrenshu.text = roomcurrentnums + "/" + roommaxnums;
    }

    private void PlayerEnter(S2CMsgRoomNotify msg)
    {
        List<MatchPlayer> playerlist = msg.Players;
        Debug.Log("s2c  玩家进入");

        for (int i = 0; i < playerlist.Count; ++i)
        {
            UpdateEnterPlayer(playerlist[i]);
        }

        // When isToRoleInfo is set, the chat is redrawn once, after the players are placed, so the
        // redraw can find each sender's seat for its name and head icon.
        if (isToRoleInfo)
        {
            isToRoleInfo = false;

            ReLoadChatItemList();
        }
    }

    private void PlayerLeave(S2CMsgRoomNotify msg)
    {
        List<MatchPlayer> playerlist = msg.Players;
        Debug.Log("s2c  玩家离开");

        for (int i = 0; i < playerlist.Count; ++i)
        {
            UpdateLeavePlayer(playerlist[i]);
        }
    }

    private void PlayerStateModify(S2CMsgRoomNotify msg)
    {
        List<MatchPlayer> playerlist = msg.Players;
        Debug.Log("s2c  更新玩家状态");

        for (int i = 0; i < playerlist.Count; ++i)
        {
            UpdatePlayerState(playerlist[i]);
        }
    }

    /// <summary>
    /// A room close always returns to the main city, with no prompt.
    /// </summary>
    private void RoomClose()
    {
        Debug.Log("s2c  房间关闭");
        StateMainCity.share.ToNull(true);
    }

    /// <summary>
    /// Copies one player's data into the seat at its position, and Pos must lie within the seat
    /// list. A negative position instead builds a separate Referee entry that takes no seat and
    /// adds no count. For a seat, the count rises only if the seat was empty, so a repeated enter
    /// for an occupied seat is not counted twice; for example, 2/4 with seat 1 empty becomes 3/4.
    /// </summary>
    private void UpdateEnterPlayer(MatchPlayer data)
    {
        int index = data.Pos;
        RoomPlayer rp;

        if (index < 0)//位置小于0的是裁判
        {
            rp = new RoomPlayer();
            rp.isEmpty = false;
            rp.mr = mShare;
            rp.id = data.PlayerID;
            rp.name = data.Name;
            rp.state = (RoomPlayer.RoomPlayerState)data.State;
            rp.headid = data.Icon;
            rp.borderid = data.Border;
            rp.index = index;

            Referee = rp;
            debug1 += "(e1)" + rp.name + " " + data.Pos + ",";
            return;
        }

        if (_roomplayerlist[index].isEmpty == true)
        {
            roomcurrentnums++;

        }



        rp = _roomplayerlist[index];
        rp.isEmpty = false;
        rp.mr = mShare;
        rp.id = data.PlayerID;
        rp.name = data.Name;
        rp.state = (RoomPlayer.RoomPlayerState)data.State;
        rp.headid = data.Icon;
        rp.borderid = data.Border;
        rp.index = index;
        rp.prefab.name = rp.id.ToString();

        debug1 += "(e2)" + rp.name + " " + data.Pos + ",";
        rp.labelname.text = rp.name;

        // The head sprite name comes from the player's icon ID through the role-info config.
        if (rp.sphead)
        {
            rp.sphead.spriteName = StateRoleInfo.ConfigInfo.GetHeadIconName(rp.headid);
        }

        rp.sphead.enabled = true;

        // Only the two known states restyle the seat; any other state value leaves its look as it
        // was.
        if (rp.state == RoomPlayer.RoomPlayerState.unReady)
        {
            rp.unready();
        }
        else if (rp.state == RoomPlayer.RoomPlayerState.Ready)
        {
            rp.ready();
        }

        // Marks this seat as the local player's. The button label switches to cancel-ready only
        // when the seat arrives already ready; otherwise it keeps its current text.
        if (rp.id == BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID)
        {
            _me = rp;
            if (_me.state == RoomPlayer.RoomPlayerState.Ready)
            {
                _labelzhubei.text = "取消准备";
            }
        }
    }

    /// <summary>
    /// Resets the seat at the leaving player's position to the same empty state that
    /// InitRoomPlayerList builds. The count drops by one and is clamped at 0: 1 becomes 0, and 0
    /// would become -1 and is set back to 0. The previous player ID is saved before the reset, so
    /// if it was the local character, a box says they were removed and its confirm returns to the
    /// main city.
    /// </summary>
    private void UpdateLeavePlayer(MatchPlayer data)
    {
        int index = data.Pos;

        roomcurrentnums = (--roomcurrentnums) > 0 ? roomcurrentnums : 0;

        Debug.Log("s2c  离开玩家位置是 " + index);
        RoomPlayer rp;

        rp = _roomplayerlist[index];
        rp.isEmpty = true;
        rp.mr = mShare;
        int pid = rp.id;
        rp.id = index;
        rp.name = string.Empty;
        rp.state = RoomPlayer.RoomPlayerState.unReady;
        rp.headid = -1;

        debug2 += "(l)" + rp.name + ",";

        rp.index = index;
        rp.labelname.text = rp.name;
        rp.unready();
        rp.DisChoose();

        rp.sphead.enabled = false;
        if (pid == BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID)
        {
            MessageBox.Create("您被房主请出", StaticString.yes, null, () => { tonull(); }, null);
        }
    }

    void tonull()
    {
        StateMainCity.share.ToNull(true);
    }
    /// <summary>
    /// Changes only the state and look of the seat at the given position; name, icon and count are
    /// left alone.
    /// </summary>
    private void UpdatePlayerState(MatchPlayer data)
    {
        int index = data.Pos;
        RoomPlayer rp;

        rp = _roomplayerlist[index];
        rp.state = (RoomPlayer.RoomPlayerState)data.State;
        Debug.Log("[s2c] 更新玩家状态" + rp.name + " " + rp.index + " " + rp.state.ToString());
        if (rp.state == RoomPlayer.RoomPlayerState.unReady)
        {
            rp.unready();
        }
        else if (rp.state == RoomPlayer.RoomPlayerState.Ready)
        {
            rp.ready();
        }
    }

    /// <summary>
    /// Finds widgets by name under the UI root created in OnEnter and binds the click handlers.
    /// Player1 and Player2 get only the ready button, and Referee and GM get only the start and
    /// invite buttons; other roles get neither set wired. The invite panel's confirm button is
    /// later stored in _btncaipan_invite, replacing the reference set in the role switch, and the
    /// handler bound earlier stays on its button.
    /// </summary>
    private void CreateUI()
    {
        _root = GenericHelper.FindChildByName(mUIRoot, "room", false);

        _labelPWD = GenericHelper.FindChildWidgetByName<UILabel>(_root, "labelroommima", true);
        _labelPWD.gameObject.SetActive(false);

        _btnclose = GenericHelper.FindChildByName(_root, "CloseButton", false);
        GenericHelper.NGUIOnClickSound(_btnclose, BtnClose, "sound_001");

        _root_title = GenericHelper.FindChildByName(_root, "Title", false);
        _root_pet = GenericHelper.FindChildByName(_root, "ChoosePet", false);

        _btnwanjia = GenericHelper.FindChildByName(_root, "btnwanjia", false);

        _btncaipan = GenericHelper.FindChildByName(_root, "btncaipan", false);

        _labelroomname = GenericHelper.FindChildWidgetByName<UILabel>(_root_title, "labelCaptainName", true);
        _labelcreatername = GenericHelper.FindChildWidgetByName<UILabel>(_root_title, "labelcreatername", true);
        _labelroomcreatename = GenericHelper.FindChildWidgetByName<UILabel>(_root, "labelroomcreatename", true);
        _labelroomrenshu = GenericHelper.FindChildWidgetByName<UILabel>(_root, "labelroomrenshu", true);

        switch (_playerType)
        {
            case CharacterBaseInfoType.Player1:
            case CharacterBaseInfoType.Player2:
                _btncaipan.SetActive(false);

                _labelzhubei = GenericHelper.FindChildWidgetByName<UILabel>(_btnwanjia, "labelzhunbei", true);
                _btnwanjia_ready = GenericHelper.FindChildByName(_btnwanjia, "zhunbei", true);
                GenericHelper.NGUIOnClickSound(_btnwanjia_ready, BtnWanjiaReady, "sound_001");
                break;
            case CharacterBaseInfoType.Referee:
            case CharacterBaseInfoType.GM:
                _btnwanjia.SetActive(false);

                _btncaipan_start = GenericHelper.FindChildByName(_btncaipan, "zhunbei", true);
                GenericHelper.NGUIOnClickSound(_btncaipan_start, BtnCaipanStartGame, "sound_001");

                _btncaipan_invite = GenericHelper.FindChildByName(_btncaipan, "yaoqin", true);
                GenericHelper.NGUIOnClickSound(_btncaipan_invite, BtnCaipanInvite, "sound_001");
                break;
            default:
                break;
        }

        _matchplayerObj = GenericHelper.FindChildByName(_root_pet, "Template_Item", false);
        // The template is cloned and the clone hidden, so seats are copies of this inactive object
        // and not of the scene original.
        _matchplayerObj = UnityEngine.Object.Instantiate(_matchplayerObj) as GameObject;
        _matchplayerObj.SetActive(false);
        _matchUIGrid = GenericHelper.FindChildByName(_root_pet, "UIGrid", false);
        _matchScrollView = GenericHelper.FindChildByName(_root_pet, "Scroll View", false);

        _panelChakandi = GenericHelper.FindChildByName(mUIRoot, "Panelchakandi", true);
        _spchakandi = GenericHelper.FindChildByName(_panelChakandi, "spchakandi", true);
        GenericHelper.NGUIOnClickSound(_spchakandi, OnBtnMoreMask, "sound_001");
        _panelChakandi.SetActive(false);

        //Invite--------------------
        _panInvite = GenericHelper.FindChildByName(_root, "wanjiashuru", true);
        _lableInvite = GenericHelper.FindChildWidgetByName<UILabel>(_panInvite, "Labelwanjiashuru", true);
        _btncaipan_invite = GenericHelper.FindChildByName(_panInvite, "btn_ok", true);
        GenericHelper.NGUIOnClickSound(_btncaipan_invite, SendInvite, "sound_001");

        _btnInviteClose = GenericHelper.FindChildByName(_panInvite, "SceneBackground2", true);
        GenericHelper.NGUIOnClickSound(_btnInviteClose, BtnCaipanInviteClose, "sound_001");
        //Invite-------------------- END

        //Chat---------------------
        ChatList = GenericHelper.FindChildByName(mUIRoot, "ChatList", true);
        GameObject kButtonSend = GenericHelper.FindChildByName(ChatList, "ButtonSend", true);
        GenericHelper.NGUIOnClickSound(kButtonSend, OnBtnChatSend, "sound_001");
        chatScrollView = GenericHelper.FindChildByName(mUIRoot, "ChatScrollView", false);
        // Visible height and cell height feed SetChatScrollViewPosition. The scroll view is reset
        // and its y set to 0 so the list starts at the top.
        kchatScrollViemSizeY = (int)chatScrollView.GetComponent<UIPanel>().GetViewSize().y;
        chatgrid = GenericHelper.FindChildByName(chatScrollView, "ChatUIGrid", true);
        UIGrid kChatGrid = chatgrid.GetComponent<UIGrid>();
        kChatGridHeight = (int)kChatGrid.cellHeight;
        UIScrollView kUIScrollView = chatScrollView.GetComponent<UIScrollView>();
        kUIScrollView.ResetPosition();
        Vector3 kScrollViewPosition = chatScrollView.transform.localPosition;
        chatScrollView.transform.localPosition = new Vector3(kScrollViewPosition.x, 0.0f, kScrollViewPosition.z);
        //Chat---------------------
    }

    /// <summary>
    /// Destroys every drawn chat object, empties the shared history and resets LastChatTime to 0,
    /// so the next message gets a fresh time tip.
    /// </summary>
    private void ClearChatItemList()
    {
        for (int i = 0; i < ChatItemList.Count; ++i)
        {
            UnityEngine.Object.Destroy(ChatItemList[i].item);
            ChatItemList[i].item = null;
        }
        ChatItemList.Clear();
        LastChatTime = 0;
    }

    /// <summary>
    /// Rebuilds all chat objects from the shared history. Existing objects are destroyed first;
    /// then entries with playerid 0 are redrawn as time tips and the rest as messages. Since
    /// InitChatItem can append a new time tip, the list may grow during the redraw. An empty
    /// history returns at once.
    /// </summary>
    private void ReLoadChatItemList()
    {
        if (ChatItemList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < ChatItemList.Count; ++i)
        {
            UnityEngine.Object.Destroy(ChatItemList[i].item);
            ChatItemList[i].item = null;
        }
        for (int i = 0; i < ChatItemList.Count; ++i)
        {
            if (ChatItemList[i].playerid == 0)
            {
                InitChatTimeItem(ChatItemList[i]);
            }
            else
            {
                InitChatItem(ChatItemList[i]);
            }
        }
        chatgrid.GetComponent<UIGrid>().repositionNow = true;
        SetChatScrollViewPosition(ChatItemList.Count);
    }

    /// <summary>
    /// Sends the input text over the chat socket and clears the field, and an empty input sends
    /// nothing. Nothing is added to the history here; entries are added only in OnRoomChatNotify
    /// when a notification arrives.
    /// </summary>
    private void OnBtnChatSend(GameObject go)
    {
        GameObject kInputRS = GenericHelper.FindChildByName(ChatList, "input_rs", true);
        UIInput kUIInput = kInputRS.GetComponent<UIInput>();
        if (kUIInput.value == string.Empty)
        {
            return;
        }

        C2SRoomChat kProto = new C2SRoomChat();
        kProto.content = kUIInput.value;
        byte[] bytes = kProto.Serialize();
        ChatSocketIO.share.EmitBinary(bytes);
        kUIInput.value = string.Empty;
    }

    /// <summary>
    /// Appends the received message, then keeps the history at 100 entries: when the count reaches
    /// 101, the oldest entry's object is destroyed and the entry removed. The new entry is then
    /// drawn, the grid relaid out and the view scrolled for the new count.
    /// </summary>
    public void OnRoomChatNotify(byte[] bytes)
    {
        S2CMsgRoomChatNotify kProto = new S2CMsgRoomChatNotify();
        kProto.Deserialize(bytes);

        ChatItem citem = new ChatItem();
        citem.playerid = kProto.PlayerID;
        citem.content = kProto.Content;
        ChatItemList.Add(citem);

        if (ChatItemList.Count > 100)
        {
            if (ChatItemList[0].item != null)
            {
                Destroy(ChatItemList[0].item);

            }

            ChatItemList.RemoveAt(0);
        }

        InitChatItem(citem);
        chatgrid.GetComponent<UIGrid>().repositionNow = true;
        SetChatScrollViewPosition(ChatItemList.Count);
    }

    /// <summary>
    /// Looks up the sender first among the seats, then in the Referee entry. For the local GM or
    /// Referee only, it falls back to a temporary entry built from the local character's data, so a
    /// referee's own messages still draw. A sender that cannot be found is skipped with no object,
    /// though its entry stays in the history. Own messages use the my-chat template and all others
    /// the other-chat template.
    /// </summary>
    private void InitChatItem(ChatItem citem)
    {
        RoomPlayer player = null;
        for (int i = 0; i < _roomplayerlist.Count; ++i)
        {
            if (_roomplayerlist[i].id == citem.playerid)
            {
                player = _roomplayerlist[i];
                break;
            }
        }

        bool isreferee = false;
        if (player == null && Referee != null)
        {
            if (Referee.id == citem.playerid)
            {
                player = Referee;
                isreferee = true;
            }
        }

        //如果玩家退出房间了，弄成裁判自己的消息
        if (player == null)
        {
            if (citem.playerid == BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID)
            {
                if (BattleStatus.mSelfCharacterBaseInfo.m_type == CharacterBaseInfoType.GM ||
                        BattleStatus.mSelfCharacterBaseInfo.m_type == CharacterBaseInfoType.Referee)
                {
                    isreferee = true;

                    player = new RoomPlayer();
                    player.id = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID;
                    player.headid = BattleStatus.mSelfCharacterBaseInfo.m_nIconID;
                    player.borderid = BattleStatus.mSelfCharacterBaseInfo.m_nBorderID;
                    player.name = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;
                }
            }
        }

        if (player == null)
        {
            return;
        }

        // Inserts a time tip before this message when at least 60 seconds of server time have
        // passed since the last tip.
        SetChatTimeTip();

        GameObject kTemplate;
        //区分 自己的 别人的，裁判的
        if (citem.playerid == BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID)
        {
            kTemplate = GenericHelper.FindChildByName(chatgrid, "Template_MyChat", true);
        }
        else
        {
            kTemplate = GenericHelper.FindChildByName(chatgrid, "Template_OtherChat", true);
        }

        GameObject kItem = NGUITools.AddChild(chatgrid, kTemplate);
        kItem.SetActive(true);
        citem.item = kItem;

        UILabel kContent = GenericHelper.FindChildWidgetByName<UILabel>(kItem, "txt", true);
        kContent.text = citem.content;

        UISprite kPlayerHead = GenericHelper.FindChildWidgetByName<UISprite>(kItem, "PlayerHead", true);
        kPlayerHead.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(player.headid);

        UISprite kPlayerHeadFrame = GenericHelper.FindChildWidgetByName<UISprite>(kPlayerHead.gameObject, "PlayerHeadframe", true);
        kPlayerHeadFrame.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(player.borderid);

        UILabel kPlayerName = GenericHelper.FindChildWidgetByName<UILabel>(kItem, "playername", true);
        kPlayerName.text = player.name;

        UISprite kChatBackground = GenericHelper.FindChildWidgetByName<UISprite>(kItem, "background", true);
        if (isreferee)
        {
            kChatBackground.color = BattleStatus.ColorStr2Color("FF975FFF");
        }

        // Bubble width is the measured text width plus 50, capped at 299: text 200 wide gives 250,
        // and text 280 wide gives 330, which is cut to 299.
        int defaultwidth = 299;
        int width = (int)kContent.mCalculatedSize.x + 50;
        bool toobig = false;
        if (width > defaultwidth)
        {
            toobig = true;
            width = defaultwidth;
            kChatBackground.transform.localScale = new Vector3(kChatBackground.transform.localScale.x, 1);//高度是否不变1代表不变，-1表示对称
        }
        kChatBackground.width = width;
    }

    /// <summary>
    /// Adds and draws a time tip only when 60 or more seconds have passed: with the last tip at
    /// 1000, a message at 1050 adds none and one at 1060 adds one. The stamp shows the hours and
    /// minutes of ServerTime.BaseTime plus the current server seconds.
    /// </summary>
    private void SetChatTimeTip()
    {
        int nowtime = BattleStatus.now_server_time;
        if (nowtime - LastChatTime < 60)
        {
            return;
        }
        LastChatTime = nowtime;

        DateTime dt = ServerTime.BaseTime.AddSeconds(nowtime);

        ChatItem citem = new ChatItem();
        citem.playerid = 0;
        citem.content = string.Format(" {0:00}:{1:00}", dt.Hour, dt.Minute);
        ChatItemList.Add(citem);

        InitChatTimeItem(citem);
    }

    /// <summary>
    /// Draws a time tip from the TimeTip template; entries with a nonzero sender are ignored.
    /// </summary>
    private void InitChatTimeItem(ChatItem ctime)
    {
        //时间提示
        if (ctime.playerid != 0)
        {
            return;
        }
        GameObject kTeamplate = GenericHelper.FindChildByName(chatgrid, "TimeTip", true);
        GameObject citem = NGUITools.AddChild(chatgrid, kTeamplate);
        citem.SetActive(true);
        ctime.item = citem;

        UILabel kContent = GenericHelper.FindChildWidgetByName<UILabel>(citem, "Label", false);
        kContent.text = ctime.content;
    }

    /// <summary>
    /// Scrolls so the newest rows are visible by shifting the view and its clip offset by whole
    /// rows. With a 300 high view and 50 high cells, 6 rows fit; 9 entries give an offset of 3
    /// rows, which moves the view to y 150 and the clip offset to y -150. Six or fewer entries
    /// reset both to 0.
    /// </summary>
    private void SetChatScrollViewPosition(int listCount)
    {
        int maxShowCount = kchatScrollViemSizeY / kChatGridHeight;

        UIPanel kUIScrollPanel = chatScrollView.GetComponent<UIPanel>();
        if (listCount > maxShowCount)
        {
            int offsetCount = listCount - maxShowCount;
            chatScrollView.transform.localPosition = new Vector3(chatScrollView.transform.localPosition.x, offsetCount * kChatGridHeight, 0.0f);
            kUIScrollPanel.clipOffset = new Vector2(0.0f, -offsetCount * kChatGridHeight);
        }
        else
        {
            chatScrollView.transform.localPosition = new Vector3(chatScrollView.transform.localPosition.x, 0.0f, 0.0f);
            kUIScrollPanel.clipOffset = Vector2.zero;
        }
    }

    /// <summary>
    /// Clicking the mask closes the detail panel and both click menus of the selected seat.
    /// </summary>
    private void OnBtnMoreMask(GameObject go)
    {
        HidePanelMore();
        _currentSelectedPlayer._objcaipan_clickMenu.SetActive(false);
        _currentSelectedPlayer._objwanjia_clickMenu.SetActive(false);
    }

    private void HidePanelMore()
    {
        if (_panelChakandi != null && _panelChakandi.activeSelf == true)
        {
            _panelChakandi.SetActive(false);
        }
    }

    private void Init()
    {
        _playerType = BattleStatus.mSelfCharacterBaseInfo.m_type;
        _roomplayerlist = new List<RoomPlayer>();
    }

    //-----------裁判

    private void BtnCaipanStartGame(GameObject o)
    {
        Debug.Log("裁判开始游戏");
        startBattle();
    }

    /// <summary>
    /// Sets the battle type to match before the request, whatever its outcome, then posts the
    /// match-room link type as an int with the session cookie and the next sequence number.
    /// </summary>
    public void startBattle()
    {
        //发http请求，判定是否裁判开启比赛，成功自动跳转
        BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_MATCH;

        if (GameEntry.m_sSession != string.Empty)
        {
            Debug.Log("[http]裁判开始游戏");

            Dictionary<string, string> headers = new Dictionary<string, string>();


            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string postData = "type=" + ((int)BattleTask.TaskLinkType.BLT_MATCH_ROOM).ToString();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
            string uri = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + strwwwStartBattle;

            HttpHandler.instance.Send(wwwStartBattle, uri, bytes, headers, ReceiveStartBattleToServer());
        }
        else
        {
            Debug.LogWarning("StateStartup in function startBattle no session!");
        }
    }

    /// <summary>
    /// rt 0 stores the returned BattleUrl, creates the game socket and starts waiting for it to
    /// open. rt 3 means not every player is ready yet, and other codes show the raw code.
    /// </summary>
    private IEnumerator ReceiveStartBattleToServer()
    {
        wwwStartBattle = HttpHandler.instance.currentWWW;
        yield return wwwStartBattle;
        if (wwwStartBattle.error != null)
        {
            Debug.LogWarning("fail to request: " + wwwStartBattle.error);
            yield break;
        }
        else if (wwwStartBattle.text != null && wwwStartBattle.text != string.Empty)
        {
            JsonData jd = JsonMapper.ToObject(wwwStartBattle.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }

            int nResult = (int)jd["rt"];
            if (nResult == 0)
            {
                Debug.Log("[http]裁判开始游戏成功");

                GameEntry.m_sServerURL = (string)jd["BattleUrl"];
                Debug.LogWarning("m_sServerURL=" + GameEntry.m_sServerURL);
                GameEntry.mSocketIO = GameSocketIO.Create();
                ToEnterViewGame();
            }
            else if (nResult == 3)
            {
                TipsBox.Create("所有玩家都准备后才可开始比赛哦！", 2.0f);
            }
            else
            {
                TipsBox.Create("[http]裁判开始游戏错误" + nResult, 2.0f);
            }
        }
    }

    /// <summary>
    /// Polls once per frame until GameEntry.mSocketIO reports open, so the spectator-enter request
    /// is only sent after the socket opens.
    /// </summary>
    private System.Collections.IEnumerator EnterViewGame()
    {
        while (!GameEntry.mSocketIO.isopened)
        {
            yield return null;
        }
        QuestEnterViewGame();
    }

    /// <summary>
    /// Serializes this room's ID with TargetID 0 and emits it on GameSocketIO.share.
    /// </summary>
    void QuestEnterViewGame()
    {
        ProtoLib.C2SSpectatorEnter kProto = new ProtoLib.C2SSpectatorEnter();
        kProto.RoomID = roomid;
        kProto.TargetID = 0;
        byte[] bytes = kProto.Serialize();
        GameSocketIO.share.EmitBinary(bytes);
    }

    public void ToEnterViewGame()
    {
        StartCoroutine(EnterViewGame());
    }

    private void BtnCaipanInvite(GameObject o)
    {
        _panInvite.SetActive(true);
    }

    private void BtnCaipanInviteClose(GameObject o)
    {
        _lableInvite.text = string.Empty;
        _panInvite.SetActive(false);
    }

    /// <summary>
    /// Copies the typed value into the label, rejects anything shorter than 7 characters, and
    /// otherwise posts id=&lt;value&gt;. The panel is closed and the label cleared right after
    /// sending, without waiting for the reply.
    /// </summary>
    private void SendInvite(GameObject o)
    {
        _lableInvite.text = _lableInvite.GetComponent<UIInput>().value;

        if (_lableInvite.text.Length < 7)
        {
            TipsBox.Create("玩家ID为7位！", 2.0f);
            return;
        }

        if (GameEntry.m_sSession != string.Empty)
        {
            Debug.Log("[http]发送邀请玩家" + _lableInvite.text);

            Dictionary<string, string> headers = new Dictionary<string, string>();

            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string postData = "id=" + _lableInvite.text;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
            string uri = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + strwwwInvite;

            HttpHandler.instance.Send(wwwInvite, uri, bytes, headers, ReceiveSendInvite());

            BtnCaipanInviteClose(null);
            _lableInvite.text = string.Empty;
        }
        else
        {
            Debug.LogWarning("StateMatchRoom no session!");
        }
    }

    /// <summary>
    /// Only a failure is shown to the user; a success is just logged.
    /// </summary>
    private System.Collections.IEnumerator ReceiveSendInvite()
    {
        wwwInvite = HttpHandler.instance.currentWWW;
        yield return wwwInvite;
        if (wwwInvite.error != null)
        {
            Debug.LogWarning("fail to request: " + wwwInvite.error);
            yield break;
        }
        else if (wwwInvite.text != null && wwwInvite.text != string.Empty)
        {
            JsonData jd = JsonMapper.ToObject(wwwInvite.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }

            int nResult = (int)jd["rt"];
            if (nResult == 0)
            {
                Debug.Log("[http]发送邀请玩家成功");
            }
            else
            {
                TipsBox.Create("[http]准备 未准备错误" + nResult, 2.0f);
            }
        }
    }
    //-----------裁判end

    //-----------玩家

    private bool readylock = false;

    private void ReleaseReadyLock()
    {
        readylock = false;
    }

    /// <summary>
    /// Toggles ready: an unReady seat requests Ready, and any other state sends 0. The current
    /// state goes into nowstate and the target into wantstate, so the reply handler can apply or
    /// roll back. Clicks within 3 seconds of a sent request, or before the local seat is known,
    /// only show a tip.
    /// </summary>
    private void BtnWanjiaReady(GameObject o)
    {
        if (readylock)
        {
            TipsBox.Create("请勿频繁操作", 2.0f);
            return;
        }

        if (_me == null)
        {
            TipsBox.Create("请等待房间列表刷新后再尝试准备", 2.0f);
            return;
        }

        Debug.Log("[http]玩家请求准备按钮，当前自己的准备状态" + _me.state.ToString());

        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();

            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            wantstate = 0;
            nowstate = (int)_me.state;
            if (_me.state == RoomPlayer.RoomPlayerState.unReady)
            {
                wantstate = (int)RoomPlayer.RoomPlayerState.Ready;
            }
            string postData = "state=" + wantstate.ToString();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
            string uri = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + strwwwUpdateRoomState;

            HttpHandler.instance.Send(wwwUpdateRoomState, uri, bytes, headers, ReceiveWanjiaReady());
            readylock = true;
            // Invoke finds ReleaseReadyLock by name, so renaming that method silently stops the
            // unlock.
            Invoke("ReleaseReadyLock", 3.0f);
        }
        else
        {
            Debug.LogWarning("StateMatchRoom no session!");
        }
    }

    /// <summary>
    /// On rt 0 the local seat's state becomes wantstate and the button text follows it; the seat's
    /// ready look is not restyled here. Any other code sets wantstate back to nowstate.
    /// </summary>
    private System.Collections.IEnumerator ReceiveWanjiaReady()
    {
        wwwUpdateRoomState = HttpHandler.instance.currentWWW;
        yield return wwwUpdateRoomState;
        if (wwwUpdateRoomState.error != null)
        {
            Debug.LogWarning("fail to request: " + wwwUpdateRoomState.error);
            yield break;
        }
        else if (wwwUpdateRoomState.text != null && wwwUpdateRoomState.text != string.Empty)
        {
            JsonData jd = JsonMapper.ToObject(wwwUpdateRoomState.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }

            int nResult = (int)jd["rt"];
            if (nResult == 0)
            {
                Debug.Log("[http]玩家准备按钮成功 " + ((RoomPlayer.RoomPlayerState)wantstate).ToString());

                _me.state = (RoomPlayer.RoomPlayerState)wantstate;

                if (_me.state == RoomPlayer.RoomPlayerState.unReady)
                {
                    _labelzhubei.text = "准备";
                }
                else if (_me.state == RoomPlayer.RoomPlayerState.Ready)
                {
                    _labelzhubei.text = "取消准备";
                }
            }
            else
            {
                wantstate = nowstate;
                TipsBox.Create("[http]准备 未准备错误" + nResult, 2.0f);
            }
        }
    }


    /// <summary>
    /// Referee and GM get a disband prompt and others a leave prompt; confirming either one calls
    /// BtnLeaveRoom.
    /// </summary>
    private void BtnClose(GameObject o)
    {
        string text;
        if (_playerType == CharacterBaseInfoType.Referee || _playerType == CharacterBaseInfoType.GM)
        {
            text = "是否解散比赛";
        }
        else
        {
            text = "是否退出该房间";
        }
        MessageBox.Create(text, StaticString.yes, StaticString.no, () => { BtnLeaveRoom(); }, null);
    }

    /// <summary>
    /// The shared chat history is cleared before the request is sent, so it is gone even if the
    /// server refuses the leave. The request carries no body.
    /// </summary>
    private void BtnLeaveRoom()
    {
        ClearChatItemList();

        //给服务器发送离开房间请求
        Debug.Log("[http]玩家请求离开房间");

        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());


            byte[] bytes = null;
            string uri = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + strwwwLeaveMatchRoom;

            HttpHandler.instance.Send(wwwLeaveMatchRoom, uri, bytes, headers, ReceiveLeaveRoom());

        }
        else
        {
            Debug.LogWarning("StateMatchRoom no session!");
        }
    }

    /// <summary>
    /// Only rt 0 returns to the main city; other codes show a tip and keep the room open.
    /// </summary>
    private IEnumerator ReceiveLeaveRoom()
    {

        wwwLeaveMatchRoom = HttpHandler.instance.currentWWW;
        yield return wwwLeaveMatchRoom;
        if (wwwLeaveMatchRoom.error != null)
        {
            Debug.LogWarning("fail to request: " + wwwLeaveMatchRoom.error);
            yield break;
        }
        else if (wwwLeaveMatchRoom.text != null && wwwLeaveMatchRoom.text != string.Empty)
        {
            JsonData jd = JsonMapper.ToObject(wwwLeaveMatchRoom.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }

            int nResult = (int)jd["rt"];
            if (nResult == 0)
            {
                StateMainCity.share.ToNull(true);
                Debug.Log("[http]玩家离开房间");
            }
            else
            {
                TipsBox.Create("离开房间错误" + nResult, 2.0f);
            }
        }
    }

    /// <summary>
    /// Children are collected first and destroyed afterwards, because DestroyImmediate removes each
    /// child at once, which would shift the indices of a loop over the live child list.
    /// </summary>
    private void clearGridObjs()
    {
        List<GameObject> objs = new List<GameObject>();
        if (_matchUIGrid != null)
        {
            int count = _matchUIGrid.transform.childCount;

            for (int i = 0; i < count; ++i)
            {
                Transform t = _matchUIGrid.transform.GetChild(i);
                if (t != null && t.gameObject != null)
                {
                    objs.Add(t.gameObject);
                }
            }
            for (int i = 0; i < objs.Count; ++i)
            {
                UnityEngine.Object.DestroyImmediate(objs[i]);
            }
        }
    }

    /// <summary>
    /// Clears the selection look of every seat; the Referee entry is not included.
    /// </summary>
    public void ClearAllChoose()
    {
        for (int i = 0; i < _roomplayerlist.Count; ++i)
        {
            RoomPlayer rp = _roomplayerlist[i];
            rp.DisChoose();
        }
    }


    /// <summary>
    /// Flags read and cleared in this class: isCPToRoleInfo gates the join request when entering
    /// from room creation, and isToRoleInfo triggers a chat redraw on the next enter notification.
    /// </summary>
    public bool isCPToRoleInfo = false;
    public bool isToRoleInfo = false;

    /// <summary>
    /// Request handles passed to HttpHandler.instance.Send; each receive coroutine replaces its
    /// handle with currentWWW before waiting on it.
    /// </summary>
    public WWW wwwRoomKick;
    WWW wwwUpdateRoomState;
    WWW wwwLeaveMatchRoom;
    WWW wwwEnterMatchRoom;
    WWW wwwStartBattle;
    WWW wwwInvite;
 
    /// <summary>
    /// Trace strings built up by enter and leave handling and emptied in OnLeave.
    /// </summary>
    private string debug1;
    private string debug2;
    /// <summary>
    /// Target and prior ready states of the ready request in flight, stored as ints.
    /// </summary>
    int wantstate;
    int nowstate;
    /// <summary>
    /// Values match msg.Type in room notifications; the dispatch switch ignores any other value.
    /// </summary>
    enum S2CRoomUpdateType
    {
        PlayerEnter = 0,
        PlayerLeave = 1,
        PlayerStateModify = 2,
        RoomClose = 3,
    }
}
