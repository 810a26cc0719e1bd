/// <summary>
/// 広告を出す場面（DataAdvertise.useSceneId）
/// </summary>
public static class AdInfo
{
	public const int OFFERWALL = 1;		// 無料クリスタル（クリスタルの店）
	public const int SUFFERING = 2;		// ゲートの「助けてもらう」
}
