/// <summary>
/// ステージのマスタ行 (StageList / EventStageList / HardStageList)。id 0 はチュートリアル、10000 以上は高難度。
/// </summary>
public class DataStage
{
	public int id;
	public int areaId;
	public int regionId;
	public int eventId;
	public int gateId;
	public int bgId;
	/// <summary>
	/// goal, goal_param1 and goal_param2 are stored as raw ints; this class gives them no meaning.
	/// </summary>
	public int goal;
	public int goal_param1;
	public int goal_param2;
	public int turn;
	public int exp;
	public int localGoodsId;
	public string name;
	public string comment;

	public DataStage()
	{
	}

	/// <summary>
	/// Reads all fourteen columns by name. A column renamed in the row data must be renamed here
	/// too.
	/// </summary>
	public DataStage(DBResult r)
	{
		this.id = r.getValue<int>("id");
		this.areaId = r.getValue<int>("areaId");
		this.regionId = r.getValue<int>("regionId");
		this.eventId = r.getValue<int>("eventId");
		this.gateId = r.getValue<int>("gateId");
		this.bgId = r.getValue<int>("bgId");
		this.goal = r.getValue<int>("goal");
		this.goal_param1 = r.getValue<int>("goal_param1");
		this.goal_param2 = r.getValue<int>("goal_param2");
		this.turn = r.getValue<int>("turn");
		this.exp = r.getValue<int>("exp");
		this.localGoodsId = r.getValue<int>("localGoodsId");
		this.name = r.getValue<string>("name");
		this.comment = r.getValue<string>("comment");
	}
}
