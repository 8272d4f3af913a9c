// Stand-in for Unity's prefab/scene serialization (UnityEngine): reads the plain text views ("name [Component...] [Comp.field=value | field=value]", two spaces a level, '-' inactive, '#' comments).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	internal static class ViewLoader
	{
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		class Assignment
		{
			public GameObject Go;
			public object Target;
			public string Member;
			public string Value;
			public int Line;
		}

		// builds the objects of a view as loaded assets (outside the scene); returns the top-level ones
		internal static List<GameObject> Load(string file)
		{
			string[] lines = File.ReadAllLines(file);
			string label = Path.GetFileName(file);
			List<GameObject> roots = new List<GameObject>();
			List<GameObject> stack = new List<GameObject>();
			List<Assignment> assignments = new List<Assignment>();
			Dictionary<GameObject, GameObject> viewRoot = new Dictionary<GameObject, GameObject>();

			for (int n = 0; n < lines.Length; n++)
			{
				string raw = lines[n].TrimEnd('\r');
				string trimmed = raw.TrimStart(' ');
				if (trimmed.Length == 0 || trimmed.StartsWith("#") || trimmed.Trim().Length == 0) continue;
				if (trimmed.StartsWith("\t"))
				{
					Debug.LogWarning(label + ":" + (n + 1) + ": tabs are not allowed for indentation");
					trimmed = trimmed.TrimStart(' ', '\t');
				}
				int indent = raw.Length - trimmed.Length;
				int level = indent / 2;
				List<string> tokens = Tokenize(trimmed);
				if (tokens.Count == 0) continue;

				string name = tokens[0];
				bool inactive = name.StartsWith("-");
				if (inactive) name = name.Substring(1);
				name = Unquote(name);
				GameObject go = new GameObject(name, true);
				go.m_activeSelf = !inactive;

				if (level > stack.Count)
				{
					Debug.LogWarning(label + ":" + (n + 1) + ": indented too deep");
					level = stack.Count;
				}
				if (level == 0)
				{
					roots.Add(go);
					viewRoot[go] = go;
				}
				else
				{
					GameObject parent = stack[level - 1];
					go.m_transform.m_parent = parent.m_transform;
					parent.m_transform.m_children.Add(go.m_transform);
					viewRoot[go] = viewRoot[parent];
				}
				if (stack.Count > level) stack.RemoveRange(level, stack.Count - level);
				stack.Add(go);

				Component last = null;
				for (int i = 1; i < tokens.Count; i++)
				{
					string tok = tokens[i];
					int eq = tok.IndexOf('=');
					if (eq > 0)
					{
						string key = tok.Substring(0, eq);
						string value = Unquote(tok.Substring(eq + 1));
						object target = last;
						string member = key;
						int dot = key.IndexOf('.');
						if (dot > 0)
						{
							string compName = key.Substring(0, dot);
							member = key.Substring(dot + 1);
							if (compName == "GameObject") target = go;
							else
							{
								target = null;
								foreach (Component c in go.m_components)
									if (TypeNameIs(c.GetType(), compName)) { target = c; break; }
								if (target == null)
								{
									Debug.LogWarning(label + ":" + (n + 1) + ": no component " + compName + " on " + name);
									continue;
								}
							}
						}
						if (target == null) target = go;
						assignments.Add(new Assignment { Go = go, Target = target, Member = member, Value = value, Line = n + 1 });
					}
					else
					{
						Type t = ResolveType(Unquote(tok));
						if (t == null)
						{
							Debug.LogWarning(label + ":" + (n + 1) + ": unknown component " + tok);
							continue;
						}
						last = go.AddComponent(t);
					}
				}
			}

			foreach (Assignment a in assignments)
			{
				try
				{
					Assign(a, viewRoot[a.Go], label);
				}
				catch (Exception e)
				{
					Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
					Debug.LogWarning(label + ":" + a.Line + ": cannot set " + a.Member + "=" + a.Value + ": " + inner.Message);
				}
			}
			return roots;
		}

		static bool TypeNameIs(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
				if (t.Name == name || t.FullName == name) return true;
			return false;
		}

		// splits on spaces, keeps "quoted text" whole, stops at a '#' comment
		static List<string> Tokenize(string line)
		{
			List<string> tokens = new List<string>();
			StringBuilder cur = new StringBuilder();
			bool quoted = false;
			bool any = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (quoted)
				{
					if (c == '\\' && i + 1 < line.Length && (line[i + 1] == '"' || line[i + 1] == '\\')) { cur.Append('\\').Append(line[++i]); continue; }
					if (c == '"') quoted = false;
					cur.Append(c);
					continue;
				}
				if (c == '"') { quoted = true; any = true; cur.Append(c); continue; }
				if (c == ' ' || c == '\t')
				{
					if (any) { tokens.Add(cur.ToString()); cur.Clear(); any = false; }
					continue;
				}
				if (c == '#' && !any) break;
				cur.Append(c);
				any = true;
			}
			if (any) tokens.Add(cur.ToString());
			return tokens;
		}

		static string Unquote(string s)
		{
			if (s.Length < 2 || !s.Contains("\"")) return s;
			StringBuilder sb = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '"') { quoted = !quoted; continue; }
				if (quoted && c == '\\' && i + 1 < s.Length)
				{
					char nx = s[++i];
					sb.Append(nx == 'n' ? '\n' : nx);
					continue;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}

		// component types by name across every loaded assembly
		internal static Type ResolveType(string name)
		{
			lock (s_types)
			{
				Type found;
				if (s_types.TryGetValue(name, out found)) return found;
				found = null;
				LoadReferences();
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = asm.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types)
					{
						if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) continue;
						if (t.FullName == name) { found = t; break; }
						if (t.Name == name && found == null) found = t;
					}
					if (found != null && found.FullName == name) break;
				}
				s_types[name] = found;
				return found;
			}
		}

		// a component's assembly (the game's, NGUI's) may not be loaded before its first use by name
		static bool s_referencesLoaded;
		static void LoadReferences()
		{
			if (s_referencesLoaded) return;
			s_referencesLoaded = true;
			foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				try { Assembly.LoadFrom(file); }
				catch (Exception) { }
			}
			HashSet<string> seen = new HashSet<string>();
			Queue<Assembly> todo = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			while (todo.Count > 0)
			{
				foreach (AssemblyName an in todo.Dequeue().GetReferencedAssemblies())
				{
					if (!seen.Add(an.FullName)) continue;
					try { todo.Enqueue(Assembly.Load(an)); }
					catch (Exception) { }
				}
			}
		}

		static void Assign(Assignment a, GameObject root, string label)
		{
			object target = a.Target;
			if (target is GameObject go)
			{
				switch (a.Member)
				{
					case "layer":
						int l;
						go.layer = int.TryParse(a.Value, out l) ? l : LayerMask.NameToLayer(a.Value);
						return;
					case "tag": go.tag = a.Value; return;
					case "active": go.m_activeSelf = ParseBool(a.Value); return;
				}
				target = go.m_transform;
			}
			Type type = target.GetType();
			MemberInfo m = FindMember(type, a.Member);
			if (m == null && !(target is Transform))
			{
				// not on the component: the object's own settings or its transform
				if (a.Member == "layer" || a.Member == "tag" || a.Member == "active")
				{
					Assign(new Assignment { Go = a.Go, Target = a.Go, Member = a.Member, Value = a.Value, Line = a.Line }, root, label);
					return;
				}
				m = FindMember(typeof(Transform), a.Member);
				if (m != null) target = a.Go.m_transform;
			}
			if (m == null)
			{
				Debug.LogWarning(label + ":" + a.Line + ": no field " + a.Member + " on " + (target is Transform ? a.Go.name : type.Name));
				return;
			}
			Type mt = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
			object value = Parse(a.Value, mt, root);
			if (m is FieldInfo fi) fi.SetValue(target, value);
			else ((PropertyInfo)m).SetValue(target, value);
		}

		static MemberInfo FindMember(Type type, string name)
		{
			const BindingFlags pub = BindingFlags.Instance | BindingFlags.Public;
			const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo p = type.GetProperty(name, pub);
			if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
			FieldInfo f = type.GetField(name, pub);
			if (f != null) return f;
			for (Type t = type; t != null; t = t.BaseType)
			{
				f = t.GetField(name, any | BindingFlags.DeclaredOnly);
				if (f != null) return f;
				p = t.GetProperty(name, any | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
		}

		static bool ParseBool(string s)
		{
			s = s.Trim().ToLowerInvariant();
			return s == "true" || s == "1" || s == "on" || s == "yes";
		}

		static float F(string s) { return float.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture); }

		static float[] Floats(string s)
		{
			string[] parts = s.Split(',');
			float[] r = new float[parts.Length];
			for (int i = 0; i < parts.Length; i++) r[i] = F(parts[i]);
			return r;
		}

		internal static object Parse(string s, Type t, GameObject root)
		{
			if (t == typeof(string)) return s;
			if (t == typeof(bool)) return ParseBool(s);
			if (t.IsEnum)
			{
				long acc = 0;
				foreach (string part in s.Split('|'))
					acc |= Convert.ToInt64(Enum.Parse(t, part.Trim(), true));
				return Enum.ToObject(t, acc);
			}
			if (t == typeof(int)) return int.Parse(s.Trim(), CultureInfo.InvariantCulture);
			if (t == typeof(float)) return F(s);
			if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(s.Trim(), t, CultureInfo.InvariantCulture);
			if (t == typeof(Vector3)) { float[] v = Floats(s); return new Vector3(v[0], v.Length > 1 ? v[1] : 0f, v.Length > 2 ? v[2] : 0f); }
			if (t == typeof(Vector2)) { float[] v = Floats(s); return new Vector2(v[0], v.Length > 1 ? v[1] : 0f); }
			if (t == typeof(Vector4)) { float[] v = Floats(s); return new Vector4(v[0], v[1], v.Length > 2 ? v[2] : 0f, v.Length > 3 ? v[3] : 0f); }
			if (t == typeof(Quaternion)) { float[] v = Floats(s); return Quaternion.Euler(v[0], v[1], v[2]); }
			if (t == typeof(Rect)) { float[] v = Floats(s); return new Rect(v[0], v[1], v[2], v[3]); }
			if (t == typeof(Color) || t == typeof(Color32))
			{
				Color c = ParseColor(s);
				if (t == typeof(Color32)) return (Color32)c;
				return c;
			}
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				if (s == "" || s == "null") return null;
				GameObject found = FindInView(root, s);
				if (found == null) throw new ArgumentException("no object " + s + " in the view");
				if (t == typeof(GameObject)) return found;
				Component c = found.GetComponent(t);
				if (c == null) throw new ArgumentException(s + " has no " + t.Name);
				return c;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (s == "" || s == "null") return null;
				// Asset references are looked up by path with Resources.Load here; Unity's own
				// serialized references point at the asset itself and need no path.
				return Resources.Load(s, t);
			}
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				string[] parts = s.Length == 0 ? new string[0] : s.Split('|');
				Array arr = Array.CreateInstance(et, parts.Length);
				for (int i = 0; i < parts.Length; i++) arr.SetValue(Parse(parts[i], et, root), i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(t);
				if (s.Length > 0)
					foreach (string part in s.Split('|')) list.Add(Parse(part, et, root));
				return list;
			}
			return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		static Color ParseColor(string s)
		{
			s = s.Trim();
			if (s.StartsWith("#"))
			{
				string h = s.Substring(1);
				float r = Convert.ToInt32(h.Substring(0, 2), 16) / 255f;
				float g = Convert.ToInt32(h.Substring(2, 2), 16) / 255f;
				float b = Convert.ToInt32(h.Substring(4, 2), 16) / 255f;
				float al = h.Length >= 8 ? Convert.ToInt32(h.Substring(6, 2), 16) / 255f : 1f;
				return new Color(r, g, b, al);
			}
			float[] v = Floats(s);
			return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
		}

		// a path inside the view: from its top object (its name may lead the path), or a name anywhere in it
		static GameObject FindInView(GameObject root, string path)
		{
			if (path == root.name) return root;
			Transform t = root.m_transform.Find(path);
			if (t == null && path.StartsWith(root.name + "/")) t = root.m_transform.Find(path.Substring(root.name.Length + 1));
			if (t != null) return t.m_gameObject;
			if (!path.Contains("/")) return FindByName(root, path);
			return null;
		}

		static GameObject FindByName(GameObject go, string name)
		{
			if (go.name == name) return go;
			foreach (Transform c in go.m_transform.m_children)
			{
				GameObject r = FindByName(c.m_gameObject, name);
				if (r != null) return r;
			}
			return null;
		}
	}
}
