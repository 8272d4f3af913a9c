// Stand-in for Unity's Instantiate (UnityEngine): deep copy of a GameObject tree and its components, with references inside the copied tree pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly object Skip = new object();

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (!original)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component comp) srcGo = comp.m_gameObject;
			if (srcGo == null) return CloneAsset(original);

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject dst = CloneTree(srcGo, null, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);

			Transform t = dst.m_transform;
			t.m_localScale = srcGo.m_transform.m_localScale;
			if (srcGo.m_transform.m_parent != null && parent == null)
			{
				t.m_localPosition = srcGo.m_transform.position;
				t.m_localRotation = srcGo.m_transform.rotation;
			}
			dst.m_name = srcGo.name + "(Clone)";
			dst.m_template = false;
			if (parent != null && parent.m_gameObject.IsLive)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
				if (position.HasValue)
				{
					t.position = position.Value;
					t.rotation = rotation.Value;
				}
				else if (worldSpace)
				{
					Vector3 wp = srcGo.m_transform.position;
					Quaternion wr = srcGo.m_transform.rotation;
					t.position = wp;
					t.rotation = wr;
				}
			}
			else
			{
				if (parent != null)
				{
					// parent is a loaded prefab: keep the copy under it, outside the scene
					t.m_parent = parent;
					parent.m_children.Add(t);
				}
				else Engine.AddRoot(dst);
				if (position.HasValue)
				{
					t.position = position.Value;
					t.rotation = rotation.Value;
				}
			}
			if (dst.IsLive && dst.activeInHierarchy) Engine.Activate(dst);

			if (original is GameObject) return dst;
			object mapped;
			return map.TryGetValue(original, out mapped) ? (Object)mapped : dst;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name, true);
			dst.m_activeSelf = src.m_activeSelf;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.isStatic = src.isStatic;
			Transform t = dst.m_transform;
			t.m_localPosition = src.m_transform.m_localPosition;
			t.m_localRotation = src.m_transform.m_localRotation;
			t.m_localScale = src.m_transform.m_localScale;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			map[src] = dst;
			map[src.m_transform] = t;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = Engine.CreateComponent(c.GetType());
				n.m_gameObject = dst;
				dst.m_components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.m_transform.m_children)
			{
				if (child.m_destroyed) continue;
				CloneTree(child.m_gameObject, t, map, pairs);
			}
			return dst;
		}

		static Object CloneAsset(Object original)
		{
			Object copy = original is Material mat ? new Material(mat) : original.MemberwiseCopy();
			copy.m_name = original.name + "(Clone)";
			return copy;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour)) continue;
				if (t == typeof(Behaviour))
				{
					((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
					continue;
				}
				CopyDeclaredFields(t, src, dst, map, 0);
			}
		}

		static void CopyDeclaredFields(Type t, object src, object dst, Dictionary<object, object> map, int depth)
		{
			// Private fields are copied here even without SerializeField. Unity's Instantiate
			// copies only public or SerializeField fields, so a private field that keeps its value
			// here would return to its initializer there.
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				object v = CopyValue(f.GetValue(src), f.FieldType, map, depth);
				if (ReferenceEquals(v, Skip)) continue;
				f.SetValue(dst, v);
			}
		}

		static bool IsSystemType(Type t)
		{
			return t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"));
		}

		static bool IsPlainValue(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsValueType;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !IsSystemType(t) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool Copiable(Type t)
		{
			return IsPlainValue(t) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t);
		}

		static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth)
		{
			// A null field stays null in the copy. Unity's serializer instead fills a null field
			// of a Serializable class type with a new instance.
			if (v == null) return null;
			Type vt = v.GetType();
			if (IsPlainValue(vt)) return v;
			if (v is Object o)
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (depth > 10) return Skip;
			if (vt.IsArray)
			{
				Type et = vt.GetElementType();
				if (!Copiable(et) || vt.GetArrayRank() != 1) return Skip;
				Array src = (Array)v;
				Array dst = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					object e = CopyValue(src.GetValue(i), et, map, depth + 1);
					dst.SetValue(ReferenceEquals(e, Skip) ? null : e, i);
				}
				return dst;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = vt.GetGenericArguments()[0];
				if (!Copiable(et)) return Skip;
				IList src = (IList)v;
				IList dst = (IList)Activator.CreateInstance(vt);
				foreach (object item in src)
				{
					object e = CopyValue(item, et, map, depth + 1);
					dst.Add(ReferenceEquals(e, Skip) ? null : e);
				}
				return dst;
			}
			if (IsSerializableClass(vt))
			{
				object done;
				// An object reached through two fields gets one shared copy here. Unity's
				// serializer, without SerializeReference, gives each field its own separate copy.
				if (map.TryGetValue(v, out done)) return done;
				object copy;
				try { copy = Activator.CreateInstance(vt, true); }
				catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(vt); }
				map[v] = copy;
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					CopyDeclaredFields(t, v, copy, map, depth + 1);
				return copy;
			}
			return Skip;
		}
	}
}
