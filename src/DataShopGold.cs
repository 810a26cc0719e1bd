/// <summary>
/// GOLD 購入店の行 (price はクリスタル)。
/// </summary>
public class DataShopGold
{
	public int shopId;
	public int price;
	public int num;
	public string name;

	public DataShopGold()
	{
	}

	/// <summary>
	/// Copies the four columns by name; price is read as a plain int with no currency conversion.
	/// </summary>
	public DataShopGold(DBResult r)
	{
		this.shopId = r.getValue<int>("shopId");
		this.price = r.getValue<int>("price");
		this.num = r.getValue<int>("num");
		this.name = r.getValue<string>("name");
	}
}
