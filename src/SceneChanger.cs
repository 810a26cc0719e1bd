using System.Collections;
using UnityEngine;

/// <summary>
/// シーン切替．start でローディングを出して遷移し，遷移先の準備ができたら finish で閉じる．
/// ローディングが出てくる間 (LOADING_IN_SECONDS 秒，実時間) は今のシーンが動き続ける (その間の遅延呼び出しも届く)．
/// </summary>
public class SceneChanger : MonoBehaviour
{
	private const float LOADING_IN_SECONDS = 1.5f;

	public bool processing { get; private set; }

	public void start(string sceneName, bool frameDelay = false)
	{
		// Repeated calls are ignored until finish clears processing, so only one transition runs
		// at a time.
		if (this.processing) return;
		this.processing = true;
		Common.instance.loading.Show(true);
		StartCoroutine(load(sceneName, frameDelay));
	}

	public void finish()
	{
		// The destination scene must call this, or the loading screen stays up and later start
		// calls are ignored.
		this.processing = false;
		Common.instance.loading.Show(false);
	}

	private IEnumerator load(string sceneName, bool frameDelay)
	{
		// ローディング画面を１フレーム描かせてから読み込む
		if (frameDelay) yield return null;
		// Real time is used so the wait still passes when Time.timeScale is zero.
		float end = Time.realtimeSinceStartup + LOADING_IN_SECONDS;
		while (Time.realtimeSinceStartup < end) yield return null;
		Application.LoadLevel(sceneName);
	}
}
