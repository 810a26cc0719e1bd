using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of characters (BP), shop and gacha (J26-J36), each run from the start as a player
/// reaches it: MyPage buttons, the status bar, the gacha windows and the Gacha scene.
/// </summary>
public class BpShopGachaJobTests
{
	// A returning player past the tutorials (the formation tutorial done) with these BPs: (set,
	// count, level, skill level); the phone keeps the account (its UUID in the PlayerPrefs).
	// friend: a friend's account with that leader BP set is made too; stars: (stage, best stars).
	static GameHost Boot(int crystal, int[][] bps, int friendBp = 0, params int[] stars)
	{
		return new GameHost(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"), false, server => {
			server.NewUser["TutorialId"] = 7;
			server.NewUser["TutorialFlag"] = 1;
			server.NewUser["Crystal"] = crystal;
			JsonArray list = new JsonArray();
			foreach (int[] bp in bps)
				list.Add(new JsonObject { ["bpSetId"] = bp[0], ["count"] = bp[1], ["useFlag"] = list.Count == 0 ? 1 : 0, ["level"] = bp[2], ["exp"] = 0, ["skillLevel"] = bp[3], ["getBpAt"] = "" });
			server.NewUser["UserBpList"] = list;
			JsonArray stages = new JsonArray();
			for (int i = 0; i < stars.Length; i += 2)
				stages.Add(new JsonObject { ["stageId"] = stars[i], ["score"] = 1000, ["star"] = stars[i + 1], ["clearCount"] = 1 });
			server.NewUser["UserStageList"] = stages;
			string uuid = Guid.NewGuid().ToString();
			AnotherPhone.Post(server, uuid, "CreateUserData");
			// the daily roulette was spun today (its prize would change the balances), and the draws are seeded
			server.GetUser(uuid).Own["RouletteDate"] = DateTime.UtcNow.AddHours(9).ToString("yyyy-MM-dd");
			server.random = new System.Random(1);
			if (friendBp != 0)
			{
				AnotherPhone.Post(server, "friend", "CreateUserData");
				GameServer.UserState me = server.GetUser(uuid), friend = server.GetUser("friend");
				me.Friends.Add(friend.UserId);
				friend.Friends.Add(me.UserId);
				friend.List("UserBpList")[0]["bpSetId"] = friendBp;
			}
			AppData appData = new AppData();
			appData.Initialize();
			appData.UUID = uuid;
			Prefs.Save<AppData>("app_data", appData);
			PlayerPrefs.Save();
		});
	}

	// Game Start on the title, then the arrival pop-ups of MyPage are closed as a player closes them
	// (the daily gacha reminder is left open when keepReminder).
	static void ToMyPage(GameHost host, bool keepReminder = false)
	{
		host.Wait(3);
		host.Tap("GameStartButton");
		host.Wait(8);
		string[] closers = { "Settings(Clone)/Browser/Button_OK", "TypeStamp(Clone)/Button_OK", "Roulette(Clone)/Main/Button_Switch",
			"Roulette(Clone)/Result/Button_OK", keepReminder ? "-" : "GachaDailyReminder(Clone)/Button_OK" };
		for (string open; (open = closers.FirstOrDefault(c => GameObject.Find(c) != null)) != null; )
		{
			host.Tap(open);
			host.Wait(8);
		}
	}

	static GameServer.UserState User(GameHost host) { return host.Server.GetUser(Common.instance.appData.UUID); }

	static string Label(string path) { return GameHost.Find(path).GetComponent<UILabel>().text; }

	static JsonObject Bp(GameServer.UserState user, int bpSetId)
	{
		return user.List("UserBpList").Cast<JsonObject>().Single(b => (int)b["bpSetId"] == bpSetId);
	}

	// J26: sorted by rarity (highest first) the list reads 2003, 2002, 2001 after the empty entry;
	// the player puts 2003 in Sub1 and 2002 in Sub2 and submits: the server keeps the team and
	// slot 1 of the attack row adds the three rank-1 attacks.
	[Fact]
	public void J26_Formation() { Isolated.Run(typeof(BpShopGachaJobTests), nameof(J26Body)); }

	static void J26Body()
	{
		using (GameHost host = Boot(0, new[] { new[] { 2001, 1, 1, 0 }, new[] { 2002, 1, 1, 0 }, new[] { 2003, 1, 1, 0 } }))
		{
			ToMyPage(host);
			host.Tap("Button_BP");
			host.Wait(1.5f);
			host.Tap("BpSelect(Clone)/Main/Button_Sort");
			host.Wait(1.5f);
			host.Tap("SortMenu/Button_RarityHigher");
			host.Wait(1.5f);
			Assert.Equal((int)UserBpComparer.SortType.RarityHigher, Common.instance.appData.BpSortType);
			Assert.Equal(new[] { "1", "1", "1" }, Enumerable.Range(2, 3).Select(i => Label("ClippingPanel/BpItem#" + i + "/Label_Level")));

			host.Tap("Startup/Sub1");
			host.Tap("ClippingPanel/BpItem#2");
			host.Tap("Startup/Sub2");
			host.Tap("ClippingPanel/BpItem#3");
			Assert.Equal("30", Label("DisplaySlots/1/Label_Attack"));	// 10 + 12 + 8
			host.Tap("Button_Submit");
			host.Wait(2);

			GameServer.UserState user = User(host);
			Assert.Equal(new[] { 1, 3, 2 }, new[] { 2001, 2002, 2003 }.Select(id => (int)Bp(user, id)["useFlag"]));
			Assert.Equal(2003, UserBp.Sub1.bpSetId);
			Assert.Equal(2002, UserBp.Sub2.bpSetId);
			Assert.Null(GameObject.Find("BpSelect(Clone)/Main"));
		}
	}

	static readonly int[][] threeBps = { new[] { 2001, 1, 1, 0 }, new[] { 2002, 1, 1, 1 }, new[] { 2003, 1, 1, 1 } };

	// J27: the detail of a BP chosen in the formation list; previous/next step through the list in
	// its order (fewest shots of all ranks first: 2001, 2002, 2003) and wrap past the empty entry;
	// a friend's BP
	// opens from the friend list, without the steps.
	[Fact]
	public void J27_BpDetail() { Isolated.Run(typeof(BpShopGachaJobTests), nameof(J27Body)); }

	static void J27Body()
	{
		using (GameHost host = Boot(0, threeBps, 2002))
		{
			ToMyPage(host);
			host.Tap("Button_BP");
			host.Wait(1.5f);
			host.Tap("ClippingPanel/BpItem#3");
			host.Tap("BpSelect(Clone)/Main/Button_Detail");
			host.Wait(1.5f);
			string name = "BpView(Clone)/Main/Profile/Label_Name";
			Assert.Equal("ホーミングBP", Label(name));
			Assert.Equal("8", Label("SkillPieces/SkillPiece#1/Label_Attack"));
			string[] steps = { "Button_Next", "Button_Next", "Button_Next", "Button_Prev" };
			string[] names = { "つらぬきBP", "はじまりBP", "ホーミングBP", "はじまりBP" };
			for (int i = 0; i < steps.Length; i++)
			{
				host.Tap("BpView(Clone)/Main/" + steps[i]);
				host.Wait(0.5f);
				Assert.Equal(names[i], Label(name));
			}
			host.Tap("BpView(Clone)/Main/Button_Close");
			host.Wait(1.5f);
			host.Tap("BpSelect(Clone)/Main/Button_Close");
			host.Wait(1.5f);

			host.Tap("Button_Social");
			host.Wait(1.5f);
			host.Tap("ClippingPanel/FriendItem");
			host.Wait(1.5f);
			Assert.Equal("ホーミングBP", Label(name));
			Assert.Null(GameObject.Find("BpView(Clone)/Main/Button_Next"));
		}
	}

	// J32: the crystal list after the age is set; the store stand-in answers "not paid" and the game
	// shows its cancel message with no crystal added; once paid, the crystals arrive.
	[Fact]
	public void J32_BuyCrystals() { Isolated.Run(typeof(BpShopGachaJobTests), nameof(J32Body)); }

	static void J32Body()
	{
		using (GameHost host = Boot(0, threeBps))
		{
			ToMyPage(host);
			host.Tap("STAT_BUTTON_CRYSTAL");
			host.Wait(1.5f);
			host.Tap("AgeSet/Button_Adult");
			host.Wait(2);
			Assert.Equal("クリスタル10個", Label("CrystalPurchaseItemNormal/Label_Name"));
			host.Tap("CrystalPurchaseItemNormal/Button_Purchase");
			host.Wait(3);
			Assert.Equal("クリステの購入をキャンセルしました。", Label("ErrorDialogBox(Clone)/Label_Message"));
			Assert.Equal(0, User(host).Int("Crystal"));
			host.Tap("ErrorDialogBox(Clone)/Button_OK");
			host.Wait(2);

			GooglePlayBilling.Paid = true;
			host.Tap("CrystalPurchaseItemNormal/Button_Purchase");
			host.Wait(3);
			Assert.Equal(10, User(host).Int("Crystal"));
			Assert.Equal(10, Common.userData.Crystal);
			Assert.NotNull(GameObject.Find("PurchasePanel/CrystalSuccess"));
		}
	}

	// J33: a gold pack bought with crystals from the gold button of the status bar.
	[Fact]
	public void J33_BuyGold() { Isolated.Run(typeof(BpShopGachaJobTests), nameof(J33Body)); }

	static void J33Body()
	{
		using (GameHost host = Boot(5, threeBps))
		{
			ToMyPage(host);
			int gold = User(host).Int("Gold");
			host.Tap("STAT_BUTTON_GOLD");
			host.Wait(1.5f);
			host.Tap("GoldPurchaseItem#1/Button_Purchase");
			host.Wait(1.5f);
			host.Tap("GoldConfirm/Button_OK");
			host.Wait(3);
			Assert.Equal(gold + 1000, User(host).Int("Gold"));
			Assert.Equal(0, User(host).Int("Crystal"));
			Assert.Equal((gold + 1000).ToString("N0"), Label("STAT_TEXT_GOLD"));
			Assert.NotNull(GameObject.Find("PurchasePanel/GoldSuccess"));
		}
	}

	// J34: three of a consumable item for gold (quantity from the drop-down), then the durable
	// item 303 for friend points: the heart cap becomes 8 and the item reads as bought.
	[Fact]
	public void J34_ItemShop() { Isolated.Run(typeof(BpShopGachaJobTests), nameof(J34Body)); }

	static void J34Body()
	{
		using (GameHost host = Boot(0, threeBps))
		{
			ToMyPage(host);
			GameServer.UserState user = User(host);
			int gold = user.Int("Gold");
			user.Data["FriendPoint"] = 150;
			Common.userData.FriendPoint = 150;
			host.Tap("Button_Shop");
			host.Wait(1.5f);
			Assert.Equal("2倍キャンディ", Label("ClippingPanel/ConsumableItem#1/Label_Name"));
			host.Tap("ConsumableItem#1/Button_Purchase");
			host.Wait(1.5f);
			host.Tap("ItemDetail/PopupList");
			host.Tap("Drop-down List/3");
			host.Tap("ItemDetail/Button_Purchase");
			host.Wait(3);
			Assert.Equal(gold - 900, user.Int("Gold"));
			Assert.Equal(4, Common.userData.UserItemList.Find(i => i.itemId == 201).num);
			host.Tap("ItemSuccess/Button_OK");
			host.Wait(1.5f);

			host.Tap("Tab_Durable");
			host.Wait(0.5f);
			host.Tap("ConsumableItem#1/Button_Purchase");
			host.Wait(1.5f);
			host.Tap("ItemDetail/Button_Purchase");
			host.Wait(4);
			Assert.Equal(50, user.Int("FriendPoint"));
			Assert.Equal(8, user.Int("LifeMax"));
			Assert.Equal(8, Common.userData.LifeMax);
			Assert.Equal("50", Label("STAT_TEXT_FRIEND"));
			Assert.Equal(8, GameObject.Find("SCN_StatusL2/Hearts").transform.childCount);
			Assert.Equal("AlreadyBought", Label("ClippingPanel/ConsumableItem#1/Label_Purchase"));
		}
	}

	// Gacha from the daily reminder (crystals >= 10): the banner of the crystal draw, its purchase panel.
	static void ToGachaPurchase(GameHost host)
	{
		ToMyPage(host, true);
		host.Tap("GachaDailyReminder(Clone)/Texture_Eyecatch");
		host.Wait(3);
		host.Tap("GachaBannerWithLabel/Button");
		host.Wait(2);
	}

	// J35: the odds by rarity (share of the lineup's ratios, highest grade first) and the full list;
	// ten draws cost more than the crystals held and lead to the crystal shop; one draw is bought
	// and the Gacha scene follows.
	[Fact]
	public void J35_Gacha() { Isolated.Run(typeof(BpShopGachaJobTests), nameof(J35Body)); }

	static void J35Body()
	{
		using (GameHost host = Boot(10, threeBps))
		{
			ToGachaPurchase(host);
			host.Tap("Button_BPList/Trigger");
			host.Wait(2);
			Assert.Equal("15.0%\n35.0%\n50.0%", Label("BPList/Summary/Label_Ratio"));
			Assert.Equal("BPGrade3\nBPGrade2\nBPGrade1", Label("BPList/Summary/Label_Rarity"));
			Assert.Equal("つらぬきBP\nホーミングBP\nはじまりBP", Label("BPList/Panel_BPList/Label_Name"));
			host.Tap("BPList/Button_Close");
			host.Wait(1.5f);

			host.Tap("Button_Ten/Trigger");
			host.Wait(2);
			Assert.NotNull(GameObject.Find("PurchasePanel/AgeSet"));
			Assert.Equal(10, User(host).Int("Crystal"));
			host.Tap("AgeSet/Button_Adult");
			host.Wait(2);
			Assert.NotNull(GameObject.Find("PurchasePanel/CrystalList"));
			host.Tap("CrystalList/Button_Close");
			host.Wait(1.5f);

			host.Tap("Button_One/Trigger");
			host.Wait(3);
			Assert.Equal("Gacha", Application.loadedLevelName);
			Assert.Equal(5, User(host).Int("Crystal"));
			Assert.Single(Common.userData.UserGachaResultList);
		}
	}

	// Taps through the reveal of every drawn BP (and its cut-ins) up to the retry window.
	static void Reveal(GameHost host)
	{
		host.TapAt(320, 568);
		host.Wait(0.5f);
		host.TapAt(320, 568);
		host.Wait(2);
		for (int i = 0; i < 30 && GameObject.Find("retry_window") == null; i++)
		{
			string next = new[] { "Result_Unlock/Button_OK", "Result_SkillLevelUp/Button_OK", "obake_window/Button_Next" }.FirstOrDefault(p => GameObject.Find(p) != null);
			if (next != null) host.Tap(next);
			host.Wait(1);
		}
	}

	// J36 with J28's BP path: every BP of the lineup is owned once (rank 1), so any draw makes a
	// second copy: the rank-2 unlock cut-in, then the skill-level-up cut-in where the set has a
	// skill. Draw again (the last 5 crystals), then back to MyPage with the purchase panel restored.
	[Fact]
	public void J36_DrawScene() { Isolated.Run(typeof(BpShopGachaJobTests), nameof(J36Body)); }

	static void J36Body()
	{
		using (GameHost host = Boot(10, threeBps))
		{
			ToGachaPurchase(host);
			host.Tap("Button_One/Trigger");
			host.Wait(3);
			host.TapAt(320, 568);
			host.Wait(0.5f);
			host.TapAt(320, 568);
			host.Wait(2);
			UserGachaResult drawn = Common.userData.UserGachaResultList[0];
			DataBpSet set = Common.masterData.GetDataBpSet(drawn.bpSetId);
			Assert.Equal(set.name, Label("AnimeBp_1/obake_window/Label_Name"));
			host.Tap("AnimeBp_1/obake_window/Button_Next");
			host.Wait(1);
			Assert.Equal(set.name, Label("Result_Unlock/Label_Name"));
			Assert.Equal("GetText", GameObject.Find("Result_Unlock/Sprite_Title").GetComponent<UISprite>().spriteName);
			host.Tap("Result_Unlock/Button_OK");
			host.Wait(1);
			if (set.skillId != 0)
			{
				Assert.Equal("2", Label("Result_SkillLevelUp/Label_SkillLevel"));
				host.Tap("Result_SkillLevelUp/Button_OK");
				host.Wait(1);
			}
			UserBp owned = Common.userData.UserBpList.Find(b => b.bpSetId == drawn.bpSetId);
			Assert.Equal(2, owned.count);
			Assert.Equal(2, owned.rank);
			Assert.Equal(2, (int)Bp(User(host), drawn.bpSetId)["count"]);
			host.Wait(2);
			Assert.Equal("5個\n5個", Label("retry_window/Label_cryste_price2"));

			host.Tap("retry_window/Button_Retry");
			host.Wait(4);
			Assert.Equal(0, User(host).Int("Crystal"));
			Reveal(host);
			host.Tap("retry_window/Button_Return");
			host.Wait(4);
			Assert.Equal("MyPage", Application.loadedLevelName);
			Assert.NotNull(GameObject.Find("Gacha(Clone)/Purchase"));
		}
	}

	// J30: the headquarters from MyPage: the upgrade spends the level's price in gold and the window
	// shows the new level with the next one's effects.
	[Fact]
	public void J30_Headquarters() { Isolated.Run(typeof(BpShopGachaJobTests), nameof(J30Body)); }

	static void J30Body()
	{
		using (GameHost host = Boot(0, threeBps))
		{
			ToMyPage(host);
			GameServer.UserState user = User(host);
			int gold = user.Int("Gold");
			host.Tap("Button_Headquarter");
			host.Wait(1.5f);
			Assert.Equal("1,000", Label("HeadQuarterFullpack(Clone)/Main/Label_Price"));
			host.Tap("HeadQuarterFullpack(Clone)/Main/Button_Upgrade");
			host.Wait(3);
			Assert.Equal(2, user.Int("BaseLevel"));
			Assert.Equal(gold - 1000, user.Int("Gold"));
			Assert.Equal("2", Label("HeadQuarterFullpack(Clone)/Success/Label_Level"));
			host.Tap("HeadQuarterFullpack(Clone)/Success/Button_OK");
			host.Wait(1.5f);
			Assert.Equal("2", Label("HeadQuarterFullpack(Clone)/Main/Label_Level"));
			Assert.Equal("3", Label("HeadQuarterFullpack(Clone)/Main/Next/Label_Level"));
			Assert.Equal("3,000", Label("HeadQuarterFullpack(Clone)/Main/Label_Price"));
		}
	}

	// J31 (the list): from the headquarters, each area shows the stars collected of its total
	// (three a stage), counted from the player's best stars.
	[Fact]
	public void J31_AreaCompletionList() { Isolated.Run(typeof(BpShopGachaJobTests), nameof(J31Body)); }

	static void J31Body()
	{
		using (GameHost host = Boot(0, threeBps, 0, 3, 3, 4, 2))
		{
			ToMyPage(host);
			host.Tap("Button_Headquarter");
			host.Wait(1.5f);
			host.Tap("HeadQuarterFullpack(Clone)/Main/Button_RatingBonus");
			host.Wait(1.5f);
			Assert.Equal("はじまりの町", Label("AreaList/ClippingPanel/AreaItem#2/Label_Name"));
			Assert.Equal("5", Label("AreaList/ClippingPanel/AreaItem#2/Label_Got"));
			Assert.Equal("18", Label("AreaList/ClippingPanel/AreaItem#2/Label_Total"));
		}
	}
}
