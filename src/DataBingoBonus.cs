/// <summary>
/// ビンゴの報酬。relatedId は報酬の id (BP なら bpSetId)、count は数。
/// </summary>
public class DataBingoBonus
{
	public int bonusId;
	public int sheetId;
	public int bingoType;
	public int bonusType;
	public int relatedId;
	public int count;
	public string message;

	public DataBingoBonus()
	{
	}

	/// <summary>
	/// Fills all seven fields from the row's columns of the same names. The empty constructor above
	/// leaves each int at 0 and message null.
	/// </summary>
	public DataBingoBonus(DBResult r)
	{
		this.bonusId = r.getValue<int>("bonusId");
		this.sheetId = r.getValue<int>("sheetId");
		this.bingoType = r.getValue<int>("bingoType");
		this.bonusType = r.getValue<int>("bonusType");
		this.relatedId = r.getValue<int>("relatedId");
		this.count = r.getValue<int>("count");
		this.message = r.getValue<string>("message");
	}
}
