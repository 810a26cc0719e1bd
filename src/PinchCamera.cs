/*
 * Each frame, a pending jump to startPos is applied first, even while inactive; then, only while
 * active, one touch pans the view and two touches zoom it by changing the orthographic size.
 */
using UnityEngine;

/// <summary>
/// 旧ステージ選択 (StageSelect_Main) のカメラ．指 1 本でマップをスクロールし，2 本でピンチして拡大縮小する．
/// 最新ステージのピンが見つかると (LatestFound)，そのピンの位置 (startPos) へ移ってから始める．
/// ポップアップを開いている間は IsActive が false で動かない．
/// </summary>
public class PinchCamera : MonoBehaviour {
	public float SIZEMIN = 1.0f;
	public float SIZEMAX = 2.2f;

	public bool IsActive = true;
	public bool LatestFound = false;
	public Vector3 startPos;

	private Camera cam;

	void Awake() {
		cam = GetComponent<Camera>();
	}

	void Update() {
		if (LatestFound) {
			LatestFound = false;
			transform.localPosition = new Vector3(startPos.x, startPos.y, transform.localPosition.z);
		}
		if (!IsActive) {
			return;
		}

		// 画面 1 ピクセルあたりのワールドの長さ
		float unit = cam.orthographicSize * 2f / Screen.height;
		// unit converts pixels to world units, e.g. size 2 on a 1000-pixel screen gives 0.004.
		// Subtracting the finger delta moves the camera opposite the finger, so the map follows
		// the finger.
		if (Input.touchCount == 1) {
			Touch t = Input.GetTouch(0);
			if (t.phase == TouchPhase.Moved) {
				transform.localPosition -= new Vector3(t.deltaPosition.x, t.deltaPosition.y) * unit;
			}
		} else if (Input.touchCount == 2) {
			Touch t0 = Input.GetTouch(0);
			Touch t1 = Input.GetTouch(1);
			float now = Vector2.Distance(t0.position, t1.position);
			float before = Vector2.Distance(t0.position - t0.deltaPosition, t1.position - t1.deltaPosition);
			// 指が開くと寄る (サイズが小さくなる)
			if (now > 0f) {
				// Scaling by before/now zooms in as the fingers spread: going from 100 to 200
				// pixels apart halves the size, which is then clamped to SIZEMIN..SIZEMAX.
				cam.orthographicSize = Mathf.Clamp(cam.orthographicSize * before / now, SIZEMIN, SIZEMAX);
			}
		}
	}
}
