using System.Globalization;
using UnityEngine;

/// <summary>
/// マスタデータの色文字列 "RRGGBB"（16進）を色にする
/// </summary>
public static class RgbDecode
{
	public static Color Decode(string rgb)
	{
		int v = int.Parse(rgb, NumberStyles.HexNumber);
		// Each byte becomes a 0 to 1 channel, e.g. "FF8000" gives 1, 128/255 and 0; alpha is 1.
		return new Color(((v >> 16) & 0xff) / 255f, ((v >> 8) & 0xff) / 255f, (v & 0xff) / 255f);
	}
}
