/*
 * Runs the startup scene state: it builds its UI root, wires the buttons and fills the player
 * panel from BattleStatus.mSelfCharacterBaseInfo. The first button posts a start-battle request to
 * the town server. When the reply succeeds, the coroutine stores the battle server URL and creates
 * the socket; it then waits for the socket to open and, outside team battles, sends the
 * player-enter message. The server's enter replies come back through OnSelfEnter or
 * OnSpectatorEnter, which set the static BattleManager.m_nBattleType and switch to the battle
 * manager.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using LitJson;

public class StateStartup : SceneState
{
    private const string m_sStartBattle = "/game/town/startbattle";

    private WWW m_wwwStartBattle = null;

    /// <summary>
    /// Set by Awake, so share returns the most recently awakened instance.
    /// </summary>
    protected static StateStartup mShare = null;
    public static StateStartup share { get { return mShare; } }

    public void ToNull()
    {
        ChangeState(null,true);
    }

    void ToState()
    {
        ChangeState(null,true);
    }

    protected void AddStates()
    {
        ToState();
    }

    protected virtual void Awake()
    {
        mShare = this;

        AddStates();
    }

    /// <summary>
    /// OnEnter clears this and also calls Init directly. The first OnUpdate then calls Init a
    /// second time and sets the flag, so Init runs twice per entry and not again until the next
    /// OnEnter.
    /// </summary>
    bool IsInited;

    public override void OnEnter()
    {
        CreateUI();
        IsInited = false;
        Init();

        // Lighting is set after the UI is built: flat ambient mode with zero intensity.
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
        RenderSettings.ambientIntensity = 0;
    }

    public override void OnUpdate()
    {
        // Forwards the update to the active sub-state, if any, before the one-time Init check
        // below.
        if (current != null)
        {
            current.OnUpdate();
        }

        if (!IsInited)
        {
            Init();
            IsInited = true;
        }
    }

    void CreateUI()
    {
        CreateUIRoot("ui_scene_startup");        
    }

    /// <summary>
    /// Sends the player-enter request as one binary message: the own character ID goes into a
    /// C2SPlayerEnter, which is serialized and emitted on GameSocketIO.share.
    /// </summary>
    void QuestEnterGame()
    {
        ProtoLib.C2SPlayerEnter v1 = new ProtoLib.C2SPlayerEnter();
        v1.PlayerID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID;

        byte[] btTmpDate = v1.Serialize();
        GameSocketIO.share.EmitBinary(btTmpDate);
    }

    /// <summary>
    /// Sends the same request as startBattle but for item battles. The battle type is set before
    /// the session check, so it changes even when no request is sent. FromItemGame is set as soon
    /// as the request starts, before any reply.
    /// </summary>
    public void startItemBattle(GameObject obj)
    {
        BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_ITEM;
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            // NetSeqID is read and then incremented, so each request carries a new sequence
            // number.
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            // The post body is the battle type's integer value, in the form type=N.
            string sInfo = "type=" + ((int)BattleManager.m_nBattleType).ToString();

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sInfo);

            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sStartBattle;

            // StartBattleToServer reads this field after it yields, so the field must hold the
            // request before the coroutine starts.
            m_wwwStartBattle = new WWW(url, bytes, headers);
            StartCoroutine(StartBattleToServer());
            StateMainCity.FromItemGame = true;
        }
        else
        {
            Debug.LogWarning("StateStartup in function startBattle no session!");
        }
    }

    /// <summary>
    /// Starts a person battle through the same start-battle request; without a session it only logs
    /// a warning.
    /// </summary>
    public void startBattle(GameObject obj)
    {
        BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_PERSON;
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            string sInfo = "type=" + ((int)BattleManager.m_nBattleType).ToString();

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sInfo);

            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sStartBattle;

            m_wwwStartBattle = new WWW(url, bytes, headers);
            StartCoroutine(StartBattleToServer());
        }
        else
        {
            Debug.LogWarning("StateStartup in function startBattle no session!");
        }
    }

    /// <summary>
    /// Waits for the start-battle reply and logs a transport error. Otherwise it parses the JSON,
    /// stops if the account is logged in elsewhere, and logs a non-zero rt. On rt 0 it stores the
    /// battle server URL, creates a socket and picks the entry coroutine by the battle type set
    /// before the request.
    /// </summary>
    IEnumerator StartBattleToServer()
    {
        yield return m_wwwStartBattle;
        if (m_wwwStartBattle.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwStartBattle.error);
        }
        else if (m_wwwStartBattle.isDone)
        {
            if (m_wwwStartBattle.text != null)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwStartBattle.text);
                if (GameEntry.CheckLoginAnotherPlace(jd) == true)
                    yield break;

                int nResult = (int)jd["rt"];
                if (nResult != 0)
                {
                    Debug.LogWarning("StateStartup error: StartBattleToServer fail!");
                }
                else
                {
					GameEntry.m_sServerURL = (string)jd["BattleUrl"];
					Debug.LogWarning ("m_sServerURL=" + GameEntry.m_sServerURL);
                    GameEntry.mSocketIO = GameSocketIO.Create();

                    // Only BT_TEAM takes the team path; item and person battles both go through
                    // EnterPersonGame.
                    if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_TEAM)
                    {
                        StartCoroutine(EnterTeamGame());
                    }
                    else
                    {
                        StartCoroutine(EnterPersonGame());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Polls once per frame, with no time limit, until the new socket reports open, then sends the
    /// enter request.
    /// </summary>
    IEnumerator EnterPersonGame()
    {
        while (!GameEntry.mSocketIO.isopened)
        {
            yield return null;
        }

        QuestEnterGame();
    }

    /// <summary>
    /// Waits for the socket to open like EnterPersonGame but sends nothing afterwards.
    /// </summary>
    IEnumerator EnterTeamGame()
    {
        while (!GameEntry.mSocketIO.isopened)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Wires the three numbered buttons and the return button by child name, then fills the player
    /// panel. Only button_1 starts anything; button_2 and button_3 have empty handlers.
    /// </summary>
    void Init()
    {
        GameObject btn1 = GenericHelper.FindChildByName(mUIRoot, "button_1", true);
        GenericHelper.NGUIOnClickSound(btn1, OnBtn1, "sound_001");
        GameObject btn2 = GenericHelper.FindChildByName(mUIRoot, "button_2", true);
        GenericHelper.NGUIOnClickSound(btn2, OnBtn2, "sound_001");
        GameObject btn3 = GenericHelper.FindChildByName(mUIRoot, "button_3", true);
        GenericHelper.NGUIOnClickSound(btn3, OnBtn3, "sound_001");
        
        GameObject btn_return = GenericHelper.FindChildByName(mUIRoot, "ButtonReturn", true);
        GenericHelper.NGUIOnClickSound(btn_return, ReturnToMainCity, "sound_001");

        SetUiInfo();
    }

    /// <summary>
    /// Each label is written only when its lookup found it, so a missing widget leaves that field
    /// unchanged.
    /// </summary>
    private void SetUiInfo()
    {
        GameObject goBaseInfo = GenericHelper.FindChildByName(mUIRoot, "player_kuan", true);
        UILabel tLBInfo = GenericHelper.FindChildWidgetByName<UILabel>(goBaseInfo, "name", true);
        if (tLBInfo)
        {
            tLBInfo.text = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;
        }

        tLBInfo = GenericHelper.FindChildWidgetByName<UILabel>(goBaseInfo, "grade", true);
        if (tLBInfo)
        {
            string starName = StateRoleInfo.ConfigInfo.GetGradeName(BattleStatus.mSelfCharacterBaseInfo.m_nStar);
            int needStarNum = StateRoleInfo.ConfigInfo.GetNeedStarNum(starName);
            // With 5 stars and a grade that needs 10, this shows the grade name followed by 5/10.
            tLBInfo.text = "段位   " + starName + "   " + BattleStatus.mSelfCharacterBaseInfo.m_nStar.ToString() + "/" + needStarNum.ToString();
        }

        GameObject goRewardInfo = GenericHelper.FindChildByName(mUIRoot, "jianbei", true);
        tLBInfo = GenericHelper.FindChildWidgetByName<UILabel>(goRewardInfo, "Label", true);
        if (tLBInfo)
        {
            // This reward label shows the star count, the same number as in the grade line.
            tLBInfo.text = BattleStatus.mSelfCharacterBaseInfo.m_nStar.ToString();
        }

        goRewardInfo = GenericHelper.FindChildByName(mUIRoot, "gold", true);
        tLBInfo = GenericHelper.FindChildWidgetByName<UILabel>(goRewardInfo, "Label", true);
        if (tLBInfo)
        {
            tLBInfo.text = BattleStatus.mSelfCharacterBaseInfo.m_nCoin.ToString();
        }

        goRewardInfo = GenericHelper.FindChildByName(mUIRoot, "diamond", true);
        tLBInfo = GenericHelper.FindChildWidgetByName<UILabel>(goRewardInfo, "Label", true);
        if (tLBInfo)
        {
            tLBInfo.text = BattleStatus.mSelfCharacterBaseInfo.m_nDiamond.ToString();
        }

        GameObject goHeadIcon = GenericHelper.FindChildByName(mUIRoot, "HeadInfo", true);
        UISprite tUIInfo = GenericHelper.FindChildWidgetByName<UISprite>(goHeadIcon, "HeadIcon", true);
        if (tUIInfo)
        {
            tUIInfo.spriteName = StateRoleInfo.ConfigInfo.GetHeadIconName(BattleStatus.mSelfCharacterBaseInfo.m_nIconID);
        }
        tUIInfo = GenericHelper.FindChildWidgetByName<UISprite>(goHeadIcon, "HeadFrameIcon", true);
        if (tUIInfo)
        {
            tUIInfo.spriteName = StateRoleInfo.ConfigInfo.GetFrameIconName(BattleStatus.mSelfCharacterBaseInfo.m_nBorderID);
        }
    }

    /// <summary>
    /// Handles the server's enter-game reply. It keeps the decoded message for the battle manager
    /// and maps Type 0 to 4 onto person, team, item, rank and match battles; any other Type leaves
    /// the previous battle type in place. The team list and captain ID are cleared only after the
    /// switch to the battle manager is requested.
    /// </summary>
    public void OnSelfEnter(byte[] bytes)
    {        
        ProtoLib.S2CMsgEnterGameRtn v1 = new ProtoLib.S2CMsgEnterGameRtn();
        v1.Deserialize(bytes);

        BattleManager.mEnterGameData = v1;
        if (v1.Type == 0)
        {
            BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_PERSON;
        }
        else if (v1.Type == 1)
        {
            BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_TEAM;
            Debug.Log("----------------------->进入组队战了");
        }
        else if (v1.Type == 2)
        {
                BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_ITEM;
                // Item battles entered this way also mark FromItemGame, as startItemBattle does.
                StateMainCity.FromItemGame = true;
        }
        else if (v1.Type == 3)
        {
            BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_RANK;
        }
        else if (v1.Type == 4)
        {
            BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_MATCH;
        }

        StateManager.share.ToBattleManager();

        BattleStatus.m_TeamPlayerList.Clear();
        BattleStatus.m_nCaptainID = 0;
    }

    /// <summary>
    /// Handles a spectator entry: keeps the decoded reply, sets the spectator battle type and
    /// switches to the battle manager. Unlike OnSelfEnter, it leaves the team list and captain ID
    /// as they are.
    /// </summary>
    public void OnSpectatorEnter(byte[] bytes)
    {

        ProtoLib.S2CMsgSpectatorEnterRtn v1 = new ProtoLib.S2CMsgSpectatorEnterRtn();
        v1.Deserialize(bytes);

        BattleManager.mSpectatorEnterGameData = v1;
        BattleManager.m_nBattleType = BattleManager.BATTLE_TYPE.BT_SPCTATOR;

        StateManager.share.ToBattleManager();
    }

    void OnBtn1(GameObject go)
    {
        startBattle(go);
    }

    void OnBtn2(GameObject go)
    {
    }

    void OnBtn3(GameObject go)
    {
    }

    /// <summary>
    /// Ignores the clicked object and asks the state manager for the main city.
    /// </summary>
    void ReturnToMainCity(GameObject go)
    {
        StateManager.share.ToMainCity();
    }

    void EnterTeamBattleSetUp()
    {
    }
}
