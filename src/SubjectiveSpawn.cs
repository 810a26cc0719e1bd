/*
 * Opens a window by type: Open looks up the prefab path registered for T, instantiates it, and
 * parents it under the scene's UI camera, taking its layer. It then returns T from the new object.
 * With no such camera the object stays at the root but still gets zero position and unit scale.
 */
using UnityEngine;

/// <summary>
/// プレハブから自分自身を生成するウインドウの基底クラス．
/// パスは UniversalConstants.PrefabIndex に型で登録されている．
/// </summary>
public class SubjectiveSpawn : MonoBehaviour
{
	/// <summary>
	/// T のプレハブを生成し，シーンの UI カメラの下に置く．
	/// </summary>
	public static T Open<T>() where T : SubjectiveSpawn
	{
		string path = UniversalConstants.PrefabIndex[typeof(T)];
		GameObject go = Instantiate(Resources.Load<GameObject>(path)) as GameObject;

		UICamera cam = findSceneCamera();
		if (cam != null)
		{
			go.transform.parent = cam.transform;
			NGUITools.SetLayer(go, cam.gameObject.layer);
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		return go.GetComponent<T>();
	}

	// シーン側の UI カメラ（常駐する Common のものは除く）
	private static UICamera findSceneCamera()
	{
		UICamera found = null;
		foreach (UICamera c in UICamera.list)
		{
			if (c.transform.root.GetComponent<Common>() != null) continue;
			// There is no break, so when several cameras qualify, the last one in UICamera.list
			// wins.
			found = c;
		}
		return found;
	}
}
