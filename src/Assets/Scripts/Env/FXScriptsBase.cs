/*
 * Base behaviour that gives subclasses a frame delta which can ignore the time scale.
 */
using UnityEngine;

public class FXScriptsBase : MonoBehaviour
{
	
	protected	bool			m_ignoreTimeScale = false;
	public bool IgnoreTimeScale {
		get {
			return m_ignoreTimeScale;
		}
		set {
			m_ignoreTimeScale		=	value;
		}
	}
	
	protected float		m_deltaTime {
		get {
			// The unscaled delta keeps effects moving while timeScale is zero.
			return (m_ignoreTimeScale)?Time.unscaledDeltaTime:Time.deltaTime;
		}
	}
}
