/*
 * Keeps a tip sprite fully visible for m_fWaitTime seconds, then fades its alpha from 1 to 0, and
 * restarts the cycle whenever the click collider is released. The state plus a single countdown
 * field drive both phases.
 */
using UnityEngine;

public class TipsAnimation : MonoBehaviour
{
	public BoxCollider m_boxCollider = null;		//切换动作的点击区域
	public UISprite m_uiSprite = null;				//UI缩放动作对象
	public float m_fWaitTime = 0.0f;				//消失之前等待时间
	public float m_fFadeSpeed = 1.0f;				//淡出速度
	
	enum TIPS_ANIM_STATE
	{
		TAS_WAIT = 0,
		TAS_FADE,
		TAS_OVER,
		TAS_MAX,
	}
	
	private float m_fStartTime = 0.0f;
	private TIPS_ANIM_STATE m_nState = TIPS_ANIM_STATE.TAS_WAIT;
	
	void Start ()
	{
		if (m_boxCollider != null)
		{
			UIEventListener pEventListener = UIEventListener.Get(m_boxCollider.gameObject);
			pEventListener.onPress += clickCollider;
		}
		else
		{
			// Falls back to the first BoxCollider on this object or its children.
			m_boxCollider = gameObject.transform.GetComponentInChildren<BoxCollider>();
			if (m_boxCollider != null)
			{
				UIEventListener pEvent = UIEventListener.Get(m_boxCollider.gameObject);
				pEvent.onPress += clickCollider;
			}
		}
		
		
		initSpriteInfo ();
	}
	
	void Update ()
	{
		switch (m_nState)
		{
		case TIPS_ANIM_STATE.TAS_WAIT:
			// A zero countdown is never counted down, so with m_fWaitTime 0 the tip stays in the
			// wait state and never fades.
			if (m_fStartTime != 0.0f)
			{
				m_fStartTime -=Time.deltaTime;
				if (m_fStartTime < 0.0f)
				{
					m_fStartTime = 0.0f;
					m_nState = TIPS_ANIM_STATE.TAS_FADE;
					// The fade counter runs from 1 to 0 and doubles as the alpha: at fade speed 2
					// it takes half a second.
					m_fStartTime = 1.0f;
				}
			}
			break;
			
		case TIPS_ANIM_STATE.TAS_FADE:
			if (m_fStartTime != 0.0f)
			{
				m_fStartTime -= Time.deltaTime*m_fFadeSpeed;
				if (m_fStartTime < 0.0f)
				{
					m_fStartTime = 0.0f;
				}

                if (m_uiSprite != null)
                {
                    m_uiSprite.alpha = m_fStartTime;
                }
			}
			break;
			
		default:

			break;
		}
	}
	
	void clickCollider(GameObject go, bool bPressed)
	{
		if (!bPressed)
		{
			initSpriteInfo ();
		}
	}
	
	//初始化对象
	void initSpriteInfo()
	{
		if (m_uiSprite != null)
		{
            m_uiSprite.gameObject.SetActive(true);
            m_uiSprite.enabled = true;     
			m_uiSprite.alpha = 1.0f;
		}
		
		m_nState = TIPS_ANIM_STATE.TAS_WAIT;
		m_fStartTime = m_fWaitTime;
	}
}
