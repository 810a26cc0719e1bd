using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 生成元（リソースのパスかプレハブ）ごとにオブジェクトを使い回すプール。
/// Destroy で非活性にして預かり、次の Instantiate で活性に戻して渡す。
/// 使い回すときの状態の戻しは呼び出し側の責任（StageEntity.Recycle など）。
/// </summary>
public static class ObjectPool
{
	// 生成元 → 預かっている非活性のオブジェクト
	private static Dictionary<object, Stack<GameObject>> pools = new Dictionary<object, Stack<GameObject>>();
	// プールから出したオブジェクト → 生成元
	private static Dictionary<GameObject, object> origins = new Dictionary<GameObject, object>();

	public static GameObject InstantiateResources(string resourceName)
	{
		GameObject go = take(resourceName);
		if (go == null)
		{
			go = Utility.InstantiateResources(resourceName);
			if (go == null) return null;
			origins[go] = resourceName;
		}
		return go;
	}

	public static T InstantiateResourcesComponent<T>(string resourceName, bool searchChildren = false) where T : Component
	{
		GameObject go = InstantiateResources(resourceName);
		if (go == null) return null;
		T comp = searchChildren ? go.GetComponentInChildren<T>() : go.GetComponent<T>();
		// 目当てのコンポーネントが無いものは預からずに捨てる
		if (comp == null)
		{
			origins.Remove(go);
			Object.Destroy(go);
		}
		return comp;
	}

	public static GameObject InstantiatePrefab(GameObject prefab)
	{
		GameObject go = take(prefab);
		if (go == null)
		{
			go = Object.Instantiate(prefab) as GameObject;
			origins[go] = prefab;
		}
		return go;
	}

	/// <summary>
	/// プールから出したものは非活性にして預かる。それ以外（Utility で作ったもの等）は普通に破棄する。
	/// 二度目の Destroy は何もしない。
	/// </summary>
	public static void Destroy(GameObject go)
	{
		if (go == null) return;
		object origin;
		if (!origins.TryGetValue(go, out origin))
		{
			Object.Destroy(go);
			return;
		}
		Stack<GameObject> pool;
		if (!pools.TryGetValue(origin, out pool))
		{
			pool = new Stack<GameObject>();
			pools[origin] = pool;
		}
		if (pool.Contains(go)) return;
		go.SetActive(false);
		pool.Push(go);
	}

	// シーンの切り替えで破棄されたものは捨てて、残っているものを活性にして返す
	private static GameObject take(object origin)
	{
		Stack<GameObject> pool;
		if (!pools.TryGetValue(origin, out pool)) return null;
		while (pool.Count > 0)
		{
			GameObject go = pool.Pop();
			if (go == null)
			{
				origins.Remove(go);
				continue;
			}
			go.SetActive(true);
			return go;
		}
		return null;
	}
}
