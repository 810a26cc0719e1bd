/*
 * Rolls a decorative egg drop for each enemy slot when a stage starts. Later lookups by the
 * enemy's uniqueId answer from that stored table.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージの敵が落とすタマゴの抽選。
/// ステージ開始時（Setup）に、出てくる敵（UniqueId 0 〜 敵数-1）ごとに落とすかどうかと種類を決めておく。
/// 本当のドロップ BP はクリア時にサーバーが決める（ClearStage → UserStageDropBpList）ので、ここは演出用。
/// ステージに入るたびに作り直される（StageScene_Game.Enter）ので、自分を唯一に保つ仕組みは持たず、
/// 敵からは SingletonMonoBehaviour&lt;DropBpManager&gt;.Instance で探される。
/// </summary>
public class DropBpManager : MonoBehaviour
{
	// 敵1体がタマゴを落とす確率（%）
	private const int DROP_RATE = 10;
	// タマゴの種類ごとの重み（DropItem.Ids の順）
	private static readonly int[] ITEM_WEIGHTS = { 70, 20, 8, 2 };

	private IDictionary<int, DropItem.Ids> drops = new Dictionary<int, DropItem.Ids>();

	public void Setup(int enemyCount)
	{
		// Clearing first keeps drops from an earlier Setup out of this stage.
		drops.Clear();
		int total = 0;
		foreach (int w in ITEM_WEIGHTS) total += w;
		for (int uniqueId = 0; uniqueId < enemyCount; uniqueId++) {
			// Random.Range(0, 100) gives 0..99, so only rolls 0..9 (10 in 100) go on to pick an
			// egg.
			if (Random.Range(0, 100) >= DROP_RATE) continue;
			int r = Random.Range(0, total);
			int kind = 0;
			// Subtracts each weight until r falls inside one. With a total of 100, r = 85 passes
			// 70 (leaving 15), then is below 20, so the kind is 1.
			while (r >= ITEM_WEIGHTS[kind]) {
				r -= ITEM_WEIGHTS[kind];
				kind++;
			}
			drops[uniqueId] = (DropItem.Ids)kind;
		}
	}

	public bool DrawEnemyDrop(int uniqueId)
	{
		return drops.ContainsKey(uniqueId);
	}

	public DropItem.Ids DrawItemDrop(int uniqueId)
	{
		DropItem.Ids id;
		// Enemies with no rolled drop return Egg0, so DrawEnemyDrop decides whether there is a
		// drop at all.
		return drops.TryGetValue(uniqueId, out id) ? id : DropItem.Ids.Egg0;
	}
}
