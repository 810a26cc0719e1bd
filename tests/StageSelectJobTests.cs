using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// J37-J41, choosing a stage, from the title: Game Start, MyPage's Start, then the stage map,
/// driven by taps. A pin is tapped on its collider: Stages/N/Sprite_Pin, N = stage ID + 1.
/// </summary>
public class StageSelectJobTests
{
	// J37: before any clear the map opens the first stage (blinking) and keeps the next one locked;
	// a friend stands at the stage they reached; the national map is still locked. The player plays
	// the open stage from its pin and clears it; the result's Next brings the map back with the
	// stage's stars, where the unlock effect plays and the next stage's popup opens.
	[Fact]
	public void J37_StageMap() { Launch("0", 1); Isolated.Run(typeof(StageSelectJobTests), nameof(J37Body)); }

	static void J37Body()
	{
		using (GameHost host = Boot())
		{
			ToStageSelect(host);
			Assert.True(Pin(1).IsActive && Pin(1).IsLatest);
			Assert.False(Pin(2).IsActive);
			host.Tap("Stages/2/Sprite_Pin");
			host.Wait(2);
			Assert.Null(GameObject.Find("StageInfo(Clone)/Main"));
			GameObject friend = GameObject.Find("Stages/Friend(Clone)");
			Assert.Equal("ともだち", friend.transform.Find("Label_Name").GetComponent<UILabel>().text);
			Assert.Equal(GameObject.Find("Stages/2").transform.localPosition, friend.transform.localPosition);
			Assert.Equal("2001", friend.transform.Find("Sprite2D_Avatar").GetComponent<UI2DSprite>().sprite2D?.name);	// the face of the friend's leader

			Assert.Equal("AreaSelect_lock", GameObject.Find("RegionSelectButton").GetComponent<UISprite>().spriteName);
			host.Tap("RegionSelectButton");
			host.Wait(2);
			Assert.NotNull(GameObject.Find("NationalMapLocked(Clone)"));
			host.Tap("NationalMapLocked(Clone)/Button_OK");
			host.Wait(2);

			host.Tap("Stages/1/Sprite_Pin");
			host.Wait(2);
			host.Tap("Button_Play");
			Assert.True(WaitFor(host, () => Application.loadedLevelName == "Game", 5));
			host.Wait(4);
			StageJobTests.PlayTutorialStage0(host);
			Assert.True(WaitFor(host, () => GameObject.Find("SCN_LastHappy/Button_Next") != null, 25));	// the last happy counts the turns left up
			host.Tap("SCN_LastHappy/Button_Next");
			host.Wait(8);
			Assert.Equal("ともだち", GameHost.Find("Lower/ClippingPanel/FriendRank#2/Label_Name").GetComponent<UILabel>().text);	// the result's friend ranking
			for (int i = 0; i < 20 && !GameObject.Find("Button_Next/Foreground").GetComponent<UIButton>().isEnabled; i++) {
				// the result's pop-ups, each closed as it comes (the helper is not befriended)
				string open = new[] { "TristellaCrystal(Clone)/Button_OK", "Result_BpExp(Clone)/Button_OK", "Assistant(Clone)/Apply/Button_No" }.FirstOrDefault(c => GameObject.Find(c) != null);
				if (open != null) host.Tap(open);
				host.Wait(2);
			}
			host.Tap("Button_Next/Foreground");
			Assert.True(WaitFor(host, () => GameObject.Find("cult_EFFMAPPIN001(Clone)") != null, 12));
			Assert.Equal(GameObject.Find("Stages/2").transform.localPosition, GameObject.Find("cult_EFFMAPPIN001(Clone)").transform.localPosition);
			Assert.True(WaitFor(host, () => GameObject.Find("StageInfo(Clone)/Main") != null, 8));
			host.Wait(1.5f);
			Assert.Equal("2", Label("StageInfo(Clone)/Main/Upper/Label_Number"));
			Assert.NotNull(GameObject.Find("Stages/1/Stars/3"));
		}
	}

	// J38: the popup shows the stage, its goal, the best stars and the friend ranking; an item in
	// stock is checked, one out of stock is bought and checked; Play with no heart opens the heart
	// window, with one it spends it and starts the Game scene with the checked items.
	[Fact]
	public void J38_StagePopup() { Launch("1"); Isolated.Run(typeof(StageSelectJobTests), nameof(J38Body)); }

	static void J38Body()
	{
		using (GameHost host = Boot())
		{
			ToStageSelect(host);
			GameServer.UserState user = host.Server.GetUser(Common.instance.appData.UUID);
			host.Tap("Stages/1/Sprite_Pin");
			host.Wait(2);
			Assert.Equal("1", Label("Upper/Label_Number"));
			Assert.Equal("はじめの一歩", Label("Upper/Label_Name"));
			Assert.Equal("ClearTerm2", Label("Upper/Label_ClearTerm"));
			Assert.NotNull(GameObject.Find("Upper/Stars/3"));
			Assert.Equal("5,000", Label("Lower/Selfie/Label_Score"));

			host.Tap("Upper/Button_HqUpgrade");	// the headquarters (upgrade only) opens on its main pane
			host.Wait(1.5f);
			Assert.Null(GameObject.Find("HeadQuarterMini(Clone)/Shortage"));
			host.Tap("HeadQuarterMini(Clone)/Main/Button_Close");
			host.Wait(1.5f);

			host.Tap("Item_1/Sprite_Box");
			Assert.NotNull(GameObject.Find("Item_1/Sprite_Check"));
			int gold = user.Int("Gold");
			host.Tap("Item_3/Sprite_Box");
			host.Wait(2);
			Assert.Equal("バリア", Label("ItemDetail/Label_Name"));
			host.Tap("ItemDetail/Button_Purchase");
			host.Wait(2);
			host.Tap("ItemSuccess/Button_OK");
			host.Wait(2);
			Assert.Equal(gold - Common.masterData.GetDataShop(3).price, user.Int("Gold"));
			Assert.Equal("1", Label("Item_3/Label_Number"));
			Assert.NotNull(GameObject.Find("Item_3/Sprite_Check"));

			// the phone's hearts are gone (not the server's): Play asks nothing and opens the heart window
			int life = Common.userData.Life;
			Common.userData.Life = 0;
			host.Tap("Button_Play");
			host.Wait(2);
			Assert.NotNull(GameObject.Find("PurchasePanel/HeartTicker"));
			Assert.Equal(life, user.Int("Life"));
			Common.userData.Life = life;
			host.Tap("HeartTicker/Button_Close");
			host.Wait(2);

			host.Tap("Button_Play");
			Assert.True(WaitFor(host, () => Application.loadedLevelName == "Game", 5));
			Assert.Equal(life - 1, user.Int("Life"));
			Assert.Equal(0, Common.gameConfig.StageId);
			Assert.Equal(new[] { 201, 203 }, Common.instance.getShared<int[]>("ItemInUse").OrderBy(i => i));
		}
	}

	// J39: the first stage behind a gate shows the gate: asking friends mails them, the offer wall
	// opens, and paying a crystal passes it; then the stage opens.
	[Fact]
	public void J39_AreaGate() { Launch("9", 5); Isolated.Run(typeof(StageSelectJobTests), nameof(J39Body)); }

	static void J39Body()
	{
		using (GameHost host = Boot())
		{
			GameServer.UserState friend = host.Server.GetUser("friend");
			ToStageSelect(host);
			GameServer.UserState user = host.Server.GetUser(Common.instance.appData.UUID);
			int crystal = user.Int("Crystal");
			host.Tap("Stages/10/Sprite_Pin");
			host.Wait(2);
			Assert.NotNull(GameObject.Find("Gate(Clone)/Main"));
			Assert.Null(GameObject.Find("StageInfo(Clone)"));

			host.Tap("Main/Button_Invite");
			host.Wait(2);
			Transform invite = GameObject.Find("Gate(Clone)/Invite").transform;
			Assert.Equal(3, invite.Cast<Transform>().Count(t => t.name == "Sprite_Victim"));
			host.Tap("Invite/Button_Invite");
			host.Wait(2);
			host.Tap("HeartBeg/Button_Send");
			host.Wait(2);
			Assert.Contains(friend.List("UserReceiveBoxList").Cast<JsonObject>(), m => (int)m["incentiveType"] == 6 && (int)m["hidden"]["gateId"] == 1);
			host.Tap("HeartBegPosted/Button_OK");
			host.Wait(2);

			host.Tap("Main/Button_Suffer");
			Assert.Equal(1, Cult.AppDriver.CultAppDriver.rewardAdOpenCount);

			host.Tap("Main/Button_Pay");
			host.Wait(2);
			host.Tap("Pay/Button_Pay");
			host.Wait(2);
			host.Tap("PayConfirm/Button_OK");
			host.Wait(2);
			Assert.NotNull(GameObject.Find("Gate(Clone)/Breakthrough"));
			Assert.Equal(crystal - 1, user.Int("Crystal"));
			host.Tap("Breakthrough/Button_OK");
			host.Wait(2);
			host.Tap("Stages/10/Sprite_Pin");
			host.Wait(2);
			Assert.Equal("城下町", Label("StageInfo(Clone)/Main/Upper/Label_Name"));
		}
	}

	// J40: the first map after stage 25 is cleared tells that the national map is open (once); the
	// region button opens it: each region's cleared stages and stars, New on an untouched one; a
	// region not open yet takes no tap; Kanto opens its map.
	[Fact]
	public void J40_RegionSelect() { Launch("26,1,2"); Isolated.Run(typeof(StageSelectJobTests), nameof(J40Body)); }

	static void J40Body()
	{
		using (GameHost host = Boot())
		{
			ToStageSelect(host);
			host.Tap("NationalMapUnLocked(Clone)/Button_OK");
			host.Wait(2);
			host.Tap("RegionSelectButton");
			Assert.True(WaitFor(host, () => Application.loadedLevelName == "RegionSelect", 5));
			host.Wait(2);
			Assert.Equal("26", Label("Chubu/RegionInfo/Clear/Label_Num"));
			Assert.Equal("27", Label("Chubu/RegionInfo/Clear/Label_Total"));
			Assert.Null(GameObject.Find("Chubu/RegionInfo/Sprite_New"));
			Assert.NotNull(GameObject.Find("Kanto/RegionInfo/Sprite_New"));
			Assert.Equal("9", Label("Kanto/RegionInfo/Star/Label_Total"));

			host.Tap("Kansai/Button_On");
			host.Wait(2);
			Assert.Equal("RegionSelect", Application.loadedLevelName);

			host.Tap("Kanto/Button_On");
			Assert.True(WaitFor(host, () => Application.loadedLevelName == "StageSelect", 5));
			host.Wait(3);
			Assert.Equal("1", Label("Stages/28/Label_Number"));
			Assert.Equal(3, GameObject.Find("SCN_StageMap/Stages").transform.childCount);
			Assert.True(Pin(28).IsActive);
			Assert.False(Pin(29).IsActive);
			Assert.Null(GameObject.Find("NationalMapUnLocked(Clone)"));
		}
	}

	// J41: the entry on the map opens the event map (a friend at the event stage they cleared); its
	// pins open the event stage popup; the event window shows the event and leads to its bingo, whose
	// close comes back to the event map; the official site opens; giving up an event stage brings the
	// player back to the event map.
	[Fact]
	public void J41_EventStages() { Launch("4", 2); Isolated.Run(typeof(StageSelectJobTests), nameof(J41Body)); }

	static void J41Body()
	{
		using (GameHost host = Boot())
		{
			ToStageSelect(host);
			host.Tap("EventStageEntryPoint");
			Assert.True(WaitFor(host, () => Application.loadedLevelName == "EventStageSelect", 5));
			host.Wait(3);
			Assert.Equal(GameObject.Find("Stages/1002").transform.localPosition, GameObject.Find("Stages/Friend(Clone)").transform.localPosition);
			host.Tap("Stages/1002/Sprite_Pin");
			host.Wait(2);
			Assert.Equal("1", Label("EventStageInfo(Clone)/Main/Upper/Label_Number"));
			Assert.Equal("屋台通り", Label("Upper/Label_Name"));
			Assert.Equal("敵をぜんぶたおそう", Label("Upper/StageMessage"));
			host.Tap("Upper/Button_Close");
			host.Wait(2);

			host.Tap("E001_AfterFiveHomePage");
			host.Wait(1);
			Assert.Equal("https://member.gamesite.example/event/0001/", EngineHost.LastOpenedUrl);

			host.Tap("EventStatic/Button_Main");
			host.Wait(2);
			Assert.Equal("夏まつり", Label("EventWindow(Clone)/Main/Label_EventTitle"));
			host.Tap("EventWindow(Clone)/Main/Button_Bingo");
			Assert.True(WaitFor(host, () => GameObject.Find("Bingo(Clone)/Main") != null, 8));
			host.Wait(2);
			host.Tap("Bingo(Clone)/Main/Button_Close");
			Assert.True(WaitFor(host, () => Application.loadedLevelName == "EventStageSelect", 5));
			Assert.True(WaitFor(host, () => GameObject.Find("EventWindow(Clone)/Main") != null, 5));
			host.Wait(2);
			host.Tap("EventWindow(Clone)/Main/Button_Close");
			host.Wait(2);

			host.Tap("Stages/1002/Sprite_Pin");
			host.Wait(2);
			host.Tap("Button_Play");
			Assert.True(WaitFor(host, () => Application.loadedLevelName == "Game", 5));
			Assert.True(Common.instance.getShared<bool>("EventFlag"));
			// the stage's end (here giving up in the pause menu) goes back through the tunnel
			host.Wait(4);
			host.Tap("SCN_Splash/StartButton");
			host.Wait(2);
			host.Tap("PauseMenu/button01");
			host.Wait(1);
			host.Tap("PauseMenu/menubase/ButtonExit");
			host.Wait(1);
			host.Tap("SCN_Giveup/Button_Yes");
			Assert.True(WaitFor(host, () => Application.loadedLevelName == "EventStageSelect", 5));
		}
	}

	// --- the way in ---

	// The first launch (its own start of the app) made the account; the player has since gone through
	// the tutorial and cleared Chubu's first stages ("n" or "n,gate,gate...", see Progress); a friend
	// has reached stage friendAt (none if negative).
	static void Launch(string progress, int friendAt = -1)
	{
		System.Environment.SetEnvironmentVariable("STAGESELECTJOBTESTS_FRIEND", friendAt.ToString());
		System.Environment.SetEnvironmentVariable("STAGESELECTJOBTESTS_PREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "prefs.json"));
		System.Environment.SetEnvironmentVariable("STAGESELECTJOBTESTS_PROGRESS", progress);
		Isolated.Run(typeof(StageSelectJobTests), nameof(FirstLaunch));
	}

	static void FirstLaunch()
	{
		int[] p = System.Environment.GetEnvironmentVariable("STAGESELECTJOBTESTS_PROGRESS").Split(',').Select(int.Parse).ToArray();
		using (GameHost first = new GameHost(System.Environment.GetEnvironmentVariable("STAGESELECTJOBTESTS_PREFS"), true, Progress(p[0], p.Skip(1).ToArray())))
		{
			first.Wait(3);
			int friendAt = int.Parse(System.Environment.GetEnvironmentVariable("STAGESELECTJOBTESTS_FRIEND"));
			if (friendAt >= 0) MakeFriend(first, friendAt);
		}
	}

	// The next launch, up to the title.
	static GameHost Boot()
	{
		GameHost host = new GameHost(System.Environment.GetEnvironmentVariable("STAGESELECTJOBTESTS_PREFS"), true);
		host.Wait(3);
		return host;
	}

	// Past the tutorial, Chubu's stages 0..n-1 cleared (3, 2, 1 stars by turns, 5,000 points), these gates
	// passed; one X2 candy (201) and none of the other pre-stage items.
	static Action<GameServer.Server> Progress(int n, params int[] gates)
	{
		return server => {
			JsonObject u = server.NewUser;
			u["TutorialId"] = 7;
			u["LatestStage"] = Math.Max(0, n - 1);
			JsonArray stages = new JsonArray();
			for (int i = 0; i < n; i++) {
				stages.Add(new JsonObject { ["stageId"] = i, ["score"] = 5000, ["star"] = 3 - i % 3, ["clearCount"] = 1, ["userId"] = 0, ["regionId"] = 1,
					["bpSetId"] = 2001, ["isClear"] = true, ["getGold"] = 0, ["isLevelUp"] = false });
			}
			u["UserStageList"] = stages;
			u["UserGateList"] = new JsonArray(gates.Select(g => (JsonNode)new JsonObject { ["gateId"] = g, ["regionId"] = 1, ["status"] = 1, ["count"] = 0 }).ToArray());
			u["UserItemList"] = new JsonArray(new JsonObject { ["itemId"] = 201, ["num"] = 1 });
		};
	}

	// Another player (on another phone) who has reached that stage and the event's first, befriended.
	static void MakeFriend(GameHost host, int latestStage)
	{
		AnotherPhone.Post(host.Server, "friend", "CreateUserData");
		GameServer.UserState friend = host.Server.GetUser("friend");
		GameServer.UserState me = host.Server.GetUser(Common.instance.appData.UUID);
		friend.Data["Name"] = "ともだち";
		friend.Data["LatestStage"] = latestStage;
		friend.Data["UserEventStageList"] = new JsonArray(new JsonObject { ["stageId"] = 1001, ["score"] = 100, ["star"] = 1, ["clearCount"] = 1, ["isClear"] = true });
		friend.Friends.Add(me.UserId);
		me.Friends.Add(friend.UserId);
		AnotherPhone.Post(host.Server, "friend", "GetAllUserFriend");	// the server keeps its state at each request
	}

	// Game Start, then MyPage: OK on each window that greets the player, then Start.
	static void ToStageSelect(GameHost host)
	{
		host.Tap("GameStartButton");
		host.Wait(4);
		FromMyPage(host);
	}

	// On MyPage: OK on each window that greets the player, then Start.
	internal static void FromMyPage(GameHost host)
	{
		for (int i = 0; i < 30 && Application.loadedLevelName != "StageSelect"; i++) {
			GameObject held = GuiCameraLayerMaskManager.Next;
			if (held == null) {
				host.Tap("MyPage/Button_Start");
			} else {
				Transform window = held.transform;
				for (Transform t = window; t != null; t = t.parent) {
					if (t.GetComponents<SubjectiveSpawn>().Length > 0) window = t;
				}
				Transform button = window.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == "Button_OK" || t.name == "Button_Switch");
				if (button != null) host.Tap(PathOf(button));
			}
			host.Wait(1.5f);
		}
		Assert.Equal("StageSelect", Application.loadedLevelName);
		host.Wait(3);
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static StageSelect_Pin_NGUI Pin(int n)
	{
		return GameObject.Find("Stages/" + n + "/Sprite_Pin").GetComponent<StageSelect_Pin_NGUI>();
	}

	static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	static bool WaitFor(GameHost host, Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.25f) host.Wait(0.25f);
		return done();
	}
}
