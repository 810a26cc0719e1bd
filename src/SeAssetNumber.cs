/// <summary>
/// SE の番号（SoundManager.SECLIP の添字）
/// </summary>
public static class SeAssetNumber
{
	public const int UiClick01 = 10;
}
