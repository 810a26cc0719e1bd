/// <summary>
/// イベント。startAt/endAt はサーバ時刻、bgColor は RgbDecode の色文字列。
/// </summary>
public class DataEvent
{
	public int eventId;
	public int releaseState;
	public string name;
	public string eventText;
	/// <summary>
	/// bgColor is kept as the raw color string; this class does not decode it.
	/// </summary>
	public string bgColor;
	/// <summary>
	/// startAt and endAt stay as the server's time strings; nothing here parses or compares them.
	/// </summary>
	public string startAt;
	public string endAt;

	public DataEvent()
	{
	}

	/// <summary>
	/// Copies each column by name; the empty constructor leaves the strings null and the ints zero.
	/// </summary>
	public DataEvent(DBResult r)
	{
		this.eventId = r.getValue<int>("eventId");
		this.releaseState = r.getValue<int>("releaseState");
		this.name = r.getValue<string>("name");
		this.eventText = r.getValue<string>("eventText");
		this.bgColor = r.getValue<string>("bgColor");
		this.startAt = r.getValue<string>("startAt");
		this.endAt = r.getValue<string>("endAt");
	}
}
