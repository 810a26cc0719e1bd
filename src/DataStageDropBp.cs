/// <summary>
/// ステージのドロップ BP。
/// </summary>
public class DataStageDropBp
{
	public int stageId;

	public DataStageDropBp()
	{
	}

	public DataStageDropBp(DBResult r)
	{
		this.stageId = r.getValue<int>("stageId");
	}
}
