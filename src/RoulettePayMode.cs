/// <summary>
/// 天のルーレットの払い方（GameAPI.GetHeavenRoulette の payMode）
/// </summary>
public enum RoulettePayMode
{
	FriendPoint = 0,
	Crystal = 1,
}
