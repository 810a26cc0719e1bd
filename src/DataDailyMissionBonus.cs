/// <summary>
/// デイリーミッション報酬。
/// </summary>
public class DataDailyMissionBonus
{
	public int bonusId;

	public DataDailyMissionBonus()
	{
	}

	/// <summary>
	/// Only bonusId is read from the row, and the empty constructor leaves it at 0.
	/// </summary>
	public DataDailyMissionBonus(DBResult r)
	{
		this.bonusId = r.getValue<int>("bonusId");
	}
}
