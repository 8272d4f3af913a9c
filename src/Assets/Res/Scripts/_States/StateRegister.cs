/*
 * Scene state for registration: on entry it builds the UI and clears the stored name, password and
 * result. The register button posts the typed name and password as a form to the configured login
 * server. A coroutine then waits for the reply and reads its JSON fields "rt" and "err". Success,
 * or the back button, switches to the login state. On leaving, all assets and child objects are
 * released.
 */
using UnityEngine;
using LitJson;

public class StateRegister : SceneState
{
	#region field
	private const string m_sUrl = "/login/register";
	private string m_sUserName = string.Empty;
	private string m_sPassWord = string.Empty;
	private string m_sResult = string.Empty;
	private WWW m_www;
	private WWWForm m_wwwForm;

	// UI
	private GameObject m_objNamePanel;
	private GameObject m_objPwPanel;
	private UILabel m_uiNameInput;
	private UILabel m_uiPwInput;
	private GameObject m_objRegisterBtn;
	private GameObject m_objBackBtn;
	#endregion

	#region property
	/// <summary>
	/// Set in Awake, so it refers to the last instance that woke up, and stays null before any has.
	/// </summary>
	protected static StateRegister m_StReg = null;
	public static StateRegister StReg
	{
		get{ return m_StReg; }
	}
	#endregion

	#region function
	protected virtual void Awake()
	{
		m_StReg = this;
	}

	public override void OnEnter()
	{
		Debug.LogWarning("StateRegister start!");

		CreateUI();

		// reset data
		m_sUserName = string.Empty;
		m_sPassWord = string.Empty;
		m_sResult = string.Empty;
	}

	public override void OnUpdate()
	{
		// Per-frame work goes to `current` only when it is non-null.
		if(current != null)
		{
			current.OnUpdate();
		}
	}

	public override void OnLeave()
	{
		Debug.LogWarning("StateRegister over!");

		base.OnLeave();

		// 释放资源
		ResManager.UnloadAllAssets();
		AssetBundleManager.Get().UnloadAll();
		// 移除该状态的所有子物体
		RemoveChildren();
	}

	private void CreateUI()
	{
		CreateUIRoot("ui_register");
		// panel
		m_objNamePanel = GenericHelper.FindChildByName(mUIRoot, "name", false);
		m_objPwPanel = GenericHelper.FindChildByName(mUIRoot, "password", false);
		// input
		m_uiNameInput = GenericHelper.FindChildWidgetByName<UILabel>(m_objNamePanel, "name_input", false);
		m_uiPwInput = GenericHelper.FindChildWidgetByName<UILabel>(m_objPwPanel, "password_input", false);
		// button
		m_objRegisterBtn = GenericHelper.FindChildByName(mUIRoot, "btn_register", false);
		m_objBackBtn = GenericHelper.FindChildByName(mUIRoot, "btn_back", false);
		// add button on click event
		GenericHelper.NGUIOnClickSound(m_objRegisterBtn, new UIEventListener.VoidDelegate(register), "sound_001");
		GenericHelper.NGUIOnClickSound(m_objBackBtn, new UIEventListener.VoidDelegate(back), "sound_001");
	}

	// 向服务器发送注册消息
	private System.Collections.IEnumerator RegisterToServer()
	{
		// Yielding the WWW suspends the coroutine until the request completes, so the checks below
		// see its final error or text.
		yield return m_www;

		if(m_www.error != null)
		{
			Debug.LogWarning("fail to request: " + m_www.error);
		}
		else if(m_www.isDone && m_www.text != null)
		{
			// parse JSON
			JsonData jd = JsonMapper.ToObject(m_www.text);
			int nResult = (int)jd["rt"];
			string sError = (string)jd["err"];

			// A nonzero "rt" means failure; "err" is kept in m_sResult while the box shows a fixed
			// message.
			if(nResult != 0)
			{
				m_sResult = sError;
				MessageBox.Create(StaticString.registerfail, StaticString.yes, null, null, null, 0f);
			}
			else
			{
				m_sResult = "success!";
				StateManager.share.ToLogin();
			}
		}
	}

	private void register(GameObject go)
	{
		// record userinfo
		m_sUserName = m_uiNameInput.GetComponent<UIInput>().value;
		m_sPassWord = m_uiPwInput.GetComponent<UIInput>().value;
		m_wwwForm = new WWWForm();
		m_wwwForm.AddField("na", m_sUserName);
		m_wwwForm.AddField("pwd", m_sPassWord);
		
		string sIPInfo = "http://" + ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerIP
			+ ":" + ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerPort.ToString() + m_sUrl;
		m_www = new WWW(sIPInfo, m_wwwForm);
		StartCoroutine(RegisterToServer());
	}

	private void back(GameObject go)
	{
		StateManager.share.ToLogin();
	}
	#endregion
}
