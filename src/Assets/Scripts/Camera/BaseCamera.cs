/*
 * Base for a follow camera that sits at a set distance and angle from a target transform,
 * borrowing that target's pose to work out the offset. Subclasses set get_transform and
 * currentTarget before calling Follow. LookAtTo turns the camera step by step toward a point.
 */
using UnityEngine;

public abstract class BaseCamera : MonoBehaviour
{
    
    private Transform mTarget1;

    /// <summary>
    /// 相机和脚色之间的距离
    /// </summary>
	public float distance_to_target = 24f;
	
	/// <summary>
	/// 相机默认角度
	/// </summary>
	public Vector3 degree_to_target = new Vector3(60f, 0f, 0f);
	
	public float zoom_speed = 10f;

    /// <summary>
    /// 相机视角
    /// </summary>
	public float FOV = 25f;
    
    /// <summary>
    /// 相机注视点偏移值
    /// </summary>
	public Vector3 distance_offset = new Vector3(0f,2.5f,0f);
	
	
    public Transform get_transform { get; set; }

    public GameObject get_gameobject { get; set; }

    public Transform currentTarget
    {
        get { return mTarget1; }
        set { mTarget1 = value; }
    }

    public CameraTargetPoint cameraTargetPoint { get; set; }
	
	public virtual void UpdateDistance ()
    {
        distance_to_target = iTween.FloatUpdate(distance_to_target, distance_to_target, zoom_speed);
	}
	
	public virtual void Follow ()
	{
		FollowPosition(mTarget1.position, Vector3.zero);
	}
	
	public virtual void Follow (Vector3 offset)
	{
		FollowPosition(mTarget1.position, offset);
	}
	
	/// <summary>
	/// Moves the target to the look point plus both offsets, rotates it to degree_to_target and
	/// takes the point distance_to_target units along its local back axis. The target's position is
	/// then restored, but its rotation stays at degree_to_target.
	/// </summary>
	public virtual void FollowPosition(Vector3 targetPos, Vector3 offset)
	{
		Vector3 oldPos = mTarget1.position;
		
		mTarget1.position = targetPos;
		mTarget1.position += distance_offset;
		mTarget1.position += offset;
		mTarget1.eulerAngles = degree_to_target;
		
		Vector3 v3 = mTarget1.TransformPoint(Vector3.back * distance_to_target);
		
		get_transform.position = v3;
        get_transform.eulerAngles = degree_to_target;

		mTarget1.position = oldPos;
	}
	
	/// <summary>
	/// Rotates at most rotatespeed radians per second. When the angle, measured before this step,
	/// is under 5 degrees, the camera snaps onto the point and the method returns true.
	/// </summary>
	public virtual bool LookAtTo(Vector3 target, float rotatespeed = 10)
	{
		bool result = false;
		Vector3 newDirection = target - get_transform.position;
		Vector3 myDirction = Vector3.RotateTowards(get_transform.forward, newDirection, rotatespeed * Time.deltaTime, 0.0f);
		Quaternion targetRotation = Quaternion.LookRotation(myDirction);
		float angle = Vector3.Angle(newDirection, get_transform.forward);
		if (angle < 5f)
		{
			result = true;
			get_transform.LookAt(target);
		}
		else
		{
			get_transform.rotation = targetRotation;
		}
		return result;
	}
}
