/// <summary>
/// デイリーミッション。
/// </summary>
public class DataDailyMission
{
	public int missionId;

	public DataDailyMission()
	{
	}

	/// <summary>
	/// missionId is the only value read from the row.
	/// </summary>
	public DataDailyMission(DBResult r)
	{
		this.missionId = r.getValue<int>("missionId");
	}
}
