/// <summary>
/// エリア (AreaList / EventAreaList / HardAreaList の行)。
/// </summary>
public class DataArea
{
	// 通常・イベント・高難度の三つのエリア一覧に対応する
	public enum Type
	{
		Normal,
		Event,
		Hard,
	}

	public int areaId;
	public int areaCompleteBonusId;
	public int eventId;
	public Type type;
	public string name;

	/// <summary>
	/// Leaves every int at 0, name null and type Normal.
	/// </summary>
	public DataArea()
	{
	}

	/// <summary>
	/// Reads each field from the row's column of the same name. For type, Type.Normal is passed to
	/// getEnumValue as the default.
	/// </summary>
	public DataArea(DBResult r)
	{
		this.areaId = r.getValue<int>("areaId");
		this.areaCompleteBonusId = r.getValue<int>("areaCompleteBonusId");
		this.eventId = r.getValue<int>("eventId");
		this.type = r.getEnumValue<Type>("type", Type.Normal);
		this.name = r.getValue<string>("name");
	}
}
