/*
 * Shows a screen-edge marker pointing toward a followed object whenever that object is outside the
 * main camera's view. Update hides the marker when a reference is missing or the target is on
 * screen. Otherwise it turns the marker by the flat angle between the self object's forward and
 * the target, and places it on the border of a rectangle with half-extents m_fWidth and m_fHeight.
 */
using UnityEngine;

public class ScreenFollowPlayerMove : MonoBehaviour
{
	public GameObject m_objself = null;
	public GameObject m_objFollowPlayer = null;
	public RectTransform m_objImg = null;
	
	public float m_fWidth = 0.0f;
	public float m_fHeight = 0.0f;
	
	private float m_fDirection = 0.0f;
	// Use this for initialization
	void Awake ()
	{
		m_fWidth = 300.0f;
		m_fHeight = 200.0f;
		m_fDirection = 0.0f;
	}
	
	void Start()
	{
		UISprite pSprite = GetComponentInChildren<UISprite>();
		if (pSprite != null)
		{
			// Pulls the rectangle in from 640 by 360 by half the sprite's size, so the sprite
			// stays within those bounds.
			m_fWidth = (float)(640.0f - pSprite.width / 2.0f);
			m_fHeight = (float)(360.0f - pSprite.height / 2.0f);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if(m_objself == null || m_objFollowPlayer == null || m_objImg == null)
		{
			if (m_objImg != null)
			{
				m_objImg.gameObject.SetActive(false);
			}
			return;
		}
		
		Vector3 pScreenPos = Camera.main.WorldToViewportPoint (m_objFollowPlayer.transform.position);
		// Orthographic cameras skip the z test; for perspective cameras z must be positive so that
		// points behind the camera are not counted as visible.
		bool bInCamera = (Camera.main.orthographic || pScreenPos.z > 0) && pScreenPos.x > 0 && pScreenPos.x < 1 && pScreenPos.y > 0 && pScreenPos.y < 1;
		if (bInCamera)
		{
			m_objImg.gameObject.SetActive(false);
			return;
		}
		
		m_objImg.gameObject.SetActive(true);
		Vector3 pDC = m_objFollowPlayer.transform.position - m_objself.transform.position;
		pDC.y = 0.0f;
		pDC = pDC.normalized;
		m_fDirection = Vector3.Dot(pDC, m_objself.transform.forward);
		// Keeps the value inside Acos's [-1, 1] domain despite rounding.
		if (m_fDirection > 1.0f)
		{
			m_fDirection = 1.0f;
		}
		if (m_fDirection < -1.0f)
		{
			m_fDirection = -1.0f;
		}
		float fAngleOfroot = m_objself.transform.eulerAngles.y;
		if (m_objself.transform.eulerAngles.y < 0.0f)
		{
			fAngleOfroot += 360.0f;
		}
        Vector3 cross = Vector3.Cross(pDC,m_objself.transform.forward);
		// 57.29578 converts radians to degrees; cross.y picks the sign, which is negative when the
		// target lies to the right of forward, and the self yaw is then subtracted.
		m_fDirection = Mathf.Acos(m_fDirection) * 57.29578f;
		m_objImg.transform.eulerAngles = new Vector3(0.0f, 0.0f, m_fDirection * (cross.y > 0.0f ? 1.0f : -1.0f) + fAngleOfroot * -1.0f);

		float fRealAngle = m_objImg.transform.eulerAngles.z;
		if (m_objImg.transform.eulerAngles.y < 0.0f)
		{
			fRealAngle += 360.0f;
		}
		else if (m_objImg.transform.eulerAngles.y > 360.0f)
		{
			fRealAngle -=360.0f;
		}
		
		Vector3 pos = Vector3.zero;
		// Walks the border counterclockwise from the top-right corner, 90 degrees per edge. With
		// width 300, 45 gives x = 300 - 0.5 * 600 = 0, the middle of the top edge, and 135 gives
		// the middle of the left edge.
		if (fRealAngle >= 0 && fRealAngle <= 90.0f)
		{
			pos.x = m_fWidth - (fRealAngle / 90.0f) * (2.0f*m_fWidth);
			pos.y = m_fHeight;
		}
		else if (fRealAngle > 90.0f && fRealAngle <= 180.0f)
		{
			pos.x = -m_fWidth;
			pos.y = m_fHeight - ((fRealAngle - 90.0f) / 90.0f) * (2.0f*m_fHeight);
		}
		else if (fRealAngle > 180.0f && fRealAngle <= 270.0f)
		{
			pos.x = ((fRealAngle - 180.0f) / 90.0f) * (2.0f*m_fWidth) + -m_fWidth;
			pos.y = -m_fHeight;
		}
		else if (fRealAngle > 270.0f && fRealAngle <= 360.0f)
		{
			pos.x = m_fWidth;
			pos.y = ((fRealAngle - 270.0f) / 90.0f) * (2.0f*m_fHeight) + -m_fHeight;
		}
		
		m_objImg.transform.localPosition = pos;
	}
	
	/// <summary>
	/// Unity's null check also reports destroyed objects as null.
	/// </summary>
	public bool IsFollowPlayerActive()
	{
		return m_objFollowPlayer != null;
	}
	
	public bool IsSelfPlayerActive()
	{
		return m_objself != null;
	}

}
