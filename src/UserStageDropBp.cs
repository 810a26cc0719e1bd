/// <summary>
/// ステージで拾った BP。successFlag なら 2 枚分。
/// </summary>
public class UserStageDropBp
{
	public int bpSetId;
	public int price;
	public bool successFlag;
	public bool isAutoSell;

	public UserStageDropBp()
	{
	}

	/// <summary>
	/// Fields come from same-named columns; successFlag is only recorded here, so counting it as
	/// two is up to whoever reads it.
	/// </summary>
	public UserStageDropBp(DBResult r)
	{
		this.bpSetId = r.getValue<int>("bpSetId");
		this.price = r.getValue<int>("price");
		this.successFlag = r.getValue<bool>("successFlag");
		this.isAutoSell = r.getValue<bool>("isAutoSell");
	}
}
