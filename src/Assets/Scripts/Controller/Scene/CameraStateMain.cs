/*
 * Keeps the battle camera centred on the viewed player's cells each frame. OnUpdate returns early
 * until the camera, the viewed player and its first cell's body all exist. While followpoint is
 * unset, it takes the CameraTargetPoint from the camera's current target and snaps that target to
 * the body. After that, each update moves the target to the average realpos of all cells, runs the
 * collision and pass-through checks, and calls Follow.
 */
using UnityEngine;

/// <summary>
/// camera state 0
/// </summary>

public class CameraStateMain : CameraState {
    CameraTargetPoint followpoint;

	public CameraStateMain(){
		
	}

    public override void OnEnter()
	{

	}

	public override void OnLeave()
	{

	}

    public override void OnUpdate()
    {
        if (null == mBattleCamera)
        {
            return;
        }

        if (BattleManager.share.viewPlayer == null)
        {
            return;
        }

        if(BattleManager.share.viewPlayer.mCelllist.Count == 0)
        {
            return;
        }

        if(BattleManager.share.viewPlayer.mCelllist[0].body == null)
        {
            return;
        }
        if (followpoint == null)
        {           
            if(BattleManager.share.viewPlayer != null 
                && BattleManager.share.viewPlayer.mCelllist.Count > 0 
                && BattleManager.share.viewPlayer.mCelllist[0].body != null)
            {
                followpoint = mBattleCamera.currentTarget.GetComponent<CameraTargetPoint>();
                mBattleCamera.currentTarget.position = BattleManager.share.viewPlayer.mCelllist[0].body.transform.position;
                followpoint.UpdateCollision(mBattleCamera.battleCamera, mBattleCamera.currentTarget.position); 
                // The ease to distance_close runs only when the camera is not yet configged.
                if (!mBattleCamera.configged)
                {
                    mBattleCamera.ChangeDistance(mBattleCamera.distance_close, 0.6f, iTween.EaseType.easeInExpo);
                }
                mBattleCamera.Follow();
            } else
            {
                return;
            }
        }

        if (!mBattleCamera.realAnimation.isPlaying)
        {
            // With no clip playing, the animated transform is zeroed so a finished clip leaves no
            // offset.
            mBattleCamera.realAnimation.transform.localPosition = Vector3.zero;
            mBattleCamera.realAnimation.transform.localEulerAngles = Vector3.zero;

        }

        Vector3 posTotal = Vector3.zero;
        for (int iCell = 0; iCell < BattleManager.share.viewPlayer.mCelllist.Count; ++iCell )
        {
            posTotal += BattleManager.share.viewPlayer.mCelllist[iCell].realpos;
        }

        // Count is nonzero because of the guard above; cells at (0,0,0) and (4,0,2) give (2,0,1).
        Vector3 posAvg = posTotal / (float)(BattleManager.share.viewPlayer.mCelllist.Count);
        mBattleCamera.currentTarget.position = posAvg;

        followpoint.UpdateCollision(mBattleCamera.battleCamera, posAvg);
        followpoint.UpdatePassThrough(mBattleCamera.battleCamera, posAvg);
		mBattleCamera.Follow();
    }

    public void UpdateMain()
	{

	}
}
