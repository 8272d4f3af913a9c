/*
 * Plays a keyframed scale pulse on this object by multiplying a base scale, taken from localScale,
 * by a factor that moves between table entries. Play (or Init, which leaves playback off) resets
 * the cursor and factor. Each Update then advances through the keyframes, can move the base toward
 * a BattlePlayer's scale, and writes the result to localScale.
 */
using UnityEngine;

public class AutoScale : MonoBehaviour 
{
	private int m_nCurrentIndex;
	private float m_fCurrentUseTime;

	public bool m_bLoop;
	/// <summary>
	/// Scale factors per keyframe. Update picks this table or one of the flatter ones below by base
	/// X scale, so larger objects pulse less.
	/// </summary>
	public float[] m_fPos = {1.0f, 1.5f, 1.5f, 1.4f, 1.6f, 1.6f, 1.0f, 1.0f };
	public float[] m_fPos1 = {1.0f, 1.35f, 1.35f, 1.25f, 1.5f, 1.5f, 1.0f, 1.0f };
	public float[] m_fPos2 = {1.0f, 1.3f, 1.3f, 1.2f, 1.37f, 1.37f, 1.0f, 1.0f };
	public float[] m_fPos3 = {1.0f, 1.1f, 1.1f, 1.05f, 1.2f, 1.2f, 1.0f, 1.0f };

	/// <summary>
	/// Cumulative frame numbers at 30 per second; a keyframe lasts the gap from the previous entry,
	/// e.g. index 4 lasts 6-4=2 frames, about 0.067 s.
	/// </summary>
	public int[] m_nFrame = {0, 2, 3, 4, 6, 7, 15, 30 };

	private float m_fOldScaleX, m_fOldScaleY, m_fOldScaleZ;
	private float m_fControllerScale, m_fTransScale;
	private float m_fAdjustValue;

	private bool m_bPlay;

	public float m_fSpeed = 1;
	public BattlePlayer mPlayer;
	
	private void Awake()
	{
		Init();
	}
	
	private void Start () 				
	{
	
	}
	
	private void Update () 
	{
		if (!m_bPlay) return;

		float[] pos;
		// Checked from the largest threshold down: base X 5.5 gets m_fPos2, 2.9 gets m_fPos.
		if (m_fOldScaleX >= 7)
			pos = m_fPos3;
		else if(m_fOldScaleX >= 5)
			pos = m_fPos2;
		else if (m_fOldScaleX >= 3)
			pos = m_fPos1;
		else
			pos = m_fPos;

		if (m_nCurrentIndex < pos.Length && m_nCurrentIndex < m_nFrame.Length)
		{
			float target_scale = pos[m_nCurrentIndex] * m_fAdjustValue;
			int frame = m_nFrame[m_nCurrentIndex];
			// Index 0 uses its raw frame, 0 by default, so the first keyframe snaps at once.
			if (m_nCurrentIndex - 1 >= 0)
				frame = m_nFrame[m_nCurrentIndex] - m_nFrame[m_nCurrentIndex - 1];

			float need_time = frame / 30.0f;
			if (need_time == 0)
			{
				m_fControllerScale = target_scale;
				m_nCurrentIndex++;
				m_fTransScale = 0;
				m_fCurrentUseTime = 0;
			}
			else
			{
				// Zero means a new keyframe, so the delta is computed once. An unchanged target
				// (1.5 to 1.5 at index 2) holds the factor for the keyframe's duration.
				if (m_fTransScale == 0)
				{
					m_fTransScale = target_scale - m_fControllerScale;
					if (m_fTransScale == 0)
					{
						m_fCurrentUseTime += Time.deltaTime;
						if (m_fCurrentUseTime >= need_time)
						{
							m_fControllerScale = target_scale;
							m_nCurrentIndex++;
							m_fTransScale = 0;
							m_fCurrentUseTime = 0;
						}
					}
				}
				else
				{
					bool bAdd = true;
					if (m_fTransScale < 0)
						bAdd = false;

					// Linear at m_fSpeed: 1.0 to 1.5 over 2/30 s moves 7.5 per second. Overshoot
					// is clamped, and the index advances only when the duration has also elapsed.
					m_fControllerScale += m_fTransScale * (1 / need_time) * m_fSpeed * Time.deltaTime;
					m_fCurrentUseTime += Time.deltaTime;
					if (bAdd)
					{
						if (m_fControllerScale >= target_scale)
						{
							m_fControllerScale = target_scale;
							if (m_fCurrentUseTime >= need_time)
							{
								m_nCurrentIndex++;
								m_fTransScale = 0;
								m_fCurrentUseTime = 0;
							}
						}
					}
					else
					{
						if (m_fControllerScale <= target_scale)
						{
							m_fControllerScale = target_scale;
							if (m_fCurrentUseTime >= need_time)
							{
								m_nCurrentIndex++;
								m_fTransScale = 0;
								m_fCurrentUseTime = 0;
							}
						}
					}
				}
			}
		}
		else
		{
			// Looping restarts at factor 1. Otherwise Update stops touching the transform.
			if (m_bLoop)
			{
				m_fControllerScale = 1;
				m_nCurrentIndex = 0;
				m_fTransScale = 0;
				m_fCurrentUseTime = 0;
			}
			else
			{
				m_bPlay = false;
			}
		}

		if (mPlayer != null)
		{
			// LastScale moves at most 0.1 per frame toward NewScale, e.g. 1.0 to 1.25 takes 1.1,
			// 1.2, 1.25. The base is then rebased on OrgScale.
			float new_scale = mPlayer.NewScale;
			float newScale = mPlayer.LastScale;
			bool change = false;

			if (new_scale > newScale)
			{
				newScale += 0.1f;
				if (newScale > new_scale)
					newScale = new_scale;
				change = true;
			}
			else if (new_scale < newScale)
			{
				newScale -= 0.1f;
				if (newScale < new_scale)
					newScale = new_scale;
				change = true;
			}

			if (change)
			{
				mPlayer.LastScale = newScale;
				Vector3 temp = mPlayer.OrgScale;
				Vector3 _scale = new Vector3(temp.x * newScale, temp.y * newScale, temp.z * newScale);
				m_fOldScaleX = _scale.x;
				m_fOldScaleY = _scale.y;
				m_fOldScaleZ = _scale.z;
			}
		}

		// The lower clamp keeps the pulse from shrinking below the base.
		float scale_x = m_fOldScaleX * m_fControllerScale;
		scale_x = Mathf.Clamp(scale_x, m_fOldScaleX, 999);
		float scale_y = m_fOldScaleY * m_fControllerScale;
		scale_y = Mathf.Clamp(scale_y, m_fOldScaleY, 999);
		float scale_z = m_fOldScaleZ * m_fControllerScale;
		scale_z = Mathf.Clamp(scale_z, m_fOldScaleZ, 999);
		this.gameObject.transform.localScale = new Vector3( scale_x, scale_y, scale_z);
	}
	
	public void Init()
	{
		m_nCurrentIndex = 0;
		m_fCurrentUseTime = 0;
		m_fOldScaleX = this.gameObject.transform.localScale.x;
		m_fOldScaleY = this.gameObject.transform.localScale.y;
		m_fOldScaleZ = this.gameObject.transform.localScale.z;
		m_fControllerScale = 1;
		m_fTransScale = 0;
		m_fAdjustValue = 1;
		m_bPlay = false;
	}
	
	public void Play()
	{
		m_nCurrentIndex = 0;
		m_fCurrentUseTime = 0;
		m_fOldScaleX = this.gameObject.transform.localScale.x;
		m_fOldScaleY = this.gameObject.transform.localScale.y;
		m_fOldScaleZ = this.gameObject.transform.localScale.z;
		m_fControllerScale = 1;
		m_fTransScale = 0;
		m_fAdjustValue = 1;
		m_bPlay = true;
	}
	
	public bool IsPlay()
	{
		return m_bPlay;
	}
}
