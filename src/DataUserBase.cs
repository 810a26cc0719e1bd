/// <summary>
/// 本部 (headquarters) のレベル別データ。addFeverTime は 1/10 秒単位。
/// </summary>
public class DataUserBase
{
	public int level;
	/// <summary>
	/// nextGold is the gold paid to raise the headquarters past this level.
	/// </summary>
	public int nextGold;
	public int addPoint;
	/// <summary>
	/// addFeverTime is in tenths of a second, so 15 means 1.5 seconds of extra fever time.
	/// </summary>
	public int addFeverTime;

	public DataUserBase()
	{
	}

	public DataUserBase(DBResult r)
	{
		this.level = r.getValue<int>("level");
		this.nextGold = r.getValue<int>("nextGold");
		this.addPoint = r.getValue<int>("addPoint");
		this.addFeverTime = r.getValue<int>("addFeverTime");
	}
}
