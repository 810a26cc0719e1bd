/*
 * Wraps a one-shot iterator that waits with WaitForSeconds and then runs the action. Current,
 * MoveNext and Reset are forwarded to it, so Unity can drive this object as a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 指定秒数後にデリゲートを実行するコルーチン
/// StartCoroutine(new DelayedDelegate(1.0f, () => { ... }));
/// </summary>
public class DelayedDelegate : IEnumerator
{
	private IEnumerator body;

	public DelayedDelegate(double delay, Action action)
	{
		// The double delay is narrowed to float because WaitForSeconds takes a float.
		this.body = run((float)delay, action);
	}

	private static IEnumerator run(float delay, Action action)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	public object Current { get { return this.body.Current; } }
	public bool MoveNext() { return this.body.MoveNext(); }
	public void Reset() { this.body.Reset(); }
}
