/*
 * Lets the user spin a 3D character by dragging with the left mouse button inside a screen
 * rectangle. Start converts two corner markers to screen points. Each Update, unless a message box
 * or tutorial is open, tests the pointer and rotates the model about the up axis by the horizontal
 * drag.
 */
using UnityEngine;

public class CharacterControl : MonoBehaviour 
{
	private Vector3 m_vMousePos;
	
	private Animation m_Anim3DModel;

	public GameObject m_obj3DModelParent;

	public GameObject m_objTopLeft = null;
	public GameObject m_objButtomRight = null;

	UICamera m_Camera = null;

	Vector3 m_vTopLeft = new Vector3(0, 0, 0);
	Vector3 m_vButtomRight = new Vector3(0, 0, 0);

	bool m_bMouseOver = false;
	
	private void Start()
	{
		m_vMousePos = Vector3.zero;

		m_Anim3DModel = m_obj3DModelParent.GetComponentInChildren<Animation>();

		m_Camera = FindObjectOfType(typeof(UICamera)) as UICamera;
		// Without the camera, the rectangle stays at zero and the pointer never counts as inside.
		if (m_Camera != null && m_objTopLeft != null && m_objButtomRight != null)
		{
			Vector3 _vPos = m_Camera.GetComponent<Camera>().WorldToViewportPoint(m_objTopLeft.transform.position);
			m_vTopLeft = m_Camera.GetComponent<Camera>().ViewportToScreenPoint(_vPos);

			_vPos = m_Camera.GetComponent<Camera>().WorldToViewportPoint(m_objButtomRight.transform.position);
			m_vButtomRight = m_Camera.GetComponent<Camera>().ViewportToScreenPoint(_vPos);
		}

		m_bMouseOver = false;
	}
	
	private void Update()
	{
		if (MessageBox.MessageBoxOpen)
		{
			return;
		}

		if (TutorialManager.TutorialOpen )
		{
			return;
		}

		checkTouchPoint();
		updateCharacter();
	}

	void checkTouchPoint()
	{
		// A pointer at the origin counts as absent. Screen y grows upward, so the top-left marker
		// is the upper y bound.
		if (Input.mousePosition != Vector3.zero)
		 { 
			if (m_objTopLeft != null && m_objButtomRight != null)
			{
				if ( Input.mousePosition.x >= m_vTopLeft.x )
				{
					if ( Input.mousePosition.x <= m_vButtomRight.x)
					{
						if (Input.mousePosition.y <= m_vTopLeft.y )
						{
							if (Input.mousePosition.y >= m_vButtomRight.y)
							{
								m_bMouseOver = true;
								return;
							}
						}
					}
				}
			}				
			  
			m_bMouseOver = false;
		}
		 else
		{
			m_bMouseOver = false;
		}

    }

	private void updateCharacter()
	{
		if (!m_bMouseOver)
		{
			return;
		}

		// Re-fetched each frame so a swapped model is found.
		m_Anim3DModel = m_obj3DModelParent.GetComponentInChildren<Animation>();

		if (m_Anim3DModel != null)
		{
			// Zero means no drag anchor. Releasing clears it so the next press doesn't jump.
			if (m_vMousePos == Vector3.zero)
			{
				m_vMousePos = Input.mousePosition;
			}

			if(Input.GetMouseButton(0))
			{
				Vector3 distance = m_vMousePos - Input.mousePosition;
				m_Anim3DModel.transform.Rotate(Vector3.up * distance.x);
				
				m_vMousePos = Input.mousePosition;
			}
			else
			{
				m_vMousePos = Vector3.zero;
			}
		}
	}
}
