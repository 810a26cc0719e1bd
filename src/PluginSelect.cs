/// <summary>
/// Android で使う広告の仕組み（DataAdvertise.usePluginAndroid．0 は使わない）
/// </summary>
public enum PluginSelect
{
	AppDriver = 1,		// リワード広告
	NendOfferWall = 2,	// オファーウォール（Noah）
}
