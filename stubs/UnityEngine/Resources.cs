// Stand-in for Unity's Resources, TextAsset and AssetBundle (UnityEngine): prefabs load from view files under Assets/Resources; art that cannot be had here is a blank placeholder named after its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Assets", "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			path = path.Replace('\\', '/');
			string key = type.FullName + "|" + path;
			lock (s_cache)
			{
				Object cached;
				if (s_cache.TryGetValue(key, out cached) && cached) return cached;
				Object o = LoadUncached(path, type);
				if (o != null) s_cache[key] = o;
				return o;
			}
		}

		static Object LoadUncached(string path, Type type)
		{
			bool wantsObject = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (wantsObject)
			{
				GameObject go = LoadView(path);
				if (go != null)
				{
					if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
					return go;
				}
				if (type == typeof(Object))
				{
					TextAsset ta = LoadText(path);
					if (ta != null) return ta;
				}
				Debug.LogWarning("Resources.Load: no view for " + path + " (Assets/Resources/" + path + ".view)");
				return null;
			}
			if (typeof(TextAsset).IsAssignableFrom(type))
			{
				return LoadText(path) ?? new TextAsset("") { name = Path.GetFileName(path) };
			}
			return Placeholder(type, path);
		}

		static GameObject LoadView(string path)
		{
			string file = Path.Combine(Root, path + ".view");
			if (!File.Exists(file)) return null;
			List<GameObject> roots = ViewLoader.Load(file);
			if (roots.Count == 0) return null;
			if (roots.Count > 1) Debug.LogWarning("Resources.Load: " + path + ".view has more than one top object; the first is used");
			return roots[0];
		}

		static TextAsset LoadText(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, name + ".*"))
			{
				if (f.EndsWith(".view", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				if (Path.GetFileNameWithoutExtension(f) != name) continue;
				return new TextAsset(File.ReadAllBytes(f)) { name = name };
			}
			return null;
		}

		// a blank object of the asked type, named after the last part of the path
		internal static Object Placeholder(Type type, string path)
		{
			string name = Path.GetFileName(path ?? "");
			Object o;
			if (type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(2, 2);
			else if (type == typeof(Material)) o = new Material((Shader)null);
			else if (type == typeof(Shader)) return Shader.Find(path);
			else if (type == typeof(TextAsset)) o = new TextAsset("");
			else if (type == typeof(GameObject)) o = new GameObject(name, true);
			else if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name, true).AddComponent(type);
			else
			{
				try { o = (Object)Activator.CreateInstance(type, true); }
				catch (Exception) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
			}
			o.name = name;
			return o;
		}

		/// <summary>
		/// Always empty here, while Unity returns every matching asset under the folder.
		/// </summary>
		public static Object[] LoadAll(string path) { return new Object[0]; }
		public static Object[] LoadAll(string path, Type systemTypeInstance) { return (Object[])Array.CreateInstance(systemTypeInstance, 0); }
		public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

		/// <summary>
		/// Loads synchronously and hands back a request that is already done, whereas Unity
		/// finishes it over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest();
			r.m_asset = Load(path, type);
			r.m_isDone = true;
			r.m_progress = 1f;
			return r;
		}

		/// <summary>
		/// Does nothing here, whereas Unity unloads the asset.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { m_isDone = true, m_progress = 1f };
		}

		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindLive(type).ToArray(); }

		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindObjectsOfType<T>(); }

		internal static void ClearCache()
		{
			lock (s_cache) s_cache.Clear();
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return m_asset; } }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes ?? new byte[0]; }

		public byte[] bytes { get { return m_bytes; } }

		public string text
		{
			get
			{
				int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
			}
		}

		public override string ToString() { return text; }
	}

	// a bundle that holds whatever is asked of it: views when they exist, else placeholders
	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }

		/// <summary>
		/// No file is read, so a bundle comes back even for a path that doesn't exist, where Unity
		/// returns null.
		/// </summary>
		public static AssetBundle LoadFromFile(string path) { return new AssetBundle { name = Path.GetFileName(path ?? "") }; }
		public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path); }
		public static AssetBundle LoadFromMemory(byte[] binary) { return new AssetBundle { name = "memory" }; }
		public static AssetBundle CreateFromFile(string path) { return LoadFromFile(path); }
		public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return LoadFromMemory(binary); }

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			return new AssetBundleCreateRequest { m_bundle = LoadFromMemory(binary), m_isDone = true, m_progress = 1f };
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			return new AssetBundleCreateRequest { m_bundle = LoadFromFile(path), m_isDone = true, m_progress = 1f };
		}

		/// <summary>
		/// Reports true for every name, whereas Unity checks the bundle's contents.
		/// </summary>
		public bool Contains(string name) { return true; }
		public Object Load(string name) { return LoadAsset(name, typeof(Object)); }
		public Object Load(string name, Type type) { return LoadAsset(name, type); }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		public Object LoadAsset(string name, Type type)
		{
			type = type ?? typeof(Object);
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				string file = Path.Combine(Resources.Root, name + ".view");
				if (File.Exists(file)) return Resources.Load(name, type);
				return Resources.Placeholder(type == typeof(Object) ? typeof(GameObject) : type, name);
			}
			return Resources.Load(name, type);
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			return new AssetBundleRequest { m_asset = LoadAsset(name, type), m_isDone = true, m_progress = 1f };
		}

		public Object[] LoadAllAssets() { return new Object[0]; }
		public string[] GetAllAssetNames() { return new string[0]; }
		public string[] GetAllScenePaths() { return new string[0]; }
		/// <summary>
		/// The argument is ignored and objects already loaded from the bundle stay alive.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { m_destroyed = true; }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_bundle;
		public AssetBundle assetBundle { get { return m_bundle; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return m_asset; } }
	}
}
