/// <summary>
/// 受け渡しコードの報酬。
/// </summary>
public class DataItemCodeBonus
{
	public int bonusId;
	public int itemCodeId;
	public int bonusType;
	public int bonus;
	public int bonusNum;

	public DataItemCodeBonus()
	{
	}

	/// <summary>
	/// Copies all five ints by column name; bonusType, bonus and bonusNum are stored as raw numbers
	/// with no interpretation.
	/// </summary>
	public DataItemCodeBonus(DBResult r)
	{
		this.bonusId = r.getValue<int>("bonusId");
		this.itemCodeId = r.getValue<int>("itemCodeId");
		this.bonusType = r.getValue<int>("bonusType");
		this.bonus = r.getValue<int>("bonus");
		this.bonusNum = r.getValue<int>("bonusNum");
	}
}
