/// <summary>
/// 今日のデイリーミッション。count/num が進み具合、status は 2 で達成演出待ち、limitAt はサーバ時刻の期限。
/// </summary>
public class UserDailyMission
{
	public int missionType;
	public int param;
	public int status;
	public int count;
	public int num;
	public int bonusType;
	public int bonus;
	public int bonusNum;
	public string Content;
	public string limitAt;

	public UserDailyMission()
	{
	}

	/// <summary>
	/// Content is read from a column named with a capital C, unlike the other camel-case keys.
	/// </summary>
	public UserDailyMission(DBResult r)
	{
		this.missionType = r.getValue<int>("missionType");
		this.param = r.getValue<int>("param");
		this.status = r.getValue<int>("status");
		this.count = r.getValue<int>("count");
		this.num = r.getValue<int>("num");
		this.bonusType = r.getValue<int>("bonusType");
		this.bonus = r.getValue<int>("bonus");
		this.bonusNum = r.getValue<int>("bonusNum");
		this.Content = r.getValue<string>("Content");
		this.limitAt = r.getValue<string>("limitAt");
	}

	/// <summary>
	/// 進み具合の表示 (例 "3/5")。
	/// </summary>
	public string GetProgress()
	{
		// Plain concatenation with no clamping: count 7 with num 5 shows "7/5", and an empty
		// instance shows "0/0".
		return count + "/" + num;
	}
}
