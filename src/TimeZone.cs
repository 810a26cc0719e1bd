using System;
using System.Globalization;

/// <summary>
/// サーバ時刻 (日本時間 UTC+9、"yyyy-MM-dd HH:mm:ss") と端末の時刻の変換。
/// グローバル名前空間にあるので System.TimeZone より先に見つかる。
/// </summary>
public static class TimeZone
{
	private static readonly TimeSpan serverOffset = TimeSpan.FromHours(9);

	/// <summary>
	/// 端末の時刻をサーバの時刻にする (時差のみ。ずれの補正は ClockSync.Drift を使う側で)。
	/// </summary>
	public static DateTime ConvertToServerTime(DateTime local)
	{
		return DateTime.SpecifyKind(local.ToUniversalTime().Add(serverOffset), DateTimeKind.Unspecified);
	}

	/// <summary>
	/// サーバ時刻の文字列を端末の時刻にする。ClockSync が安定していればそのずれで、なければ時差で。
	/// </summary>
	public static DateTime ConvertToLocalTime(string serverTime)
	{
		DateTime server = parse(serverTime);
		if (ClockSync.Stable) {
			return DateTime.SpecifyKind(server.Subtract(ClockSync.Drift), DateTimeKind.Local);
		}
		return DateTime.SpecifyKind(server.Subtract(serverOffset), DateTimeKind.Utc).ToLocalTime();
	}

	// 今が start から end まで (両端を含む) の間か
	public static bool IsValidBetween(string start, string end)
	{
		DateTime now = serverNow();
		return parse(start) <= now && now <= parse(end);
	}

	// 今が end まで (含む) か
	public static bool IsValidTill(string end)
	{
		return serverNow() <= parse(end);
	}

	// 今が from から days 日以内か
	public static bool IsValidWithinDays(string from, int days)
	{
		return serverNow() < parse(from).AddDays(days);
	}

	// 今のサーバ時刻 (RouletteAkasa と同じく、安定したずれがあればそれを使う)
	private static DateTime serverNow()
	{
		if (ClockSync.Stable) {
			return DateTime.SpecifyKind(DateTime.Now.Add(ClockSync.Drift), DateTimeKind.Unspecified);
		}
		return ConvertToServerTime(DateTime.Now);
	}

	private static DateTime parse(string s)
	{
		return DateTime.Parse(s, CultureInfo.InvariantCulture);
	}
}
