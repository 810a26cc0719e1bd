/// <summary>
/// いまのステージの助っ人。leaderBp は入れ子のレコード "leaderBp" (UserBp と同じ形) から作る。
/// </summary>
public class UserHelp
{
	public int userId;
	public int bpSetId;
	public int lastStageId;
	public int level;
	public string name;
	public bool isFriendApply;
	public UserBp leaderBp;

	public UserHelp()
	{
		this.leaderBp = new UserBp();
	}

	public UserHelp(DBResult r)
	{
		this.userId = r.getValue<int>("userId");
		this.bpSetId = r.getValue<int>("bpSetId");
		this.lastStageId = r.getValue<int>("lastStageId");
		this.level = r.getValue<int>("level");
		this.name = r.getValue<string>("name");
		this.isFriendApply = r.getValue<bool>("isFriendApply");
		DBResult bp = r.getNestResult("leaderBp");
		// A missing nested record still yields a default UserBp, so after either constructor
		// leaderBp is not null.
		this.leaderBp = bp != null ? new UserBp(bp) : new UserBp();
	}
}
