/*
 * A lazily created singleton that drives daily mission refresh and progress through coroutines.
 * UpdateMission keeps requesting the mission from the server until its limitAt is valid, spacing
 * requests with a 30-second wait. Step first refreshes expired data, then reports the step to the
 * server and adds it to the local count, capped at num. busy is set while either coroutine is
 * working.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// デイリーミッションアップデーター
/// </summary>
public class DailyMissionUpdater
{
    private static DailyMissionUpdater inst = null;

    private TimeSpan updateRetryInterval;
    private DateTime lastUpdateTime;
    private bool busy;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    private DailyMissionUpdater ()
    {
        busy = false;
        updateRetryInterval = TimeSpan.FromSeconds (30);
        // MinValue makes the first request in UpdateMission go out without waiting.
        lastUpdateTime = DateTime.MinValue;
    }

    /// <summary>
    /// インスタンス参照
    /// </summary>
    public static DailyMissionUpdater Inst {
        get {
            if (inst == null)
                inst = new DailyMissionUpdater ();
            return inst;
        }
    }

    /// <summary>
    /// 動作中判定
    /// </summary>
    /// <value><c>true</c> if busy; otherwise, <c>false</c>.</value>
    public bool Busy { get { return busy; } }

    /// <summary>
    /// データが有効期限内かどうかの判定
    /// </summary>
    public bool ValidData {
        get { return TimeZone.IsValidTill (Common.userData.UserDailyMission.limitAt); }
    }

    /// <summary>
    /// 次の解錠演出 開始可能</summary>
    public bool Rippen { get { return Common.userData.UserDailyMission.status == 2; } }

    /// <summary>
    /// デイリーミッション更新処理
    /// </summary>
    public IEnumerator UpdateMission ()
    {
        UserDailyMission udm = Common.userData.UserDailyMission;
        busy = true;
        while (!TimeZone.IsValidTill (udm.limitAt)) {
            TimeSpan ts = DateTime.Now.Subtract (lastUpdateTime);
            // If the last request was made within 30 seconds, the loop waits a full 30 seconds,
            // not just the remainder. For example, a request 10 seconds ago still means a
            // 30-second wait.
            if (ts.CompareTo (updateRetryInterval) <= 0) {
                yield return new WaitForSeconds (Convert.ToSingle (updateRetryInterval.TotalSeconds));
            }
            int getUserDailyMissionConnectID = Common.instance.gameAPI.GetUserDailyMission (null);
            lastUpdateTime = DateTime.Now;
            while (Common.instance.gameAPI.IsLoading) {
                yield return null;
            }
            // Re-reads the mission from user data so the loop condition checks the latest limitAt.
            udm = Common.userData.UserDailyMission;
        }
        busy = false;
    }

    public IEnumerator Step (int step)
    {
        if (!ValidData) {
            // The refresh runs on a CoroutineZombie helper; this coroutine waits for it to finish
            // and then removes the helper.
            CoroutineZombie cz = CoroutineZombie.Spawn ();
            yield return cz.StartCoroutine (UpdateMission ());
            cz.Suicide ();
        }

        // At status 2 or higher, nothing is sent to the server and status becomes 3.
        if (Common.userData.UserDailyMission.status >= 2) {
            Common.userData.UserDailyMission.status = 3;
            yield break;
        }

        busy = true;
        int updateUserCountConnectID = Common.instance.gameAPI.UpdateUserCount (step);
        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }

        // A result other than Normal ends the coroutine and leaves the local count unchanged.
        if (Common.instance.gameAPI.PopResultCode (updateUserCountConnectID) != PopupCode.Normal) {
            yield break;
        }
        UserDailyMission udm = Common.userData.UserDailyMission;
        udm.count += step;
        // For example, count 4, step 3 and num 5 give 7, which is capped to 5.
        if (udm.count > udm.num) {
            udm.count = udm.num;
        }
        busy = false;
    }
}
