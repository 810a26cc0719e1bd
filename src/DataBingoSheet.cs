/// <summary>
/// ビンゴのシート。bgColor/charColor は RgbDecode の色文字列。
/// </summary>
public class DataBingoSheet
{
	public int sheetId;
	public int sheetNextId;
	public int sheetPrevId;
	public string name;
	public string bgColor;
	public string charColor;

	public DataBingoSheet()
	{
	}

	/// <summary>
	/// Fills all six fields from the row's columns of the same names. bgColor and charColor stay as
	/// raw strings here and are not decoded.
	/// </summary>
	public DataBingoSheet(DBResult r)
	{
		this.sheetId = r.getValue<int>("sheetId");
		this.sheetNextId = r.getValue<int>("sheetNextId");
		this.sheetPrevId = r.getValue<int>("sheetPrevId");
		this.name = r.getValue<string>("name");
		this.bgColor = r.getValue<string>("bgColor");
		this.charColor = r.getValue<string>("charColor");
	}
}
