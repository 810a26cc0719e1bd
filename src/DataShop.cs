/// <summary>
/// お店の行。shopType は MasterDataDefineLabel.ShopType、payType は ShopPayTypeType。
/// </summary>
public class DataShop
{
	public int shopId;
	public int itemId;
	public int shopType;
	public int payType;
	public int price;
	public int num;
	public int sale;
	public string name;
	public string comment;

	public DataShop()
	{
	}

	/// <summary>
	/// Copies every column by name; shopType and payType stay ints, so the helpers below cast the
	/// enum values before comparing.
	/// </summary>
	public DataShop(DBResult r)
	{
		this.shopId = r.getValue<int>("shopId");
		this.itemId = r.getValue<int>("itemId");
		this.shopType = r.getValue<int>("shopType");
		this.payType = r.getValue<int>("payType");
		this.price = r.getValue<int>("price");
		this.num = r.getValue<int>("num");
		this.sale = r.getValue<int>("sale");
		this.name = r.getValue<string>("name");
		this.comment = r.getValue<string>("comment");
	}

	/// <summary>
	/// アイコンの台: 買い切り (DURABLE) と消耗品で変える。
	/// </summary>
	public string GetBackgroundSprite()
	{
		// Only DURABLE gets the on-base sprite; every other shopType, including values outside the
		// enum, gets the plain base.
		return shopType == (int)MasterDataDefineLabel.ShopType.DURABLE ? "ItemBoxOnBase" : "ItemBoxBase";
	}

	/// <summary>
	/// 値段の横の通貨アイコン (ステータス欄と同じスプライト)。
	/// </summary>
	public string GetPayTypeSprite()
	{
		// GOLD and FRIEND_POINT each pick their own status sprite; any other payType, including
		// values outside the enum, shows the crystal icon.
		switch (payType) {
		case (int)MasterDataDefineLabel.ShopPayTypeType.GOLD:
			return UniversalConstants.StatusSprites["Gold"];
		case (int)MasterDataDefineLabel.ShopPayTypeType.FRIEND_POINT:
			return UniversalConstants.StatusSprites["Friend"];
		default:
			return UniversalConstants.StatusSprites["Crystal"];
		}
	}
}
