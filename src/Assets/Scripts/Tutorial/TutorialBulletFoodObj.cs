/// <summary>
/// Flies a food object in an arc from a target's position to a landing point over about one second;
/// the caller calls Update each frame and polls IsOver. The first Update takes m_objFood, places it
/// at m_objTarget, works out horizontal speed and direction, fits a parabola with countFuncVar, and
/// spawns or restarts a hit particle effect on the target. Later Updates move it along the ground
/// plane, set its height from getPositionY and drag the shadow along in x and z. Near the landing
/// point the state becomes S_OVER, and the next Update raises the finished flag. End jumps straight
/// to the landing point.
/// </summary>
public class TutorialBulletFoodObj
{
	public TutorialBulletFoodObj()
	{
		m_objTarget = null;
		m_vLastPosition = UnityEngine.Vector3.zero;
		m_objBulletFood = null;
		m_objShadow = null;
		m_bOver = false;
		m_nState = TutorialBulletFoodObj.STATE.S_FLYING;
		m_fTotleTime = 1f;
		m_fXSpeed = 0f;
		m_vDir = UnityEngine.Vector3.zero;
		m_vOriPosition = UnityEngine.Vector3.zero;
		m_fOriDistance = 0f;
		m_fTime = 0f;
		m_fFuncA = 0f;
		m_fFuncB = 0f;
		m_fFuncC = 0f;
	}

	public void Update()
	{
		if (this.m_objBulletFood == null)
		{
			// This branch runs only once, because m_objBulletFood stays non-null afterwards;
			// m_objTarget and m_vLastPosition must be assigned before the first Update.
			this.m_objBulletFood = this.m_objFood;
			if (this.m_objTarget != null)
			{
				this.m_objBulletFood.transform.position = this.m_objTarget.transform.position;
				float num = UnityEngine.Vector3.Distance(new UnityEngine.Vector3(this.m_objBulletFood.transform.position.x, 0f, this.m_objBulletFood.transform.position.z), new UnityEngine.Vector3(this.m_vLastPosition.x, 0f, this.m_vLastPosition.z));
				// With m_fTotleTime at 1 the speed equals the distance, so the horizontal flight
				// takes about one second; a 6-unit throw moves at 6 units per second.
				this.m_fXSpeed = num / m_fTotleTime;
				// The y components are dropped, so the direction lies on the ground plane and all
				// height comes from the parabola.
				this.m_vDir = new UnityEngine.Vector3(this.m_vLastPosition.x, 0f, this.m_vLastPosition.z) - new UnityEngine.Vector3(this.m_objTarget.transform.transform.position.x, 0f, this.m_objTarget.transform.transform.position.z);
				this.m_vDir = this.m_vDir.normalized;
				this.m_fOriDistance = num;
				this.m_vOriPosition = this.m_objBulletFood.transform.position;
				this.countFuncVar(num);
				UnityEngine.Transform transform2 = this.m_objTarget.transform.transform.Find("hit/BulletParticleHit");
				if (transform2 == null)
				{
					UnityEngine.GameObject gameObject = null;
					// A shared cache keyed by resource path is checked first, so the effect is
					// loaded at most once and then reused.
					if (!BattleManager.m_ModelDictionary.TryGetValue("Effects/ball_hit", out gameObject))
					{
						gameObject = ResManager.LoadNGUIRes("Effects/ball_hit");
						if (gameObject != null)
						{
							BattleManager.AddModCache("Effects/ball_hit", gameObject);
						}
					}
					UnityEngine.GameObject gameObject2 = NGUITools.AddChild(this.m_objTarget, gameObject);
					gameObject2.name = "BulletParticleHit";
					gameObject2.transform.localPosition = UnityEngine.Vector3.zero;
					gameObject2.transform.localEulerAngles = UnityEngine.Vector3.zero;
					gameObject2.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
					gameObject2.SetActive(true);
					float x = this.m_objTarget.transform.localScale.x;
					// The factor comes from the target's x scale, clamped to [1, 5]: x = 3.9 gives
					// 3.9 / 1.3 / 1.5 = 2, doubling particle start size and shape radius, while x
					// = 1 gives about 0.51, raised to 1.
					float num2 = UnityEngine.Mathf.Max(1f, x / 1.3f / 1.5f);
					num2 = UnityEngine.Mathf.Min(5f, num2);
					UnityEngine.ParticleSystem[] componentsInChildren2DTOrder = gameObject2.GetComponentsInChildren<UnityEngine.ParticleSystem>(true);
					if (componentsInChildren2DTOrder != null)
					{
						for (int i = 0; i < componentsInChildren2DTOrder.Length; i++)
						{
							if (componentsInChildren2DTOrder[i] != null)
							{
								componentsInChildren2DTOrder[i].startSize *= num2;
								UnityEngine.ParticleSystem.ShapeModule shape = componentsInChildren2DTOrder[i].shape;
								shape.radius *= num2;
							}
						}
					}
				}
				else
				{
					// The effect already exists, so turning it off and on and calling Stop then
					// Play restarts it for this hit instead of adding another.
					transform2.gameObject.SetActive(false);
					transform2.gameObject.SetActive(true);
					UnityEngine.ParticleSystem[] componentsInChildren2DTOrder2 = transform2.GetComponentsInChildren<UnityEngine.ParticleSystem>(true);
					if (componentsInChildren2DTOrder2 != null)
					{
						for (int j = 0; j < componentsInChildren2DTOrder2.Length; j++)
						{
							if (componentsInChildren2DTOrder2[j] != null)
							{
								componentsInChildren2DTOrder2[j].Stop();
								componentsInChildren2DTOrder2[j].Play();
							}
						}
					}
				}
			}
		}
		else
		{
			TutorialBulletFoodObj.STATE state = this.m_nState;
			if (state != TutorialBulletFoodObj.STATE.S_FLYING)
			{
				if (state == TutorialBulletFoodObj.STATE.S_OVER)
				{
					this.m_bOver = true;
				}
			}
			else
			{
				bool flag = false;
				UnityEngine.Vector3 vector = UnityEngine.Time.deltaTime * this.m_vDir * this.m_fXSpeed;
				this.m_objBulletFood.transform.position += vector;
				// A frame's step can jump past the exact point, so anything within 0.5 units is
				// snapped onto it; at 6 units per second and 60 frames per second a step is 0.1.
				if (UnityEngine.Vector3.Distance(new UnityEngine.Vector3(this.m_objBulletFood.transform.position.x, 0f, this.m_objBulletFood.transform.position.z), new UnityEngine.Vector3(this.m_vLastPosition.x, 0f, this.m_vLastPosition.z)) < 0.5f)
				{
					this.m_objBulletFood.transform.position = new UnityEngine.Vector3(this.m_vLastPosition.x, 0f, this.m_vLastPosition.z);
					flag = true;
				}
				// At the snapped point the distance from the origin equals m_fOriDistance, so the
				// parabola gives a height of 0.
				float positionY = this.getPositionY(this.m_objBulletFood.transform.position);
				this.m_objBulletFood.transform.position = new UnityEngine.Vector3(this.m_objBulletFood.transform.position.x, positionY, this.m_objBulletFood.transform.position.z);
				// Positions past the landing distance fall outside the parabola's roots and would
				// give negative heights.
				if (this.m_objBulletFood.transform.position.y < 0f)
				{
					this.m_objBulletFood.transform.position = new UnityEngine.Vector3(this.m_objBulletFood.transform.position.x, 0f, this.m_objBulletFood.transform.position.z);
				}
				if (this.m_objShadow != null)
				{
					this.m_objShadow.transform.position = new UnityEngine.Vector3(this.m_objBulletFood.transform.position.x, this.m_objShadow.transform.position.y, this.m_objBulletFood.transform.position.z);
				}
				if (flag)
				{
					// IsOver only turns true on the following Update, one frame after landing.
					this.m_nState = TutorialBulletFoodObj.STATE.S_OVER;
					this.m_fTime = 0f;
				}
			}
		}
	}

	public bool IsOver()
	{
		return this.m_bOver;
	}

	public void End()
	{
		if (this.m_objBulletFood != null)
		{
			// Unlike a normal landing, which forces y to 0, this keeps the y of m_vLastPosition.
			this.m_objBulletFood.transform.position = this.m_vLastPosition;
			if (this.m_objShadow != null)
			{
				this.m_objShadow.transform.position = new UnityEngine.Vector3(this.m_objBulletFood.transform.position.x, this.m_objShadow.transform.position.y, this.m_objBulletFood.transform.position.z);
			}
		}
		this.m_bOver = true;
	}

	private void countFuncVar(float fDistance)
	{
		// With zero distance the division below would be by zero, so the coefficients keep their
		// previous values.
		if (fDistance == 0f)
		{
			return;
		}
		UnityEngine.Vector2 vector = new UnityEngine.Vector2(-fDistance / 2f, 0f);
		UnityEngine.Vector3 vector3 = new UnityEngine.Vector3(0f, ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("FoodHighestpoint"));
		this.m_fFuncC = vector3.y;
		this.m_fFuncB = 0f;
		// The vertex sits midway at height m_fFuncC, with roots at both ends: d = 4 and a highest
		// point of 2 give A = -2 / 4 = -0.5, so y is 2 at u = 0 and 0 at u = ±2.
		this.m_fFuncA = -this.m_fFuncC / (vector.x * vector.x);
	}

	private float getPositionY(UnityEngine.Vector3 vPos)
	{
		float x = UnityEngine.Vector3.Distance(new UnityEngine.Vector3(this.m_vOriPosition.x, 0f, this.m_vOriPosition.z), new UnityEngine.Vector3(vPos.x, 0f, vPos.z));
		// u runs from -d/2 at the start to +d/2 at the landing point, matching the roots set in
		// countFuncVar.
		float num = -(this.m_fOriDistance / 2f) + x;
		return this.m_fFuncA * num * num + this.m_fFuncB * num + this.m_fFuncC;
	}

	public UnityEngine.GameObject m_objTarget;

	public UnityEngine.GameObject m_objFood;

	private UnityEngine.GameObject m_objBulletFood;

	public UnityEngine.GameObject m_objShadow;

	/// <summary>
	/// The landing point; its x and z define the flight and it must be set before the first Update.
	/// </summary>
	public UnityEngine.Vector3 m_vLastPosition = UnityEngine.Vector3.zero;

	private bool m_bOver;

	private TutorialBulletFoodObj.STATE m_nState;

	private float m_fTotleTime = 1f;

	private float m_fXSpeed;

	private UnityEngine.Vector3 m_vDir = UnityEngine.Vector3.zero;

	private UnityEngine.Vector3 m_vOriPosition = UnityEngine.Vector3.zero;

	private float m_fOriDistance;

	private float m_fTime;

	private float m_fFuncA;

	private float m_fFuncB;

	private float m_fFuncC;

	public enum STATE
	{
		S_FLYING,
		S_OVER,
		S_MAX
	}
}
