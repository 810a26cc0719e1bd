/// <summary>
/// アイテム。
/// </summary>
public class DataItem
{
	public int itemId;
	public int param;
	public string name;
	public string comment;

	public DataItem()
	{
	}

	/// <summary>
	/// Copies each column by name; param is stored as a raw int with no meaning applied here.
	/// </summary>
	public DataItem(DBResult r)
	{
		this.itemId = r.getValue<int>("itemId");
		this.param = r.getValue<int>("param");
		this.name = r.getValue<string>("name");
		this.comment = r.getValue<string>("comment");
	}
}
