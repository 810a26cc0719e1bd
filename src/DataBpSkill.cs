/// <summary>
/// BP のスキル。UserBp(DBResult) は所持 BP のレコードからも作る。effect は BPSkill.Kinds の値。
/// </summary>
public class DataBpSkill
{
	public int skillId;
	public int effect;
	public int maxLevel;
	public int param;
	public string name;
	public string comment;

	public DataBpSkill()
	{
	}

	/// <summary>
	/// Fills all six fields from the row's columns of the same names. The empty constructor leaves
	/// each int at 0 and both strings null.
	/// </summary>
	public DataBpSkill(DBResult r)
	{
		this.skillId = r.getValue<int>("skillId");
		this.effect = r.getValue<int>("effect");
		this.maxLevel = r.getValue<int>("maxLevel");
		this.param = r.getValue<int>("param");
		this.name = r.getValue<string>("name");
		this.comment = r.getValue<string>("comment");
	}
}
