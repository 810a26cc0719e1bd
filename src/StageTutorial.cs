/*
 * Runs a short tutorial for certain stages, one step per call. Setup loads the stage's tutorial
 * prefab, whose named children are the cuts, and resets Step and Enable. Each Begin call starts
 * the coroutine named St plus the one-based stage number, but only while IsTutorial and Enable are
 * both true. That coroutine runs just the branch for the current Step: it swaps the visible cut,
 * locks or unlocks input through LockObject, sets Enable to say whether a plain Begin may advance
 * again, and raises Step. Outside code setting Enable, or a forced Begin, lets the next step run.
 * The last step of each sequence hides the cut, clears Enable and IsTutorial and posts
 * OnTutorialEnd, which End also does to stop a sequence early.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ステージチュートリアル
/// </summary>
public class StageTutorial : SingletonMonoBehaviour<StageTutorial> {
	/// <summary>
	/// ステージシーン
	/// </summary>
	private StageScene scene;

	/// <summary>
	/// スクリプトオブジェクト
	/// </summary>
	private GameObject sobj;
	
	/// <summary>
	/// カットオブジェクト
	/// </summary>
	private GameObject cut;

	/// <summary>
	/// 実行中かどうかのフラグ
	/// </summary>
	public bool IsTutorial {get; set;}

	/// <summary>
	/// ステージID
	/// </summary>
	public int StageId {get; set;}

	/// <summary>
	/// 次のセリフに進めるかのフラグ
	/// </summary>
	public bool Enable {get; set;}

	/// <summary>
	/// ステップ
	/// </summary>
	public int Step {get; private set;}

	/// <summary>
	/// 条件を格納しとくやつ（まだ使わない・・・）
	/// </summary>
	private Hashtable conditions;


	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake () {
		// Step 0 with Enable true is the state every sequence expects before its first Begin;
		// Setup sets the same pair again for each stage.
		Step = 0;
		Enable = true;
		
		// GameObject.Find returns null when no object named Scene exists, and the GetComponent
		// call would then throw; the scene is used only by Begin to turn the pause menu on.
		scene = GameObject.Find("Scene").GetComponent<StageScene>();
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// 準備
	/// </summary>
	public void Setup (int stageId) {
		// StageId is zero-based: the prefab here and the coroutine in Begin both use StageId + 1,
		// so stage id 0 loads Prefabs/Tutorial/s1 and runs St1, and stage id 50 loads s51 and runs
		// St51.
		StageId = stageId;
		string path = "Prefabs/Tutorial/s" + (StageId + 1);
		// The instantiated prefab becomes a child of this object, and every step finds its cuts by
		// name under sobj, so the prefab must contain each child name its sequence asks for; a
		// missing name makes the .gameObject access throw.
		sobj = NGUITools.AddChild(gameObject, Resources.Load<GameObject>(path));
		sobj.SetActive(true);
		// Resetting here lets a second Setup restart a sequence from its first cut.
		Step = 0;
		Enable = true;
	}

	/// <summary>
	/// チュートリアル開始
	/// </summary>
	public bool Begin (bool force = false) {
		// force overrides a step that left Enable false, such as St1 Steps 1 to 7, which stop
		// plain Begin calls from advancing.
		if (force) Enable = true;
		bool b = false;
		if (IsTutorial && Enable) {
			// Each call runs only one Step branch, so Begin has to be called once per step;
			// nothing in this class sets IsTutorial to true, so the caller sets it after Setup.
			// Example: StageId 2 with Step 4 runs the Step 4 branch of St3, which stops time and
			// shows c1_4.
			StartCoroutine("St" + (StageId + 1));
			b =  true;
		}
		// This part does not depend on the step logic: once no tutorial is running and the saved
		// TutorialId equals 7, the pause menu is enabled, and the result stays false because no
		// step started.
		if (!IsTutorial && Common.userData.TutorialId == 7) {
			scene.OnEnablePauseMenu(true);
		}
		// true means a step was started; false means IsTutorial or Enable was off and nothing
		// advanced.
		return b;
	}

	/// <summary>
	/// チュートリアル終了フラグを立てる
	/// </summary>
	public void End () {
		// End does what each sequence's last step does and also unlocks input; once IsTutorial is
		// false it does nothing, so calling it after a finished sequence has no effect.
		if (IsTutorial) {
			cut.SetActive(false);
			// 操作可能にする
			LockObject.Instance.Unlock();
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
	}



	/// <summary>
	/// ステージ1：操作説明
	/// </summary>
	private IEnumerator St1 () {

		// Step 0 leaves Enable as Setup set it (true), so the next plain Begin runs Step 1
		// straight away; the lock taken here is released in Step 1.
		if (Step == 0) {
			// 操作禁止
			// これが呼び出されてから操作可能になるまでに若干のディレイ必要
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			// ステップ上げる
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c2_1").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			LockObject.Instance.Unlock();
			// Enable stays false from here through Step 7, so a plain Begin returns false and only
			// outside code setting Enable or Begin(true) moves the sequence on.
			Enable = false;

			Step++;
		}
		else if (Step == 2) {
			// 操作禁止
			LockObject.Instance.Lock();
			// Step 2 only hides the cut while input is locked, so no cut is shown until Step 3
			// picks c3_1.
			cut.SetActive(false);
			Enable = false;
			Step++;
		}
		else if (Step == 3) {
			// 羊カットを表示
			cut = sobj.transform.FindChild("c3_1").gameObject;
			cut.SetActive(true);
			Enable = false;
			Step++;
		}

		else if (Step == 4) {
			Enable = false;
			cut.SetActive(false);
			// The increment comes after this 1.2-second wait, so Step still reads 4 during it.
			yield return new WaitForSeconds(1.2f);
			cut = sobj.transform.FindChild("c4_1").gameObject;
			cut.SetActive(true);
			Enable = false;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}

		else if (Step == 5) {
			cut.SetActive(false);
			// Steps 5 and 6 follow one pattern: hide the current cut, show the next c4 cut, keep
			// Enable false and leave input open for the player.
			cut = sobj.transform.FindChild("c4_2").gameObject;
			cut.SetActive(true);
			Enable = false;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 6) {
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c4_3").gameObject;
			cut.SetActive(true);
			Enable = false;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 7) {
			cut.SetActive(false);
			// 操作禁止
			LockObject.Instance.Lock();
			Enable = false;
			// Input stays locked through the 1.5-second pause before c5_1 appears, then it is
			// released so the player can act on that cut.
			yield return new WaitForSeconds(1.5f);
			cut = sobj.transform.FindChild("c5_1").gameObject;
			cut.SetActive(true);
			Enable = false;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 8) {
			cut.SetActive(false);
			Enable = false;
			// 操作禁止
			LockObject.Instance.Lock();
			// Same 1.5-second locked pause as Step 7, after which c6_1 is shown.
			yield return new WaitForSeconds(1.5f);
			cut = sobj.transform.FindChild("c6_1").gameObject;
			cut.SetActive(true);
			// 操作禁止にする（CageWrapで操作可能にされてしまうので・・・）
			LockObject.Instance.Lock();

			// CageWrapをタッチした時に押した方向をチャックする事で達成条件にする・・・
			Enable = true;
			Step++;
		}
		else if (Step == 9) {
			//操作禁止にする
			LockObject.Instance.Lock();
			cut.SetActive(false);
			// 倒した！カット表示
			cut = sobj.transform.FindChild("c7_1").gameObject;
			cut.SetActive(true);
			// Enable true in Steps 8 and 9 lets the next plain Begin advance, unlike Steps 1 to 7.
			Enable = true;
			Step++;
		}
		else {
			// This final else catches every Step above 9, so it runs once the sequence reaches
			// Step 10.
			cut.SetActive(false);
			// 操作可能にする（Step 8・9 で重ねたロックもすべて外す）
			LockObject.Instance.Unlock(true);
			Enable = false;
			// 終了）
			Step++;
			// Clearing IsTutorial stops further Begin calls from starting St1, and makes a later
			// End do nothing.
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
	}

	/// <summary>
	/// ステージ2：操作説明
	/// </summary>
	private IEnumerator St2 () {
		// Step 0 sets Enable true and releases its own lock at once, so the first cut is shown
		// with input open and the next plain Begin moves to c1_2.
		if (Step == 0) {
			// 操作禁止
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			// Steps 1 to 3 each lock, swap to the next c1 cut and unlock in the same call, leaving
			// Enable false so only outside code or a forced Begin continues.
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_2").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			Enable = false;
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 2) {
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_3").gameObject;
			cut.SetActive(true);
			Enable = false;
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 3) {
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_4").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			Enable = false;
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 4) {
			LockObject.Instance.Lock();
			// Step is raised before the 1.5-second wait, so a Begin during the wait would run Step
			// 5 rather than repeat this branch; Enable is false meanwhile, so only a forced Begin
			// could do that.
			Step++;
			Enable = false;
			cut.SetActive(false);
			yield return new WaitForSeconds(1.5f);
			cut = sobj.transform.FindChild("c1_5").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			Enable = true;
			LockObject.Instance.Unlock();
		}
		else if (Step == 5) {
			// Step 5 only hides c1_5 and clears Enable, leaving nothing shown until Step 6.
			cut.SetActive(false);
			Enable = false;
			Step++;
		}
		else if (Step == 6) {
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c2_1").gameObject;
			cut.SetActive(true);
			Enable = true;
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 7) {
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c2_2").gameObject;
			cut.SetActive(true);
			Enable = true;
			LockObject.Instance.Unlock();
			Step++;
		}

		else if (Step == 8) {
			// タイムを通常スピードに戻しておく
			Time.timeScale = 1.0f;
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		// For Step 9 and above no branch matches, and the coroutine ends here without changing
		// anything.
		yield break;
	}

	/// <summary>
	/// ステージ3：操作説明
	/// </summary>
	private IEnumerator St3 () {
		// Step 0 leaves Enable false, so unlike St2 even the first cut needs outside code or a
		// forced Begin to continue.
		if (Step == 0) {
			// 操作禁止
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = false;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			// Steps 1 and 2 swap cuts without touching the lock.
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_2").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			Enable = false;
			Step++;
		}
		else if (Step == 2) {
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_3").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			Enable = false;
			Step++;
		}
		else if (Step == 3) {
			// Step 3 locks input and clears the screen; the lock stays until Step 4 releases it.
			LockObject.Instance.Lock();
			cut.SetActive(false);
			Enable = false;
			Step++;
		}
		else if (Step == 4) {
			// A time scale of 0 freezes scaled game time while c1_4 is shown, and Step 5 sets it
			// back to 1. The later WaitForSeconds calls in Steps 9 and 12 count scaled time, so
			// they finish only because Step 5 restored the scale first.
			Time.timeScale = 0.0f;
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_4").gameObject;
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 5) {
			Time.timeScale = 1.0f;
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_5").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			Enable = true;
			Step++;
		}
		else if (Step == 6) {
			// Steps 6 to 8, 10 and 11 share one pattern: lock, swap to the next c1 cut, clear
			// Enable, raise Step and unlock.
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_6").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			Enable = false;
			Step++;
			LockObject.Instance.Unlock();
		}
		else if (Step == 7) {
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_7").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			Enable = false;
			Step++;
			LockObject.Instance.Unlock();
		}
		else if (Step == 8) {
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_8").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			Enable = false;
			Step++;
			LockObject.Instance.Unlock();
		}
		else if (Step == 9) {
			LockObject.Instance.Lock();
			cut.SetActive(false);
			Enable = false;
			// Step is raised only after this 1-second wait, so it still reads 9 during it.
			yield return new WaitForSeconds(1.0f);
			cut = sobj.transform.FindChild("c1_9").gameObject;
			cut.SetActive(true);
			Enable = false;
			Step++;
			LockObject.Instance.Unlock();
		}

		else if (Step == 10) {
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_10").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			Enable = false;
			Step++;
			LockObject.Instance.Unlock();
		}
		else if (Step == 11) {
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_11").gameObject;
			cut.SetActive(true);
			// 操作可能にする
			Enable = false;
			Step++;
			LockObject.Instance.Unlock();
		}
		else if (Step == 12) {
			cut.SetActive(false);
			LockObject.Instance.Lock();
			// Unlike Step 9, Step is raised before the 2.5-second wait; Enable stays false during
			// the wait and turns true once c1_12 is shown.
			Step++;
			Enable = false;
			yield return new WaitForSeconds(2.5f);
			cut = sobj.transform.FindChild("c1_12").gameObject;
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
		}
		else if (Step == 13) {
			// This is the last step of St3: Step becomes 14, which no branch matches, and
			// IsTutorial is cleared.
			cut.SetActive(false);
			Enable = false;
			Step++;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ5：操作説明
	/// </summary>
	private IEnumerator St5 () {
		// Steps 0 to 2 each lock, show the next cut from c1_1 to c1_3, set Enable true and unlock,
		// so plain Begin calls walk through all three; Step 3 ends the sequence.
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_2").gameObject;
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 2) {
			LockObject.Instance.Lock();
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_3").gameObject;
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 3) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ7：操作説明
	/// </summary>
	private IEnumerator St7 () {
		// Input locked here is not released until Step 4; Enable true lets the next plain Begin
		// reach c1_2.
		if (Step == 0) {
			// 操作禁止
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_2").gameObject;
			cut.SetActive(true);
			Enable = true;
			Step++;
		}
		else if (Step == 2) {
			// カメラに当たったオブジェクトが目的のオブジェクトと一致するかで次のセリフに行くか決める
			Ray ray = GameObject.Find("UI Root (2D)/Camera").GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
			// The ray runs from the UI camera through the current mouse position. RaycastAll
			// returns every collider along it in no set order, and an empty array leaves Step at 2
			// and Enable true, so the next Begin checks the pointer again.
			RaycastHit[] hits = Physics.RaycastAll(ray);

			foreach (RaycastHit hit in hits) {
				// Only a collider named item advances the sequence: the tutorial uses the
				// time-stop item itself, locks input, waits 2 seconds and then shows c1_3. Step
				// goes from 2 to 3 only after the wait, and the foreach then goes on over any
				// remaining hits.
				if (hit.collider.name == "item") {
					Enable = false;
					cut.SetActive(false);
					FindObjectOfType<ItemManager>().UseItemForTutorial(Item.ItemId.Id_TimeStop);
					LockObject.Instance.Lock();
					yield return new WaitForSeconds(2.0f);
					cut = sobj.transform.FindChild("c1_3").gameObject;
					cut.SetActive(true);
					Enable = true;
					Step++;
				}
			} // end foreach
		}

		else if (Step == 3) {
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_5").gameObject;
			cut.SetActive(true);
			Enable = true;
			Step++;
		}
		else if (Step == 4) {
			// This is the only Unlock in St7, releasing input as the sequence ends.
			LockObject.Instance.Unlock();
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ9：操作説明
	/// </summary>
	private IEnumerator St9 () {
		// St9, St13, St19, St27, St41, St42, St43, St46, St51, St58, St65, St85 and St152 share
		// one two-step form: Step 0 shows the single cut c1_1 with input open and Enable true, and
		// Step 1 hides it and ends the tutorial.
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			// Ending leaves Step at 2, which no branch matches, and clears IsTutorial so Begin
			// stops starting St9.
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 13：操作説明
	/// </summary>
	private IEnumerator St13 () {
		// Same two-step form as St9, so this stage's prefab needs only the child c1_1.
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 19：操作説明
	/// </summary>
	private IEnumerator St19 () {
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 27：操作説明
	/// </summary>
	private IEnumerator St27 () {
		// Same two-step form; a plain Begin after Step 0 ends the tutorial because Enable is left
		// true.
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}


/// <summary>
	/// ステージ 30：操作説明
	/// </summary>
	private IEnumerator St30 () {
		// Three cuts, c1_1 to c1_3, each leave Enable true so plain Begin calls walk through them;
		// Step 3 ends the sequence.
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_2").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 2) {
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_3").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 3) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 41：操作説明
	/// </summary>
	private IEnumerator St41 () {
		// Same single-cut form as St9; St42, St43 and St46 below repeat it unchanged.
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 42：操作説明
	/// </summary>
	private IEnumerator St42 () {
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 43：操作説明
	/// </summary>
	private IEnumerator St43 () {
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 46：操作説明
	/// </summary>
	private IEnumerator St46 () {
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}


	/// <summary>
	/// ステージ 51：チーター出現
	/// </summary>
	private IEnumerator St51 () {
		// Single-cut form: one Begin shows c1_1 and the next one ends the tutorial.
		if (Step == 0) {
			// 操作禁止
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 58：ウミガメ出現
	/// </summary>
	private IEnumerator St58 () {
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 65：ツカノパン出現
	/// </summary>
	private IEnumerator St65 () {
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 75：ダブルホーン初登場
	/// </summary>
	private IEnumerator St75 () {
		// Two cuts, c1_1 and c1_2, then Step 2 ends the sequence; St121 has the same shape.
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_2").gameObject;
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 2) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 85：たこいのぼり出現
	/// </summary>
	private IEnumerator St85 () {
		if (Step == 0) {
			// 操作禁止
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 121：でっかいパンダ出現
	/// </summary>
	private IEnumerator St121 () {
		// Same two-cut shape as St75, each cut leaving Enable true.
		if (Step == 0) {
			// 操作禁止
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			cut.SetActive(false);
			cut = sobj.transform.FindChild("c1_2").gameObject;
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 2) {
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}

	/// <summary>
	/// ステージ 152：カメレオン出現
	/// </summary>
	private IEnumerator St152 () {
		if (Step == 0) {
			LockObject.Instance.Lock();
			cut = sobj.transform.FindChild("c1_1").gameObject;
			// カットを表示
			cut.SetActive(true);
			Enable = true;
			// 操作可能にする
			LockObject.Instance.Unlock();
			Step++;
		}
		else if (Step == 1) {
			// Step 1 ends this stage's tutorial; afterwards Step is 2 and IsTutorial is false, so
			// Begin no longer starts St152.
			cut.SetActive(false);
			Step++;
			Enable = false;
			IsTutorial = false;
			//カレンダー用： 全て終了通知
			NotificationCenter.DefaultCenter.PostNotification(this, "OnTutorialEnd");
		}
		yield break;
	}



}
