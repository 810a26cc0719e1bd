// Stand-in for NGUI's NGUITools (outside library): the child, layer, parent and camera helpers the game calls.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// A new empty child at the parent's origin, on the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		attach(parent, go);
		return go;
	}

	/// <summary>
	/// An instance of the prefab as a child at the parent's origin, on the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.name = prefab.name;
		attach(parent, go);
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static void attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>
	/// The first T on the object or one of its parents. When there is none, the object's own
	/// GetComponent answers (so a placeholder object gets one, as the engine's lookups do).
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = Get<T>(t.gameObject);
			if (comp != null) return comp;
		}
		return go.GetComponent<T>();
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		return trans == null ? null : FindInParents<T>(trans.gameObject);
	}

	// GetComponent that never adds a component to a placeholder object
	internal static T Get<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		T[] comps = go.GetComponents<T>();
		return comps.Length > 0 ? comps[0] : null;
	}

	public static bool IsChild(Transform parent, Transform child)
	{
		if (parent == null || child == null) return false;
		for (; child != null; child = child.parent)
		{
			if (child == parent) return true;
		}
		return false;
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
	}

	/// <summary>
	/// The camera that draws the layer: the UI cameras first, then any enabled camera.
	/// </summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uc in UICamera.list)
		{
			Camera cam = uc.camera;
			if (cam != null && (cam.cullingMask & mask) != 0) return cam;
		}
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
		{
			if (cam.enabled && (cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}
}
