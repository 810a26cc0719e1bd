/// <summary>
/// 参加中の期間キャンペーン。categoryId は 1..6、startAt/endAt はサーバ時刻。
/// </summary>
public class UserCampaign
{
	public int campaignId;
	public int categoryId;
	public int day;
	public string title;
	public string bonusName;
	public string nextBonus;
	/// <summary>
	/// Kept as the record's text; TimeZone.IsValidBetween takes such strings directly and parses
	/// them with the invariant culture.
	/// </summary>
	public string startAt;
	public string endAt;

	public UserCampaign()
	{
	}

	/// <summary>
	/// Every field comes from the column of the same name; the empty constructor leaves all strings
	/// null.
	/// </summary>
	public UserCampaign(DBResult r)
	{
		this.campaignId = r.getValue<int>("campaignId");
		this.categoryId = r.getValue<int>("categoryId");
		this.day = r.getValue<int>("day");
		this.title = r.getValue<string>("title");
		this.bonusName = r.getValue<string>("bonusName");
		this.nextBonus = r.getValue<string>("nextBonus");
		this.startAt = r.getValue<string>("startAt");
		this.endAt = r.getValue<string>("endAt");
	}
}
