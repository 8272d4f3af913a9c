/*
 * Hides a target object and shows it once a delay has run out, counting down with the base class's
 * m_deltaTime.
 */
using UnityEngine;
[AddComponentMenu("Game/Tools/ActivAnimationDelay")]
public class ActivAnimationDelay : FXScriptsBase
{
	public GameObject mDelayObject;
	public float m_DelayTime = 2f;
	private float delayTime = -1;
	private bool _activ = false;
	
	/// <summary>
	/// Creates a new host object for the component. Start calls Init again, which resets the timer.
	/// </summary>
	public static void Attach(GameObject delayobj, float delaytime)
	{
		GameObject newObj = new GameObject();
		
		ActivAnimationDelay scripts = newObj.AddComponent<ActivAnimationDelay>();
		scripts.m_DelayTime = delaytime;
		scripts.mDelayObject = delayobj;
		scripts.Init();
	}
	
	// Use this for initialization
	void Start ()
	{
		Init();
	}
	
	public void Init()
	{
		_activ = false;
		if (mDelayObject != null)
		{	
			mDelayObject.SetActive(false);
		}
		delayTime = m_DelayTime;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// With a zero or negative delay this branch never runs, so the object stays hidden.
		if (delayTime > 0)
		{
			delayTime -= m_deltaTime;
			if (delayTime < 0 && !_activ)
			{
				if (mDelayObject != null)
				{
					mDelayObject.SetActive(true);
				}
				_activ = true;
			}
		}
	}
}
