/*
 * Runs the match lobby screen: on entry it builds the UI from the "ui_matchlobby" root, then asks
 * the town server over HTTP for the room list. The response coroutine parses the JSON, and
 * UpdateRoomList turns each room into a grid entry, ordered by state as Ready, then Playing, then
 * Over. If a listed room was created by the local character, the lobby records that room and jumps
 * straight into it without building the list. The selected-room fields are shared state, filled
 * either by that jump or by a correct password, before StateMainCity.ToMatchRoom is called. Search
 * scrolls the grid to a room by exact name, and spectating waits for the socket to open before
 * sending a binary request packet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using ProtoBuf;
using ProtoLib;
using UnityEngine;

public class StateMatchLobby : SceneState
{
    /// <summary>
    /// WWW handles for the lobby requests; wwwGetMatchRoomList is reassigned from
    /// HttpHandler.instance.currentWWW inside the receive coroutine.
    /// </summary>
    public WWW wwwGetMatchRoomList;
    private WWW wwwEnterMatchRoom;
    public WWW wwwEnterWatchMatchRoom;
    public WWW wwwGetRoomRank;
    public String strwwwGetMatchRoomList = "/game/town/getmatchroomlist";
    private String strwwwEnterMatchRoom = "/game/town/entermatchroom";
    public String strwwwEnterWatchMatchRoom = "/game/town/startwatch";
    public String strwwwGetRoomRank = "/game/town/getroomrank";


    public GameObject _mimashurubg;

    private GameObject _root_close;
    private GameObject _root_main;
    public GameObject _root_minashuru;
    private GameObject _root_di;

    public GameObject _root_paihan;
    public UILabel _labelpaihangroomname;
    private GameObject _btnclose;
    private GameObject _btnresearch;
    //排行榜
    public GameObject _paihangbg;
    public GameObject _paihangObj;
    public GameObject _paihangUIGrid;
    public GameObject _paihangScrollView;

    public GameObject _matchunitObj;
    public GameObject _matchUIGrid;
    public GameObject _matchScrollView;
    private GameObject _leftobj;
    private GameObject _rightobj;

    private UILabel _labelresearch;
    private int _searchIndex;
    private UILabel _labelmima;
    private GameObject _btnmimaok;

    /// <summary>
    /// _matchlist holds the shown rooms in display order, and each room's index is its position
    /// here; the three state lists bucket rooms by Ready, Playing and Over before display.
    /// </summary>
    private List<MatchUnit> _matchlist;
    private List<MatchUnit> _matchliststate0;
    private List<MatchUnit> _matchliststate1;
    private List<MatchUnit> _matchliststate2;
    /// <summary>
    /// Details of the room about to be entered, set either by the auto-rejoin branch of
    /// UpdateRoomList or by BtnEnterByPWD, just before switching to the match room.
    /// </summary>
    public string _selectedRoomname;
    public int _selectedRoomid;
    public string _selectedRoompwd;
    public int _selectedRoomPlayerNumMax;
    public string _selectedRoomCreateName;
    public MatchUnit _selectedroom;

    /// <summary>
    /// Assigned only on the first OnEnter while null and not cleared in OnLeave, so it keeps
    /// pointing at the first instance that entered.
    /// </summary>
    protected static StateMatchLobby mShare = null;
    public static StateMatchLobby Share
    {
        get
        {
            return mShare;
        }
    }

    #region 服务器回包处理 
    /// <summary>
    /// Rebuilds the room grid from a successful list response: parses every RoomList entry into a
    /// MatchUnit, sorts them into state buckets, then creates one grid child per room in bucket
    /// order.
    /// </summary>
    private void UpdateRoomList(JsonData jd)
    {
        // Removes the grid children from any previous build so entries are not duplicated on
        // screen.
        clearGridObjs(_matchUIGrid);
        int count = jd["RoomList"].Count;
        JsonData[] data = new JsonData[count];
        for (int i = 0; i < count; i++)
        {
            data[i] = jd["RoomList"][i];
            MatchUnit NewMatchUnit = new MatchUnit();
            NewMatchUnit.ml = mShare;
            NewMatchUnit.id = (int)data[i]["RoomID"];
            NewMatchUnit.name = (string)data[i]["Name"];
            NewMatchUnit.numsMax = (int)data[i]["LimitPlayer"];
            NewMatchUnit.currentnum = (int)data[i]["PlayerCount"];
            NewMatchUnit.currentOb = (int)data[i]["WatcherCount"];
            NewMatchUnit.maxOb = (int)data[i]["LimitWatcher"];
            int state = (int)data[i]["State"];
            NewMatchUnit.state = (MatchUnit.MatchRoomState)state;
            NewMatchUnit.pwd = (string)data[i]["Password"];
            Debug.Log("room"+NewMatchUnit.id);
            // A room counts as locked whenever its password string is non-empty; the lock icon and
            // the password panel depend on this.
            NewMatchUnit.islock = NewMatchUnit.pwd.Length > 0;
            // Provisional value only; it is overwritten with the room's position in _matchlist
            // when the entry is displayed.
            NewMatchUnit.index = i;
            int createid = (int)data[i]["CreateID"];
            NewMatchUnit.createName = (string)data[i]["CreaterName"];

            Debug.Log("Create1 : " + NewMatchUnit.createName);

            int ilook = (int)data[i]["watch"];
            NewMatchUnit.blnCanWatch = ilook == 1;
            // The local character already created this room, so its details are stored and the
            // lobby hands off to the match room. The early return skips the rest of the list and
            // every grid build below.
            if (createid == BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID)
            {
                #region 房间已经存在，直接进入

                _selectedRoomPlayerNumMax = NewMatchUnit.numsMax;
                _selectedRoomid = NewMatchUnit.id;
                _selectedRoomname = NewMatchUnit.name;
                _selectedRoompwd = NewMatchUnit.pwd;
                _selectedRoomCreateName = NewMatchUnit.createName;
                StateMatch.Instance._currentEnterRoomType = StateMatch.EnterRoomType.CPFROMLLOBBY;
                StateMainCity.share.ToMatchRoom();
                return;
                #endregion
            }
            // A State value outside Ready, Playing and Over lands in no bucket, so that room is
            // never shown.
            switch (state)
            {
                case (int)MatchUnit.MatchRoomState.Ready:
                    _matchliststate0.Add(NewMatchUnit);
                    break;
                case (int)MatchUnit.MatchRoomState.Playing:
                    _matchliststate1.Add(NewMatchUnit);
                    break;
                case (int)MatchUnit.MatchRoomState.Over:
                    _matchliststate2.Add(NewMatchUnit);
                    break;
            }
        }

        // Ready rooms are laid out first, then Playing, then Over; the three loops differ only in
        // which bucket they read.
        for (int i = 0; i < _matchliststate0.Count; i++)
        {
            // Clones the hidden template made in CreateUI under the grid and activates it, naming
            // it by room id.
            GameObject temp = NGUITools.AddChild(_matchUIGrid, _matchunitObj);
            temp.SetActive(true);
            temp.name = _matchliststate0[i].id.ToString();
            _matchliststate0[i].SetPrefab(temp);
            StringBuilder sb = new StringBuilder();
            sb.Append("人数：");
            sb.Append(_matchliststate0[i].currentnum);
            sb.Append("/");
            sb.Append(_matchliststate0[i].numsMax);
            _matchliststate0[i].labelrenshu.text = sb.ToString();
            // Empties the builder so it can be reused for the spectator count label.
            sb.Remove(0,sb.Length);
            sb.Append("观战人数：");
            sb.Append(_matchliststate0[i].currentOb);
            sb.Append("/");
            sb.Append(_matchliststate0[i].maxOb);
            _matchliststate0[i].labelguanzhan.text =sb.ToString();
            _matchliststate0[i].labelroomname.text = _matchliststate0[i].name;
            _matchliststate0[i].mima.enabled = _matchliststate0[i].islock;
            // Shows exactly one of the three state markers, matching the room's state.
            if ((int)(_matchliststate0[i].state) == 0)
            {
                _matchliststate0[i].state0.SetActive(true);
                _matchliststate0[i].state1.SetActive(false);
                _matchliststate0[i].state2.SetActive(false);
            }
            else if (_matchliststate0[i].state == MatchUnit.MatchRoomState.Playing)
            {
                _matchliststate0[i].state0.SetActive(false);
                _matchliststate0[i].state1.SetActive(true);
                _matchliststate0[i].state2.SetActive(false);
            }
            else if (_matchliststate0[i].state == MatchUnit.MatchRoomState.Over)
            {
                _matchliststate0[i].state0.SetActive(false);
                _matchliststate0[i].state1.SetActive(false);
                _matchliststate0[i].state2.SetActive(true);
            }
            // Index equals the running count, e.g. with two Ready rooms and one Playing room the
            // Ready ones get 0 and 1 and the Playing one gets 2; BtnSearch uses it to compute the
            // scroll offset.
            _matchliststate0[i].index = _matchlist.Count;
            _matchlist.Add(_matchliststate0[i]);
        }
        for (int i = 0; i < _matchliststate1.Count; i++)
        {
            GameObject temp = NGUITools.AddChild(_matchUIGrid, _matchunitObj);
            temp.SetActive(true);
            temp.name = _matchliststate1[i].id.ToString();
            _matchliststate1[i].SetPrefab(temp);
            StringBuilder sb = new StringBuilder();
            sb.Append("人数：");
            sb.Append(_matchliststate1[i].currentnum);
            sb.Append("/");
            sb.Append(_matchliststate1[i].numsMax);
            _matchliststate1[i].labelrenshu.text = sb.ToString();
            sb.Remove(0, sb.Length);
            sb.Append("观战人数：");
            sb.Append(_matchliststate1[i].currentOb);
            sb.Append("/");
            sb.Append(_matchliststate1[i].maxOb);
            _matchliststate1[i].labelguanzhan.text = sb.ToString();
            _matchliststate1[i].labelroomname.text = _matchliststate1[i].name;
            _matchliststate1[i].mima.enabled = _matchliststate1[i].islock;
            if ((int)(_matchliststate1[i].state) == 0)
            {
                _matchliststate1[i].state0.SetActive(true);
                _matchliststate1[i].state1.SetActive(false);
                _matchliststate1[i].state2.SetActive(false);
            }
            else if (_matchliststate1[i].state == MatchUnit.MatchRoomState.Playing)
            {
                _matchliststate1[i].state0.SetActive(false);
                _matchliststate1[i].state1.SetActive(true);
                _matchliststate1[i].state2.SetActive(false);
            }
            else if (_matchliststate1[i].state == MatchUnit.MatchRoomState.Over)
            {
                _matchliststate1[i].state0.SetActive(false);
                _matchliststate1[i].state1.SetActive(false);
                _matchliststate1[i].state2.SetActive(true);
            }
            _matchliststate1[i].index = _matchlist.Count;
            _matchlist.Add(_matchliststate1[i]);
        }
        for (int i = 0; i < _matchliststate2.Count; i++)
        {
            GameObject temp = NGUITools.AddChild(_matchUIGrid, _matchunitObj);
            temp.SetActive(true);
            temp.name = _matchliststate2[i].id.ToString();
            _matchliststate2[i].SetPrefab(temp);
            StringBuilder sb = new StringBuilder();
            sb.Append("人数：");
            sb.Append(_matchliststate2[i].currentnum);
            sb.Append("/");
            sb.Append(_matchliststate2[i].numsMax);
            _matchliststate2[i].labelrenshu.text = sb.ToString();
            sb.Remove(0, sb.Length);
            sb.Append("观战人数：");
            sb.Append(_matchliststate2[i].currentOb);
            sb.Append("/");
            sb.Append(_matchliststate2[i].maxOb);
            _matchliststate2[i].labelguanzhan.text = sb.ToString();
            _matchliststate2[i].labelroomname.text = _matchliststate2[i].name;
            _matchliststate2[i].mima.enabled = _matchliststate2[i].islock;
            if ((int)(_matchliststate2[i].state) == 0)
            {
                _matchliststate2[i].state0.SetActive(true);
                _matchliststate2[i].state1.SetActive(false);
                _matchliststate2[i].state2.SetActive(false);
            }
            else if (_matchliststate2[i].state == MatchUnit.MatchRoomState.Playing)
            {
                _matchliststate2[i].state0.SetActive(false);
                _matchliststate2[i].state1.SetActive(true);
                _matchliststate2[i].state2.SetActive(false);
            }
            else if (_matchliststate2[i].state == MatchUnit.MatchRoomState.Over)
            {
                _matchliststate2[i].state0.SetActive(false);
                _matchliststate2[i].state1.SetActive(false);
                _matchliststate2[i].state2.SetActive(true);
            }
            _matchliststate2[i].index = _matchlist.Count;
            _matchlist.Add(_matchliststate2[i]);
        }
        // Asks UIGrid to lay out the newly added children.
        _matchUIGrid.GetComponent<UIGrid>().repositionNow = true;
    }
    #endregion 

    #region 界面刷新函数重写
    /// <summary>
    /// Order matters: the UI root must exist before CreateUI searches it, and the lists must exist
    /// before the room-list response fills them.
    /// </summary>
    public override void OnEnter()
    {
        if (mShare == null)
        {
            mShare = this;
        }
        CreateUIRoot("ui_matchlobby");
        Init();
        CreateUI();
        GetMatchRoomList();
    }
    /// <summary>
    /// Shows the scroll arrows each frame, treating each entry as 300 units wide along x.
    /// </summary>
    public override void OnUpdate()
    {
        if (_matchScrollView != null&&_matchlist!=null)
        {
            _rightobj.SetActive(false);
            _leftobj.SetActive(false);
            // The left arrow appears once the view has scrolled past the first entry.
            if (_matchScrollView.transform.localPosition.x < -300)
            {
                _leftobj.SetActive(true);
            }
            // The right arrow appears only with more than three rooms and while the view hasn't
            // reached the last three. With 5 rooms the limit is (5-3)*-300 = -600, so at x = -400
            // both arrows show.
            if (_matchlist.Count > 3)
            {
                if (_matchScrollView.transform.localPosition.x > (_matchlist.Count - 3) * (-300))
                {
                    _rightobj.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Drops the room lists, destroys the grid children and the two template clones made in
    /// CreateUI, then runs the base leave logic last.
    /// </summary>
    public override void OnLeave()
    {
        _matchlist.Clear();
        _matchlist = null;
        _matchliststate0.Clear();
        _matchliststate0 = null;
        _matchliststate1.Clear();
        _matchliststate1 = null;
        _matchliststate2.Clear();
        _matchliststate2 = null;
        //释放对象池：
        if (_matchUIGrid != null)
        {
            clearGridObjs(_matchUIGrid);
        }
        if (_paihangUIGrid != null)
        {
            clearGridObjs(_paihangUIGrid);
        }
        if (_matchunitObj != null)
        {
            GameObject.DestroyImmediate(_matchunitObj);
        }
        if (_paihangObj != null)
        {
            GameObject.DestroyImmediate(_paihangObj);
        }
        base.OnLeave();
    }

    /// <summary>
    /// Destroys every child of the given grid. Children are gathered first because DestroyImmediate
    /// removes them from the transform at once, which would shift indices and childCount during a
    /// single loop.
    /// </summary>
    public void clearGridObjs(GameObject objUIGrid)
    {
        List<GameObject> delObj = new List<GameObject>();
        if (objUIGrid != null)
        {   
            int totalgrid = objUIGrid.transform.childCount;
            for (int i = 0; i < totalgrid; i++)
            {
                Transform child =objUIGrid.transform.GetChild(i);
                if (child != null && child.gameObject != null)
                {
                    delObj.Add(child.gameObject);
                }
            }
            for (int i = 0; i < delObj.Count; i++)
            {
                GameObject.DestroyImmediate(delObj[i]);
            }
        }
    }
    #endregion
    #region private 
    /// <summary>
    /// Fresh lists on each OnEnter; OnLeave sets them to null, so the other methods need OnEnter to
    /// have run.
    /// </summary>
    private void Init()
    {
        _matchlist = new List<MatchUnit>();
        _matchliststate0 = new List<MatchUnit>();
        _matchliststate1 = new List<MatchUnit>();
        _matchliststate2 = new List<MatchUnit>();
    }

    #region UI设置
    /// <summary>
    /// Finds the lobby's widgets under mUIRoot and wires click handlers. The room and ranking
    /// templates are cloned and the clones kept inactive, to serve as prefabs for grid entries.
    /// </summary>
    private void CreateUI()
    {
        this._root_close = GenericHelper.FindChildByName(mUIRoot, "close");
        this._root_main = GenericHelper.FindChildByName(mUIRoot, "main");

        //排行榜
        this._root_paihan = GenericHelper.FindChildByName(mUIRoot, "paihan",true);
        this._paihangbg = GenericHelper.FindChildByName(this._root_paihan, "SceneBackground2", true);
        GenericHelper.NGUIOnClickSound(_paihangbg, this.HidePaiHangBG, "sound_001");
        this._paihangObj = GenericHelper.FindChildByName(this._root_paihan, "Template_Item", true);
        this._paihangObj = GameObject.Instantiate(this._paihangObj) as GameObject;
        this._paihangObj.SetActive(false);
        this._paihangUIGrid = GenericHelper.FindChildByName(this._root_paihan, "UIGrid", true);
        this._paihangScrollView = GenericHelper.FindChildByName(this._root_paihan, "Scroll View", true);
        this._labelpaihangroomname = GenericHelper.FindChildWidgetByName<UILabel>(this._root_paihan, "roomname", true);


        this._matchunitObj = GenericHelper.FindChildByName(mUIRoot, "roomUnit",true);
        // The clone, not the scene object, becomes the template that UpdateRoomList instantiates
        // and OnLeave destroys.
        this._matchunitObj = GameObject.Instantiate(this._matchunitObj) as GameObject;
        this._matchunitObj.SetActive(false);
        // Both scroll arrows start hidden until OnUpdate decides.
        this._leftobj = GenericHelper.FindChildByName(this._root_main, "left");
        this._leftobj.SetActive(false);
        this._rightobj = GenericHelper.FindChildByName(this._root_main, "right");
        this._rightobj.SetActive(false);
        this._matchUIGrid = GenericHelper.FindChildByName(this._root_main, "UIGrid");
        this._matchScrollView = GenericHelper.FindChildByName(this._root_main, "Scroll View");

        this._root_minashuru = GenericHelper.FindChildByName(mUIRoot, "mimashuru", true);
        this._mimashurubg = GenericHelper.FindChildByName(this._root_minashuru, "SceneBackground2", true);
        // Clicking the password panel's background closes it without entering.
        GenericHelper.NGUIOnClickSound(_mimashurubg, this.ClosePWD, "sound_001");
        
        this._labelmima = GenericHelper.FindChildWidgetByName<UILabel>(this._root_minashuru, "labelmima", true);
        this._btnmimaok = GenericHelper.FindChildByName(this._root_minashuru, "btnok", true);
        GenericHelper.NGUIOnClickSound(_btnmimaok, this.BtnEnterByPWD, "sound_001");

        this._root_di = GenericHelper.FindChildByName(mUIRoot, "otherdi");
        this._labelresearch = GenericHelper.FindChildWidgetByName<UILabel>(this._root_di, "labelresearch");

        this._btnclose = GenericHelper.FindChildByName(this._root_close, "btnclose");
        GenericHelper.NGUIOnClickSound(_btnclose, this.BtnClose, "sound_001");

        this._btnresearch= GenericHelper.FindChildByName(this._root_di, "btnre");
        GenericHelper.NGUIOnClickSound(_btnresearch, this.BtnSearch, "sound_001");
    }
    #endregion

    #region 按钮操作
    /// <summary>
    /// Clicking the ranking panel's background hides that panel.
    /// </summary>
    private void HidePaiHangBG(GameObject o)
    {
        _root_paihan.SetActive(false);
    }
    private void BtnClose(GameObject o)
    {
        StateMainCity.share.ToMatchNotice();
    }
    /// <summary>
    /// Turns off the search highlight on every shown room; _matchlist must be non-null.
    /// </summary>
    public void ClearSearchLight()
    {
        for (int i = 0; i < _matchlist.Count;i++)
        {
            _matchlist[i].splight.SetActive(false);
        }
    }
    /// <summary>
    /// Finds the first room whose name exactly equals the typed text, scrolls to it and highlights
    /// it, or shows a tip when nothing matches.
    /// </summary>
    private void BtnSearch(GameObject o)
    {
        // Copies the input field's value into the label, which the match loop below compares
        // against.
        _labelresearch.text = _labelresearch.GetComponent<UIInput>().value;
        
        if (_matchlist == null)
            return;
        ClearSearchLight();
        MatchUnit obj = null;
        for (int i = 0; i < _matchlist.Count; i++)
        {
            if (_matchlist[i].name == _labelresearch.text)
            {
                obj = _matchlist[i];
                break;
            }
        }
        if (obj != null)
        {
            // Position x and the panel clipOffset x move by the same amount in opposite signs so
            // the clipping stays aligned. For index 2 the position becomes -600 and the clipOffset
            // 600.
            _matchScrollView.transform.localPosition =new Vector3(obj.index*-300,_matchScrollView.transform.localPosition.y,_matchScrollView.transform.localPosition.z);
            _matchScrollView.GetComponent<UIPanel>().clipOffset = new Vector2(obj.index*300, _matchScrollView.GetComponent<UIPanel>().clipOffset.y);
            obj.splight.SetActive(true);
        }
        else
        {
            TipsBox.Create(StaticString.smatchnullresearchroom, 2);
        }
    }
    #endregion
    #region  获得匹配大厅数据
    /// <summary>
    /// 4.2.1.1	获得匹配大厅列表。由CP或WJ调用
    /// </summary>
    private void GetMatchRoomList()
	{
		Debug.Log("[http]获取大厅房间列表");
        // Sends only with a non-empty session cookie; otherwise it just logs a warning.
        if (GameEntry.m_sSession != string.Empty)
        {

            Dictionary<string, string> http_headers = new Dictionary<string, string>();
            http_headers.Add("Cookie", GameEntry.m_sSession);
            // Each request carries the next sequence number, and the counter is incremented as it
            // is read.
            http_headers.Add("seq", GameEntry.NetSeqID++.ToString());
            byte[] data = null;
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + strwwwGetMatchRoomList;
            // Passes the receive coroutine to the handler, which is expected to drive it once the
            // request is issued.
            HttpHandler.instance.Send(wwwGetMatchRoomList, url, data, http_headers, ReceiveGetMatchRoomList());
        }
        else
        {
            Debug.LogWarning("StateMatchRoom no session!");
        }
    }

    /// <summary>
    /// Waits for the list request to finish, then hands a successful result (rt 0) to
    /// UpdateRoomList.
    /// </summary>
    IEnumerator ReceiveGetMatchRoomList()
    {
        // Takes the in-flight request from the handler before yielding on it.
        wwwGetMatchRoomList = HttpHandler.instance.currentWWW;
        yield return wwwGetMatchRoomList;

        if (wwwGetMatchRoomList.error != null)
        {
            Debug.LogWarning("fail to request: " + wwwGetMatchRoomList.error);
        }
        else
        {
            // An empty body is ignored silently, with no tip and no list change.
            if (wwwGetMatchRoomList.text != null && wwwGetMatchRoomList.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(wwwGetMatchRoomList.text);
                // When the check reports a login from another place, the response is dropped
                // without reading rt.
                if (GameEntry.CheckLoginAnotherPlace(jd))
                {
                    yield break;
                }
                int nResult = (int)jd["rt"];

                if (nResult == 0)
                {
                    this.UpdateRoomList(jd);
                }
                else
                {
                    // Any non-zero rt is shown to the player with its numeric code.
                    TipsBox.Create("[http]获取大厅房间列表错误" + nResult, 2);
                }
			}
        }
    }
    #endregion

    #region 进入匹配房间
    /// <summary>
    /// Checks the typed password against the selected room's; _selectedroom must be non-null when
    /// this is clicked.
    /// </summary>
    private void BtnEnterByPWD(GameObject o)
    {
        _labelmima.text = _labelmima.GetComponent<UIInput>().value;
        if (_labelmima.text != _selectedroom.pwd)
        {
            TipsBox.Create("您输入的密码错误！", 2);
        }
        else
        {
            _selectedRoomid = _selectedroom.id;
            _selectedRoomname = _selectedroom.name;
            _selectedRoomPlayerNumMax =_selectedroom.numsMax;
            // Stores the typed text, which equals the room's password at this point.
            _selectedRoompwd = _labelmima.text;
            _selectedRoomCreateName = _selectedroom.createName;
            Debug.Log("Create2 : " + _selectedroom.createName);
            ClosePWD(null);
            // Marks this as an entry from the lobby by password (WJFROMLOBBY), unlike the
            // auto-rejoin path in UpdateRoomList, which uses CPFROMLLOBBY.
            StateMatch.Instance._currentEnterRoomType = StateMatch.EnterRoomType.WJFROMLOBBY;
            StateMainCity.share.ToMatchRoom();
        }
    }
    #endregion



    public void OpenPWD()
    {
        _root_minashuru.SetActive(true);
    }
    public void ClosePWD(GameObject o)
    {
        _root_minashuru.SetActive(false);
    }

    /// <summary>
    /// Polls once per frame until the game socket reports open, then sends the spectate request; it
    /// waits indefinitely if the socket never opens.
    /// </summary>
    IEnumerator EnterViewGame()
    {
        while (!GameEntry.mSocketIO.isopened)
        {
            yield return null;
        }
        //发送观战要求
        this.QuestEnterViewGame();
    }

    /// <summary>
    /// Builds a spectate request for _selectedRoomid with TargetID 0 and sends its serialized bytes
    /// over the game socket.
    /// </summary>
    private void QuestEnterViewGame()
    {
        C2SSpectatorEnter packet = new C2SSpectatorEnter();
        packet.RoomID = _selectedRoomid;
        packet.TargetID = 0;
        byte[] data = packet.Serialize();
        GameSocketIO.share.EmitBinary(data);
    }

    /// <summary>
    /// Public entry point that runs the socket wait and the spectate request as a coroutine on this
    /// state.
    /// </summary>
    public void ToEnterViewGame()
    {
        StartCoroutine(EnterViewGame());
    }



    #endregion







}
