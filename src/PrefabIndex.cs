/*
 * Maps a window type to its prefab path; an unregistered type returns null, and registering a type
 * again replaces its path.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ウインドウの型 → プレハブのパス
/// 各ウインドウが static コンストラクタで自分のパスを登録する．
/// </summary>
public class PrefabIndex
{
	private Dictionary<Type, string> paths = new Dictionary<Type, string>();

	public string this[Type type]
	{
		get
		{
			string path;
			return this.paths.TryGetValue(type, out path) ? path : null;
		}
		set { this.paths[type] = value; }
	}
}
