/*
 * Spawn makes a GameObject that is kept across scene loads to host coroutines, and it lasts until
 * Suicide destroys it.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviour を持たない側がコルーチンを走らせるための使い捨てオブジェクト．
/// シーンを切り替えても生き残り，Suicide で消える．
/// </summary>
public class CoroutineZombie : MonoBehaviour
{
	public static CoroutineZombie Spawn()
	{
		GameObject go = new GameObject("CoroutineZombie");
		DontDestroyOnLoad(go);
		return go.AddComponent<CoroutineZombie>();
	}

	public void Suicide()
	{
		Destroy(this.gameObject);
	}
}
