using UnityEngine;

/// <summary>
/// 格子状に並べて生成する．(列 x, 行 y) は ori + column * x + row * y に置く．
/// </summary>
public class BilinearSpawner : Spawner
{
	public Vector3 ori;		// 左上のセルの位置
	public Vector3 column;	// 右隣のセルとの間隔
	public Vector3 row;		// 下のセルとの間隔

	/// <summary>
	/// columns × rows をすべて埋める．戻り値は [列, 行]
	/// </summary>
	public GameObject[,] Spawn(GameObject prefab, int columns, int rows)
	{
		GameObject[,] cells = new GameObject[columns, rows];
		for (int y = 0; y < rows; y++)
		{
			for (int x = 0; x < columns; x++)
			{
				cells[x, y] = spawnAt(prefab, x, y);
			}
		}
		return cells;
	}

	/// <summary>
	/// count 個を columns 列で左上から詰めて並べる．start 番目のセルから始める．
	/// </summary>
	public GameObject[] ConsistentSpawn(GameObject prefab, int count, int columns, int start)
	{
		GameObject[] cells = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			int cell = start + i;
			cells[i] = spawnAt(prefab, cell % columns, cell / columns);
		}
		return cells;
	}

	protected GameObject spawnAt(Object prefab, int x, int y)
	{
		return Spawn((GameObject)prefab, this.ori + this.column * x + this.row * y);
	}
}
