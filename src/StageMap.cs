/*
 * Supplies the region-specific data and hooks that the Map base class asks for: texture, layout,
 * cleared stages, area completion, stage-to-pin mapping, friend placement and the opening
 * sequence. Every hook works through the RegionInfo captured in Awake, so that field must be set
 * before base.Awake runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 地域 (RegionInfo.Default) のステージ マップ．ピンの配置は MapLayouts/Regular/(地域のファイル名)．
/// ピンは地域の最小ステージ ID から順に並び (0 始まり)，ピンの ID はステージ ID．
/// </summary>
public class StageMap : Map {
	private const string mapTexturePath = "Textures/Map/cult_STAGEMAP";

	private RegionInfo ri;
	private MapCam cam;

	/// <summary>
	/// マップをドラッグ・ピンチで動かすカメラ (ピンの上で始まったタッチもここへ渡す)．
	/// </summary>
	public MapCam mapCam {
		get {
			if (cam == null) {
				// The camera is looked up once and cached; the search repeats only while no MapCam
				// has been found.
				cam = FindObjectOfType<MapCam>();
			}
			return cam;
		}
	}

	private void Awake() {
		// base.Awake がレイアウトを読むので，先に地域を決めておく
		ri = RegionInfo.Default;
		base.Awake();
	}

	/// <summary>
	/// ピンがマップの真ん中に来るようにマップを動かす．
	/// </summary>
	public void Focus(StageSelect_Pin_NGUI pin) {
		Transform t = pin.transform.parent;
		// The local positions of the pin's parent and grandparent are summed to get the position
		// passed to the camera.
		mapCam.SetPosition(t.parent.localPosition + t.localPosition);
	}

	protected override string getMapTexture() {
		// 例: 地域 1 は ...STAGEMAP001
		return mapTexturePath + ri.ID.ToString("D3");
	}

	protected override MapInfo getMapInfo() {
		return MapSerializer.Load(ri.Name);
	}

	protected override Dictionary<int, bool> gatherAreaCompInfo() {
		Dictionary<int, bool> result = new Dictionary<int, bool>();

		// 記録の無いエリアは未達成
		foreach (DataArea da in Common.masterData.AreaList) {
			result[da.areaId] = false;
		}
		foreach (UserArea ua in Common.userData.UserAreaList) {
			// An area counts as complete when its count reaches num, e.g. 3 of 3; areas that
			// appear only in user data are added too.
			result[ua.areaId] = ua.count >= ua.num;
		}

		return result;
	}

	protected override IEnumerable<UserStage> getUserStageData() {
		return Common.userData.UserStageList.FindAll(us => us.isClear && ri.Reside(us.stageId));
	}

	protected override int stageId2PinIdx(int stageId) {
		// Subtracting one turns the map number, as shown on the stage popup, into the zero-based
		// pin index.
		return ri.StageIdToMapIdx(stageId) - 1;
	}

	protected override int getAreaId(int stageId) {
		return Common.masterData.GetDataStage(stageId).areaId;
	}

	protected override int getMaxStageId() {
		return ri.MaxStageID;
	}

	protected override int getMinStageId() {
		return ri.MinStageID;
	}

	protected override bool isLegalStageId(int stageId) {
		return ri.Reside(stageId);
	}

	protected override bool firstStageNotCleared() {
		return (stageId2PinIdx(lastStage) == 0) &&
			(Common.userData.UserStageList.Find(s => s.stageId == lastStage && s.isClear) == null);
	}

	protected override int findLastPlay(out bool firstClearAndUnlockNext) {
		// 遊んできたステージをクリアして，その次のピンが最新になった時だけ解放の演出を出す
		UserStage us = Common.userData.UserStageList.Find(s => s.stageId == Common.gameConfig.StageId && s.isClear);

		// For example, if stage 12 was played and cleared and lastStage is 13, the flag is true;
		// replaying an older stage leaves it false.
		firstClearAndUnlockNext = (us != null && lastStage == us.stageId + 1);
		return lastStage;
	}

	protected override bool skipFriend(List<int> occupied, UserFriend uf) {
		// ほかの地域にいる友達と，もう誰かを置いたステージの友達は置かない
		return !ri.Reside(uf.lastStage) || occupied.Contains(uf.lastStage);
	}

	protected override int getFriendPinIdx(UserFriend uf) {
		return stageId2PinIdx(uf.lastStage);
	}

	protected override IEnumerator startEnds() {
		// 次に遊ぶステージが見えるところから始める
		Focus(latestStageButton);
		// 全国マップが開いて初めての地図ではお知らせを出し，閉じるまで待つ
		if (NationalMapSentinel.Inst.UnlockState == NationalMapSentinel.State.VirginUnlock) {
			NationalMapUnlocked notice = NationalMapUnlocked.Open();
			while (notice != null) yield return null;
		}
	}
}
