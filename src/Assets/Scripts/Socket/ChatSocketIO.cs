/*
 * Keeps one chat Socket.IO connection alive across scenes and routes its binary messages to the
 * screens that handle them. Create builds a persistent GameObject holding this component and a
 * SocketIOComponent, and registers static handlers that reach instance state through the shared
 * singleton. Each binary message starts with a 4-byte big-endian id that OnBinary switches on.
 * Error and disconnect events set a static flag that Update polls each frame to reconnect: wait
 * until the open flag is cleared, connect, wait for OnOpen, then send a bind message. Update also
 * sends a ping after 30 seconds and sends no further ping until the server's ping reply arrives.
 */
using System;
using System.Collections;
using ProtoLib;
using SocketIO;
using UnityEngine;

public class ChatSocketIO : MonoBehaviour
{
    public SocketIOComponent socket;
    private static GameObject m_Obj;
    /// <summary>
    /// Create assigns this before registering the static handlers, which all dereference it.
    /// </summary>
    protected static ChatSocketIO mShare = null;

    public static ChatSocketIO share
    {
        get
        {
            return mShare;
        }
        set
        {
            mShare = value;
        }
    }

    public bool isopened
    {
        get
        {
            return mOpened;
        }
    }
    public bool mOpened;

    public bool isclosed
    {
        get
        {
            return mClosed;
        }
    }
    private bool mReconnect;

    public bool mClosed;

    public bool isReconnect
    {
        get
        {
            return mReconnect;
        }
    }

    public bool isquited
    {
        get
        {
            return mQuited;
        }
    }

    public bool mQuited;

    /// <summary>
    /// Number of pings awaiting a reply; Update only sends while it is 0, and an MSG_PING reply
    /// resets it.
    /// </summary>
    static int m_nCount = 0;
    /// <summary>
    /// Time the current 30-second ping window started; 0 means no window is running.
    /// </summary>
    static float m_fStartTime = 0;

    /// <summary>
    /// Static so the static error and disconnect handlers can request a reconnect that Update then
    /// performs.
    /// </summary>
    static bool isneedreconnect = false;

    /// <summary>
    /// Returns the existing instance when there is one, so repeated calls share one connection; the
    /// static URL is set before the socket component is added.
    /// </summary>
    public static ChatSocketIO Create()
    {
        if (share != null)
        {
            return share;
        }

        SocketIOComponent.url = GameEntry.m_sCharServerURL;

        m_Obj = new GameObject();

        mShare = m_Obj.AddComponent<ChatSocketIO>();
        share.socket = m_Obj.AddComponent<SocketIOComponent>();
        m_Obj.name = "ChatSocketIO";

        // Keeps the connection and its handlers alive through scene loads.
        DontDestroyOnLoad(m_Obj);
        share.socket.On("open", OnOpen);
        share.socket.On("binary", OnBinary);
        share.socket.On("error", OnError);
        share.socket.On("close", OnClose);
        share.socket.On("disconnect", OnDisconnet);

        // Starts the first ping window at creation time.
        m_nCount = 0;
        m_fStartTime = Time.time;

        return share;
    }

    public void EmitBinary(byte[] bytes)
    {
        socket.Emit(bytes);
    }

    public static void OnOpen(SocketIOEvent e)
    {
        Debug.LogError("SocketDisconnet");
        share.mOpened = true;
        share.mClosed = false;
        share.mReconnect = false;
    }

    public static void OnDisconnet(SocketIOEvent e)
    {
        Debug.LogError("SocketDisconnet");
        share.mOpened = false;
        isneedreconnect = true;
    }

    /// <summary>
    /// The id bytes are reversed before BitConverter, which reads in machine order; on a
    /// little-endian device raw 00 00 01 02 becomes 02 01 00 00, giving 258. Ids with no case are
    /// ignored.
    /// </summary>
    public static void OnBinary(SocketIOEvent e)
    {
        byte[] bytes = new byte[4];
        bytes[0] = e.rawdata[3];
        bytes[1] = e.rawdata[2];
        bytes[2] = e.rawdata[1];
        bytes[3] = e.rawdata[0];
        int MsgID = BitConverter.ToInt32(bytes, 0);

        switch ((EMsgID) MsgID)
        {
            // Goes to the private chat screen when it exists, otherwise to the common state; with
            // neither, the message is dropped.
            case EMsgID.Priv_ChatNotify:
                {
                    if (StatePrivateChat.share != null)
                    {
                        StatePrivateChat.share.ReceiveOtherPlayerChatInfo(e.rawdata);
                    }
                    else if (StateCommon.share != null)
                    {
                        StateCommon.share.ReceiveOtherPlayerChatInfo(e.rawdata);
                    }
                }
                break;
            case EMsgID.R2SPurchasing:
                {
                    StateTeamBattle.StTeamBattle.OnSelfSetGameSocket(e.rawdata);
                }
                break;
            case EMsgID.R2SInvitedByOthers:
                {
                    StateTeamBattle.StTeamBattle.InviteFromOtherPlayerByServer(e.rawdata);
                }
                break;
            case EMsgID.R2S_QQPurchase:
                {
                    StateTeamBattle.StTeamBattle.SetUpTeamBattleByServer(e.rawdata);
                }
                break;

            case EMsgID.R2S_AcceptFail:
                {
                    StateTeamBattle.StTeamBattle.AcceptFail(e.rawdata);
                }
                break;

            case EMsgID.Priv_ChatReq:
                {
                    if (StatePrivateChat.share != null)
                    {
                        StatePrivateChat.share.OnChatRtn(e.rawdata);
                    }
                }
                break;

            case EMsgID.NOTIFY_CHAT_RED:
                {
                    BattleStatus.OnS2cRedPointNotiy(e.rawdata);
                }
                break;
            case EMsgID.MSG_PING:
                {
                    // The server's ping reply re-enables Update to send the next ping.
                    m_nCount = 0;
                }
                break;
            case EMsgID.WD_UPDATEROOMPLAYERSTATE:
                {
                    if (StateMatchRoom.Share != null)
                    {
                        StateMatchRoom.Share.S2CUpdateRoomPlayerStateNotiy(e.rawdata);
                    }
                }
                break;
            case EMsgID.WD_ROOMCHAT:
                {
                    if (StateMatchRoom.Share != null)
                    {
                        StateMatchRoom.Share.OnRoomChatNotify(e.rawdata);
                    }
                }
                break;

            case EMsgID.WD_SHARE_ROOM_INVITE:
                {
                    StateMainCity.share.S2CMsgRoomInviteNotify(e.rawdata);
                }
                break;
        }
    }

    public static void OnError(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
        share.mOpened = false;
        isneedreconnect = true;
    }

    public static void OnClose(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
    }

    /// <summary>
    /// Only resets the ping timer; the connection itself is left as it is.
    /// </summary>
    public void CloseSocket()
    {
        m_nCount = 0;
        m_fStartTime = 0;
    }

    void OnApplicationQuit()
    {
        if (share != null && share.socket != null)
        {
            share.socket.Close();
        }

        share.mOpened = false;
        share.mClosed = false;
        share.mReconnect = false;
        share.mQuited = true;
    }

 
    void Update()
    {
		// Checked before the modal early return, so reconnection still runs while a message box or
		// tutorial is open, whereas pings pause.
		if (isneedreconnect)
		{
			reConnectSocket ();
        }
        if (MessageBox.MessageBoxOpen || TutorialManager.TutorialOpen)
        {
            return;
        }

        // Restarts the ping window once connected, but not during a reconnect, which OnOpen ends
        // by clearing mReconnect.
        if (isopened && m_fStartTime == 0 && !mReconnect)
        {
            m_fStartTime = Time.time;
        }

        // With a window started at 10s, the ping goes out at about 40s; the count then becomes 1
        // and blocks further pings until the reply resets it.
        if (m_nCount == 0 && m_fStartTime != 0 && (Time.time - m_fStartTime) > 30)
        {
            SendPingPackage();
            m_nCount++;
            m_fStartTime = Time.time;
        }
    }

    public void OnReLogin()
    {
        mOpened = false;
        mClosed = false;
        mReconnect = false;
        mQuited = false;
		GameStore.GameStoreInfo.CloseAllSocket();
    }

    void SendPingPackage()
    {
        C2SMsgPing logmsg = new C2SMsgPing();
        byte[] bytes = logmsg.Serialize();
        share.EmitBinary(bytes);
    }

    IEnumerator sendBindToServer()
    {
        // Waits for OnOpen to set the open flag, since emitting before the connection is up would
        // not reach the server.
        while (!GameEntry.mChatSocketIO.isopened)
        {
            yield return null;
        }
        C2SBind msg = new C2SBind();
        string[] sSessionInfo = GameEntry.m_sSession.Split('=');
        msg.PlayerID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID;
        // Uses the text after the first '=' of the session string, so "key=abc" sends "abc".
        msg.Session = sSessionInfo [1];
        byte[] bytes = msg.Serialize();
        share.EmitBinary(bytes);
    }

    public void reConnectSocket()
    {
        // The flag is cleared first so the next frame's Update does not start a second reconnect
        // coroutine.
        isneedreconnect = false;
        mReconnect = true;
        StartCoroutine(waitSocketCloseToReConnect());
    }

    IEnumerator waitSocketCloseToReConnect()
    {
        // Waits until an error or disconnect has cleared the open flag before calling Connect.
        while (GameEntry.mChatSocketIO.isopened)
        {
            yield return null;
        }
        socket.Connect();
        sendBind();
    }

    void sendBind()
    {
        StartCoroutine(sendBindToServer());
    }
}
