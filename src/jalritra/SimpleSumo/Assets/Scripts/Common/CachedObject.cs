/*
 * Wraps one pooled instance of an effect prefab for CacheMgr, with its name, instance, cached
 * particle, animator and FXScriptsBase components, remaining life, and an optional transform to
 * follow with an offset. CacheMgr sorts and binary-searches these objects by name through
 * CompareTo.
 */
using UnityEngine;
using System.Collections;
using System;

//MonoBehaviour	 基于MONO管理特效
public class CachedObject : IComparable<CachedObject>
{
    protected string _assetName = string.Empty;

    protected GameObject _asset;
    protected GameObject _prefab;
    //缓存下来，避免重复GetComponent的开销
    protected ParticleSystem[] _ps;
    protected Animator[] _ani;
    protected FXScriptsBase[] _scripts;
    //存活时间
    public float _liveTime { get; set; }

    protected Vector3 _angle = Vector3.zero;

    //父对象
    protected Transform _parent;

    //偏移
    protected Vector3 _offset = Vector3.zero;

    //特效挂点
    public Transform Parent { get { return _parent; } }

    public ParticleSystem[] ParticleSystems { get { return _ps; } }
    public Animator[] Animators { get { return _ani; } }
    public FXScriptsBase[] FXScripts { get { return _scripts; } }

    public string AssetName
    {
        get { return _assetName; }
        set { _assetName = value; }
    }

    /// <summary>
    /// Instantiates at the origin under the shared hidden root, which CacheMgr.Inst must already
    /// have created. The component arrays include inactive children and are gathered once.
    /// </summary>
    public void Init(string assetname, GameObject prefab)
    {
        _assetName = assetname;
        _prefab = prefab;
        //创建 特效 or 指示箭头
        _asset = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        _asset.transform.parent = CachedObject._root.transform;
        _ps = _asset.GetComponentsInChildren<ParticleSystem>(true);
        _ani = _asset.GetComponentsInChildren<Animator>(true);
        _scripts = _asset.GetComponentsInChildren<FXScriptsBase>(true);
        
    }
    /// <summary>
    /// Hands this object back to the manager's idle pool; the instance is kept.
    /// </summary>
    public void DestroyAsset()
    {
        CacheMgr.Inst.DestroyCO(this);
    }

    /// <summary>
    /// Destroys the instance itself, while any manager lists keep their reference.
    /// </summary>
    public void RealDestroy()
    {
        GameObject.Destroy(_asset);
        _asset = null;
    }

    /// <summary>
    /// With a parent set, copies its position plus the offset and its rotation each time CacheMgr
    /// calls this; without one the instance stays where CreateAsset placed it.
    /// </summary>
    public void UpdatePos()
    {
        if (_parent != null)
        {
            Vector3 pos = _parent.position;
            pos += _offset;
            _asset.transform.position = pos;
            _asset.transform.eulerAngles = _parent.eulerAngles;
        }
    }

    #region property

    public void SetParent(Transform p)
    {
        _parent = p;
    }

    public void SetOffset(Vector3 offset )
    {
        _offset = offset;
    }

    #endregion //property

    #region inner func


    //自动销毁
    IEnumerator DestroyAuto(float ms)
    {
        yield return new WaitForSeconds(ms);
        if (this != null)
            DestroyAsset();
    }
    public GameObject Asset { get { return _asset; } }

    #endregion inner func

    #region IComparable

    /// <summary>
    /// Compares asset names only, which is the order CacheMgr sorts and searches on.
    /// </summary>
    public int CompareTo(CachedObject other)
    {
        return _assetName.CompareTo(other._assetName);
    }
    #endregion IComparable

    /// <summary>
    /// Shared hidden root, assigned by CacheMgr.Inst.
    /// </summary>
    public static GameObject _root = null;
}
