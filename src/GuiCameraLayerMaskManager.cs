/*
 * Keeps a stack of input-layer entries and decides which GameObjects may take UI input. Each entry
 * holds a target and a Mask, and only the top entry counts. Pushing or removing an entry
 * broadcasts OnEventLayerChange to scene objects. Entries whose target has been destroyed are
 * pruned before the stack is read.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UIカメラのイベントレイヤのスタック．
/// 最後に積まれたオブジェクト（Next）を含むウインドウだけが入力を受け付ける．
/// 積み降ろしのたびに全オブジェクトへ OnEventLayerChange(bool set) を送る．
/// </summary>
public static class GuiCameraLayerMaskManager
{
	public enum Mask
	{
		Target,			// 対象とその子だけ
		None,			// すべて受け付けない
		DialogBoxOnly,	// エラーダイアログだけ
	}

	private class Entry
	{
		public int id;
		public GameObject target;
		public Mask mask;
	}

	private static List<Entry> stack = new List<Entry>();
	private static int lastId = 0;

	/// <summary>
	/// 入力を受け付けているオブジェクト．何も積まれていなければ null
	/// </summary>
	public static GameObject Next
	{
		get
		{
			prune();
			return stack.Count > 0 ? stack[stack.Count - 1].target : null;
		}
	}

	public static int SetEventLayerMask(GameObject target, Mask mask = Mask.Target)
	{
		Entry e = new Entry();
		// IDs start at 1 and are never reused, so a stale ID passed to DrawOut matches nothing and
		// is ignored.
		e.id = ++lastId;
		e.target = target;
		e.mask = mask;
		stack.Add(e);
		notify(true);
		return e.id;
	}

	public static void DrawOut(int id)
	{
		// Removes the entry wherever it sits, not only at the top.
		int i = stack.FindIndex(e => e.id == id);
		if (i < 0) return;
		stack.RemoveAt(i);
		notify(false);
	}

	/// <summary>
	/// 最後に積んだものを降ろす
	/// </summary>
	public static void Retrieve()
	{
		if (stack.Count <= 0) return;
		stack.RemoveAt(stack.Count - 1);
		notify(false);
	}

	/// <summary>
	/// シーン切替前にすべて捨てる
	/// </summary>
	public static void Dump()
	{
		// Sends no notification, unlike the other removals.
		stack.Clear();
	}

	/// <summary>
	/// go が今入力を受け付けるか
	/// </summary>
	public static bool Accepts(GameObject go)
	{
		prune();
		// An empty stack blocks nothing.
		if (stack.Count <= 0) return true;
		Entry top = stack[stack.Count - 1];
		switch (top.mask)
		{
		case Mask.None:
			return false;
		case Mask.DialogBoxOnly:
			return go.transform.IsChildOf(Common.instance.transform.Find("UIRootCommon/Camera/Anchor/Popup"));
		default:
			if (top.target == null) return false;
			// 対象を含むウインドウ（SubjectiveSpawn）全体が受け付ける．
			// そのあとに同じカメラの下へ開いたウインドウも上に重なって受け付ける（自分では積まない SpBaseLevelUpDialog など）
			Transform scope = window(top.target.transform), mine = window(go.transform);
			// Accepts go if it is inside the target's window. It also accepts go if its own window
			// is a SubjectiveSpawn under the same parent with a higher sibling index, meaning it
			// was placed after the target's window.
			return go.transform.IsChildOf(scope) || (mine.GetComponents<SubjectiveSpawn>().Length > 0 && mine.parent == scope.parent && mine.GetSiblingIndex() > scope.GetSiblingIndex());
		}
	}

	private static Transform window(Transform scope)
	{
		// Walks up to the root and keeps the outermost ancestor that has a SubjectiveSpawn. With
		// none, the start transform is returned.
		for (Transform t = scope; t != null; t = t.parent)
		{
			if (t.GetComponents<SubjectiveSpawn>().Length > 0) scope = t;
		}
		return scope;
	}

	// 壊れた（シーンとともに消えた）ウインドウの積みは何も抑えない
	// （閉じる途中で次のシーンへ移ったウインドウが None の積みを残す: Bingo を閉じてイベントのマップへ戻る時など）
	private static void prune()
	{
		stack.RemoveAll(e => e.target == null);
	}

	private static void notify(bool set)
	{
		// FindObjectsOfType returns every component, and SendMessage already reaches all
		// components of a GameObject. The set therefore limits each GameObject to one message.
		HashSet<GameObject> sent = new HashSet<GameObject>();
		foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (sent.Add(mb.gameObject)) mb.SendMessage("OnEventLayerChange", set, SendMessageOptions.DontRequireReceiver);
		}
	}
}
