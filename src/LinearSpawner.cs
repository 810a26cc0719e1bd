using UnityEngine;

/// <summary>
/// 一列に並べて生成する．i 番目は ori + delta * i に置く．
/// </summary>
public class LinearSpawner : Spawner, IRandomIndexSpawner
{
	public Vector3 ori;		// 先頭の位置
	public Vector3 delta;	// 隣との間隔

	public GameObject[] Spawn(GameObject prefab, int count)
	{
		GameObject[] items = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			items[i] = SpawnFromIndex(prefab, i);
		}
		return items;
	}

	/// <summary>
	/// index 番目の位置に１つだけ生成する
	/// </summary>
	public GameObject SpawnFromIndex(Object prefab, int index)
	{
		return Spawn((GameObject)prefab, this.ori + this.delta * index);
	}
}
