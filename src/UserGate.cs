/// <summary>
/// ゲートの状態。status 1 で通過済み、count は集まった友達の数。
/// </summary>
public class UserGate
{
	public int gateId;
	public int regionId;
	public int status;
	public int count;

	public UserGate()
	{
	}

	/// <summary>
	/// Fields come from same-named columns; an empty instance has status 0, not the passed value 1.
	/// </summary>
	public UserGate(DBResult r)
	{
		this.gateId = r.getValue<int>("gateId");
		this.regionId = r.getValue<int>("regionId");
		this.status = r.getValue<int>("status");
		this.count = r.getValue<int>("count");
	}
}
