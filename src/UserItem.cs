/// <summary>
/// 所持アイテム。
/// </summary>
public class UserItem
{
	public int itemId;
	public int num;

	public UserItem()
	{
	}

	/// <summary>
	/// Reads itemId and num from same-named columns; empty instances have num 0.
	/// </summary>
	public UserItem(DBResult r)
	{
		this.itemId = r.getValue<int>("itemId");
		this.num = r.getValue<int>("num");
	}
}
