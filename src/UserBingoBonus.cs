/// <summary>
/// ビンゴの報酬の状態。positionStr は揃ったマス (";" で列、"," でマス)。
/// </summary>
public class UserBingoBonus
{
	public int bonusId;
	public string positionStr;
	public bool achieveState;
	public bool availableState;

	public UserBingoBonus()
	{
	}

	/// <summary>
	/// Fills each field from the record column of the same name; the parameterless constructor
	/// leaves 0, null and false.
	/// </summary>
	public UserBingoBonus(DBResult r)
	{
		this.bonusId = r.getValue<int>("bonusId");
		this.positionStr = r.getValue<string>("positionStr");
		this.achieveState = r.getValue<bool>("achieveState");
		this.availableState = r.getValue<bool>("availableState");
	}
}
