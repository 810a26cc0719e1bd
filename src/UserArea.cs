/// <summary>
/// エリアの星の数 (count 獲得 / num 必要)。
/// </summary>
public class UserArea
{
	public int areaId;
	public int count;
	public int num;

	public UserArea()
	{
	}

	public UserArea(DBResult r)
	{
		this.areaId = r.getValue<int>("areaId");
		this.count = r.getValue<int>("count");
		this.num = r.getValue<int>("num");
	}
}
