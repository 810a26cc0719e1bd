/*
 * Ties a roulette trigger to its parent Gacha: rising closes the gacha's main panel and then
 * spawns, and liberating shows the gacha again.
 */
using UnityEngine;

public class GachaRouletteAkasaTrigger : RouletteAkasaTriggerBase {
	private Gacha gacha;

	private void Awake() {
		base.Awake();
		gacha = NGUITools.FindInParents<Gacha>(this.gameObject);
	}

	protected override void rise() {
		gacha.CloseMainPanel();
		Spawn();
	}

	public override void Liberate() {
		gacha.Show();
	}
}
