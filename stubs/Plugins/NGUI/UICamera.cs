// Stand-in for NGUI's UICamera (outside library): the UI cameras and the current touch; Tap delivers a tap's NGUI events, a mouse release over no collider of the UI cameras or the main camera goes to fallThrough.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 totalDelta;
	}

	public delegate void OnScreenResize();

	public static List<UICamera> list = new List<UICamera>();
	public static UICamera current;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -1;
	public static Vector2 lastTouchPosition = Vector2.zero;
	// 何にも当たらなかったイベントの受け手
	public static GameObject fallThrough;
	// すべてのイベントの写しを受け取る
	public static GameObject genericEventHandler;
	public static OnScreenResize onScreenResize;

	public float mouseClickThreshold = 10f;

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	// 指 (マウス) を離した時，押した所がどの UI カメラの写すコライダにも当たらなければ fallThrough へ (一つ目のカメラが受け持つ)．
	// メインカメラの写すコライダ (盤面やアイテム: ゲームが自分の光線や OnMouseUp で受ける) も当たりのうち
	void Update()
	{
		if (list[0] != this || fallThrough == null || !Input.GetMouseButtonUp(0)) return;
		List<Camera> cams = list.ConvertAll(c => c.camera);
		if (Camera.main != null) cams.Add(Camera.main);
		foreach (Camera cam in cams)
		{
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, Mathf.Infinity, cam.cullingMask) || Physics2D.GetRayIntersection(ray, Mathf.Infinity, cam.cullingMask).collider != null) return;
		}
		Tap(null, Input.mousePosition);
	}

	/// <summary>
	/// Sends an event message to the object, and a copy to genericEventHandler.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
		{
			if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
			else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
		if (genericEventHandler != null && genericEventHandler != go)
		{
			if (obj == null) genericEventHandler.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
			else genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// A tap at a screen point on an object (null: nothing hit, the event falls through to
	/// fallThrough): OnPress(true), OnPress(false) and OnClick, with current and currentTouch set
	/// while they run.
	/// </summary>
	public static void Tap(GameObject hit, Vector2 screenPos)
	{
		GameObject go = hit != null ? hit : fallThrough;
		UICamera cam = null;
		foreach (UICamera c in list)
		{
			if (go != null && NGUITools.IsChild(c.transform, go.transform)) { cam = c; break; }
		}
		current = cam != null ? cam : (list.Count > 0 ? list[0] : null);
		currentTouchID = -1;
		currentTouch = new MouseOrTouch();
		currentTouch.pos = screenPos;
		lastTouchPosition = screenPos;
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		currentTouch = null;
		current = null;
	}
}
