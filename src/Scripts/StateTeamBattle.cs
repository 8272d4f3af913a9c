/*
 * Runs the team-battle lobby screen as a scene state. It shows the captain and up to four other
 * members from the shared BattleStatus roster, next to a paged friend list from which the captain
 * picks friends to invite. Server pushes (invites, joins and leaves, accept failures, battle
 * start) arrive through the public methods. These change BattleStatus.m_TeamPlayerList and
 * m_nCaptainID, then redraw through updateInviteList when this screen is current. Friend pages and
 * the battle start come from HTTP POSTs to the town server, read in coroutines; a successful start
 * stores the battle URL, opens a game socket and sends the enter message once it is open.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ProtoLib;

/// <summary>
/// Awake publishes the live instance through StTeamBattle, so code that holds no reference to the
/// scene object can still reach its push handlers.
/// </summary>
public class StateTeamBattle : SceneState {
    protected static StateTeamBattle m_StTeamBattle = null;
    public static StateTeamBattle StTeamBattle{
        get {return m_StTeamBattle;}
    }

    // state
    public enum StatusType {
        ST_NONE = -1,
        ST_INVITEFRIEND = 0,
        ST_FRIENDLIST = 1,
        ST_MAX,
    }

    // const
    private const int m_nMaxPLayerNum = 5; // 5人练级组队
    /// <summary>
    /// Rows shown per friend page; GetFriendList asks for twice this many so the reply can reveal
    /// whether another page exists.
    /// </summary>
    private const int m_nOnePageFriendNum = 10;

    // URL    
    private const string m_sGetFriendListUrl = "/game/friend/getsociallist";
    private const string m_sStartBattle = "/game/town/startbattle";
    
    // ui root
    private UIPanel m_uiInviteFriend = null;
    private UIPanel m_uiFriendList = null;
    
    // info
    private string m_sCaptainName = string.Empty;
    /// <summary>
    /// Roster size shown in the header; set from BattleStatus.m_TeamPlayerList.Count after each
    /// grid change, so it includes the captain.
    /// </summary>
    private int m_nInvitePLayerNum = 0;

    // ui element
    private UILabel m_uilblCaptainName = null;
    private UIGrid m_uiTeamListGrid = null;    
    private UIGrid m_uiFriendListGrid = null;
    // ui item
    private GameObject m_objItemPlayerInfo = null;
    private GameObject m_objItemFriendInfo = null;
    // ui button
    private GameObject m_objInviteBtn = null;
    private GameObject m_objStartBattleBtn = null;

    // ui friend list element    
    private GameObject m_objFriendInfoPl = null;
    private GameObject m_objFriendPageLeft = null;
    private GameObject m_objFriendPageRight = null;
    private UILabel m_uiCurrentPage = null;
    private UIToggle m_uiAllCheckBox = null;
    private GameObject m_objSendInviteBtn = null;
    private UILabel m_uiNoFriendPanel = null;
    private UIPopupList m_uiTitleTypePoplist = null;
    private GameObject m_objNearFriendBtn = null;
    private GameObject m_objFriendListBtn = null;   
    private GameObject m_objBattleFriendBtn = null;

    // variable
    private StatusType m_nStatus = StatusType.ST_NONE;

    /// <summary>
    /// Player ID of the invite awaiting an answer; 0 means none, and an invite that arrives while
    /// it is non-zero is ignored.
    /// </summary>
    private int m_nTempInvitePlayerID = 0;

    /// <summary>
    /// Zero-based friend page; the request offset is this times m_nOnePageFriendNum, so page 2 asks
    /// from offset 20.
    /// </summary>
    private int m_nFriendPageIndex = 0;
    /// <summary>
    /// Set by each friend reply and read by OnFriendListRight and updateFriendList to allow or
    /// block paging right.
    /// </summary>
    private bool m_bHaveNextPage = true;

    /// <summary>
    /// ID taken from the row whose kick button was pressed, held while the confirm box is open; 0
    /// means no kick is pending.
    /// </summary>
    private int m_nGetOutPlayerID = 0;

    // www
    private WWW m_wwwGetFriendList = null;

    private WWW m_wwwStartBattle = null;

    /// <summary>
    /// At most one page of friends from the last reply, already sorted; rows, online checks and the
    /// info panel all read from it.
    /// </summary>
    private List<FriendBaseInfo> m_lCurrentFriendList = null;

    /// <summary>
    /// IDs ticked on the current page; emptied when a new page arrives and filtered by
    /// updateInviteFriendInfo before an invite is sent.
    /// </summary>
    private List<int> m_lCheckedFriendIDList = null;

    /// <summary>
    /// Invite history keyed by friend ID, used to throttle repeat invites and updated when the
    /// server reports the friend joining or leaving.
    /// </summary>
    private Dictionary<int,InvitedFriendInfo> m_dInviteFriendList = null;

    // property
    public int InvitePLayerNum{
        get {return m_nInvitePLayerNum;}
        // Each assignment redraws the header label, even when the value is unchanged.
        set {
            m_nInvitePLayerNum = value;
            updateCaptainName();
        }
    }
    public string CaptainName{
        get {return m_sCaptainName;}
        set {
            m_sCaptainName = value;
            updateCaptainName();
        }
    }
    public StatusType Status{
        get {return m_nStatus;}
        // Only a real change redraws the panels, so assigning the current value does nothing.
        set {
            if (m_nStatus != value) {
                m_nStatus = value;
                updateStatus();
            }
        }
    }

    protected virtual void Awake() {
        // Published before OnEnter, so pushes can reach this instance even when the screen is not
        // current.
        m_StTeamBattle = this;

        // Gives the shared roster a fresh dictionary, dropping any team left in it from before.
        BattleStatus.m_TeamPlayerList = new Dictionary<int, TeamBattlePlayerInfo>();
        BattleStatus.m_TeamPlayerList.Clear();
    }
    
    // override SceneState
    public override void OnEnter() {
        Debug.LogWarning("StateTeamBattle start!");

        // CreateUI must come first, because initInfo clears and fills the grids and labels it
        // looks up.
        CreateUI();
        initInfo();
    }
    
    public override void OnUpdate() {
        // Forwards the frame update to the current child state, if any.
        if (current != null) {
            current.OnUpdate ();
        }
    }
    
    public override void OnLeave() {
        Debug.LogWarning("StateTeamBattle over!");

        // The templates were cloned without a parent, so they sit outside the UI root and are
        // destroyed here explicitly.
        if (m_objItemPlayerInfo != null) UnityEngine.Object.DestroyImmediate(m_objItemPlayerInfo);
        if (m_objItemFriendInfo != null) UnityEngine.Object.DestroyImmediate(m_objItemFriendInfo);

    	base.OnLeave();

        // Unloads the resources and asset bundles loaded for the screen, then removes the child
        // states.
        ResManager.UnloadAllAssets();
        AssetBundleManager.Get().UnloadAll();
    	RemoveChildren();

        // Resets to ST_NONE so the next OnEnter, which sets ST_INVITEFRIEND, counts as a change
        // and redraws the panels.
        Status = StatusType.ST_NONE;
    }

    // ui event
    private void CreateUI() {
        // Loads the screen's UI root, then finds every widget by child name and wires click and
        // change handlers to the methods below.
        CreateUIRoot("ui_scene_teambattle");

        // Invite panel: the close, invite and start buttons get their handlers on their sprite
        // children, and the team grid and header label are cached.
        m_uiInviteFriend = GenericHelper.FindChildByName(mUIRoot,"InviteFriend", true).GetComponent<UIPanel>();
        if (m_uiInviteFriend != null) {
            GameObject objClose = GenericHelper.FindChildByName(m_uiInviteFriend.gameObject, "CloseButton");
            UISprite uiClose = GenericHelper.FindChildWidgetByName<UISprite>(objClose, "sprite");

            m_objInviteBtn = GenericHelper.FindChildByName(m_uiInviteFriend.gameObject, "InviteButton");
            UISprite uiInviteBtn = GenericHelper.FindChildWidgetByName<UISprite>(m_objInviteBtn, "sprite");

            m_objStartBattleBtn = GenericHelper.FindChildByName(m_uiInviteFriend.gameObject, "StartBattleButton");
            UISprite uiStartBattle = GenericHelper.FindChildWidgetByName<UISprite>(m_objStartBattleBtn, "sprite");

            m_uilblCaptainName = GenericHelper.FindChildWidgetByName<UILabel>(m_uiInviteFriend.gameObject, "labelCaptainName");
            GameObject objTeamListGrid = GenericHelper.FindChildByName(m_uiInviteFriend.gameObject, "UIGrid");
            if (objTeamListGrid != null && objTeamListGrid.GetComponent<UIGrid>() != null) {
                m_uiTeamListGrid = objTeamListGrid.GetComponent<UIGrid>();
            }
            // The player row template is cloned and kept inactive; AddPlayer makes every row from
            // this clone.
            m_objItemPlayerInfo = GenericHelper.FindChildByName(m_uiInviteFriend.gameObject, "ItemPlayerInfo");
            m_objItemPlayerInfo = GameObject.Instantiate(m_objItemPlayerInfo) as GameObject;
            m_objItemPlayerInfo.SetActive(false);

            GenericHelper.NGUIOnClickSound(uiClose.gameObject, new UIEventListener.VoidDelegate(close), "sound_001");
            GenericHelper.NGUIOnClickSound(uiInviteBtn.gameObject, new UIEventListener.VoidDelegate(inviteFriend), "sound_001");
            GenericHelper.NGUIOnClickSound(uiStartBattle.gameObject, new UIEventListener.VoidDelegate(startBattle), "sound_001");
        }

        // Friend list panel: paging arrows, page label, grid, row template, select-all box, send
        // button, tab buttons and info panel.
        m_uiFriendList = GenericHelper.FindChildByName(mUIRoot,"FriendList", true).GetComponent<UIPanel>();
        if (m_uiFriendList != null) {
            GameObject objClose = GenericHelper.FindChildByName(m_uiFriendList.gameObject, "CloseButton");
            UISprite uiClose = GenericHelper.FindChildWidgetByName<UISprite>(objClose, "sprite");

            GameObject objPage = GenericHelper.FindChildByName(m_uiFriendList.gameObject, "page",true);
            m_objFriendPageLeft = GenericHelper.FindChildByName(objPage, "btn_left",true);
            m_objFriendPageRight = GenericHelper.FindChildByName(objPage, "btn_right",true);
            m_uiCurrentPage = GenericHelper.FindChildWidgetByName<UILabel>(objPage, "Label",true);

            GameObject objFriendListGrid = GenericHelper.FindChildByName(m_uiFriendList.gameObject, "UIGrid");
            if (objFriendListGrid != null && objFriendListGrid.GetComponent<UIGrid>() != null) {
                m_uiFriendListGrid = objFriendListGrid.GetComponent<UIGrid>();
            }
            // Template_Item sits inside the friend grid, so it is cloned before clearPetGridObjs
            // empties that grid in initInfo.
            m_objItemFriendInfo = GenericHelper.FindChildByName(objFriendListGrid, "Template_Item");
            m_objItemFriendInfo = GameObject.Instantiate(m_objItemFriendInfo) as GameObject;
            m_objItemFriendInfo.SetActive(false);

            GameObject objSendInvite = GenericHelper.FindChildByName(m_uiFriendList.gameObject, "SendInvite");
            GameObject objAllCheckBox = GenericHelper.FindChildByName(objSendInvite, "AllCheckBox");
            m_uiAllCheckBox = objAllCheckBox.GetComponent<UIToggle>();
            GameObject objSendInviteBtn = GenericHelper.FindChildByName(objSendInvite, "SendInviteButton");
            // Handlers go on the sprite child of SendInviteButton; updateFriendList, checkFriend
            // and AllCheckFriendList set this object's collider and grey state.
            m_objSendInviteBtn = GenericHelper.FindChildByName(objSendInviteBtn, "sprite");

            // Every change of the select-all box runs AllCheckFriendList.
            EventDelegate.Add(m_uiAllCheckBox.onChange,new EventDelegate.Callback(AllCheckFriendList));
            
            m_uiNoFriendPanel = GenericHelper.FindChildWidgetByName<UILabel>(m_uiFriendList.gameObject, "NoFriendPanel");
            m_uiNoFriendPanel.gameObject.SetActive(false);

            m_objNearFriendBtn = GenericHelper.FindChildByName(m_uiFriendList.gameObject, "fujin");
            m_objFriendListBtn = GenericHelper.FindChildByName(m_uiFriendList.gameObject, "haoyou");
            m_objBattleFriendBtn = GenericHelper.FindChildByName(m_uiFriendList.gameObject, "jinqi");
            // All three tab buttons share ChangeTitleType, which tells them apart by object name.
            GenericHelper.NGUIOnClickSound(m_objNearFriendBtn, new UIEventListener.VoidDelegate(ChangeTitleType), "sound_001");
            GenericHelper.NGUIOnClickSound(m_objFriendListBtn, new UIEventListener.VoidDelegate(ChangeTitleType), "sound_001");
            GenericHelper.NGUIOnClickSound(m_objBattleFriendBtn, new UIEventListener.VoidDelegate(ChangeTitleType), "sound_001");

            // The info panel stays hidden until a friend row is clicked; clicking its BlackBG
            // hides it again.
            m_objFriendInfoPl = GenericHelper.FindChildByName(m_uiFriendList.gameObject, "FriendInfoPanel",true);
            GameObject objBG = GenericHelper.FindChildByName(m_objFriendInfoPl, "BlackBG");
            m_objFriendInfoPl.SetActive(false);
            
            GenericHelper.NGUIOnClickSound(m_objFriendPageLeft, new UIEventListener.VoidDelegate(OnFriendListLeft), "sound_001");
            GenericHelper.NGUIOnClickSound(m_objFriendPageRight, new UIEventListener.VoidDelegate(OnFriendListRight), "sound_001");
            GenericHelper.NGUIOnClickSound(uiClose.gameObject, new UIEventListener.VoidDelegate(closeFriendList), "sound_001");
            GenericHelper.NGUIOnClickSound(m_objSendInviteBtn, new UIEventListener.VoidDelegate(OnSendInviteFriend), "sound_001");
            GenericHelper.NGUIOnClickSound(objBG, new UIEventListener.VoidDelegate(OnDisableFriendInfoPanel), "sound_001");
        }
    }

    private void initInfo() {
        // Shows the invite panel; the friend list opens only through inviteFriend.
        Status = StatusType.ST_INVITEFRIEND;

        // Resets paging and pending IDs on each entry, so every visit starts from page 0 with no
        // kick or invite waiting.
        InvitePLayerNum = 0;
        m_nFriendPageIndex = 0;
        m_bHaveNextPage = true;
        m_nGetOutPlayerID = 0;
        m_nTempInvitePlayerID = 0;
        
        m_lCurrentFriendList = new List<FriendBaseInfo>();
        m_lCurrentFriendList.Clear();

        m_lCheckedFriendIDList = new List<int>();
        m_lCheckedFriendIDList.Clear();

        m_dInviteFriendList = new Dictionary<int, InvitedFriendInfo>();
        m_dInviteFriendList.Clear();

        // 先自己添加房主玩家
        TeamBattlePlayerInfo pInfo = new TeamBattlePlayerInfo();
        // The local player joins the roster from their own character info, unless the server
        // already added them.
        pInfo.m_nPlayerID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID;
        pInfo.m_sNickName = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;        
        pInfo.m_nHeadIcon = BattleStatus.mSelfCharacterBaseInfo.m_nIconID;
        pInfo.m_nHeadFrame = BattleStatus.mSelfCharacterBaseInfo.m_nBorderID;
        if (!BattleStatus.m_TeamPlayerList.ContainsKey(pInfo.m_nPlayerID)) {
            BattleStatus.m_TeamPlayerList.Add(pInfo.m_nPlayerID, pInfo);
        }

        // Both grids are emptied first, since updateInviteList parses every grid child's name as
        // an int and leftover template rows would not parse.
        clearPetGridObjs(m_uiTeamListGrid.gameObject);
        clearPetGridObjs(m_uiFriendListGrid.gameObject);

        // Rows are built from the roster first, then the buttons are set for captain or member.
        updateInviteList();
        
        InitInvitePanel();
    }
    
    // Function
    private bool AddCaptain(TeamBattlePlayerInfo playerInfo) {
        // Fills the fixed CaptainInfo block rather than a grid row; returns false only when the UI
        // root has no such child, and each missing widget is just skipped.
        GameObject objCaptain = GenericHelper.FindChildByName(mUIRoot,"CaptainInfo",true);
        if (objCaptain == null) {
            return false;
        }
        
        UILabel uilabelPlayerID = GenericHelper.FindChildWidgetByName<UILabel>(objCaptain, "labelPlayerID");
        if (uilabelPlayerID != null) {
            uilabelPlayerID.text = playerInfo.m_nPlayerID.ToString ();
        }
        UILabel uilabelNickName = GenericHelper.FindChildWidgetByName<UILabel>(objCaptain, "labelNickName");
        if (uilabelNickName != null) {
            uilabelNickName.text = playerInfo.m_sNickName;
        }
        UISprite uiHeadFrameIcon = GenericHelper.FindChildWidgetByName<UISprite>(objCaptain, "HeadFrameIcon");
        if (uiHeadFrameIcon != null) {
            uiHeadFrameIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(playerInfo.m_nHeadFrame);
            UISprite uiHeadIcon = GenericHelper.FindChildWidgetByName<UISprite>(uiHeadFrameIcon.gameObject, "HeadIcon");
            if (uiHeadIcon != null) {
                uiHeadIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(playerInfo.m_nHeadIcon);
            }
        }
        
        objCaptain.SetActive(true);
        // The count comes from the roster, not the grid, so the captain is included.
        InvitePLayerNum = BattleStatus.m_TeamPlayerList.Count;

        return true;
    }
    
    private bool AddPlayer(TeamBattlePlayerInfo playerInfo) {
        // The grid holds at most m_nMaxPLayerNum-1 = 4 rows because the captain is shown
        // separately; further members are not drawn and false is returned.
        if (m_uiTeamListGrid == null || m_uiTeamListGrid.transform.childCount >= m_nMaxPLayerNum-1) {
            return false;
        }
        
        GameObject obj = NGUITools.AddChild(m_uiTeamListGrid.gameObject, m_objItemPlayerInfo);
        if (obj == null) {
            return false;
        }
        obj.SetActive(true);
        // The row is named by player ID; RemoveAllLeaveRoomPlayer, updateInviteList and
        // OnGetOutPlayer read the ID back from this name.
        obj.name = playerInfo.m_nPlayerID.ToString();
        
        UILabel uilabelPlayerID = GenericHelper.FindChildWidgetByName<UILabel>(obj, "labelPlayerID");
        if (uilabelPlayerID != null) {
            uilabelPlayerID.text = playerInfo.m_nPlayerID.ToString ();
        }
        UILabel uilabelNickName = GenericHelper.FindChildWidgetByName<UILabel>(obj, "labelNickName");
        if (uilabelNickName != null) {
            uilabelNickName.text = playerInfo.m_sNickName;
        }
        UISprite uiHeadFrameIcon = GenericHelper.FindChildWidgetByName<UISprite>(obj, "HeadFrameIcon");
        if (uiHeadFrameIcon != null) {
            uiHeadFrameIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(playerInfo.m_nHeadFrame);
            UISprite uiHeadIcon = GenericHelper.FindChildWidgetByName<UISprite>(uiHeadFrameIcon.gameObject, "HeadIcon");
            if (uiHeadIcon != null) {
                uiHeadIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(playerInfo.m_nHeadIcon);
            }
        }
        GameObject objGetOutBtn = GenericHelper.FindChildByName(obj,"GetOutButton");
        if (objGetOutBtn != null) {
            // Only the captain sees kick buttons; OnGetOutPlayer reads the ID from the button's
            // parent, so GetOutButton must be a direct child of the row.
            if (isCaptain()) {
                objGetOutBtn.SetActive(true);
            }
            else {
                objGetOutBtn.SetActive(false);
            }
            GenericHelper.NGUIOnClickSound(objGetOutBtn, new UIEventListener.VoidDelegate(OnGetOutPlayer), "sound_001");
        }       
        
        obj.SetActive(true);

        // The grid lays out its children again on its next update, so the new row takes its place.
        m_uiTeamListGrid.repositionNow = true;
        InvitePLayerNum = BattleStatus.m_TeamPlayerList.Count;

        return true;
    }
    
    /// <summary>
    /// Destroys grid rows whose name matches no roster key. Rows are collected during the scan and
    /// destroyed afterwards, because DestroyImmediate inside the index loop would shift later
    /// children down and skip some.
    /// </summary>
    private bool RemoveAllLeaveRoomPlayer() {
        if (m_uiTeamListGrid == null) {
            return false;
        }

        List<GameObject> lDestoryGameObj = new List<GameObject>();

        for (int i = 0; i < m_uiTeamListGrid.transform.childCount; ++i) {
            bool bExist = false;
            foreach(int nPlayerID in BattleStatus.m_TeamPlayerList.Keys) {
                // int.Parse needs every row name to be numeric, which AddPlayer and the grid
                // clearing in initInfo provide.
                if (int.Parse(m_uiTeamListGrid.transform.GetChild(i).gameObject.name) == nPlayerID) {
                    bExist = true;
                    break;
                }
            }
            if (!bExist) {
                lDestoryGameObj.Add(m_uiTeamListGrid.transform.GetChild(i).gameObject);
            }
        }

        for (int i = 0; i < lDestoryGameObj.Count; ++i) {
            GameObject.DestroyImmediate(lDestoryGameObj[i]);
        }
        lDestoryGameObj.Clear();

        m_uiTeamListGrid.repositionNow = true;
        InvitePLayerNum = BattleStatus.m_TeamPlayerList.Count;

        return true;
    }

    /// <summary>
    /// Adds one row for a friend, up to m_nOnePageFriendNum rows; clicking the row opens the info
    /// panel for the ID stored in its name.
    /// </summary>
    private bool AddFriend(FriendBaseInfo friendInfo) {
        if (m_uiFriendListGrid == null || m_uiFriendListGrid.transform.childCount >= m_nOnePageFriendNum) {
            return false;
        }

        GameObject obj = NGUITools.AddChild(m_uiFriendListGrid.gameObject, m_objItemFriendInfo);
        if (obj == null) {
            return false;
        }
        obj.SetActive(true);
        GenericHelper.NGUIOnClickSound(obj, new UIEventListener.VoidDelegate(OnEnableFriendInfoPanel), "sound_001");
        // Only State 1 counts as online; rows in any other state are drawn grey.
        bool bOnline = (friendInfo.State == 1);

        obj.name = friendInfo.ID.ToString ();

        UISprite uiDi = GenericHelper.FindChildWidgetByName<UISprite>(obj, "di");
        if (uiDi != null) {
            if (bOnline) {
                uiDi.SetNormal();
            } else {
                uiDi.SetGrey();
            }
        }

        UILabel uilabelID = GenericHelper.FindChildWidgetByName<UILabel>(obj, "ID");
        if (uilabelID != null) {
            uilabelID.text = friendInfo.ID.ToString ();
        }

        UILabel uilabeName = GenericHelper.FindChildWidgetByName<UILabel>(obj, "Name");
        if (uilabeName != null) {
            uilabeName.text = friendInfo.Name;
        }
        UISprite uiPlayerHead = GenericHelper.FindChildWidgetByName<UISprite>(obj, "PlayerHead");
        if (uiPlayerHead != null) {
            uiPlayerHead.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(friendInfo.Icon);
            if (bOnline) {
                uiPlayerHead.SetNormal();
            } else {
                uiPlayerHead.SetGrey();
            }
            UISprite uiPlayerHeadFrame = GenericHelper.FindChildWidgetByName<UISprite>(uiPlayerHead.gameObject, "PlayerHeadFrame");;
            if (uiPlayerHeadFrame != null) {
                uiPlayerHeadFrame.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(friendInfo.Border);
                if (bOnline) {
                    uiPlayerHeadFrame.SetNormal();
                } else {
                    uiPlayerHeadFrame.SetGrey();
                }
            }
        }

        UILabel uilabelState = GenericHelper.FindChildWidgetByName<UILabel>(obj, "State");
        if (uilabelState != null) {
            // State 0 shows the offline text, 1 the online text, and any other value the gaming
            // text.
            if (friendInfo.State == 0) {
                uilabelState.text = StaticString.offline;
            } else if (friendInfo.State == 1) {
                uilabelState.text = StaticString.online;
            } else {
                uilabelState.text = StaticString.gaming;
            }
        }

        UILabel uiranking = GenericHelper.FindChildWidgetByName<UILabel>(obj, "ranking");
        if (uiranking != null) {
            // The grade name comes from the star count, and the label shows stars over what
            // GetNeedStarNum returns for that grade, e.g. 35 and 50 give "35/50".
            string strGradeName = ConfigInfoManager.CfgInfoMgr.GetGradeName(friendInfo.Star);
            int nNeedStarNum = ConfigInfoManager.CfgInfoMgr.GetNeedStarNum(strGradeName);
            uiranking.text = strGradeName;            
            UILabel uiStar = GenericHelper.FindChildWidgetByName<UILabel>(uiranking.gameObject, "Label_ranknum");
            if (uiStar != null) {
                uiStar.text = friendInfo.Star.ToString() + "/" + nNeedStarNum.ToString();
            }
            UISprite uiGradeTrophy = GenericHelper.FindChildWidgetByName<UISprite>(obj, "GradeTrophy");
            if (uiGradeTrophy != null) {
                uiGradeTrophy.spriteName = ConfigInfoManager.CfgInfoMgr.GetTrophyIcon(strGradeName);
                if (bOnline) {
                    uiGradeTrophy.SetNormal();
                } else {
                    uiGradeTrophy.SetGrey();
                }
            }
            UISprite uiSprite = GenericHelper.FindChildWidgetByName<UISprite>(uiranking.gameObject, "Sprite");
            if (uiSprite != null) {
                if (bOnline) {
                    uiSprite.SetNormal();
                } else {
                    uiSprite.SetGrey();
                }
            }
        }
        GameObject objCheckBox = GenericHelper.FindChildByName(obj, "Checkbox");
        if (objCheckBox != null) {
            UIToggle uiCheckbox = objCheckBox.GetComponent<UIToggle>();
            if (uiCheckbox != null) {
                // Each checkbox gets the friend ID as its group and optionCanBeNone, so a ticked
                // box can be cleared by clicking it again.
                uiCheckbox.group = friendInfo.ID;
                uiCheckbox.startsActive = false;
                uiCheckbox.optionCanBeNone = true;
                EventDelegate.Add(uiCheckbox.onChange,new EventDelegate.Callback(checkFriend));
                // Offline rows lose their collider, so only online friends can be ticked by hand.
                if (bOnline) {
                    uiCheckbox.GetComponent<BoxCollider>().enabled = true;
                } else {
                    uiCheckbox.GetComponent<BoxCollider>().enabled = false;
                }
            }
        }
        
        obj.SetActive(true);

        m_uiFriendListGrid.repositionNow = true;

        return true;
    }

    private void close(GameObject go) {
        // Leaves the current team: tells the chat server with the captain ID, drops to the main
        // city with ToNull(true), and clears the shared roster and captain ID. AcceptJoinTeam also
        // calls it with null to leave one team before joining another.
        C2SLeaveGame newMsg = new C2SLeaveGame();
        newMsg.LeaderID = BattleStatus.m_nCaptainID;
        byte[] bytes = newMsg.Serialize();
        ChatSocketIO.share.EmitBinary(bytes);

        StateMainCity.share.ToNull(true);

        BattleStatus.m_TeamPlayerList.Clear();
        BattleStatus.m_nCaptainID = 0;
    }
    
    private void leaveRoom() {
        // Shown when a removal push lists the captain; confirming goes to the main city and clears
        // the team.
        MessageBox.Create (
            StaticString.captainleaveroom,
            StaticString.yes,
            null,
            confirmLeaveRoom
            );
    }
    
    private void confirmLeaveRoom() {
        StateManager.share.ToMainCity();
        
        BattleStatus.m_TeamPlayerList.Clear();
        BattleStatus.m_nCaptainID = 0;
        
    }
    
    private void kickedRoomByCaptain() {
        // Shown when a removal push lists the local player but not the captain; confirming clears
        // the team like confirmLeaveRoom.
        MessageBox.Create (
            StaticString.kickedByCaptain,
            StaticString.yes,
            null,
            confirmkickedRoomByCaptain
            );
    }
    
    private void confirmkickedRoomByCaptain() {
        StateManager.share.ToMainCity();

        BattleStatus.m_TeamPlayerList.Clear();
        BattleStatus.m_nCaptainID = 0;
    }

    private void inviteFriend(GameObject go) {
        // Switches panels and reloads the page kept from the last visit to the list; initInfo
        // resets it to 0.
        Status = StatusType.ST_FRIENDLIST;
        
        GetFriendList(m_nFriendPageIndex*m_nOnePageFriendNum);
    }

    private void startBattle(GameObject go) {
        // Members reach this too, because InitInvitePanel leaves the greyed button's collider on;
        // they only get a tip. The captain sets the team battle type before requesting the start.
        if (!isCaptain()) {
            TipsBox.Create(StaticString.dontstartbattle,1);
            return;
        }
        BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_TEAM;
        startTeamBattle();
    }

    private void closeFriendList(GameObject go) {
        // Leaving the friend list keeps the page index and the ticked IDs.
        Status = StatusType.ST_INVITEFRIEND;
    }

    private void clearPetGridObjs(GameObject objUIGrid) {
        // Collects all children first and destroys them afterwards, since destroying inside the
        // index loop would shift the rest; a null grid is ignored.
        List<GameObject> lDestoryGameObj = new List<GameObject>();

        if (objUIGrid != null)
	    {
            int nChildCount = objUIGrid.transform.childCount;
		    for (int i = 0; i < nChildCount; ++i) {
			    Transform trans = objUIGrid.transform.GetChild (i);
			    if (trans != null && trans.gameObject != null) {
				    lDestoryGameObj.Add(trans.gameObject);
			    }
		    }

		    for (int i = 0; i < lDestoryGameObj.Count; ++i) {
			    GameObject.DestroyImmediate(lDestoryGameObj[i]);
		    }
	    }
    }

    private bool isCaptain () {
	    // The local player is captain when their character ID equals BattleStatus.m_nCaptainID; a
	    // captain ID of 0 never matches a real character.
	    return (BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID == BattleStatus.m_nCaptainID);
    }
    
    private void InitInvitePanel() {
        // Members lose the invite button and see a greyed start button, which stays clickable so
        // startBattle can show its tip.
        if (!isCaptain()) {
            m_objInviteBtn.SetActive(false);

            UISprite uiStartBattle = GenericHelper.FindChildWidgetByName<UISprite>(m_objStartBattleBtn, "sprite");
            if (uiStartBattle != null) {
                uiStartBattle.GetComponent<BoxCollider>().enabled = true;
                uiStartBattle.SetGrey();
            }
        } else {
            m_objInviteBtn.SetActive(true);

            UISprite uiStartBattle = GenericHelper.FindChildWidgetByName<UISprite>(m_objStartBattleBtn, "sprite");
            if (uiStartBattle != null) {
                uiStartBattle.GetComponent<BoxCollider>().enabled = true;
                uiStartBattle.SetNormal();
            }
        }
    }

    // update ui event
    private void updateCaptainName() {
        // Joins the captain's name, a fixed text and (count/max); e.g. three roster entries give
        // "(3/5)". Runs on every InvitePLayerNum or CaptainName assignment.
        if (m_uilblCaptainName != null) {
            m_uilblCaptainName.text = m_sCaptainName + "的队伍" + "(" + m_nInvitePLayerNum + "/" + m_nMaxPLayerNum + ")";
        }
    }
    private void updateStatus() {
        // ST_INVITEFRIEND and any unlisted value show only the invite panel, ST_FRIENDLIST shows
        // only the friend list, and ST_NONE turns both on.
        switch (m_nStatus) {
            case StatusType.ST_INVITEFRIEND:
            default: {
                if (m_uiInviteFriend != null) {
                    m_uiInviteFriend.gameObject.SetActive(true);
                }
                if (m_uiFriendList != null) {
                    m_uiFriendList.gameObject.SetActive(false);
                }
            } break;
            case StatusType.ST_FRIENDLIST: {
                if (m_uiInviteFriend != null) {
                    m_uiInviteFriend.gameObject.SetActive(false);
                }
                if (m_uiFriendList != null) {
                    m_uiFriendList.gameObject.SetActive(true);
                }
            } break;
            case StatusType.ST_NONE: {
                if (m_uiInviteFriend != null) {
                    m_uiInviteFriend.gameObject.SetActive(true);
                }
                if (m_uiFriendList != null) {
                    m_uiFriendList.gameObject.SetActive(true);
                }
            } break;
        }
    }
    private void OnFriendListLeft(GameObject go) {
        // Ignored on the first page or while a page request is still running; otherwise steps back
        // one page and requests it.
        if (m_nFriendPageIndex <= 0 || !m_wwwGetFriendList.isDone) {
			return;
	    }

        m_nFriendPageIndex--;
        GetFriendList(m_nFriendPageIndex*m_nOnePageFriendNum);
    }

    private void OnFriendListRight(GameObject go) {
        // Moves on only when the last reply held more than a page and no request is running.
        if (!m_bHaveNextPage || !m_wwwGetFriendList.isDone) {
			return;
	    }
        
        m_nFriendPageIndex++;
        GetFriendList(m_nFriendPageIndex*m_nOnePageFriendNum);
    }

    private void OnGetOutPlayer(GameObject go) {  
        // The player ID comes from the name of the button's parent row; if it does not parse, no
        // dialog appears.
        if (!int.TryParse(go.transform.parent.gameObject.name,out m_nGetOutPlayerID)) {
            return;
        }
        
        MessageBox.Create (
            StaticString.getoutplayertips,
            StaticString.yes1,
            StaticString.no1,
            AcceptGetOutPlayer,
            RefuseGetOutPlayer
        );
    }

    public void AcceptGetOutPlayer () {
        // Sends the kick for the pending ID and clears it; the roster only changes when the
        // server's removal push reaches SetUpTeamBattleByServer.
        if (m_nGetOutPlayerID != 0) {
            C2SKickPlayer newMsg = new C2SKickPlayer();
            newMsg.PlayerID = m_nGetOutPlayerID;
            byte[] bytes = newMsg.Serialize ();
            ChatSocketIO.share.EmitBinary(bytes);

            m_nGetOutPlayerID = 0;
        }
    }

    public void RefuseGetOutPlayer () {
        // Dropping the ID makes a later AcceptGetOutPlayer send nothing.
        m_nGetOutPlayerID = 0;
    }

    // httprequest
    private void GetFriendList(int nOffset) {
        // Nothing is sent without a session string; the request carries it as the Cookie header.
        if(GameEntry.m_sSession != string.Empty) {
            Dictionary<string,string> header = new Dictionary<string,string>();
            header.Add("Cookie", GameEntry.m_sSession);
            // Each request takes the next GameEntry.NetSeqID for its seq header.
            header.Add("seq", (GameEntry.NetSeqID++).ToString());
            // Asks for twice a page from the page offset, e.g. page 1 asks for 20 entries from
            // offset 10; WWWGetFriendList shows at most 10 and uses the rest only to know that a
            // next page exists.
            string strPostData = "type=" +  0 + "&offset=" + nOffset.ToString() + "&bfans=1&count=" + (m_nOnePageFriendNum * 2).ToString();
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(strPostData);
            string geturl = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString () + m_sGetFriendListUrl;

            // The WWW is kept in a field so the paging handlers can check isDone before starting
            // another request.
            m_wwwGetFriendList = new WWW(geturl, postData, header); 
            StartCoroutine(WWWGetFriendList()); 
        }
    }

    /// <summary>
    /// Waits for the request, stops after logging on a network error or when CheckLoginAnotherPlace
    /// returns true, then rebuilds the page from the Attentions array.
    /// </summary>
    IEnumerator WWWGetFriendList() 
    {
        yield return m_wwwGetFriendList; 
	    if (m_wwwGetFriendList.error != null) 
	    { 
		    Debug.LogWarning("fail to request: " + m_wwwGetFriendList.error); 
	    } 
        else if (m_wwwGetFriendList.isDone && m_wwwGetFriendList.text != null) {
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject (m_wwwGetFriendList.text);
            if (GameEntry.CheckLoginAnotherPlace(jd)) {
                yield break;
            }

            GameObject objPage = GenericHelper.FindChildByName(m_uiFriendList.gameObject, "page",true);
            if (objPage != null) {
                objPage.SetActive(true);
            }

            if (m_lCurrentFriendList == null) {
                m_lCurrentFriendList = new List<FriendBaseInfo>();
            }
            // Both lists are emptied, so ticks made on the previous page are dropped when a new
            // page arrives.
            m_lCurrentFriendList.Clear();
            if (m_lCheckedFriendIDList == null) {
                m_lCheckedFriendIDList = new List<int>();
            }
            m_lCheckedFriendIDList.Clear();
            LitJson.JsonData jdFriendList = (LitJson.JsonData)jd["Attentions"];
            // E.g. 14 entries: the first 10 are kept and a next page exists; 7 entries: all 7 are
            // kept and paging right is disabled.
            int nCount = m_nOnePageFriendNum;
            if (jdFriendList.Count <= m_nOnePageFriendNum) {
                nCount = jdFriendList.Count;
                m_bHaveNextPage = false;
            } else {
                m_bHaveNextPage = true;
            }
            
            for (int i = 0; i < nCount; ++i) {
                LitJson.JsonData jdFriendInfo = (LitJson.JsonData)jdFriendList[i];
                FriendBaseInfo fb = createFriendBaseInfo (jdFriendInfo);
                m_lCurrentFriendList.Add(fb);
            }
            
            // Online friends (State 1) come first; two online or two State 0 friends order by
            // BattleTime, largest first; any other mixed pair orders by State, higher first. E.g.
            // states 0, 2, 1 sort to 1, 2, 0.
            m_lCurrentFriendList.Sort(delegate(FriendBaseInfo x, FriendBaseInfo y) {
                if (x.State == 1 && y.State == 1) {
                    return y.BattleTime.CompareTo(x.BattleTime);
                } else if (x.State == 0 && y.State == 0) {
                    return y.BattleTime.CompareTo(x.BattleTime);
                } else if (x.State == 1 && y.State != 1) {
                    return -1;
                } else if ( x.State != 1 && y.State == 1) {
                    return 1;
                } else {
                    return y.State.CompareTo(x.State);
                }
            });

            // The sorted list feeds the rows, so on-screen order follows the sort.
            updateFriendList();
        }
    }

    /// <summary>
    /// Maps one JSON object to a FriendBaseInfo; every field but Area must be present, and the
    /// numeric ones must hold numbers for the casts.
    /// </summary>
    private FriendBaseInfo createFriendBaseInfo (LitJson.JsonData jd) {
	    FriendBaseInfo info = new FriendBaseInfo();
	
	    info.ID = (int)jd["ID"];
	    info.Name = jd["Name"].ToString();
	    info.Star = (int)jd["Star"];
	    // BattleTime may arrive as a 32-bit or 64-bit JSON number, so the cast follows IsInt.
	    if (jd["BattleTime"].IsInt) {
		    info.BattleTime = (int)jd["BattleTime"];
	    } else {
		    info.BattleTime = (long)jd["BattleTime"];
	    }
	    info.BattleRank = (int)jd["BattleRank"];
	    info.Icon = (int)jd["Icon"];
	    info.Border = (int)jd["Border"];
	    info.State = (int)jd["State"];
	    // A missing or null Area becomes an empty location text in the info panel.
	    if (jd["Area"] == null)
	    {
		    info.Area = string.Empty;
	    }
	    else
	    {
		    info.Area = (string)jd["Area"];
	    }
	    info.Attentions = (int)jd["Attentions"];
	    info.Fans = (int)jd["Fans"];
	    info.EachOther = (int)jd["EachOther"];
	
	    return info;
    }

    private FriendBaseInfo getFriendInfo(int nFriendID) {
        // Linear search of the current page only; an ID that is not on it gives null.
        for (int i = 0; i < m_lCurrentFriendList.Count; ++i) {
            if (m_lCurrentFriendList[i].ID == nFriendID) {
                return m_lCurrentFriendList[i];
            }
        }
        return null;
    }

    private void updateFriendInfoPanel(int nPlayerID) {
        // Fills the info panel from the cached page entry and shows it; nothing is shown for an ID
        // missing from the page.
        if (m_objFriendInfoPl == null) {
            return;
        }
        FriendBaseInfo friendinfo = getFriendInfo(nPlayerID);
        if (friendinfo == null) {
            return;
        }

        m_objFriendInfoPl.SetActive(true);

        GameObject objGradeInfo = GenericHelper.FindChildByName(m_objFriendInfoPl, "GradeInfo");
        if (objGradeInfo != null) {
            // The grade name and trophy come from the star count, as in the friend rows, but only
            // the bare star count is shown here.
            string strGradeName = ConfigInfoManager.CfgInfoMgr.GetGradeName(friendinfo.Star);
            int nNeedStarNum = ConfigInfoManager.CfgInfoMgr.GetNeedStarNum(strGradeName);
            UILabel uiGradeName = GenericHelper.FindChildWidgetByName<UILabel>(objGradeInfo, "GradeName");
            if (uiGradeName != null) {
                uiGradeName.text = strGradeName;
            }
            
            UISprite uiGradeTrophy = GenericHelper.FindChildWidgetByName<UISprite>(objGradeInfo, "GradeTrophy");
            if (uiGradeTrophy != null) {
                uiGradeTrophy.spriteName = ConfigInfoManager.CfgInfoMgr.GetTrophyIcon(strGradeName);
            }
            
            UILabel uiGradeStar = GenericHelper.FindChildWidgetByName<UILabel>(objGradeInfo, "StarInfo");
            if (uiGradeStar != null) {
                uiGradeStar.text = friendinfo.Star.ToString();
            }
        }

        GameObject objHeadFrameInfo = GenericHelper.FindChildByName(m_objFriendInfoPl, "HeadFrameInfo");
        if (objHeadFrameInfo != null) {
            UISprite uiHeadIcon = GenericHelper.FindChildWidgetByName<UISprite>(objHeadFrameInfo, "HeadIcon");
            if (uiHeadIcon != null) {
                uiHeadIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetHeadIconName(friendinfo.Icon);
            }
            UISprite uiHeadFrameIcon = GenericHelper.FindChildWidgetByName<UISprite>(objHeadFrameInfo, "HeadFrameIcon");
            if (uiHeadFrameIcon != null) {
                uiHeadFrameIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetFrameIconName(friendinfo.Border);
            }
        }

        UILabel uiNickName = GenericHelper.FindChildWidgetByName<UILabel>(m_objFriendInfoPl, "NickName");
        if (uiNickName != null) {
            uiNickName.text = friendinfo.Name;
        }

        GameObject objBattleTeamInfo = GenericHelper.FindChildByName(m_objFriendInfoPl, "BattleTeamInfo");
        if (objBattleTeamInfo != null) {
            UILabel uiTeamName = GenericHelper.FindChildWidgetByName<UILabel>(objBattleTeamInfo, "TeamName");
            if (uiTeamName != null) {
                // Team name and description are fixed texts, not data from the reply.
                uiTeamName.text = StaticString.noBattleTeam;
            }
        }

        GameObject objLocationInfo = GenericHelper.FindChildByName(m_objFriendInfoPl, "LocationInfo");
        if (objLocationInfo != null) {
            UILabel uiLocation = GenericHelper.FindChildWidgetByName<UILabel>(objLocationInfo, "Label");
            string strLocation = friendinfo.Area;
            if (uiLocation != null) {
                uiLocation.text = strLocation;
            }
        }

        GameObject objDes = GenericHelper.FindChildByName(m_objFriendInfoPl, "Des");
        if (objDes != null) {
            UILabel uiDes = GenericHelper.FindChildWidgetByName<UILabel>(objDes, "Label");
            uiDes.text = StaticString.noSelfDescription;
        }

        GameObject objButtonPanel = GenericHelper.FindChildByName(m_objFriendInfoPl, "ButtonPanel");
        if (objButtonPanel != null) {
            // The follow button is always greyed with the attentioned label, and the follow and
            // talk buttons only show tips.
            GameObject objFollowBtn = GenericHelper.FindChildByName(objButtonPanel, "FollowButton");
            if (objFollowBtn != null) {
                objFollowBtn.GetComponent<UISprite>().SetGrey();

                UILabel uiFollowLabel = GenericHelper.FindChildWidgetByName<UILabel>(objFollowBtn, "Label");
                if (uiFollowLabel != null) {
                    uiFollowLabel.text = StaticString.attentioned;
                }
                GenericHelper.NGUIOnClickSound(objFollowBtn, new UIEventListener.VoidDelegate(followtofriend), "sound_001");
            }

            GameObject objTalkBtn = GenericHelper.FindChildByName(objButtonPanel, "TalkButton");
            if (objTalkBtn != null) {              
                GenericHelper.NGUIOnClickSound(objTalkBtn, new UIEventListener.VoidDelegate(talktofriend), "sound_001");
            }
        }
    }
    
    private void talktofriend(GameObject obj) {
        TipsBox.Create(StaticString.gotofailinTeamBt,1);
    }

    private void followtofriend(GameObject obj) {
        TipsBox.Create(StaticString.followedplayer,1);
    }

    private void updateInviteList() {
        // Brings the team grid in line with the roster: fills the captain block, adds a row for
        // each other member lacking one, removes rows of members no longer listed, and refreshes
        // the captain name.
        bool bHaveCaptain = false;
        for (int i = 0; i < m_uiTeamListGrid.transform.childCount; ++i) {
            // int.Parse needs numeric row names, which is why initInfo clears the grid before the
            // first call.
            if (int.Parse(m_uiTeamListGrid.transform.GetChild(i).gameObject.name) == BattleStatus.m_nCaptainID){
                bHaveCaptain = true;
            }
        }        
        if (!bHaveCaptain && BattleStatus.m_TeamPlayerList.ContainsKey(BattleStatus.m_nCaptainID)) {
            AddCaptain(BattleStatus.m_TeamPlayerList[BattleStatus.m_nCaptainID]);
        }
        
        foreach (int nPlayerID in BattleStatus.m_TeamPlayerList.Keys) {
            // The captain is skipped because it lives in CaptainInfo; AddPlayer itself stops at
            // four rows.
            if (nPlayerID == BattleStatus.m_nCaptainID) {
                continue;
            }
            bool bHave = false;
            for (int i = 0; i < m_uiTeamListGrid.transform.childCount; ++i) {
                if (int.Parse(m_uiTeamListGrid.transform.GetChild(i).gameObject.name) == nPlayerID){
                    bHave = true;
                }
            }
            if (!bHave) {
                AddPlayer(BattleStatus.m_TeamPlayerList[nPlayerID]);
            }
        }
        
        // Runs after the additions, so rows of members who left are gone before the count and
        // header are set.
        RemoveAllLeaveRoomPlayer();
        
        if (BattleStatus.m_TeamPlayerList.ContainsKey(BattleStatus.m_nCaptainID)) {
            CaptainName = BattleStatus.m_TeamPlayerList[BattleStatus.m_nCaptainID].m_sNickName;
        }
    }
    
    private void updateFriendList() {        
        // Redraws the page from m_lCurrentFriendList: paging arrows, page label, rows, empty
        // notice, select-all box and send button.
        if (m_objFriendPageRight != null) {
            BoxCollider objBC = m_objFriendPageRight.GetComponent<BoxCollider>();
            UISprite objUISP = m_objFriendPageRight.GetComponent<UISprite>();
            if (m_bHaveNextPage) {
                if (objBC != null) {
                    objBC.enabled = true;
                }
                if (objUISP != null) {
                    objUISP.SetNormal();
                }
            } else {
                if (objBC != null) {
                    objBC.enabled = false;
                }
                if (objUISP != null) {
                    objUISP.SetGrey();
                }
            }
        }
        if (m_objFriendPageLeft != null) {
            BoxCollider objBC = m_objFriendPageLeft.GetComponent<BoxCollider>();
            UISprite objUISP = m_objFriendPageLeft.GetComponent<UISprite>();
            // The left arrow is off on the first page; the right one follows m_bHaveNextPage.
            if (m_nFriendPageIndex <= 0) {
                if (objBC != null) {
                    objBC.enabled = false;
                }
                if (objUISP != null) {
                    objUISP.SetGrey();
                }
            } else {
                if (objBC != null) {
                    objBC.enabled = true;
                }
                if (objUISP != null) {
                    objUISP.SetNormal();
                }
            }
        }
        if (m_uiCurrentPage != null) {
            // The page label is one-based: index 0 shows page 1.
            m_uiCurrentPage.text = "第" + (m_nFriendPageIndex + 1).ToString() + "页";
        }

        // Old rows are removed before adding, so a page never shows rows from the previous one.
        clearPetGridObjs(m_uiFriendListGrid.gameObject);
        for (int i = 0; i < m_lCurrentFriendList.Count; ++i) {
            AddFriend(m_lCurrentFriendList[i]);
        }
        
        if (m_uiNoFriendPanel != null) {
            if (m_lCurrentFriendList.Count <= 0) {
                m_uiNoFriendPanel.gameObject.SetActive(true);
            } else {
                m_uiNoFriendPanel.gameObject.SetActive (false);
            }
        }

        // is all check
        if (m_uiAllCheckBox != null) {
            // Select-all is reset for each page, and its collider works only when at least one
            // friend on the page is online, since offline rows cannot be ticked.
            m_uiAllCheckBox.value = false;
            if (m_lCurrentFriendList.Count <= 0) {
                BoxCollider objBC = m_uiAllCheckBox.GetComponent<BoxCollider>();
                if (objBC != null) {
                    objBC.enabled = false;
                }
            } else {
                bool bOnline = false;
                for (int i = 0; i < m_lCurrentFriendList.Count; ++i) {
                    if (m_lCurrentFriendList[i].State == 1) {
                        bOnline = true;
                        break;
                    }
                }
                BoxCollider objBC = m_uiAllCheckBox.GetComponent<BoxCollider>();
                if (objBC != null) {
                    objBC.enabled = bOnline;
                }
            }
        }

        // SendInvite Btn
        if (m_objSendInviteBtn != null) {
            // Greyed while the page or the tick list is empty; otherwise its collider is enabled
            // and it is drawn normally.
            if (m_lCurrentFriendList.Count <= 0 || m_lCheckedFriendIDList.Count <= 0) {
                m_objSendInviteBtn.GetComponent<UISprite>().SetGrey();
            } else {
                m_objSendInviteBtn.GetComponent<BoxCollider>().enabled = true;
                m_objSendInviteBtn.GetComponent<UISprite>().SetNormal();
            }
        }
    }

    private void checkFriend() {
        // onChange handler for a row checkbox: the friend ID comes from the name of the toggle's
        // parent, so the Checkbox must be a direct child of the row.
        if (m_lCheckedFriendIDList == null) {
            return;
        }

        bool bChecked = UIToggle.current.value;
        Transform trans = UIToggle.current.transform.parent;

        int nID = 0;
        if (int.TryParse(trans.gameObject.name, out nID)) {
            // A tick adds the ID once and an untick removes it; a name that does not parse changes
            // nothing.
            if (bChecked) {
                if (!beInCheckedList(nID)) {
                    m_lCheckedFriendIDList.Add(nID);
                }
            } else {
                if (beInCheckedList(nID)) {
                    m_lCheckedFriendIDList.Remove(nID);
                }
            }
        }

        // SendInvite Btn
        if (m_objSendInviteBtn != null) {
            if (m_lCurrentFriendList.Count <= 0 || m_lCheckedFriendIDList.Count <= 0) {
                m_objSendInviteBtn.GetComponent<UISprite>().SetGrey();
            } else {
                m_objSendInviteBtn.GetComponent<BoxCollider>().enabled = true;
                m_objSendInviteBtn.GetComponent<UISprite>().SetNormal();
            }
        }
    }

    private void AllCheckFriendList() {
        // Applies the select-all value to each row whose name parses and whose friend is online,
        // keeping m_lCheckedFriendIDList in step; offline rows stay unticked.
        if (m_uiFriendListGrid == null) {
            return;
        }
        
        bool bChecked = UIToggle.current.value;
        for (int i = 0; i < m_uiFriendListGrid.transform.childCount; ++i) {
            Transform trans = m_uiFriendListGrid.transform.GetChild(i);
            if (trans.gameObject != null) {
                int nID = 0;
                if (int.TryParse(trans.gameObject.name, out nID)) {
                    GameObject objCheckbox = GenericHelper.FindChildByName(trans.gameObject, "Checkbox");
                    if (objCheckbox != null) {
                        UIToggle uiCheckbox = objCheckbox.GetComponent<UIToggle>();
                        if (uiCheckbox != null && beOnline(nID)) {
                            uiCheckbox.value = bChecked;
                            if (bChecked) {
                                // The beInCheckedList guards keep each ID once even if the row's
                                // own onChange handler also runs when its value is set.
                                if (!beInCheckedList(nID)) {
                                    m_lCheckedFriendIDList.Add(nID);
                                }
                            } else {
                                if (beInCheckedList(nID)) {
                                    m_lCheckedFriendIDList.Remove(nID);
                                }
                            }
                        }
                    }
                }
            }
        }

        // SendInvite Btn        
        if (m_objSendInviteBtn != null) {
            if (m_lCurrentFriendList.Count <= 0 || m_lCheckedFriendIDList.Count <= 0) {
                m_objSendInviteBtn.GetComponent<UISprite>().SetGrey();
            } else {
                m_objSendInviteBtn.GetComponent<BoxCollider>().enabled = true;
                m_objSendInviteBtn.GetComponent<UISprite>().SetNormal();
            }
        }
    }    

    private void ChangeTitleType(GameObject go) {
        // Only the haoyou button changes the tab sprites, lighting its own btn_on and turning the
        // other two off; fujin and jinqi only show the nofunction tip, so the tabs stay as they
        // were.
        if (go.name == "fujin") {
            TipsBox.Create(StaticString.nofunction, 1);
        } else if (go.name == "haoyou") {
            // 附近按钮
            if (m_objNearFriendBtn != null) {                
                UISprite ui_on = GenericHelper.FindChildWidgetByName<UISprite>(m_objNearFriendBtn.gameObject, "btn_on", true);
                UISprite ui_off = GenericHelper.FindChildWidgetByName<UISprite>(m_objNearFriendBtn.gameObject, "btn_off", true);

                if (ui_on != null) {
                    ui_on.gameObject.SetActive(false);
                }

                if (ui_off != null) {
                    ui_off.gameObject.SetActive(true);
                }
            }
            
            // 好友按钮
            if (m_objFriendListBtn != null) {                
                UISprite ui_on = GenericHelper.FindChildWidgetByName<UISprite>(m_objFriendListBtn.gameObject, "btn_on", true);
                UISprite ui_off = GenericHelper.FindChildWidgetByName<UISprite>(m_objFriendListBtn.gameObject, "btn_off", true);

                if (ui_on != null) {
                    ui_on.gameObject.SetActive(true);
                }
                if (ui_off != null) {
                    ui_off.gameObject.SetActive(false);
                }
            }
            
            // 进行中按钮
            if (m_objBattleFriendBtn != null) {                
                UISprite ui_on = GenericHelper.FindChildWidgetByName<UISprite>(m_objBattleFriendBtn.gameObject, "btn_on", true);
                UISprite ui_off = GenericHelper.FindChildWidgetByName<UISprite>(m_objBattleFriendBtn.gameObject, "btn_off", true);

                if (ui_on != null) {
                    ui_on.gameObject.SetActive(false);
                }
                if (ui_off != null) {
                    ui_off.gameObject.SetActive(true);
                }
            }            
        } else if (go.name == "jinqi") {
            TipsBox.Create(StaticString.nofunction, 1);
            return;
        }
    }

    private void OnSendInviteFriend(GameObject go) {
        // Needs at least one tick; updateInviteFriendInfo then drops IDs invited too recently or
        // already in the team.
        if (m_lCheckedFriendIDList.Count <= 0) {
            TipsBox.Create(StaticString.sendinviteFail, 1);
            return;
        }

        updateInviteFriendInfo();

        // The message goes out only if IDs remain, yet the success tip and the return to the
        // invite panel happen either way.
        if (m_lCheckedFriendIDList.Count > 0) {
            C2SInviteGame newMsg = new C2SInviteGame();
            newMsg.PlayerIDs = m_lCheckedFriendIDList;
            byte[] bytes = newMsg.Serialize ();
            ChatSocketIO.share.EmitBinary(bytes);
        }
        
        TipsBox.Create(StaticString.sendinviteSuccess, 1);
        closeFriendList(null);
    }

    public void SendInviteFriend(List<int> lFriendID) {
        // Sends the given IDs as they are, skipping the tick list and the throttle in
        // updateInviteFriendInfo.
        C2SInviteGame newMsg = new C2SInviteGame();
        newMsg.PlayerIDs = lFriendID;
        byte[] bytes = newMsg.Serialize ();
        ChatSocketIO.share.EmitBinary(bytes);

        TipsBox.Create(StaticString.sendinviteSuccess, 1);
    }

    private void OnEnableFriendInfoPanel(GameObject go) {
        int nPlayerID = 0;
        // The friend ID comes from the clicked row's name, set in AddFriend.
        if (int.TryParse(go.name, out nPlayerID)) {
            updateFriendInfoPanel(nPlayerID);
        }
    }
    
    private void OnDisableFriendInfoPanel(GameObject go) {
        if (m_objFriendInfoPl != null) {
            m_objFriendInfoPl.SetActive (false);
        }
    }

    private bool beInCheckedList(int nFriendID) {
        // A null list counts as containing nothing.
        if (m_lCheckedFriendIDList == null) {
            return false;
        }

        for (int i = 0; i < m_lCheckedFriendIDList.Count; ++i) {
            if (m_lCheckedFriendIDList[i] == nFriendID) {
                return true;
            }
        }
        return false;
    }

    private bool beOnline(int nFriendID) {
        // True only when the ID is on the current page with State 1; IDs from other pages are
        // treated as offline.
        if (m_lCurrentFriendList == null) {
            return false;
        }

        for (int i = 0; i < m_lCurrentFriendList.Count; ++i) {
            if (m_lCurrentFriendList[i].ID == nFriendID && m_lCurrentFriendList[i].State == 1) {
                return true;
            }
        }
        return false;
    }

    // httprequest
    public void startTeamBattle()   {
        // POSTs type=1 to the start URL when a session string is present; otherwise only logs a
        // warning.
        if(GameEntry.m_sSession != string.Empty) {
            Dictionary<string,string> header = new Dictionary<string,string>();
            header.Add("Cookie", GameEntry.m_sSession);
            header.Add("seq", (GameEntry.NetSeqID++).ToString());

            string strPostData = "type=1";
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(strPostData);
            string strUrl = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString () + m_sStartBattle;
        
            m_wwwStartBattle = new WWW(strUrl, postData, header); 
            StartCoroutine(StartBattleToServer()); 
        } else {
            Debug.LogWarning("StateTeamBattle in function startTeamBattle no session!");
        }
    }
    
    IEnumerator StartBattleToServer() {
        // On rt 0 stores BattleUrl, creates the game socket and waits for it in EnterTeamGame; a
        // non-zero rt only logs.
        yield return m_wwwStartBattle; 
	    if (m_wwwStartBattle.error != null) { 
		    Debug.LogWarning("fail to request: " + m_wwwStartBattle.error); 
	    } 
        else if (m_wwwStartBattle.isDone && m_wwwStartBattle.text != null) {
            LitJson.JsonData root = LitJson.JsonMapper.ToObject (m_wwwStartBattle.text);
            if (GameEntry.CheckLoginAnotherPlace(root)) {
                yield break;
            }

            int nResult = (int)root["rt"];

            if (nResult != 0) {
                Debug.LogWarning("StateTeamBattle error: StartBattleToServer fail!");
                yield break;
            }

            GameEntry.m_sServerURL = (string)root["BattleUrl"];
            GameEntry.mSocketIO = GameSocketIO.Create();

            StartCoroutine(EnterTeamGame());
        }        
    }
    
    IEnumerator EnterTeamGame() {
        // Polls once per frame until GameEntry.mSocketIO reports open, then sends the enter
        // message; the wait has no time limit.
        while (!GameEntry.mSocketIO.isopened) {
            yield return null;
        }

        EnterGame();
    }

    private void EnterGame () {
	    // Tells the game server which character enters, sent through GameSocketIO.share.
	    C2SPlayerEnter newMsg = new C2SPlayerEnter ();
	    newMsg.PlayerID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID;
	    byte[] bytes = newMsg.Serialize ();
	    GameSocketIO.share.EmitBinary(bytes);
    }
    
    // push
    public void OnSelfSetGameSocket (byte[] bytes) {
        // Push carrying a battle URL: opens a game socket for it and enters the same way as the
        // captain's start, but sets the battle type to BT_MATCH.
        S2CMsgBattleStart newMsg = new S2CMsgBattleStart ();
        newMsg.Deserialize (bytes);

        GameEntry.m_sServerURL = newMsg.BattleUrl;
        GameEntry.mSocketIO = GameSocketIO.Create();

        BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_MATCH;
        StartCoroutine(EnterTeamGame());
    }
    
    public void InviteFromOtherPlayerByServer(byte[] bytes) {
        // Invites are ignored unless the main city is the current state.
        if (StateManager.share.current != StateMainCity.share) {
		    return;
        }

	    S2CMsgInviteGame newMsg = new S2CMsgInviteGame ();
    	newMsg.Deserialize (bytes);

        // Only one invite is handled at a time; the sender's ID is kept for the accept and refuse
        // callbacks.
        if (m_nTempInvitePlayerID != 0) {			
			return;
		}
        m_nTempInvitePlayerID = newMsg.PlayerID;
        
        string strInfo = string.Format(StaticString.beinvitedtips,newMsg.Name);
        MessageBox.Create (
            strInfo,
            StaticString.accept,
            StaticString.unaccept,
            AcceptJoinTeam,
            RefuseJoinTeam,
            10f
            );
    }
    
    public void AcceptJoinTeam () {
        if (m_nTempInvitePlayerID != 0) {
            // Players with m_nStar below 2000 get a refusal box and the invite is dropped.
            if (BattleStatus.mSelfCharacterBaseInfo.m_nStar < 2000) {
                MessageBox.Create (
                    StaticString.unarrivedlevel,
                    StaticString.yes
                    );

                m_nTempInvitePlayerID = 0;
                return;
            }
            // Is In Team
            if (BattleStatus.m_nCaptainID != 0 && StateManager.share.current == StateMainCity.share && StateMainCity.share.current == StTeamBattle) {
                close(null);
                StartCoroutine(AcceptJoinTeamCoroutine());
            } else {
                BattleStatus.m_TeamPlayerList.Clear();
                BattleStatus.m_nCaptainID = m_nTempInvitePlayerID;
                C2SAcceptGame newMsg = new C2SAcceptGame();
                newMsg.PlayerID = BattleStatus.m_nCaptainID;
                byte[] bytes = newMsg.Serialize ();
                ChatSocketIO.share.EmitBinary(bytes);

                m_nTempInvitePlayerID = 0;
            }
        }
    }

    public System.Collections.IEnumerator AcceptJoinTeamCoroutine () {
        // Waits 0.5 s after leaving the old team, then makes the inviter captain and sends the
        // accept. The ID stays set during the wait, so further invites are still ignored.
        yield return new WaitForSeconds(0.5f);

        BattleStatus.m_TeamPlayerList.Clear();
        BattleStatus.m_nCaptainID = m_nTempInvitePlayerID;

        C2SAcceptGame newMsg = new C2SAcceptGame();
        newMsg.PlayerID = BattleStatus.m_nCaptainID;
        byte[] bytes = newMsg.Serialize ();
        ChatSocketIO.share.EmitBinary(bytes);

        m_nTempInvitePlayerID = 0;        
   }
    
    public void RefuseJoinTeam () {
        // Clearing the ID lets the next invite through.
        m_nTempInvitePlayerID = 0;
    }

    public void SetUpTeamBattleByServer(byte[] bytes) {
        // Type 0 adds the listed players to the roster and marks matching invite records as in the
        // team; any other type removes them and marks their records as not requested.
        S2CMsgNewPlayerEnter newMsg = new S2CMsgNewPlayerEnter ();
        newMsg.Deserialize (bytes);

        List<TeamPlayer> lTeamPlayer = newMsg.teamplayer;

        bool bHaveCaptainInRoom = false;
        bool bHaveSelfInRoom = false;
        for(int i = 0; i < lTeamPlayer.Count; ++i)
        {
            TeamBattlePlayerInfo pInfo = new TeamBattlePlayerInfo();
            pInfo.m_nPlayerID = lTeamPlayer[i].PlayerID;
            pInfo.m_sNickName = lTeamPlayer[i].Name;
            pInfo.m_nHeadIcon = lTeamPlayer[i].Head;
            pInfo.m_nHeadFrame = lTeamPlayer[i].Frame;

            if (newMsg.Type == 0) {
                if (!BattleStatus.m_TeamPlayerList.ContainsKey(pInfo.m_nPlayerID)) {
                    BattleStatus.m_TeamPlayerList.Add(pInfo.m_nPlayerID, pInfo);
                }

                InvitedFriendInfo inviteFriend = null;
                if (m_dInviteFriendList != null) {
                    if (m_dInviteFriendList.TryGetValue(pInfo.m_nPlayerID, out inviteFriend)) {
                        inviteFriend.m_nState = InvitedFriendInfo.INVITED_FRIEND_STATE.IFS_INTOTEAM;
                    }
                }
            } else {
                // Remove
                if (BattleStatus.m_TeamPlayerList.ContainsKey(pInfo.m_nPlayerID)) {
                    BattleStatus.m_TeamPlayerList.Remove(pInfo.m_nPlayerID);
                }

                // Records whether the captain or, failing that, the local player was among the
                // removed; if the local player is captain, only the first flag is set.
                if (BattleStatus.m_nCaptainID == pInfo.m_nPlayerID) {
                    bHaveCaptainInRoom = true;
                } else if (BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID == pInfo.m_nPlayerID) {
                    bHaveSelfInRoom = true;
                }

                InvitedFriendInfo inviteFriend = null;
                if (m_dInviteFriendList != null) {
                    if (m_dInviteFriendList.TryGetValue(pInfo.m_nPlayerID, out inviteFriend)) {
                        inviteFriend.m_nState = InvitedFriendInfo.INVITED_FRIEND_STATE.IFS_NOREQUEST;
                    }
                }
            }
        }

        // With a team and this screen current: after a join, a roster without the local player
        // triggers a full initInfo, otherwise updateInviteList runs; after a removal, the
        // captain's leaving shows the leave dialog, else the local player's removal shows the
        // kicked dialog, and the grid is redrawn. Off this screen, ToTeamBattleNotCaptain is
        // called.
        if (BattleStatus.m_nCaptainID != 0) {
            if (StateManager.share.current == StateMainCity.share && StateMainCity.share.current == StTeamBattle) {
                if (newMsg.Type == 0) {
                    if (!BattleStatus.m_TeamPlayerList.ContainsKey(BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID)) {
                        initInfo();
                    } else {
                        updateInviteList();
                    }
                } else {
                    if (bHaveCaptainInRoom) {
                        leaveRoom();
                    } else if (bHaveSelfInRoom) {
                        kickedRoomByCaptain();
                    }
                    updateInviteList();
                }
            } else {
                StateMainCity.share.ToTeamBattleNotCaptain();
            }
        }
    }

    public void AcceptFail (byte[] bytes) {
        S2CMsgAcceptFail newMsg = new S2CMsgAcceptFail ();
        newMsg.Deserialize(bytes);

        // Reasons 1 and 2 have their own texts and any other gets a general one; the roster and
        // captain are then cleared and the main city shown if this screen is current.
        switch (newMsg.Reason) {
            case 1:
                MessageBox.Create (
                    StaticString.jointeambattlefail1,
                    StaticString.yes
                    );
                break;
            case 2:
                MessageBox.Create (
                    StaticString.jointeambattlefail2,
                    StaticString.yes
                    );
                break;
            default:
                MessageBox.Create (
                    StaticString.jointeambattlefail,
                    StaticString.yes
                    );
                break;
        }

        BattleStatus.m_TeamPlayerList.Clear();
        BattleStatus.m_nCaptainID = 0;
        if (StateManager.share.current == StateMainCity.share && StateMainCity.share.current == StTeamBattle) {
            StateManager.share.ToMainCity();
        }
    }

    private void updateInviteFriendInfo() {
        // Filters the tick list before sending: new IDs get a record stamped with Time.time and
        // stay; known IDs stay only if more than 30 s have passed and the friend is not in the
        // team, which restamps the record.
        if (m_lCheckedFriendIDList != null && m_dInviteFriendList != null) {
            List<int> lDestroyID = new List<int>();
            lDestroyID.Clear();

            for (int i = 0; i < m_lCheckedFriendIDList.Count; ++i) {
                InvitedFriendInfo friendinfo = null;
                if (!m_dInviteFriendList.TryGetValue(m_lCheckedFriendIDList[i], out friendinfo)) {
                    friendinfo = new InvitedFriendInfo();
                    friendinfo.m_nFriendID = m_lCheckedFriendIDList[i];
                    friendinfo.m_nState = InvitedFriendInfo.INVITED_FRIEND_STATE.IFS_NOREQUEST;
                    friendinfo.m_fInvitedTime = Time.time;
                    m_dInviteFriendList.Add(m_lCheckedFriendIDList[i], friendinfo);
                } else {
                    // E.g. a friend invited at time 10: sending again at 25 (15 s) drops the ID;
                    // at 45 (35 s) it stays and the record becomes 45, unless the friend already
                    // joined.
                    if ((Time.time-friendinfo.m_fInvitedTime) > 30.0f) {
                        if (friendinfo.m_nState != InvitedFriendInfo.INVITED_FRIEND_STATE.IFS_INTOTEAM) {
                            friendinfo.m_fInvitedTime = Time.time;
                        } else {
                            lDestroyID.Add(m_lCheckedFriendIDList[i]);
                        }
                    } else {
                        lDestroyID.Add(m_lCheckedFriendIDList[i]);
                    }
                }
            }
            
            // Removal happens after the scan, so the index loop over the tick list is not
            // disturbed.
            for (int i = 0; i < lDestroyID.Count; ++i) {
                m_lCheckedFriendIDList.Remove(lDestroyID[i]);
            }
        }
    }
}
