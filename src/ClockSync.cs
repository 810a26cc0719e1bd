using System;
using System.Globalization;

/// <summary>
/// 端末とサーバの時計のずれ。DateTime.Now + Drift がサーバ時刻 (時差を含む)。
/// </summary>
public static class ClockSync
{
	public static bool Stable;
	public static TimeSpan Drift;

	/// <summary>
	/// サーバの答えに付いた今の時刻 ("yyyy-MM-dd HH:mm:ss") からずれを取る。
	/// </summary>
	public static void Sync(string serverNow)
	{
		Drift = DateTime.Parse(serverNow, CultureInfo.InvariantCulture).Subtract(DateTime.Now);
		Stable = true;
	}
}
