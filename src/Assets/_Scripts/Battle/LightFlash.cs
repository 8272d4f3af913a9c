/*
 * PlayLightFlash finds the light sprite once and restarts the Flash coroutine. Flash switches the
 * alpha between 0.2 and 1.0 flashCount times, then settles at 1.0 or 0.3 depending on
 * SetPlayerLight. With the defaults one flash lasts 3 × 2 × 0.15 = 0.9 seconds.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 语音播放时的指示灯: 闪烁几次后保持亮或灭
/// </summary>
public class LightFlash : MonoBehaviour
{
    public string lightName = "PlayMark";   // 指示灯的子物体名
    public int flashCount = 3;              // 闪烁次数
    public float flashInterval = 0.15f;     // 每次亮/灭的时间

    private bool m_bPlayerLight = true;
    private UISprite m_uiLight = null;

    public void SetPlayerLight(bool on)
    {
        m_bPlayerLight = on;
    }

    public void PlayLightFlash()
    {
        if (m_uiLight == null)
        {
            m_uiLight = GenericHelper.FindChildWidgetByName<UISprite>(gameObject, lightName, true);
        }
        // Unity cannot start a coroutine on an inactive object, so an inactive light is not
        // flashed.
        if (m_uiLight == null || !gameObject.activeInHierarchy)
        {
            return;
        }

        // Stopping by name first cancels any flash already running, so repeated calls restart the
        // sequence.
        StopCoroutine("Flash");
        StartCoroutine("Flash");
    }

    IEnumerator Flash()
    {
        for (int i = 0; i < flashCount; ++i)
        {
            m_uiLight.alpha = 0.2f;
            yield return new WaitForSeconds(flashInterval);
            m_uiLight.alpha = 1.0f;
            yield return new WaitForSeconds(flashInterval);
        }
        // SetPlayerLight called during a flash takes effect here, at the end of the sequence.
        m_uiLight.alpha = m_bPlayerLight ? 1.0f : 0.3f;
    }
}
