// Stand-in for the partner launcher's native side (Obbelor users): it hands the game its user's parameters through
// UnitySendMessage to LDSDK_msgrecv.SDKMsgRecv once the login is up; the "ldsdk_msg" setting holds them
// (e.g. type=obbelor&level=金卡). Without the setting the game is started as usual.
using UnityEngine;

public class LauncherMessage : MonoBehaviour
{
	public string m_sMessage;

	public static void Create(string message)
	{
		GameObject go = new GameObject("LDSDK");
		DontDestroyOnLoad(go);
		go.AddComponent<LDSDK_msgrecv>();
		go.AddComponent<LauncherMessage>().m_sMessage = message;
	}

	void Update()
	{
		if (StateLogin.share == null)
			return;
		gameObject.SendMessage("SDKMsgRecv", m_sMessage);
		Destroy(this);
	}
}
