/*
 * Fills the shared stage popup from event data: a stage id is looked up in the event master and
 * user stage lists, escaped line breaks in the intro text become real ones, and the stage number
 * shown is the event map index.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventStageInfo : StageSelect_Popup {
	private EventInfo ei;
	private UILabel stageInfo;

	static EventStageInfo() {
		UniversalConstants.PrefabIndex[typeof(EventStageInfo)] = "Prefabs/UI/EventStageInfo";
	}

	public static EventStageInfo Inst() {
		return Get<EventStageInfo>();
	}

	new protected void Awake() {
		base.Awake();
		stageInfo = upper.transform.Find("StageMessage").GetComponent<UILabel>();

		ei = EventInfo.GetDefaultEventInfo();
	}

	public override void SetupStage(int id) {
		// Either Find yields null when no entry has the id, and both results go on to SetupStage
		// unchecked.
		DataStage ds = (Common.masterData.EventStageList as List<DataStage>).Find(s => s.id == id);
		UserStage us = (Common.userData.UserEventStageList as List<UserStage>).Find(s => s.stageId == id);
		SetupStage(ds, us);
	}

	protected override void loadStageIntro(string intro) {
		stageInfo.text = intro.Replace("\\n", "\n");
	}

	protected override string getStageNumberText(int id) {
		return ei.StageIdToMapIdx(id).ToString();
	}
}
