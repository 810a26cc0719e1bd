/// <summary>
/// ルーレットの SE の番号（SoundManager.SECLIP の添字）
/// </summary>
public static class SEIndex
{
	public const int PIN_BREAK = 23;
	public const int ROULETTE_WIN = 24;
}
