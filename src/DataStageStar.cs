/// <summary>
/// ステージの星獲得スコア (star1..star3 を超えると星 1..3)。
/// </summary>
public class DataStageStar
{
	public int stageId;
	public int star1;
	public int star2;
	public int star3;

	public DataStageStar()
	{
	}

	/// <summary>
	/// Copies the stage id and the three score thresholds by name; no score is compared against
	/// them in this class.
	/// </summary>
	public DataStageStar(DBResult r)
	{
		this.stageId = r.getValue<int>("stageId");
		this.star1 = r.getValue<int>("star1");
		this.star2 = r.getValue<int>("star2");
		this.star3 = r.getValue<int>("star3");
	}
}
