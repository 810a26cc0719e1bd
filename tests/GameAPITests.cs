using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// GameAPI's requests through the server stand-in on loopback, one test per feature group of
/// requests: through the first-commit caller where it is in the build (Title, StartStage,
/// DeviceChange), else the request as its caller makes it (start, wait while IsLoading, PopResultCode),
/// checking what the caller reads afterwards.
/// </summary>
public class GameAPITests
{
	static string NewPrefs() { return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"); }

	// The callers' pattern. An error dialog that NetManager opens holds the request until OK is tapped; its text is kept.
	static string dialog;
	static GameAPIResult.ResultCode Call(GameHost host, Func<GameAPI, int> request)
	{
		GameAPI api = Common.instance.gameAPI;
		int id = request(api);
		for (int i = 0; api.IsLoading && i < 600; i++) {
			host.Wait(1f / 60);
			GameObject box = GameObject.Find("ErrorDialogBox(Clone)");
			if (box != null) {
				dialog = box.transform.Find("Label_Title").GetComponent<UILabel>().text;
				host.Tap("Button_OK");
			}
		}
		Assert.False(api.IsLoading);
		return api.PopResultCode(id);
	}

	static GameAPIResult.ResultCode Ok = GameAPIResult.ResultCode.SUCCESS;

	// names are checked (NG words refused), a takeover code is issued; on a second phone (a fresh start of the
	// app with its own PlayerPrefs, the same server state) DeviceChange takes the account over.
	[Fact]
	public void AccountNameAndTakeoverToAnotherPhone()
	{
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(dir);
		System.Environment.SetEnvironmentVariable("GAMEAPITESTS_DIR", dir);
		Isolated.Run(typeof(GameAPITests), nameof(FirstPhoneBody));
		Isolated.Run(typeof(GameAPITests), nameof(SecondPhoneBody));
	}
	static void FirstPhoneBody()
	{
		string dir = System.Environment.GetEnvironmentVariable("GAMEAPITESTS_DIR");
		using (GameHost host = new GameHost(Path.Combine(dir, "a.json"), true)) {
			host.Wait(3);
			Assert.Equal(GameAPIResult.ResultCode.ENTERNAME_INVALID_NGWORD, Call(host, a => a.CheckUserName("ばかもの")));
			Assert.Equal(GameAPIResult.ResultCode.USER_NAME_NG_WORD, Call(host, a => a.UpdateUserName("ばか")));
			Assert.Equal(Ok, Call(host, a => a.UpdateUserName("たろう")));
			Assert.Equal(Ok, Call(host, a => a.ClearStage(26, 99999, 0, null, null)));
			Assert.Equal(Ok, Call(host, a => a.PublishTakeoverCode()));
			Assert.Equal(16, Common.userData.DeviceChangeCode.Length);
			Assert.True(TimeZone.IsValidTill(Common.userData.DeviceChangeCodeLimitAt));
			File.WriteAllLines(Path.Combine(dir, "handoff.txt"), new[] { Common.userData.DeviceChangeCode, Common.instance.appData.UUID });
		}
	}
	static void SecondPhoneBody()
	{
		string dir = System.Environment.GetEnvironmentVariable("GAMEAPITESTS_DIR");
		string[] handoff = File.ReadAllLines(Path.Combine(dir, "handoff.txt"));
		using (GameHost host = new GameHost(Path.Combine(dir, "b.json"), true)) {
			host.Wait(3);
			host.Tap("DeviceChangeButton");
			host.Wait(2);
			GameObject.Find("DeviceChange(Clone)/Input/Input_Code").GetComponent<UIInput>().value = handoff[0];
			host.Tap("DeviceChange(Clone)/Input/Button_OK");
			host.Wait(2);
			Assert.Equal("たろう", GameObject.Find("DeviceChange(Clone)/Confirm/Label_Name").GetComponent<UILabel>().text);
			// Confirm is not under Input, which still holds the input mask (GuiCameraLayerMaskManager accepts only the
			// target's children), so Yes is pressed through its onClick
			EventDelegate.Execute(GameObject.Find("DeviceChange(Clone)/Confirm/Button_Yes").GetComponent<UIButton>().onClick);
			host.Wait(2);
			Assert.NotNull(GameObject.Find("DeviceChange(Clone)/Success"));
			Assert.NotEqual(handoff[1], Common.instance.appData.UUID);
			Assert.Equal("1", Common.userData.UserID);
			Assert.Equal("たろう", Common.userData.Name);
			Assert.True(Common.instance.appData.NationalMapUnLocked);
			Assert.Equal("1", host.Server.GetUser(Common.instance.appData.UUID).Data["UserID"].ToString());
		}
	}

	// StartStage spends a heart and picks a helper; ClearStage updates the UserStage the result screen holds,
	// the gold, the BPs that grew and the crystals; an item is used; the ranking (StageRank) has the player's own row.
	[Fact]
	public void StartAndClearAStage() { Isolated.Run(typeof(GameAPITests), nameof(StartAndClearAStageBody)); }
	static void StartAndClearAStageBody()
	{
		using (GameHost host = new GameHost(NewPrefs())) {
			host.Wait(3);
			int life = Common.userData.Life, gold = Common.userData.Gold, leaderExp = UserBp.Leader.exp;
			bool? eventFlag = null;
			StartStage.Open(8, e => eventFlag = e, null);
			host.Wait(1);
			Assert.Equal(false, eventFlag);
			Assert.Equal(8, Common.gameConfig.StageId);
			Assert.Equal(life - 1, Common.userData.Life);
			Assert.NotNull(Common.userData.UserHelp.leaderBp.data);

			// as ResultInfo: the new record is added to UserStageList first, then sent with a Yes/No dialog type
			UserStage held = new UserStage { stageId = 8, score = 99999, star = 3, clearCount = 1, isClear = true };
			Common.userData.UserStageList.Add(held);
			UserBp[] grown = null;
			int[] crystals = null;
			int crystal = Common.userData.Crystal;
			int id = Common.instance.gameAPI.ClearStage(8, 99999, 120, g => grown = g, c => crystals = c);
			NetManager.Instance.SetErrorDialogType(id, ErrorDialogBox.Type.YesNo);
			while (Common.instance.gameAPI.IsLoading) host.Wait(1f / 60);
			ErrorDialogBox.Select select;
			Assert.Equal(Ok, Common.instance.gameAPI.PopResultCode(id, out select));
			Assert.Equal(ErrorDialogBox.Select.None, select);
			Assert.Equal(50, held.getGold);                                  // the clear bonus: the stage's exp
			Assert.True(held.isLevelUp);
			Assert.Equal(gold + 120 + 50, Common.userData.Gold);
			Assert.Equal(new[] { crystal + 1, crystal + 2 }, crystals);       // three stars, then the level-up
			Assert.Equal(2, Common.userData.Level);
			Assert.True(grown[0].exp > leaderExp && grown[1] == null && grown[2] == null);
			Assert.Equal(leaderExp, UserBp.Leader.exp);                       // the EXP window takes the grown BP in (J29)

			Assert.Equal(Ok, Call(host, a => a.UseItem(201)));
			Assert.Equal(0, Common.userData.UserItemList.Find(i => i.itemId == 201).num);
			StageRank rank = new GameObject("Lower").AddComponent<StageRank>();
			rank.Setup(8);
			host.Wait(1);
			Assert.False(rank.Busy);
			UserStage own = Common.userData.FriendStageList.Single();
			Assert.True(own.isOwn && own.score == 99999 && own.userId == int.Parse(Common.userData.UserID));
			Assert.Equal("99,999", rank.transform.Find("Selfie/Label_Score").GetComponent<UILabel>().text);

			StartStage.Open(1001, e => eventFlag = e, null);
			host.Wait(1);
			Assert.Equal(true, eventFlag);
		}
	}

	// a formation is accepted only with owned BPs; GetUserBp puts a new BP (here the tutorial drop) into UserBpList.
	[Fact]
	public void FormationAndFetchingABp() { Isolated.Run(typeof(GameAPITests), nameof(FormationAndFetchingABpBody)); }
	static void FormationAndFetchingABpBody()
	{
		using (GameHost host = new GameHost(NewPrefs())) {
			host.Wait(3);
			Assert.Equal(Ok, Call(host, a => a.ClearStage(2, 10, 0, null, null)));
			Assert.Equal(2017, Common.userData.UserStageDropBpList.Single().bpSetId);
			UserBp fetched = null;
			Assert.Equal(Ok, Call(host, a => a.GetUserBp(2017, true, bp => fetched = bp)));
			Assert.Same(fetched, Common.userData.UserBpList.Find(b => b.bpSetId == 2017));
			Assert.True(fetched.dataBps.Length > 0);
			Assert.Equal(GameAPI.ResultCode.SUCCESSED, Call(host, a => a.SetUseUserBps(2017, 2001, 0)));
			Assert.Equal(GameAPIResult.ResultCode.INVALID_LEADER_NUMBER, Call(host, a => a.SetUseUserBps(2003, 0, 0)));
			Assert.NotNull(dialog);
			JsonArray bps = (JsonArray)host.Server.GetUser(Common.instance.appData.UUID).Data["UserBpList"];
			Assert.Equal(new[] { "2001:2", "2017:1" }, bps.Select(b => b["bpSetId"] + ":" + b["useFlag"]).OrderBy(s => s));
		}
	}

	// the gacha lists, its lineup, a draw charged in crystals, and a draw refused for too few crystals.
	[Fact]
	public void GachaDrawsAndRefusesWhenShortOfCrystals() { Isolated.Run(typeof(GameAPITests), nameof(GachaDrawsAndRefusesWhenShortOfCrystalsBody)); }
	static void GachaDrawsAndRefusesWhenShortOfCrystalsBody()
	{
		using (GameHost host = new GameHost(NewPrefs())) {
			host.Wait(3);
			Assert.Equal(Ok, Call(host, a => a.GetGachaMainData()));
			DataGachaMain main = Common.masterData.GachaMainList.Find(g => g.buyType == 1);
			Assert.Equal(Ok, Call(host, a => a.GetGachaPurchaseData(main.gachaId)));
			Assert.Equal(10, Common.masterData.GetDataGachaPurchase(main.gachaId).num);
			List<DataGachaRatio> lineup = null;
			Assert.Equal(Ok, Call(host, a => a.GetGachaBpList(main.gachaId, l => lineup = l)));
			Assert.All(lineup, r => Assert.NotNull(Common.masterData.GetDataBpSet(r.bpSetId)));

			int crystal = Common.userData.Crystal;
			Common.userData.UserGachaResultList.Clear();
			Assert.Equal(Ok, Call(host, a => a.BuyGacha(main.gachaId, 1)));
			Assert.Equal(crystal - main.charge, Common.userData.Crystal);
			UserGachaResult got = Common.userData.UserGachaResultList.Single();
			Assert.Contains(lineup, r => r.bpSetId == got.bpSetId);
			Assert.Equal(got.bpSetId != 2001, got.newGetFlag);
			Assert.Equal(GameAPIResult.ResultCode.GACHA_BUY_SHORT_CRYSTAL, Call(host, a => a.BuyGacha(main.gachaId, 10)));
			Assert.Equal(crystal - main.charge, host.Server.GetUser(Common.instance.appData.UUID).Int("Crystal"));
			Assert.Equal(Ok, Call(host, a => a.BuyGachaFinsh()));
		}
	}

	// the crystal shop, the age check, a paid purchase through the billing stand-in (its order used once),
	// gold bought with crystals, an item bought with gold, and the headquarters upgrade.
	[Fact]
	public void ShopAndPayment() { Isolated.Run(typeof(GameAPITests), nameof(ShopAndPaymentBody)); }
	static void ShopAndPaymentBody()
	{
		using (GameHost host = new GameHost(NewPrefs())) {
			host.Wait(3);
			bool? campaign = null;
			Assert.Equal(Ok, Call(host, a => a.GetAllShopCrystal((cp, images) => campaign = cp)));
			Assert.Equal(false, campaign);
			DataShopCrystal item = Common.masterData.ShopCrystalList.First(s => s.price > 0);
			List<string> products = null;
			Call(host, a => { a.GetProductID(p => products = p); return 0; });
			Assert.Contains(item.productIdA, products);
			bool ageNoSet = false, limit = true;
			Assert.Equal(Ok, Call(host, a => a.IsPurchaseLimit(item.shopId, (n, l) => { ageNoSet = n; limit = l; })));
			Assert.True(ageNoSet);
			Assert.Equal(Ok, Call(host, a => a.UpdateUserAge((int)MasterDataDefineLabel.UserAgeType.ADULT)));
			Assert.Equal(Ok, Call(host, a => a.IsPurchaseLimit(item.shopId, (n, l) => { ageNoSet = n; limit = l; })));
			Assert.False(ageNoSet || limit);

			string payload = null;
			Assert.Equal(Ok, Call(host, a => a.GetPayloadId(p => payload = p)));
			AndroidPurchase purchase = new AndroidPurchase();
			purchase.Initialize();
			purchase.RequestProductData(products.ToArray());
			GooglePlayBilling.Paid = true;
			purchase.PurchaseProduct(item.productIdA, payload);
			Assert.Equal(PurchaseBase.State.Success, purchase.PurchaseState);
			int crystal = Common.userData.Crystal;
			Assert.Equal(Ok, Call(host, a => a.BuyCrystalForAndroid(item.shopId, purchase.Receipt, purchase.TransactionID)));
			Assert.Equal(crystal + item.num, Common.userData.Crystal);
			Assert.Equal(GameAPIResult.ResultCode.SHOP_BUY_CRISTE_SAME_FAIL, Call(host, a => a.BuyCrystalForAndroid(item.shopId, purchase.Receipt, purchase.TransactionID)));

			DataShopGold goldItem = Common.masterData.ShopGoldList[0];
			int gold = Common.userData.Gold;
			Assert.Equal(Ok, Call(host, a => a.BuyGold(goldItem.shopId)));
			Assert.Equal(crystal + item.num - goldItem.price, Common.userData.Crystal);
			Assert.Equal(gold + goldItem.num, Common.userData.Gold);
			DataShop shop = Common.masterData.ShopList.Find(s => s.payType == (int)MasterDataDefineLabel.ShopPayTypeType.GOLD);
			int have = Common.userData.UserItemList.Find(i => i.itemId == shop.itemId).num;
			Assert.Equal(Ok, Call(host, a => a.BuyItem(shop.itemId, 2)));
			Assert.Equal(gold + goldItem.num - 2 * shop.price, Common.userData.Gold);
			Assert.Equal(have + 2 * shop.num, Common.userData.UserItemList.Find(i => i.itemId == shop.itemId).num);

			int cost = Common.masterData.GetDataUserBase(Common.userData.BaseLevel).nextGold;
			gold = Common.userData.Gold;
			Assert.Equal(Ok, Call(host, a => a.LevelUpBase()));
			Assert.Equal(2, Common.userData.BaseLevel);
			Assert.Equal(gold - cost, Common.userData.Gold);
			Assert.Equal(GameAPIResult.ResultCode.LACK_GOLDE_FOR_UPGRADE, Call(host, a => a.LevelUpBase()));
		}
	}

	// hearts come back by time and are bought with a crystal; a gate is asked of friends, then opened with a crystal.
	[Fact]
	public void HeartsAndGates() { Isolated.Run(typeof(GameAPITests), nameof(HeartsAndGatesBody)); }
	static void HeartsAndGatesBody()
	{
		using (GameHost host = new GameHost(NewPrefs())) {
			host.Wait(3);
			StartStage.Open(3, null, null);
			host.Wait(1);
			int life = Common.userData.Life, crystal = Common.userData.Crystal;
			Assert.Equal(Ok, Call(host, a => a.RecoveryHeart()));
			Assert.Equal(life, Common.userData.Life);
			Assert.False(Common.userData.IsLifeAllRecover);
			Assert.Equal(Ok, Call(host, a => a.AddHeart()));
			Assert.Equal(Common.userData.LifeMax, Common.userData.Life);
			Assert.Equal(crystal - 1, Common.userData.Crystal);
			Assert.Equal(GameAPIResult.ResultCode.ALREADY_LIFE_LIMIT, Call(host, a => a.AddHeart()));

			string friend = Guid.NewGuid().ToString();
			AnotherPhone.Post(host.Server, friend, "CreateUserData", "uuid", friend);
			Assert.Equal(Ok, Call(host, a => a.ApplyFriend(2)));
			AnotherPhone.Post(host.Server, friend, "ApproveFriend", "userId", Common.userData.UserID);
			Assert.Equal(Ok, Call(host, a => a.GetHelpUnlockFriendList()));
			Assert.True(Common.userData.UserFriendList.Single().isSend);
			Assert.Equal(Ok, Call(host, a => a.SendHelpUnlock("2", 1)));
			Assert.Equal(Ok, Call(host, a => a.GetHelpUnlockFriendList()));
			Assert.False(Common.userData.UserFriendList.Single().isSend);
			JsonNode ask = AnotherPhone.Post(host.Server, friend, "GetAllUserReceiveBox")["UserReceiveBoxList"]["j1"];
			Assert.Equal(6, (int)ask["incentiveType"]);
			AnotherPhone.Post(host.Server, friend, "SendUnlock", "userId", Common.userData.UserID, "receiveBoxId", ask["receiveBoxId"].ToString());
			bool unlocked = true;
			Assert.Equal(Ok, Call(host, a => a.ConfirmHelpCount(1, u => unlocked = u)));
			Assert.False(unlocked);
			Assert.Equal(1, Common.userData.UserGateList.Single().count);
			Assert.Equal(Ok, Call(host, a => a.UnlockGate(1, (int)UnlockType.CRYSTAL, 1)));
			Assert.Equal(1, Common.userData.UserGateList.Find(g => g.gateId == 1).status);
			Assert.Equal(crystal - 2, Common.userData.Crystal);
		}
	}

	// the welcome notice gives its crystals when opened; a friend request is approved (queuing no friend); a heart
	// is sent and earns friend points; a search for nobody is answered with an error and still queues a friend to pop.
	[Fact]
	public void InboxAndFriends() { Isolated.Run(typeof(GameAPITests), nameof(InboxAndFriendsBody)); }
	static void InboxAndFriendsBody()
	{
		using (GameHost host = new GameHost(NewPrefs())) {
			host.Wait(3);
			Assert.Equal(Ok, Call(host, a => a.GetAllUserReceiveBox()));
			UserReceiveBox notice = Common.userData.UserReceiveBoxList.Single();
			int crystal = Common.userData.Crystal;
			Assert.Equal(Ok, Call(host, a => a.GetUserReceiveBox(notice.receiveBoxId)));
			Assert.Equal(crystal + 5, Common.userData.Crystal);
			Assert.True(Common.userData.UserReceiveBoxList.Find(m => m.receiveBoxId == notice.receiveBoxId).readFlag);
			Assert.Equal(Ok, Call(host, a => a.DeleteAllredyRead()));
			Assert.Empty(Common.userData.UserReceiveBoxList);

			string friend = Guid.NewGuid().ToString();
			AnotherPhone.Post(host.Server, friend, "CreateUserData", "uuid", friend);
			AnotherPhone.Post(host.Server, friend, "ApplyFriend", "userId", Common.userData.UserID);
			Assert.Equal(Ok, Call(host, a => a.GetAllUserReceiveBox()));
			UserReceiveBox request = Common.userData.UserReceiveBoxList.Single();
			Assert.Equal(2, request.incentiveType);
			Assert.Equal(Ok, Call(host, a => a.ApproveFriend(request.noticeUserId)));
			Assert.Null(Common.userData.PopUserFriend());	// MailBox takes the friend of a failed approval only
			Assert.Equal(2, Common.userData.UserFriendList.Single().friendId);
			Assert.Empty(Common.userData.UserReceiveBoxList);

			Assert.Equal(Ok, Call(host, a => a.SendHeart(2)));
			Assert.Equal(10, Common.userData.FriendPoint);
			JsonNode heart = AnotherPhone.Post(host.Server, friend, "GetAllUserReceiveBox")["UserReceiveBoxList"]["j1"];
			Assert.Equal(1, (int)heart["incentiveType"]);
			Assert.Equal(GameAPIResult.ResultCode.INVALID_HEART_SEND, Call(host, a => a.SendHeart(2)));

			Assert.Equal(GameAPIResult.ResultCode.NO_FRIEND, Call(host, a => a.SearchFriend(999)));
			Assert.NotNull(Common.userData.PopUserFriend());
			Assert.Equal(Ok, Call(host, a => a.SearchFriend(2)));
			Assert.Equal(2, Common.userData.PopUserFriend().friendId);
		}
	}

	// a code is published; another player confirms it once stage 4 (map number 5) is cleared (crystals for
	// them, one success for the inviter), not twice; an own code and an unknown code are refused; five successes
	// give one pending reward tier.
	[Fact]
	public void Invites() { Isolated.Run(typeof(GameAPITests), nameof(InvitesBody)); }
	static void InvitesBody()
	{
		using (GameHost host = new GameHost(NewPrefs())) {
			host.Wait(3);
			Assert.Equal(GameAPI.ResultCode.SUCCEEDED, Call(host, a => a.PublishInviteCode()));
			string code = Common.userData.InviteCode;
			Assert.Equal(9, code.Length);
			Assert.True(TimeZone.IsValidWithinDays(Common.userData.InviteCodeGeneratedAt, 5));
			Func<string, GameAPIResult.ResultCode> confirm = uuid => (GameAPIResult.ResultCode)(int)AnotherPhone.Post(host.Server, uuid, "ConfirmInviteCode", "code", code)["result_code"];
			string other = null;
			for (int i = 0; i < 5; i++) {
				other = Guid.NewGuid().ToString();
				AnotherPhone.Post(host.Server, other, "CreateUserData", "uuid", other);
				if (i == 0) Assert.Equal(GameAPIResult.ResultCode.INVITATION_NOT_PLAYED_STAGE, confirm(other));
				host.Server.GetUser(other).List("UserStageList").Add(new JsonObject { ["stageId"] = 4, ["score"] = 1000, ["star"] = 1, ["clearCount"] = 1 });
				JsonObject answer = AnotherPhone.Post(host.Server, other, "ConfirmInviteCode", "code", code);
				Assert.Equal(Ok, (GameAPIResult.ResultCode)(int)answer["result_code"]);
				Assert.Equal(Common.userData.UserID, answer["UserFriend"]["friendId"].ToString());
			}
			Assert.Equal(GameAPIResult.ResultCode.INVITATION_INVAID_3, confirm(other));
			Assert.Equal(GameAPIResult.ResultCode.INVITATION_INVAID, Call(host, a => a.ConfirmInviteCode(int.Parse(code))));
			Assert.NotNull(Common.userData.PopUserFriend());
			Assert.Equal(GameAPIResult.ResultCode.INVITATION_INVAID_2, Call(host, a => a.ConfirmInviteCode(int.Parse(code) ^ 1)));
			Assert.NotNull(Common.userData.PopUserFriend());
			Assert.Equal(GameAPI.ResultCode.SUCCEEDED, Call(host, a => a.GetInviteSuccessBonus()));
			Assert.Equal(5, Common.userData.InviteSuccessCount);
			Assert.Equal(1, Common.userData.InviteSuccessFlag);
			Assert.Equal(GameAPI.ResultCode.SUCCEEDED, Call(host, a => a.GetInviteSuccessBonus()));
			Assert.Equal(0, Common.userData.InviteSuccessFlag);
		}
	}

	// once-a-day campaign and roulette, the heaven roulette refused for want of friend points, the daily
	// mission (DailyMissionUpdater) reaching its target, a bingo line and its reward, the area bonus after three stars
	// everywhere, an item code used once.
	[Fact]
	public void CampaignsRoulettesBingoDailyAreaAndItemCodes() { Isolated.Run(typeof(GameAPITests), nameof(CampaignsRoulettesBingoDailyAreaAndItemCodesBody)); }
	static void CampaignsRoulettesBingoDailyAreaAndItemCodesBody()
	{
		using (GameHost host = new GameHost(NewPrefs())) {
			host.Wait(3);
			bool has = false;
			Assert.Equal(Ok, Call(host, a => a.GetCampaign(h => has = h)));
			Assert.True(has);
			Assert.Equal(1, Common.userData.UserCampaignList.Single().day);
			Assert.Equal(500, Common.userData.UserCampaignBonusList.Single().bonusNum);
			Assert.Equal(Ok, Call(host, a => a.GetCampaign(h => has = h)));
			Assert.False(has);
			Assert.Equal(Ok, Call(host, a => a.GetRoulette(h => has = h)));
			Assert.True(has);
			Assert.InRange(Common.userData.UserRoulette.rouletteNumberId, 1, 8);
			Assert.Single(Common.userData.UserRouletteBonusList);
			Assert.Equal(Ok, Call(host, a => a.GetRoulette(h => has = h)));
			Assert.False(has);
			Assert.Equal(GameAPIResult.ResultCode.ROULETTE_LACK_FPOINT, Call(host, a => a.GetHeavenRoulette((int)RoulettePayMode.FriendPoint)));

			Assert.Equal(Ok, Call(host, a => a.GetUserDailyMission()));
			UserDailyMission daily = Common.userData.UserDailyMission;
			Assert.True(TimeZone.IsValidTill(daily.limitAt));
			Common.instance.StartCoroutine(DailyMissionUpdater.Inst.Step(daily.num));
			host.Wait(1);
			Assert.False(DailyMissionUpdater.Inst.Busy);
			Assert.Equal(daily.num, daily.count);
			Assert.Equal(2, daily.status);

			Assert.Equal(Ok, Call(host, a => a.UpdateUserBingoMission("10,1,0;11,1000,2;18,3,0;", false, 3)));
			int count = -1;
			bool isNew = false;
			Call(host, a => a.GetUserBingoCount(n => count = n, n => isNew = n));
			Assert.Equal(1, count);
			Assert.True(isNew);
			Assert.Equal(Ok, Call(host, a => a.GetUserBingoAll()));
			Assert.Equal(9, Common.userData.UserBingoMissionList.Count);
			UserBingoBonus line = Common.userData.UserBingoBonusList.Single(b => b.availableState);
			Assert.Equal("1,2,3", line.positionStr);
			Assert.Equal(Ok, Call(host, a => a.SendBingoBonus(line.bonusId)));
			Assert.Equal(GameAPIResult.ResultCode.INVALID_BINGO_PARAMETER, Call(host, a => a.SendBingoBonus(line.bonusId)));

			Assert.Equal(GameAPIResult.ResultCode.DATA_READ, Call(host, a => a.SendAreaCompleteBonus(1)));
			for (int stage = 0; stage <= 2; stage++) Assert.Equal(Ok, Call(host, a => a.ClearStage(stage, 99999, 0, null, null)));
			int gold = host.Server.GetUser(Common.instance.appData.UUID).Int("Gold");
			Assert.Equal(Ok, Call(host, a => a.SendAreaCompleteBonus(1)));
			Assert.Equal(gold + 500, host.Server.GetUser(Common.instance.appData.UUID).Int("Gold"));

			Assert.Equal(Ok, Call(host, a => a.SendItemCodeBonus(1, "SUMMER2099")));
			Assert.Equal(GameAPIResult.ResultCode.INVALID_ITEM_CODE_NO_MULTIPLE_JOIN, Call(host, a => a.SendItemCodeBonus(1, "SUMMER2099")));
			Assert.Equal(GameAPIResult.ResultCode.INVALID_ITEM_CODE, Call(host, a => a.SendItemCodeBonus(1, "WINTER")));
		}
	}
}
