/*
 * Runs the create-room dialog. Each OnEnter loads the UI root, resets the form and wires the
 * controls. The player picks a size from a popup, toggles spectating and can generate a six-digit
 * password. BtnCreate posts these as a form body to the town server with the session cookie and a
 * sequence number, and ReceiveCreate parses the JSON reply. A zero result stores the room id and
 * creator and moves to the match room; other results show a tip with the code.
 */
using UnityEngine;
using System;
using System.Collections;

public class StateCreateRoom : SceneState
{
	private WWW wwwCreateRoom;
	/// <summary>
	/// Appended to the town server's host and port in BtnCreate.
	/// </summary>
	private string strwwwCreateRoom = "/game/town/creatematchroom";

	private GameObject _root_makeroom;
	private GameObject _root_roomname;
	private GameObject _root_roompwd;
	private GameObject _root_playernums;
	private GameObject _root_cancel;
	
	private GameObject _btnroompwd;
	private GameObject _btnWatchGame;
	private GameObject _btnClose;
	private GameObject _btnCancel;
	private GameObject _btnCreate;
	
	private GameObject _spWatch;
	private UILabel _labelroomname;
	private UILabel _labelroompwd;
	private UILabel _labelplayernums;
	private GameObject _spWatchGame;

	private UIPopupList _poplistplayernums;
	
	protected static StateCreateRoom mShare = null;
	public static StateCreateRoom Share {
		get {
			return mShare;
		}
	}
	
	public string _roomName;
	public string _roompwd;
	/// <summary>
	/// Set only by setPlayerNums when the popup changes, so it keeps its last value if the player
	/// never touches the popup.
	/// </summary>
	public int nums;
	public int roomid;
	public string roomcreater;
	
	private bool _blnWatch;
	private bool _blnPwd;
	
	/// <summary>
	/// Init runs before CreateUI so that _blnWatch is already true when the spectate sprite is
	/// shown.
	/// </summary>
	public override void OnEnter ()
	{  
		if (mShare == null)
		{
			mShare = this;
		}

		CreateUIRoot("ui_scene_createroom");
		Init();
		CreateUI();
	}
	
	public override void OnUpdate ()
	{
		
	}
	
	public override void OnLeave ()
	{
		base.OnLeave ();
	}
	
	private void Init()
	{
		_blnWatch = true;
		_roomName = string.Empty;
		_roompwd = string.Empty;
	}
	
	private void CreateUI()
	{
		_root_makeroom = GenericHelper.FindChildByName(mUIRoot, "makeroom", false);
		_root_roomname = GenericHelper.FindChildByName(_root_makeroom, "roomName", false);
		_root_roompwd = GenericHelper.FindChildByName(_root_makeroom, "roompwd", false);
		_root_playernums = GenericHelper.FindChildByName(_root_makeroom, "playernums", false);
		_root_cancel = GenericHelper.FindChildByName(_root_makeroom, "cancel", false);

		_labelroomname = GenericHelper.FindChildWidgetByName <UILabel>(_root_roomname, "labelroomName", false);
		_labelroompwd = GenericHelper.FindChildWidgetByName <UILabel>(_root_roompwd, "labelroompwd", false);
		_labelplayernums = GenericHelper.FindChildWidgetByName <UILabel>(_root_playernums, "labelplayernums", false);
		
		_btnroompwd = GenericHelper.FindChildByName(_root_roompwd, "btnpwd", false);
		GenericHelper.NGUIOnClickSound(_btnroompwd, BtnRandomPwd);

		_btnWatchGame = GenericHelper.FindChildByName(_root_makeroom, "btnwatch", false);
		GenericHelper.NGUIOnClickSound(_btnWatchGame, BtnWatchGame);

		_btnCancel = GenericHelper.FindChildByName(_root_cancel, "btncancel", false);
		GenericHelper.NGUIOnClickSound(_btnCancel, BtnClose);

		_btnCreate = GenericHelper.FindChildByName(_root_makeroom, "btncreate", false);
		GenericHelper.NGUIOnClickSound(_btnCreate, BtnCreate);

		_btnClose = GenericHelper.FindChildByName(_root_makeroom, "btnclose", false);
		GenericHelper.NGUIOnClickSound(_btnClose, BtnClose);
		
		_spWatch = GenericHelper.FindChildByName(_btnWatchGame, "Sprite", false);
		_spWatch.SetActive(_blnWatch);


		_poplistplayernums = GenericHelper.FindChildByName(mUIRoot, "BtnPopList", true).GetComponent<UIPopupList>();
		EventDelegate.Add(_poplistplayernums.onChange, setPlayerNums);
	}
	/// <summary>
	/// Copies the popup text into the label and parses it. Non-numeric text leaves nums at 0.
	/// </summary>
	private void setPlayerNums()
	{
		_labelplayernums.text = _poplistplayernums.value;
		int.TryParse(_labelplayernums.text,out nums);
	}

	private void BtnCreate(GameObject go)
	{
		if (_roompwd.Length < 6)
		{
			_blnPwd = false;
		}
		
		_blnPwd = true;

		_roomName = _labelroomname.text;
		
		// The sequence id is post-incremented, so this request sends the current value and the
		// next request sends one more.
		if (GameEntry.m_sSession != string.Empty)
		{
			System.Collections.Generic.Dictionary<string, string> dict = new System.Collections.Generic.Dictionary<string, string>();
			dict.Add("Cookie", GameEntry.m_sSession);
			dict.Add("seq", (GameEntry.NetSeqID++).ToString());
			
			// watch is sent as 1 when spectating is on and 0 when it is off, giving for example
			// name=abc&pwd=123456&size=4&watch=1.
			string strPost = "name=" + _roomName + "&pwd=" + _roompwd + "&size=" + nums.ToString() + "&watch=" + (Convert.ToInt32(_blnWatch)).ToString();
			byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(strPost);
			string strUrl = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + strwwwCreateRoom;
			HttpHandler.instance.Send(wwwCreateRoom, strUrl, postBytes, dict, ReceiveCreate());
		}
		else {
			Debug.LogWarning("StateCreateRoom no session!");
		}
	}
	
	/// <summary>
	/// Runs as the coroutine handed to HttpHandler. It takes the request from currentWWW and waits
	/// for it. Errors are only logged, an empty body is ignored, and a reply caught by
	/// CheckLoginAnotherPlace ends processing.
	/// </summary>
	IEnumerator ReceiveCreate()
	{		
		wwwCreateRoom = HttpHandler.instance.currentWWW;
		yield return wwwCreateRoom;
		if (wwwCreateRoom.error != null)
		{
			Debug.LogWarning("fail to request: " + wwwCreateRoom.error);
		}
		else if (wwwCreateRoom.text != null && wwwCreateRoom.text != string.Empty)
		{
			LitJson.JsonData jd = LitJson.JsonMapper.ToObject (wwwCreateRoom.text);
			if (GameEntry.CheckLoginAnotherPlace(jd))
			{
				yield break;
			}
			int nResult = (int) jd["rt"];
			
			if (nResult == 0)//create Successful
			{
				Debug.Log("[http]成功创建房间");
				roomid = (int) jd["RoomID"];
				
				//加入普通房主信息
				roomcreater = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;
				// The enter type is set before ToMatchRoom so the room being opened is marked as
				// coming from creation.
				StateMatch.Instance._currentEnterRoomType = StateMatch.EnterRoomType.CPFROMCREATE;
				
				StateMainCity.share.ToMatchRoom();
			}
			else if(nResult == 1)
			{
				TipsBox.Create("房间名重复，请重新输入"+nResult,2f);
				
			}else
			{
				TipsBox.Create("[http]创建房间错误"+nResult,2f);
			}
		}
	}
	
	private void BtnRandomPwd(GameObject go)
	{
		_labelroompwd.text = GetRandomString(6);
		_roompwd = _labelroompwd.text;
	}
	
	private void BtnWatchGame(GameObject go)
	{
		// Derives the new value from the checkbox sprite's own active state, which keeps the
		// sprite and flag in step.
		_blnWatch = !_spWatch.activeSelf;
		_spWatch.SetActive(_blnWatch);
	}
	
	private void BtnClose(GameObject go)
	{
		// Both the cancel and close buttons call this.
		StateMainCity.share.ToNull(true);
	}
	
	/// <summary>
	/// Draws four cryptographic random bytes per character, reads them as a uint and takes the
	/// remainder modulo the alphabet length. With ten digits, a value of 4000000007 gives index 7,
	/// which is the character '7'.
	/// </summary>
	public string GetRandomString(int iLength)
	{
		string charsString = "0123456789";
		System.Text.StringBuilder resStr = new System.Text.StringBuilder();
		int iMax = charsString.Length;
		System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
		byte[] randomBytes = new byte[4];
		
		for (int i = 0; i < iLength; i++)
		{
			rng.GetBytes(randomBytes);
			int index = (int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)iMax);
			resStr.Append(charsString.Substring(index, 1));
		}
		
		return resStr.ToString();
	}
}
