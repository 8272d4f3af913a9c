/*
 * Battle player states built on BaseState: each subclass is added as a component to a player
 * object and bound to its BattlePlayer through Init. The states then drive animation on enter or
 * update. The init state switches the player to idle at once. The death state plays the death clip
 * from its start, fires the player's death callback, and destroys the player once the clip has
 * stopped.
 */
using UnityEngine;

public class PlayerState : BaseState {
	protected BattlePlayer mPlayer;
	public virtual void Init(BattlePlayer p)
	{
		mPlayer = p;
	}
	public override void OnEnter()
	{
		
	}
	public override void OnUpdate(){
		if (current != null)
        {
            current.OnUpdate();
        }
	}
	
	public override void OnLeave()
	{
		
	}
	
	/// <summary>
	/// Adds and initialises a state of type T on toWhere; if one is already attached it returns
	/// null rather than the existing component, so callers must handle null.
	/// </summary>
	public static T AttachPlayerState<T>(GameObject toWhere, BattlePlayer player)
		where T : PlayerState
	{
		T t = null;
		if (toWhere.GetComponent<T>() != null)
		{
			return t;
		}
		
		t = toWhere.AddComponent<T>();
		t.Init(player);
		return t;
	}
	
}

public class PlayerStateDeath : PlayerState
{
	
	public override void OnEnter()
	{
		mPlayer.PlayDeath();
		// Rewinds the death clip to time zero after PlayDeath, so the IsPlayAnimation check in
		// OnUpdate sees it playing from its start.
		mPlayer.ani["death"].time = 0;
		if(mPlayer.callWhenDeath!=null)
		{
			mPlayer.callWhenDeath(mPlayer);	
		}
	}
	
	public override void OnLeave()
	{
	}
	
	bool m_callOnDeath = false;
	public override   void OnUpdate()
	{
		if(!m_callOnDeath)
		{
			m_callOnDeath = true;
		}
		if(!mPlayer.IsPlayAnimation("death"))
		{
			mPlayer.DestroyMe(true);
		}	
	}
}

[AddComponentMenu("Game/Battle/PlayerState/PlayerStateInit")]
public class PlayerStateInit : PlayerState
{
	public override void OnEnter()
	{
		mPlayer.ToStateIdle();
	}

	public override void OnLeave()
	{
	}

	public override void OnUpdate()
	{
		
	}
}

public class PlayerStateFinish : PlayerState
{
	float aniTimeLength;

	public override void OnEnter()
	{
		if (mPlayer.ani == null)
        {
            return;
        }

		mPlayer.PlayIdle();
	}

    // 当需要跳出
	public override void OnLeave()
	{
    }

    // 每帧更新
	public override void OnUpdate()
	{
		
	}
}

public class PlayerStateSkill : PlayerState
{
	float aniTimeLength;

	public override void OnEnter()
	{
		if(mPlayer.ani==null)
		{
			return;		
		}
		mPlayer.PlayIdle();
	}

	public override void OnLeave()
	{
	}

	public override void OnUpdate()
	{
		
	}
}

[AddComponentMenu("Game/Battle/PlayerState/PlayerStateMoveForward")]
public class PlayerStateMoveForward : PlayerState
{
	public override void OnEnter()
	{
	}
	 
	//用于当不属于自身操控时，需要离开的时候的通知
	public override void OnLeave() 
	{
  	}
	void OnMoveUpdate() 
	{
	}
	public override  void OnUpdate() 
	{
	}
	void LocalUpdate()
	{
		
	}
}
