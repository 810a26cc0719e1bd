/// <summary>
/// 受け渡しコードのキャンペーン。startAt/endAt はサーバ時刻。
/// </summary>
public class DataItemCode
{
	public int itemCodeId;
	public string campaignName;
	public string itemName;
	/// <summary>
	/// imgUrl is stored as the string received; nothing here loads it.
	/// </summary>
	public string imgUrl;
	public string startAt;
	public string endAt;

	public DataItemCode()
	{
	}

	/// <summary>
	/// Copies the campaign columns by name; startAt and endAt remain unparsed server time strings.
	/// </summary>
	public DataItemCode(DBResult r)
	{
		this.itemCodeId = r.getValue<int>("itemCodeId");
		this.campaignName = r.getValue<string>("campaignName");
		this.itemName = r.getValue<string>("itemName");
		this.imgUrl = r.getValue<string>("imgUrl");
		this.startAt = r.getValue<string>("startAt");
		this.endAt = r.getValue<string>("endAt");
	}
}
