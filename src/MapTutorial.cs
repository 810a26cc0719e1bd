/*
 * Scripted map tutorial with two steps, each chosen by a check on Common.userData.TutorialId.
 * Start waits until Common, master data and user data are all ready before Run drives the steps.
 * Each step takes control, shows a message and a pointing finger, and waits for a click on one
 * stage pin. It then starts the stage on the server, advances TutorialId, cleans up and loads the
 * Game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapTutorial : UITutorial {
	private void Awake () {
		// Each check is also the key to its guide coroutine, so the entries in checkList and
		// guideline must match.
		checkList.Add(check_firstStage);
		checkList.Add(check_secondStage);
		guideline.Add(check_firstStage, firstStage);
		guideline.Add(check_secondStage, secondStage);
	}
	private IEnumerator Start() {
		while(
			(
			 !Common.instance ||
			 !Common.masterData.IsSetData ||
			 !Common.userData.IsInitialized
			)
		)
			yield return 0;
		StartCoroutine(Run());
	}
	private IEnumerator firstStage() {
		takeControl();
		yield return new WaitForSeconds(0.5f);
		UIPanel panel = addPanel();
		UITexture messageTexture = NGUITools.AddChild<UITexture>(panel.gameObject);
		setTexture(messageTexture, Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_tutorial_17"), new Rect(0f, 0.78f, 0.5f, 0.22f), new Vector2(0f, 300f));
		pointFinger(new Vector2( 21f, -30f), new Vector2(110f, -45f));

		// Stage pins are found by hierarchy path, so the first step waits for a click on pin "2"
		// and then starts stage 1.
		GameObject buttonObject = GameObject.Find("UIRoot (Map)").transform.Find("Camera/SCN_StageMap/Stages/2/Sprite_Pin").gameObject;
		BoxCollider collider = buttonObject.GetComponent<BoxCollider>();
		Camera cam = NGUITools.FindInParents<Camera>(buttonObject);
		// waitForClick is given the pin's collider and the camera that renders it.
		yield return StartCoroutine(waitForClick(cam, collider));
		yield return StartCoroutine(startStage(1));
		// Moves the tutorial from step 1 to 2; the second step runs only once TutorialId reaches
		// 3.
		Common.userData.TutorialId = 2;
		Destroy(panel.gameObject);
		generalCleanup();
		Common.instance.sceneChanger.start("Game", true);
		yield break;
	}
	private IEnumerator secondStage() {
		takeControl();
		yield return new WaitForSeconds(0.5f);
		UIPanel panel = addPanel();
		UITexture messageTexture = NGUITools.AddChild<UITexture>(panel.gameObject);
		UITexture arrow = NGUITools.AddChild<UITexture>(panel.gameObject);
		setTexture(messageTexture, Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_tutorial_17"), new Rect(0f, 0.56f, 0.5f, 0.223f), new Vector2(0f, -280f));
		pointFinger(new Vector2(-33f, 6f), Quaternion.Euler(0f, 0f, -113f), new Vector2(-97f, 40f));

		// Pin "3" leads to stage 2, following the same offset as the first step.
		GameObject buttonObject = GameObject.Find("UIRoot (Map)").transform.Find("Camera/SCN_StageMap/Stages/3/Sprite_Pin").gameObject;
		BoxCollider collider = buttonObject.GetComponent<BoxCollider>();
		Camera cam = NGUITools.FindInParents<Camera>(buttonObject);
		yield return StartCoroutine(waitForClick(cam, collider));
		yield return StartCoroutine(startStage(2));
		// Sets TutorialId from 3 to 4, which is past both checks, so neither step matches again.
		Common.userData.TutorialId = 4;
		Destroy(panel.gameObject);
		generalCleanup();
		Common.instance.sceneChanger.start("Game", true);
		yield break;
	}
	private bool check_firstStage() {
		return Common.userData.TutorialId == 1;
	}
	private bool check_secondStage() {
		return Common.userData.TutorialId == 3;
	}
	private bool checkStage(int stageId) {
		int maxStageId = -1;
		List<UserStage> clearStageList = (Common.userData.UserStageList as List<UserStage>).FindAll (
			s => s.isClear
		);
		clearStageList.Sort((us1, us2) => us2.stageId - us1.stageId);
		if(clearStageList.Count > 0)
			maxStageId = clearStageList[0].stageId;
		if(maxStageId == Common.masterData.MaxStage - 1)
			maxStageId--;
		if(maxStageId == 0) {
			UserStage us_ = (Common.userData.UserStageList as List<UserStage>).Find(s => s.stageId == 0 && s.isClear);
			if(us_ == null)
                maxStageId--;
		}
		maxStageId++;
		
		if(maxStageId != stageId) {
			return false;
		}

		int lastPlay = Common.gameConfig.StageId;
		if(lastPlay != maxStageId-1) {
			return false;
		}
		UserStage us = clearStageList.Find(s => s.stageId == lastPlay);
		if(us == null) {
			return false;
		}
		if(us.clearCount != 1) {
			return false;
		}
		return true;
	}
	private IEnumerator startStage(int stageId) {
		StatusControllerNGUI status = FindObjectOfType<StatusControllerNGUI>();
		while(true) {
			// Keeps sending the start request until the server returns SUCCESS, waiting while the
			// API is loading before each result is read.
			int startStageConnectID = Common.instance.gameAPI.StartStage(stageId, null);
			while(Common.instance.gameAPI.IsLoading) {
				yield return 0;
			}
			GameAPIResult.ResultCode result = Common.instance.gameAPI.PopResultCode(startStageConnectID);
			if(result == GameAPIResult.ResultCode.SUCCESS) {
				break;
			}
		}
		// Clears the items in use and records the stage id and name in gameConfig for the Game
		// scene that is loaded next.
		Common.instance.setShared("ItemInUse", new int[]{});
		Common.gameConfig.StageId = stageId;
		Common.gameConfig.StageName = Common.masterData.GetDataStage(stageId).name;
	}
}
