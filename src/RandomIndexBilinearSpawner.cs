using UnityEngine;

/// <summary>
/// 格子の任意の番号のセルに１つずつ生成する（番号は左上から行ごとに数える）
/// </summary>
public class RandomIndexBilinearSpawner : BilinearSpawner, IRandomIndexSpawner
{
	public int columns = 5;	// １行のセル数

	public GameObject SpawnFromIndex(Object prefab, int index)
	{
		// Index 7 with 5 columns gives column 7 % 5 = 2 and row 7 / 5 = 1.
		return spawnAt(prefab, index % this.columns, index / this.columns);
	}
}
