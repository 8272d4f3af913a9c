/*
 * Camera states attach as components via Create, which sets the BattleCamera they drive.
 */
using UnityEngine;

public abstract class CameraState : BaseState
{
	protected BattleCamera mBattleCamera;
	
	protected CameraState(){
	}
	
	public static T Create<T>(GameObject to, BattleCamera c) where T : CameraState {
		T state = null;
		
		state = to.AddComponent<T>();
		
		state.mBattleCamera = c;

		return state;
	}
}
