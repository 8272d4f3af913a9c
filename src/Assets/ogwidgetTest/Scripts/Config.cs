/*
 * Loads a single settings object from config.ini in the app's documents folder. Each construction
 * first copies the bundled config from streaming assets over the local file when the bundled
 * Version.ID is higher, then parses the local file and reads the debug level. Get builds the
 * instance lazily and Reload rebuilds it, repeating the copy check. The three request flags are
 * set to true in code rather than read from the file.
 */
using System;
using System.Collections.Generic;
using System.Data.Ini;
using System.IO;
using UnityEngine;

public class Config
{
    const string kConfigName = "config.ini";
    public const string kDevelopment = "Development";
    private static Config mInstance;


	public bool UseGet;
	public bool UseCompressResponse;
	public bool UseEncrypt;

	private Ini mIni;

    public int DebugLevel;

    private Config()
    {

        string path = AppInfo.Get().GetPath("documents");
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);

        path = Path.Combine(path, kConfigName);
        // The copy runs before parsing so a newer bundled file is the one loaded.
        CopyFormStreamingAssets(path);
        mIni = new Ini(path);

		UseGet = true;
		UseCompressResponse = true;
		UseEncrypt = true;

		// Falls back to 0 when the Debug section or key is absent.
		DebugLevel = mIni.GetInt("Debug", "DebugLevel", 0);
    }

    public static Config Get()
    {
        if (mInstance == null)
        {
            mInstance = new Config();
        }

        return mInstance;
    }

    public static void Reload()
    {
        // Callers that kept the old instance from Get keep its old values.
        mInstance = new Config();
    }

	/// <summary>
	/// 先从streamingAssetPath拷贝configPath  
	/// 但如果StreamingAssets里面的拷贝不进来
	/// 则跳过
	/// </summary>
	static void CopyFormStreamingAssets(string path)
	{
		Ini iniDest = null;
		Ini iniSrc = null;

		int IDDest = 0;
		int IDSrc = 0;

		// With no local file IDDest stays 0, so any bundled file whose ID is above 0 is copied.
		if (File.Exists(path))
		{
			iniDest = new Ini(path);           
        	IDDest = iniDest.GetInt("Version", "ID", 0);
		}

        byte[] bytes = null;
        string remote_path = Path.Combine(AppInfo.Get().StreamingAssetsPath, kConfigName);
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the streaming assets sit inside the package, so they are read through a
            // jar URL; the empty loop blocks the thread until loading finishes.
            string wwwfile = "jar:file://" + Application.dataPath + "!/assets/" + kConfigName;
            WWW www = new WWW(wwwfile);
            while (!www.isDone) { }
            bytes = www.bytes;
        }
        else if (File.Exists(remote_path)) 
        { 
            bytes = File.ReadAllBytes(remote_path);
        }
        if (bytes == null)
		{
            Debug.LogError("not found config.ini at " + remote_path);
			return;
		}

		List<string> lines = new List<string>();
		using (StreamReader sr = new StreamReader(new MemoryStream(bytes)))
		{
			while (!sr.EndOfStream)
			{
				lines.Add(sr.ReadLine());
			}
		}

		iniSrc = new Ini();
		iniSrc.ReadLines(lines);
		IDSrc = iniSrc.GetInt("Version", "ID", 0);

		// Local ID 3 with bundled ID 4 overwrites the local file; equal IDs keep the local file
		// and any edits in it.
		if (IDSrc > IDDest)
		{
			File.WriteAllBytes(path, bytes);
		}
	}

	public Ini GetIni()
	{
		return mIni;
	}
}
