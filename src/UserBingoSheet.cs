/// <summary>
/// いまのビンゴシート。
/// </summary>
public class UserBingoSheet
{
	public int sheetId;
	public bool completeState;

	public UserBingoSheet()
	{
	}

	/// <summary>
	/// Reads sheetId and completeState from same-named columns; the empty constructor leaves
	/// completeState false.
	/// </summary>
	public UserBingoSheet(DBResult r)
	{
		this.sheetId = r.getValue<int>("sheetId");
		this.completeState = r.getValue<bool>("completeState");
	}
}
