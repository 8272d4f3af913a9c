// Stand-in for NGUI's NGUITools: adding prefab copies under a parent and finding components up the hierarchy.
using UnityEngine;

public static class NGUITools
{
	// Copies the prefab under the parent: local position 0, rotation identity, scale 1, parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// Loads the prefab by its resource path and adds a copy under the parent (the copy keeps "(Clone)" in its name).
	public static GameObject AddChildEx(GameObject parent, string name)
	{
		GameObject prefab = Resources.Load<GameObject>(name);
		if (prefab == null)
		{
			Debug.LogError("NGUITools.AddChildEx: no prefab " + name);
			return null;
		}
		return AddChild(parent, prefab);
	}

	// The component on the object itself or on the nearest parent that has one.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		Transform t = go.transform;
		while (t != null)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
			t = t.parent;
		}
		return null;
	}
}
