/// <summary>
/// エリア全星達成の報酬 (bonusType は Bonus の種類、bonus は id、bonusNum は数)。
/// </summary>
public class DataAreaCompleteBonus
{
	public int areaCompleteBonusId;
	public int bonusType;
	public int bonus;
	public int bonusNum;

	public DataAreaCompleteBonus()
	{
	}

	public DataAreaCompleteBonus(DBResult r)
	{
		this.areaCompleteBonusId = r.getValue<int>("areaCompleteBonusId");
		this.bonusType = r.getValue<int>("bonusType");
		this.bonus = r.getValue<int>("bonus");
		this.bonusNum = r.getValue<int>("bonusNum");
	}
}
