/// <summary>
/// デイリールーレットの結果。
/// </summary>
public class UserRoulette
{
	public int rouletteNumberId;
	public int fortuneId;
	/// <summary>
	/// False in an instance built with the empty constructor.
	/// </summary>
	public bool isHit;
	public string bonusName;
	public string fortuneMessage;
	public string fortuneColor;
	public string fortuneColorCode;
	public string fortuneItem;

	public UserRoulette()
	{
	}

	/// <summary>
	/// All eight fields come from columns of the same name; fortuneColor and fortuneColorCode are
	/// kept as separate raw strings, not parsed into a colour.
	/// </summary>
	public UserRoulette(DBResult r)
	{
		this.rouletteNumberId = r.getValue<int>("rouletteNumberId");
		this.fortuneId = r.getValue<int>("fortuneId");
		this.isHit = r.getValue<bool>("isHit");
		this.bonusName = r.getValue<string>("bonusName");
		this.fortuneMessage = r.getValue<string>("fortuneMessage");
		this.fortuneColor = r.getValue<string>("fortuneColor");
		this.fortuneColorCode = r.getValue<string>("fortuneColorCode");
		this.fortuneItem = r.getValue<string>("fortuneItem");
	}
}
