/// <summary>
/// 期間キャンペーンの日ごとの報酬。
/// </summary>
public class DataCampaignBonus
{
	public int campaignBonusId;
	public int campaignId;
	public int day;
	public int imageId;
	public int bonusType;
	public int bonus;
	public int bonusNum;

	public DataCampaignBonus()
	{
	}

	/// <summary>
	/// Fills all seven fields from the row's columns of the same names. The empty constructor
	/// leaves every field at 0.
	/// </summary>
	public DataCampaignBonus(DBResult r)
	{
		this.campaignBonusId = r.getValue<int>("campaignBonusId");
		this.campaignId = r.getValue<int>("campaignId");
		this.day = r.getValue<int>("day");
		this.imageId = r.getValue<int>("imageId");
		this.bonusType = r.getValue<int>("bonusType");
		this.bonus = r.getValue<int>("bonus");
		this.bonusNum = r.getValue<int>("bonusNum");
	}
}
