/*
 * Keeps one shared dim sprite drawn just below the most recently shown panel. Show finds the panel
 * above the given object and sets the shadow panel's depth one lower; a target at depth 10 gives
 * 9. The shadow prefab is created on the first Show, under the UICamera whose hierarchy holds the
 * target panel.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {
	
	const string prefabPath = "Prefabs/UI/Shadow";
	
	static UIPanel lastPanel = null;
	static UIPanel targetPanel = null;
	
	static Shadow s = null;
	
	public static UIPanel Target { get { return targetPanel; } }
	
	private GameObject shadow;
	private UIPanel panel;
	
	void Awake() {
		if (s != null) {
			Destroy(this);
			return;
		}
		s = this;
		panel = gameObject.GetComponent<UIPanel>();
		shadow = transform.Find("Sprite_Shadow").gameObject;
		shadow.SetActive(false);
	}
	
	public static void Show(MonoBehaviour mb) { Show(mb.gameObject); }
	public static void Show(GameObject go) {
		if (targetPanel != null) lastPanel = targetPanel;
		targetPanel = NGUITools.FindInParents<UIPanel>(go);
		if (s == null) instantiate();
		
		s.panel.depth = targetPanel.depth - 1;
		s.shadow.SetActive(true);
	}
	
	public static void Close() {
		if (s == null) return;
		s.shadow.SetActive(false);
	}
	
	/// <summary>
	/// Only one earlier panel is remembered; if it is gone or inactive, the shadow is hidden
	/// instead.
	/// </summary>
	public static void ReturnToLast() {
		if (lastPanel == null || !lastPanel.gameObject.activeInHierarchy) Close();
		else Show(lastPanel.gameObject);
	}
	
	private static void instantiate() {
		GameObject shadowGO = Instantiate(Resources.Load<GameObject>(prefabPath)) as GameObject;
		s = shadowGO.GetComponent<Shadow>();
		
		UICamera cam = null;
		foreach (UICamera c in UICamera.list) {
			if (!NGUITools.IsChild(c.transform, targetPanel.transform)) continue;
			cam = c;
			break;
		}
		if (cam == null) throw new System.Exception("Couldn't find the right camera");
		
		shadowGO.transform.parent = cam.transform;
		shadowGO.transform.localPosition = Vector3.zero;
		shadowGO.transform.localScale = Vector3.one;
	}
}
