/// <summary>
/// クリスタル購入店の行。type は MasterDataDefineLabel.ShopCrystalType、productIdA はストアの商品 ID。
/// </summary>
public class DataShopCrystal
{
	public int shopId;
	public int type;
	public int price;
	public int num;
	public string name;
	/// <summary>
	/// productIdA is the store product string, passed on as received.
	/// </summary>
	public string productIdA;

	public DataShopCrystal()
	{
	}

	/// <summary>
	/// Copies each column by name; with the empty constructor the strings stay null and the ints
	/// zero.
	/// </summary>
	public DataShopCrystal(DBResult r)
	{
		this.shopId = r.getValue<int>("shopId");
		this.type = r.getValue<int>("type");
		this.price = r.getValue<int>("price");
		this.num = r.getValue<int>("num");
		this.name = r.getValue<string>("name");
		this.productIdA = r.getValue<string>("productIdA");
	}
}
