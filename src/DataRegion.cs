/// <summary>
/// 地域。fileName は地域のキー (例 "Chubu")。
/// </summary>
public class DataRegion
{
	public int regionId;
	public string fileName;

	public DataRegion()
	{
	}

	public DataRegion(DBResult r)
	{
		this.regionId = r.getValue<int>("regionId");
		this.fileName = r.getValue<string>("fileName");
	}
}
