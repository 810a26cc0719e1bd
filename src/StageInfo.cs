/*
 * Registers its prefab path when the type is initialised, and sets up the popup from a stage ID by
 * looking up master and user data.
 */
using UnityEngine;

/// <summary>
/// 地域マップのステージ ポップアップ．番号は地域の中での順 (RegionInfo.StageIdToMapIdx)．
/// </summary>
public class StageInfo : StageSelect_Popup {
	static StageInfo() {
		UniversalConstants.PrefabIndex[typeof(StageInfo)] = "Prefabs/UI/StageInfo";
	}

	public static StageInfo Inst() {
		return Get<StageInfo>();
	}

	public override void SetupStage(int id) {
		DataStage ds = Common.masterData.GetDataStage(id);
		// This is null when the user has no record for the stage.
		UserStage us = Common.userData.UserStageList.Find(s => s.stageId == id);
		SetupStage(ds, us);
	}

	protected override string getStageNumberText(int id) {
		return RegionInfo.Default.StageIdToMapIdx(id).ToString();
	}
}
