/// <summary>
/// マスタデータの数値の意味。Data* の int と (int) で比べる。
/// </summary>
public class MasterDataDefineLabel
{
	public enum BoolType
	{
		FALSE = 0,
		TRUE = 1,
	}

	// 0 は通常、SPECIAL は BP 付き、それ以外は期間限定 (StatusControllerNGUI の行の種類)
	public enum ShopCrystalType
	{
		SPECIAL = 1,
	}

	public enum ShopPayTypeType
	{
		CRYSTAL = 0,
		GOLD = 1,
		FRIEND_POINT = 2,
	}

	// 0 と 1 は消耗品、2 は買い切り (Shop のタブ)
	public enum ShopType
	{
		DURABLE = 2,
	}

	// 0 は未設定 (年齢の入力を先に出す)
	public enum UserAgeType
	{
		CHILD = 1,
		YOUNG = 2,
		ADULT = 3,
	}
}
