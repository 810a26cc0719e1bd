// Stand-in for Unity's coroutine scheduler and yield instructions (WaitForSeconds etc.) and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Each coroutine runs at once up to its first yield, and what it yielded is stored as the
	/// thing it waits on; Resume then continues the waiters of the given kinds, a finishing
	/// coroutine at once continues those waiting on it, and due Invoke timers call their method
	/// through Engine.Message.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal Wait wait;
		internal int frame;        // yield した frameCount
		internal float until;
		internal object awaited;   // 待っている Coroutine / WWW
		internal Coroutine() { }
	}

	internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Routine, Www }

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();
		sealed class Invocation { public MonoBehaviour owner; public string method; public float due, repeat; public int frame; }
		static readonly List<Invocation> invokes = new List<Invocation>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.go == null || !owner.go.Live || owner.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			running.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				object cur;
				try
				{
					if (!c.routine.MoveNext()) { Finish(c); return; }
					cur = c.routine.Current;
				}
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.done) return;
				c.frame = Time.frameCount;
				c.awaited = null;
				switch (cur)
				{
					case WaitForSeconds w: c.wait = Wait.Seconds; c.until = Time.time + w.seconds; return;
					case WaitForEndOfFrame _: c.wait = Wait.EndOfFrame; return;
					case WaitForFixedUpdate _: c.wait = Wait.Fixed; return;
					case WWW w: c.wait = Wait.Www; c.awaited = w; return;
					case Coroutine sub:
						if (sub.done) continue;
						c.wait = Wait.Routine; c.awaited = sub; return;
					case IEnumerator e:
						var s = Start(c.owner, e, null);
						if (s == null || s.done) continue;
						c.wait = Wait.Routine; c.awaited = s; return;
					default: c.wait = Wait.Frame; return;
				}
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
			foreach (var w in running.Where(r => r.wait == Wait.Routine && r.awaited == c).ToArray())
				if (!w.done && Alive(w)) Step(w);
		}

		static bool Alive(Coroutine c) => !c.owner.destroyed && c.owner.go.Live;

		// 1 フレームに 1 回: Update の後 (Frame/Seconds/Www), FixedUpdate (Fixed), フレーム末 (EndOfFrame)
		internal static void Resume(params Wait[] kinds)
		{
			foreach (var c in running.ToArray())
			{
				if (c.done) continue;
				if (!Alive(c)) { c.done = true; running.Remove(c); continue; }
				if (!kinds.Contains(c.wait)) continue;
				// A WaitForFixedUpdate waiter resumes at most once per frame and never in the
				// frame it yielded, while Unity resumes it after the next physics step, which can
				// fall in the same frame.
				bool ready = c.wait switch
				{
					Wait.Frame => c.frame < Time.frameCount,
					Wait.Seconds => c.frame < Time.frameCount && Time.time >= c.until,
					Wait.Www => c.frame < Time.frameCount && ((WWW)c.awaited).isDone,
					Wait.Fixed => c.frame < Time.frameCount,
					Wait.EndOfFrame => true,
					_ => false,
				};
				if (ready) Step(c);
			}
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in running.Where(c => c.owner == (object)owner && which(c)).ToArray()) { c.done = true; running.Remove(c); }
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat) =>
			invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat, frame = Time.frameCount });
		internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == (object)owner && i.method == method);

		internal static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.frame >= Time.frameCount || Time.time < i.due || !i.owner.go.Live) continue;
				if (i.repeat > 0) { i.due += i.repeat; i.frame = Time.frameCount; } else invokes.Remove(i);
				Engine.Message(i.owner, i.method);
			}
		}

		internal static void Clear() { running.Clear(); invokes.Clear(); }
	}
}
