/*
 * Loops a two-step tutorial animation and turns it to point toward a followed object. First the
 * arrow drops at m_fClickSpeed until its local y is 10. Then the arrow and joystick group slides
 * along x at m_fMoveSpeed until it reaches m_fArrowSystemX. On the following frame both are put
 * back, the arrow at y 50 and the group at the origin, and the loop starts again; StartAnim
 * performs the same reset on demand.
 */
using UnityEngine;

public class TutorialAnimation : MonoBehaviour
{

	public GameObject m_objTutoAnim = null;
	public GameObject m_objArrowAndJoyCircle = null;
	public GameObject m_objArrow = null;
	
	public GameObject m_objself = null;
	public GameObject m_objFollowPlayer = null;
	
	public float m_fArrowSystemX = 0.2f;
	public float m_fClickSpeed = 200.0f;
	public float m_fMoveSpeed = 100.0f;
	
	private float m_fDirection = 0.0f;
	
	private bool m_bClick = false;
	private bool m_bOver = true;
	// Use this for initialization
	void Start ()
	{
		m_bClick = false;
		m_bOver = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_bClick == false)
		{
			if (m_objArrow != null)
			{
				if (m_objArrow.transform.localPosition.y > 10.0f)
				{
					// Starting from y 50 at the default 200 per second, the drop takes 0.2
					// seconds.
					m_objArrow.transform.localPosition -= new Vector3(0.0f, Time.deltaTime*m_fClickSpeed, 0.0f);
				}
				
				if (m_objArrow.transform.localPosition.y <= 10.0f)
				{
					m_objArrow.transform.localPosition = new Vector3(m_objArrow.transform.localPosition.x, 10.0f, m_objArrow.transform.localPosition.z);
					m_bClick = true;
				}
			}
		}
		else
		{
			if (m_objArrowAndJoyCircle != null)
			{
				if (m_bOver == false)
				{
					if (m_objArrowAndJoyCircle.transform.localPosition.x < m_fArrowSystemX)
					{
						m_objArrowAndJoyCircle.transform.localPosition += new Vector3(Time.deltaTime*m_fMoveSpeed, 0.0f, 0.0f);
					}
					
					if (m_objArrowAndJoyCircle.transform.localPosition.x >= m_fArrowSystemX)
					{
						m_bOver = true;
					}
				}
				else
				{
					if (m_objArrow != null)
					{
						m_objArrow.transform.localPosition = new Vector3(0.0f, 50.0f, 0.0f);
					}
					m_objArrowAndJoyCircle.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					m_bClick = false;
					m_bOver = false;
				}
			}
		}
		
		// Missing references only skip the turning below; the animation above still runs.
		if (m_objself == null || m_objFollowPlayer == null || m_objTutoAnim == null)
		{
			return;
		}
		
		

		Vector3 pDC = m_objFollowPlayer.transform.position - m_objself.transform.position;
		pDC.y = 0.0f;
		pDC = pDC.normalized;
		m_fDirection = Vector3.Dot(pDC, m_objself.transform.forward);
		Vector3 pointLineHead = Vector3.Cross(pDC,m_objself.transform.forward);
		if (m_fDirection > 1.0f)
		{
			m_fDirection = 1.0f;
		}
		if (m_fDirection < -1.0f)
		{
			m_fDirection = -1.0f;
		}
		// Uses the same angle method as the screen-edge marker, but with local Euler angles: a
		// clamped dot product, Acos in degrees, the sign from the cross product's y, then minus
		// the self yaw.
		float fAngleOfroot = m_objself.transform.localEulerAngles.y;
		if (m_objself.transform.localEulerAngles.y < 0.0f)
		{
			fAngleOfroot += 360.0f;
		}
		
		m_fDirection = Mathf.Acos(m_fDirection) * 57.29578f;
		m_objTutoAnim.transform.localEulerAngles = new Vector3(0.0f, 0.0f, m_fDirection * (pointLineHead.y > 0.0f ? 1.0f : -1.0f) + fAngleOfroot * -1.0f);
		
		if (m_objArrow != null)
		{
			// Sets the arrow's local z to -45 minus the animation's z, so if the arrow sits under
			// the animation object its net turn stays at -45.
			m_objArrow.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -45.0f - m_objTutoAnim.transform.localEulerAngles.z);
		}
	}
	
	public void StartAnim()
	{
		if (m_objArrow != null)
		{
			m_objArrow.transform.localPosition = new Vector3(0.0f, 50.0f, 0.0f);
		}
		m_objArrowAndJoyCircle.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		m_bClick = false;
		m_bOver = false;
	}
}
