/*
 * A single persistent lamp object shows queued strings one at a time. Update takes the head of
 * m_lContents, shows it for m_fShowTime seconds, then hides it and takes the next one.
 * GetSeverInfos replaces the whole queue with the notices that have text. AddInfoToContents
 * appends player news behind them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 跑马灯: 主城里依次滚动显示公告和玩家的喜讯
/// </summary>
public class HorseRaceLamp : MonoBehaviour
{
    public string strGrade = "Congratulations! {0} has reached {1}!";
    public string strSkin = "Congratulations! {0} got the {1} skin!";

    private const string m_sPrefabName = "ui_horselamp";
    private const float m_fShowTime = 5.0f;     // 每条显示的时间

    private List<string> m_lContents = new List<string>();
    private GameObject m_objLamp = null;
    private UILabel m_uiText = null;
    private float m_fTime = 0.0f;

    private static HorseRaceLamp m_Share = null;
    /// <summary>
    /// Created on first access and kept across scene loads, so the queue survives scene changes.
    /// </summary>
    public static HorseRaceLamp Share
    {
        get
        {
            if (m_Share == null)
            {
                GameObject go = new GameObject("HorseRaceLamp");
                DontDestroyOnLoad(go);
                m_Share = go.AddComponent<HorseRaceLamp>();
            }
            return m_Share;
        }
    }

    /// <summary>
    /// 读取服务器公告
    /// </summary>
    public void GetSeverInfos()
    {
        // Clearing also throws away any player news that was queued but not yet shown.
        m_lContents.Clear();
        foreach (NoticeConfig notice in ConfigInfoManager.CfgInfoMgr.m_Notices)
        {
            if (!string.IsNullOrEmpty(notice.description))
            {
                m_lContents.Add(notice.description);
            }
        }
    }

    public void AddInfoToContents(string s)
    {
        if (!string.IsNullOrEmpty(s))
        {
            m_lContents.Add(s);
        }
    }

    void Update()
    {
        if (m_fTime > 0.0f)
        {
            m_fTime -= Time.deltaTime;
            // If canPlayHorseLamp turns false while a message is up, the lamp is hidden at once.
            // That message was already taken off the queue, so it is not shown again.
            if (m_fTime <= 0.0f || !BattleStatus.canPlayHorseLamp)
            {
                m_fTime = 0.0f;
                if (m_objLamp != null)
                {
                    m_objLamp.SetActive(false);
                }
            }
            return;
        }

        // Show parents the lamp under StateManager.share.gui_2d_root, so nothing is taken off the
        // queue until StateManager exists.
        if (BattleStatus.canPlayHorseLamp && m_lContents.Count > 0 && StateManager.share != null)
        {
            string s = m_lContents[0];
            m_lContents.RemoveAt(0);
            Show(s);
        }
    }

    private void Show(string s)
    {
        if (m_objLamp == null)
        {
            GameObject prefab = ResManager.LoadRes<GameObject>(m_sPrefabName);
            if (prefab == null)
            {
                // Returning before m_fTime is set loses this message, and the next one is tried on
                // the following frame.
                return;
            }
            // The lamp is built once and reused for every later message.
            m_objLamp = NGUITools.AddChild(StateManager.share.gui_2d_root, prefab);
            m_uiText = GenericHelper.FindChildWidgetByName<UILabel>(m_objLamp, "horselamp_text", true);
        }

        if (m_uiText != null)
        {
            m_uiText.text = s;
        }
        m_objLamp.SetActive(true);
        m_fTime = m_fShowTime;
    }
}
