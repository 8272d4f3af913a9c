/*
 * Defines the message ids twice: EMsgID names them one way, and MessageID gives each message class
 * its id by casting an EMsgID value, so the two enums cannot drift apart. Every C2S class passes a
 * MessageID value to ProtoBase and writes it as the first int of its frame. Because one number can
 * mean both a request and its answer, a decoder has to pick the class by id together with the
 * direction of the message.
 */
namespace ProtoLib
{
    // Ids of the socket messages (the first int32 of every frame).
    // Chat socket 1000-1999, battle socket 2000-2999.
    // A request and its answer share an id where the name says so (MSG_PING, Priv_ChatReq, WD_ROOMCHAT).
    public enum EMsgID
    {
        // chat socket
        MSG_PING = 1000,                    // C2SMsgPing / pong
        MSG_BIND = 1001,                    // C2SBind

        /// <summary>
        /// C2S_FRIEND_CHAT and S2C_CHAT_RTN are both cast from this value, so they are equal ints
        /// and one switch over MessageID cannot list both as cases.
        /// </summary>
        Priv_ChatReq = 1100,                // C2SFriendChat, answer S2CMsgChatRtn
        Priv_ChatNotify = 1101,             // S2CMsgFriendChat
        NOTIFY_CHAT_RED = 1102,             // S2CMsgRedPointNotiy

        R2SInvitedByOthers = 1200,          // S2CMsgInviteGame
        /// <summary>
        /// Known in MessageID as S2C_BATTLE_START.
        /// </summary>
        R2SPurchasing = 1201,               // S2CMsgBattleStart
        /// <summary>
        /// Known in MessageID as S2C_NEW_PLAYER_ENTER.
        /// </summary>
        R2S_QQPurchase = 1202,              // S2CMsgNewPlayerEnter
        R2S_AcceptFail = 1203,              // S2CMsgAcceptFail
        /// <summary>
        /// Ids 1210-1213 are sent by the client; 1200-1203 above are received.
        /// </summary>
        S2R_InviteGame = 1210,              // C2SInviteGame
        S2R_AcceptGame = 1211,              // C2SAcceptGame
        S2R_KickPlayer = 1212,              // C2SKickPlayer
        S2R_LeaveGame = 1213,               // C2SLeaveGame

        WD_UPDATEROOMPLAYERSTATE = 1300,    // S2CMsgRoomNotify
        /// <summary>
        /// Shared by the outgoing room chat and its notify, so C2S_ROOM_CHAT and
        /// S2C_ROOM_CHAT_NOTIFY are the same int.
        /// </summary>
        WD_ROOMCHAT = 1301,                 // C2SRoomChat, notify S2CMsgRoomChatNotify
        WD_SHARE_ROOM_INVITE = 1302,        // S2CMsgRoomInvite

        // battle socket
        BATTLE_ENTER_REQ = 2000,            // C2SPlayerEnter
        /// <summary>
        /// Each ack sits one above its request: 2000/2001, 2002/2003, 2004/2005, 2010/2011,
        /// 2012/2013 and 2016/2017.
        /// </summary>
        BATTLE_ENTER_ACK = 2001,            // S2CMsgEnterGameRtn
        Spectator_Enter_REQ = 2002,         // C2SSpectatorEnter
        Spectator_Enter_ACK = 2003,         // S2CMsgSpectatorEnterRtn
        BATTLE_READY_REQ = 2004,            // C2SPlayerReady
        BATTLE_READY_ACK = 2005,            // S2CMsgGameReadyRtn

        BATTLE_MOVE_REQ = 2010,             // C2SPlayerMove
        BATTLE_MOVE_ACK = 2011,             // S2CMsgMoveRtn
        WD_PLAYER_SPLIT_REQ = 2012,         // C2SPlayerSplit
        WD_PLAYER_SPLIT_ACK = 2013,         // S2CMsgPlayerSplitRtn
        WD_PLAYER_SPLIT_STOP = 2014,        // S2CMsgSplitStop
        /// <summary>
        /// Fire, respawn and spectator switch have no ack id in this enum.
        /// </summary>
        BATTLE_FIRE_REQ = 2015,             // C2SPlayerFire
        WD_USE_ITEM_REQ = 2016,             // C2SPlayerUseItem
        WD_USE_ITEM_ACK = 2017,             // S2CMsgUseItemRtn
        BATTLE_RESPAWN_REQ = 2018,          // C2SPlayerRespawn
        Spectator_Switch_REQ = 2019,        // C2SSwitchWatcher

        /// <summary>
        /// Ids 2020-2031 arrive from the server with no matching request id.
        /// </summary>
        BATTLE_PLAYER_ENTER = 2020,         // S2CMsgPlayerEnter
        BATTLE_PLAYER_EXIT = 2021,          // S2CMsgPlayerExit
        BATTLE_PLAYER_DEAD = 2022,          // S2CMsgPlayerDead
        BATTLE_UPDATE_NOTIFY = 2023,        // S2CMsgUpdateNotify
        BATTLE_BILL_BOARD = 2024,           // S2CMsgLeaderBoard
        R2C_TEAM_BOARD = 2025,              // S2CMsgTeamBoard
        BATTLE_GAME_NOTICE = 2026,          // S2CMsgGameNotice
        R2C_RANDOM_EVENT_ACK = 2027,        // S2CMsgRandomEvent
        MSG_BATTLING_CHAT = 2028,           // S2CMsgGameChat

        BATTLE_SETTLE_NOTIFY = 2030,        // S2CMsgGameSettle
        R2C_TEAM_BATTLE_OVER_ACK = 2031,    // S2CMsgTeamSettle
        /// <summary>
        /// Its frame holds just the 4-byte id, with no body to read.
        /// </summary>
        WD_SOCKET_CLOSED = 2040,            // id only: the server closes the battle
    }

    // The same ids named after the message classes.
    public enum MessageID
    {
        /// <summary>
        /// Each value is cast from EMsgID, so renumbering an EMsgID entry moves its MessageID entry
        /// with it.
        /// </summary>
        C2S_PING = (int)EMsgID.MSG_PING,
        C2S_BIND = (int)EMsgID.MSG_BIND,
        C2S_FRIEND_CHAT = (int)EMsgID.Priv_ChatReq,
        C2S_INVITE_GAME = (int)EMsgID.S2R_InviteGame,
        C2S_ACCEPT_GAME = (int)EMsgID.S2R_AcceptGame,
        C2S_KICK_PLAYER = (int)EMsgID.S2R_KickPlayer,
        C2S_LEAVE_GAME = (int)EMsgID.S2R_LeaveGame,
        C2S_ROOM_CHAT = (int)EMsgID.WD_ROOMCHAT,

        C2S_PLAYER_ENTER = (int)EMsgID.BATTLE_ENTER_REQ,
        C2S_SPECTATOR_ENTER = (int)EMsgID.Spectator_Enter_REQ,
        C2S_PLAYER_READY = (int)EMsgID.BATTLE_READY_REQ,
        C2S_PLAYER_MOVE = (int)EMsgID.BATTLE_MOVE_REQ,
        C2S_PLAYER_SPLIT = (int)EMsgID.WD_PLAYER_SPLIT_REQ,
        C2S_PLAYER_FIRE = (int)EMsgID.BATTLE_FIRE_REQ,
        C2S_PLAYER_USE_ITEM = (int)EMsgID.WD_USE_ITEM_REQ,
        C2S_PLAYER_RESPAWN = (int)EMsgID.BATTLE_RESPAWN_REQ,
        C2S_SWITCH_WATCHER = (int)EMsgID.Spectator_Switch_REQ,

        /// <summary>
        /// S2C_PONG equals C2S_PING (1000), as S2C_CHAT_RTN and S2C_ROOM_CHAT_NOTIFY equal their
        /// requests; ToString on such a value may print either name.
        /// </summary>
        S2C_PONG = (int)EMsgID.MSG_PING,
        S2C_CHAT_RTN = (int)EMsgID.Priv_ChatReq,
        S2C_FRIEND_CHAT = (int)EMsgID.Priv_ChatNotify,
        S2C_RED_POINT_NOTIFY = (int)EMsgID.NOTIFY_CHAT_RED,
        S2C_INVITE_GAME = (int)EMsgID.R2SInvitedByOthers,
        S2C_BATTLE_START = (int)EMsgID.R2SPurchasing,
        S2C_NEW_PLAYER_ENTER = (int)EMsgID.R2S_QQPurchase,
        S2C_ACCEPTFAIL = (int)EMsgID.R2S_AcceptFail,
        S2C_ROOM_NOTIFY = (int)EMsgID.WD_UPDATEROOMPLAYERSTATE,
        S2C_ROOM_CHAT_NOTIFY = (int)EMsgID.WD_ROOMCHAT,
        S2C_ROOM_INVITE = (int)EMsgID.WD_SHARE_ROOM_INVITE,

        S2C_ENTER_GAME_RTN = (int)EMsgID.BATTLE_ENTER_ACK,
        S2C_SPECTATOR_ENTER_RTN = (int)EMsgID.Spectator_Enter_ACK,
        S2C_GAME_READY_RTN = (int)EMsgID.BATTLE_READY_ACK,
        S2C_MOVE_RTN = (int)EMsgID.BATTLE_MOVE_ACK,
        S2C_PLAYER_SPLIT_RTN = (int)EMsgID.WD_PLAYER_SPLIT_ACK,
        S2C_SPLIT_STOP = (int)EMsgID.WD_PLAYER_SPLIT_STOP,
        S2C_USE_ITEM_RTN = (int)EMsgID.WD_USE_ITEM_ACK,
        S2C_PLAYER_ENTER = (int)EMsgID.BATTLE_PLAYER_ENTER,
        S2C_PLAYER_EXIT = (int)EMsgID.BATTLE_PLAYER_EXIT,
        S2C_PLAYER_DEAD = (int)EMsgID.BATTLE_PLAYER_DEAD,
        S2C_UPDATE_NOTIFY = (int)EMsgID.BATTLE_UPDATE_NOTIFY,
        S2C_LEADER_BOARD = (int)EMsgID.BATTLE_BILL_BOARD,
        S2C_TEAM_BOARD = (int)EMsgID.R2C_TEAM_BOARD,
        S2C_GAME_NOTICE = (int)EMsgID.BATTLE_GAME_NOTICE,
        S2C_RANDOM_EVENT = (int)EMsgID.R2C_RANDOM_EVENT_ACK,
        S2C_GAME_CHAT = (int)EMsgID.MSG_BATTLING_CHAT,
        S2C_GAME_SETTLE = (int)EMsgID.BATTLE_SETTLE_NOTIFY,
        S2C_TEAM_SETTLE = (int)EMsgID.R2C_TEAM_BATTLE_OVER_ACK,
        /// <summary>
        /// A new id has to be added to EMsgID first, since every value here is cast from it.
        /// </summary>
        S2C_SOCKET_CLOSED = (int)EMsgID.WD_SOCKET_CLOSED,
    }
}
