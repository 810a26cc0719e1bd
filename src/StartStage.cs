/*
 * Runs a stage start request on a temporary GameObject. Open creates the object and starts
 * CoroutineBody, which calls the game API and waits each frame until it stops loading. On a non-OK
 * result it calls OnFailure with the code; on OK it stores the stage id in gameConfig, calls
 * OnSuccess with the event flag and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class StartStage : MonoBehaviour {
	public delegate void StartStageSuccessDelegate(bool eventFlag);
	public StartStageSuccessDelegate OnSuccess = null;
	public delegate void StartStageFailureDelegate(GameAPIResult.ResultCode rc);
	public StartStageFailureDelegate OnFailure = null;

	public GameObject host = null;

	public static void Open(int stageId, StartStageSuccessDelegate onSuccess, StartStageFailureDelegate onFailure) {
		GameObject g = new GameObject("StarStage");
		StartStage ss = g.AddComponent<StartStage>();
		ss.OnSuccess = onSuccess;
		ss.OnFailure = onFailure;
		ss.host = g;
		ss.StartCoroutine (ss.CoroutineBody(stageId));
	}

	public IEnumerator CoroutineBody(int stageId) {
		bool eventFlag = false;
		int startStageConnectID = Common.instance.gameAPI.StartStage (stageId, (bool e) => {
			eventFlag = e;
		});
		while (Common.instance.gameAPI.IsLoading) {
			yield return 0;
		}
		GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode(startStageConnectID);
		if(rc != GameAPIResult.ResultCode.OK) {
			if(OnFailure != null) {
				OnFailure(rc);
			}
			yield break;
		}
		
		Common.gameConfig.StageId = stageId;
		if(OnSuccess != null) {
			OnSuccess(eventFlag);
		}
		Destroy (host);
	}
}
