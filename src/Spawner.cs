using UnityEngine;

/// <summary>
/// プレハブを自分の子として生成する（レイヤは自分のもの）
/// </summary>
public class Spawner : MonoBehaviour
{
	/// <summary>
	/// localPosition に１つ生成する
	/// </summary>
	public GameObject Spawn(GameObject prefab, Vector3 localPosition)
	{
		GameObject go = NGUITools.AddChild(this.gameObject, prefab);
		go.transform.localPosition = localPosition;
		return go;
	}
}
