/*
 * Pin on the stage map that opens a stage, or the gate window when the stage sits behind a gate
 * the user hasn't passed; presses and drags are passed to the map camera so the map can still be
 * panned from a pin.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapPin : StageSelect_Pin_NGUI {
	private StageMap map = null;

	private void Awake() {
		base.Awake();
		// The StageMap is looked up three parents above the pin, so the pin must stay at that
		// depth in the map hierarchy.
		map = transform.parent.parent.parent.GetComponent<StageMap>();
	}
	protected override void OnClick() {
		base.OnClick();
		DataStage ds = Common.masterData.GetDataStage(id);
		// A stage blocks only when it has a gate and no UserGate exists for the default region,
		// that gate and status 1; otherwise the stage popup opens.
		if(ds.gateId > 0) {
			UserGate ug = (Common.userData.UserGateList as List<UserGate>).Find(
				us => (us.regionId == RegionInfo.Default.ID && us.gateId == ds.gateId && us.status == 1)
			);
			if(ug == null) {
				Gate.Inst().Show(ds.gateId);
				return;
			}
		}
		openStagePopup(StageInfo.Inst());
	}
	private void OnPress(bool isDown) {
		map.mapCam.DoPress(isDown);
		if(latest) {
			if(isDown) StopBlinking();
			else Blink();
		}
	}
	private void OnDrag(Vector2 delta) {
		map.mapCam.DoDrag(delta);
	}
	public override void DoClick() {
		map.Focus(this);
		OnClick();
	}
}
