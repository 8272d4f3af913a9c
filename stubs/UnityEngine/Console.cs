// Stand-in for the screen and hands of a user (UnityEngine player): the console commands ui, click, type, tap, press/drag/release, key, wait and quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	internal static class ConsoleCommands
	{
		internal static string Execute(string command)
		{
			if (command == null) return "";
			string line = command.Trim();
			if (line.Length == 0) return "";
			string verb = line, rest = "";
			int sp = line.IndexOf(' ');
			if (sp > 0)
			{
				verb = line.Substring(0, sp);
				rest = line.Substring(sp + 1).Trim();
			}
			try
			{
				switch (verb)
				{
					case "ui": return Player.RunOnMain(() => Ui()) ?? "not running";
					case "click": return Click(rest);
					case "type": return TypeText(rest);
					case "tap": return Tap(rest);
					case "press": return Pointer(rest, 0);
					case "drag": return Pointer(rest, 1);
					case "release": return Pointer(rest, 2);
					case "key": return Key(rest);
					case "wait": return Wait(rest);
					case "quit": Player.Quit(); return "ok";
					default: return "unknown command " + verb;
				}
			}
			catch (Exception e)
			{
				return "error " + e.Message;
			}
		}

		// ---- finding objects ----

		static bool HasType(object c, string name)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				if (t.Name == name) return true;
			return false;
		}

		static Component FindComponent(GameObject go, string typeName)
		{
			foreach (Component c in go.m_components)
				if (!c.m_destroyed && HasType(c, typeName)) return c;
			return null;
		}

		static bool IsUiTop(GameObject go)
		{
			return FindComponent(go, "UIRoot") != null || FindComponent(go, "UIPanel") != null;
		}

		static bool ContainsUi(GameObject go)
		{
			if (!go.m_activeSelf) return false;
			if (IsUiTop(go)) return true;
			foreach (Transform c in go.m_transform.m_children)
				if (!c.m_destroyed && ContainsUi(c.m_gameObject)) return true;
			return false;
		}

		// active roots, those holding UI first
		static List<GameObject> OrderedRoots()
		{
			List<GameObject> ui = new List<GameObject>(), other = new List<GameObject>();
			foreach (GameObject r in Engine.Roots())
			{
				if (!r.activeInHierarchy) continue;
				if (ContainsUi(r)) ui.Add(r); else other.Add(r);
			}
			ui.AddRange(other);
			return ui;
		}

		// the first active object with that name, or whose path ends with a/b/c; NAME#N is the Nth of them, in the order ui prints them
		internal static GameObject FindTarget(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			int nth = 1, hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out nth) && nth > 0)
				name = name.Substring(0, hash);
			else
				nth = 1;
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject root in OrderedRoots())
			{
				GameObject g = Search(root, parts, ref nth);
				if (g != null) return g;
			}
			return null;
		}

		static GameObject Search(GameObject go, string[] parts, ref int nth)
		{
			if (!go.m_activeSelf || go.m_destroyed) return null;
			if (go.name == parts[parts.Length - 1] && Transform.PathMatches(go.m_transform, parts, false) && --nth == 0) return go;
			foreach (Transform c in go.m_transform.m_children.ToArray())
			{
				GameObject r = Search(c.m_gameObject, parts, ref nth);
				if (r != null) return r;
			}
			return null;
		}

		// NAME may be "quoted"; returns the name and the text after it
		static string SplitName(string rest, out string after)
		{
			after = "";
			if (rest.StartsWith("\""))
			{
				int end = rest.IndexOf('"', 1);
				if (end > 0)
				{
					after = rest.Substring(end + 1).TrimStart();
					return rest.Substring(1, end - 1);
				}
			}
			int sp = rest.IndexOf(' ');
			if (sp < 0) return rest;
			after = rest.Substring(sp + 1);
			return rest.Substring(0, sp);
		}

		// ---- ui ----

		static string Ui()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject root in Engine.Roots())
			{
				if (!root.activeInHierarchy) continue;
				PrintTops(root, sb);
			}
			string s = sb.ToString().TrimEnd('\n');
			return s.Length > 0 ? s : "(no ui)";
		}

		static void PrintTops(GameObject go, StringBuilder sb)
		{
			if (!go.m_activeSelf || go.m_destroyed) return;
			if (IsUiTop(go))
			{
				Print(go, 0, sb);
				return;
			}
			foreach (Transform c in go.m_transform.m_children.ToArray())
				PrintTops(c.m_gameObject, sb);
		}

		static void Print(GameObject go, int depth, StringBuilder sb)
		{
			if (!go.m_activeSelf || go.m_destroyed) return;
			sb.Append(' ', depth * 2).Append(go.name);
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed || (c is Behaviour b && !b.m_enabled)) continue;
				if (HasType(c, "UILabel")) sb.Append(" [UILabel ").Append(Quote(Read(c, "text"))).Append(']');
				else if (HasType(c, "UIInput")) sb.Append(" [UIInput ").Append(Quote(Read(c, "value"))).Append(']');
				else if (HasType(c, "UISprite")) sb.Append(" [UISprite ").Append(Read(c, "spriteName") ?? "").Append(']');
				else if (HasType(c, "UIToggle")) sb.Append(" [UIToggle ").Append(Read(c, "value") == "True" ? "on" : "off").Append(']');
				else if (HasType(c, "UIPopupList")) sb.Append(" [UIPopupList ").Append(Quote(Read(c, "value"))).Append(']');
			}
			sb.Append('\n');
			foreach (Transform child in go.m_transform.m_children.ToArray())
				Print(child.m_gameObject, depth + 1, sb);
		}

		static string Quote(string s)
		{
			return "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";
		}

		// a property or field by name, as text
		static string Read(object target, string member)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			try
			{
				for (Type t = target.GetType(); t != null; t = t.BaseType)
				{
					PropertyInfo p = t.GetProperty(member, flags | BindingFlags.DeclaredOnly);
					if (p != null && p.CanRead && p.GetIndexParameters().Length == 0)
						return Convert.ToString(p.GetValue(target), CultureInfo.InvariantCulture);
					FieldInfo f = t.GetField(member, flags | BindingFlags.DeclaredOnly);
					if (f != null) return Convert.ToString(f.GetValue(target), CultureInfo.InvariantCulture);
				}
			}
			catch (Exception)
			{
				return "?";
			}
			return null;
		}

		static bool Write(object target, string member, string value)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(member, flags | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite && p.PropertyType == typeof(string)) { p.SetValue(target, value); return true; }
				FieldInfo f = t.GetField(member, flags | BindingFlags.DeclaredOnly);
				if (f != null && f.FieldType == typeof(string)) { f.SetValue(target, value); return true; }
			}
			return false;
		}

		// ---- hands ----

		static string Click(string rest)
		{
			string after;
			string name = SplitName(rest, out after);
			string answer = Player.RunOnMain(() =>
			{
				GameObject go = FindTarget(name);
				if (go == null) return "no object " + name;
				bool hasCollider = false, enabledCollider = false;
				foreach (Component c in go.m_components)
				{
					if (c is Collider col && !col.m_destroyed)
					{
						hasCollider = true;
						enabledCollider |= col.m_enabled;
					}
				}
				if (hasCollider && !enabledCollider) return "disabled " + name;
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				return "ok";
			});
			if (answer == null) return "not running";
			if (answer == "ok") AfterFrames(1);
			return answer;
		}

		static string TypeText(string rest)
		{
			string text;
			string name = SplitName(rest, out text);
			string answer = Player.RunOnMain(() =>
			{
				GameObject go = FindTarget(name);
				if (go == null) return "no object " + name;
				Component input = FindComponent(go, "UIInput");
				if (input == null) return "no input " + name;
				try
				{
					if (!Write(input, "value", text)) return "no input " + name;
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
				return "ok";
			});
			if (answer == null) return "not running";
			if (answer == "ok") AfterFrames(1);
			return answer;
		}

		// mouse down on the object's screen point through the main camera for one frame, then up
		static string Tap(string rest)
		{
			string after;
			string name = SplitName(rest, out after);
			string answer = Player.RunOnMain(() =>
			{
				GameObject go = FindTarget(name);
				if (go == null) return "no object " + name;
				Camera cam = Camera.main;
				if (cam == null) return "no camera";
				Vector3 p = go.m_transform.position;
				foreach (Component c in go.m_components)
					if (c is Collider col && !col.m_destroyed && col.m_enabled) { p = col.bounds.center; break; }
				Vector3 s = cam.WorldToScreenPoint(p);
				Input.Press(new Vector3(s.x, s.y, 0f));
				return "ok";
			});
			if (answer == null) return "not running";
			if (answer != "ok") return answer;
			AfterFrames(1);
			Player.RunOnMain(() => { Input.Release(); return "ok"; });
			AfterFrames(1);
			return "ok";
		}

		// mode 0 press, 1 drag, 2 release
		static string Pointer(string rest, int mode)
		{
			Vector3 p = Vector3.zero;
			if (mode != 2)
			{
				string[] xy = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				float x, y;
				if (xy.Length < 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
					|| !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
					return "usage: " + (mode == 0 ? "press" : "drag") + " X Y";
				p = new Vector3(x, y, 0f);
			}
			string answer = Player.RunOnMain(() =>
			{
				if (mode == 0) Input.Press(p);
				else if (mode == 1) Input.Move(p);
				else Input.Release();
				return "ok";
			});
			if (answer == null) return "not running";
			AfterFrames(1);
			return "ok";
		}

		static string Key(string rest)
		{
			KeyCode key;
			if (!Input.TryKey(rest.Trim(), out key)) return "no key " + rest.Trim();
			string answer = Player.RunOnMain(() => { Input.Key(key); return "ok"; });
			if (answer == null) return "not running";
			AfterFrames(2);
			return "ok";
		}

		static string Wait(string rest)
		{
			float seconds;
			if (!float.TryParse(rest.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				return "usage: wait SECONDS";
			Player.Wait(seconds);
			return "ok";
		}

		// lets n frames run after the work just done on the main thread
		static void AfterFrames(int n)
		{
			long now = Player.FramesDone;
			Player.WaitForFrame(now + n);
		}
	}
}
