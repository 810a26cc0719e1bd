/// <summary>
/// 天国ルーレットの結果。feverLimitAt はサーバ時刻。
/// </summary>
public class UserHeavenRoulette
{
	public int rouletteNumberId;
	public bool isHit;
	public string bonusName;
	public string fortuneMessage;
	public string feverLimitAt;

	public UserHeavenRoulette()
	{
	}

	/// <summary>
	/// Fields come from same-named columns; feverLimitAt is kept as unparsed text, and isHit
	/// defaults to false when empty.
	/// </summary>
	public UserHeavenRoulette(DBResult r)
	{
		this.rouletteNumberId = r.getValue<int>("rouletteNumberId");
		this.isHit = r.getValue<bool>("isHit");
		this.bonusName = r.getValue<string>("bonusName");
		this.fortuneMessage = r.getValue<string>("fortuneMessage");
		this.feverLimitAt = r.getValue<string>("feverLimitAt");
	}
}
