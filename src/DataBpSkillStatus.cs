/// <summary>
/// スキルレベルごとの効果値と説明。
/// </summary>
public class DataBpSkillStatus
{
	public int skillId;
	public int level;
	public int param1;
	public int param2;
	public string comment;

	public DataBpSkillStatus()
	{
	}

	/// <summary>
	/// Fills skillId, level, both params and comment from the row's columns of the same names.
	/// </summary>
	public DataBpSkillStatus(DBResult r)
	{
		this.skillId = r.getValue<int>("skillId");
		this.level = r.getValue<int>("level");
		this.param1 = r.getValue<int>("param1");
		this.param2 = r.getValue<int>("param2");
		this.comment = r.getValue<string>("comment");
	}
}
