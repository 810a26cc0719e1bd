/*
 * Holds one friend record and formats it. The DBResult constructor also unpacks the nested
 * lastEventStage map into a list. GetLastPlayAt turns the server timestamp into a relative phrase,
 * and FillForm writes labels and the avatar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 友達 (または検索で見つかった人)。lastEventStage は [eventId] = そのイベントの最後のステージ
/// ("j1".."jN" のマップで届き、j1 がイベント 0)。lastPlayAt はサーバ時刻。
/// </summary>
public class UserFriend
{
	public int friendId;
	public int level;
	public int lastStage;
	public int bpSetId;
	public List<int> lastEventStage;
	public bool isSend;
	public string name;
	public string lastPlayAt;

	public UserFriend()
	{
		this.lastEventStage = new List<int>();
	}

	public UserFriend(DBResult r)
	{
		this.friendId = r.getValue<int>("friendId");
		this.level = r.getValue<int>("level");
		this.lastStage = r.getValue<int>("lastStage");
		this.bpSetId = r.getValue<int>("bpSetId");
		this.isSend = r.getValue<bool>("isSend");
		this.name = r.getValue<string>("name");
		this.lastPlayAt = r.getValue<string>("lastPlayAt");
		this.lastEventStage = new List<int>();
		DBResult stages = r.getNestResult("lastEventStage");
		// Keys are read as j1, j2 and so on up to the nested record's count, so index 0 holds j1;
		// a missing nested record leaves the list empty.
		for (int i = 0; stages != null && i < stages.count; i++) {
			this.lastEventStage.Add(stages.getValue<int>("j" + (i + 1)));
		}
	}

	/// <summary>
	/// 最後に遊んだ時からの経過 (例 "5分前"、"3時間前"、"2日前")。
	/// </summary>
	public string GetLastPlayAt()
	{
		TimeSpan ago = DateTime.Now.Subtract(TimeZone.ConvertToLocalTime(lastPlayAt));
		if (ago.TotalHours < 1) {
			// Math.Max turns a lastPlayAt slightly in the future into 0 instead of a negative
			// count.
			return Math.Max(0, (int)ago.TotalMinutes) + "分前";
		}
		// Example: 90 minutes ago gives "1時間前", while 26 hours fails this test and gives "1日前".
		if (ago.TotalDays < 1) {
			return (int)ago.TotalHours + "時間前";
		}
		return (int)ago.TotalDays + "日前";
	}

	/// <summary>
	/// プロフィールの札 (名前、レベル、進んだステージ、アバター) を埋める。PassbyAssistant の札と同じ子の名前。
	/// </summary>
	public void FillForm(Transform t)
	{
		t.Find("Label_Name").GetComponent<UILabel>().text = name;
		t.Find("Label_Level").GetComponent<UILabel>().text = level.ToString();
		// Shows lastStage + 1, so a stored 0 appears as 1.
		t.Find("Label_Progress").GetComponent<UILabel>().text = (lastStage + 1).ToString();
		Avatar.FillAvatar(t, bpSetId);
	}
}
