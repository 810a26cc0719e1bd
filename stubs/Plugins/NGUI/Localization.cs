// Stand-in for NGUI's Localization (outside library): no table is loaded here, so a key stands for itself.
public static class Localization
{
	public static string Get(string key)
	{
		return key;
	}
}
