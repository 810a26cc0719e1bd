/*
 * Holds one purchasable gacha row, copying the plain columns and rebuilding the carousel image
 * list from a nested map keyed j1..jN.
 */
using System.Collections.Generic;

/// <summary>
/// 購入できるガチャ (GachaPurchaseList の行)。num は一回に引く数、imageList はカルーセルの画像。
/// </summary>
public class DataGachaPurchase
{
	public int gachaId;
	public int charge;
	public int num;
	public List<string> imageList;

	public DataGachaPurchase()
	{
		this.imageList = new List<string>();
	}

	public DataGachaPurchase(DBResult r)
	{
		this.gachaId = r.getValue<int>("gachaId");
		this.charge = r.getValue<int>("charge");
		this.num = r.getValue<int>("num");
		// リストは "j1".."jN" のマップで届く
		this.imageList = new List<string>();
		DBResult images = r.getNestResult("imageList");
		// A null imageList ends the loop at once and leaves an empty list; otherwise keys j1..jN
		// fill it in order.
		for (int i = 0; images != null && i < images.count; i++) {
			this.imageList.Add(images.getValue<string>("j" + (i + 1)));
		}
	}
}
