/*
 * Runs a tree of Unity screen states, where each state owns at most one UI root and one current
 * child state. ChangeState leaves the old child before entering the new one. The base OnLeave
 * clears its own child first, so leaving walks down the chain before any UI root is destroyed.
 * AddChild hangs each child state on a GameObject under this one, and RemoveChildren tears those
 * objects down after leaving the current child.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景状态基类: 每个界面都是一个状态, 状态可以再挂子状态, 同一时间只有一个当前子状态
/// </summary>
public class SceneState : MonoBehaviour
{
    public GameObject mUIRoot;
    /// <summary>
    /// The child currently entered, or null when none is; only ChangeState sets it.
    /// </summary>
    protected SceneState mCurrent = null;

    public SceneState current
    {
        get { return mCurrent; }
    }

    public GameObject uiroot
    {
        get { return mUIRoot; }
    }

    public virtual void OnEnter()
    {
    }

    /// <summary>
    /// 离开状态: 先离开当前子状态, 再销毁界面
    /// </summary>
    public virtual void OnLeave()
    {
        // Leaving the child first means an inner state's UI is gone before this state's own root.
        ChangeState(null);

        if (mUIRoot != null)
        {
            Destroy(mUIRoot);
            mUIRoot = null;
        }
    }

    public virtual void OnUpdate()
    {
    }

    /// <summary>
    /// 切换子状态; 同一个状态也重新进入 (回到主城时离开主城里打开的界面)
    /// </summary>
    public void ChangeState(SceneState state)
    {
        ChangeState(state, true);
    }

    /// <summary>
    /// 切换子状态, force 为 true 时即使是同一个状态也重新进入
    /// </summary>
    public void ChangeState(SceneState state, bool force)
    {
        // When force is false, asking for the state already current does nothing; this includes
        // null when no child is current.
        if (mCurrent == state && !force)
        {
            return;
        }

        SceneState last = mCurrent;
        // mCurrent is cleared before last.OnLeave runs, so code called during the leave does not
        // see the departing state as current.
        mCurrent = null;
        if (last != null)
        {
            last.OnLeave();
        }

        mCurrent = state;
        if (mCurrent != null)
        {
            mCurrent.OnEnter();
        }
    }

    /// <summary>
    /// 添加子状态, 每个子状态挂在自己的子物体上
    /// </summary>
    public T AddChild<T>() where T : SceneState
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.parent = transform;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// 移除该状态的所有子物体
    /// </summary>
    public void RemoveChildren()
    {
        ChangeState(null);

        // The children are gathered into a list before any Destroy call, keeping the index walk
        // separate from the destruction.
        List<GameObject> children = new List<GameObject>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            children.Add(transform.GetChild(i).gameObject);
        }
        foreach (GameObject child in children)
        {
            Destroy(child);
        }
    }

    protected void CreateUIRoot(string name)
    {
        // An existing root is destroyed before the new one replaces it, so calling this twice does
        // not leave two screens.
        if (mUIRoot != null)
        {
            Destroy(mUIRoot);
        }

        GameObject prefab = ResManager.LoadRes<GameObject>(name);
        mUIRoot = NGUITools.AddChild(StateManager.share.gui_2d_root, prefab);

        //camera
        UIAnchor[] anchs = mUIRoot.transform.GetComponentsInChildren<UIAnchor>(true);
        // Every UIAnchor under the new root, inactive ones too because of the true argument, is
        // pointed at the shared 2D GUI camera.
        foreach (UIAnchor anch in anchs)
        {
            anch.uiCamera = StateManager.share.gui_2d_camera;
        }
    }

    /// <summary>
    /// 界面的打开动画是否播完
    /// </summary>
    public bool IsAnimationOver()
    {
        if (mUIRoot == null)
        {
            return false;
        }

        Animation anim = mUIRoot.GetComponent<Animation>();
        // A root without an Animation counts as finished. With no UI root at all, the answer is
        // false.
        return anim == null || !anim.isPlaying;
    }
}
