/// <summary>
/// 期間キャンペーンの報酬 (UserCampaign の campaignId ごと)。
/// </summary>
public class UserCampaignBonus : UserBonus
{
	public int campaignId;
	public int imageId;

	public UserCampaignBonus()
	{
	}

	public UserCampaignBonus(DBResult r) : base(r)
	{
		this.campaignId = r.getValue<int>("campaignId");
		this.imageId = r.getValue<int>("imageId");
	}
}
