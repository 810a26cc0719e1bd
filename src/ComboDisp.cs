/*
 * Runs two countdowns in Update: wakeTimer_ delays the child's appearance, then actTimer_ times
 * how long it stays before the object is pooled. OnEnable zeroes both on every reuse, so
 * SetWakeTimer has to be called after the object is enabled.
 */
using UnityEngine;

/// <summary>
/// コンボ数（type 1〜4）やボーナスタイル（type 5:×2, 6:×3）のポップアップ（Prefabs/Stage/UI/POP_combo）。
/// type の番号の子（POP_combo01 …）を出し、WaveDisp と同じく約90フレーム出してからプールへ戻る。
/// SetWakeTimer(n) は出すのを n 回分の連射（0.5 秒ずつ、BulletManager の LAUNCH_WAIT と同じ）遅らせる。
/// </summary>
public class ComboDisp : MonoBehaviour
{
	private const int MAX_TYPE = 6;
	private const int WAKE_FRAMES = 30;

	public int type = 0;
	private int wakeTimer_ = 0;
	private int actTimer_ = 0;
	private GameObject cobj;

	// プールから出るたびに最初から
	void OnEnable()
	{
		wakeTimer_ = 0;
		actTimer_ = 0;
		cobj = null;
	}

	public void SetWakeTimer(int count)
	{
		// Example: a count of 2 gives 60, so the child appears on the 61st Update. A negative
		// count acts as 0, which shows it on the first Update.
		wakeTimer_ = Mathf.Max(0, count) * WAKE_FRAMES;
	}

	void Update()
	{
		if (wakeTimer_ >= 0) {
			wakeTimer_--;
			if (wakeTimer_ == -1) {
				int _type = Mathf.Clamp(type, 0, MAX_TYPE);
				cobj = transform.FindChild("POP_combo" + _type.ToString("D2")).gameObject;
				cobj.SetActive(true);
				iTween.MoveFrom(cobj, iTween.Hash("y", cobj.transform.position.y - 0.2f, "time", 0.2f));
				actTimer_ = 90;
			}
			return;
		}
		actTimer_--;
		if (actTimer_ == 0) {
			cobj.SetActive(false);
			ObjectPool.Destroy(gameObject);
		}
	}
}
