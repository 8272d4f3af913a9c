// The start: does Unity's part. It loads the first scene (a GameObject with GameEntry)
// and runs the engine stand-in's player loop, driven from the text console.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static void Main(string[] args)
	{
		string dir = AppContext.BaseDirectory;
		string settings = args.Length > 0 ? args[0] : Path.Combine(dir, "settings.txt");
		Player.LoadSettings(settings);
		Player.DataPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(settings)), "data");
		Player.Start(Boot);
		Player.RunConsole(Console.In, Console.Out);
	}

	// the first scene: the game's entry and the audio manager
	public static void Boot()
	{
		SceneManager.LoadScene("Start");
		string message;
		if (Player.Settings.TryGetValue("ldsdk_msg", out message) && message.Length > 0)
			LauncherMessage.Create(message);
	}
}
