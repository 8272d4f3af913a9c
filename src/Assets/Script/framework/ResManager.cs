/*
 * Loads assets from Unity's Resources folder and logs a warning through Logger when one is
 * missing. Models go through a static cache keyed "folder/name", or the bare name when there is no
 * folder. A skin missing under its folder falls back to the base model, and the "destroy" option
 * evicts every cached entry for a model name. ClearUp empties the cache before unloading unused
 * assets, so the cached prefabs no longer keep those assets loaded.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 资源加载: 界面, 特效, 模型和贴图都从 Resources 下读取
/// </summary>
public class ResManager
{
    private const string m_sModelPath = "Models/";
    private const string m_sDestroy = "destroy";

    // 已加载的模型, key 为 "目录/模型名"
    private static Dictionary<string, GameObject> m_ModelCache = new Dictionary<string, GameObject>();

    public static T LoadRes<T>(string name) where T : Object
    {
        T res = Resources.Load<T>(name);
        if (res == null)
        {
            Logger.Out(string.Format("can not load res : {0}", name), LogLevel.WARNING);
        }
        return res;
    }

    public static GameObject LoadNGUIRes(string name)
    {
        return LoadRes<GameObject>(name);
    }

    /// <summary>
    /// 加载模型, sFolder 为皮肤所属的基础模型目录(可为空);
    /// sOption 为 "destroy" 时从缓存中移除该模型
    /// </summary>
    public static GameObject LoadModel(string sModelName, string sOption, string sFolder = null)
    {
        // Example: model "skin2" in folder "pet1" gets the key "pet1/skin2" and is first loaded
        // from "Models/pet1/skin2".
        string key = string.IsNullOrEmpty(sFolder) ? sModelName : sFolder + "/" + sModelName;

        if (sOption == m_sDestroy)
        {
            List<string> keys = new List<string>();
            // Keys are collected first because a Dictionary cannot be changed while it is
            // enumerated. Both "skin2" and "pet1/skin2" match, whatever sFolder was passed.
            foreach (string k in m_ModelCache.Keys)
            {
                if (k == sModelName || k.EndsWith("/" + sModelName))
                {
                    keys.Add(k);
                }
            }
            foreach (string k in keys)
            {
                m_ModelCache.Remove(k);
            }
            return null;
        }

        GameObject model = null;
        // A cached prefab that Unity has since destroyed compares equal to null, so it is loaded
        // again instead of returned.
        if (m_ModelCache.TryGetValue(key, out model) && model != null)
        {
            return model;
        }

        model = Resources.Load<GameObject>(m_sModelPath + key);
        if (model == null && !string.IsNullOrEmpty(sFolder))
        {
            // If "Models/pet1/skin2" is missing, this tries "Models/skin2". The result is still
            // cached under "pet1/skin2", so later calls skip the failed lookup.
            model = Resources.Load<GameObject>(m_sModelPath + sModelName);
        }

        if (model == null)
        {
            Logger.Out(string.Format("can not load model : {0}", key), LogLevel.WARNING);
            return null;
        }

        m_ModelCache[key] = model;
        return model;
    }

    public static Texture LoadTexture(string name)
    {
        return LoadRes<Texture>(name);
    }

    public static void UnloadAllAssets()
    {
        Resources.UnloadUnusedAssets();
    }

    public static void ClearUp()
    {
        m_ModelCache.Clear();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
