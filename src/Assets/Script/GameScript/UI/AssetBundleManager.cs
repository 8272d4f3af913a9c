/*
 * Keeps a single persistent registry of Unity asset bundles keyed by name, with per-bundle
 * reference counts, and turns "bundle/asset" paths into loaded objects. Load walks up the model
 * tree from GameInfoDatabase and requests parent bundles before the child. It counts extra
 * requests for bundles already registered or pending. Unload walks the same parent chain, either
 * decrementing a bundle's count or unloading it at zero. Bundles whose names start with "share"
 * are never unloaded by UnloadImmediate and are kept by UnloadAll. Asset lookups try
 * ModelAssetsPool first and then the registered bundle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleManager : MonoBehaviour
{
	/// <summary>
	/// Created lazily by Get; the two dictionaries stay null until Init runs, so every other member
	/// relies on Get having been called.
	/// </summary>
	private static AssetBundleManager instance;
	/// <summary>
	/// Registered bundles; each unload call decrements RefCount while it is above zero, and the
	/// bundle is only unloaded by a call that finds it already at 0.
	/// </summary>
	private Dictionary<string, AssetInfo> assetInfos;
	/// <summary>
	/// Pending requests; a name here reports Loading, and IsAllLoad is true only while this map is
	/// empty.
	/// </summary>
	private Dictionary<string, LoadInfo> loadInfos;
	private AssetBundle baseAssetBundle_;

    private readonly List<string> mExceptNames = new List<string>();

    private class AssetInfo
	{
		public AssetBundle AssetBundle;
		public int RefCount;
	}

	private class LoadInfo
	{
		public string AssetBundleName;
		public Action Callback;
		public WWW WWW;
		public int RefCount;

		public bool isIdle()
		{
			return WWW == null;
		}

		public bool isDone()
		{
			if (WWW != null)
			{
				return WWW.isDone;
			}

			return false;
		}

		/// <summary>
		/// Gives null while the request is unfinished, when WWW reports an error (logged), or when
		/// reading the bundle throws (logged).
		/// </summary>
		public AssetBundle GetAssetBundle()
		{
			if (!this.isDone())
			{
				return null;
			}

			if (WWW != null)
			{
				if (!string.IsNullOrEmpty(WWW.error))
				{
					Debug.LogError(
						string.Format("ABMgr: {0}, WWW.error: {1}", AssetBundleName,
							WWW.error));
					return null;
				}

				try
				{
					var ab = WWW.assetBundle;
					return ab;
				}
				catch (Exception e)
				{
					Debug.LogError(
						string.Format("ABMgr: {0}, ex: {1}", AssetBundleName, e));
					return null;
				}
			}

			return null;
		}
	}

	public enum BundleState
	{
		FileNotExists,
		FileExists,
		Loading,
		Loaded
	}

	/// <summary>
	/// The first call creates a GameObject that survives scene loads, so later calls keep sharing
	/// the same maps.
	/// </summary>
	public static AssetBundleManager Get()
	{
		if (instance == null)
		{
			var go = new GameObject("AssetBundleManager");
			instance = go.AddComponent<AssetBundleManager>();
			instance.Init();
		}

		return instance;
	}

	/// <summary>
	/// Loading wins over Loaded if a name is in both maps; a name in neither reports FileNotExists.
	/// </summary>
	public BundleState GetState(string assetBundleName)
	{
		if (loadInfos.ContainsKey(assetBundleName))
		{
			return BundleState.Loading;
		}

		if (assetInfos.ContainsKey(assetBundleName))
		{
			return BundleState.Loaded;
		}

		return BundleState.FileNotExists;
	}


	private void Init()
	{
		this.assetInfos = new Dictionary<string, AssetInfo>();
		this.loadInfos = new Dictionary<string, LoadInfo>();

		DontDestroyOnLoad(this);
	}

	public bool IsAllLoad()
	{
		return loadInfos.Count == 0;
	}

	/// <summary>
	/// Every non-"share" bundle is unloaded together with its loaded objects, and the "share" entry
	/// found is put back after Clear so it stays registered.
	/// </summary>
	public void UnloadAll()
	{
		string share_name = string.Empty;
		AssetInfo value = null;
		foreach (KeyValuePair<string, AssetInfo> item in assetInfos)
		{
			string key = item.Key;
			if (!string.IsNullOrEmpty(key) && key.StartsWith("share"))
			{
				share_name = key;
				value = item.Value;
			}
			else
			{
				AssetBundle assetBundle = item.Value.AssetBundle;
				assetBundle.Unload(true);
			}
		}
		assetInfos.Clear();
		if (value != null)
			assetInfos.Add(share_name, value);
	}

	/// <summary>
	/// Names that are nodes of the model tree are handled by UnloadModel; other names, or any name
	/// while the tree is null, fall back to a single-bundle unload.
	/// </summary>
	public void Unload(string assetBundleName, bool unloadTree = true)
	{
		if (UnloadModel(assetBundleName, unloadTree))
		{
			return;
		}

		UnloadImmediate(assetBundleName);
	}

	public void UnloadAllLoadedObjects(string assetBundleName, bool unloadTree = true)
	{
		if (UnloadModel(assetBundleName, unloadTree, true))
		{
			return;
		}
		UnloadImmediate(assetBundleName, true);

    }

    /// <summary>
    /// Returns true whenever the name is a node in the tree, even if nothing was unloaded. For
    /// example, with the chain A, B, C and unloadTree set, unloading C calls UnloadImmediate on C,
    /// B and A in that order.
    /// </summary>
    private bool UnloadModel(string assetBundleName, bool unloadTree, bool unloadAllLoadedObject = false)
    {
        if (string.IsNullOrEmpty(assetBundleName))
        {
            return false;
        }

        if (GameInfoDatabase.modelTree == null)
        {
            return false;
        }

        var node = GameInfoDatabase.modelTree.GetNode(assetBundleName);
        if (node == null)
        {
            return false;
        }

        if (unloadTree)
        {
            while (node != null)
            {
                assetBundleName = node.Name;

                UnloadImmediate(assetBundleName, unloadAllLoadedObject);

                node = node.Parent;
            }

            return true;
        }

        // Without unloadTree, nothing is released while another registered bundle sits below this
        // node, and ancestors are only visited while ModelAssetsPool reports them cached.
        var isAncient = IsAncient(node);
        if (isAncient)
        {
            return true;
        }

        while (node != null)
        {
            assetBundleName = node.Name;
            if (!ModelAssetsPool.Get().Cached(assetBundleName))
            {
                break;
            }

            UnloadImmediate(assetBundleName, unloadAllLoadedObject);
            node = node.Parent;
        }

        return true;
    }

	// 检测其后代结点是否还有依赖
	private bool IsAncient(Node node)
	{
		var isAncient = false;
		foreach (var value in assetInfos.Keys)
		{
			if (IsAncient(node, value))
			{
				isAncient = true;
				break;
			}
		}

		return isAncient;
	}

	/// <summary>
	/// Starts at the parent of the named bundle's node so a bundle never counts as its own
	/// descendant; with A over B over C, IsAncient(A, "C") is true and IsAncient(C, "C") is false.
	/// </summary>
	private bool IsAncient(Node node, string assetBundleName)
	{
		var loadNode = GameInfoDatabase.modelTree.GetNode(assetBundleName);
		if (loadNode != null)
		{
			loadNode = loadNode.Parent;
		}
		while (loadNode != null)
		{
			if (loadNode == node)
			{
				return true;
			}

			loadNode = loadNode.Parent;
		}

		return false;
	}

	private void UnloadImmediate(string assetBundleName, bool unloadAllLoadedObjects = false)
	{
		if (assetBundleName.StartsWith("share"))
			return;
		AssetInfo assetInfo;
		if (!assetInfos.TryGetValue(assetBundleName, out assetInfo))
		{
			return;
		}

		if (assetInfo.RefCount > 0)
		{
			--assetInfo.RefCount;
			return;
		}

		assetInfo.AssetBundle.Unload(unloadAllLoadedObjects);
		this.assetInfos.Remove(assetBundleName);
	}

	/// <summary>
	/// When baseAssetBundle_ is set, the callback runs at once and nothing is registered or
	/// counted.
	/// </summary>
	public void Load(string assetBundleName, Action callback = null)
	{
		if (baseAssetBundle_)
		{
			if (callback != null)
			{
				callback();
			}

			return;
		}

		var modelTree = GameInfoDatabase.modelTree;

		if (modelTree != null)
		{
			var node = modelTree.GetNode(assetBundleName);
			if (node != null && node.Parent != null)
			{
				// The parent is requested first with no callback, so each ancestor gains a count
				// or a pending entry before the child does.
				Load(node.Parent.Name);
			}
		}

		var state = GetState(assetBundleName);
		// On an already loaded bundle, the callback runs synchronously before the count is raised.
		if (state == BundleState.Loaded)
		{
			if (callback != null)
			{
				callback();
			}

			var assetInfo = assetInfos[assetBundleName];
			assetInfo.RefCount += 1;

			return;
		}

		// A pending request gathers extra callbacks and counts them, so one load serves every
		// caller.
		if (state == BundleState.Loading)
		{
			var loadInfo = loadInfos[assetBundleName];
			loadInfo.Callback += callback;
			loadInfo.RefCount += 1;

			return;
		}

		if (state == BundleState.FileExists)
		{
			loadInfos.Add(assetBundleName, new LoadInfo()
			{
				AssetBundleName = assetBundleName,
				Callback = callback,
				RefCount = 0
			});
		}
	}

	/// 针对场景的加载，可能存在1个unity场景对应1到多个AB名字的情况
	public void LoadScene(string assetBundleName, Action callback = null)
	{
		// Keeps only the text before the first underscore when it is past index 1, so "town_02"
		// becomes "town" while "a_b" stays whole; unlike Load, this never changes any RefCount.
		var sep = assetBundleName.IndexOf('_');
		if (sep > 1)
		{
			assetBundleName = assetBundleName.Substring(0, sep);
		}

		var state = GetState(assetBundleName);
		if (state == BundleState.Loaded)
		{
			Logger.Out("already loaded ! ");
			if (callback != null)
			{
				callback();
			}
			return;
		}

		if (state == BundleState.Loading)
		{
			var loadInfo = loadInfos[assetBundleName];
			loadInfo.Callback += callback;
			return;
		}

		if (state == BundleState.FileExists)
		{
			loadInfos.Add(assetBundleName, new LoadInfo {AssetBundleName = assetBundleName, Callback = callback});
		}
	}


	private void Update()
	{
		if (loadInfos == null || loadInfos.Count == 0)
		{
			return;
		}

		var remove = new List<string>();
	}

	/// <summary>
	/// Splits at the first '/', so "ui/icon/a" gives bundle "ui" and resource "icon/a"; a path
	/// without '/' is looked up in bundle "main".
	/// </summary>
	public UnityEngine.Object Load(string path, Type type, bool cache = false)
	{
		var index = path.IndexOf('/');
		var assetBundleName = "main";
		var resouceName = path;
		if (index > -1)
		{
			assetBundleName = path.Substring(0, index);
			resouceName = path.Substring(index + 1, path.Length - index - 1);
		}

		UnityEngine.Object obj = null;

		obj = ModelAssetsPool.Get().LoadAsset(assetBundleName, resouceName, type);
		if (obj != null)
		{
			return obj;
		}

		obj = LoadAsset(assetBundleName, resouceName, type);
		// Only non-null results are added to the pool, and only when cache is requested.
		if (obj && cache)
		{
			ModelAssetsPool.Get().AddAsset(assetBundleName, resouceName, obj);
		}

		return obj;
	}

	/// <summary>
	/// Returns null when the bundle is not registered.
	/// </summary>
	private UnityEngine.Object LoadAsset(string assetBundleName, string resouceName, Type type)
	{
		AssetInfo assetInfo;
		if (!assetInfos.TryGetValue(assetBundleName, out assetInfo))
		{
			return null;
		}
		var ba = assetInfo.AssetBundle;
		var op = ba.LoadAsset(resouceName, type);
		return op;
	}

	/// <summary>
	/// For example, "ui" on iPhone gives "ui_iPhone.unity3d"; platforms not listed keep "Android".
	/// </summary>
	public string GetFileName(string assetBundleName)
	{
		var platformName = "Android";
		if (Application.platform == RuntimePlatform.Android)
		{
			platformName = "Android";
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			platformName = "iPhone";
		}
		else if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
			platformName = "StandaloneWindows";
		}
		else if (Application.isEditor)
		{
			platformName = "StandaloneWindows";
		}

		var fileName = string.Format("{0}_{1}.unity3d", assetBundleName, platformName);
		return fileName;
	}

	/// <summary>
	/// Uses the same underscore rule as LoadScene, so both resolve a scene name to the same bundle
	/// name.
	/// </summary>
	public string GetSceneAssetBundleName(string sceneName)
	{
		var assetBundleName = sceneName;

		var sep = sceneName.IndexOf('_');
		if (sep > 1)
		{
			assetBundleName = sceneName.Substring(0, sep);
		}

		return assetBundleName;
	}
}
