using UnityEngine;

/// <summary>
/// ステージの敵出現テーブル。最後の行の ctrlcmd は "END" (EnemyManager.ScanEnemySetTable)。
/// </summary>
public class EnemySetTable : ScriptableObject
{
	public EnemySetTableInnerClass[] inner;
}
