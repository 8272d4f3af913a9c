/*
 * Holds two plain data records: an invited friend's ID, invite state and invite time, and a team
 * battle player's ID, nickname, head icon and head frame, each starting at zero or empty.
 */
using UnityEngine;

public class InvitedFriendInfo
{
    public enum INVITED_FRIEND_STATE
    {
        IFS_NOREQUEST = 0,
        IFS_INTOTEAM = 1,
     
        /// <summary>
        /// Takes the value 2, one past the last named state.
        /// </summary>
        IFS_MAX,
    };

    public int m_nFriendID;
    public INVITED_FRIEND_STATE m_nState;
    public float m_fInvitedTime;

    public InvitedFriendInfo()
    {
        m_nFriendID = 0;
        m_nState = InvitedFriendInfo.INVITED_FRIEND_STATE.IFS_NOREQUEST;
        m_fInvitedTime = 0f;
    }
}

public class TeamBattlePlayerInfo
{
    public int m_nPlayerID;
    public string m_sNickName;
    public int m_nHeadIcon;
    public int m_nHeadFrame;
    public TeamBattlePlayerInfo()
    {
        m_nPlayerID = 0;
        m_sNickName = string.Empty;
        m_nHeadIcon = 0;
        m_nHeadFrame = 0;
    }
}
