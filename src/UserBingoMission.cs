/// <summary>
/// ビンゴのマスの進み具合。
/// </summary>
public class UserBingoMission
{
	public int missionId;
	public int position;
	public int current;
	public bool clearState;

	public UserBingoMission()
	{
	}

	/// <summary>
	/// Reads each field from the column of the same name; created empty, current is 0 and
	/// clearState false.
	/// </summary>
	public UserBingoMission(DBResult r)
	{
		this.missionId = r.getValue<int>("missionId");
		this.position = r.getValue<int>("position");
		this.current = r.getValue<int>("current");
		this.clearState = r.getValue<bool>("clearState");
	}
}
