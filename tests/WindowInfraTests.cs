using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class WindowInfraTests
{
	// J38: the friend ranking of a stage shows at most ten rows, laid out from the top in rank order.
	[Fact]
	public void StageRankingListsTheTopTenFromTheTop() { Isolated.Run(typeof(WindowInfraTests), nameof(StageRankingListsTheTopTenFromTheTopBody)); }

	static void StageRankingListsTheTopTenFromTheTopBody()
	{
		Common.userData.Initialize();
		Common.userData.UserID = "1";
		for (int i = 0; i < 12; i++)
		{
			Common.userData.FriendStageList.Add(new UserStage { userId = 100 + i, score = 1000 - i });
		}
		StageRank rank = new GameObject("StageRank").AddComponent<StageRank>();
		Transform panel = rank.transform.Find("ClippingPanel");
		panel.GetComponent<LinearSpawner>().delta = new Vector3(0f, -120f);	// the prefab's row pitch

		rank.SetupNC(3);

		Assert.Equal(10, panel.childCount);
		for (int i = 1; i < 10; i++)
		{
			Transform above = panel.GetChild(i - 1), row = panel.GetChild(i);
			Assert.True(row.localPosition.y < above.localPosition.y);
			Assert.Equal((1000 - i).ToString("N0"), row.Find("Label_Score").GetComponent<UILabel>().text);
		}
	}

	// J16: with more mails than the inbox's ten rows, scrolled to the end, the lowest row opens the
	// oldest mail (the rows are reused for the mails further down).
	[Fact]
	public void ScrolledToTheEndTheLowestRowOpensTheOldestMail() { Isolated.Run(typeof(WindowInfraTests), nameof(ScrolledToTheEndTheLowestRowOpensTheOldestMailBody)); }

	static void ScrolledToTheEndTheLowestRowOpensTheOldestMailBody()
	{
		using (GameHost host = new GameHost(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json")))
		{
			host.Wait(3);
			JsonArray box = host.Server.GetUser(Common.instance.appData.UUID).List("UserReceiveBoxList");
			for (int id = 125; id >= 101; id--)	// after the welcome mail, newest first
			{
				box.Add(new JsonObject { ["receiveBoxId"] = id, ["noticeUserId"] = 0, ["incentiveType"] = 3, ["bpSetId"] = 0, ["readFlag"] = false,
					["sender"] = "運営", ["passAt"] = "2020-01-01 00:00:00", ["title"] = "t" + id, ["message"] = "m" + id });
			}
			MailBox inbox = MailBox.Inst();
			Transform panel = inbox.transform.Find("Inbox/ClippingPanel");
			// the prefab's scroll bar and row pitch
			UIScrollBar bar = new GameObject("ScrollBar").AddComponent<UIScrollBar>();
			panel.GetComponent<UIScrollView>().verticalScrollBar = bar;
			panel.GetComponent<LinearSpawner>().delta = new Vector3(0f, -130f);
			inbox.Show();
			host.Wait(2);

			bar.value = 1f;
			host.Wait(0.1f);
			Transform lowest = panel.Cast<Transform>().OrderBy(t => t.localPosition.y).First();
			Assert.Equal("t101", lowest.Find("Label_Title").GetComponent<UILabel>().text);
			UICamera.Tap(lowest.gameObject, Vector2.zero);
			host.Wait(2);
			Assert.True((bool)box.Single(m => (int)m["receiveBoxId"] == 101)["readFlag"]);
			Assert.False((bool)box.Single(m => (int)m["receiveBoxId"] == 111)["readFlag"]);
		}
	}
}
