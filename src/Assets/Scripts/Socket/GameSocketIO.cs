/*
 * Owns the game's single Socket.IO connection and routes server messages to game states and the
 * battle manager. Create must run first: it builds a persistent object holding this component and
 * a SocketIOComponent, and registers the static handlers, which all reach the instance through
 * share. OnOpen and OnClose maintain the mOpened and mClosed flags, which the reconnect flow
 * polls. OnBinary reads a message ID from the first four bytes and passes the whole raw buffer to
 * the matching handler. ReStartGame closes an open socket, tears down battle state when in battle,
 * then reconnects and sends the enter request again.
 */
using System;
using System.Collections;
using ProtoLib;
using SocketIO;
using UnityEngine;

public class GameSocketIO : MonoBehaviour
{

    public SocketIOComponent socket;

    /// <summary>
    /// Backing field for the singleton. Create sets it directly and returns it on every later call.
    /// </summary>
    protected static GameSocketIO mShare = null;

    public static GameSocketIO share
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
    /// <summary>
    /// Both flags start false, so until an open or close event arrives, neither isopened nor
    /// isclosed is true.
    /// </summary>
    public bool mOpened;

    public bool isclosed
    {
        get
        {
            return mClosed;
        }
    }

    public bool mClosed;

    public static GameSocketIO Create()
    {
        if(share != null)
        {
            return share;
        }

        SocketIOComponent.url = GameEntry.m_sServerURL;

        GameObject go = new GameObject();

        mShare = go.AddComponent<GameSocketIO>();
        share.socket = go.AddComponent<SocketIOComponent>();
        go.name = "SocketIO";

        // DontDestroyOnLoad keeps the socket object, and with it the singleton, alive across scene
        // loads.
        DontDestroyOnLoad(go);
        share.socket.On("open", OnOpen);
        share.socket.On("binary", OnBinary);
        share.socket.On("error", OnError);
        share.socket.On("close", OnClose);

        return share;
    }

    
    public void EmitBinary(byte[] bytes)
    {
        socket.Emit(bytes);
    }
    
    public static void OnOpen(SocketIOEvent e)
    {
        share.mOpened = true;
        share.mClosed = false;
    }

    public static void OnBinary(SocketIOEvent e)
    {
        // The first four bytes are reversed before BitConverter reads them, so on a little-endian
        // machine the ID is read big-endian. For example, raw bytes 00 00 00 05 become
        // {05,00,00,00}, which gives ID 5. A buffer shorter than four bytes throws here.
        byte[] bytes = new byte[4];
        bytes[0] = e.rawdata[3];
        bytes[1] = e.rawdata[2];
        bytes[2] = e.rawdata[1];
        bytes[3] = e.rawdata[0];
        int MsgID = BitConverter.ToInt32(bytes, 0);

        // Each handler receives the full raw buffer, ID header included. IDs with no case are
        // dropped without any notice.
        switch ((EMsgID) MsgID)
        {
                case EMsgID.BATTLE_ENTER_ACK:
                {
                    StateStartup.share.OnSelfEnter(e.rawdata);
                    break;
                }
                case EMsgID.BATTLE_READY_ACK:
                {
                    BattleManager.share.GameReadyRtn(e.rawdata);
                    break;
                }
                case EMsgID.BATTLE_PLAYER_ENTER:
                {
                    BattleManager.share.OnPlayerEnter(e.rawdata);
                    break;
                }
                case EMsgID.BATTLE_PLAYER_EXIT:
                {
                    BattleManager.share.OnPlayerExit(e.rawdata);
                    break;
                }

                case EMsgID.BATTLE_PLAYER_DEAD:
                {
                    BattleManager.share.OnPlayerDead(e.rawdata);
                    break;
                }

                case EMsgID.BATTLE_UPDATE_NOTIFY:
                {
                    BattleManager.share.OnUpdateNotify(e.rawdata);
                    break;
                }

                case EMsgID.BATTLE_BILL_BOARD:
                {
                    BattleManager.share.OnLeaderBoard(e.rawdata);
                    break;
                }
                case EMsgID.R2C_TEAM_BOARD:
                {
                    BattleManager.share.OnTeamBoard(e.rawdata);
                    break;
                }
                case EMsgID.BATTLE_SETTLE_NOTIFY:
                {
                    BattleManager.share.OnGameSettle(e.rawdata);
                    break;
                }
                case EMsgID.R2C_TEAM_BATTLE_OVER_ACK:
                {
                    BattleManager.share.OnTeamSettle(e.rawdata);
                    break;
                }
                case EMsgID.BATTLE_MOVE_ACK:
                {
                    BattleManager.share.OnMoveRtn(e.rawdata);
                    break;
                }

                case EMsgID.MSG_BATTLING_CHAT:
                {
                    StateBattleMain.share.OnGameChat(e.rawdata);
                    break;
                }
                case EMsgID.WD_SOCKET_CLOSED:
                {
                    StateLogin.share.OnGameSocketClosed(e.rawdata);
                    break;
                }
                case EMsgID.WD_PLAYER_SPLIT_ACK:
                    {
                        BattleManager.share.OnPlayerSplitRtn(e.rawdata);
                    }
                    break;
	            case EMsgID.WD_PLAYER_SPLIT_STOP:
	            {
	                    BattleManager.share.OnPlayerSplitStop(e.rawdata);
                    }
		            break;
	            case EMsgID.WD_USE_ITEM_ACK:
	            {
	                    BattleManager.share.OnUseItemOK(e.rawdata);
                    }
			        break;
                case EMsgID.R2C_RANDOM_EVENT_ACK:
                    {
                        BattleManager.share.OnRandomEvent(e.rawdata);
                    }
                    break;
                case EMsgID.BATTLE_GAME_NOTICE:
                    {
                        BattleManager.share.OnGameNotice(e.rawdata);
                    }
                    break;
                case EMsgID.Spectator_Enter_ACK:
                    {
                        StateStartup.share.OnSpectatorEnter(e.rawdata);
                    }
                    break;
        }
    }
    

    public static void OnError(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Error received: " + e.name + " " + e.ToString());
    }

    public static void OnClose(SocketIOEvent e)
    {
        share.mOpened = false;
        share.mClosed = true;
    }

    /// <summary>
    /// Unity does not call a method named OnUpdate by itself, so this runs only when other code
    /// calls it. It offers a restart prompt when GameEntry.mSocketIO reports closed,
    /// MessageBox.MessageBoxOpen is false, and the current state is the battle state.
    /// </summary>
    public void OnUpdate()
    {
        if (GameEntry.mSocketIO && GameEntry.mSocketIO.isclosed && !MessageBox.MessageBoxOpen && StateManager.share.current == StateBattleManager.share)
        {
            string stitle = StaticString.gamesocketdisconnect + "2";
            MessageBox.Create(stitle, StaticString.yes, null, ReStartGame);
        }
    }

    public void ReStartGame()
    {
        LoadingUI.Create(false, false);
        // Whether the socket was open is recorded before Close, because that decides whether to
        // wait for the close event or to reconnect at once.
        bool socketopen = false;
        if (isopened)
        {
            socketopen = true;
            socket.Close();
        }
        
        // The battle is torn down only in the battle state. That teardown clears the state, resets
        // the scene loader, destroys the assets and the manager, clears resources and empties both
        // model dictionaries. Both branches then reconnect the same way.
        if (StateManager.share.current == StateBattleManager.share)
        {
            StateBattleManager.share.ToNull();
            AsyncSceneLoader.Get.Init();
            BattleManager.share.DestroyAllAssets();
            BattleManager.share.DestroyMe();
            ResManager.ClearUp();
            BattlePlayer.m_ModelDictionary.Clear();
            BattleManager.m_ModelDictionary.Clear();
            if(socketopen)
            {
                 StartCoroutine(waitSocketCloseToReConnect());
            }
            else
            {
                enterGame();
            }
        }
        else
        {
            if (socketopen)
            {
                StartCoroutine(waitSocketCloseToReConnect());
            }
            else
            {
                enterGame();
            }
        }
    }
    void enterGame()
    {
        StartCoroutine(EnterToGame());
    }
     /// <summary>
     /// Polls every frame until OnClose clears the open flag, so Connect and the enter sequence run
     /// only after the old connection has closed.
     /// </summary>
     IEnumerator waitSocketCloseToReConnect()
    {
        while (GameEntry.mSocketIO.isopened)
        {
            yield return null;
        }
        socket.Connect();
        enterGame();
    }

    /// <summary>
    /// Waits every frame for the open flag that OnOpen sets. If no connection ever opens, this
    /// coroutine keeps waiting.
    /// </summary>
    IEnumerator EnterToGame()
    {
        while (!GameEntry.mSocketIO.isopened)
        {
            yield return null;
        }

        // Spectators send a room-enter request for the selected room with target 0. Everyone else
        // sends a player-enter request with their own character ID.
        if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_SPCTATOR)
        {
            C2SSpectatorEnter args = new C2SSpectatorEnter();
            args.RoomID = StateMatchLobby.Share._selectedRoomid;
            args.TargetID = 0;
            byte[] bytes = args.Serialize();
            share.EmitBinary(bytes);
        }
        else
        {
            C2SPlayerEnter args = new C2SPlayerEnter();
            args.PlayerID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID;
            byte[] bytes = args.Serialize();
            share.EmitBinary(bytes);
        }

        // Runs right after the request is emitted, not after any reply.
        StateBattleMain.share.InitDataForReconnect();
    }
}
