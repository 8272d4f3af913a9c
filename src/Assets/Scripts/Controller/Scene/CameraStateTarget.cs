/*
 * Points the battle camera at a fixed world position. OnEnter takes the CameraTargetPoint, snaps
 * the target to the controlling player's first cell body and eases to distance_to_main. Each
 * update then pins the target to m_target and follows it.
 */
using UnityEngine;

/// <summary>
/// for VS display and battle start
/// </summary>
public class CameraStateTarget : CameraState
{
	public Vector3 m_target = new Vector3(0,0,0);
    CameraTargetPoint followpoint;

    public CameraStateTarget()
	{
		
	}
	
	public override void OnEnter()
	{
        followpoint = mBattleCamera.currentTarget.GetComponent<CameraTargetPoint>();
        // OnEnter requires controllerPlayer to have a first cell with a body.
        mBattleCamera.currentTarget.position = BattleManager.share.controllerPlayer.mCelllist[0].body.transform.position;
        followpoint.UpdateCollision(BattleCamera.share.battleCamera, mBattleCamera.currentTarget.position);
        mBattleCamera.ChangeDistance(BattleCamera.share.distance_to_main, 0.6f, iTween.EaseType.easeInExpo);
        mBattleCamera.Follow();
	}
	
	public override void OnLeave()
	{
		// do nothing
	}
	
	public override void OnUpdate()
	{
        if (!mBattleCamera.realAnimation.isPlaying)
        {
            mBattleCamera.realAnimation.transform.localPosition = Vector3.zero;
            mBattleCamera.realAnimation.transform.localEulerAngles = Vector3.zero;
        }

        // m_target is used as given, not averaged from cells, and starts at the origin.
        Vector3 posAvg = m_target;
        mBattleCamera.currentTarget.position = posAvg;
        followpoint.UpdateCollision(BattleCamera.share.battleCamera, posAvg);
		mBattleCamera.Follow();
	}
	
	public void UpdateMain()
	{

	}
}
