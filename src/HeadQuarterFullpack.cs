/*
 * Base window for My Page. Its static constructor registers the prefab path. Awake adds a button
 * that closes this window and opens RatingBonusView.
 */
using UnityEngine;

/// <summary>
/// マイページの本部ウインドウ．強化に加えて，エリア達成ボーナスの一覧 (RatingBonusView) を開ける．
/// 一覧を閉じるとこのウインドウに戻る．
/// </summary>
public class HeadQuarterFullpack : HeadQuarter {
	static HeadQuarterFullpack() {
		UniversalConstants.PrefabIndex[typeof(HeadQuarterFullpack)] = "Prefabs/UI/HeadQuarterFullpack";
	}

	public static HeadQuarterFullpack Inst() {
		return Get<HeadQuarterFullpack>();
	}

	protected override void Awake() {
		base.Awake();
		main.Transform.Find("Button_RatingBonus").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate() {
			Close();
			RatingBonusView.Inst().Show();
		}));
	}
}
