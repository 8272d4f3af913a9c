// Stand-in for Unity's Application, Screen and SystemInfo (UnityEngine): a desktop player with a fixed 1280x720 screen.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets"); } }
		public static string dataPath { get { return Player.DataPath; } }
		public static string persistentDataPath { get { return Player.DataPath; } }
		public static string temporaryCachePath
		{
			get
			{
				string p = Path.Combine(Player.DataPath, "cache");
				try { Directory.CreateDirectory(p); } catch (Exception) { }
				return p;
			}
		}
		public static string version { get { return Player.Setting("version", "1.0.0"); } }
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static string identifier { get { return Player.Setting("identifier", "com.game.client"); } }
		public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get { return Player.Setting("product", "client"); } }
		public static string companyName { get { return ""; } }
		/// <summary>
		/// Fixed to Simplified Chinese whatever the machine's language, unlike Unity, which reports
		/// the system's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.ChineseSimplified; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
		public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }
		public static bool isLoadingLevel { get { return SceneManagement.SceneManager.s_loading > 0; } }

		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name, SceneManagement.LoadSceneMode.Single); }
		public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index, SceneManagement.LoadSceneMode.Single); }
		public static void LoadLevelAdditive(string name) { SceneManagement.SceneManager.LoadScene(name, SceneManagement.LoadSceneMode.Additive); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return SceneManagement.SceneManager.LoadSceneAsync(levelName, SceneManagement.LoadSceneMode.Single); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return SceneManagement.SceneManager.LoadSceneAsync(levelName, SceneManagement.LoadSceneMode.Additive); }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Player.RequestQuit();
		}

		public static void OpenURL(string url)
		{
			// Only logs the URL here, unlike Unity, which opens it.
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public sealed class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		/// <summary>
		/// Ignored here, so the screen stays 1280x720, while Unity changes the resolution.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceUniqueIdentifier { get { return Player.Setting("device_id", "device-" + Environment.MachineName); } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		/// <summary>
		/// Fixed values here, unlike Unity, which reports the machine's real memory sizes.
		/// </summary>
		public static int systemMemorySize { get { return 8192; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static string graphicsDeviceName { get { return "none"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
	}
}
