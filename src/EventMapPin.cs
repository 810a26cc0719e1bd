/*
 * Opens the event stage popup after the base pin click handling has run.
 */
using UnityEngine;

public class EventMapPin : StageSelect_Pin_NGUI {
	protected override void OnClick() {
		base.OnClick();
		openStagePopup(EventStageInfo.Inst());
	}
}
