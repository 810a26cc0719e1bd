/*
 * Copies every UITweener on a Resources prefab onto the target. For each one it adds a component
 * of the same type and copies all public instance fields by reflection. It then restarts and plays
 * the copy forward, returning the new tweeners in prefab order.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// プレハブに仕込んだ UITweener 群を対象オブジェクトに複製して再生する
/// </summary>
public static class TweenLoader
{
	public static UITweener[] Load(GameObject target, string path)
	{
		GameObject prefab = Resources.Load<GameObject>(path);
		UITweener[] sources = prefab.GetComponents<UITweener>();
		UITweener[] tweens = new UITweener[sources.Length];
		for (int i = 0; i < sources.Length; i++)
		{
			UITweener t = (UITweener)target.AddComponent(sources[i].GetType());
			// インスペクタの設定値を写す
			foreach (FieldInfo f in sources[i].GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				f.SetValue(t, f.GetValue(sources[i]));
			}
			t.ResetToBeginning();
			t.PlayForward();
			tweens[i] = t;
		}
		return tweens;
	}
}
