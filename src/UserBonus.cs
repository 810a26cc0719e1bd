/// <summary>
/// 報酬 1 件 (ルーレットやキャンペーンの報酬の元)。bonusType は Bonus の種類、bonus は id、bonusNum は数。
/// </summary>
public class UserBonus
{
	public int bonusType;
	public int bonus;
	public int bonusNum;

	public UserBonus()
	{
	}

	public UserBonus(DBResult r)
	{
		this.bonusType = r.getValue<int>("bonusType");
		this.bonus = r.getValue<int>("bonus");
		this.bonusNum = r.getValue<int>("bonusNum");
	}
}
