/// <summary>
/// 受け取り箱の通知。
/// </summary>
public class DataReceiveBoxNotice
{
	public int noticeId;

	public DataReceiveBoxNotice()
	{
	}

	/// <summary>
	/// Reads only noticeId from the row; the empty constructor leaves it at zero.
	/// </summary>
	public DataReceiveBoxNotice(DBResult r)
	{
		this.noticeId = r.getValue<int>("noticeId");
	}
}
