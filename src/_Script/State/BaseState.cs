/*
 * Holds a current sub-state for a state object; ChangeState calls OnLeave on the old one, then
 * OnEnter on the new one.
 */
using UnityEngine;

/// <summary>
/// 战斗内对象(相机, 玩家)的状态基类
/// </summary>
public class BaseState : MonoBehaviour
{
    protected BaseState mCurrent = null;

    public BaseState current
    {
        get { return mCurrent; }
    }

    public virtual void OnEnter()
    {
    }

    public virtual void OnLeave()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public void ChangeState(BaseState state)
    {
        // Passing the current state again runs neither hook; passing null only leaves the current
        // state.
        if (mCurrent == state)
        {
            return;
        }

        if (mCurrent != null)
        {
            mCurrent.OnLeave();
        }

        mCurrent = state;
        if (mCurrent != null)
        {
            mCurrent.OnEnter();
        }
    }
}
