using System.Collections;
using UnityEngine;

public class AssetBundleDownloader : NetworkConnector {

	public const float TIMEOUT_SECONDS = 10f;

	public override void Connect(int connectID, Hashtable requestInfo) {
		ConnectID = connectID;
		IsComplete = false;
		ResultCode = GameAPIResult.ResultCode.UNKNOWN;
		StartCoroutine(Execute(requestInfo));
	}

	private IEnumerator Execute(Hashtable request) {
		// LoadFromCacheOrDownload must not start before the cache system is ready, so wait a frame
		// at a time.
		while (!Caching.ready) {
			yield return null;
		}

		AssetBundleManager.AssetBundleID id = (AssetBundleManager.AssetBundleID)(int)request["id"];
		int version = (int)request["version"];
		string url = (string)request["url"];
		// With the same url and version an already cached bundle is loaded; a different version
		// downloads again.
		WWW www = WWW.LoadFromCacheOrDownload(url, version);
		bool success = true;
		// Real time is used so the ten-second limit holds even when the game's time scale is
		// changed or paused.
		float startTime = Time.realtimeSinceStartup;
		while (!www.isDone) {
			float time = Time.realtimeSinceStartup - startTime;
			if (time >= TIMEOUT_SECONDS) {
				success = false;
				ResultCode = GameAPIResult.ResultCode.TIME_OUT;
				break;
			}
			if (!string.IsNullOrEmpty(www.error)) {
				success = false;
				ResultCode = GameAPIResult.ResultCode.UNKNOWN;
				break;
			}
			yield return 0;
		}

		// Success is set only when the loop ended by isDone with no error; a timeout or an error
		// leaves ResultCode as set before, UNKNOWN for an error.
		if (success && string.IsNullOrEmpty(www.error)) {
			ResultCode = GameAPIResult.ResultCode.SUCCESS;
			AssetBundleManager.Instance.AddAssetBundle(id, www.assetBundle);
		}

		// The bundle was handed to AssetBundleManager before this; Dispose releases only the
		// request. IsComplete is set last, on every path.
		www.Dispose();
		IsComplete = true;
	}
}
