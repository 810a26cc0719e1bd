/*
 * Runs one timed presentation on a target and tears it down afterwards. Add configures the
 * component, and Begin (or AddInstantly) starts perform. perform waits a frame and the delay, then
 * either loads tweens onto the target or instantiates a prefab under it, waits, and calls End. End
 * can also be called early from outside, and it then finishes the same way.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 演出１つ分（UIトゥイーン / エフェクト / アニメーション）を対象に付けて再生し，
/// 終わったら Act を呼んで自分を破棄する．
/// </summary>
public class Performer : MonoBehaviour
{
	public enum Type
	{
		UITween,
		Effect,
		Animation,
	}

	public Type ProgramType { get; private set; }
	public Action Act;
	public Vector3 Offset;
	public Vector3 Scale = Vector3.one;

	private string path;
	private float delay;
	private float duration;		// 負なら演出が終わるまで
	private GameObject instance;
	private UITweener[] tweens;
	private bool ended;

	public static Performer Add(GameObject target, string path, Type type, float delay = 0f, float duration = -1f, float offsetX = 0f, float offsetY = 0f)
	{
		Performer p = target.AddComponent<Performer>();
		p.path = path;
		p.ProgramType = type;
		p.delay = delay;
		p.duration = duration;
		p.Offset = new Vector3(offsetX, offsetY);
		return p;
	}

	public static Performer AddInstantly(GameObject target, string path, Type type, float delay = 0f, float duration = -1f, float offsetX = 0f, float offsetY = 0f)
	{
		Performer p = Add(target, path, type, delay, duration, offsetX, offsetY);
		p.Begin();
		return p;
	}

	public void Begin()
	{
		StartCoroutine(perform());
	}

	/// <summary>
	/// 途中でも打ち切って終了扱いにする
	/// </summary>
	public void End()
	{
		// The flag and StopAllCoroutines keep a second End, or the still pending coroutine, from
		// running Act again.
		if (this.ended) return;
		this.ended = true;
		StopAllCoroutines();
		if (this.tweens != null)
		{
			foreach (UITweener t in this.tweens)
			{
				if (t == null) continue;
				// Each tween is sampled at its end so the target is left in its final state
				// instead of mid-animation.
				t.Sample(1f, true);
				Destroy(t);
			}
		}
		if (this.instance != null) Destroy(this.instance);
		if (this.Act != null) this.Act();
		Destroy(this);
	}

	private IEnumerator perform()
	{
		// Act は生成の直後に設定されるので，最低１フレームは待つ
		yield return null;
		if (this.delay > 0f) yield return new WaitForSeconds(this.delay);

		float wait = this.duration;
		if (this.ProgramType == Type.UITween)
		{
			this.tweens = TweenLoader.Load(this.gameObject, this.path);
			foreach (UITweener t in this.tweens)
			{
				// The wait is the latest tween end, e.g. tweens ending at 0.2+0.5 and 0+1.0 with
				// duration -1 give max(-1, 0.7, 1.0) = 1.0 seconds.
				wait = Mathf.Max(wait, t.delay + t.duration);
			}
		}
		else
		{
			this.instance = Instantiate(Resources.Load<GameObject>(this.path)) as GameObject;
			this.instance.transform.parent = this.transform;
			this.instance.transform.localPosition = this.Offset;
			this.instance.transform.localScale = this.Scale;
		}
		if (wait > 0f) yield return new WaitForSeconds(wait);
		End();
	}
}
