/*
 * Drives the login scene: it checks the client version with the login server and logs in, either
 * through the channel SDK or through a name and password form. It then uses the returned town
 * server address to fetch the player's character, or to create one. OnEnter either starts login at
 * once or, when a chat socket already exists, runs a small state machine in OnUpdate that tears
 * that socket down before StartLogin. StartLogin builds the UI and calls checkVersionInfo; the
 * login reply chains LoginToServer, then GetCharacterInfoToServer or CreateCharacterInfoToServer,
 * then sendBindToServer and GetChatListToServer as coroutines. Results go into shared static state
 * on GameEntry and BattleStatus. The scene ends by switching StateManager to the tutorial or the
 * main city, or by reconnecting a game socket first when the character has a battle URL.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class StateLogin : SceneState
{
    /// <summary>
    /// Set by the last instance to run Awake; LoginToServer and CreateCharacterInfoToServer reach
    /// IsLogin and callback through it rather than through this.
    /// </summary>
    protected static StateLogin mShare = null;

    private const string m_sGetVerUrl = "/login/getversion";
    private const string m_sLoginUrl = "/login/login";
    private const string m_sGetChrUrl = "/game/startgame/getmyplayers";
    private const string m_sCreateChrUrl = "/game/startgame/newplayer";
    private const string m_getChatListUrl = "/game/friend/getchatlist";
    /// <summary>
    /// Absolute endpoint used as is by loginSccessSendIp, at most once per instance.
    /// </summary>
    private const string m_sendloginIP = "https://loginlog.example/tool/loginLog";

    /// <summary>
    /// Number of saved account slots, name0 to name9, in PlayerPrefs. The session cookie parsers in
    /// GetCharacterInfoToServer also use its value 10 as the suffix length they compare, which
    /// matches the ten characters of "JSESSIONID".
    /// </summary>
    private const int m_nSaveAccountMaxNum = 10;

    /// <summary>
    /// Each request field holds the in-flight WWW so its coroutine can yield on it and then read
    /// error, text and response headers.
    /// </summary>
    private WWW m_wwwGetVersion;
    private WWW m_wwwLogin;
    /// <summary>
    /// The instance actually awaited is taken from HttpHandler.instance.currentWWW at the top of
    /// GetCharacterInfoToServer.
    /// </summary>
    public WWW m_wwwGetCharacter;    
    private WWW m_wwwCreateCharacter;
    private WWWForm m_wwwForm;
    private WWW m_wwwGetChatList;   
    private WWW m_wwwLogingoodSendIP;
   
    /// <summary>
    /// Set from the form in login or from the userid pair in LoginFromSdk; used as the saved
    /// account name and the analytics account name.
    /// </summary>
    private string m_sUserName = string.Empty;
    private string m_sPassWord = string.Empty;
    private string m_sResult = string.Empty;
    /// <summary>
    /// Only the value part of the session cookie, after '=', which sendBindToServer puts in the
    /// bind message.
    /// </summary>
    private string m_sSessionInfo = string.Empty;

    /// <summary>
    /// When true, UpdateAccountInfo stores the password under a PlayerPrefs key equal to the
    /// account name.
    /// </summary>
    private bool m_bRememberPwd = true;

    private GameObject m_objNamePanel;
    private GameObject m_objPwPanel;
    private UILabel m_uiNameInput;
    private UILabel m_uiPwInput;
    private GameObject m_objLoginBtn;
    private GameObject m_objRegisterBtn;
    private UIPopupList m_uiPoplist;

    /// <summary>
    /// Gate for login(); StartLogin clears it and checkVersionSuccess sets it, so a form login
    /// before the version check is ignored.
    /// </summary>
    private bool m_bCheckLoginOK;
    /// <summary>
    /// Static, so it keeps its value across scene re-entries; when true, checkVersionInfo skips the
    /// request and succeeds at once.
    /// </summary>
    private static bool m_bVersionCheck;

    /// <summary>
    /// Makes loginSccessSendIp fire at most once per instance.
    /// </summary>
    private bool m_sendsdkIP;

    /// <summary>
    /// Set when the enter button starts a login and cleared by LoginToServer once a response or
    /// error arrives; while set, further presses only show a tip.
    /// </summary>
    public bool IsLogin;
    private bool IsEnter;

    /// <summary>
    /// Taken from the StateManager's GameObject in CreateUI_QuickSDK. login() is called on the
    /// enter button, enterGame after a successful login, and createRole after a new character.
    /// </summary>
    public  EventCallback callback;
	/// <summary>
	/// Long-lived "logging in" tip opened by LoginFromQuickSdk and closed by LoginToServer on
	/// either outcome.
	/// </summary>
	private TipsBox loginBox;

    /// <summary>
    /// Steps of the chat socket reset driven by OnUpdate; the wait states do nothing until a
    /// coroutine moves the state on.
    /// </summary>
    public enum LoginState
    {
        none,
        DistroySocket,//断开连接
        DistroySocket_wait,
        DistroySocketOk,

        CreateSocket,//创建连接
        CreateSocket_wait,
        CreateSocketOk,



        StartLogin,//开始登录
    }


    /// <summary>
    /// Static and true until the first successful version check, which then presses the enter
    /// button automatically once per process.
    /// </summary>
    public static bool isfirst = true;

    public static StateLogin share { get { return mShare; } }

    protected virtual void Awake()
    {
        mShare = this;
    }

    /// <summary>
    /// Without a chat socket, login starts at once. Otherwise the existing socket is torn down
    /// first through the DistroySocket state, so StartLogin runs on a later frame.
    /// </summary>
    public override void OnEnter()
    {
        if (GameEntry.mChatSocketIO == null)
        {
            StartLogin();
        }
        else
        {
            mLoginState = LoginState.DistroySocket;
        }
    }


    /// <summary>
    /// Starts at StartLogin, which has no case in OnUpdate, so the machine stays idle unless
    /// OnEnter sets DistroySocket.
    /// </summary>
    LoginState mLoginState = LoginState.StartLogin;

    /// <summary>
    /// Forwards the frame to the current sub-state, advances the socket reset by at most one step,
    /// then polls the back key.
    /// </summary>
    public override void OnUpdate()
    {
        if (current != null)
        {
            current.OnUpdate();
        }

        switch (mLoginState)
        {
            // Moves to the wait state before starting teardown so the next frame does not start it
            // a second time; DestroySocketImp leaves the wait state.
            case LoginState.DistroySocket:
                mLoginState = LoginState.DistroySocket_wait;
                DestroySocket();
                break;

            // CreateSocket likewise parks in CreateSocket_wait until CreateSocketImp reports the
            // socket open.
            case LoginState.DistroySocketOk:
                mLoginState = LoginState.CreateSocket_wait;
                CreateSocket();
                break;

            // Reached once DestroySocketImp or CreateSocketImp sets CreateSocketOk. The state goes
            // back to the idle StartLogin value first, so StartLogin runs only once per reset.
            case LoginState.CreateSocketOk:
                mLoginState = LoginState.StartLogin;
                StartLogin();
                break;
        }

        FunctionUpdate();
    }

    /// <summary>
    /// On Android the back key calls the channel SDK exit in both branches; only the log line
    /// differs, depending on whether the channel shows its own exit dialog.
    /// </summary>
    private void FunctionUpdate()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (quicksdk.QuickSDK.getInstance().isChannelHasExitDialog())
                {
                    //渠道有退出框
                    quicksdk.QuickSDK.getInstance().exit();
                    Debug.Log("QuickSDK isChannelHasExitDialog");
                }
                else
                {
                    //渠道无退出框
                    quicksdk.QuickSDK.getInstance().exit();
                    Debug.Log("QuickSDK isNotChannelHasExitDialog");
                }
            }
        }
    }

    bool isPaused = false;
    void OnApplicationPause()
    {
        isPaused = true;
        Debug.LogWarning("OnApplicationPause");
    }

    void OnApplicationFocus()
    {
        Debug.LogWarning("OnApplicationFocus");

        isPaused = false;
    }

    /// <summary>
    /// Resets the login gate, builds the SDK login UI and starts the version check, whose first
    /// success also triggers the enter button.
    /// </summary>
    void StartLogin()
    {
        Debug.LogWarning("StateLogin start!");

        AudioManager.AudioMgr.PlayAudio("bgm_001", true, string.Empty);

        // Cleared so that login() rejects form submissions until this round of the version check
        // succeeds.
        m_bCheckLoginOK = false;
        
        CreateUI_QuickSDK();
        checkVersionInfo();
    }

    /// <summary>
    /// Loads the login prefab, hides the form panel and shows the SDK panel with its enter button,
    /// then fetches the callback component that starts SDK login.
    /// </summary>
    void CreateUI_QuickSDK()
    {
        CreateUIRoot("ui_login");

        GameObject Panel_ML = GenericHelper.FindChildByName(mUIRoot, "Panel_ML", true);
        Panel_ML.SetActive(false);

        GameObject Panel_Quarolio = GenericHelper.FindChildByName(mUIRoot, "Panel_quarolio", true);
        Panel_Quarolio.SetActive(true);

        UILabel ver = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "Version", false);
        // Shows the configured client version, the same string getVersionFromServer compares
        // against the server's version.
        ver.text = ConfigInfoManager.CfgInfoMgr.m_GameSetting.VersionNumber;

        UITexture copyright = GenericHelper.FindChildWidgetByName<UITexture>(mUIRoot, "copyright", false);
        

        GameObject btn_enter = GenericHelper.FindChildByName(Panel_Quarolio, "btn_enter", true);
        GenericHelper.NGUIOnClickSound(btn_enter, OnBtnEnter_QuickSDK, "sound_001");

        callback = StateManager.share.gameObject.transform.GetComponent<EventCallback>();
        IsEnter = false;

    }

    /// <summary>
    /// go may be null when checkVersionSuccess presses the button in code. IsLogin is set before
    /// callback.login() so repeated presses are caught by the first check.
    /// </summary>
    void OnBtnEnter_QuickSDK(GameObject go)
    {
        
        Debug.Log("isLogin => "+IsLogin);
        Debug.Log("isEnter => " + IsEnter);
        Debug.Log("callback => " + callback);

        // IsLogin stays true until LoginToServer handles the reply, so a second press in that time
        // only shows a tip.
        if (IsLogin)
        {
            TipsBox.Create(StaticString.hadloginsdk, 1f);
            return;
        }

        if (IsEnter)
        {
            return;
        }
        IsLogin = true;

        if (callback != null)
            callback.login();

    }

    /// <summary>
    /// Posts the SDK parameter string as the raw UTF-8 request body, with no form encoding, to the
    /// same login URL that login() uses.
    /// </summary>
    public void LoginFromQuickSdk(string sParams)
    {
        byte[] tmp = System.Text.Encoding.UTF8.GetBytes(sParams);

        string sServerIP = "http://" + ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerIP + ":" +
            ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerPort.ToString() + m_sLoginUrl;
        Debug.LogWarning("sServerIP1: "+ sServerIP);
        m_wwwLogin = new WWW(sServerIP, tmp);
        StartCoroutine(LoginToServer());

        string strNetIng = StaticString.logining;
        // Lifetime of 99999 seconds keeps the tip up until LoginToServer closes it when the
        // request finishes.
        loginBox = TipsBox.Create(strNetIng, 99999f);
    }

    /// <summary>
    /// Parses an "a=b&amp;c=d" string; empty pieces, pairs with fewer than two parts and unknown
    /// keys are skipped, and a later pair overwrites an earlier one. Example:
    /// "userid=42&amp;type=obbelor&amp;level=银卡" sets the user name to "42", marks the user, and
    /// sets the type to 2.
    /// </summary>
    public void LoginFromSdk(string sParams)
    {
        if (sParams != null && sParams != string.Empty)
        {
            string[] tmps = sParams.Split('&');

            for (int i = 0; i < tmps.Length; ++i)
            {
                if (tmps[i] == null || tmps[i] == string.Empty)
                    continue;

                string[] sKeyValue = tmps[i].Split('=');

                // A userid of "0" is ignored, which leaves any earlier name in place.
                if (sKeyValue != null && sKeyValue.Length >= 2 && sKeyValue[0] == "userid" && sKeyValue[1] != "0")
                {
                    m_sUserName = sKeyValue[1];
                }
                else if (sKeyValue != null && sKeyValue.Length >= 2 && sKeyValue[0] == "type" && sKeyValue[1] == "obbelor")
                {
                    BattleStatus.isObbelorUser = true;
                }
                else if (sKeyValue != null && sKeyValue.Length >= 2 && sKeyValue[0] == "level")
                {
                    // Three level labels map to 1, 2 and 3; any other label leaves ObbelorUserType
                    // unchanged.
                    if (sKeyValue[1] == "普卡")
                    {
                        BattleStatus.ObbelorUserType = 1;
                    }
                    else if (sKeyValue[1] == "银卡")
                    {
                        BattleStatus.ObbelorUserType = 2;
                    }
                    else if (sKeyValue[1] == "金卡")
                    {
                        BattleStatus.ObbelorUserType = 3;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Reports the user and character id; the flag is set right after the request starts, so a
    /// failed report is not sent again.
    /// </summary>
    public void loginSccessSendIp(string userid, string playerid)
    {
        if (m_sendsdkIP)
            return;

        WWWForm wwwform = new WWWForm();
        wwwform.AddField("userid", userid);
        wwwform.AddField("playerid", playerid);

        m_wwwLogingoodSendIP = new WWW(m_sendloginIP, wwwform);
        StartCoroutine(SendIPCallBack());

        m_sendsdkIP = true;
    }

    /// <summary>
    /// Only logs the outcome; an error does not reset m_sendsdkIP.
    /// </summary>
    private IEnumerator SendIPCallBack()
    {
        yield return m_wwwLogingoodSendIP;
        if (m_wwwLogingoodSendIP.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwLogingoodSendIP.error);
        }
        else if (m_wwwLogingoodSendIP.isDone)
        {
            if (m_wwwLogingoodSendIP.text != null)
            {
                Debug.LogWarning("loginsdksendip =" + m_wwwLogingoodSendIP.text);
            }
        }
    }

    /// <summary>
    /// Calls the base first, then unloads loaded resources and all asset bundles and removes the
    /// state's child objects.
    /// </summary>
    public override void OnLeave()
    {
        Debug.LogWarning("StateLogin over!");
        base.OnLeave();

        ResManager.UnloadAllAssets();
        AssetBundleManager.Get().UnloadAll();

        RemoveChildren();
    }

    /// <summary>
    /// Builds the name and password form variant of the login UI and wires the saved-account popup,
    /// so that picking an entry fills both inputs through setAccountInfo.
    /// </summary>
    void CreateUI()
    {
        CreateUIRoot("ui_login");

        m_objNamePanel = GenericHelper.FindChildByName(mUIRoot, "name", false);
        m_objPwPanel = GenericHelper.FindChildByName(mUIRoot, "password", false);
        m_uiNameInput = GenericHelper.FindChildWidgetByName<UILabel>(m_objNamePanel, "name_input", false);
        m_uiPwInput = GenericHelper.FindChildWidgetByName<UILabel>(m_objPwPanel, "password_input", false);

        m_objLoginBtn = GenericHelper.FindChildByName(mUIRoot, "btn_denglu", false);
        m_objRegisterBtn = GenericHelper.FindChildByName(mUIRoot, "btn_zhuce", false);

        UILabel ver = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "Version", false);
        ver.text = ConfigInfoManager.CfgInfoMgr.m_GameSetting.VersionNumber;


        m_uiPoplist = GenericHelper.FindChildByName(mUIRoot, "BtnPopList", true).GetComponent<UIPopupList>();
        EventDelegate.Add(m_uiPoplist.onChange, setAccountInfo);

        UISprite poplistbtn = GenericHelper.FindChildWidgetByName<UISprite>(mUIRoot, "BtnPopList", true);
        poplistbtn.SetGrey();
    }

    /// <summary>
    /// Ignored until the version check succeeds; sends name, password and client version as form
    /// fields to the login URL, and LoginToServer handles the reply.
    /// </summary>
    void login(GameObject go)
    {
        if (!m_bCheckLoginOK) return;

        // The values come from the UIInput components on the input label objects, not from the
        // labels' text.
        m_sUserName = m_uiNameInput.GetComponent<UIInput>().value;
        m_sPassWord = m_uiPwInput.GetComponent<UIInput>().value;

        m_wwwForm = new WWWForm();
        m_wwwForm.AddField("na", m_sUserName);
        m_wwwForm.AddField("pwd", m_sPassWord);
        m_wwwForm.AddField("version", ConfigInfoManager.CfgInfoMgr.m_GameSetting.VersionNumber);

        string sServerIP = "http://" + ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerIP + ":" +
            ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerPort.ToString() + m_sLoginUrl;
        Debug.LogWarning("sServerIP: "+ sServerIP);
        m_wwwLogin = new WWW(sServerIP, m_wwwForm);
        StartCoroutine(LoginToServer());
    }

    void register(GameObject go)
    {

        StateManager.share.ToRegister();
    }

    /// <summary>
    /// Waits for the login request, closes the progress tip and clears IsLogin. When rt is 0 it
    /// stores the town server address, server time and ports, saves the account, opens the chat
    /// socket and requests the character list with the session token cookie.
    /// </summary>
    IEnumerator LoginToServer()
    {
        yield return m_wwwLogin;
        if (m_wwwLogin.error != null)
        {
			// The tip is closed on both outcomes, so it never stays up for its long lifetime.
			if(loginBox!=null)
			{
				loginBox.CloseTips ();
				loginBox = null;
			}

            Debug.LogWarning("fail to request: " + m_wwwLogin.error);
            MessageBox.Create(StaticString.loginfail, StaticString.yes);
            // Clearing IsLogin lets the enter button be pressed again after a failure.
            share.IsLogin = false;
        }
        else if (m_wwwLogin.isDone)
        {
			if(loginBox!=null)
			{
				loginBox.CloseTips ();
				loginBox = null;
			}
			
            if (m_wwwLogin.text != null)
            {
				share.IsLogin = false;
                Debug.LogWarning("m_wwwLogin.text = "+ m_wwwLogin.text);

                // level is the only field checked with ContainsKey; rt, uid, err and time are read
                // directly.
                JsonData jd = JsonMapper.ToObject(m_wwwLogin.text);
                int nResult = (int)jd["rt"];
                //服务器返回uid
                int nUID = (int)jd["uid"];
                string sError = (string)jd["err"];
                long lTime = (long)jd["time"];

                // The server time is milliseconds since the epoch. The local date it converts to
                // switches seasonal main-city flags on inside hard-coded day ranges; outside those
                // ranges the flags are left as they were.
                DateTime times = ConvertLongDateTime(lTime);
                if (times.Year == 2016)
                {
                    if (times.Month == 12)
                    {
                        if (times.Day >= 23 && times.Day <= 26)
                            GameEntry.bUseChristmasMainCity = true;
                    }
                }
                else if (times.Year == 2017)
                {
                    if (times.Month == 1)
                    {
                        if (times.Day >= 26 && times.Day <= 31)
                            GameEntry.bUseSpringFestMainCity = true;
                    }
                    else if (times.Month == 2)
                    {
                        if (times.Day >= 1 && times.Day <= 11)
                            GameEntry.bUseSpringFestMainCity = true;
                    }
                    else if(times.Month == 8)
                    {
                        if(times.Day >= 16 && times.Day <= 31)
                        {
                            GameEntry.bUse20 = true;
                        }
                    }
                }

                int nLevel = 0;
                if (jd.ContainsKey("level"))
                {
                    nLevel = (int)jd["level"];
                    
                }
                Debug.Log("level " + nLevel);
                // A reply without level gives 0 as the account type.
                BattleStatus.mSelfCharacterBaseInfo.m_type = (CharacterBaseInfoType)nLevel;
                // rt 1 shows the generic login failure and any other nonzero rt shows the server's
                // err text. Either way the coroutine stops before any server state is stored.
                if (nResult != 0)
                {
                    m_sResult = sError;
                    if (nResult == 1)
                    { MessageBox.Create(StaticString.loginfail, StaticString.yes); }
                    else
                    { MessageBox.Create(StaticString.Servererror + sError, StaticString.yes); }
                    yield break;
                }

                GameEntry.m_sTownServerIp = (string)jd["townip"];
                GameEntry.m_nTownServerPort = (int)jd["townport"];
                GameEntry.m_sServerTime = (long)jd["time"];
                // Milliseconds to whole seconds, e.g. 1500999 ms becomes 1500 s.
                BattleStatus.now_server_time = (int)(GameEntry.m_sServerTime / 1000L);

                // Sign-in marks from an earlier session are zeroed until GetCharacterInfoToServer
                // rebuilds the list.
                if (BattleStatus.signDays.Count > 0)
                {
                    for (int k = 0; k < BattleStatus.signDays.Count; k++)
                    {
                        BattleStatus.signDays[k] = 0;
                    }
                }

                int nChatServerPort = (int)jd["townsocketport"];
                GameEntry.m_sCharServerURL = "ws://" + GameEntry.m_sTownServerIp + ":" + nChatServerPort.ToString() + "/client";

                LoadingUI.Create(false, false);

                // The account is saved before any character request, so it is remembered even if
                // the later steps fail.
                UpdateAccountInfo();

                // Created here so that sendBindToServer and CreateGameSocket, which wait for
                // isopened, have a socket to wait on.
                GameEntry.mChatSocketIO = ChatSocketIO.Create();

                Dictionary<string, string> headers = new Dictionary<string, string>();
                string sToken = string.Empty;
                // The token is looked up only when a SET-COOKIE header exists; otherwise the
                // character request goes out with no Cookie or seq header.
                if (m_wwwLogin.responseHeaders.ContainsKey("SET-COOKIE") && m_wwwLogin.responseHeaders.TryGetValue("SET-COOKIE", out sToken))
                {
                    // Splits on ';' and then '='; a name ending in "token" takes the next part, so
                    // "uid_token=abc; Path=/" gives "token=abc". When cookies are joined with
                    // commas, a piece like "Path=/,token=abc" splits into three parts, and the
                    // second branch takes the third part, again "token=abc". If nothing matches,
                    // the Cookie header is empty.
                    string[] arrCookies = sToken.Split(';');

                    string token = string.Empty;
                    for (int i = 0; i < arrCookies.Length; ++i)
                    {
                        string[] tmp = arrCookies[i].Split('=');
                        if (tmp.Length < 2)
                            continue;

                        if (tmp[0].Length >= 5 && tmp[0].Substring(tmp[0].Length - 5) == "token")
                        {
                            token = "token=" + tmp[1];
                            break;
                        }
                        else if(tmp.Length > 2 && tmp[1].Length >= 5 && tmp[1].Substring(tmp[1].Length - 5) == "token")
                        {
                            token = "token=" + tmp[2];
                            break;
                        }
                    }
                    headers.Add("Cookie", token);
                    // NetSeqID is post-incremented, so each request carries its own sequence
                    // number.
                    headers.Add("seq", GameEntry.NetSeqID++.ToString());
                }

                string sGetCharacterServer = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sGetChrUrl;
                Debug.LogWarning("GetCharacterUrl = " + sGetCharacterServer);

                string headstr = string.Empty;
                foreach(string key in headers.Keys)
                {
                    headstr += key + ";";
                }
                Debug.LogWarning("GetCharacterHeaders = " + headstr);

                // HttpHandler sends the request and runs GetCharacterInfoToServer, which reads the
                // live WWW from HttpHandler.instance.currentWWW rather than from the field passed
                // here.
                HttpHandler.instance.Send(m_wwwGetCharacter, sGetCharacterServer, null, headers, GetCharacterInfoToServer());

                TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "Android");
                GameEntry.isTalkingStart = true;
                // The analytics account is keyed by the server uid; its name is set only when one
                // is known from the form or the SDK.
                BattleStatus.m_account = TDGAAccount.SetAccount(nUID.ToString());
                if (BattleStatus.m_account != null)
                {
                    if (m_sUserName != string.Empty)
                        BattleStatus.m_account.SetAccountName(m_sUserName);
                    BattleStatus.m_account.SetAccountType(AccountType.TYPE1);
                    BattleStatus.m_account.SetGameServer("全球");
                }

                // Reached as soon as the character request is out, before its reply arrives.
                share.callback.enterGame();
            }
        }
    }

    /// <summary>
    /// Rebuilds allItemRewardID from PlayerPrefs keys prefixed by m_sConfigPath: a count key, then
    /// one key per index, skipping missing entries and duplicates. With prefix "/Config/7.json" and
    /// count 2 it reads "/Config/7.jsonrewardID0" and "/Config/7.jsonrewardID1".
    /// </summary>
    void ChangeJsonToList()
    {
        BattleStatus.allItemRewardID.Clear();

        int nItemCount = 0;
        string szPath = BattleStatus.m_sConfigPath + "rewardIDCount";
        if(PlayerPrefs.HasKey(szPath))
        {
            nItemCount = PlayerPrefs.GetInt(szPath);
        }

        for (int i = 0; i < nItemCount; i++)
        {
            string szPathSub = string.Format("{0}rewardID{1}", BattleStatus.m_sConfigPath, i);
            if (PlayerPrefs.HasKey(szPathSub))
            {
                int nItemID = PlayerPrefs.GetInt(szPathSub);
                if (!BattleStatus.allItemRewardID.Contains(nItemID))
                {
                    BattleStatus.allItemRewardID.Add(nItemID);
                }
            }
        }
    }

    /// <summary>
    /// Saves the reward lists on quit, under the current m_sConfigPath prefix.
    /// </summary>
    void OnApplicationQuit()
    {
        SaveListToJson();
    }

    //保存奖励列表
    public static void SaveListToJson()
    {
        // Writes each list as a count plus indexed integer keys, the layout ChangeJsonToList reads
        // back; the count bounds the read, so older entries beyond it are not loaded.
        int nItemCount = BattleStatus.allItemRewardID.Count;

        string szPath = BattleStatus.m_sConfigPath + "rewardIDCount";
        PlayerPrefs.SetInt(szPath, nItemCount);
        for (int i = 0; i < nItemCount; i++)
        {
            string szPathSub = string.Format("{0}rewardID{1}", BattleStatus.m_sConfigPath, i);
            PlayerPrefs.SetInt(szPathSub, BattleStatus.allItemRewardID[i]);
        }

        // GradeRewardID uses its own count key and index key names, so the two lists never share
        // keys.
        int nGradeCount = BattleStatus.GradeRewardID.Count;

        string szGradePath = BattleStatus.m_sConfigPath + "GradeRewardIDCount";
        PlayerPrefs.SetInt(szGradePath, nGradeCount);
        for (int i = 0; i < nGradeCount; i++)
        {
            string szPathSub = string.Format("{0}GradeRewardID{1}", BattleStatus.m_sConfigPath, i);
            PlayerPrefs.SetInt(szPathSub, BattleStatus.GradeRewardID[i]);
        }
    }

    /// <summary>
    /// Handles the character list. A nonzero rt shows the raw reply; a null data field starts
    /// character creation; otherwise the first character is loaded into BattleStatus, the chat
    /// socket is bound, tutorial progress is restored and the scene is left.
    /// </summary>
    IEnumerator GetCharacterInfoToServer()
    {
        m_wwwGetCharacter = HttpHandler.instance.currentWWW;
        yield return m_wwwGetCharacter;
        if (m_wwwGetCharacter.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetCharacter.error);
        }
        else if (m_wwwGetCharacter.isDone)
        {
            if (m_wwwGetCharacter.text != null)
            {
                Debug.LogWarning("m_wwwGetCharacter.text: " + m_wwwGetCharacter.text);

                JsonData jd = JsonMapper.ToObject(m_wwwGetCharacter.text);

                // When CheckLoginAnotherPlace returns true, nothing else is done with this reply.
                if (GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;

                int nResult = (int)jd["rt"];
                if (nResult != 0)
                {
                    string sError = (string)jd["err"];
                    m_sResult = sError;

                    // Shows the full response text, not only err.
                    MessageBox.Create(m_wwwGetCharacter.text, StaticString.yes);
                }
                else if (jd["data"] == null)
                {
                    // No character yet: the session cookie is captured and sent with the
                    // new-player request.
                    string sToken = string.Empty;
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    if (m_wwwGetCharacter.responseHeaders.ContainsKey("SET-COOKIE") && m_wwwGetCharacter.responseHeaders.TryGetValue("SET-COOKIE", out sToken))
                    {
                        string[] arrCookies = sToken.Split(';');

                        string JSESSIONID = string.Empty;
                        for (int i = 0; i < arrCookies.Length; ++i)
                        {
                            string[] tmp = arrCookies[i].Split('=');
                            if (tmp.Length < 2)
                                continue;
                            
                            // Same split as the token parser, with a 10-character suffix;
                            // "x_JSESSIONID=v" or "JSESSIONID=v" matches and becomes
                            // "JSESSIONID=v".
                            if (tmp[0].Length >= m_nSaveAccountMaxNum && tmp[0].Substring(tmp[0].Length - m_nSaveAccountMaxNum) == "JSESSIONID")
                            {
                                JSESSIONID = "JSESSIONID=" + tmp[1];
                                break;
                            }
                            else if(tmp.Length > 2 && tmp[1].Length >= m_nSaveAccountMaxNum && tmp[1].Substring(tmp[1].Length - m_nSaveAccountMaxNum) == "JSESSIONID")
                            {
                                JSESSIONID = "JSESSIONID=" + tmp[2];
                                break;
                            }
                        }
                        headers.Add("Cookie", JSESSIONID);
                        headers.Add("seq", GameEntry.NetSeqID++.ToString());
                        GameEntry.m_sSession = JSESSIONID;
                        string[] sSessionInfo = JSESSIONID.Split('=');
                        // m_sSessionInfo keeps only the value for the bind message, while
                        // GameEntry.m_sSession keeps name=value for the Cookie header in
                        // initChatFlag.
                        m_sSessionInfo = sSessionInfo[1];
                    }

                    string sCreateCharacterServer = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sCreateChrUrl;
                    // The body is null, so this is a GET carrying the cookie and seq headers.
                    m_wwwCreateCharacter = new WWW(sCreateCharacterServer, null, headers);
                    StartCoroutine(CreateCharacterInfoToServer());

                    Debug.LogWarning("GetCharacterInfoToServer jd[\"data\"] == null finish");
                }
                else
                {
                    // Existing character: the session is captured as above, but no request headers
                    // are built.
                    string sToken = string.Empty;
                    if (m_wwwGetCharacter.responseHeaders.ContainsKey("SET-COOKIE") && m_wwwGetCharacter.responseHeaders.TryGetValue("SET-COOKIE", out sToken))
                    {
                        string[] arrCookies = sToken.Split(';');

                        string JSESSIONID = string.Empty;
                        for (int i = 0; i < arrCookies.Length; ++i)
                        {
                            string[] tmp = arrCookies[i].Split('=');
                            if (tmp.Length < 2)
                                continue;

                            if (tmp[0].Length >= m_nSaveAccountMaxNum && tmp[0].Substring(tmp[0].Length - m_nSaveAccountMaxNum) == "JSESSIONID")
                            {
                                JSESSIONID = "JSESSIONID=" + tmp[1];
                                break;
                            }
                            else if(tmp.Length > 2 && tmp[1].Length >= m_nSaveAccountMaxNum && tmp[1].Substring(tmp[1].Length - m_nSaveAccountMaxNum) == "JSESSIONID")
                            {
                                JSESSIONID = "JSESSIONID=" + tmp[2];
                                break;
                            }
                        }
                        GameEntry.m_sSession = JSESSIONID;
                        string[] sSessionInfo = JSESSIONID.Split('=');
                        m_sSessionInfo = sSessionInfo[1];
                    }

                    // Only the first entry of data is used below.
                    JsonData[] jDataArray = new JsonData[jd["data"].Count];
                    for (int i = 0; i < jd["data"].Count; i++)
                    {
                        jDataArray[i] = jd["data"][i];
                    }

                    GameEntry.m_sServerPlayerCreateTime = (long)jDataArray[0]["CreateTime"];
                    // 1 base info
                    BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID = (int)jDataArray[0]["pid"];
                    BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName = (string)jDataArray[0]["name"];
                    BattleStatus.mSelfCharacterBaseInfo.m_nIconID = (int)jDataArray[0]["Icon"];
                    BattleStatus.mSelfCharacterBaseInfo.m_nBorderID = (int)jDataArray[0]["Border"];
                    BattleStatus.mSelfCharacterBaseInfo.m_nCoin = (int)jDataArray[0]["Coin"];
                    BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = (int)jDataArray[0]["Diamond"];
                    BattleStatus.mSelfCharacterBaseInfo.m_nStar = (int)jDataArray[0]["Star"];
                    // Sent once the character id is known.
                    loginSccessSendIp(m_sUserName, BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID.ToString());
                    if (jDataArray[0].ContainsKey("SkinID"))
                    {
                        BattleStatus.mSelfCharacterBaseInfo.m_nBattlePetIcon = (int)jDataArray[0]["SkinID"];
                    }

                    // 2 bag item
                    // 2.1 shoping items
                    BattleStatus.GradeRewardID.Clear();
                    // ShopItems keys are item ids; any id whose configured price is 0 is added to
                    // GradeRewardID. The outer loop repeats the same key walk Count times, and the
                    // Contains check keeps the list free of duplicates.
                    JsonData jShopItem = jDataArray[0]["ShopItems"];
                    for (int i = 0; i < jShopItem.Count; ++i)
                    {
                        var it = jShopItem.Keys.GetEnumerator();
                        while (it.MoveNext())
                        {
                            string skey = it.Current;
                            int id = int.Parse(skey);
                            foreach (var item in ConfigInfoManager.CfgInfoMgr.m_ItemInfo.Values)
                            {
                                if (item.Id == id && item.Price == 0 && !BattleStatus.GradeRewardID.Contains(item.Id))
                                {
                                    BattleStatus.GradeRewardID.Add(item.Id);
                                }
                            }
                        }
                    }

                    // 2.2 other items
                    // 2.2.1 sort items
                    JsonData jBagItem = jDataArray[0]["Items"];
                    // Items maps id strings to amounts; ids are collected without duplicates,
                    // sorted ascending and added to the bag in that order.
                    int count1 = jBagItem.Count;
                    List<int> orderKey = new List<int>();
                    for (int i = 0; i < count1; ++i)
                    {
                        var it = jBagItem.Keys.GetEnumerator();
                        while (it.MoveNext())
                        {
                            string skey = it.Current;
                            int id = int.Parse(skey);
                            if (!orderKey.Contains(id))
                            {
                                orderKey.Add(id);
                            }
                        }
                    }

                    // Ascending order, so keys "30", "4" and "12" become 4, 12, 30.
                    orderKey.Sort(
                        delegate(int x, int y)
                        {
                            return x.CompareTo(y);
                        }
                    );

                    // 2.2.2 add to bag
                    foreach (int x in orderKey)
                    {
                        // The amount is read back by the id's decimal string, the same form as the
                        // JSON key; an id already in the bag keeps its existing amount.
                        int amount = (int)jBagItem[x.ToString()];
                        if (!BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.ContainsKey(x))
                        {
                            BattleStatus.mSelfCharacterBaseInfo.m_nBagItem.Add(x, amount);
                        }
                    }

                    // 3 chat ignre list
                    JsonData jChatIgnore = jDataArray[0]["ChatIgnore"];
                    // chatIgnore is appended to without clearing, skipping ids that are already
                    // present.
                    int count = jChatIgnore.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        int id = (int)jChatIgnore[i];

                        if (!BattleStatus.chatIgnore.Contains(id))
                        {
                            BattleStatus.chatIgnore.Add(id);
                        }
                    }

                    // 4 sign
                    int signDays = 0;
                    // SignFlag is a bitmask where bit d marks day d of the current month, and bit
                    // 0 is not read. Example: 6 (binary 110) in a 30-day month gives 30 entries
                    // starting 1, 1, 0.
                    if (jDataArray[0]["SignFlag"] != null)
                    {
                        signDays = (int)jDataArray[0]["SignFlag"];
                    }

                    BattleStatus.signDays.Clear();
                    // One more than the days in the month, so i runs from 1 to the last day.
                    count = System.DateTime.DaysInMonth(System.DateTime.Now.Year, System.DateTime.Now.Month) + 1;
                    for (int i = 1; i < count; i++)
                    {
                        BattleStatus.signDays.Add((signDays >> i) & 1);
                    }

                    // 6.奖励领取标志
                    BattleStatus.ObbelorRewardget[0] = 0;
                    BattleStatus.ObbelorRewardget[1] = 0;
                    BattleStatus.ObbelorRewardget[2] = 0;
                    // 7.服务器端的首次充值标志
                    int serverflag = (int)jDataArray[0]["ServerFlag"];
                    Debug.LogWarning("ServerFlag = " + serverflag);
                    int tem = (serverflag >> 5) & 1;
                    BattleStatus.isFirstBuyDiamond = tem == 1;
                    int tem1 = (serverflag >> 7) & 1;
                    BattleStatus.hasDrawnFirstBuyReward = tem1 == 1;

                    StateMainCity.ShowActivity = true;
                    if ((serverflag & 1) != 0)
                    {
                        BattleStatus.ObbelorRewardget[0] = 1;
                    }
                    if ((serverflag & 2) != 0)
                    {
                        BattleStatus.ObbelorRewardget[1] = 1;
                    }
                    if ((serverflag & 4) != 0)
                    {
                        BattleStatus.ObbelorRewardget[2] = 1;
                    }
                    // 8.每日签到宝箱领取情况
                    int signBox = 0;
                    // Bits 0 to 2 give the three box states; 5 gives 1, 0, 1.
                    if (jDataArray[0]["SignBox"] != null)
                    {
                        signBox = (int)jDataArray[0]["SignBox"];
                    }
                    BattleStatus.signBox.Clear();
                    for (int i = 0; i < 3; i++)
                    {
                        BattleStatus.signBox.Add((signBox >> i) & 1);
                    }
                    
                    //9.设置开关
                    BattleStatus.settingsFlag = (int)jDataArray[0]["ConfigFlag"];
                    int flag = BattleStatus.settingsFlag;

                    // The bind waits for the chat socket opened in LoginToServer.
                    StartCoroutine(sendBindToServer());

                    m_sResult = "success!";
                    int nTutorial = 0;
                    // Tutorial progress is kept in ConfigFlag bits 7 to 29, one per step, and the
                    // step is the index of the first clear bit. Example: bits 7, 8 and 9 set with
                    // bit 10 clear give step 3; if every bit is set, the loop ends at step 22.
                    for (int i = 7; i < 30; ++i)
                    {
                        nTutorial = i - 7;

                        bool bCompleted = ((flag >> i) & 1) == 1;
                        if (!bCompleted)
                        {
                            break;
                        }
                    }
                    TutorialManager.TUTORIAL_STEP nTutorialStep = (TutorialManager.TUTORIAL_STEP)nTutorial;
                    // GM and referee accounts are forced to the second finished value, which sends
                    // them to the else branch below.
                    if (BattleStatus.mSelfCharacterBaseInfo.m_type == CharacterBaseInfoType.GM || 
                        BattleStatus.mSelfCharacterBaseInfo.m_type == CharacterBaseInfoType.Referee)
                    {
                        nTutorialStep = TutorialManager.TUTORIAL_STEP.TS_TUTORL_OVER2;
                    }

                    // && binds tighter than ||, so the manager starts for any unfinished step, or
                    // for the first finished value when the player has at least 50 stars.
                    if (nTutorialStep != TutorialManager.TUTORIAL_STEP.TS_TUTORL_OVER 
                    && nTutorialStep != TutorialManager.TUTORIAL_STEP.TS_TUTORL_OVER2
                    || nTutorialStep == TutorialManager.TUTORIAL_STEP.TS_TUTORL_OVER
                    && BattleStatus.mSelfCharacterBaseInfo.m_nStar >= 50)
                    {
                        if (TutorialManager.TutorialMgr == null)
                        {
                            GameObject objTutoralMgr = new GameObject("TutorialManager");
                            objTutoralMgr.AddComponent<TutorialManager>();
                        }
                        TutorialManager.TutorialMgr.Init(nTutorialStep, true, flag);

                        // When the scan stopped at this step, its bit was clear, so adding
                        // 2^(step+7) sets just that bit; step 5 adds 4096. The new flag is saved
                        // to the server and the manager moves on to TS_18.
                        if (nTutorialStep == TutorialManager.TUTORIAL_STEP.TS_TUTORL_OVER)
                        {
                            int nCompletedStep = (int)nTutorialStep;
                            flag += 1 * (int)Mathf.Pow(2, nCompletedStep + 7);

                            TutorialManager.TutorialMgr.Init(nTutorialStep, true, flag);
                            StartCoroutine(TutorialManager.TutorialMgr.SaveToServer());

                            nTutorialStep = TutorialManager.TUTORIAL_STEP.TS_18;
                            TutorialManager.TutorialMgr.Init(nTutorialStep, true, flag);
                        }
                    }
                    else
                    {
                        // Otherwise tutorials are switched off and any existing manager object is
                        // destroyed.
                        TutorialManager.TutorialOpen = false;
                        if (TutorialManager.TutorialMgr != null)
                        {
                            GameObject.DestroyImmediate(TutorialManager.TutorialMgr.gameObject);
                        }
                    }

                    // A non-empty BattleUrl sends the player back into a game session: the game
                    // socket is connected instead of switching scene here.
                    if (jDataArray[0]["BattleUrl"] != null && (string)jDataArray[0]["BattleUrl"] != string.Empty)
                    {
                        Debug.LogWarning("ToBattleUrl");
                        GameEntry.m_sServerURL = (string)jDataArray[0]["BattleUrl"];

                        StartCoroutine(CreateGameSocket());
                    }
                    else
                    {
                        // Steps below 9 go to the tutorial scene and the rest to the main city.
                        if ((int)nTutorialStep < 9)
                        {
                            Debug.LogWarning("ToTutorial");
                            StateManager.share.ToTutorial();
                        }
                        else
                        {
                            Debug.LogWarning("ToMainCity");
                            StateManager.share.ToMainCity();
                        }
                    }

                    // The reward storage prefix is per character, e.g. id 7 gives
                    // "/Config/7.json"; it is set just before ChangeJsonToList reads with it.
                    BattleStatus.m_sConfigPath = string.Format("/Config/{0}.json", BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID);
                    ChangeJsonToList();
                    Debug.LogWarning("GetCharacterInfoToServer jd[\"data\"] != null finish");
                }
            }
        }
    }

    /// <summary>
    /// Handles the new-character reply. On success it fills the base info when data is present,
    /// binds the chat socket, derives the tutorial step from ConfigFlag and switches scene; on
    /// failure it shows the create-character error.
    /// </summary>
    IEnumerator CreateCharacterInfoToServer()
    {
        yield return m_wwwCreateCharacter;
        if (m_wwwCreateCharacter.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwCreateCharacter.error);
        }
        else if (m_wwwCreateCharacter.isDone)
        {
            if (m_wwwCreateCharacter.text != null)
            {
                Debug.LogWarning("m_wwwCreateCharacter.text: " + m_wwwCreateCharacter.text);

                JsonData jd = JsonMapper.ToObject(m_wwwCreateCharacter.text);

                if (GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;

                int nResult = (int)jd["rt"];
                if (nResult != 0)
                {
                    string sError = (string)jd["err"];
                    m_sResult = sError;

                    MessageBox.Create(StaticString.createcharfaile, StaticString.yes);
                }
                else
                {
                    // Stays 0 when data is null, so every tutorial bit reads clear, the step is 0
                    // and the player goes to the tutorial.
                    int nFlag = 0;
                    if (jd["data"] != null)
                    {
                        JsonData[] jDataArray = new JsonData[jd["data"].Count];
                        for (int i = 0; i < jd["data"].Count; i++)
                        {
                            jDataArray[i] = jd["data"][i];
                        }

                        // 1 base info
                        GameEntry.m_sServerPlayerCreateTime = (long)jDataArray[0]["CreateTime"];
                        BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID = (int)jDataArray[0]["pid"];
                        BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName = (string)jDataArray[0]["name"];
                        BattleStatus.mSelfCharacterBaseInfo.m_nIconID = (int)jDataArray[0]["Icon"];
                        BattleStatus.mSelfCharacterBaseInfo.m_nBorderID = (int)jDataArray[0]["Border"];
                        BattleStatus.mSelfCharacterBaseInfo.m_nCoin = (int)jDataArray[0]["Coin"];
                        BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = (int)jDataArray[0]["Diamond"];
                        BattleStatus.mSelfCharacterBaseInfo.m_nStar = (int)jDataArray[0]["Star"];
                        if (jDataArray[0].ContainsKey("SkinID"))
                        {
                            BattleStatus.mSelfCharacterBaseInfo.m_nBattlePetIcon = (int)jDataArray[0]["SkinID"];
                        }

                        //settings
                        nFlag = (int)jDataArray[0]["ConfigFlag"];

                        // createRole is reported only when character data came back.
                        share.callback.createRole();
                    }

                    StartCoroutine(sendBindToServer());

                    m_sResult = "success!";
                    int nTutorial = 0;
                    for (int i = 7; i < 30; ++i)
                    {
                        nTutorial = i - 7;

                        bool bCompleted = ((nFlag >> i) & 1) == 1;
                        if (!bCompleted)
                        {
                            break;
                        }
                    }
                    TutorialManager.TUTORIAL_STEP nTutorialStep = (TutorialManager.TUTORIAL_STEP)nTutorial;
                    // Unlike the existing-character path, there is no star or account-type
                    // override here.
                    if (nTutorialStep != TutorialManager.TUTORIAL_STEP.TS_TUTORL_OVER 
                    && nTutorialStep != TutorialManager.TUTORIAL_STEP.TS_TUTORL_OVER2)
                    {
                        if (TutorialManager.TutorialMgr == null)
                        {
                            GameObject objTutoralMgr = new GameObject("TutorialManager");
                            objTutoralMgr.AddComponent<TutorialManager>();
                        }
                        TutorialManager.TutorialMgr.Init(nTutorialStep, true, nFlag);
                    }
                    else
                    {
                        TutorialManager.TutorialOpen = false;
                        if (TutorialManager.TutorialMgr != null)
                        {
                            GameObject.DestroyImmediate(TutorialManager.TutorialMgr.gameObject);
                        }
                    }

                    if ((int)nTutorialStep < 9)
                    {
                        Debug.LogWarning("ToTutorial");
                        StateManager.share.ToTutorial();
                    }
                    else
                    {
                        Debug.LogWarning("ToMainCity");
                        StateManager.share.ToMainCity();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 发送绑定信息
    /// </summary>
    /// <returns></returns>
    public IEnumerator sendBindToServer()
    {
        // Polls once per frame until the chat socket is open, then sends the bind with the
        // character id and session value and starts the chat list request.
        while (!GameEntry.mChatSocketIO.isopened)
        {
            yield return null;
        }

        ProtoLib.C2SBind message = new ProtoLib.C2SBind();
        message.PlayerID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID;
        message.Session = m_sSessionInfo;
        byte[] content = message.Serialize();

        ChatSocketIO.share.EmitBinary(content);

        initChatFlag();
    }

    /// <summary>
    /// Requests the chat list only when a session cookie was captured; the request reuses that
    /// cookie and takes the next sequence number.
    /// </summary>
    void initChatFlag()
    {
        //标记所有聊天红点是否亮起
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());

            string sServerIP = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_getChatListUrl;
            m_wwwGetChatList = new WWW(sServerIP, null, headers);
            StartCoroutine(GetChatListToServer());
        }
        else
            Debug.LogWarning("StatePrivateChat no session!");
    }

    /// <summary>
    /// Appends each ChatFlag value to chatFlags and refreshes the red dots when the common state
    /// exists. After any completed request, unless CheckLoginAnotherPlace stops it, it also fetches
    /// the marquee info and runs the voice login.
    /// </summary>
    IEnumerator GetChatListToServer()
    {
        yield return m_wwwGetChatList;
        if (m_wwwGetChatList.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetChatList.error);
        }
        else if (m_wwwGetChatList.isDone)
        {
            if (m_wwwGetChatList.text != null)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetChatList.text);
                if (GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;
                JsonData jBaseInfo = jd["ChatFlag"];

                if (jd == null)
                {
                    Debug.LogWarning("StatePrivateChat error: no charInfo!");
                }
                else
                {
                    int count = jBaseInfo.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        int flag = (int)jBaseInfo[i];
                        // Appended to without clearing the list first.
                        BattleStatus.chatFlags.Add(flag);
                        if (StateCommon.share != null)
                        {
                            StateCommon.share.SetAllRedPot();
                        }
                    }
                }
            }
            HorseRaceLamp.Share.GetSeverInfos();
            YVSpeech.YVLogin();
        }
    }

    /// <summary>
    /// On failure getVersionFromServer calls this again, so the request repeats until a usable
    /// reply arrives or the offline quit prompt appears.
    /// </summary>
    void checkVersionInfo()
    {
        if (!m_bVersionCheck)
        {
            string sServerIP = "http://" + ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerIP + ":" +
                    ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerPort.ToString() + m_sGetVerUrl;
            Debug.LogWarning("sServerIP: " + sServerIP);
            m_wwwGetVersion = new WWW(sServerIP);
            StartCoroutine(getVersionFromServer());
        }
        else
        {
            checkVersionSuccess();
        }
    }
    /// <summary>
    /// update 0 skips the check, and update 1 with a newer server version forces a quit; any other
    /// reply passes. A body without a version key, or a null body, is retried.
    /// </summary>
    IEnumerator getVersionFromServer()
    {
        yield return m_wwwGetVersion;
        if (m_wwwGetVersion.error != null)
        {
            // When the network is reachable, or a message box is already open, the request is
            // retried instead of prompting.
            if (Application.internetReachability == NetworkReachability.NotReachable && !MessageBox.MessageBoxOpen)
            {
                MessageBox.Create(StaticString.networkerror, StaticString.yes, null, Application.Quit);
                yield break;
            }
            Debug.LogWarning("fail to request: " + m_wwwGetVersion.error);
            checkVersionInfo();
        }
        else if (m_wwwGetVersion.isDone)
        {
            if (m_wwwGetVersion.text != null)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetVersion.text);
                if (jd.ContainsKey("version"))
                {
                    string sVersion = (string)jd["version"];
                    int nUpdate = (int)jd["update"];

                    if (nUpdate == 0)
                    {
                        checkVersionSuccess();
                        yield break;
                    }

                    // Example: server "1.2.10" against local "1.2.9" compares 10 with 9 and
                    // returns 1, so update 1 prompts; an equal or older server version passes.
                    if (CompareVersion(sVersion, ConfigInfoManager.CfgInfoMgr.m_GameSetting.VersionNumber) > 0 && nUpdate == 1)
                    {
                        MessageBox.Create(StaticString.havenewversion, StaticString.yes, null, Application.Quit);
                    }
                    else
                    {
                        checkVersionSuccess();
                    }
                    yield break;
                }

                checkVersionInfo();
            }
            else
            {
                checkVersionInfo();
            }
        }
    }

    /// <summary>
    /// Unlocks form login and, on the first success in the process, presses the enter button
    /// automatically.
    /// </summary>
    void checkVersionSuccess()
    {
        m_bCheckLoginOK = true;
        if (isfirst)
        {
            OnBtnEnter_QuickSDK(null);
            isfirst = false;
        }
    }

    /// <summary>
    /// Fills the popup with saved names from slots 0 to 9 and loads the inputs from the popup's
    /// current value, then selects the last used account; setAccountInfo is the onChange handler
    /// registered in CreateUI.
    /// </summary>
    void initAccountInfo()
    {
        if (m_uiPoplist == null) return;

        string sLastName = string.Empty;
        if (PlayerPrefs.GetString("LastLoginAccount") != null && PlayerPrefs.GetString("LastLoginAccount") != string.Empty)
        {
            sLastName = PlayerPrefs.GetString("LastLoginAccount");
        }

        for(int i = 0; i < m_nSaveAccountMaxNum; ++i)
        {
            if (PlayerPrefs.GetString("name" + i.ToString()) != null && PlayerPrefs.GetString("name" + i.ToString()) != string.Empty)
            {
                m_uiPoplist.items.Add(PlayerPrefs.GetString("name" + i.ToString()));
            }
        }

        m_uiNameInput.GetComponent<UIInput>().value = m_uiPoplist.value;
        // Passwords are stored under a key equal to the account name, so a name with no saved
        // password yields PlayerPrefs' default empty string.
        m_uiPwInput.GetComponent<UIInput>().value = PlayerPrefs.GetString(m_uiPoplist.value);

        if (sLastName != string.Empty)
        {
            m_uiPoplist.value = sLastName;
        }
    }

    /// <summary>
    /// Records the last account, then stores the name in the first empty slot. A name already saved
    /// returns early, and when all ten slots hold other names, slot 0 is overwritten.
    /// </summary>
    void UpdateAccountInfo()
    {
        PlayerPrefs.SetString("LastLoginAccount", m_sUserName);

        bool bFull = true;
        // Example: with name0 to name2 holding other names, the new name goes to name3; with all
        // ten holding other names, it goes to name0.
        for (int i = 0; i < m_nSaveAccountMaxNum; ++i)
        {
            if (PlayerPrefs.GetString("name" + i.ToString()) != null && PlayerPrefs.GetString("name" + i.ToString()) != string.Empty)
            {
                if (PlayerPrefs.GetString("name" + i.ToString()) == m_sUserName)
                    return;
            }
            else
            {
                bFull = false;

                PlayerPrefs.SetString("name" + i.ToString(), m_sUserName);
                if(m_bRememberPwd)
                    PlayerPrefs.SetString(m_sUserName, m_sPassWord);
                break;
            }
        }
        if (bFull)
        {
            PlayerPrefs.SetString("name0", m_sUserName);
            if (m_bRememberPwd)
                PlayerPrefs.SetString(m_sUserName, m_sPassWord);
        }
    }

    /// <summary>
    /// Copies the selected popup entry into both inputs, reading the password saved under that
    /// name.
    /// </summary>
    void setAccountInfo()
    {
        m_uiNameInput.GetComponent<UIInput>().value = m_uiPoplist.value;
        m_uiPwInput.GetComponent<UIInput>().value = PlayerPrefs.GetString(m_uiPoplist.value);
    }

    /// <summary>
    /// Waits for the chat socket, then creates the game socket and hands over to EnterGame to wait
    /// for it.
    /// </summary>
    public IEnumerator CreateGameSocket()
    {
        while (!GameEntry.mChatSocketIO.isopened)
        {
            yield return null;
        }


        GameEntry.mSocketIO = GameSocketIO.Create();
        StartCoroutine(EnterGame());    
    }

    /// <summary>
    /// Waits until the game socket is either open or closed; closed leads to teardown and the main
    /// city, open sends the enter message.
    /// </summary>
    IEnumerator EnterGame()
    {
        while (!GameEntry.mSocketIO.isopened && !GameEntry.mSocketIO.isclosed)
        {
            yield return null;
        }
        if (GameEntry.mSocketIO.isclosed)
        {
            OnGameSocketClosed(null);
            yield break;
        }
        EnterToGame();
    }

    void EnterToGame()
    {
        // The enter message carries only the character id.
        ProtoLib.C2SPlayerEnter message = new ProtoLib.C2SPlayerEnter();
        message.PlayerID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID;
        byte[] content = message.Serialize();

        GameSocketIO.share.EmitBinary(content);
    }

    /// <summary>
    /// bytes is not read, which lets EnterGame call this with null.
    /// </summary>
    public void OnGameSocketClosed(byte[] bytes)
    {
        if (GameEntry.mSocketIO.socket.IsConnected)
        {
            GameEntry.mSocketIO.socket.Close();
        }
        
        StartCoroutine(LeaveGame());
    }

    /// <summary>
    /// Waits for the disconnect, then destroys the socket, its component and their GameObject,
    /// clears both references and returns to the main city.
    /// </summary>
    IEnumerator LeaveGame()
    {
        while (GameEntry.mSocketIO.socket.IsConnected)
        {
            yield return null;
        }

        GameObject obj = GameEntry.mSocketIO.gameObject;
        if (obj != null)
        {
            GameObject.DestroyImmediate(GameEntry.mSocketIO.socket);
            GameObject.DestroyImmediate(GameEntry.mSocketIO);
            GameObject.DestroyImmediate(obj);
        }

        GameSocketIO.share = null;
        GameEntry.mSocketIO = null;
        
        StateManager.share.ToMainCity();
    }

    /// <summary>
    /// Same teardown for the chat socket; DestroySocketImp then sets CreateSocketOk, so the next
    /// OnUpdate calls StartLogin.
    /// </summary>
    private void DestroySocket()
    {
        if (GameEntry.mChatSocketIO.socket.IsConnected)
        {
            GameEntry.mChatSocketIO.socket.Close();
        }

        StartCoroutine(DestroySocketImp());
    }

    IEnumerator DestroySocketImp()
    {
        while (GameEntry.mChatSocketIO.socket.IsConnected)
        {
            yield return null;
        }

        GameObject obj = GameEntry.mChatSocketIO.gameObject;
        if (obj != null)
        {
            GameObject.DestroyImmediate(GameEntry.mChatSocketIO.socket);
            GameObject.DestroyImmediate(GameEntry.mChatSocketIO);
            GameObject.DestroyImmediate(obj);
        }

        ChatSocketIO.share = null;
        GameEntry.mChatSocketIO = null;

        mLoginState = LoginState.CreateSocketOk;
    }

    /// <summary>
    /// Creates a chat socket; CreateSocketImp moves the machine to CreateSocketOk once the socket
    /// reports open.
    /// </summary>
    private void CreateSocket()
    {
        GameEntry.mChatSocketIO = ChatSocketIO.Create();
        StartCoroutine(CreateSocketImp());
    }

    public IEnumerator CreateSocketImp()
    {
        while (!GameEntry.mChatSocketIO.isopened)
        {
            yield return null;
        }
        mLoginState = LoginState.CreateSocketOk;
    }

    /// <summary>
    /// Appending four zeros turns milliseconds into 100 ns ticks, which are added to the epoch
    /// start converted to local time. Example: 1500 becomes 15000000 ticks, which is 1.5 seconds.
    /// </summary>
    public static DateTime ConvertLongDateTime(long time)
    {
        DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        long lTime = long.Parse(time + "0000");
        TimeSpan toNow = new TimeSpan(lTime);
        DateTime targetDt = dateTimeStart.Add(toNow);
        return targetDt;
    }

    /// <summary>
    /// Compares dot-separated integer parts from left to right, padding the shorter version with
    /// zeros: "1.2" against "1.2.0" returns 0 and "1.3" against "1.2.9" returns 1. A part that is
    /// not a number makes int.Parse throw.
    /// </summary>
    private static int CompareVersion(string a, string b)
    {
        string[] pa = a.Split('.');
        string[] pb = b.Split('.');
        int n = Mathf.Max(pa.Length, pb.Length);
        for (int i = 0; i < n; ++i)
        {
            int x = i < pa.Length ? int.Parse(pa[i]) : 0;
            int y = i < pb.Length ? int.Parse(pb[i]) : 0;
            if (x != y)
                return x.CompareTo(y);
        }
        return 0;
    }
}
