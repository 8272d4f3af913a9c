/*
 * Boots the game once per process. It sets landscape-only rotation, 60 fps and background running,
 * and initialises app info, the scene loader and speech. It also creates the HTTP handler and the
 * state-manager object when they are absent. Static fields hold connection settings, session data
 * and feature flags shared across the game. A static helper checks server replies for an "rt" code
 * and can start a relogin flow.
 */
using System;
using LoginModel;
using UnityEngine;
using LitJson;
using UnityEngine.SceneManagement;
using YVSpeechForUnity;
using Object = UnityEngine.Object;

public class GameEntry : MonoBehaviour
{

    /// <summary>
    /// Because this flag is static, a second GameEntry, such as one from reloading the entry scene,
    /// returns early from Start instead of repeating setup.
    /// </summary>
    private static bool isInit = false;
    public bool use_local_scenes = true;
    public static string m_sSession = string.Empty;
    public static string m_sTownServerIp = "192.168.0.27";
    public static int m_nTownServerPort = 8083;
    public static string m_sServerURL = string.Empty;
    public static string m_sCharServerURL = string.Empty;
    public static bool isTalkingStart = false;
    public static uint m_speechAppID = 0;
    public static bool m_bSendHttpPkgInThisFrame = false;
    public static GameSocketIO mSocketIO;         //GameSocket
    public static ChatSocketIO mChatSocketIO;         //GameSocket
    private static int m_nNetSeqId = 0;
    public static long m_sServerTime = 0;
    public static long m_sServerPlayerCreateTime = 0;
    public static bool bUseNewMainCity = true;
    public static bool bUse20 = false;
    public static bool bUseChristmasMainCity = false;
    public static bool bUseSpringFestMainCity = false;
    public static int NetSeqID
    {
        get { return m_nNetSeqId; }
        set { m_nNetSeqId = value; }


    }
    void Start()
    {
        if (isInit)
            return;
        isInit = true;

        AppInfo.Get().Init();

        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;

        Application.targetFrameRate = 60;
        Application.runInBackground = true;

        AsyncSceneLoader.Init(use_local_scenes);

        // A handler is created only when no instance exists, so there are never duplicates.
        if (HttpHandler.instance == null)
            new GameObject("HttpHandle").AddComponent<HttpHandler>();


        // One object named GameManager carries both StateManager and EventCallback.
        if (StateManager.share == null)
        {
            GameObject go = new GameObject();
            go.AddComponent<StateManager>();
            go.name = "GameManager";
            go.AddComponent<EventCallback>();

        }

        m_sCharServerURL = "ws://192.168.0.27:12004/client";

        isTalkingStart = false;

        YVSpeech.YVInit();
    }

    void Update()
    {
        // A true value set elsewhere lasts only until the next Update clears it.
        if (isTalkingStart)
        {
            isTalkingStart = false;
        }
    }

    public static bool CheckLoginAnotherPlace(JsonData jd)
    {
        // Returns true for rt -1, and for rt -2 after showing a message box with Relogin as its
        // callback. Any other rt, or a missing rt key, returns false.
        if (jd.ContainsKey("rt"))
        {
            int rt = (int)jd["rt"];
            if (rt == -2)
            {
                MessageBox.Create(StaticString.logininanotherplace, StaticString.yes, null, Relogin);
                return true;
            }
            else if (rt == -1)
            {
                return true;
            }
            return false;
        }

        return false;
    }

    public static void Relogin()
    {
        GameStore.GameStoreInfo.CloseAllSocket();
    }
}
