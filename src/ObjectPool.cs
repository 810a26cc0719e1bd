using UnityEngine;

/// <summary>
/// 盤面の駒，弾，ポップアップ，エフェクトの生成と片付け。
/// 出すたびに新しく作る: これらは出したときの状態を Awake / Start で作る（IceTile の hp，ScorePopup の
/// 動きと文字，MoleTile の周期など。StageEffect はポップアップの Start より前に値を入れる）ので，
/// 使い古しを渡すとその Awake / Start が走らない。
/// Destroy はその場で非活性にして（以後 Update もコルーチンも止まる）破棄する。
/// </summary>
public static class ObjectPool
{
	public static GameObject InstantiateResources(string resourceName)
	{
		return Utility.InstantiateResources(resourceName);
	}

	public static T InstantiateResourcesComponent<T>(string resourceName, bool searchChildren = false) where T : Component
	{
		GameObject go = InstantiateResources(resourceName);
		if (go == null) return null;
		T comp = searchChildren ? go.GetComponentInChildren<T>() : go.GetComponent<T>();
		// 目当てのコンポーネントが無いものは捨てる
		if (comp == null)
		{
			Object.Destroy(go);
		}
		return comp;
	}

	public static GameObject InstantiatePrefab(GameObject prefab)
	{
		return Object.Instantiate(prefab) as GameObject;
	}

	/// <summary>
	/// 二度目の Destroy は何もしない。
	/// </summary>
	public static void Destroy(GameObject go)
	{
		if (go == null) return;
		go.SetActive(false);
		Object.Destroy(go);
	}
}
