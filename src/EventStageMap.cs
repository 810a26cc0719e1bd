/*
 * Adapts the generic stage map to one event, reading the event id, stage range and stage count
 * from the default event info to choose the map texture, layout and cloud look. Stage ids and pins
 * are converted through the event info's map index, which is 1-based while pin indexes are
 * 0-based. Cleared user stages are filtered to this event, and friends are placed on pins by their
 * last stage in this event, ordered by closeness to the last stage played.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EventStageMap : Map {
	private const string mapTexturePath = "Textures/Map/cult_EVENTSTAGEMAP";
	private const string layoutDirPath = "/Resources/MapLayouts/Event/";

	private EventInfo ei;

	private void Awake() {
		ei = EventInfo.GetDefaultEventInfo();
		friendSpawnLimit = ei.StageCount;

		// ei and friendSpawnLimit are set first so they are already in place when the base map
		// setup runs.
		base.Awake();

		Transform clouds = transform.parent.Find("SCN_StageCloud");

		// Event 1 hides the cloud layer, event 2 swaps in another cloud texture, and any other
		// event leaves the clouds unchanged.
		switch (ei.EventId) {
			case 1:
				clouds.gameObject.SetActive(false);
				break;
			case 2:
				MeshRenderer mr = clouds.Find("Cloud").GetComponent<MeshRenderer>();
				mr.material.mainTexture = Resources.Load<Texture>("Textures/Map/Cloud/cult_CLOUDMAP002");
				break;
		}
	}

	private IEnumerator Start() {
		yield return StartCoroutine(base.Start());

		// The shared EventId entry is removed only after the base start coroutine has finished.
		Common.instance.removeShared("EventId");
	}

	protected override string getMapTexture() {
		// D3 pads the id to three digits, so event 2 gives cult_EVENTSTAGEMAP002.
		return mapTexturePath + ei.EventId.ToString("D3");
	}

	protected override MapInfo getMapInfo() {
		return MapSerializer.Load(ei.EventId.ToString("D3"), true);
	}

	protected override StageSelect_Pin_NGUI addPin(Component c) {
		return c.gameObject.AddComponent<EventMapPin>();
	}

	protected override int calcStageCount() {
		return ei.StageCount;
	}

	protected override int pinName2Id(Transform t) {
		// The pin name is parsed as a number; a pin named 5 passes 4 to StageIdToMapIdx, and one
		// is subtracted from that result.
		return ei.StageIdToMapIdx(Int32.Parse(t.name) - 1) - 1;
	}

	protected override Dictionary<int, bool> gatherAreaCompInfo() {
		Dictionary<int, bool> result = new Dictionary<int, bool>();

		foreach (var ua in Common.userData.UserEventAreaList) {
			// An area counts as complete once its count has reached num; Add throws if the user
			// list repeats an area id.
			result.Add(ua.areaId, ua.count >= ua.num);
		}

		return result;
	}

	protected override IEnumerable<UserStage> getUserStageData() {
		// Keeps only cleared stages whose master entry exists and belongs to the current event.
		return (Common.userData.UserEventStageList as List<UserStage>).FindAll(delegate (UserStage us) {
			if (!us.isClear) {
				return false;
			}

			DataStage tmp = (Common.masterData.EventStageList as List<DataStage>).Find(d => d.id == us.stageId);

			return tmp != null && tmp.eventId == ei.EventId;
		});
	}

	protected override int stageId2PinIdx(int stageId) {
		// Map indexes are 1-based and pin indexes 0-based, so this conversion and pinIdx2StageId
		// shift by one in opposite directions.
		return ei.StageIdToMapIdx(stageId) - 1;
	}

	protected override int pinIdx2StageId(int pinIdx) {
		return ei.MapIdxToStageId(pinIdx + 1);
	}

	protected override int getAreaId(int stageId) {
		DataStage ds = (Common.masterData.EventStageList as List<DataStage>).Find(s => s.id == stageId);
		// Returns 0 when no master entry has the stage id.
		return ds == null ? 0 : ds.areaId;
	}

	protected override int getMaxStageId() {
		return ei.MaxStageId;
	}

	protected override int getMinStageId() {
		return ei.MinStageId;
	}

	protected override bool isLegalStageId(int stageId) {
		return (stageId >= ei.MinStageId && stageId <= ei.MaxStageId);
	}

	protected override bool firstStageNotCleared() {
		// True only when the last stage sits on the first pin and the user has no cleared record
		// for it.
		return (stageId2PinIdx(lastStage) == 0) &&
			((Common.userData.UserEventStageList as List<UserStage>).Find(s => s.stageId == lastStage && s.isClear) == null);
	}

	protected override int findLastPlay(out bool firstClearAndUnlockNext) {
		UserStage tmp = (Common.userData.UserEventStageList as List<UserStage>).Find(s => s.stageId == Common.gameConfig.StageId);

		// True whenever any user record exists for the configured stage id, cleared or not; the
		// returned stage is always lastStage.
		firstClearAndUnlockNext = (tmp != null);
		return lastStage;
	}

	protected override void sortFriendList(List<UserFriend> list) {
		list.Sort(delegate(UserFriend x, UserFriend y) {
			// Closer to lastStage sorts first, and the distance difference is shifted 8 bits so it
			// outweighs the level difference; with distances 2 and 5 and levels 30 and 10, (-3 <<
			// 8) + 20 = -748, so x comes first.
			int dist =
				Math.Abs(x.lastEventStage[ei.EventId] - lastStage) - Math.Abs(y.lastEventStage[ei.EventId] - lastStage);
			int level = x.level - y.level;
			return (dist << 8) + level;
		});
	}

	protected override bool skipFriend(List<int> occupied, UserFriend uf) {
		// A friend is skipped when another already holds that stage or when their last stage for
		// this event is 0.
		return occupied.Contains(uf.lastEventStage[ei.EventId]) || uf.lastEventStage[ei.EventId] == 0;
	}

	protected override void occupy(List<int> occupied, UserFriend uf) {
		occupied.Add(uf.lastEventStage[ei.EventId]);
	}

	protected override int getFriendPinIdx(UserFriend uf) {
		return stageId2PinIdx(uf.lastEventStage[ei.EventId]);
	}
}
