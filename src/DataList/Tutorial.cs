/*
 * Holds one tutorial step's settings: greeting lines, a tip text, local positions for the NPC and
 * its tip, whether the NPC faces right, position indices for both, and sound names for the lines
 * and the tip. UnityEngine supplies only Vector3 here. The constructor's init gives empty lists
 * and strings, zero vectors, facing right and both indices 3.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialConfig
{
    // 新手问候语
    private List<string>    m_sDescribeList;
    // 提示内容
    private string      m_sDescribeTips;
    // NPC的位置
    private Vector3     m_vNpcLocalPosition;
    // NPC提示的位置
    private Vector3     m_vNpcTipsLocalPosition;
    // NPC是否朝向右边
    private bool        m_bTurnRight;
    // NPC的位置索引
    private int         m_nPositionIndex;
    // NPC提示位置索引
    private int         m_nTipsPositionIndex;
    // 新手引导语声音
    private List<string> m_sTutorialSoundList;
    // 新手引导提示声音
    private string m_sTutorialTipsSound;

    public TutorialConfig()
    {
        init();
    }

    private void init()
    {
        m_sDescribeList = new List<string>();
        m_sDescribeTips = string.Empty;
        m_vNpcLocalPosition = Vector3.zero;
        m_vNpcTipsLocalPosition = Vector3.zero;
        // Set through the TurnRight property rather than the field; the property only writes
        // m_bTurnRight, so the effect is the same.
        TurnRight = true;
        m_nPositionIndex = 3;
        m_nTipsPositionIndex = 3;

        m_sTutorialSoundList = new List<string>();
        m_sTutorialTipsSound = string.Empty;
    }

    /// <summary>
    /// The getter returns the stored list itself, so callers that add lines change this config;
    /// nothing keeps DescribeList and TutorialSoundList the same length.
    /// </summary>
    public List<string> DescribeList
    {
        get { return m_sDescribeList; }
        set { m_sDescribeList = value; }
    }

    public string DescribeTips
    {
        get { return m_sDescribeTips; }
        set { m_sDescribeTips = value; }
    }

    public Vector3 NpcLocalPosition
    {
        get { return m_vNpcLocalPosition; }
        set { m_vNpcLocalPosition = value; }
    }

    public Vector3 NpcTipsLocalPosition
    {
        get { return m_vNpcTipsLocalPosition; }
        set { m_vNpcTipsLocalPosition = value; }
    }

    public bool TurnRight
    {
        get { return m_bTurnRight; }
        set { m_bTurnRight = value; }
    }

    public int Position
    {
        get { return m_nPositionIndex; }
        set { m_nPositionIndex = value; }
    }

    public int TipsPosition
    {
        get { return m_nTipsPositionIndex; }
        set { m_nTipsPositionIndex = value; }
    }

    public List<string> TutorialSoundList
    {
        get { return m_sTutorialSoundList; }
        set { m_sTutorialSoundList = value; }
    }

    public string TutorialTipsSound
    {
        get { return m_sTutorialTipsSound; }
        set { m_sTutorialTipsSound = value; }
    }

}
