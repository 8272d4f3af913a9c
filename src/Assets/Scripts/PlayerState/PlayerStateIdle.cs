/*
 * Idle player state whose constructor and enter, leave and update hooks do nothing.
 */
using UnityEngine;

/// <summary>
/// Lists the component in Unity's Add Component menu under this path.
/// </summary>
[AddComponentMenu("Game/Battle/PlayerState/PlayerStateIdle")]
public class PlayerStateIdle : PlayerState
{
    public PlayerStateIdle()
    {

    }

    public override void OnEnter()
    {
    }

    public override void OnLeave()
    {
    }

    public override void OnUpdate()
    {
    }
}
