/*
 * Caches loaded Unity objects process-wide, keyed first by asset bundle name and then by asset
 * name. Get lazily creates the single instance. AddAsset fills the two-level map, LoadAsset and
 * the checks read it, and Remove or UnloadAll drop entries. Each bundle entry keeps a priority
 * made of its creation order plus 1000 for each distinct asset added.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ModelAssetsPool
{
    private static ModelAssetsPool instance;
    private int seq;
    private int poolSize = 5;
    private readonly Dictionary<string, AssetsInfo> assetsPool;

    private ModelAssetsPool()
    {
        this.assetsPool = new Dictionary<string, AssetsInfo>();
    }

    public static ModelAssetsPool Get()
    {
        if (instance == null)
        {
            instance = new ModelAssetsPool();
        }

        return instance;
    }

    public bool Contains(string assetBundleName)
    {
        bool ret = this.assetsPool.ContainsKey(assetBundleName);
        return ret;
    }

    /// <summary>
    /// True only when the bundle's entry holds an asset whose name equals the bundle name itself; a
    /// bundle cached under other asset names gives false.
    /// </summary>
    public bool Cached(string assetBundleName)
    {
        AssetsInfo info;
        if (!this.assetsPool.TryGetValue(assetBundleName, out info))
        {
            return false;
        }

        return info.Assets.ContainsKey(assetBundleName);
    }

    public void Remove(string assetBundleName)
    {
        this.assetsPool.Remove(assetBundleName);
    }

    /// <summary>
    /// Returns null when either the bundle or the asset name is not cached.
    /// </summary>
    public UnityEngine.Object LoadAsset(string assetBundleName, string assetName, System.Type type)
    {
        AssetsInfo info;
        UnityEngine.Object asset = null;
        if (this.assetsPool.TryGetValue(assetBundleName, out info))
        {
            info.Assets.TryGetValue(assetName, out asset);
        }

        return asset;
    }

    /// <summary>
    /// A new bundle entry takes the current sequence value as its priority, so the first bundle
    /// gets 0 and the next gets 1. Each new asset name adds 1000, so two assets in the first bundle
    /// give 2000 and one in the second gives 1001. A repeated asset name is ignored and the earlier
    /// object is kept.
    /// </summary>
    public void AddAsset(string assetBundleName, string assetName, UnityEngine.Object asset)
    {
        AssetsInfo info;
        if (!this.assetsPool.TryGetValue(assetBundleName, out info))
        {
            info = new AssetsInfo();
            info.Priority = this.seq;
            this.seq++;

            this.assetsPool.Add(assetBundleName, info);
        }


        if (!info.Assets.ContainsKey(assetName))
        {
            info.Priority += 1000;
            info.Assets.Add(assetName, asset);
        }
    }

    public void GetDebugInfo(StringBuilder sb)
    {
        sb.AppendLine("ModelAssetsPool:");

        foreach (var item in this.assetsPool)
        {
            sb.AppendLine(item.Key);
        }

    }

    /// <summary>
    /// Empties each bundle's asset map before dropping the entries, so the pool holds no references
    /// afterwards.
    /// </summary>
    public void UnloadAll()
    {
        foreach (var item in this.assetsPool.Values)
        {
            item.Assets.Clear();
        }

        this.assetsPool.Clear();
    }

    private class AssetsInfo
    {
        public readonly Dictionary<string, UnityEngine.Object> Assets;

        public int Priority;
        public bool Reverse;

        public AssetsInfo()
        {
            this.Priority = 0;
            this.Assets = new Dictionary<string, UnityEngine.Object>();
        }


    }
}
