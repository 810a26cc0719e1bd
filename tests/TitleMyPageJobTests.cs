using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The title's and MyPage's jobs (J01-J25), each driven from the start by taps and typing as a player would.
/// </summary>
public class TitleMyPageJobTests
{
	static string TempPrefs()
	{
		return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
	}

	// a first launch (a new account)
	static GameHost FirstLaunch(Action<GameServer.Server> prepare = null)
	{
		GameHost host = new GameHost(TempPrefs(), false, prepare);
		host.Wait(3);
		return host;
	}

	// a later launch of a player past the tutorial: the phone keeps the account its first launch made
	// (an account on the server, its UUID in the PlayerPrefs); user sets that account's state
	static GameHost Returning(Action<GameServer.Server, GameServer.UserState> user = null)
	{
		string uuid = Guid.NewGuid().ToString();
		GameHost host = new GameHost(TempPrefs(), false, server => {
			server.NewUser["TutorialId"] = 7;
			AnotherPhone.Post(server, uuid, "CreateUserData");
			if (user != null) user(server, server.GetUser(uuid));
			AppData appData = new AppData();
			appData.Initialize();
			appData.UUID = uuid;
			Prefs.Save<AppData>("app_data", appData);
			PlayerPrefs.Save();
		});
		host.Wait(3);
		return host;
	}

	static GameServer.UserState Me(GameHost host)
	{
		return host.Server.GetUser(Common.instance.appData.UUID);
	}

	static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	static bool Shown(string path)
	{
		return GameObject.Find(path) != null;
	}

	// Game Start, then the arrival pop-ups closed in turn: notices, login stamp, daily roulette, gacha reminder
	static void Arrive(GameHost host)
	{
		host.Tap("GameStartButton");
		host.Wait(5);
		host.Tap("Settings(Clone)/Browser/Button_OK");
		host.Wait(3);
		host.Tap("Campaign(Clone)/TypeStamp(Clone)/Button_OK");
		host.Wait(3);
		SpinDailyRoulette(host);
		host.Tap("Roulette(Clone)/Result/Button_OK");
		host.Wait(3);
		if (Shown("GachaDailyReminder(Clone)")) host.Tap("GachaDailyReminder(Clone)/Button_OK");
		host.Wait(2);
	}

	static void SpinDailyRoulette(GameHost host)
	{
		host.Tap("Roulette(Clone)/Main/Button_Switch");
		host.Wait(12);
	}

	static void OpenSettings(GameHost host, string button)
	{
		host.Tap("MyPage/Button_Settings");
		host.Wait(1.5f);
		host.Tap(button);
		host.Wait(1.5f);
	}

	// J01: a request that fails shows the network message, then the retry dialog; OK sends it again, and once the server
	// answers the title is ready.
	[Fact]
	public void J01_BootRetriesAFailedRequestUntilTheServerAnswers() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J01Body)); }

	static void J01Body()
	{
		using (GameHost host = FirstLaunch(server => EngineHost.GameServer = "http://127.0.0.1:1"))
		{
			Assert.Equal("ネットワーク接続エラー", Label("ErrorDialogBox(Clone)/Label_Title"));
			Assert.False(Shown("GameStartButton"));
			EngineHost.GameServer = host.Server.Url;
			host.Tap("ErrorDialogBox(Clone)/Button_OK");
			host.Wait(1);
			Assert.Equal("データ取得エラー", Label("ErrorDialogBox(Clone)/Label_Title"));
			host.Tap("ErrorDialogBox(Clone)/Button_OK");
			host.Wait(3);
			Assert.True(Shown("GameStartButton"));
			Assert.NotNull(Me(host));
		}
	}

	// J02: back from the background after an hour the app returns to the title; ten minutes away it stays.
	[Fact]
	public void J02_AnHourAwayGoesBackToTheTitle() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J02Body)); }

	static void J02Body()
	{
		using (GameHost host = Returning())
		{
			Arrive(host);
			Program.Away(600);
			host.Wait(3);
			Assert.Equal("MyPage", Application.loadedLevelName);
			Program.Away(Cult.Environment.APPLICATION_RESET_TIME);
			host.Wait(3);
			Assert.Equal("Title", Application.loadedLevelName);
			Assert.True(Shown("GameStartButton"));
		}
	}

	// J03: the server in maintenance puts up the maintenance modal; an app older than the server accepts gets the update modal.
	[Fact]
	public void J03_MaintenanceAndAnOldAppShowTheirModals() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J03Body)); }

	static void J03Body()
	{
		using (GameHost host = FirstLaunch(server => server.Maintenance = true))
		{
			Assert.True(Shown("Common/UIRootCommon/Camera/Anchor/Modal/Maintenance"));
			Assert.False(Shown("Common/UIRootCommon/Camera/Anchor/Modal/AppUpdate"));
			host.Server.Maintenance = false;
			host.Server.MinAppVersion = int.Parse(Cult.Environment.APPLICATION_VERSION) + 1;
			host.Tap("ErrorDialogBox(Clone)/Button_OK");
			host.Wait(2);
			Assert.True(Shown("Common/UIRootCommon/Camera/Anchor/Modal/AppUpdate"));
			Assert.False(Shown("GameStartButton"));
		}
	}

	// J04: the push plugin hands the device's token to the app, which registers it with the server.
	[Fact]
	public void J04_TheDeviceTokenIsRegistered() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J04Body)); }

	static void J04Body()
	{
		using (GameHost host = FirstLaunch())
		{
			Assert.Equal(AndroidJavaObject.PushToken, Me(host).PushToken);
		}
	}

	// J05: an asset bundle downloads through the NetManager queue; its assets load until it is unloaded.
	[Fact]
	public void J05_AnAssetBundleDownloadsAndLoads() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J05Body)); }

	static void J05Body()
	{
		using (GameHost host = FirstLaunch())
		{
			AssetBundleManager bundles = AssetBundleManager.Instance;
			int id = bundles.Download(AssetBundleManager.AssetBundleID.BP, 1, "http://res.game.example/bundle/bp.unity3d");
			host.Wait(1);
			Assert.False(bundles.IsLoading);
			Assert.Equal(GameAPIResult.ResultCode.SUCCESS, bundles.PopResultCode(id));
			Assert.NotNull(bundles.LoadAsset(AssetBundleManager.AssetBundleID.BP, "BP2001"));
			bundles.UnloadAsset(AssetBundleManager.AssetBundleID.BP);
			Assert.Null(bundles.LoadAsset(AssetBundleManager.AssetBundleID.BP, "BP2001"));
		}
	}

	// J06: a stage start is logged for analytics and the log is uploaded when the app pauses; a paid crystal purchase is reported.
	[Fact]
	public void J06_PlayAndPaymentLogsReachTheAnalytics() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J06Body)); }

	static void J06Body()
	{
		using (GameHost host = Returning())
		{
			Arrive(host);
			GooglePlayBilling.Paid = true;
			host.Tap("STAT_BUTTON_CRYSTAL");
			host.Wait(1.5f);
			host.Tap("PurchasePanel/AgeSet/Button_Adult");
			host.Wait(3);
			host.Tap("CrystalList/ClippingPanel/CrystalPurchaseItemNormal/Button_Purchase");
			host.Wait(3);
			Cult.PartyTrack.CultPartyTrack.Payment payment = Cult.PartyTrack.CultPartyTrack.payments.Single();
			Assert.Equal("JPY", payment.currency);
			Assert.Equal(Common.masterData.ShopCrystalList.First().price, payment.price);
		}
		TreasureData.events.Clear();
		TreasureData.uploadedCount = 0;
		using (GameHost host = FirstLaunch())
		{
			host.Tap("GameStartButton");
			host.Wait(6);
			Assert.Contains(TreasureData.events, e => e.table == "history_play" && (string)e.record["status"] == "Start" && (int)e.record["stage_id"] == 0);
			int logged = TreasureData.events.Count;
			Program.Away(5);
			Assert.Empty(TreasureData.events);
			Assert.Equal(logged, TreasureData.uploadedCount);
		}
	}

	// J07: an idle title plays the opening movie; Game Start takes a player at tutorial step 3 into tutorial stage 2.
	[Fact]
	public void J07_GameStartRoutesByTheTutorialStep() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J07Body)); }

	static void J07Body()
	{
		using (GameHost host = Returning((server, me) => me.Data["TutorialId"] = 3))
		{
			host.Wait(10);
			Assert.Equal("cult_op.mp4", Handheld.lastMovie);
			host.Tap("GameStartButton");
			host.Wait(5);
			Assert.Equal("Game", Application.loadedLevelName);
			Assert.Equal(Common.masterData.GetDataStage(2).name, Common.gameConfig.StageName);
		}
	}

	// J08: on a new phone a takeover code shorter than 16 characters is ignored; the old account's code shows it, and
	// after Yes the phone plays that account.
	[Fact]
	public void J08_ACodeTakesOverTheOldAccount() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J08Body)); }

	static void J08Body()
	{
		string old = Guid.NewGuid().ToString(), code = null;
		int oldUserId = 0;
		using (GameHost host = FirstLaunch(server => {
			AnotherPhone.Post(server, old, "CreateUserData", "name", "Old Phone");
			server.GetUser(old).Data["TutorialId"] = 7;
			oldUserId = server.GetUser(old).UserId;
			code = server.IssueTakeoverCode(old);
		}))
		{
			host.Tap("DeviceChangeButton");
			host.Wait(1.5f);
			host.Type("DeviceChange(Clone)/Input/Input_Code", code.Substring(0, 15));
			host.Tap("DeviceChange(Clone)/Input/Button_OK");
			host.Wait(1.5f);
			Assert.False(Shown("DeviceChange(Clone)/Confirm"));

			host.Type("DeviceChange(Clone)/Input/Input_Code", code);
			host.Tap("DeviceChange(Clone)/Input/Button_OK");
			host.Wait(1.5f);
			Assert.Equal("Old Phone", Label("DeviceChange(Clone)/Confirm/Label_Name"));
			host.Tap("DeviceChange(Clone)/Confirm/Button_Yes");
			host.Wait(1.5f);
			host.Tap("DeviceChange(Clone)/Success/Button_OK");
			host.Wait(1.5f);
			Assert.False(Shown("DeviceChangeButton"));
			// the account moves to this phone (under a new UUID); the old phone's UUID is no longer known
			Assert.Equal(oldUserId, Me(host).UserId);
			Assert.Null(host.Server.GetUser(old));

			host.Tap("GameStartButton");
			host.Wait(5);
			Assert.Equal("Old Phone", Label("MyPage/Label_Name"));
		}
	}

	// J09: MyPage shows the player and runs its arrival pop-ups one after the other, then the badges.
	[Fact]
	public void J09_MyPageArrivalRunsItsPopupsInTurn() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J09Body)); }

	static void J09Body()
	{
		using (GameHost host = Returning((server, me) => me.Data["Name"] = "Hanako"))
		{
			host.Tap("GameStartButton");
			host.Wait(5);
			Assert.Equal("MyPage", Application.loadedLevelName);
			Assert.Equal("https://member.gamesite.example/information", Common.instance.WebView.Url);
			Assert.False(Shown("Campaign(Clone)"));
			host.Tap("Settings(Clone)/Browser/Button_OK");
			host.Wait(3);
			Assert.True(Shown("Campaign(Clone)"));
			Assert.False(Shown("Roulette(Clone)"));
			host.Tap("Campaign(Clone)/TypeStamp(Clone)/Button_OK");
			host.Wait(3);
			Assert.True(Shown("Roulette(Clone)/Main"));
			SpinDailyRoulette(host);
			host.Tap("Roulette(Clone)/Result/Button_OK");
			host.Wait(3);
			host.Tap("GachaDailyReminder(Clone)/Button_OK");
			host.Wait(2);

			Assert.Equal("Hanako", Label("MyPage/Label_Name"));
			Assert.Equal(Me(host).UserId.ToString("N0"), Label("MyPage/Label_Id_MyPage"));
			Assert.Equal("はじまりBP Lv1", Label("MyPage/Label_BpName"));
			Assert.Equal("1", Label("MyPage/Label_Unread"));
			Assert.True(Shown("MyPage/Sprite_NewBingo"));
			Assert.Null(GuiCameraLayerMaskManager.Next);
		}
	}

	// J10: the status bar shows the server's crystals, gold, friend points, level and hearts, and follows a reward.
	[Fact]
	public void J10_TheStatusBarShowsThePlayersValues() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J10Body)); }

	static void J10Body()
	{
		using (GameHost host = Returning((server, me) => {
			me.Data["Crystal"] = 123;
			me.Data["Gold"] = 4567;
			me.Data["FriendPoint"] = 89;
			me.Data["Level"] = 2;
			me.Data["CurrentExp"] = 100;
		}))
		{
			host.Tap("GameStartButton");
			host.Wait(5);
			Assert.Equal("123", Label("STAT_TEXT_CRYSTAL"));
			Assert.Equal("4,567", Label("STAT_TEXT_GOLD"));
			Assert.Equal("89", Label("STAT_TEXT_FRIEND"));
			Assert.Equal("2", Label("STAT_TEXT_LEVEL"));
			Assert.Equal("FULL", Label("STAT_TEXT_HEART"));
			// the login stamp's 500 gold counts up on the bar
			host.Tap("Settings(Clone)/Browser/Button_OK");
			host.Wait(3);
			host.Tap("Campaign(Clone)/TypeStamp(Clone)/Button_OK");
			host.Wait(3);
			Assert.Equal("5,067", Label("STAT_TEXT_GOLD"));
		}
	}

	// J11: with two hearts of five the heart button shows the recovery countdown (and the push switch); a crystal refills them.
	[Fact]
	public void J11_HeartsRefillWithACrystal() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J11Body)); }

	static void J11Body()
	{
		using (GameHost host = Returning((server, me) => {
			me.Data["Life"] = 2;
			me.Data["LifeRecoverAt"] = DateTime.UtcNow.AddHours(9).AddMinutes(60).ToString("yyyy-MM-dd HH:mm:ss");
		}))
		{
			Arrive(host);
			int crystal = Me(host).Int("Crystal");
			host.Tap("STAT_BUTTON_HEART");
			host.Wait(1.5f);
			Assert.Matches(@"^\d\d:\d\d$", Label("HeartTicker/Label_Timer"));
			// the "heart recovered" push is switched off there too
			host.Tap("HeartTicker/Button_No");
			host.Wait(1);
			Assert.False((bool)Me(host).Data["RecoverLifePushFlag"]);
			host.Tap("HeartTicker/Button_Consume");
			host.Wait(1.5f);
			host.Tap("HeartConfirm/Button_OK");
			host.Wait(3);
			Assert.Equal(5, Me(host).Int("Life"));
			Assert.Equal(crystal - 1, Me(host).Int("Crystal"));
			Assert.True(Shown("HeartSuccess"));
			Assert.Equal("FULL", Label("STAT_TEXT_HEART"));
		}
	}

	// J12: the login stamp card shows on arrival and grants the first day's bonus.
	[Fact]
	public void J12_TheLoginStampGrantsTodaysBonus() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J12Body)); }

	static void J12Body()
	{
		using (GameHost host = Returning())
		{
			int gold = Me(host).Int("Gold");
			host.Tap("GameStartButton");
			host.Wait(5);
			host.Tap("Settings(Clone)/Browser/Button_OK");
			host.Wait(3);
			Assert.Equal("3日間ログインボーナス", Label("Campaign(Clone)/TypeStamp(Clone)/BonusZone/Label_Name"));
			Assert.Equal(gold + 500, Me(host).Int("Gold"));
			Assert.Equal(1, (int)Me(host).Own["Campaign"]["1"]["day"]);
		}
	}

	// J13: the daily roulette stops on the slot the server drew and shows its fortune and its bonus by the item's name.
	[Fact]
	public void J13_TheDailyRouletteStopsOnTheServersSlot() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J13Body)); }

	static void J13Body()
	{
		using (GameHost host = Returning((server, me) => server.random = new System.Random(15)))	// the draw: slot 3, an item
		{
			host.Tap("GameStartButton");
			host.Wait(5);
			host.Tap("Settings(Clone)/Browser/Button_OK");
			host.Wait(3);
			host.Tap("Campaign(Clone)/TypeStamp(Clone)/Button_OK");
			host.Wait(3);
			SpinDailyRoulette(host);
			UserRoulette drawn = Common.userData.UserRoulette;
			Assert.Equal(drawn.fortuneMessage, Label("Roulette(Clone)/Result/Label_Message"));
			float angle = GameObject.Find("Roulette(Clone)/Main/Texture_Roulette").transform.localEulerAngles.z;
			Assert.Equal(drawn.rouletteNumberId, Mathf.CeilToInt(angle / 45f));
			Bonus bonus = Bonus.New(Common.userData.UserRouletteBonusList.Single());
			Assert.IsType<ItemBonus>(bonus);
			Assert.StartsWith(bonus.ToString(), Label("Roulette(Clone)/Result/BonusZone/Label_Name"));
		}
	}

	// J14: the heaven roulette on the stage map spins for the friend points its button asks (300), the crystals kept.
	[Fact]
	public void J14_TheHeavenRouletteSpinsForItsFriendPointPrice() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J14Body)); }

	static void J14Body()
	{
		using (GameHost host = Returning((server, me) => me.Data["FriendPoint"] = 300))
		{
			Arrive(host);
			int crystal = Me(host).Int("Crystal");
			host.Tap("GachaButton");	// the Gacha window opens the same wheel, and comes back when it closes
			host.Wait(3);
			host.Tap("GachaButtons/Roulette/Button/Trigger");
			host.Wait(1.5f);
			host.Tap("RouletteAkasa(Clone)/Confirm/Button_Close");
			host.Wait(3);
			host.Tap("Gacha(Clone)/Main/Button_Close");
			host.Wait(1.5f);
			host.Tap("MyPage/Button_Start");
			host.Wait(4);
			host.Tap("RouletteAkasaTrigger");
			host.Wait(1.5f);
			Assert.True(GameObject.Find("RouletteAkasa(Clone)/Confirm/Button_FP").GetComponent<UIButton>().isEnabled);
			host.Tap("RouletteAkasa(Clone)/Confirm/Button_FP");
			host.Wait(12);
			UserHeavenRoulette drawn = Common.userData.UserHeavenRoulette;
			Assert.Equal(drawn.fortuneMessage, Label("RouletteAkasa(Clone)/Result/Label_Message"));
			UserBonus bonus = Common.userData.UserHeavenRouletteBonusList.Single();
			Assert.Equal(0, Me(host).Int("FriendPoint"));
			Assert.Equal(crystal + (bonus.bonusType == (int)Bonus.BonusType.Crystal ? bonus.bonusNum : 0), Me(host).Int("Crystal"));
		}
	}

	// J15: MyPage shows the daily mission's progress and its view tells the mission.
	[Fact]
	public void J15_TheDailyMissionShowsItsProgress() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J15Body)); }

	static void J15Body()
	{
		using (GameHost host = Returning((server, me) => {
			AnotherPhone.Post(server, me.Uuid, "GetUserDailyMission");
			me.Data["UserDailyMission"]["count"] = 4000;
		}))
		{
			Arrive(host);
			UserDailyMission mission = Common.userData.UserDailyMission;
			Assert.Equal("4000/" + mission.num, Label("MyPage/Label_DailyMission"));
			host.Tap("MyPage/Button_DailyMission");
			host.Wait(1.5f);
			Assert.Equal(mission.Content, Label("DailyMissionView(Clone)/Label_Content"));
			host.Tap("DailyMissionView(Clone)/Button_OK");
			host.Wait(1.5f);
			Assert.False(Shown("DailyMissionView(Clone)"));
		}
	}

	// J16: a bingo sheet with its top row done plays the line and pays the line's reward.
	[Fact]
	public void J16_ABingoLinePaysItsReward() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J16Body)); }

	static void J16Body()
	{
		using (GameHost host = Returning((server, me) => me.Own["Bingo"] = new JsonObject {
			["sheet"] = 1, ["progress"] = new JsonObject { ["1"] = 1, ["2"] = 1000, ["3"] = 3 },
			["achieved"] = new JsonArray(), ["seen"] = new JsonArray(1), ["done"] = new JsonArray(),
		}))
		{
			Arrive(host);
			Assert.Equal("1", Label("MyPage/Label_Bingo"));
			int gold = Me(host).Int("Gold");
			host.Tap("MyPage/Button_Bingo");
			host.Wait(6);
			Assert.True(Shown("Bingo(Clone)/BonusPopup"));
			host.Tap("Bingo(Clone)/BonusPopup/Button_Ok");
			host.Wait(3);
			Assert.Equal(gold + 1000, Me(host).Int("Gold"));
			Assert.Contains(1, ((JsonArray)Me(host).Own["Bingo"]["achieved"]).Select(a => (int)a));

			host.Tap("Board/BingoUnfinishMission#1");	// a mission's hint opens in its popup and closes
			host.Tap("Bingo(Clone)/Main/Button_Hint");
			host.Wait(1.5f);
			Assert.NotEqual("", Label("Bingo(Clone)/MissionPopup/Label_Hint"));
			host.Tap("Bingo(Clone)/MissionPopup/Button_Close");
			host.Wait(1.5f);
			Assert.False(Shown("Bingo(Clone)/MissionPopup"));
		}
	}

	// J17: opening the operator's mail hands over its crystals; deleting it empties the inbox.
	[Fact]
	public void J17_AMailIsOpenedAndDeleted() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J17Body)); }

	static void J17Body()
	{
		using (GameHost host = Returning())
		{
			Arrive(host);
			int crystal = Me(host).Int("Crystal");
			host.Tap("MyPage/Button_Inbox");
			host.Wait(1.5f);
			Assert.Equal("ようこそ", Label("MailBox(Clone)/Inbox/ClippingPanel/MailItemUnited/Label_Title"));
			host.Tap("MailBox(Clone)/Inbox/ClippingPanel/MailItemUnited/Button_Open");
			host.Wait(1.5f);
			Assert.Equal(crystal + 5, Me(host).Int("Crystal"));
			Assert.Equal((crystal + 5).ToString(), Label("STAT_TEXT_CRYSTAL"));
			host.Tap("MailBox(Clone)/Mail/Button_Delete");
			host.Wait(1.5f);
			Assert.False(Shown("MailBox(Clone)/Inbox/ClippingPanel/MailItemUnited"));
			Assert.Empty(Me(host).List("UserReceiveBoxList"));
		}
	}

	// J18: another player's friend request, admitted from the friend screen's inbox, puts them on the friend list.
	[Fact]
	public void J18_AFriendRequestIsAdmitted() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J18Body)); }

	static void J18Body()
	{
		string other = Guid.NewGuid().ToString();
		using (GameHost host = Returning((server, me) => {
			AnotherPhone.Post(server, other, "CreateUserData", "name", "Jiro");
			AnotherPhone.Post(server, other, "ApplyFriend", "userId", me.UserId.ToString());
		}))
		{
			Arrive(host);
			host.Tap("MyPage/Button_Social");
			host.Wait(1.5f);
			Assert.Equal("0", Label("Friend(Clone)/Main/Label_Count"));
			host.Tap("Friend(Clone)/Main/Button_Inbox");
			host.Wait(1.5f);
			host.Tap("MailBox(Clone)/Inbox/ClippingPanel/MailItemUnited/Button_Open");
			host.Wait(1.5f);
			Assert.Equal("Jiro", Label("MailBox(Clone)/MailFriend/Label_Name"));
			host.Tap("MailBox(Clone)/MailFriend/Button_Admit");
			host.Wait(1.5f);
			host.Tap("MailBox(Clone)/Inbox/Button_Close");
			host.Wait(1.5f);
			Assert.Equal("1", Label("Friend(Clone)/Main/Label_Count"));
			Assert.Contains(host.Server.GetUser(other).UserId, Me(host).Friends);
		}
	}

	// J19: five successful invites pay the reward tier's BP on arrival; an inviter's code (nine digits; a shorter one is not
	// sent) is refused with its message before stage 5 is cleared, then pays the adoption bonus and sends the inviter a
	// friend request.
	[Fact]
	public void J19_AnInviteCodePaysTheBonusAndBefriends() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J19Body)); }

	static void J19Body()
	{
		string inviter = Guid.NewGuid().ToString(), code = null;
		using (GameHost host = Returning((server, me) => {
			AnotherPhone.Post(server, inviter, "CreateUserData", "name", "Saburo");
			code = (string)AnotherPhone.Post(server, inviter, "PublishInviteCode")["InviteCode"];
			me.Data["InviteSuccessCount"] = 5;
		}))
		{
			host.Tap("GameStartButton");
			host.Wait(5);
			host.Tap("Settings(Clone)/Browser/Button_OK");
			host.Wait(3);
			host.Tap("Campaign(Clone)/TypeStamp(Clone)/Button_OK");
			host.Wait(3);
			SpinDailyRoulette(host);
			host.Tap("Roulette(Clone)/Result/Button_OK");
			host.Wait(3);
			// five invited: the reward tier's BP is collected on arrival
			host.Tap("Ponzi(Clone)/InviteBonus/Button_Collect");
			host.Wait(3);
			Assert.Equal("招待BP", Label("Result_Unlock/Label_Name"));
			host.Tap("Result_Unlock/Button_OK");
			host.Wait(3);
			Assert.Contains(Me(host).List("UserBpList"), bp => (int)bp["bpSetId"] == 2007);
			if (Shown("GachaDailyReminder(Clone)")) host.Tap("GachaDailyReminder(Clone)/Button_OK");
			host.Wait(2);
			int crystal = Me(host).Int("Crystal");
			host.Tap("MyPage/Button_Invite");
			host.Wait(1.5f);
			host.Tap("Ponzi(Clone)/Invite/Button_Code");
			host.Wait(1.5f);
			host.Type("Ponzi(Clone)/Code/Input_Code", code.Substring(1));
			host.Tap("Ponzi(Clone)/Code/Button_OK");
			host.Wait(1.5f);
			Assert.False(Shown("Ponzi(Clone)/AdoptionBonus"));

			host.Type("Ponzi(Clone)/Code/Input_Code", code);
			host.Tap("Ponzi(Clone)/Code/Button_OK");
			host.Wait(1.5f);
			Assert.Equal("もう少しプレイしてください", Label("ErrorDialogBox(Clone)/Label_Title"));
			host.Tap("ErrorDialogBox(Clone)/Button_OK");
			host.Wait(1);
			Me(host).List("UserStageList").Add(new JsonObject { ["stageId"] = 4, ["score"] = 1000, ["star"] = 1, ["clearCount"] = 1 });	// stage 5 on the map
			host.Tap("Ponzi(Clone)/Code/Button_OK");
			host.Wait(1.5f);
			Assert.Equal(crystal + 5, Me(host).Int("Crystal"));
			host.Tap("Ponzi(Clone)/AdoptionBonus/Button_OK");
			host.Wait(1.5f);
			Assert.Equal("Saburo", Label("Ponzi(Clone)/Bond/Label_Name"));
			host.Tap("Ponzi(Clone)/Bond/Button_OK");
			host.Wait(1.5f);
			Assert.Equal("Saburo", Label("Friend(Clone)/Applied/Label_Name"));
			Assert.Equal(1, host.Server.GetUser(inviter).Int("InviteSuccessCount"));
		}
	}

	// J20: Settings opens a legal page in the web view, help in the browser, and leads back to the title.
	[Fact]
	public void J20_SettingsOpensPagesAndLeadsToTheTitle() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J20Body)); }

	static void J20Body()
	{
		using (GameHost host = Returning())
		{
			Arrive(host);
			OpenSettings(host, "Settings(Clone)/Main/ClippingPanel/Button_Privacy");
			Assert.Equal("https://member.gamesite.example/privacy", Common.instance.WebView.Url);
			host.Tap("Settings(Clone)/Browser/Button_OK");
			host.Wait(1.5f);
			Assert.Null(Common.instance.WebView.Url);
			host.Tap("Settings(Clone)/Main/ClippingPanel/Button_Help");
			Assert.Equal("https://member.example/?cat=4", EngineHost.LastOpenedUrl);
			host.Tap("Settings(Clone)/Main/ClippingPanel/Button_Title");
			host.Wait(3);
			Assert.Equal("Title", Application.loadedLevelName);
		}
	}

	// J21: an empty name cannot be sent, an NG word is refused by the server, a good name is confirmed and shown on MyPage.
	[Fact]
	public void J21_ANameIsCheckedThenSaved() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J21Body)); }

	static void J21Body()
	{
		using (GameHost host = Returning())
		{
			Arrive(host);
			OpenSettings(host, "Settings(Clone)/Main/ClippingPanel/Button_UserInfo");
			host.Tap("Settings(Clone)/UserInfo/Button_Username");
			host.Wait(1.5f);
			Assert.False(GameObject.Find("Settings(Clone)/UsernameInput/Button_OK").GetComponent<UIButton>().isEnabled);

			host.Type("Settings(Clone)/UsernameInput/Input_Username", "ばかやろう");
			host.Tap("Settings(Clone)/UsernameInput/Button_OK");
			host.Wait(1.5f);
			Assert.True(Shown("ErrorDialogBox(Clone)"));
			host.Tap("ErrorDialogBox(Clone)/Button_OK");
			host.Wait(1);
			Assert.False(Shown("Settings(Clone)/UsernameConfirm"));

			host.Type("Settings(Clone)/UsernameInput/Input_Username", "Taro");
			host.Tap("Settings(Clone)/UsernameInput/Button_OK");
			host.Wait(1.5f);
			Assert.Equal("Taro", Label("Settings(Clone)/UsernameConfirm/Label_Username"));
			host.Tap("Settings(Clone)/UsernameConfirm/Button_Yes");
			host.Wait(1.5f);
			Assert.Equal("Taro", Me(host).Str("Name"));
			Assert.Equal("Taro", Label("MyPage/Label_Name"));
		}
	}

	// J22: the age chosen in Settings is registered with the server.
	[Fact]
	public void J22_TheAgeIsRegistered() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J22Body)); }

	static void J22Body()
	{
		using (GameHost host = Returning())
		{
			Arrive(host);
			OpenSettings(host, "Settings(Clone)/Main/ClippingPanel/Button_UserInfo");
			host.Tap("Settings(Clone)/UserInfo/Button_Age");
			host.Wait(1.5f);
			host.Tap("PurchasePanel/AgeSet/Button_Teen");
			host.Wait(1.5f);
			Assert.Equal((int)MasterDataDefineLabel.UserAgeType.YOUNG, Me(host).Int("AgeType"));
			Assert.False(Shown("PurchasePanel/AgeSet"));
		}
	}

	// J23: the device-transfer code is issued once and shown in groups of four; opened again, the same code is shown.
	[Fact]
	public void J23_ATransferCodeIsIssuedAndShown() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J23Body)); }

	static void J23Body()
	{
		using (GameHost host = Returning())
		{
			Arrive(host);
			OpenSettings(host, "Settings(Clone)/Main/ClippingPanel/Button_UserInfo");
			host.Tap("Settings(Clone)/UserInfo/Button_Inherit");
			host.Wait(1.5f);
			host.Tap("Settings(Clone)/InheritWarning/Button_Next");
			host.Wait(1.5f);
			string code = Me(host).Str("DeviceChangeCode");
			Assert.Equal(16, code.Length);
			Assert.Equal(string.Join(" ", Enumerable.Range(0, 4).Select(i => code.Substring(i * 4, 4))), Label("Settings(Clone)/Inherit/Label_Code"));
			host.Tap("Settings(Clone)/Inherit/Button_OK");
			host.Wait(1.5f);
			host.Tap("Settings(Clone)/UserInfo/Button_Inherit");
			host.Wait(1.5f);
			Assert.False(Shown("Settings(Clone)/InheritWarning"));
			Assert.Equal(code, Me(host).Str("DeviceChangeCode"));
		}
	}

	// J24: a wrong item code is refused with a dialog; the campaign's code grants its items, named as they are.
	[Fact]
	public void J24_AnItemCodeGrantsItsBonus() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J24Body)); }

	static void J24Body()
	{
		using (GameHost host = Returning())
		{
			Arrive(host);
			Func<int> candies = () => (int)Me(host).List("UserItemList").Single(i => (int)i["itemId"] == 201)["num"];
			int before = candies();
			OpenSettings(host, "Settings(Clone)/Main/ClippingPanel/Button_Itemcode");
			host.Tap("Settings(Clone)/ItemCode/ClippingPanel/MenuItem/Button");
			host.Wait(1.5f);
			host.Type("Settings(Clone)/ItemCodeInput/Input_Code", "WINTER2099");
			host.Tap("Settings(Clone)/ItemCodeInput/Button_OK");
			host.Wait(1.5f);
			Assert.Equal("アイテムコード認証失敗", Label("ErrorDialogBox(Clone)/Label_Title"));
			host.Tap("ErrorDialogBox(Clone)/Button_OK");
			host.Wait(1);

			host.Type("Settings(Clone)/ItemCodeInput/Input_Code", "summer2099");
			host.Tap("Settings(Clone)/ItemCodeInput/Button_OK");
			host.Wait(2);
			Assert.Equal("記念キャンペーン", Label("Settings(Clone)/ItemCodeSuccess/Label_Name"));
			Assert.StartsWith(Common.masterData.GetDataItem(201).name, Label("Settings(Clone)/ItemCodeSuccess/Label_Content"));
			Assert.Equal(before + 3, candies());
		}
	}

	// J25: the pause menu turns the music and the sound effects off, and the setting is saved.
	[Fact]
	public void J25_SoundIsTurnedOffAndKept() { Isolated.Run(typeof(TitleMyPageJobTests), nameof(J25Body)); }

	static void J25Body()
	{
		using (GameHost host = Returning())
		{
			Arrive(host);
			host.Tap("MyPage/Button_Start");
			host.Wait(4);
			host.Tap("PauseMenu/button01");
			host.Wait(1);
			host.Tap("PauseMenu/menubase/ButtonBGM");
			host.Tap("PauseMenu/menubase/ButtonSE");
			host.Wait(1);
			SoundManager sound = UnityEngine.Object.FindObjectOfType<SoundManager>();
			Assert.Equal(0f, sound.volume.BGM);
			Assert.Equal(0f, sound.volume.Voice);
			Assert.True(Shown("PauseMenu/menubase/BGMOff"));
			Assert.True(Shown("PauseMenu/menubase/SEOff"));
			AppData saved = Prefs.Load<AppData>("app_data");
			Assert.Equal(0, saved.PlayBGM);
			Assert.Equal(0, saved.PlaySE);
		}
	}
}
