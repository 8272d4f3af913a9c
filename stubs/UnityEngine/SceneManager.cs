// Stand-in for Unity's SceneManager and Scene (UnityEngine.SceneManagement): a scene is the view Assets/Scenes/NAME.view when it exists, else empty; loading finishes at the end of a frame.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal string m_name;
		internal int m_index;

		internal Scene(string name, int index) { m_name = name; m_index = index; }

		public string name { get { return m_name; } }
		/// <summary>
		/// The index is the order in which this stub first met the scene name, starting with "main"
		/// at 0, not the Unity build settings index.
		/// </summary>
		public int buildIndex { get { return m_index; } }
		public string path { get { return "Assets/Scenes/" + m_name + ".unity"; } }
		public bool isLoaded { get { return m_name != null; } }
		public int handle { get { return m_index; } }
		public int rootCount { get { return GetRootGameObjects().Length; } }
		public bool IsValid() { return m_name != null; }

		public GameObject[] GetRootGameObjects()
		{
			return Engine.Roots();
		}

		public static bool operator ==(Scene a, Scene b) { return a.m_name == b.m_name && a.m_index == b.m_index; }
		public static bool operator !=(Scene a, Scene b) { return !(a == b); }
		public override bool Equals(object o) { return o is Scene s && s == this; }
		public override int GetHashCode() { return m_index; }
	}

	public class SceneManager
	{
		static Scene s_active = new Scene("main", 0);
		static readonly List<string> s_indexes = new List<string> { "main" };
		internal static int s_loading;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		/// <summary>
		/// Stays 1 even after an additive load, unlike Unity, which counts every loaded scene.
		/// </summary>
		public static int sceneCount { get { return 1; } }
		public static int sceneCountInBuildSettings { get { return s_indexes.Count; } }

		public static Scene GetActiveScene() { return s_active; }
		public static Scene GetSceneByName(string name) { return name == s_active.name ? s_active : new Scene(); }
		/// <summary>
		/// The index is ignored and the active scene is returned.
		/// </summary>
		public static Scene GetSceneAt(int index) { return s_active; }
		public static bool SetActiveScene(Scene scene) { s_active = scene; return true; }

		static int IndexOf(string name)
		{
			int i = s_indexes.IndexOf(name);
			if (i < 0) { s_indexes.Add(name); i = s_indexes.Count - 1; }
			return i;
		}

		static string NameOf(int index)
		{
			return index >= 0 && index < s_indexes.Count ? s_indexes[index] : index.ToString();
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			LoadSceneAsync(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			s_loading++;
			Action step = null;
			step = () =>
			{
				if (!op.allowSceneActivation)
				{
					op.m_progress = 0.9f;
					Engine.s_endOfFrame.Add(step);
					return;
				}
				s_loading--;
				Load(sceneName, mode);
				op.m_progress = 1f;
				op.m_isDone = true;
			};
			Engine.s_endOfFrame.Add(step);
			return op;
		}

		/// <summary>
		/// Nothing is unloaded: the scene's objects stay and no sceneUnloaded event fires, unlike
		/// Unity.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return new AsyncOperation { m_isDone = true, m_progress = 1f };
		}

		public static bool UnloadScene(string sceneName) { return true; }

		// single mode: every root not kept by DontDestroyOnLoad goes, then the scene's view comes in
		internal static void Load(string sceneName, LoadSceneMode mode)
		{
			Scene old = s_active;
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject root in Engine.Roots())
					if (!root.m_dontDestroyOnLoad) Engine.DestroyNow(root);
			}
			Scene scene = new Scene(sceneName, IndexOf(sceneName));
			string file = Path.Combine(AppContext.BaseDirectory, "Assets", "Scenes", sceneName + ".view");
			if (File.Exists(file))
			{
				foreach (GameObject go in ViewLoader.Load(file))
				{
					go.m_template = false;
					Engine.AddRoot(go);
					if (go.activeInHierarchy) Engine.Activate(go);
				}
			}
			else Debug.Log("Scene " + sceneName + " has no view (Assets/Scenes/" + sceneName + ".view); it is empty");

			if (mode == LoadSceneMode.Single)
			{
				s_active = scene;
				Time.LevelLoaded();
				if (sceneUnloaded != null) sceneUnloaded(old);
				if (activeSceneChanged != null) activeSceneChanged(old, scene);
			}
			Engine.Broadcast("OnLevelWasLoaded", scene.buildIndex);
			if (sceneLoaded != null) sceneLoaded(scene, mode);
		}

		internal static void Reset()
		{
			s_active = new Scene("main", 0);
			s_loading = 0;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	public class UnityEvent
	{
		readonly List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_calls.Remove(call); }
		public void RemoveAllListeners() { m_calls.Clear(); }
		public void Invoke() { foreach (UnityAction a in m_calls.ToArray()) a(); }
	}
}
