/// <summary>
/// ポップアップの結果コード．API の結果コードと同じ値で比べる
/// </summary>
public static class PopupCode
{
	public const GameAPIResult.ResultCode Normal = GameAPIResult.ResultCode.SUCCESS;
}
