/*
 * Builds and drives the battle camera rig. Create makes a parent object holding this component,
 * plus a child "realcamera" with a Camera and an Animation; Attach instead reuses an existing
 * "battle camera" child of the scene. Init registers the static shared instance, builds the three
 * state objects and enters the idle state, so it has to run before OnUpdate. Each OnUpdate clamps
 * the follow distance, ticks the current state and eases the view angle toward any pending target.
 * iTween tweens move the target, its position value and the distance. SetShowCamera moves objects
 * onto the show camera's layer and remembers their old layers, which StopShowCamera or
 * ClearShowCameraContent put back.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleCamera : BaseCamera
{
    /// <summary>
    /// Defaults for distance_close and distance_far, the range OnUpdate clamps distance_to_target
    /// into; an unclamped 13 becomes 35 with these values.
    /// </summary>
    public const float distance_close_base = 35;
    public const float distance_far_base = 60;
    /// <summary>
    /// Set by Init and cleared by DestroyMe; share returns null before Init or after DestroyMe.
    /// </summary>
    protected static BattleCamera mShare;
    public Vector3 degree_main = new Vector3(37, -50, 0);
    public float distance_to_init = 13;
    public float distance_to_main = 24;
    public float distance_to_victory = 15;
    public float distance_close = distance_close_base;
    public float distance_far = distance_far_base;
    /// <summary>
    /// Static, so it outlives any single camera: Init copies it into distance_to_main, and every
    /// OnUpdate overwrites it with the clamped distance.
    /// </summary>
    public static float distance_note = 24;
    public static BattleCamera share { get { return mShare; } }

    public const string camerashake = "camerashake";

    //--------------------------------SlideArea----------------------------------------
    Vector2 mLastTouchPos_0 = Vector2.zero;
    Vector2 mLastTouchPos_1 = Vector2.zero;
    public float mZoomScale = 0.05f;

	//--------------------------------For Test------------------------------------------
	public Transform TestTarget;

	
	//--------------------------------Camera State--------------------------------------
	protected bool is_lock = false;
    /// <summary>
    /// While true, both Follow overrides return at once, so state updates and angle easing do not
    /// reposition the camera.
    /// </summary>
    public bool LOCK { get { return is_lock; } set { is_lock = value; } }

	public bool configged = false;
	public float distance_close_fix;
	public float distance_far_fix;
	
	/// <summary>
	/// Null until Init enters the idle state; OnUpdate skips the state update and touch handling
	/// while it is null.
	/// </summary>
	private CameraState	mCurrent;
	private CameraStateIdle mStateIdle;
	private CameraStateMain mStateMain;
	private CameraStateTarget mStateTarget;
	
	public Camera battleCamera { get; set; }
    public Camera showCamera { get; set; }

	// has 2 touches in the game, mark distance between two touches for zooming
	private bool mTouching_2 = false;

    /// <summary>
    /// Pairs an object with the layer it had before SetShowCamera moved it, so that layer can be
    /// restored later.
    /// </summary>
    private class SkillShowObject
    {
        public int layer;
        public GameObject gameobject;
    }

    /// <summary>
    /// Holds one entry per object SetShowCamera relayered; it is emptied only by StopShowCamera and
    /// ClearShowCameraContent.
    /// </summary>
    private List<SkillShowObject> showObjects = new List<SkillShowObject>();
	
	public CameraState currentState { get { return mCurrent; } }

	//--------------------------------Camera Effect-------------------------------------
    public bool isShaking { get; set; }
    public GameObject realCamera;
    public Animation realAnimation;

    //---------------------------------------------------------------------------------
    public bool tempChangeDefree2Target = false;
    public Vector3 tempChangeDefree2TargetDeg = Vector3.zero;

    //---------------------------------------------------------------------------------

	public static BattleCamera Create(GameObject scene_root, Vector3 pos){
		GameObject gameObject = new GameObject(){
			name = "battle_camera",
		};

        { 
			GameObject go = new GameObject(){
				name = "realcamera",
			};

            go.tag = "MainCamera";
			
			go.transform.parent = gameObject.transform;
			// The Camera and Animation live on the child, while the BattleCamera component sits on
			// the parent object.
			go.AddComponent<Camera>();
            Animation anime = go.AddComponent<Animation>();

            BattleCamera c = gameObject.AddComponent<BattleCamera>();
            // realCamera must be assigned before Init, because Init adds a GUILayer to it.
            c.realCamera = go;
            c.realAnimation = anime;
            
            c.battleCamera = go.GetComponent<Camera>();
            c.battleCamera.cullingMask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("shadow")) | (1 << LayerMask.NameToLayer("TransparentFX"))| (1 << LayerMask.NameToLayer("bg_obj")) | (1 << LayerMask.NameToLayer("player"));
            c.battleCamera.clearFlags = CameraClearFlags.SolidColor;
            c.battleCamera.backgroundColor = new Color (0, 0, 0);
            c.battleCamera.fieldOfView = c.FOV;
            c.battleCamera.farClipPlane = 10000;
            c.battleCamera.nearClipPlane = 1;

            c.isShaking = false;
            c.Init();

            // for test
            c.currentTarget = CameraTargetPoint.Create(pos, Vector3.zero).get_transform;
            // The angle is set before Follow so the first placement uses the main viewing angle.
            c.degree_to_target = c.degree_main;

            c.Follow();

            return c;
        }
	}

    // temporarily change camera direction
    public void ChangeDegree2Target(Vector3 deg)
    {
        tempChangeDefree2Target = true;
        tempChangeDefree2TargetDeg = deg;
    }

    public void RestoreDegree2Target()
    {
        // Sets the flag as ChangeDegree2Target does, but aims at degree_main, so OnUpdate eases
        // the view back to the main angle.
        tempChangeDefree2Target = true;
        tempChangeDefree2TargetDeg = degree_main;
    }

    protected void CreateSubCamera()
    {
        GameObject cameraeffect = new GameObject() {
            name = "fxcamera"
        };

        Camera c = cameraeffect.AddComponent<Camera>();
        c.clearFlags = CameraClearFlags.SolidColor;
        c.backgroundColor = new Color (0, 0, 0);
        // Depth 1 makes this camera render after a camera at the default depth of 0; it culls
        // everything except the fx_first mask.
        c.depth = 1;
        c.cullingMask = ((int)GenericHelper.GetLayerMask("fx_first"));
        c.fieldOfView = this.FOV;

        cameraeffect.transform.position = realCamera.transform.position;
        cameraeffect.transform.eulerAngles = realCamera.transform.eulerAngles;
        // The position and angles are copied before parenting, so the sub camera starts aligned
        // with realCamera and then moves with it.
        cameraeffect.transform.parent = realCamera.transform;

        cameraeffect.AddComponent<GUILayer>();
    }

    protected void CreateShowCamera()
    {
        GameObject showcamera = new GameObject("skillcamera");
        showCamera = showcamera.AddComponent<Camera>();
        showCamera.clearFlags = CameraClearFlags.SolidColor;
        showCamera.backgroundColor = new Color(0, 0, 0);
        showCamera.depth = 2;
        showCamera.cullingMask = ((int)GenericHelper.GetLayerMask("cam_effects"));
        showCamera.fieldOfView = this.FOV;

        showCamera.transform.position = realCamera.transform.position;
        showCamera.transform.eulerAngles = realCamera.transform.eulerAngles;
        showCamera.transform.parent = realCamera.transform;

        // SetShowCamera compares object layers against this object's layer, so this value decides
        // which layer objects are moved to.
        showCamera.gameObject.layer = LayerMask.NameToLayer("cam_effects");
        // The show camera stays inactive until SetShowCamera turns it on.
        showCamera.gameObject.SetActive(false);
    }

    protected BattlePlayer mPlayer;
    public BattlePlayer currentPlayer { get { return mPlayer; } }
    public void SetPlayer(BattlePlayer p)
    {
        mPlayer = p;
    }
    public void SetShowCamera(GameObject go)
    {
        // GetComponentsInChildren includes go itself, so the root is relayered too unless it is
        // already on the show layer.
        showCamera.gameObject.SetActive(true);
        // find all child transform of go
        Transform[] transList = go.GetComponentsInChildren<Transform>();
        foreach(Transform t in transList)
        {
            // if the root object is in show camera layer, skip
            if(t.gameObject.layer == showCamera.gameObject.layer)
            {
                // Objects already on the show layer are not recorded. A second call on the same
                // objects therefore skips them and keeps the first recorded original layer.
                continue;
            }
            SkillShowObject obj = new SkillShowObject();
            obj.gameobject = t.gameObject;
            obj.layer = t.gameObject.layer;
            showObjects.Add(obj);
            // set layer
            t.gameObject.layer = showCamera.gameObject.layer;
        }
    }
    /// <summary>
    /// Restores the recorded layers, clears the list and turns the show camera off; clearplayer
    /// also drops the stored player.
    /// </summary>
    public void StopShowCamera(bool clearplayer)
    {
        if(clearplayer)
        {
            mPlayer = null;
        }
        for(int i = 0; i < showObjects.Count; i++)
        {
            SkillShowObject obj = showObjects[i];
            // Objects destroyed since they were recorded compare equal to null in Unity and are
            // skipped.
            if(obj.gameobject != null)
            {
              obj.gameobject.layer = obj.layer;
            }
        }
        showObjects.Clear();
        showCamera.gameObject.SetActive(false);
    }
    /// <summary>
    /// Restores layers like StopShowCamera, but leaves the show camera active and the player set.
    /// </summary>
    public void ClearShowCameraContent()
    {
        for (int i = 0; i < showObjects.Count; i++)
        {
            SkillShowObject obj = showObjects[i];
            if (obj.gameobject != null)
            {
                obj.gameobject.layer = obj.layer;
            }
        }
        showObjects.Clear();
    }
	
	public static BattleCamera Attach(GameObject scene_root, Vector3 pos){
		// This path expects the BattleCamera and Camera components to be on the found object
		// itself, and its culling mask covers three layers instead of the five set by Create.
		GameObject gameObject = GenericHelper.FindChildByName(scene_root, "battle camera", false);
		BattleCamera c = gameObject.GetComponent<BattleCamera>();

		c.battleCamera = gameObject.GetComponent<Camera>();
		c.battleCamera.cullingMask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("shadow")) | (1 << LayerMask.NameToLayer("TransparentFX"));
		c.battleCamera.clearFlags = CameraClearFlags.SolidColor;
		c.battleCamera.fieldOfView = c.FOV;

		c.Init();
		
		// for test
		c.currentTarget = CameraTargetPoint.Create(pos, Vector3.zero).get_transform;
		c.degree_to_target = c.degree_main;

		c.Follow();
		
		return c;
	}

	public void Init(){
		// for camera effect
		realCamera.AddComponent<GUILayer>();

		mShare = this;

		get_gameobject = gameObject;
		get_transform = transform;

		// Each state receives this camera; they are created once here and reused by every later
		// state change.
		mStateIdle 		= CameraState.Create<CameraStateIdle>		(get_gameobject, this);
		mStateMain 		= CameraState.Create<CameraStateMain>		(get_gameobject, this);
		mStateTarget 	= CameraState.Create<CameraStateTarget>	    (get_gameobject, this);

		// The idle state is entered here, so mCurrent is non-null once Init returns.
		ToStateIdle();

        distance_to_main = distance_note;

        // The starting distance is distance_to_init; the first OnUpdate then clamps it into
        // [distance_close, distance_far].
        distance_to_target = distance_to_init;
	}

	public void MoveTo(Vector3 targetpos, float time, string callbackfunc, GameObject callbackobj){
        // The target's rotation is reset before the linear move; iTween calls the completion
        // method by name on callbackobj.
        currentTarget.transform.eulerAngles = Vector3.zero;
        iTween.MoveTo(currentTarget.gameObject, iTween.Hash("position", targetpos,
		                                                    "time", time, 
		                                                    "EaseType", iTween.EaseType.linear,
		                                                    "oncomplete", callbackfunc,
		                                                    "oncompletetarget", callbackobj));
	}



    public void ValueTo(Vector3 targetpos, float time, string callbackfunc, GameObject callbackobj)
    {
        // Tweens a plain Vector3 instead of moving the object. iTween calls OnValueToUpdate by
        // name on get_gameobject every frame, so that method's name must not change.
        iTween.ValueTo(get_gameobject, iTween.Hash("position", targetpos,
                                                        "from", currentTarget.position,
                                                        "to", targetpos,
                                                        "onupdate", "OnValueToUpdate",
                                                        "time", time,
                                                        "EaseType", iTween.EaseType.linear,
                                                        "oncomplete", callbackfunc,
                                                        "oncompletetarget", callbackobj));
    }

    private void OnValueToUpdate(Vector3 pos)
    {
        currentTarget.position = pos;
    }

    public bool isChangeDistance = false;
    public void ChangeDistance(float dist, float time, iTween.EaseType etype = iTween.EaseType.easeInExpo)
    {
        // A call made while a distance tween is running is ignored; OnChangeDistFinish clears the
        // flag when that tween ends.
        if (isChangeDistance) return;
        isChangeDistance = true;
        // The tween can pass through values outside [distance_close, distance_far], and each
        // OnUpdate clamps them, so a tween to 20 settles at 35 with the default range.
        iTween.ValueTo(get_gameobject, iTween.Hash("from", distance_to_target,
                                                   "to", dist,
                                                   "time", time,
                                                   "onupdate", "OnChangeDistUpdate",
                                                   "oncomplete", "OnChangeDistFinish",
                                                   "easetype", etype));
    }

    void OnChangeDistUpdate(float amount)
    {
        distance_to_target = amount;
    }

    void OnChangeDistFinish()
    {
        isChangeDistance = false;
    }

	//--------------------Key Events---------------------
	
	/// <summary>
	/// For debug only
	/// </summary>
	[ContextMenu("SetupCameraForView")]
	public void SetupCameraForView(){
		if(TestTarget==null){
			GameObject go = new GameObject();
			TestTarget = go.transform;
            go.AddComponent<ScenePoint>();
			go.name = "Camera test target";
		}
		
		TestTarget.eulerAngles = degree_main;
        // TransformPoint applies TestTarget's rotation, giving the point distance_to_main units
        // behind the target along its tilted view axis.
        Vector3 next = TestTarget.TransformPoint(Vector3.back * distance_to_main);

        transform.position = next;
        transform.eulerAngles = degree_main;
	}

	public void OnUpdate(){
        // The clamped distance is written back to both distance_note and distance_to_main, so they
        // track distance_to_target every frame.
        distance_to_target = Mathf.Clamp(distance_to_target, distance_close, distance_far);
        distance_note = distance_to_target;
        distance_to_main = distance_to_target;
        // update camera distance

		if(mCurrent != null){
            // update camera state
			mCurrent.OnUpdate();

            // update user touch
			UpdateTouchAction();
		}

        // temp zoom degree change
        if (tempChangeDefree2Target)
        {
            // t = 5 × deltaTime; at 60 fps that is about 0.083, so each frame covers roughly 8% of
            // the remaining angle gap and slows as it nears the target.
            float deltaDegree = 5f * Time.deltaTime;
            degree_to_target = Vector3.Lerp(degree_to_target, tempChangeDefree2TargetDeg, deltaDegree);
            Follow();

            // Only the directions of the two angle vectors are compared, not their lengths; on a
            // match the temporary target is dropped.
            if(degree_to_target.normalized == tempChangeDefree2TargetDeg.normalized)
            {
                tempChangeDefree2Target = false;
                tempChangeDefree2TargetDeg = Vector3.zero;
            }
        }
	}

	//-------------- Set Current State -----------------
	
	private void ChangeState(CameraState state){
		// The old state leaves before the new one enters. Re-entering the current state calls
		// OnLeave and then OnEnter on the same object.
		if(mCurrent != null){
			mCurrent.OnLeave();
		}
		
		mCurrent = state;
		
		mCurrent.OnEnter();
	}
	
	public void ToStateIdle(){
		ChangeState(mStateIdle);
	}
	
	public void ToStateMain(){
		ChangeState(mStateMain);
	}
	
	public void ToStateTarget(Vector3 target){
		// The target point is stored before the switch, so it is already set when the state's
		// OnEnter runs.
		mStateTarget.m_target = target;
		ChangeState(mStateTarget);
	}

	//-------------- Update Touches Action -------------

	private void UpdateTouchAction(){
	}
	
	public void ShowBlurEffects(){
	}
	
	
	public void StopBlurEffect(){
	}
	
	
	//--------------- Functions Override ---------------

	// if user control the camera, the camera should not follow the sample pattern normally
	public override void Follow(){
		// A locked camera keeps its position even though states keep calling Follow.
		if(is_lock){
			return;
		}
		
		base.Follow();
	}
	
	public override void Follow (Vector3 offset){
		if(is_lock){
			return;
		}
		
		base.Follow (offset);
	}

    //--------------- Destroy in Scene ---------------

    public void DestroyMe() {
        // Only the static reference is cleared; the camera objects themselves are left in the
        // scene.
        mShare = null;
    }
}
