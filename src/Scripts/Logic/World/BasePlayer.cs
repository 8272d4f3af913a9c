/*
 * A MonoBehaviour base that caches its own Transform and GameObject in Init, then turns and moves
 * through them, and also offers a static factory for animated models. FaceTo stores a target yaw
 * and a rate so that UpdateFaceTo, called each frame, eases the Y angle there in about 0.15
 * seconds, while ImmFaceTo snaps to it. These three share FaceToDeg, DeltaDeg, curdeg, Fineldeg
 * and the X tilt in m_fDegInX. Init must run first, because the transform and gameobject
 * properties return the cached fields, which stay null until then.
 */
using UnityEngine;

public abstract class BasePlayer : MonoBehaviour
{
	protected Transform mTransform;
    
	public Transform transform { get { return mTransform; } }

	protected GameObject mGameObject;
    
	public GameObject gameobject { get { return mGameObject; } }

	protected bool mIsInit;

	/// <summary>
	/// cache vars
	/// </summary>
	private float FaceToDeg = 0;

	/// <summary>
	/// Degrees per second that UpdateFaceTo adds to curdeg; zero means no turn is in progress.
	/// </summary>
	private float DeltaDeg = 0;

	private float curdeg = 0;
	/// <summary>
	/// Last yaw written, reused to reapply the X tilt once a turn has finished.
	/// </summary>
	private float Fineldeg = 0;

	private float m_fDegInX = 0;

    public virtual void Init()
    {
        if (mIsInit) return;
        mIsInit = true;
        mTransform = base.transform;
        mGameObject = base.gameObject;
    }

    public float DegInX
	{
		get { 
			return m_fDegInX; 				
		}
		set{ 
			m_fDegInX = value;	
		}		 
	}

	private float mMoveSpeed = 1.0f;
	public void FaceTo(float Degree)
	{
		float curdegreeZ = transform.eulerAngles.y;
		FaceToDeg = Degree;
		// Takes the shorter way round. From a yaw of 350 to a target of 10, leftdeg is -340, so
		// FaceToDeg becomes 370 and leftdeg becomes 20. DeltaDeg is then 20/0.15, about 133
		// degrees per second.
		float leftdeg = FaceToDeg - curdegreeZ;
		if (leftdeg > 180.0f)
		{
			curdegreeZ += 360.0f;
			leftdeg = FaceToDeg - curdegreeZ;
		}
		else if (leftdeg < -180.0f)
		{
			FaceToDeg += 360.0f;
			leftdeg = FaceToDeg - curdegreeZ;
		}

		DeltaDeg = (leftdeg / 0.15f);
		curdeg = curdegreeZ;
	}

	public void UpdateFaceTo()
	{
		if (DeltaDeg != 0) 
		{
			curdeg = curdeg + DeltaDeg * Time.deltaTime;
			// Stops the turn once curdeg passes the target, so a long frame cannot overshoot.
			if (DeltaDeg < 0 && curdeg < FaceToDeg)
			{
				curdeg = FaceToDeg;
				DeltaDeg = 0;
			}
			else if (DeltaDeg > 0 && curdeg > FaceToDeg)
			{
				curdeg = FaceToDeg;
				DeltaDeg = 0;
			}

			float degree = curdeg;
			// Brings an unwrapped angle back into range, so 370 becomes 10.
			if(degree < 0f)
			{
				degree += 360f;
			}
			else if(degree > 360f)
			{
				degree -= 360f;
			}

			transform.eulerAngles = new Vector3 (m_fDegInX , degree, 0);	
			Fineldeg = degree;
		} 
		else if (m_fDegInX != 0) 
		{
			// When no turn is active but a tilt is set, the tilt is reapplied every frame with the
			// last yaw.
			transform.eulerAngles = new Vector3 (m_fDegInX , Fineldeg, 0);
		}
	}

	public void ImmFaceTo(float Degree)
	{
		float curdegreeZ = transform.eulerAngles.y;
		FaceToDeg = Degree;
		float leftdeg = FaceToDeg - curdegreeZ;
		if (leftdeg > 180.0f)
		{
			curdegreeZ += 360.0f;
			leftdeg = FaceToDeg - curdegreeZ;
		}
		else if (leftdeg < -180.0f)
		{
			FaceToDeg += 360.0f;
			leftdeg = FaceToDeg - curdegreeZ;
		}

		// Clearing DeltaDeg cancels any turn that FaceTo had started.
		DeltaDeg = 0;
		curdeg = FaceToDeg;
		transform.eulerAngles = new Vector3 (m_fDegInX , curdeg, 0);
		Fineldeg = curdeg;
	}

	public void MoveTo(Vector3 target)
	{
		// Puts the target at the object's own height, so movement stays horizontal. MoveTowards
		// stops at the target rather than passing it.
		target.y = transform.position.y;
		Vector3 newpos = Vector3.MoveTowards(base.transform.position, target, mMoveSpeed * Time.deltaTime);
		transform.position = newpos;
	}
	
	public void MoveForward(float movespeed)
	{
		transform.Translate (new Vector3 (0, 0, movespeed * Time.deltaTime), Space.Self);
	}

	public void MoveBack()
	{
		transform.Translate(new Vector3(0 , 0 , -mMoveSpeed*Time.deltaTime),Space.Self); 
	}

    public void RotateToTarget()
    {

    }

	public void RotateToTarget(Vector3 targetpos, float speed, GameObject callbacktarget, string callbackfunction)
	{
		
		Vector3 direction = targetpos - (transform.position);
		Quaternion lookmeat = Quaternion.LookRotation(direction);
		Vector3 rotation = lookmeat.eulerAngles;
		// Only the yaw is kept. iTween turns at a linear speed and then calls callbackfunction on
		// callbacktarget.
		rotation.x = 0;
		rotation.z = 0;
		
		iTween.RotateTo (gameobject, iTween.Hash ("speed",speed,"easetype",iTween.EaseType.linear,"rotation",rotation,"oncompletetarget",callbacktarget,"oncomplete",callbackfunction));
	}

	public bool RotateTo(Vector3 target,float rotatespeed = 10)
	{
		bool rotated = false;
		
		target.y = transform.position.y;
		Vector3 direction = target - transform.position;
		// Within 0.1 units the direction is too short to aim at, so the method reports the object
		// as already turned.
		if (direction.magnitude < 0.1f)
			return true;
		
		// Each frame this turns the forward vector toward the target by up to rotatespeed times
		// deltaTime radians.
		Vector3 temp = Vector3.RotateTowards(transform.forward, direction, rotatespeed * Time.deltaTime, 0.0F);

		Quaternion lookmeat = Quaternion.LookRotation(temp);
		// The angle is measured against the forward vector from before this frame's turn. Under 5
		// degrees the object snaps to the target and the method returns true.
		float angle = Vector3.Angle(direction,transform.forward);
		if (angle < 5.0f)
		{
			rotated = true;
			transform.LookAt(target);
		}
		else {
			transform.rotation = lookmeat;
		}
		
		return rotated;
	}

	public static GameObject CreateAnimatedModel(string modelName, Vector3 pos, Vector3 euler,GameObject preInstantiateModel = null, string sParentFolderName = null)
	{
		string modkey = string.Empty;
		GameObject modelGO = null;
		GameObject prefabGO = null;

		if (sParentFolderName != null)
		{
			// The cache key is the folder name followed by the model name.
			modkey = modkey + sParentFolderName;
		}

		modkey = modkey + modelName;

		// On a cache miss the prefab is loaded and cached. If loading fails, the error is logged
		// and the method returns null.
		if (!BattleManager.m_ModelDictionary.TryGetValue(modkey, out prefabGO))
		{			
			prefabGO = ResManager.LoadModel(modelName, string.Empty, sParentFolderName);
			if(prefabGO != null)
			{
				BattleManager.AddModCache(modkey,prefabGO);
                modelGO = (GameObject)Object.Instantiate(prefabGO);
			}
			else
			{
				Logger.Out("can not create model prefab from model:" + modelName, LogLevel.ERROR, null);
				return null;
			}
		}
        else
        {
            modelGO = (GameObject)Object.Instantiate(prefabGO);
        }
		
		
		Animation animation = null;
		if(modelGO != null)
		{
			// Copying the prefab's name keeps the instance's name the same as the prefab's.
			modelGO.name = prefabGO.name;
			modelGO.transform.localPosition = pos;
			modelGO.transform.localRotation = Quaternion.Euler(euler);
			animation = modelGO.GetComponent<Animation>();
			if(animation != null)
			{
			    // Clips named idle and walk loop, while birth and death play once. Any clip that
			    // is missing is skipped.
			    animation.cullingType = AnimationCullingType.BasedOnRenderers;
			
			    AnimationState animState  = null;
			    animState = animation["idle"];
			    if(animState)
			    {
				    animState.wrapMode = WrapMode.Loop;;
			    }

                if (animation["walk"] != null)
                {
                    animState = animation["walk"];
                    if(animState)
                    {
                        animState.wrapMode = WrapMode.Loop;
                    }
                }
			
			    if(animation["birth"] != null)
			    {
				    animState = animation["birth"];
				    if(animState)
				    {
					    animState.wrapMode = WrapMode.Once;
				    }
			    }

                if (animation["death"] != null)
                {
                    animState = animation["death"];
                    if(animState)
                    {
                        animState.wrapMode = WrapMode.Once;
                    }
                }
			}

            ModelEffect effectComp = modelGO.GetComponent<ModelEffect>();
            if (null != effectComp)
            {
                // Each non-null effect is registered with CacheMgr under its own name. Null
                // entries are logged by index.
                for (int j = 0; j < effectComp.arrEffect.Length; j++)
                {
                    GameObject eff = effectComp.arrEffect[j];
                    if (eff == null)
                    {
                        Debug.LogError(string.Format("[{0}] effect index {1} is null", modelName, j));
                    }
                    else
                    {
                        CacheMgr.Inst.AddModelCache(eff.name, eff);
                    }
                   
                }
            }

			ResManager.LoadModel(modelName, "destroy");
            // After the instance exists, the model is passed to LoadModel with "destroy", and its
            // bundle is unloaded with !IsInBattle as the second argument.
            AssetBundleManager.Get().Unload(modelName, !BattleStatus.IsInBattle);

		}
		
		return modelGO;
	}
	
}
