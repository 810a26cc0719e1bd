/// <summary>
/// ゲートの開け方（GameAPI.UnlockGate の unlockType）
/// </summary>
public enum UnlockType
{
	CRYSTAL = 1,	// クリスタルを払う
}
