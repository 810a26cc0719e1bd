/// <summary>
/// 音の番号
/// </summary>
public static class SoundData
{
	/// <summary>
	/// SE（SoundManager.SECLIP の添字）
	/// </summary>
	public static class SE
	{
		public const int SE_INGAME_BOSSALERT = 25;
	}
}
