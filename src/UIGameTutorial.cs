/*
 * Runs the stage-clear tutorial on the result screen. Run ends at once for TutorialId 7 or more;
 * otherwise it trims the result screen, moves the tutorial id forward and registers the
 * firstRecruit step with the base runner. That step guides the user through the card cut-in,
 * credits the stage gold and goes to MyPage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージクリア時のチュートリアルです。
/// </summary>
public class UIGameTutorial : UITutorial
{
	public UIGameTutorial()
	{
	}

	private bool runtimeFlag = true;

	/// <summary>
	/// Rerun this instance.
	/// </summary>
	public void Run()
	{
		if (Common.userData.TutorialId >= 7) {
			// すでにチュートリアルを終えている
			Destroy(gameObject);
			return;
		}

		ResultInfo result = FindObjectOfType<ResultInfo>();
		result.transform.Find("Main/Upper/Label_Mission").gameObject.SetActive(false);
		result.transform.Find("Main/Lower").gameObject.SetActive(false);
		result.transform.Find("Main/Upper/Button_Retry/Foreground").GetComponent<UIButton>().isEnabled = false;
		result.transform.Find("Incentive").gameObject.SetActive(true);

		//id が0か1なら2、2か3なら4にする
		if (Common.userData.TutorialId == 0 || Common.userData.TutorialId == 1) {
			Common.userData.TutorialId = 2;
		} else if (Common.userData.TutorialId == 2 || Common.userData.TutorialId == 3) {
			Common.userData.TutorialId = 4;
		}

		// After the remap, ids 0 and 1 have become 2, and ids 2 and 3 have become 4. Here 4 moves
		// on to 5, 2 is kept as is, and any other id ends the tutorial.
		if (Common.userData.TutorialId == 2) {
			//==	チュートリアル初クリア時は2	==//
		} else if (Common.userData.TutorialId == 4) {
			//==	チュートリアル2クリア時は4	==//
			Common.userData.TutorialId = 5;
		} else {
			//==チュートリアルは終了してる	==//
			Destroy(gameObject);
			return;
		}

		// The registered check passes only when the id is 5 and runtimeFlag is still true.
		checkList.Add(check_firstRecruit);
		guideline.Add(check_firstRecruit, firstRecruit);

		StartCoroutine(base.Run());
	}

	/// <summary>
	/// ステージクリア時チュートリアル　ドロップ情報が終わったらすぐに呼び出す。
	/// </summary>
	/// <returns></returns>
	private IEnumerator firstRecruit()
	{

		//チュートリアル中にログインボーナス以外で獲得出来る報酬の処理です。
		ResultInfo result = FindObjectOfType<ResultInfo>();
		Transform t = result.transform.Find("Main/Upper/Acquisition");

		// 紋ゲットのカットイン画面が出るまで待機
		AcquiryCutIn aci;
		// Polls each frame until any cut-in exists in the scene.
		while ((aci = FindObjectOfType<AcquiryCutIn>()) == null) {
			yield return 0;
		}

		//===	演出とチュートリアルを分離	===//
		takeControl();
		//===	カットインの説明（スキップでおｋ）	===//



		GameObject buttonObject = aci.gameObject.transform.Find("Button_OK").gameObject;
		BoxCollider collider = buttonObject.GetComponent<BoxCollider>();
		Camera cam = NGUITools.FindInParents<Camera>(buttonObject);
		UIButton btn = buttonObject.GetComponent<UIButton>();

		//カットインの画面が最優先（自動進行となるタイミングがある。）
		//かつ、ゴールドは上昇します。

		btn.onClick.Clear();
		// With its handlers cleared, the OK button does nothing on its own, and the tutorial only
		// waits for a click on its collider.
		pointFinger(new Vector2(45, -410));
		yield return StartCoroutine(waitForClick(cam, collider));

		//===	紋札情報を手動で更新	===//
		Common.instance.gameAPI.GetUserBp(2017, true);

		UIPanel panel = addPanel();
		UITexture messageTexture = NGUITools.AddChild<UITexture>(panel.gameObject);
		setTexture(messageTexture
			, Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_tutorial_17")
			, new Rect(0, 0.34f, 0.5f, 0.226f)
			, new Vector2(0, -300));

		hideFinger(true);

		yield return StartCoroutine(waitForClick());

		//==	終了報告は送らない仕様	==//
		//ゴールドの取得処理	
		Common.userData.Gold += result.gold;
		//ゴールド表示の更新
		StatusControllerNGUI status = FindObjectOfType<StatusControllerNGUI>();
		status.UpdateGold();

		// Clearing the flag makes the check fail, so the step does not run again.
		runtimeFlag = false;
		generalCleanup();

		GuiCameraLayerMaskManager.Dump();
		Common.instance.sceneChanger.start("MyPage", true);

	}

	private bool check_firstRecruit()
	{
		return Common.userData.TutorialId == 5 && runtimeFlag;
	}
}
