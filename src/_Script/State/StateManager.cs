/*
 * Acts as the persistent root state machine. On Awake it registers itself as the shared instance
 * and survives scene loads. On Start it fetches a remote switch flag, builds the UI root, creates
 * the child states and enters login. Each frame it either handles a quit request by resetting
 * static battle data and returning to login, or updates the current state and the common state.
 * Pause and resume are timed so that store sockets close after a minute or more away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateManager : SceneState
{
    public string gui_root_name = "gui_root";
    public Camera gui_2d_camera;
    public GameObject gui_2d_root;
    public GameObject gui_top_panel;
    public Camera gui_3d_camera;
    public GameObject gui_3d_root;
    public GameObject gui_root;
    private DateTime m_nPauseTime;
    public bool blnChange;

    protected StateBattleManager mStateBattleManager;
    protected StateSignin mStateSignin;
    protected StateLogin m_StateLogin;
    protected StateRegister m_StateRegister;
    protected StateTutorial m_StateTutorial;
    protected StateMainCity mStateMainCity;
	protected StateCommon mStateCommon;

    protected static StateManager mShare=null;

    /// <summary>
    /// blnChange is set only when the request finishes without error; it becomes true only if the
    /// body is exactly "1", and a failed request leaves the flag as it was.
    /// </summary>
    private IEnumerator GetSwitch()
    {
        WWW www = new WWW("http://203.0.113.10:8888/switch.txt?id=0");
        yield return www;

        if (www.isDone && www.error == null)
        {
            string context = www.text;
            blnChange = context.Equals("1");
        }
    }

    /// <summary>
    /// Instantiates the UI prefab and caches its 2D and 3D roots, cameras and top panel by child
    /// path. The 2D camera's clip range runs from -30 to 30, spanning both sides of the camera.
    /// </summary>
    private void GetNguiRoot()
    {
        gui_root = GameObject.Instantiate(ResManager.LoadRes<GameObject>("ui_root")) as GameObject;
        Transform trans = gui_root.transform;
        this.gui_2d_root = trans.Find("2d").gameObject;
        gui_2d_camera = trans.Find("2d/Camera_2d").GetComponent<Camera>();
        gui_2d_camera.nearClipPlane = -30f;
        gui_2d_camera.farClipPlane = 30f;
        gui_top_panel = trans.Find("2d/Panel_Top").gameObject;

        gui_3d_root = trans.Find("3d").gameObject;
        gui_3d_camera = trans.Find("3d/Camera_3d").GetComponent<Camera>();
        gui_root.name = gui_root_name;
        // Like the manager itself, the UI root is kept across scene loads.
        GameObject.DontDestroyOnLoad(gui_root);
    }

    public void ToLogout()
    {
        ToMainCity();
    }

    /// <summary>
    /// share is assigned here so it is set before any Start method runs.
    /// </summary>
    void Awake() {
        mShare = this;

        DontDestroyOnLoad(this);
    }

    void OnDestroy() {
        TalkingDataGA.OnEnd();
    }

    void Start () {
		Debug.LogWarning("StateManager start!");
		StartCoroutine(GetSwitch());

        GetNguiRoot();
        AddStates();
    }

    public override void OnEnter() {
 
    }

    public override void OnLeave() {

    }

    public override void OnUpdate() {

    }

    // Update is called once per frame
    void Update()
    {
        // A quit request is consumed once: the flag is cleared, static battle data is reset and
        // login is entered. No state is updated on that frame.
        if (BattleStatus.ToQuitGame)
        {
            BattleStatus.ToQuitGame = false;
            BattleStatus.InitAllStaticData();
            ToLogin();
        }
        else 
        {
            current.OnUpdate();
			if(StateCommon.share != null)
			{
           		StateCommon.share.OnUpdate();
			}
        }
    }

    public static StateManager share {
        get {
            return mShare;
        }
    }


    public void ToBattleManager() {
        ChangeState(mStateBattleManager);
    }




    public void ToSignin() {
        ChangeState(mStateSignin);
    }

    public void ToLogin()
    {
        ChangeState(m_StateLogin);
    }

    public void ToRegister()
    {
        ChangeState(m_StateRegister);
    }

    public void ToTutorial()
    {
        ChangeState(m_StateTutorial);
    }

    public void ToMainCity() {
        ChangeState(mStateMainCity);
    }

	/// <summary>
	/// Passing true restarts the common state by leaving and then re-entering it; passing false
	/// only leaves it.
	/// </summary>
	public void ShowCommon(bool enable=true)
	{
		if(enable)
		{
			if(mStateCommon)
			{
				mStateCommon.OnLeave();
				mStateCommon.OnEnter();
			}
		}
		else
		{
			mStateCommon.OnLeave();
		}
	}

    /// <summary>
    /// 手机系统级别的返回键按下时不跳转
    /// </summary>
    public void ToNull()
    {
        ChangeState(null);
    }
    protected void AddStates()
    {
        mStateSignin = AddChild<StateSignin>();
        mStateMainCity = AddChild<StateMainCity>();
        mStateBattleManager = AddChild<StateBattleManager>();
		mStateCommon = AddChild<StateCommon>();
        m_StateLogin = AddChild<StateLogin>();
        m_StateRegister = AddChild<StateRegister>();
        m_StateTutorial = AddChild<StateTutorial>();
        // Login is the first state entered once all children exist.
        ToLogin();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Pause handling is skipped while mSocketIO is set, while the tutorial is open, or while
        // the main city is showing the game store.
        if (GameEntry.mSocketIO != null || TutorialManager.TutorialOpen) return;

        if(StateManager.share.current == StateMainCity.share &&
            StateMainCity.share.current == StateGameStore.StGameStore)
        {
            //商店界面会有调用相机影响
            return;
        }

        Debug.LogWarning("OnApplicationPause: " + (pauseStatus));

        if (pauseStatus)
        {
            m_nPauseTime = DateTime.Now;
        }
        else
        {
            TimeSpan ts = DateTime.Now - m_nPauseTime;
            // Minutes are truncated. For example, 59 seconds away gives 0 and keeps the sockets
            // open, while 90 seconds gives 1 and closes them all.
            int temp = (int)ts.TotalMinutes;
            if (temp >= 1)
            {
                GameStore.GameStoreInfo.CloseAllSocket();
            }
        }

    }
}
