/// <summary>
/// ガチャの排出 BP と比率 (GetGachaBpList の答え)。
/// </summary>
public class DataGachaRatio
{
	public int bpSetId;
	public int ratio;

	public DataGachaRatio()
	{
	}

	public DataGachaRatio(DBResult r)
	{
		this.bpSetId = r.getValue<int>("bpSetId");
		this.ratio = r.getValue<int>("ratio");
	}
}
