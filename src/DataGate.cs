/// <summary>
/// ゲート。friend は通過に要る友達の数。
/// </summary>
public class DataGate
{
	public int gateId;
	public int friend;

	public DataGate()
	{
	}

	/// <summary>
	/// Copies gateId and friend by column name; with the empty constructor both stay zero.
	/// </summary>
	public DataGate(DBResult r)
	{
		this.gateId = r.getValue<int>("gateId");
		this.friend = r.getValue<int>("friend");
	}
}
