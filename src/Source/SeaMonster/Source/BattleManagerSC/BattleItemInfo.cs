/*
 * Holds one battle item's state: unique and item IDs, item-bar slot, active time and used flag.
 * The unique ID and slot start at -1, everything else at zero or false.
 */
using UnityEngine;

public class BattleItemInfo {

    public BattleItemInfo()
    {
        m_nUniqueID = -1;
        m_nItemID = 0;
        m_nItemUIPos = -1;
        m_fItemActiveTime = 0;
        m_bUse = false;
    }

    public int  m_nUniqueID = -1;           //唯一ID
    public int m_nItemID;                   //游戏道具ID
    public int m_nItemUIPos = -1;           //道具栏位置
    public float m_fItemActiveTime;         //道具起作用时间
    public bool m_bUse;                     //是否使用
}
