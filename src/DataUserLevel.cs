/// <summary>
/// ユーザーレベルの経験値表。
/// </summary>
public class DataUserLevel
{
	public int level;
	public int nextExp;

	public DataUserLevel()
	{
	}

	/// <summary>
	/// Copies level and nextExp by name; the empty constructor leaves both at zero.
	/// </summary>
	public DataUserLevel(DBResult r)
	{
		this.level = r.getValue<int>("level");
		this.nextExp = r.getValue<int>("nextExp");
	}
}
