/*
 * Only one tip is shown at a time. Create closes the current tip, builds a new one from the prefab
 * under the top panel (or the 2D root) and records it in m_Current. Each tip counts down in Update
 * and closes itself; Create without a time gives it 2 seconds.
 */
using UnityEngine;

/// <summary>
/// 飘字提示: 显示一段文字, 到时自动消失, 新的提示顶掉旧的
/// </summary>
public class TipsBox : MonoBehaviour
{
    private const string m_sPrefabName = "ui_tipsbox";
    private const float m_fDefaultTime = 2.0f;

    private static TipsBox m_Current = null;
    private float m_fTime = 0.0f;

    public static TipsBox Create(string text)
    {
        return Create(text, m_fDefaultTime);
    }

    public static TipsBox Create(string text, float time)
    {
        if (m_Current != null)
        {
            m_Current.CloseTips();
        }

        GameObject parent = StateManager.share.gui_top_panel;
        if (parent == null)
        {
            parent = StateManager.share.gui_2d_root;
        }

        GameObject prefab = ResManager.LoadRes<GameObject>(m_sPrefabName);
        GameObject obj = NGUITools.AddChild(parent, prefab);
        TipsBox tips = obj.AddComponent<TipsBox>();
        tips.m_fTime = time;

        UILabel label = GenericHelper.FindChildWidgetByName<UILabel>(obj, "tips_text", true);
        if (label != null)
        {
            label.text = text;
        }

        m_Current = tips;
        return tips;
    }

    void Update()
    {
        m_fTime -= Time.deltaTime;
        if (m_fTime <= 0.0f)
        {
            CloseTips();
        }
    }

    public void CloseTips()
    {
        // An older tip that closes late must not clear the reference to a newer tip.
        if (m_Current == this)
        {
            m_Current = null;
        }

        // Unity's null check is false once this component is destroyed. Disabling it stops Update
        // from calling CloseTips again before the deferred Destroy runs.
        if (this != null)
        {
            enabled = false;
            Destroy(gameObject);
        }
    }
}
