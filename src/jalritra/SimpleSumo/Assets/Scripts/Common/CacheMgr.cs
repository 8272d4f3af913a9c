/*
 * Pools instantiated effect objects by short asset name so they are reused instead of rebuilt.
 * AddCache registers a prefab and makes one idle instance; CreateAsset takes an idle instance of
 * that name or builds one, places it and marks it in use; DestroyCO or the timeout in Update
 * returns it to the idle list. Idle instances sit under a hidden root, active ones under the
 * manager's own object. The idle list is kept sorted by name so CreateAsset can binary-search it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//MonoBehaviour	 基于MONO管理特效
public class CacheMgr : MonoBehaviour
{
    private static CacheMgr _Inst;
    //特效单例
    public static CacheMgr Inst
    {
        get
        {
            // Created lazily on first access. The "cache" child is deactivated, so any instance
            // parented under it is hidden. CachedObject.Init parents new instances to that root,
            // so this getter has to run before any Init.
            if (_Inst == null)
            {
                GameObject obj = new GameObject("CachedObjects");
                _Inst = obj.AddComponent<CacheMgr>();
                CachedObject._root = new GameObject("cache");
                CachedObject._root.transform.parent = obj.transform;
                CachedObject._root.SetActive(false);
                _activeTR = obj.transform;
            }
            return _Inst;
        }
    }

    private static Transform _activeTR;

    //特效队列
    //自行管理个数
    private List<CachedObject> _CachedAssets_Free = new List<CachedObject>();
    /// <summary>
    /// Scratch list that Update fills with survivors and then swaps with the in-use list.
    /// </summary>
    private List<CachedObject> _CachedAssets_Used = new List<CachedObject>();
    private List<CachedObject> _CachedAssets_Used_2 = new List<CachedObject>();

    /// <summary>
    /// Prefabs registered through AddCache, each of which also got a pooled instance.
    /// </summary>
    private Dictionary<string, GameObject> _CachePrefab = new Dictionary<string, GameObject>();
    /// <summary>
    /// Prefabs registered through AddModelCache only; no instance is made, but AddCache and
    /// GetPrefab look here as a fallback.
    /// </summary>
    private Dictionary<string, GameObject> _modelCachePrefab = new Dictionary<string, GameObject>();

    //计算名字以及二分查找
    private CachedObject _tmpCO = new CachedObject();

    #region inner func

    /// <summary>
    /// Keeps the text after the last '/' or '\'. For example "fx/hit/spark" gives "spark". For
    /// "fx/hit/" the last part is empty, so it logs an error and returns the whole input. Different
    /// paths sharing a final name therefore map to one key.
    /// </summary>
    protected string _RealName(string sourceName)
    {
        if (string.IsNullOrEmpty(sourceName))
            return sourceName;
        string relName = sourceName;
        string[] spName = sourceName.Split(new char[] { '/', '\\' });
        if (spName.Length > 0)
        {
            if (string.IsNullOrEmpty(spName[spName.Length - 1]))
            {
                Debug.LogError(string.Format("_RealName [{0}] split error", sourceName));
            }
            else
                relName = spName[spName.Length - 1];
        }

        return relName;
    }
    #endregion inner func

    #region Creat/Destroy/Cache

    //增加对象
    public bool AddCache(string assetname)
    {
        // A name already registered returns true without loading again. The full path is passed to
        // Resources.Load, the short name is used as the key.
        string rssname = _RealName(assetname);
        if (_CachePrefab.ContainsKey(rssname))
            return true;

        GameObject prefab;
        if (_modelCachePrefab.ContainsKey(rssname))
            prefab = _modelCachePrefab[rssname];
        else
            prefab = Resources.Load< GameObject>(assetname);
        if (!prefab)
            return false;

        return AddCache(rssname, prefab);
    }

    /// <summary>
    /// Registers the prefab under its short name and builds one idle instance at once.
    /// </summary>
    public bool AddCache(string assetname, GameObject prefab)
    {
        string rssname = _RealName(assetname);
        if (_CachePrefab.ContainsKey(rssname))
            return true;
        if (null == prefab)
            return false;

        //asset 
        CachedObject co = new CachedObject();
        co.Init(rssname, prefab);

        _CachePrefab.Add(rssname, prefab);
        _CachedAssets_Free.Add(co);
        // Re-sorting after each append keeps the BinarySearch in CreateAsset valid.
        _CachedAssets_Free.Sort();

        return true;
    }

    //增加对象
    public bool AddModelCache( string assetname, GameObject prefab)
    {
        string rssname = _RealName(assetname);
        if (_modelCachePrefab.ContainsKey(rssname))
            return true;

        if (null == prefab)
            return false;

        _modelCachePrefab.Add(rssname, prefab);
        return true;
    }

    /// <summary>
    /// Only idle instances are destroyed; those still in use are dropped from tracking but stay in
    /// the scene.
    /// </summary>
    public void ClearCache()
    {
        foreach(CachedObject co in _CachedAssets_Free)
        {
            UnityEngine.Object.Destroy(co.Asset);
        }
        _CachedAssets_Free.Clear();
        _CachedAssets_Used.Clear();
        _CachedAssets_Used_2.Clear();

        _CachePrefab.Clear();
        _modelCachePrefab.Clear();

    }
    public void DestroyCO(CachedObject co)
    {
        if (co == null)
            return;
        // Objects not in the in-use list, including ones already returned, are ignored, so
        // returning twice does nothing.
        int idx = _CachedAssets_Used.IndexOf(co);
        if (idx < 0)
            return;
        _CachedAssets_Used.RemoveAt(idx);

        // In these two error cases the object has already left the in-use list and is not pooled
        // again.
        if (null == co.Asset)
        {
            Debug.LogError("the cached object name is " + co.AssetName + " Asset is null");
            return;
        }

        if (null == CachedObject._root)
        {
            Debug.LogError("the CachedObject._root is null");
            return;
        }

        co.Asset.transform.parent = CachedObject._root.transform;
        _CachedAssets_Free.Add(co);
        _CachedAssets_Free.Sort();
    }
    #endregion Creat/Destroy

    #region get asset/CachedObject

    /// <summary>
    /// Looks in the AddCache prefabs first, then the model prefabs; returns null if neither has the
    /// name.
    /// </summary>
    public GameObject GetPrefab(string assetname)
    {
        string rssname = _RealName(assetname);

        GameObject prefab = null;
        if (!_CachePrefab.TryGetValue(rssname, out prefab))
        {
            if (_modelCachePrefab.ContainsKey(rssname))
                prefab = _modelCachePrefab[rssname];
        }
        return prefab;
    }

    //注意一对多的问题
    public CachedObject CreateAsset(string assetname, Vector3 pos, Vector3 euler, Vector3 offset, Transform parent = null, float autodestroy = 0)
    {
        //活动的先弹活动的
        string rssname = _RealName(assetname);
        // _tmpCO is a reusable search key; CompareTo only looks at the name. If several idle
        // instances share a name, BinarySearch returns any one of them.
        _tmpCO.AssetName = rssname;
        int idx = _CachedAssets_Free.BinarySearch(_tmpCO);

        CachedObject co = null;
        if (idx >= 0)
        {
            co = _CachedAssets_Free[idx];
            _CachedAssets_Free.RemoveAt(idx);
        }
        else
        {
            GameObject prefab = GetPrefab(rssname);
            if (null == prefab)
            {
                Debug.LogError(string.Format("[{0}] not find effect is [{1}]",assetname, rssname));
                return null;
            }

            co = new CachedObject();
            co.Init(rssname, prefab);
        }

        Transform tr = co.Asset.transform;
        tr.position = pos;
        tr.eulerAngles = euler;
        //处理父子关系
        tr.parent = _activeTR;
        co.SetParent(parent);
        co.SetOffset(offset);
        //设置存活时间
        if (autodestroy > float.Epsilon)
            co._liveTime =  autodestroy;
        else
            co._liveTime = float.MaxValue;

        //延迟触发处理
        ActivAnimationDelay[] delayTrigger = co.Asset.GetComponents<ActivAnimationDelay>();

        foreach(ActivAnimationDelay trigger in delayTrigger)
        {
            trigger.Init();
        }

        _CachedAssets_Used.Add(co);

        return co;
    }
    #endregion get asset/CachedObject


    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
        // Each frame lowers every remaining life by deltaTime. For example 0.05 with a 0.016 step
        // is 0.002 after three frames and expires on the fourth.
        _CachedAssets_Used_2.Clear();
        bool onFree = false;
        foreach(CachedObject item in _CachedAssets_Used)
        {
            item._liveTime -= Time.deltaTime;    //计算时间
            if (item._liveTime <= 0)        //超时
            {

                // An expired item whose object was already destroyed is dropped instead of pooled.
                if (item.Asset)
                {
                    item.Asset.transform.parent = CachedObject._root.transform;
                    _CachedAssets_Free.Add(item);
                }
                onFree = true;
            }
            else
            {
                //更新坐标
                item.UpdatePos();
                _CachedAssets_Used_2.Add(item);
            }
        }
        // The lists are swapped only when something expired; otherwise the in-use list is left as
        // it was.
        if (onFree)
        {
            _CachedAssets_Free.Sort();
            //swap
            List<CachedObject> ta = _CachedAssets_Used;
            _CachedAssets_Used = _CachedAssets_Used_2;
            _CachedAssets_Used_2 = ta;
            _CachedAssets_Used_2.Clear();
        }
    }
}
