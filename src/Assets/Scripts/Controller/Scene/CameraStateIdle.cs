using UnityEngine;

/// <summary>
/// Camera state idle means camera will not move by default
/// </summary>
public class CameraStateIdle : CameraState
{		
	public CameraStateIdle(){
	
	}
	
	public override void OnEnter()
	{
		// do nothing
	}

	public override void OnLeave()
	{
		// do nothing
	}
	
	public override void OnUpdate()
	{
		mBattleCamera.Follow();
	}
}
