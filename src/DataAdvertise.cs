/// <summary>
/// 広告設定。useSceneId は AdInfo の値、usePluginAndroid は PluginSelect の値。
/// </summary>
public class DataAdvertise
{
	public int useSceneId;
	public int usePluginAndroid;

	public DataAdvertise()
	{
	}

	public DataAdvertise(DBResult r)
	{
		this.useSceneId = r.getValue<int>("useSceneId");
		this.usePluginAndroid = r.getValue<int>("usePluginAndroid");
	}
}
