/*
 * Pans and pinch-zooms the stage map through an orthographic camera. OnPress tracks each touch as
 * a Drag in a list. In OnDrag, one touch feeds the drag into a velocity, while two touches rescale
 * orthographicSize within PINCHMIN and PINCHMAX and add a pan tied to the pinch midpoint. Update
 * decays that velocity each frame and moves stageMap, clamped by limits that tighten as the size
 * grows. The cloud layer follows at CLOUDRATE times the offset with its limits scaled the same
 * way.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

class Drag {
	public int id;
	public Vector2 start;
	public Vector2 current;
}

public class MapCam : MonoBehaviour
{
	public float PINCHMIN = 1.0f;
	public float PINCHMAX = 2.2f;
	public float CLOUDRATE = 1.5f;

	public float SPDRED = 0.75f;	//速度が減少する割合
	public float SPDACC = 0.6f;     //自動スクロールの速度、0ならスクロールしない

	//中央の座標
	public Vector2 camlimitBottomleft;
	public Vector2 camlimitTopright;

	//カメラの倍率
	private Camera cam;
	private float manualHeight;//UIROOTに設定したManual Height
	private float screenFactor;//現在のカメラ拡大倍率
	private float currentSize;
	private int id;

	private Transform stageMap;
	private Transform cloud;

	private List<Drag> list = new List<Drag>();

	//ドラッグを入力したい座標、ドラッグスピード
	private Vector3 center;
	private Vector3 speed;

	public bool IsActive = true;

	void Awake() {
		Transform obj = transform;
		// Climbs the parents until it finds an object with a camera; one must exist above, or obj
		// becomes null and this throws. The map and cloud are then looked up under that object,
		// and the UIRoot on its parent.
		while (obj.camera == null) {
			obj = obj.parent;
		}
		cam = obj.camera;

		stageMap = obj.FindChild("SCN_StageMap");
		cloud = obj.FindChild("SCN_StageCloud");

		if (cloud) {
			cloud.localPosition = constrain(stageMap.localPosition * CLOUDRATE, CLOUDRATE);
		}

		manualHeight = Convert.ToSingle(obj.parent.GetComponent<UIRoot>().manualHeight);
		// NGUI sends presses and drags that hit no widget to fallThrough, so this object receives
		// OnPress and OnDrag for the empty map. OnDestroy undoes both this setting and the resize
		// handler.
		UICamera.fallThrough = gameObject;
		UICamera.onScreenResize += OnScreenResize;

		OnScreenResize();
		currentSize = cam.orthographicSize;

		speed = new Vector3(0.0f, 0.0f, 0.0f);
	}

	void Update() {
		Vector3 pos = stageMap.localPosition;
		
		// Velocity decays by SPDRED every frame; for example, 0.75 leaves about 5.6 percent after
		// ten frames.
		speed *= SPDRED;
		pos += speed;
		stageMap.localPosition = constrain(pos);
		
		if (cloud) {
			cloud.localPosition = constrain(pos * CLOUDRATE, CLOUDRATE);
		}
	}

	void OnScreenResize() {
		// This is the number of UI units per screen pixel at the current zoom; for example, manual
		// height 1136, size 1 and a 568-pixel screen give 2.
		screenFactor = manualHeight * cam.orthographicSize / Screen.height;
	}

	void OnDestroy() {
		UICamera.onScreenResize -= OnScreenResize;
		UICamera.fallThrough = null;
	}

	void OnPress(bool isDown) {
		if (!IsActive) {
			return;
		}

		if (isDown) {
			Drag d = new Drag();
			d.id = UICamera.currentTouchID;
			d.start = UICamera.lastTouchPosition;
			d.current = d.start;

			list.Add(d);

			// When a second finger lands, both starts reset to their current positions, so the
			// pinch ratio begins at 1.
			if (list.Count == 2) {
				Drag d1 = list[0];
				Drag d2 = list[1];
				d1.start = d1.current;
				d2.start = d2.current;
			}
		}
		else {
			list.RemoveAt(list.FindIndex(d => d.id == UICamera.currentTouchID));
		}
	}

	void OnDrag(Vector2 delta) {
		if (!IsActive) {
			return;
		}

		Drag d = list.Find(e => e.id == UICamera.currentTouchID);
		d.current += delta;

		delta *= screenFactor;

		if (list.Count == 1) {
			Vector3 pos = stageMap.localPosition;
			
			// pos minus the current position is just the scaled delta, so this adds delta * SPDACC
			// to the decayed speed; for example, 10 pixels at factor 2 adds 12 units.
			pos += new Vector3(delta.x, delta.y);

			speed *= SPDRED;
			speed += (pos - stageMap.localPosition) * SPDACC;
		}
		else if (list.Count == 2) {
			Drag d1 = list[0];
			Drag d2 = list[1];

			float current = Vector2.Distance(d1.current, d2.current);
			float width = Vector2.Distance(d1.start, d2.start);

			// The ratio of finger distances since the last event shrinks the size, and the result
			// is clamped. pinch is then recomputed from the clamped size so the pan matches the
			// zoom actually applied; for example, fingers moving from 100 to 200 pixels apart at
			// size 2 give size 1.
			float pinch = current / width;
			float size = cam.orthographicSize;
			float unclampedSize = size / pinch;
			float targetSize = constrain(unclampedSize);
			pinch = size / targetSize;

			cam.orthographicSize = targetSize;

			OnScreenResize();

			currentSize = cam.orthographicSize;

			// Pans by the vector from the fingers' midpoint to the screen centre, times pinch - 1,
			// so there is no pan when the zoom did not change.
			Vector3 halfScreen = new Vector3(Screen.width / 2, Screen.height / 2); // In upper left
			Vector2 middle = (d1.start + d2.start) / 2;
			center = new Vector3(middle.x, middle.y);

			halfScreen -= center;

			halfScreen *= pinch - 1;

			Vector3 tmp = screenFactor * new Vector3(halfScreen.x, halfScreen.y);
			speed *= SPDRED;
			speed += tmp * SPDACC;

			// Resetting the starts makes each event measure only the change since the previous
			// one.
			d1.start = d1.current;
			d2.start = d2.current;
		}

		currentSize = cam.orthographicSize;
	}

	public void DoPress(bool isDown) {
		OnPress(isDown);
	}

	public void DoDrag(Vector2 delta) {
		OnDrag(delta);
	}

	private Vector3 constrain(Vector3 pos, float scale = 1.0f) {
		// The limits tighten by 320 units horizontally and 568 vertically per unit of size above
		// 1; for example, size 2 moves each bound 320 inward. scale multiplies both bounds for the
		// cloud layer.
		float x = constrain((camlimitBottomleft.x + (currentSize - 1) * 320) * scale, pos.x, (camlimitTopright.x - (currentSize - 1) * 320) * scale);
		float y = constrain((camlimitBottomleft.y + (currentSize - 1) * 568) * scale, pos.y, (camlimitTopright.y - (currentSize - 1) * 568) * scale);

		return new Vector3(x, y, pos.z);
	}

	private float constrain(float size) {
		return constrain(PINCHMIN, size, PINCHMAX);
	}

	private float constrain(float min, float value, float max) {
		// If min exceeds max, the result is max.
		return Mathf.Min(max, Mathf.Max(min, value));
	}

	public void SetPosition(Vector3 pos) {
		// The map is placed at the negated position and clamped the same way drags are.
		stageMap.localPosition = constrain(-pos);

		if (cloud) {
			cloud.localPosition = constrain(-pos * CLOUDRATE, CLOUDRATE);
		}
	}
}
