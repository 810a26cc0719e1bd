/// <summary>
/// BP の経験値表。nextExp は次のレベルまでの累計経験値。
/// </summary>
public class DataBpExp
{
	public int bpExpId;
	public int level;
	public int nextExp;

	public DataBpExp()
	{
	}

	/// <summary>
	/// Fills bpExpId, level and nextExp from the row's columns of the same names.
	/// </summary>
	public DataBpExp(DBResult r)
	{
		this.bpExpId = r.getValue<int>("bpExpId");
		this.level = r.getValue<int>("level");
		this.nextExp = r.getValue<int>("nextExp");
	}
}
