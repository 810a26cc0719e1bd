/// <summary>
/// ガチャの結果 1 件。
/// </summary>
public class UserGachaResult
{
	public int gachaId;
	public int buyType;
	public int bpSetId;
	public int price;
	public bool newGetFlag;
	public bool unLockFlag;
	public bool addSkillLevelFlag;
	public bool autoSellFlag;

	public UserGachaResult()
	{
	}

	/// <summary>
	/// Every field comes from the record column of the same name; in an instance made with the
	/// empty constructor all four flags are false and the ints 0.
	/// </summary>
	public UserGachaResult(DBResult r)
	{
		this.gachaId = r.getValue<int>("gachaId");
		this.buyType = r.getValue<int>("buyType");
		this.bpSetId = r.getValue<int>("bpSetId");
		this.price = r.getValue<int>("price");
		this.newGetFlag = r.getValue<bool>("newGetFlag");
		this.unLockFlag = r.getValue<bool>("unLockFlag");
		this.addSkillLevelFlag = r.getValue<bool>("addSkillLevelFlag");
		this.autoSellFlag = r.getValue<bool>("autoSellFlag");
	}
}
