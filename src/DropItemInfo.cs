/// <summary>
/// ステージ中に拾ったドロップアイテムの個数（DropItem.Ids ごとに一つ）
/// </summary>
public class DropItemInfo
{
	public int Count { get; set; }
}
