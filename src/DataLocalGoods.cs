/// <summary>
/// ご当地グッズ (ステージの宝)。
/// </summary>
public class DataLocalGoods
{
	public int localGoodsId;

	public DataLocalGoods()
	{
	}

	/// <summary>
	/// Reads only localGoodsId; the empty constructor leaves it at zero.
	/// </summary>
	public DataLocalGoods(DBResult r)
	{
		this.localGoodsId = r.getValue<int>("localGoodsId");
	}
}
