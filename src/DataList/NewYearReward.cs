/*
 * Holds one reward entry's ID, item ID list, reward ID, type, count and reset flag. The
 * constructor sets type RT_ITEM, zero numbers, false and an empty list; RT_ITEM is 0 and RT_PET is
 * 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewYearRewardConfig : MonoBehaviour
{
    public int m_nID;
    public List<int> m_lItemID;
    public int m_nItemRewardID;
    public REWARD_TYPE m_nType;
    public int m_nNumber;
    public bool m_bReset;

    public NewYearRewardConfig()
    {
        m_nID = 0;
        m_lItemID = new List<int>();
        m_nItemRewardID = 0;
        m_nType = REWARD_TYPE.RT_ITEM;
        m_nNumber = 0;
        m_bReset = false;
        m_lItemID.Clear();
    }

    public enum REWARD_TYPE
    {
        RT_ITEM = 0,
        RT_PET = 1,
    }
}
