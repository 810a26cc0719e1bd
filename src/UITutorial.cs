/*
 * Runs a scripted tutorial as a coroutine. Run walks checkList in order, runs the guideline step
 * of each condition that holds, with busy set meanwhile, then destroys its own object. Steps block
 * normal input with takeControl, wait for taps with waitForClick, which stores the tap in pos, and
 * show a finger on a separate top panel. OnDestroy calls generalCleanup, so input is handed back
 * and the finger removed however the object goes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI のチュートリアルの基底．
/// 派生クラスは Awake で checkList に条件を，guideline に条件→手順を登録し，Run を走らせる．
/// Run は checkList の順に条件を調べ，成り立つ手順を１つずつ実行し，終わったら自分のオブジェクトを消す．
/// 手順の間は takeControl で入力を取り上げ，タップは waitForClick で自分で見る．
/// </summary>
public class UITutorial : MonoBehaviour
{
	private const string FINGER_PREFAB_PATH = "Prefabs/Tutorial/Finger";
	private const int PANEL_DEPTH = 100;

	protected List<Func<bool>> checkList = new List<Func<bool>>();
	/// <summary>
	/// Keyed by the same delegate instance added to checkList; a condition with no entry here
	/// throws when Run reaches it.
	/// </summary>
	protected Dictionary<Func<bool>, Func<IEnumerator>> guideline = new Dictionary<Func<bool>, Func<IEnumerator>>();
	protected bool busy;		// 手順の実行中
	protected Vector2 pos;		// 最後に waitForClick で受けたタップの画面座標

	private int controlId = -1;
	private UIPanel fingerPanel;	// 指の絵を載せるパネル（手順のパネルとは別）

	protected IEnumerator Run()
	{
		foreach (Func<bool> check in this.checkList)
		{
			// Each condition is checked only when its turn comes, so it sees what earlier steps
			// changed.
			if (!check()) continue;
			this.busy = true;
			yield return StartCoroutine(this.guideline[check]());
			this.busy = false;
		}
		Destroy(this.gameObject);
	}

	/// <summary>
	/// 入力を取り上げる（タップは waitForClick で受ける）
	/// </summary>
	protected void takeControl()
	{
		// The returned id is what generalCleanup later passes to DrawOut to undo this.
		this.controlId = GuiCameraLayerMaskManager.SetEventLayerMask(this.gameObject, GuiCameraLayerMaskManager.Mask.None);
	}

	/// <summary>
	/// 取り上げた入力を返し，指を消す
	/// </summary>
	protected void generalCleanup()
	{
		GuiCameraLayerMaskManager.DrawOut(this.controlId);
		this.controlId = -1;
		if (this.fingerPanel != null)
		{
			Destroy(this.fingerPanel.gameObject);
		}
	}

	/// <summary>
	/// UI カメラの下に，画面の一番手前に出るパネルを作る
	/// </summary>
	protected UIPanel addPanel()
	{
		GameObject cam = GameObject.Find("UI Root (2D)/Camera");
		UIPanel panel = NGUITools.AddChild<UIPanel>(cam);
		panel.depth = PANEL_DEPTH;
		return panel;
	}

	/// <summary>
	/// tex の rect の部分（UV）を，その大きさのまま position に表示する
	/// </summary>
	protected void setTexture(UITexture txt, Texture tex, Rect rect, Vector2 position)
	{
		txt.mainTexture = tex;
		txt.uvRect = rect;
		// Example: a 256-pixel-wide texture with rect width 0.25 gives a widget 64 wide, the
		// crop's own pixel size.
		txt.width = Mathf.RoundToInt(tex.width * rect.width);
		txt.height = Mathf.RoundToInt(tex.height * rect.height);
		txt.transform.localPosition = position;
	}

	/// <summary>
	/// 指で target を指す．指の絵は at に置く（省略時は target）
	/// </summary>
	protected void pointFinger(Vector2 target)
	{
		pointFinger(target, Quaternion.identity, target);
	}

	protected void pointFinger(Vector2 target, Vector2 at)
	{
		pointFinger(target, Quaternion.identity, at);
	}

	protected void pointFinger(Vector2 target, Quaternion rotation, Vector2 at)
	{
		if (this.fingerPanel == null)
		{
			this.fingerPanel = addPanel();
			NGUITools.AddChild(this.fingerPanel.gameObject, Resources.Load<GameObject>(FINGER_PREFAB_PATH));
		}
		// The finger prefab is the panel's first child, created only on the first call; later
		// calls just move and rotate it.
		Transform t = this.fingerPanel.transform.GetChild(0);
		t.localPosition = at;
		t.localRotation = rotation;
	}

	protected void hideFinger(bool hide)
	{
		if (this.fingerPanel != null)
		{
			this.fingerPanel.gameObject.SetActive(!hide);
		}
	}

	/// <summary>
	/// どこかがタップされるまで待つ
	/// </summary>
	protected IEnumerator waitForClick()
	{
		do
		{
			// Yielding before the first check means a release in the frame that started the wait
			// does not count.
			yield return null;
		} while (!Input.GetMouseButtonUp(0));
		this.pos = Input.mousePosition;
	}

	/// <summary>
	/// cam から見て collider がタップされるまで待つ
	/// </summary>
	protected IEnumerator waitForClick(Camera cam, BoxCollider collider)
	{
		RaycastHit hit;
		do
		{
			yield return null;
		} while (!(Input.GetMouseButtonUp(0) && collider.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue)));
		this.pos = Input.mousePosition;
	}

	private void OnDestroy()
	{
		generalCleanup();
	}
}
