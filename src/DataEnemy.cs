/// <summary>
/// 敵ユニット。move* は 1/100 単位。
/// </summary>
public class DataEnemy
{
	public int enemyId;
	public int maxHp;
	public int hpBar;
	public int rewardScore;
	/// <summary>
	/// moveUp, moveDown and moveKnockBack are in hundredths, so a stored 150 means 1.5 units.
	/// </summary>
	public int moveUp;
	public int moveDown;
	public int moveKnockBack;

	public DataEnemy()
	{
	}

	/// <summary>
	/// Reads each field from the row by its column name; the empty constructor leaves every field
	/// at zero.
	/// </summary>
	public DataEnemy(DBResult r)
	{
		this.enemyId = r.getValue<int>("enemyId");
		this.maxHp = r.getValue<int>("maxHp");
		this.hpBar = r.getValue<int>("hpBar");
		this.rewardScore = r.getValue<int>("rewardScore");
		this.moveUp = r.getValue<int>("moveUp");
		this.moveDown = r.getValue<int>("moveDown");
		this.moveKnockBack = r.getValue<int>("moveKnockBack");
	}
}
