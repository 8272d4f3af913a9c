/*
 * Routes NGUI clicks through one shared handler: AddOnClick stores a callback per GameObject in a
 * static map, attaches a click sound and points the object's UIEventListener.onClick at OnClick,
 * which looks the callback up at click time. Unregister drops the entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEventManager
{
    public static Dictionary<GameObject, UIEventListener.VoidDelegate> map = new Dictionary<GameObject, UIEventListener.VoidDelegate>();
    /// <summary>
    /// One-shot flag: when set, the next dispatched click runs its callback twice and then clears
    /// it.
    /// </summary>
    public static bool TwiceCallback = false;

    public static void AddOnClick(BoxCollider bc, UIEventListener.VoidDelegate onClickCallBack, 
                                  string soundName = null)
    {
        if (bc == null) return;
        AddSound(bc, soundName);

        GameObject go = bc.gameObject;
        // Registering the same object again replaces its callback.
        if (map.ContainsKey(go)) map[go] = onClickCallBack;
        else map.Add(go, onClickCallBack);
        // Assignment rather than +=, so any other onClick handler on this listener is replaced.
        UIEventListener.Get(go).onClick = OnClick;
    }

    static void OnClick(GameObject go)
    {
        if (go == null) return;

        try
        {
            UIEventListener.VoidDelegate callback;
            if (!map.TryGetValue(go, out callback))
            {
                Debug.LogError("UIEventManager: callback not found at " + go.name);
                // Happens for objects whose entry was removed by Unregister but whose listener
                // still calls OnClick.
                return;
            }
            if (callback == null)
            {
                Debug.LogError("UIEventManager: callback is null at + " + go.name);
                return;
            }
            callback(go);
            if (TwiceCallback)
            {
                TwiceCallback = false;
                callback(go);
            }

        }
        catch (System.Exception e)
        {
            // Exceptions thrown by callbacks are logged and not rethrown.
            Debug.LogException(e); 
        }
    }

    static void AddSound(BoxCollider collider, string soundName)
    {
        string s = collider.name.ToLower();

        if (string.IsNullOrEmpty(soundName))
        {
            // The default sound comes from the lowered collider name: "BtnClose" contains "close",
            // so it gets "cancel".
            if (s.Contains("close") || s.Contains("back") || s.Contains("cancel"))
            {
                soundName = "cancel";
            }
            else
            {
                soundName = "click";
            }
        }

        UIPlaySound comPlaySound = collider.GetComponent<UIPlaySound>();
        if (comPlaySound == null)
            comPlaySound = collider.gameObject.AddComponent<UIPlaySound>();
        comPlaySound.audioClip = AudioManager.AudioMgr.LoadSound(soundName, string.Empty); ;

        // Volume is fixed at registration, using the music volume when sound effects are on and 0
        // otherwise.
        if (StateSettings.isSoundEffectOn)
        {
            comPlaySound.volume = AudioManager.AudioMgr.m_fMusicVolume;
        }
        else
        {
            comPlaySound.volume = 0.0f;
        }
    }

    public static void Unregister(GameObject go)
    {
        if (map.ContainsKey(go))
        {
            map.Remove(go);
        }
    }
}
