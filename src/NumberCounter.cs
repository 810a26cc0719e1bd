/*
 * Counts the UILabel on the same object from a start value to a target over a set time, as
 * integers or, in Time mode, as a countdown clock. Begin stores the values and calls begin, which
 * fetches the label and shows the start value. Update then interpolates each frame, e.g. 0 to 100
 * over 2 seconds shows 25 at 0.5 seconds, until elapsed reaches duration and End writes the final
 * text.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 同じオブジェクトの UILabel の数字を，指定時間かけて目標値まで数えて変える．
/// 数え終わったら（End でも）自分を破棄する．
/// </summary>
public class NumberCounter : MonoBehaviour
{
	public enum Type
	{
		Figure,		// 数値
		Time,		// 残り時間（0 まで減る）
	}

	private UILabel label;
	private Type type;
	private string format;
	private double from;
	private double to;
	private string toText;
	private float duration;
	private float elapsed;

	/// <summary>
	/// from から to まで duration 秒で数える．表示は format（数値の書式．null なら整数のまま），
	/// 終わりの表示は to の文字列そのもの
	/// </summary>
	public void Begin(string from, string to, float duration, string format = null, Type type = Type.Figure)
	{
		this.type = type;
		this.format = format;
		this.from = double.Parse(from, NumberStyles.Number);
		this.to = double.Parse(to, NumberStyles.Number);
		this.toText = format == null ? to : this.to.ToString(format);
		begin(duration);
	}

	/// <summary>
	/// 残り時間 time を 0 まで減らしていく（過ぎていれば 0）．format は時刻の書式（"mm:ss" など）
	/// </summary>
	public void Begin(TimeSpan time, string format)
	{
		this.type = Type.Time;
		this.format = format;
		// A time already past is clamped to zero, and the duration equals the seconds left, so the
		// clock runs at real speed.
		this.from = Math.Max(0, time.TotalSeconds);
		this.to = 0;
		this.toText = text(0);
		begin((float)this.from);
	}

	/// <summary>
	/// すぐに目標値にして終わる
	/// </summary>
	public void End()
	{
		this.label.text = this.toText;
		Destroy(this);
	}

	private void begin(float duration)
	{
		this.label = GetComponent<UILabel>();
		this.duration = duration;
		this.elapsed = 0f;
		this.label.text = text(this.from);
	}

	private void Update()
	{
		this.elapsed += Time.deltaTime;
		if (this.elapsed >= this.duration)
		{
			End();
			return;
		}
		this.label.text = text(this.from + (this.to - this.from) * this.elapsed / this.duration);
	}

	private string text(double value)
	{
		if (this.type == Type.Time)
		{
			// Seconds are rounded up, so 90.4 seconds left shows 91, e.g. "01:31" with "mm:ss";
			// the ticks become a DateTime only to use its time formatting.
			return new DateTime(TimeSpan.FromSeconds(Math.Ceiling(value)).Ticks).ToString(this.format);
		}
		long n = (long)Math.Round(value);
		return this.format == null ? n.ToString() : n.ToString(this.format);
	}
}
