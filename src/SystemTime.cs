/*
 * Converts a DateTime to whole seconds since 1970-01-01 UTC; for example, 00:01:30.9 UTC on that
 * day gives 90, because the cast drops the fraction.
 */
using System;
using UnityEngine;

public class SystemTime{

	static DateTime UNIX_EPOCH = new DateTime( 1970, 1, 1, 0, 0, 0, 0 );

    /// <summary>
    /// UNIXTIMEに変換
    /// </summary>
    /// <param name="targetTime"></param>
    /// <returns></returns>
	public static long GetUnixTime( DateTime targetTime ) {
		// ToUniversalTime treats a value of Unspecified kind as local time.
		targetTime = targetTime.ToUniversalTime();
		return (long)( targetTime - UNIX_EPOCH ).TotalSeconds;
	}
}
