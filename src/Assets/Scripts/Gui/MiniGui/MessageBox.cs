/*
 * Pop-up boxes are kept on a static stack in m_lBoxes, and only the top box is active. Create
 * builds a box from the prefab, fills its text and buttons, hides the previous top and pushes the
 * new box. Close pops the box, destroys it and re-activates the box below. MessageBoxOpen stays
 * true while any box is on the stack.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 提示框: 一段文字加一个或两个按钮, 新弹出的框盖住旧的, 关掉后旧的再显示
/// </summary>
public class MessageBox : MonoBehaviour
{
    public delegate void Callback();

    public static bool MessageBoxOpen = false;

    private const string m_sPrefabName = "ui_messagebox";
    private static List<MessageBox> m_lBoxes = new List<MessageBox>();

    private Callback m_onYes = null;
    private Callback m_onNo = null;
    private float m_fTime = 0.0f;      // 大于0时到时自动关闭

    public static void Create(string text, string yes, string no = null, Callback onYes = null, Callback onNo = null, float time = 0)
    {
        // Boxes go on the top panel when there is one; otherwise they fall back to the 2D root.
        GameObject parent = StateManager.share.gui_top_panel;
        if (parent == null)
        {
            parent = StateManager.share.gui_2d_root;
        }

        GameObject prefab = ResManager.LoadRes<GameObject>(m_sPrefabName);
        GameObject obj = NGUITools.AddChild(parent, prefab);
        MessageBox box = obj.AddComponent<MessageBox>();
        box.Init(text, yes, no, onYes, onNo, time);

        // 只显示最上面的一个
        if (m_lBoxes.Count > 0)
        {
            MessageBox last = m_lBoxes[m_lBoxes.Count - 1];
            // A box destroyed outside Close, for example with its scene, compares equal to null
            // and is skipped.
            if (last != null)
            {
                last.gameObject.SetActive(false);
            }
        }
        m_lBoxes.Add(box);
        MessageBoxOpen = true;
    }

    private void Init(string text, string yes, string no, Callback onYes, Callback onNo, float time)
    {
        m_onYes = onYes;
        m_onNo = onNo;
        // A time of 0 means the box never closes on its own; it stays until a button is pressed.
        m_fTime = time;

        UILabel textLabel = GenericHelper.FindChildWidgetByName<UILabel>(gameObject, "msgbox_text", true);
        if (textLabel != null)
        {
            textLabel.text = text;
        }

        GameObject btnYes = GenericHelper.FindChildByName(gameObject, "msgbox_yes", true);
        SetButton(btnYes, yes, OnBtnYes);

        GameObject btnNo = GenericHelper.FindChildByName(gameObject, "msgbox_no", true);
        SetButton(btnNo, no, OnBtnNo);
    }

    private void SetButton(GameObject btn, string text, UIEventListener.VoidDelegate onClick)
    {
        if (btn == null)
        {
            return;
        }

        // An empty or null label hides the button, so leaving no out gives a single-button box.
        if (string.IsNullOrEmpty(text))
        {
            btn.SetActive(false);
            return;
        }

        btn.SetActive(true);
        UILabel label = GenericHelper.FindChildWidgetByName<UILabel>(btn, "Label", true);
        if (label != null)
        {
            label.text = text;
        }
        GenericHelper.NGUIOnClick(btn, onClick);
    }

    void Update()
    {
        if (m_fTime > 0.0f)
        {
            m_fTime -= Time.deltaTime;
            if (m_fTime <= 0.0f)
            {
                Close();
            }
        }
    }

    void OnBtnYes(GameObject go)
    {
        // The callback is copied first because Close clears m_onYes. The callback then runs with
        // the box already closed, so a box it opens goes on top of the one just re-shown.
        Callback cb = m_onYes;
        Close();
        if (cb != null)
        {
            cb();
        }
    }

    void OnBtnNo(GameObject go)
    {
        Callback cb = m_onNo;
        Close();
        if (cb != null)
        {
            cb();
        }
    }

    private void Close()
    {
        m_fTime = 0.0f;
        m_onYes = null;
        m_onNo = null;

        m_lBoxes.Remove(this);
        Destroy(gameObject);

        // 显示下面的一个
        m_lBoxes.RemoveAll(x => x == null);
        if (m_lBoxes.Count > 0)
        {
            m_lBoxes[m_lBoxes.Count - 1].gameObject.SetActive(true);
        }
        MessageBoxOpen = m_lBoxes.Count > 0;
    }
}
