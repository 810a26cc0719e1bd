/*
 * Shows one failure message at a time on the 2D UI root. The static Show finds that root, hides
 * any previous message, spawns the prefab in a new panel at depth 20 and records it in the static
 * inst. Hide later uses inst to tear it down.
 */
using System;
using UnityEngine;

/// <summary>
/// ステージ内での失敗表示です。
/// </summary>
public class FailureMessage : MonoBehaviour
{
	public enum FailureReason
	{
		Meisan,
		Turn,		// ターン制限
		Time,		//時間切れ
		Evo,
	}

	private const string prefabPath = "Prefabs/Stage/UI/FailureMessage";
	private const string trunk = "StageFailureMessage";
	private static FailureMessage inst = null;
	/// <summary>
	/// 管理するパネルを設定します。
	/// </summary>
	public UIPanel Panel { set { panel = value; }}
	#region メンバ変数
	private UIPanel panel;
	#endregion

	#region インスタンスメソッド
	/// <summary>
	/// 失敗メッセージを表示します。コールされた時点で、前回の表示を隠します。
	/// </summary>
	/// <param name="reason">失敗理由</param>
	/// <returns>FailureMessage型のメッセージのインスタンス</returns>
	public static FailureMessage Show(FailureReason reason)
	{
		UIRoot root = null;
		foreach (UIRoot r in UIRoot.list) {
			if (r.name == "UI Root (2D)") {
				root = r;
				break;
			}
		}
		// Without a root named exactly "UI Root (2D)", nothing is shown and the caller gets null.
		if (root == null) {
			return null;
		}
		Hide();

		UICamera cam = root.gameObject.GetComponentInChildren<UICamera>();
		UIPanel panel = NGUITools.AddChild<UIPanel>(cam.gameObject);
		panel.depth = 20;
		GameObject prefab = Resources.Load<GameObject>(prefabPath);
		Spawner spwn = panel.gameObject.AddComponent<Spawner>();
		GameObject msg = spwn.Spawn(prefab, Vector3.zero);
		FailureMessage fm = msg.GetComponent<FailureMessage>();
		fm.Panel = panel;
		fm.InstShow(reason);
		inst = fm;

		return fm;
	}

	/// <summary>
	/// ダイアログを表示します。
	/// </summary>
	/// <param name="reason">失敗理由</param>
	public void InstShow(FailureReason reason)
	{
		// The localization key is the prefix plus the enum member name; for example, Time gives
		// "StageFailureMessageTime".
		string message = trunk + Enum.GetName(typeof(FailureReason), reason);
		transform.Find("Label_Message").GetComponent<UILabel>().text = Localization.Get(message);
	}

	/// <summary>
	/// 映っている失敗ダイアログを隠します。
	/// </summary>
	public static void Hide()
	{
		if (inst != null) {
			inst.InstHide();
		}		
	}

	public void InstHide()
	{
		inst = null;
		// Detaching first takes the panel out of the hierarchy at once, because Destroy only takes
		// effect at the end of the frame.
		panel.transform.parent = null;
		Destroy(panel.gameObject);
	}
	#endregion
}
