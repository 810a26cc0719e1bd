using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// データの列と，それを表示する UI アイテムの列を結び付けたもの．
/// i 番目のアイテムは常に i 番目のセルにあり，並べ替えはデータを入れ替えて結び直す．
/// アイテムは IListItemBinder を持つ．
/// </summary>
public class BindedList<T>
{
	private List<T> data;
	private List<GameObject> items = new List<GameObject>();

	/// <summary>
	/// データ１つにつきアイテムを１つ spawner で生成し，onCreate を呼んでから結び付ける
	/// </summary>
	public BindedList(List<T> data, GameObject prefab, IRandomIndexSpawner spawner, Action<GameObject> onCreate)
	{
		this.data = data;
		for (int i = 0; i < data.Count; i++)
		{
			GameObject go = spawner.SpawnFromIndex(prefab, i);
			onCreate(go);
			this.items.Add(go);
			bind(i);
		}
	}

	public int Count
	{
		get { return this.data.Count; }
	}

	/// <summary>
	/// i 番目のアイテム
	/// </summary>
	public GameObject this[int i]
	{
		get { return this.items[i]; }
	}

	public T GetDataAt(int i)
	{
		return this.data[i];
	}

	/// <summary>
	/// current の次のデータ．末尾なら default
	/// </summary>
	public T Next(T current)
	{
		int i = this.data.IndexOf(current) + 1;
		return i < this.data.Count ? this.data[i] : default(T);
	}

	/// <summary>
	/// current の前のデータ．先頭なら default
	/// </summary>
	public T Prev(T current)
	{
		int i = this.data.IndexOf(current) - 1;
		return i >= 0 ? this.data[i] : default(T);
	}

	public void Sort(IComparer<T> comparer)
	{
		this.data.Sort(comparer);
		for (int i = 0; i < this.items.Count; i++)
		{
			bind(i);
		}
	}

	/// <summary>
	/// アイテムをすべて破棄する
	/// </summary>
	public void Clear()
	{
		foreach (GameObject go in this.items)
		{
			UnityEngine.Object.Destroy(go);
		}
		this.items.Clear();
		this.data.Clear();
	}

	private void bind(int i)
	{
		this.items[i].GetComponent<IListItemBinder>().OnBind(this.data[i]);
	}
}
