/*
 * Slides a row of buttons along local x between two layouts: spread from x -51 in 96-unit steps
 * toward smaller x, or collapsed onto x 45. Toggle starts a move only from a resting state and
 * tells StateCommon which scale image to show; Update advances the move each frame and settles the
 * state once every button reaches its target.
 */
using UnityEngine;

public class TweenScaleAnimation : MonoBehaviour
{
	public GameObject[] m_objBtnList;
	/// <summary>
	/// Copied from the array length in Start; later changes to the array are not seen.
	/// </summary>
	private int m_nObjNumber;
	enum SCALE_STATE
	{
		SS_NORMAL = 0,
		SS_SCALING_N2S,
		SS_SCALING_S2N,
		SS_SCALED,
		SS_MAX
	};
	/// <summary>
	/// NORMAL is the spread layout, SCALED the collapsed one; the two SCALING states are moves in
	/// progress toward them.
	/// </summary>
	private SCALE_STATE	m_nState;
	private float m_fSpeed = 900.0f;
	
	void Start()
	{
		if (m_objBtnList != null)
		{
			m_nObjNumber = m_objBtnList.Length;
		}
		m_nState = SCALE_STATE.SS_NORMAL;
	}
	
	void Update()
	{
		if (m_objBtnList == null)
			return;
		
		if (m_nState == SCALE_STATE.SS_SCALING_N2S)
		{
			bool bFinished = true;
			for (int i = 0; i < m_nObjNumber; i++)
			{
				if (m_objBtnList[i] != null)
				{
					if (i + 1 < m_nObjNumber)
					{
						if (m_objBtnList[i + 1] != null)
						{
							// Button i moves at (900 + (i+1)*900) units per second, so 1800 for
							// the first and 2700 for the second; a non-last button moves only
							// while the next one exists.
							m_objBtnList[i].transform.localPosition += new Vector3((m_fSpeed + (i + 1) * 900) * Time.deltaTime, 0, 0);
							if ((i - 1 >= 0) &&  (m_objBtnList[i - 1] != null))
							{
								// Later buttons are faster but cannot pass the one before them, so
								// they stack at its x.
								if (m_objBtnList[i].transform.localPosition.x >= m_objBtnList[i - 1].transform.localPosition.x )
								{
									m_objBtnList[i].transform.localPosition = new Vector3(m_objBtnList[i - 1].transform.localPosition.x, m_objBtnList[i].transform.localPosition.y, m_objBtnList[i].transform.localPosition.z);
								}
							}
						}
					}
					else
					{
						m_objBtnList[i].transform.localPosition += new Vector3((m_fSpeed + (i + 1) * 900) * Time.deltaTime, 0, 0);
						if ((i - 1 >= 0) &&  (m_objBtnList[i - 1] != null))
						{
							if (m_objBtnList[i].transform.localPosition.x >= m_objBtnList[i - 1].transform.localPosition.x )
							{
								m_objBtnList[i].transform.localPosition = new Vector3(m_objBtnList[i - 1].transform.localPosition.x, m_objBtnList[i].transform.localPosition.y, m_objBtnList[i].transform.localPosition.z);
							}
						}
					}
					if (m_objBtnList[i].transform.localPosition.x >= 45)
					{
						m_objBtnList[i].transform.localPosition = new Vector3(45, m_objBtnList[i].transform.localPosition.y, m_objBtnList[i].transform.localPosition.z);
					}
					// The move finishes only when every present button has been clamped to exactly
					// 45.
					if (m_objBtnList[i].transform.localPosition.x < 45)
					{
						bFinished = false;
					}
				}
			}
			
			if (bFinished == true)
			{
				m_nState = SCALE_STATE.SS_SCALED;
			}
		}
		else if (m_nState == SCALE_STATE.SS_SCALING_S2N)
		{
			bool bFinished = true;
			for (int i = 0; i < m_nObjNumber; i++)
			{
				if (m_objBtnList[i] != null)
				{
					if (i - 1 >= 0)
					{
						if (m_objBtnList[i - 1] != null)
						{
							m_objBtnList[i].transform.localPosition -= new Vector3((m_fSpeed + (i + 1) * 900) * Time.deltaTime, 0, 0);
							// Each button may sit no more than 96 below the previous one's x,
							// which produces the 96-unit spacing.
							if (m_objBtnList[i].transform.localPosition.x < m_objBtnList[i - 1].transform.localPosition.x - 96)
							{
								m_objBtnList[i].transform.localPosition = new Vector3(m_objBtnList[i - 1].transform.localPosition.x - 96, m_objBtnList[i].transform.localPosition.y, m_objBtnList[i].transform.localPosition.z);
							}
						}
						else
						{
							m_objBtnList[i].transform.localPosition -= new Vector3((m_fSpeed + (i + 1) * 900) * Time.deltaTime, 0, 0);
						}
					}
					else
					{
						m_objBtnList[i].transform.localPosition -= new Vector3((m_fSpeed + (i + 1) * 900) * Time.deltaTime, 0, 0);
					}
					
					if (i == 0)
					{
						if (m_objBtnList[i].transform.localPosition.x <= -51)
						{
							m_objBtnList[i].transform.localPosition = new Vector3(-51, m_objBtnList[i].transform.localPosition.y, m_objBtnList[i].transform.localPosition.z);
							continue;
						}
					}
					if (i == (m_nObjNumber - 1))
					{
						// Floor for the last button; with 3 buttons it is -339, while the trailing
						// rule already stops it at -243.
						if (m_objBtnList[i].transform.localPosition.x <= -(51 + m_nObjNumber * 96))
						{
							m_objBtnList[i].transform.localPosition = new Vector3(-(51 + m_nObjNumber * 96), m_objBtnList[i].transform.localPosition.y, m_objBtnList[i].transform.localPosition.z);
						}
					}
				}
			}

			// Finishing needs the exact positions -51, -147, -243 and so on; the clamps above
			// assign exactly these values, so equality is reached.
			for (int i = 0; i < m_nObjNumber; i++)
			{
				if (m_objBtnList[i].transform.localPosition.x != -(51 + i * 96))
				{
					bFinished = false;
				}
			}
			
			if (bFinished == true)
			{
				m_nState = SCALE_STATE.SS_NORMAL;
			}
		}
	}
	
	public void Toggle()
	{
		// Calls made while a move is in progress are ignored.
		if (m_nState == SCALE_STATE.SS_NORMAL)
		{
			m_nState = SCALE_STATE.SS_SCALING_N2S;
			StateCommon.share.ChangeScaleImage(true);
		}
		else if (m_nState == SCALE_STATE.SS_SCALED)
		{
			m_nState = SCALE_STATE.SS_SCALING_S2N;
			StateCommon.share.ChangeScaleImage(false);
		}
	}
}
