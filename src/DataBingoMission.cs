/// <summary>
/// ビンゴのミッション。
/// </summary>
public class DataBingoMission
{
	public int missionId;
	public int sheetId;
	public int type;
	public int count;
	public int value;
	public int number;
	public string message;
	public string hint;

	public DataBingoMission()
	{
	}

	/// <summary>
	/// Fills all eight fields from the row's columns of the same names. The empty constructor
	/// leaves each int at 0 and both message and hint null.
	/// </summary>
	public DataBingoMission(DBResult r)
	{
		this.missionId = r.getValue<int>("missionId");
		this.sheetId = r.getValue<int>("sheetId");
		this.type = r.getValue<int>("type");
		this.count = r.getValue<int>("count");
		this.value = r.getValue<int>("value");
		this.number = r.getValue<int>("number");
		this.message = r.getValue<string>("message");
		this.hint = r.getValue<string>("hint");
	}
}
