/*
 * Gives the app one shared set of storage paths. Get lazily creates the single instance; Init must
 * then run once to read Unity's paths and choose appDataPath, and GetPath resolves relative paths
 * against it. Before Init, appDataPath is null and GetPath fails inside Path.Combine.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// App信息
/// </summary>
public class AppInfo
{
    private static AppInfo instance = null;

    private String dataPath = null; // 项目路径

    private String persistentDataPath = null; // 设备持久化路径

    private String streamingAssetsPath = null; // 只读路径

    private String temporaryCachePath = null; // 设备缓存路径

    private String appDataPath; // App的实际路径

    public String Version;

    public String LoginServerUrl;

    /// <summary>
    /// AssetBundle只读
    /// </summary>
    public String StreamingAssetsPath
    {
        get { return streamingAssetsPath; }
    }

    public AppInfo()
    {
    }

    public static AppInfo Get()
    {
        if (instance == null)
        {
            instance = new AppInfo();
        }
        return instance;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        dataPath = Application.dataPath;
        persistentDataPath = Application.persistentDataPath;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Example: "/var/app/Documents" becomes "/var/app/Library/Caches/"; an index of 0 or
            // -1 leaves the path unchanged.
            int index = persistentDataPath.LastIndexOf("/Documents");
            if (index > 0)
            {
                // 把iCloud备份去掉
                persistentDataPath = persistentDataPath.Substring(0, index) + "/Library/Caches/";
            }
        }
        streamingAssetsPath = Application.streamingAssetsPath;
        temporaryCachePath = Application.temporaryCachePath;

        // The editor uses the folder above Assets, a Windows player its data folder, and any other
        // platform the persistent path, including the iOS change above.
        if (Application.isEditor)
        {
            appDataPath = Path.Combine(dataPath, "..");
        } 
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            appDataPath = dataPath;
        } else
        {
            appDataPath = persistentDataPath;
        }
    }

    /// <summary>
    /// 取得路径
    /// </summary>
    public String GetPath(String path)
    {
        // Path.Combine would drop appDataPath for a rooted second part, so one leading slash is
        // logged and removed: "/cfg/a.txt" is resolved as "cfg/a.txt".
        if (path.StartsWith("/"))
        {
            Logger.Out(this.GetType(), LogLevel.ERROR, "path cannot start with /: " + path, null);
            path = path.Substring(1);
        }
        String realPath = Path.Combine(appDataPath, path);
        return realPath;
    }
}
