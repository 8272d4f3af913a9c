/*
 * Hides a tip after m_fStayTime seconds, or as soon as another instance is shown, using the static
 * counter as a shared claim on which tip is newest.
 */
using UnityEngine;

public class TipsDisplay : MonoBehaviour
{
    
	public float m_fStayTime = 1.0f;							//停留时间
	
	private float m_fStartTime = 0.0f;
	
	public static int m_nIndex = 0;
	
	public int m_nSelfIndex = 0;

	void Start ()
	{
		m_fStartTime = 0.0f;
	}
	
	void Update ()
	{
        if (gameObject.activeSelf)
		{
            if (m_fStartTime == 0.0f)
            {
                m_fStartTime = Time.time;
                // The counter wraps from 10000 back to 0.
                if (m_nIndex < 10000)
                {
                    m_nIndex++;
                }
                else
                {
                    m_nIndex = 0;
                }
                m_nSelfIndex = m_nIndex;
            }
            else if (m_nIndex != m_nSelfIndex || (Time.time - m_fStartTime >= m_fStayTime))
            {
                // Resetting the start time makes the tip claim a fresh index when it is shown
                // again.
                m_fStartTime = 0.0f;
                gameObject.SetActive(false);
            }
		}
		else
		{
			m_nSelfIndex = 0;
			m_fStartTime = 0.0f;
		}
	}
}
