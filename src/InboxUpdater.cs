/*
 * Lazily created singleton that refreshes the inbox from the server and reports the unread count
 * to InboxContentUpdateEvent subscribers.
 */
using System;
using System.Collections;

/// <summary>
/// 受け取り箱の中身をサーバーから取り直し，未読の数を InboxContentUpdateEvent で知らせる
/// </summary>
public class InboxUpdater
{
	private static InboxUpdater inst = null;

	/// <summary>
	/// 未読の数を受け取る
	/// </summary>
	public event Action<int> InboxContentUpdateEvent;

	public static InboxUpdater Inst
	{
		get { return inst ?? (inst = new InboxUpdater()); }
	}

	/// <summary>
	/// 取り直しを始める（終わったら知らせる）
	/// </summary>
	public void UpdateData()
	{
		// InboxUpdater is not a MonoBehaviour, so the coroutine runs on a spawned CoroutineZombie,
		// which removes itself at the end.
		CoroutineZombie cz = CoroutineZombie.Spawn();
		cz.StartCoroutine(update(cz));
	}

	/// <summary>
	/// 手元の受け取り箱の未読の数を知らせる
	/// </summary>
	public void FireEvent()
	{
		if (InboxContentUpdateEvent != null)
		{
			// Counts the entries whose readFlag is false.
			InboxContentUpdateEvent(Common.userData.UserReceiveBoxList.FindAll(m => !m.readFlag).Count);
		}
	}

	private IEnumerator update(CoroutineZombie cz)
	{
		int id = Common.instance.gameAPI.GetAllUserReceiveBox();
		while (Common.instance.gameAPI.IsLoading)
		{
			yield return null;
		}
		// Subscribers are told only on SUCCESS. The helper is removed in every case.
		if (Common.instance.gameAPI.PopResultCode(id) == GameAPIResult.ResultCode.SUCCESS)
		{
			FireEvent();
		}
		cz.Suicide();
	}
}
