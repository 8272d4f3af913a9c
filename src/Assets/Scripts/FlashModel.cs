/*
 * Makes a model blink by cycling the alpha of its child mesh renderers. Start moves their
 * materials to a transparent shader. Update then loops through four states (fade out, pause, fade
 * in, pause) and writes the current alpha into each material that is not skipped.
 */
using UnityEngine;

public class FlashModel : MonoBehaviour {
	private enum FadeStatus
	{
		FS_FadeIn = 0,
		FS_FadeInWaiting,
		FS_FadeOut,
		FS_FadeOutWaiting,
		FS_Max
	}

	private FadeStatus 	m_nFadeStatus;
	private float  		m_fAlpha;
	private float  		m_fFadeSpeed;
	private float  		m_fWaitTime;
	private float  		m_fFadeFinishedTime;
	public MeshRenderer[] m_meshRendererlist;

	// Use this for initialization
	void Start () {
		// Starting in fade-out at full alpha means the model is visible at first and dims at once.
		// At 12 alpha per second one fade takes about 1/12 s, so with two 0.1 s pauses a full
		// blink lasts about 0.37 s.
		m_nFadeStatus = FadeStatus.FS_FadeOut;
		m_fAlpha = 1.0f;
		m_fFadeSpeed = 12.0f;
		m_fWaitTime = 0.1f;
		m_fFadeFinishedTime = 0;
		m_meshRendererlist = gameObject.GetComponentsInChildren<MeshRenderer>(true);

		if (m_meshRendererlist != null)
		{
			for (int i = 0;i < m_meshRendererlist.Length;i++)
			{
				if (m_meshRendererlist[i] != null)
				{
					// Renderers named with shadow or Plane keep their shader, but Update skips
					// only shadow, so Plane materials still receive the alpha.
					if(m_meshRendererlist[i].gameObject.name.Contains("shadow") || m_meshRendererlist[i].gameObject.name.Contains("Plane"))
					{
						continue;
					}
					
					m_meshRendererlist[i].material.shader = Shader.Find("Legacy Shaders/Transparent/Diffuse");
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		switch(m_nFadeStatus)
		{
			case FadeStatus.FS_FadeIn:

					// Alpha is not clamped, so it can pass 1 or fall below 0 by up to one frame's
					// step before the state changes.
					m_fAlpha += m_fFadeSpeed * Time.deltaTime;
					if (m_fAlpha >= 1.0f)
					{
						m_nFadeStatus = FadeStatus.FS_FadeInWaiting;
						m_fFadeFinishedTime = Time.time;
					}
					break;
			case FadeStatus.FS_FadeInWaiting:
					if (Time.time > m_fFadeFinishedTime + m_fWaitTime)
					{
						m_nFadeStatus = FadeStatus.FS_FadeOut;
					}
					break;
			case FadeStatus.FS_FadeOut:

					m_fAlpha -= m_fFadeSpeed * Time.deltaTime;
					if (m_fAlpha <= 0)
					{
						m_nFadeStatus = FadeStatus.FS_FadeOutWaiting;
						m_fFadeFinishedTime = Time.time;
					}
					break;
			case FadeStatus.FS_FadeOutWaiting:
					if (Time.time > m_fFadeFinishedTime + m_fWaitTime)
					{
						m_nFadeStatus = FadeStatus.FS_FadeIn;
					}
					break;

			default:
					break;
		}

		if (m_meshRendererlist != null)
		{
			for (int i = 0;i < m_meshRendererlist.Length;i++)
			{
				if (m_meshRendererlist[i] != null)
				{
					if(m_meshRendererlist[i].gameObject.name.Contains("shadow"))
					{
						continue;
					}
					m_meshRendererlist[i].material.color = new Color(m_meshRendererlist[i].material.color.r,
					                                                 m_meshRendererlist[i].material.color.g,
					                                                 m_meshRendererlist[i].material.color.b,
					                                                 m_fAlpha);
				}
			}
		}
	}
}
