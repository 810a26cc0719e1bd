// Stand-in for the device clipboard (Android's ClipboardManager, reached through a native plugin): keeps the copied text in memory.
public static class Clipboard
{
	private static string text = "";

	public static void SetText(string value)
	{
		text = value ?? "";
	}

	public static string GetText()
	{
		return text;
	}
}
