/// <summary>
/// ステージの記録 (自分、または友達ランキングの行)。
/// </summary>
public class UserStage
{
	public int stageId;
	public int userId;
	public int score;
	public int star;
	public int clearCount;
	public int getGold;
	public int regionId;
	public int bpSetId;
	public bool isClear;
	public bool isLevelUp;
	public bool isOwn;

	public UserStage()
	{
	}

	/// <summary>
	/// Each of the eleven fields comes from the column of the same name, so one shape fits both the
	/// user's own record and a ranking row; an empty instance holds only zeros and false.
	/// </summary>
	public UserStage(DBResult r)
	{
		this.stageId = r.getValue<int>("stageId");
		this.userId = r.getValue<int>("userId");
		this.score = r.getValue<int>("score");
		this.star = r.getValue<int>("star");
		this.clearCount = r.getValue<int>("clearCount");
		this.getGold = r.getValue<int>("getGold");
		this.regionId = r.getValue<int>("regionId");
		this.bpSetId = r.getValue<int>("bpSetId");
		this.isClear = r.getValue<bool>("isClear");
		this.isLevelUp = r.getValue<bool>("isLevelUp");
		this.isOwn = r.getValue<bool>("isOwn");
	}
}
