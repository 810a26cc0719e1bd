/// <summary>
/// 受け取り箱のメール。incentiveType は MailBox.MailType、message の \n は文字列のまま。
/// </summary>
public class UserReceiveBox
{
	public int receiveBoxId;
	public int noticeUserId;
	public int incentiveType;
	public int bpSetId;
	public bool readFlag;
	public string sender;
	public string passAt;
	public string title;
	public string message;

	public UserReceiveBox()
	{
	}

	/// <summary>
	/// Each field comes from the same-named column; in an empty instance readFlag is false and the
	/// strings null.
	/// </summary>
	public UserReceiveBox(DBResult r)
	{
		this.receiveBoxId = r.getValue<int>("receiveBoxId");
		this.noticeUserId = r.getValue<int>("noticeUserId");
		this.incentiveType = r.getValue<int>("incentiveType");
		this.bpSetId = r.getValue<int>("bpSetId");
		this.readFlag = r.getValue<bool>("readFlag");
		this.sender = r.getValue<string>("sender");
		this.passAt = r.getValue<string>("passAt");
		this.title = r.getValue<string>("title");
		// Stored as given, so no line-break conversion of the literal \n is done here.
		this.message = r.getValue<string>("message");
	}
}
