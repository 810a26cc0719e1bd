/*
 * Holds one gacha row copied from a DBResult, with the image names unpacked from a nested map into
 * an ordered list, so index 0 stays the banner.
 */
using System.Collections.Generic;

/// <summary>
/// ガチャ (GachaMainList の行)。imageList は画像のファイル名で [0] がバナー、endAt はサーバ時刻。
/// </summary>
public class DataGachaMain
{
	public int gachaId;
	public int buyType;
	public int charge;
	public bool isNew;
	public string comment;
	public string endAt;
	public List<string> imageList;

	/// <summary>
	/// The empty constructor still creates the list, so callers can add to it without a null check.
	/// </summary>
	public DataGachaMain()
	{
		this.imageList = new List<string>();
	}

	public DataGachaMain(DBResult r)
	{
		this.gachaId = r.getValue<int>("gachaId");
		this.buyType = r.getValue<int>("buyType");
		this.charge = r.getValue<int>("charge");
		this.isNew = r.getValue<bool>("isNew");
		this.comment = r.getValue<string>("comment");
		this.endAt = r.getValue<string>("endAt");
		// リストは "j1".."jN" のマップで届く
		this.imageList = new List<string>();
		DBResult images = r.getNestResult("imageList");
		// Reads keys j1 up to j{count} in order: a map with count 3 gives j1, j2, j3 at indexes
		// 0..2. A missing imageList leaves the list empty, not null.
		for (int i = 0; images != null && i < images.count; i++) {
			this.imageList.Add(images.getValue<string>("j" + (i + 1)));
		}
	}
}
