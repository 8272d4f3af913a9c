// Stand-in for Unity's native engine core (UnityEngine): the scene roots, script life cycle, destroy queue, coroutines, Invoke and the frame of the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		static readonly List<GameObject> s_roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Action> s_endOfFrame = new List<Action>();

		class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Due;
			public float Repeat;
			public bool Cancelled;
		}

		// ---- roots ----

		internal static void AddRoot(GameObject go)
		{
			if (!s_roots.Contains(go)) s_roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			for (int i = 0; i < s_roots.Count; i++)
				if (ReferenceEquals(s_roots[i], go)) { s_roots.RemoveAt(i); return; }
		}

		internal static int RootIndex(GameObject go)
		{
			for (int i = 0; i < s_roots.Count; i++)
				if (ReferenceEquals(s_roots[i], go)) return i;
			return -1;
		}

		internal static GameObject[] Roots()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in s_roots) if (!go.m_destroyed) list.Add(go);
			return list.ToArray();
		}

		// every live object of the scene, depth first
		internal static List<GameObject> AllLive(bool activeOnly)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in Roots()) Collect(root, activeOnly, list);
			return list;
		}

		static void Collect(GameObject go, bool activeOnly, List<GameObject> into)
		{
			if (go.m_destroyed || (activeOnly && !go.m_activeSelf)) return;
			into.Add(go);
			foreach (Transform child in go.m_transform.m_children.ToArray())
				Collect(child.m_gameObject, activeOnly, into);
		}

		internal static List<Object> FindLive(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in AllLive(true))
			{
				if (type.IsInstanceOfType(go)) { found.Add(go); continue; }
				foreach (Component c in go.m_components)
					if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found;
		}

		// ---- life cycle ----

		internal static Component CreateComponent(Type type)
		{
			return (Component)Activator.CreateInstance(type, true);
		}

		internal static void Awaken(MonoBehaviour mb)
		{
			if (mb.m_awoken || mb.m_destroyed) return;
			mb.m_awoken = true;
			s_behaviours.Add(mb);
			Call(mb, "Awake", null);
			if (!mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy)
				CallEnable(mb);
		}

		internal static void CallEnable(MonoBehaviour mb)
		{
			if (mb.m_enableNotified) return;
			mb.m_enableNotified = true;
			Call(mb, "OnEnable", null);
		}

		internal static void CallDisable(MonoBehaviour mb)
		{
			if (!mb.m_enableNotified) return;
			mb.m_enableNotified = false;
			Call(mb, "OnDisable", null);
		}

		// go just became active in the scene: Awake / OnEnable below it
		internal static void Activate(GameObject go)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			CollectBehaviours(go, true, list);
			foreach (MonoBehaviour mb in list)
			{
				if (mb.m_destroyed || !mb.m_gameObject.activeInHierarchy || !mb.m_gameObject.IsLive) continue;
				if (!mb.m_awoken) Awaken(mb);
				else if (mb.m_enabled) CallEnable(mb);
			}
			// an Animator starts its state over when its object is shown
			foreach (Animator a in go.GetComponentsInChildren<Animator>())
				a.Restart();
		}

		// go just stopped being active: OnDisable below it, its coroutines end
		internal static void Deactivate(GameObject go)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			CollectBehaviours(go, true, list);
			foreach (MonoBehaviour mb in list)
			{
				if (mb.m_destroyed) continue;
				StopCoroutines(mb, c => true);
				CallDisable(mb);
			}
		}

		// behaviours of go and of its children that are active themselves
		static void CollectBehaviours(GameObject go, bool first, List<MonoBehaviour> into)
		{
			if (go.m_destroyed || (!first && !go.m_activeSelf)) return;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb) into.Add(mb);
			foreach (Transform child in go.m_transform.m_children.ToArray())
				CollectBehaviours(child.m_gameObject, false, into);
		}

		// ---- messages ----

		internal static bool Call(MonoBehaviour mb, string message, object arg)
		{
			MethodInfo mi = MessageCache.Find(mb.GetType(), message);
			if (mi == null) return false;
			Invoke(mb, mi, arg, arg != null);
			return true;
		}

		internal static object Invoke(object target, MethodInfo mi, object arg, bool hasArg)
		{
			ParameterInfo[] ps = mi.GetParameters();
			object[] args = null;
			if (ps.Length > 0)
			{
				args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					Type pt = ps[i].ParameterType;
					object v = i == 0 && hasArg ? arg : null;
					if (v == null && pt.IsValueType) v = Activator.CreateInstance(pt);
					args[i] = v;
				}
			}
			try
			{
				return mi.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static bool SendMessage(GameObject go, string method, object value)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo mi = MessageCache.Find(c.GetType(), method, value != null ? 1 : 0);
				if (mi == null) continue;
				any = true;
				Invoke(c, mi, value, value != null);
			}
			return any;
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.m_enabled && mb.m_gameObject != null && mb.m_gameObject.activeInHierarchy;
		}

		static void CallStart(MonoBehaviour mb)
		{
			mb.m_started = true;
			MethodInfo mi = MessageCache.Find(mb.GetType(), "Start");
			if (mi == null) return;
			object r = Invoke(mb, mi, null, false);
			if (r is IEnumerator routine && Runs(mb)) StartCoroutine(mb, routine, null);
		}

		internal static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Call(mb, message, arg);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (owner == null || owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy || !owner.m_gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner != null ? owner.name : "") + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_owner = owner;
			c.m_routine = routine;
			c.m_methodName = methodName;
			s_coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines)
				if (ReferenceEquals(c.m_owner, owner) && match(c)) c.m_done = true;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			Coroutine[] list = s_coroutines.ToArray();
			foreach (Coroutine c in list)
			{
				if (c.m_done) continue;
				MonoBehaviour owner = c.m_owner;
				if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
				{
					c.m_done = true;
					continue;
				}
				if (endOfFrame)
				{
					if (c.m_wait is WaitForEndOfFrame) c.Step();
				}
				else if (c.m_lastStep != Time.frameCount && c.Ready())
				{
					c.Step();
				}
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		// ---- invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			s_invokes.Add(new InvokeEntry { Owner = mb, Method = method, Due = Time.time + time, Repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			foreach (InvokeEntry e in s_invokes)
				if (ReferenceEquals(e.Owner, mb) && (method == null || e.Method == method)) e.Cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			foreach (InvokeEntry e in s_invokes)
				if (!e.Cancelled && ReferenceEquals(e.Owner, mb) && (method == null || e.Method == method)) return true;
			return false;
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (e.Cancelled) continue;
				if (e.Owner.m_destroyed) { e.Cancelled = true; continue; }
				if (Time.time < e.Due) continue;
				if (e.Repeat > 0f) e.Due += e.Repeat;
				else e.Cancelled = true;
				MethodInfo mi = MessageCache.Find(e.Owner.GetType(), e.Method);
				if (mi == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
					continue;
				}
				Invoke(e.Owner, mi, null, false);
			}
			s_invokes.RemoveAll(e => e.Cancelled);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
		}

		static void RunDestroys()
		{
			for (int round = 0; round < 16 && s_destroys.Count > 0; round++)
			{
				List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
				for (int i = s_destroys.Count - 1; i >= 0; i--)
				{
					if (s_destroys[i].Value <= Time.time)
					{
						due.Add(s_destroys[i]);
						s_destroys.RemoveAt(i);
					}
				}
				if (due.Count == 0) break;
				due.Reverse();
				foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
			if (obj is GameObject go) { DestroyGameObject(go); return; }
			if (obj is Transform t)
			{
				Debug.LogError("Destroying the transform component is not allowed; destroy the game object " + t.name);
				return;
			}
			if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					CallDisable(mb);
					if (mb.m_awoken) Call(mb, "OnDestroy", null);
					StopCoroutines(mb, x => true);
					CancelInvoke(mb, null);
				}
				if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
				c.m_destroyed = true;
				return;
			}
			obj.m_destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_destroying) return;
			List<GameObject> tree = new List<GameObject>();
			Collect(go, false, tree);
			foreach (GameObject g in tree) g.m_destroying = true;
			bool live = go.IsLive;
			if (live && go.activeInHierarchy) Deactivate(go);
			if (live)
			{
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Call(mb, "OnDestroy", null);
			}
			Transform tr = go.m_transform;
			if (tr.m_parent != null) tr.m_parent.m_children.Remove(tr);
			else RemoveRoot(go);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_components)
				{
					if (c is MonoBehaviour mb)
					{
						StopCoroutines(mb, x => true);
						CancelInvoke(mb, null);
					}
					c.m_destroyed = true;
				}
				g.m_destroyed = true;
			}
		}

		// ---- the frame ----

		internal static void RunFrame()
		{
			Time.BeginFrame();
			Input.BeginFrame();
			s_behaviours.RemoveAll(b => b.m_destroyed);
			MonoBehaviour[] list = s_behaviours.ToArray();

			foreach (MonoBehaviour mb in list)
				if (!mb.m_started && Runs(mb)) CallStart(mb);
			// FixedUpdate runs exactly once per frame in this stub, whereas Unity runs it zero or
			// more times per frame on its own fixed time step, so here a slow or fast frame never
			// gives two calls or none.
			foreach (MonoBehaviour mb in list)
				if (Runs(mb)) Call(mb, "FixedUpdate", null);
			foreach (MonoBehaviour mb in list)
			{
				if (!Runs(mb)) continue;
				if (!mb.m_started) CallStart(mb);
				if (Runs(mb)) Call(mb, "Update", null);
			}
			RunInvokes();
			StepCoroutines(false);
			foreach (MonoBehaviour mb in list)
				if (Runs(mb) && mb.m_started) Call(mb, "LateUpdate", null);
			StepCoroutines(true);
			if (s_endOfFrame.Count > 0)
			{
				Action[] actions = s_endOfFrame.ToArray();
				s_endOfFrame.Clear();
				foreach (Action a in actions)
				{
					try { a(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
			// Due destroys run only here, after LateUpdate, the end-of-frame coroutines and the
			// end-of-frame actions; Unity destroys them after the Update loop and before
			// rendering, so WaitForEndOfFrame code can still see an object here that Unity would
			// already have removed.
			RunDestroys();
			Input.EndFrame();
		}

		// OnApplicationQuit to everyone, then every object goes
		internal static void Shutdown()
		{
			Broadcast("OnApplicationQuit", null);
			foreach (GameObject go in Roots()) DestroyNow(go);
			Reset();
		}

		internal static void Reset()
		{
			s_roots.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroys.Clear();
			s_endOfFrame.Clear();
		}
	}

	// Finds message methods by name on a script type, private ones and those of base classes too
	internal static class MessageCache
	{
		static readonly System.Collections.Concurrent.ConcurrentDictionary<(Type, string, int), MethodInfo> s_cache =
			new System.Collections.Concurrent.ConcurrentDictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name) { return Find(type, name, -1); }

		// argCount: prefer a method taking that many parameters (-1: any)
		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			MethodInfo mi;
			if (s_cache.TryGetValue((type, name, argCount), out mi)) return mi;
			mi = Lookup(type, name, argCount);
			s_cache[(type, name, argCount)] = mi;
			return mi;
		}

		static MethodInfo Lookup(Type type, string name, int argCount)
		{
			MethodInfo fallback = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n > 1) continue;
					if (argCount < 0 || n == argCount) return m;
					if (fallback == null) fallback = m;
				}
			}
			return fallback;
		}
	}
}
