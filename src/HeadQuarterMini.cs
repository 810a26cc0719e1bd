/*
 * Upgrade-only base window. Its static constructor registers its prefab path for Get.
 */
using UnityEngine;

/// <summary>
/// ステージ ポップアップから開く本部ウインドウ (強化だけ)．閉じるとポップアップに戻る．
/// </summary>
public class HeadQuarterMini : HeadQuarter {
	static HeadQuarterMini() {
		UniversalConstants.PrefabIndex[typeof(HeadQuarterMini)] = "Prefabs/UI/HeadQuarterMini";
	}

	public static HeadQuarterMini Inst() {
		return Get<HeadQuarterMini>();
	}
}
