using UnityEngine;

/// <summary>
/// 敵出現テーブルの 1 行。ctrlcmd はターン数 / "WAVE_n" / "ELIM_n" / "END"、queue0..4 は列ごとの敵 id。
/// name は ScriptableObject の name。
/// </summary>
public class EnemySetTableInnerClass : ScriptableObject
{
	public string ctrlcmd;
	public string queue0;
	public string queue1;
	public string queue2;
	public string queue3;
	public string queue4;
	public string spdcmd;
}
