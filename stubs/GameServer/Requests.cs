// Stand-in for the game server's requests: each one computes its answer from the user's state and the master data.
// This file: the table of requests, the account, the stage, BP formation, gacha, shop and payment, hearts and gates.
// Social.cs: mailbox, friends, invites. Events.cs: campaigns, roulettes, daily mission, bingo, area bonus, item codes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>The result codes the server answers; numbers as the client's GameAPIResult.ResultCode.</summary>
	public enum Code
	{
		SUCCESS = 0,
		MAINTENANCE = 10,
		VERSION_UP = 11,
		DATA_GET = 13,
		DATA_READ = 100,
		DATA_END_BONUS_COMPLETE = 101,
		INVALID_REQUEST_RECEIVE = 107,
		INVALID_HEART_SEND = 109,
		INVALID_APPROVE_FULL = 110,
		NO_FRIEND = 113,
		INVALID_APPROVE_PARAMETER = 117,
		LACK_CRISTE = 120,
		LACK_ITEM = 123,
		SHOP_LACK_CRISTE = 125,
		SHOP_LACK_GOLDE = 126,
		SHOP_MAX_ITEM = 127,
		SHOP_BUY_CRISTE_PARAM_NG = 133,
		SHOP_BUY_CRISTE_RECEIPT_NG = 134,
		SHOP_BUY_CRISTE_SAME_FAIL = 135,
		LACK_FPOINT = 141,
		INVITATION_HAS_EXPIRATION = 152,
		INVITATION_INVAID = 153,
		INVITATION_INVAID_2 = 154,
		INVITATION_INVAID_3 = 155,
		INVITATION_NOT_PLAYED_STAGE = 156,
		LACK_HEART = 158,
		LACK_CRISTE_FOR_CHANGE_MONSTER_IN_GAME = 159,
		ALREADY_LV_MAX = 167,
		LACK_GOLDE_FOR_UPGRADE = 168,
		ALREADY_LIFE_LIMIT = 169,
		ENTERNAME_INVALID_EMPTY = 171,
		ENTERNAME_INVALID_NGWORD = 172,
		INVALID_ITEM_CODE = 174,
		INVALID_ITEM_CODE_NO_PUBLISH = 175,
		INVALID_ITEM_CODE_PAST_PUBLISH = 176,
		INVALID_ITEM_CODE_NO_MULTIPLE_JOIN = 177,
		INVALID_MOVE_CODE = 179,
		INVALID_MOVE_CODE_2 = 182,
		INVALID_MOVE_CODE_3 = 183,
		ROULETTE_LACK_FPOINT = 185,
		INVALID_BINGO_PARAMETER = 189,
		NO_BINGO_PARAMETER = 191,
		NO_BINGO_PLAY_PERIOD = 192,
		INVALID_LEADER_NUMBER = 194,
		INVALID_MONSTER_DATA = 195,
		NO_GACHA_PERIOD = 196,
		LACK_FPOINT_GACHA = 199,
		GACHA_BUY_SHORT_CRYSTAL = 500,
		GACHA_BUY_SHORT_GOLD = 501,
		ROULETTE_SHORT_CRYSTAL = 502,
		USER_NAME_NG_WORD = 503,
		EVENT_RELEASE_STATE_ERROR = 504,
		SHOP_BUY_CRYSTAL_NOT_PAYLOAD = 505,
	}

	public partial class Server
	{
		const int LifeRecoverMinutes = 20;

		// 要求名 → 処理．ユーザーが要るものはユーザー不明なら DATA_GET
		readonly Dictionary<string, Func<NameValueCollection, UserState, JsonObject>> requests;

		Dictionary<string, Func<NameValueCollection, UserState, JsonObject>> makeRequests()
		{
			var table = new Dictionary<string, Func<NameValueCollection, UserState, JsonObject>> {
				// 起動とアカウント
				["IsExaminationByIos"] = (f, u) => ok(new JsonObject { ["IsExamination"] = master["IsExamination"].DeepClone() }),
				["CreateUserData"] = createUserData,
				["GetServerMasterData"] = (f, u) => ok((JsonObject)masterAnswer.DeepClone()),
				["GetServerUserData"] = (f, u) => ok(userRecord(u)),
				["GetAllUserFriend"] = (f, u) => ok(new JsonObject { ["UserFriendList"] = friendList(u) }),
				["CreateUserPushNotification"] = (f, u) => { u.PushToken = f["token"]; return ok(); },
				["CheckUserName"] = (f, u) => {
					Code c = nameCode(f["name"]);
					return c == Code.SUCCESS ? ok() : fail(c == Code.USER_NAME_NG_WORD ? Code.ENTERNAME_INVALID_NGWORD : c);
				},
				["UpdateUserName"] = updateUserName,
				["PublishTakeoverCode"] = (f, u) => { IssueTakeoverCode(u.Uuid); return answer(u, "DeviceChangeCode", "DeviceChangeCodeLimitAt"); },
				["CheckTakeoverCode"] = checkTakeoverCode,
				["TakeoverUserData"] = takeoverUserData,
				["UpdateUserAge"] = (f, u) => {
					int age = num(f, "ageType");
					if (age < 1 || age > 3) return fail(Code.DATA_READ);
					u.Data["AgeType"] = age;
					return answer(u, "AgeType");
				},
				["UpdatePushFlag"] = (f, u) => { u.Data["RecoverLifePushFlag"] = !(bool)u.Data["RecoverLifePushFlag"]; return answer(u, "RecoverLifePushFlag"); },
				// ステージ
				["StartStage"] = startStage,
				["ClearStage"] = clearStage,
				["UseItem"] = (f, u) => {
					JsonObject item = u.List("UserItemList").Cast<JsonObject>().FirstOrDefault(i => (int)i["itemId"] == num(f, "itemId"));
					if (item == null || (int)item["num"] <= 0) return fail(Code.LACK_ITEM);
					item["num"] = (int)item["num"] - 1;
					return answer(u, "UserItemList");
				},
				["ContinueStage"] = (f, u) => {
					// はじめての一回はただ (ContinueTutorial の吹き出し)，二回目からは ContinueCrystal
					int price = u.Int("ContinueCount") == 0 ? 0 : rule("ContinueCrystal");
					if (u.Int("Crystal") < price) return fail(Code.LACK_CRISTE_FOR_CHANGE_MONSTER_IN_GAME);
					u.Add("Crystal", -price);
					u.Add("ContinueCount", 1);
					return answer(u, "Crystal", "ContinueCount");
				},
				["GetFriendRanking"] = friendRanking,
				["GetReleaseEventData"] = (f, u) => {
					JsonObject ev = row("EventList", "eventId", num(f, "eventId"));
					return ev == null ? fail(Code.DATA_READ) : ok(new JsonObject { ["open"] = released(ev) });
				},
				["CheckEventOfficialSite"] = (f, u) => {
					JsonObject ev = row("EventList", "eventId", num(f, "eventId"));
					return ev == null ? fail(Code.DATA_READ) : ok(new JsonObject { ["url"] = (string)ev["officialSite"] });
				},
				// BP の編成
				["SetUseUserBps"] = setUseUserBps,
				["GetUserBp"] = (f, u) => {
					JsonObject bp = ownedBp(u, num(f, "bpSetId"));
					return bp == null ? fail(Code.INVALID_MONSTER_DATA) : ok(new JsonObject { ["UserBp"] = bpRecord(u, bp) });
				},
				// ガチャ
				["GetGachaMainData"] = (f, u) => ok(new JsonObject { ["GachaMainList"] = new JsonArray(gachas().Select(g => g.DeepClone()).ToArray()) }),
				["GetGachaPurchaseData"] = (f, u) => ok(new JsonObject { ["GachaPurchaseList"] = rowsOf("GachaPurchaseList", "gachaId", num(f, "gachaId")) }),
				["GetGachaBpList"] = (f, u) => ok(new JsonObject { ["GachaRatioList"] = new JsonArray(lineup(num(f, "gachaId")).Select(r => r.DeepClone()).ToArray()) }),
				["BuyGacha"] = buyGacha,
				["BuyGachaFinsh"] = (f, u) => { u.Own.Remove("GachaResult"); return ok(); },
				// ショップと課金
				["GetAllShopCrystal"] = (f, u) => {
					JsonObject cp = (JsonObject)master["Server"]["CrystalCampaign"];
					return ok(new JsonObject { ["ShopCrystalList"] = master["ShopCrystalList"].DeepClone(), ["isCampaign"] = within(cp), ["imageList"] = cp["imageList"].DeepClone() });
				},
				["IsCrystalCP"] = (f, u) => ok(new JsonObject { ["isCampaign"] = within(master["Server"]["CrystalCampaign"]) }),
				["GetProductID"] = (f, u) => ok(new JsonObject { ["productIdList"] = new JsonArray(rows(master, "ShopCrystalList").Where(s => (int)s["price"] > 0).Select(s => (JsonNode)(string)s["productIdA"]).ToArray()) }),
				["IsPurchaseLimit"] = isPurchaseLimit,
				["GetPayloadId"] = (f, u) => {
					string payload = Guid.NewGuid().ToString("N");
					u.Record("Payloads")[payload] = Now.ToString(TimeFormat);
					return ok(new JsonObject { ["payload"] = payload });
				},
				["DeletePayloadId"] = (f, u) => u.Record("Payloads").Remove(f["payload"] ?? "") ? ok() : fail(Code.DATA_READ),
				["BuyCrystalForAndroid"] = buyCrystal,
				["BuyGold"] = (f, u) => {
					JsonObject g = row("ShopGoldList", "shopId", num(f, "shopId"));
					if (g == null) return fail(Code.DATA_READ);
					if (u.Int("Crystal") < (int)g["price"]) return fail(Code.SHOP_LACK_CRISTE);
					u.Add("Crystal", -(int)g["price"]);
					u.Add("Gold", (int)g["num"]);
					return answer(u, "Crystal", "Gold");
				},
				["BuyItem"] = buyItem,
				["LevelUpBase"] = (f, u) => {
					JsonObject now = row("UserBaseList", "level", u.Int("BaseLevel"));
					if (now == null || (int)now["nextGold"] <= 0 || row("UserBaseList", "level", u.Int("BaseLevel") + 1) == null) return fail(Code.ALREADY_LV_MAX);
					if (u.Int("Gold") < (int)now["nextGold"]) return fail(Code.LACK_GOLDE_FOR_UPGRADE);
					u.Add("Gold", -(int)now["nextGold"]);
					u.Add("BaseLevel", 1);
					return answer(u, "Gold", "BaseLevel");
				},
				// ハートとゲート
				["RecoveryHeart"] = (f, u) => { u.Data["IsLifeAllRecover"] = u.Int("Life") >= u.Int("LifeMax"); return answer(u, "Life", "LifeRecoverAt", "IsLifeAllRecover"); },
				["AddHeart"] = (f, u) => {
					if (u.Int("Life") >= u.Int("LifeMax")) return fail(Code.ALREADY_LIFE_LIMIT);
					if (u.Int("Crystal") < rule("AddHeartCrystal")) return fail(Code.LACK_CRISTE);
					u.Add("Crystal", -rule("AddHeartCrystal"));
					u.Data["Life"] = u.Int("LifeMax");
					return answer(u, "Crystal", "Life", "LifeRecoverAt");
				},
				["ConfirmHelpCount"] = (f, u) => {
					JsonObject g = gateOf(u, num(f, "regionId"));
					if (g == null) return fail(Code.DATA_READ);
					if ((int)g["status"] == 0 && (int)g["count"] >= (int)row("GateList", "gateId", (int)g["gateId"])["friend"]) g["status"] = 1;
					JsonObject a = answer(u, "UserGateList");
					a["unlocked"] = (int)g["status"] == 1;
					return a;
				},
				["UnlockGate"] = (f, u) => {
					JsonObject g = gateOf(u, num(f, "regionId"));
					// unlockType 1: クリスタルで開ける (他の開け方はない)
					if (g == null || (int)g["gateId"] != num(f, "gateId") || num(f, "unlockType") != 1) return fail(Code.DATA_READ);
					if (u.Int("Crystal") < rule("UnlockGateCrystal")) return fail(Code.LACK_CRISTE);
					u.Add("Crystal", -rule("UnlockGateCrystal"));
					g["status"] = 1;
					return answer(u, "Crystal", "UserGateList");
				},
			};
			addSocial(table);
			addEvents(table);
			return table;
		}

		static readonly HashSet<string> withoutUser = new HashSet<string> { "IsExaminationByIos", "CreateUserData", "GetServerMasterData" };

		JsonObject createUserData(NameValueCollection f, UserState u)
		{
			string uuid = f["uuid"] ?? "";
			if (uuid == "" || users.ContainsKey(uuid)) return fail(Code.DATA_GET);
			string now = Now.ToString(TimeFormat);
			u = new UserState { Uuid = uuid, UserId = ++lastUserId, LastPlayAt = Now, Data = (JsonObject)NewUser.DeepClone() };
			u.Data["UserID"] = u.UserId.ToString();
			if (!string.IsNullOrEmpty(f["name"])) u.Data["Name"] = f["name"];
			u.Data["LifeRecoverAt"] = now;
			foreach (JsonObject bp in rows(u.Data, "UserBpList")) bp["getBpAt"] = now;
			foreach (JsonObject mail in rows(u.Data, "UserReceiveBoxList")) mail["passAt"] = now;
			users[uuid] = u;
			return ok();
		}

		// ユーザーデータ一式: 保存している項目 + 展開した BP + 計算で出す一覧
		JsonObject userRecord(UserState u)
		{
			JsonObject r = (JsonObject)u.Data.DeepClone();
			r["UserBpList"] = new JsonArray(rows(u.Data, "UserBpList").Select(bp => (JsonNode)bpRecord(u, bp)).ToArray());
			r["UserAreaList"] = areas(u, "AreaList", "StageList", "UserStageList");
			r["UserEventAreaList"] = areas(u, "EventAreaList", "EventStageList", "UserEventStageList");
			r["UserHardAreaList"] = areas(u, "HardAreaList", "HardStageList", "UserHardStageList");
			r["UserFriendList"] = friendList(u);
			r["UserDailyMission"] = dailyMission(u);
			r["UserReceiveBoxList"] = mails(u);
			return r;
		}

		// BP の記録: 保存分 + セットのスキル + ランクごとの性能 (bpData)
		JsonObject bpRecord(UserState u, JsonObject bp)
		{
			JsonObject r = (JsonObject)bp.DeepClone();
			JsonObject set = row("BpSetList", "bpSetId", (int)bp["bpSetId"]);
			r["userId"] = u.UserId;
			r["skillId"] = (int)set["skillId"];
			JsonObject skill = row("BpSkillList", "skillId", (int)set["skillId"]);
			if (skill != null) {
				foreach (var e in skill) r[e.Key] = e.Value.DeepClone();
			}
			JsonArray bpData = new JsonArray();
			for (int rank = 1; rank <= 6; rank++) {
				int bpId = (int)set["lv" + rank + "BpId"];
				if (bpId != 0) bpData.Add(row("BpList", "bpId", bpId).DeepClone());
			}
			r["bpData"] = bpData;
			return r;
		}

		// エリアごとの星: 集めた数 (count) と全部の数 (num)
		JsonArray areas(UserState u, string areaList, string stageList, string userStageList)
		{
			return new JsonArray(rows(master, areaList).Select(a => {
				int areaId = (int)a["areaId"];
				List<int> stageIds = rows(master, stageList).Where(s => (int)s["areaId"] == areaId).Select(s => (int)s["id"]).ToList();
				int stars = rows(u.Data, userStageList).Where(s => stageIds.Contains((int)s["stageId"])).Sum(s => (int)s["star"]);
				return (JsonNode)new JsonObject { ["areaId"] = areaId, ["count"] = stars, ["num"] = 3 * stageIds.Count };
			}).ToArray());
		}

		JsonArray friendList(UserState u)
		{
			return new JsonArray(users.Values.Where(o => u.Friends.Contains(o.UserId)).Select(o => (JsonNode)friend(o)).ToArray());
		}

		// 他のプレイヤーから見たこのユーザー
		JsonObject friend(UserState o)
		{
			return new JsonObject {
				["friendId"] = o.UserId, ["name"] = o.Str("Name"), ["level"] = o.Int("Level"),
				["lastStage"] = o.Int("LatestStage"), ["bpSetId"] = (int)leader(o)["bpSetId"],
				["isSend"] = false, ["lastPlayAt"] = o.LastPlayAt.ToString(TimeFormat), ["lastEventStage"] = lastEventStages(o),
			};
		}

		// イベントごと ([eventId]，0 番はイベント 0) の最後にクリアしたステージ (なければ 0): イベントのマップの友達
		JsonArray lastEventStages(UserState o)
		{
			JsonArray a = new JsonArray();
			for (int e = 0; e <= rows(master, "EventList").Max(x => (int)x["eventId"]); e++) {
				// 通りすがり (helper) にはイベントの記録がない
				a.Add(((o.Data["UserEventStageList"] as JsonArray) ?? new JsonArray()).Select(s => (int)s["stageId"]).Where(id => (int)row("EventStageList", "id", id)["eventId"] == e).DefaultIfEmpty(0).Max());
			}
			return a;
		}

		JsonObject leader(UserState u)
		{
			return rows(u.Data, "UserBpList").First(bp => (int)bp["useFlag"] == 1);
		}

		JsonObject ownedBp(UserState u, int bpSetId)
		{
			return rows(u.Data, "UserBpList").FirstOrDefault(bp => (int)bp["bpSetId"] == bpSetId);
		}

		// ハートは 1 つ 20 分で回復する．LifeRecoverAt は全部そろう時刻
		void recoverLife(UserState u)
		{
			int life = u.Int("Life"), max = u.Int("LifeMax");
			if (life >= max) return;
			TimeSpan left = parseTime(u.Str("LifeRecoverAt")) - Now;
			int missing = left <= TimeSpan.Zero ? 0 : (int)Math.Ceiling(left.TotalMinutes / LifeRecoverMinutes);
			u.Data["Life"] = Math.Max(life, max - missing);
		}

		// ハートを足す (LifeMax まで)．回復待ちの時刻もその分早める
		void addLife(UserState u, int n)
		{
			int added = Math.Min(n, u.Int("LifeMax") - u.Int("Life"));
			if (added <= 0) return;
			u.Add("Life", added);
			u.Data["LifeRecoverAt"] = parseTime(u.Str("LifeRecoverAt")).AddMinutes(-LifeRecoverMinutes * added).ToString(TimeFormat);
		}

		// 名前: 空なら ENTERNAME_INVALID_EMPTY，NG ワードを含めば USER_NAME_NG_WORD
		Code nameCode(string name)
		{
			if (string.IsNullOrWhiteSpace(name)) return Code.ENTERNAME_INVALID_EMPTY;
			return ((JsonArray)master["Server"]["NgWords"]).Any(w => name.Contains((string)w)) ? Code.USER_NAME_NG_WORD : Code.SUCCESS;
		}

		// 名前を付けるとチュートリアル (6) は終わり (7)
		JsonObject updateUserName(NameValueCollection f, UserState u)
		{
			Code c = nameCode(f["name"]);
			if (c != Code.SUCCESS) return fail(c);
			u.Data["Name"] = f["name"];
			if (u.Int("TutorialId") == 6) u.Data["TutorialId"] = 7;
			return ok();
		}

		JsonObject checkTakeoverCode(NameValueCollection f, UserState u)
		{
			UserState owner;
			Code code = takeoverOwner(f["code"], u, out owner);
			return code != Code.SUCCESS ? fail(code) : ok(new JsonObject { ["UserFriend"] = friend(owner) });
		}

		// 引き継ぎ: コードの持ち主に新しい UUID を与え，それを返す．前の UUID とコードは使えなくなる
		JsonObject takeoverUserData(NameValueCollection f, UserState u)
		{
			UserState owner;
			Code code = takeoverOwner(f["code"], u, out owner);
			if (code != Code.SUCCESS) return fail(code);
			takeoverCodes.Remove(f["code"]);
			users.Remove(owner.Uuid);
			owner.Uuid = Guid.NewGuid().ToString();
			users[owner.Uuid] = owner;
			owner.Data["DeviceChangeCode"] = "";
			owner.Data["DeviceChangeCodeLimitAt"] = "";
			return ok(new JsonObject { ["uuid"] = owner.Uuid });
		}

		Code takeoverOwner(string code, UserState u, out UserState owner)
		{
			owner = null;
			(int userId, DateTime limitAt) issued;
			if (code == null || !takeoverCodes.TryGetValue(code, out issued)) return Code.INVALID_MOVE_CODE;
			owner = users.Values.First(o => o.UserId == issued.userId);
			if (issued.limitAt < Now) return Code.INVALID_MOVE_CODE_2;
			return owner == u ? Code.INVALID_MOVE_CODE_3 : Code.SUCCESS;
		}

		//---------------
		// ステージ
		//---------------

		// ステージの行と種類 ("": 通常，"Event"，"Hard")．なければ null
		JsonObject stage(int stageId, out string kind)
		{
			foreach (string k in new[] { "", "Event", "Hard" }) {
				kind = k;
				JsonObject s = row(k + "StageList", "id", stageId);
				if (s != null) return s;
			}
			kind = null;
			return null;
		}

		static bool released(JsonObject ev)
		{
			return (int)ev["releaseState"] > 0 && within(ev);
		}

		// ステージ開始: ハートを 1 つ使い (通常のハート，なければ追加ハート)，助っ人を選ぶ．イベントは開催中だけ
		JsonObject startStage(NameValueCollection f, UserState u)
		{
			int stageId = num(f, "stageId");
			string kind;
			JsonObject st = stage(stageId, out kind);
			if (st == null) return fail(Code.DATA_READ);
			if (kind == "Event" && !released(row("EventList", "eventId", (int)st["eventId"]))) return fail(Code.EVENT_RELEASE_STATE_ERROR);
			int life = u.Int("Life"), extra = u.Int("ExtraLife");
			if (life > 0) {
				DateTime from = life >= u.Int("LifeMax") ? Now : parseTime(u.Str("LifeRecoverAt"));
				u.Data["Life"] = life - 1;
				u.Data["LifeRecoverAt"] = from.AddMinutes(LifeRecoverMinutes).ToString(TimeFormat);
			} else if (extra > 0) {
				u.Data["ExtraLife"] = extra - 1;
			} else {
				return fail(Code.LACK_HEART);
			}
			List<UserState> others = users.Values.Where(o => o != u).ToList();
			UserState h = others.Count > 0 ? others[random.Next(others.Count)] : passerBy;
			JsonObject leaderBp = leader(h);
			JsonObject a = answer(u, "Life", "ExtraLife", "LifeRecoverAt");
			a["eventFlag"] = kind == "Event";
			// isFriendApply: 申請できる (まだフレンドでなく，申請中でもない) なら結果で友達申請を勧める (PassbyAssistant)
			a["UserHelp"] = new JsonObject {
				["userId"] = h.UserId, ["bpSetId"] = (int)leaderBp["bpSetId"], ["lastStageId"] = h.Int("LatestStage"),
				["level"] = h.Int("Level"), ["name"] = h.Str("Name"), ["isFriendApply"] = !u.Friends.Contains(h.UserId) && !requestsFrom(h, u.UserId, Mail.FRIEND_REQUEST).Any(),
				["leaderBp"] = bpRecord(h, leaderBp),
			};
			return a;
		}

		// クリア: 記録 (最高点，星，回数)，ゴールド (拾った分 + クリアボーナス = ステージの経験値)，経験値とレベル
		// (上がるごとにクリスタル，ハート満タン)，編成の BP の経験値，初めての星 3 つのクリスタル，ドロップ (比率 %)
		JsonObject clearStage(NameValueCollection f, UserState u)
		{
			int stageId = num(f, "stageId"), score = num(f, "score");
			string kind;
			JsonObject st = stage(stageId, out kind);
			if (st == null) return fail(Code.DATA_READ);
			JsonArray list = u.List("User" + kind + "StageList");
			JsonObject us = list.Cast<JsonObject>().FirstOrDefault(s => (int)s["stageId"] == stageId);
			if (us == null) {
				us = new JsonObject { ["stageId"] = stageId, ["score"] = 0, ["star"] = 0, ["clearCount"] = 0 };
				list.Add(us);
			}
			JsonObject stars = row(kind + "StageStarList", "stageId", stageId);
			int star = new[] { "star1", "star2", "star3" }.Count(k => score > (int)stars[k]);
			if (star == 3 && (int)us["star"] < 3) u.Add("Crystal", rule("TristellaCrystal"));
			int afterTristella = u.Int("Crystal");
			int exp = (int)st["exp"];
			us["userId"] = u.UserId;
			us["score"] = Math.Max((int)us["score"], score);
			us["star"] = Math.Max((int)us["star"], star);
			us["clearCount"] = Math.Min(999999, (int)us["clearCount"] + 1);
			us["regionId"] = kind == "Event" ? 0 : (int)st["regionId"] + (kind == "Hard" ? 1000 : 0);
			us["bpSetId"] = (int)leader(u)["bpSetId"];
			us["isClear"] = true;
			us["getGold"] = exp;
			u.Add("Gold", num(f, "gold") + exp);
			int level = u.Int("Level");
			gainExp(u, exp);
			us["isLevelUp"] = u.Int("Level") > level;
			JsonArray grown = new JsonArray();
			for (int flag = 1; flag <= 3; flag++) {
				JsonObject bp = rows(u.Data, "UserBpList").FirstOrDefault(b => (int)b["useFlag"] == flag);
				if (bp != null) growBp(bp, exp);
				grown.Add(bp != null ? bpRecord(u, bp) : new JsonObject());
			}
			JsonArray drops = new JsonArray();
			foreach (JsonObject d in rows(master, kind + "StageDropBpList").Where(d => (int)d["stageId"] == stageId)) {
				if (random.Next(100) >= (int)d["ratio"]) continue;
				bool rush = random.Next(100) < rule("RushRatio");
				JsonObject got = grantBp(u, (int)d["bpSetId"], rush ? 2 : 1);
				drops.Add(new JsonObject { ["bpSetId"] = (int)d["bpSetId"], ["price"] = got["price"].DeepClone(), ["successFlag"] = rush, ["isAutoSell"] = got["autoSellFlag"].DeepClone() });
			}
			u.Data["UserStageDropBpList"] = drops;
			string latest = kind == "Event" ? "LatestEventStage" : "LatestStage";
			if (kind != "Hard" && stageId > u.Int(latest)) u.Data[latest] = stageId;
			// チュートリアルのステージ 0 / 1 / 2 を終えたら 2 / 4 / 5 (タイトルからは 2 でステージ 1，4 でステージ 2 へ戻る)
			if (kind == "" && stageId <= 2) u.Data["TutorialId"] = Math.Max(u.Int("TutorialId"), new[] { 2, 4, 5 }[stageId]);
			JsonObject a = answer(u, "Gold", "Crystal", "Level", "CurrentExp", "Life", "LifeRecoverAt", "UserStageDropBpList");
			a["UserStage"] = us.DeepClone();
			a["grownBps"] = grown;
			a["crystals"] = new JsonArray(afterTristella, u.Int("Crystal"));
			return a;
		}

		// プレイヤーの経験値: Own.TotalExp が累計，UserLevelList の nextExp は次のレベルまでの累計
		void gainExp(UserState u, int exp)
		{
			int total = (int)(u.Own["TotalExp"] ?? 0) + exp;
			u.Own["TotalExp"] = total;
			JsonObject lv;
			while ((lv = row("UserLevelList", "level", u.Int("Level"))) != null && total >= (int)lv["nextExp"] && row("UserLevelList", "level", u.Int("Level") + 1) != null) {
				u.Add("Level", 1);
				u.Add("Crystal", rule("LevelUpCrystal"));
				u.Data["Life"] = Math.Max(u.Int("Life"), u.Int("LifeMax"));
			}
			JsonObject prev = row("UserLevelList", "level", u.Int("Level") - 1);
			u.Data["CurrentExp"] = total - (prev != null ? (int)prev["nextExp"] : 0);
		}

		// BP の経験値 (累計)．BpExpList の nextExp に届くごとにレベルが上がる (maxLevel まで．そこで経験値も止まる)
		void growBp(JsonObject bp, int exp)
		{
			JsonObject set = row("BpSetList", "bpSetId", (int)bp["bpSetId"]);
			if ((int)bp["level"] >= (int)set["maxLevel"]) return;
			bp["exp"] = (int)bp["exp"] + exp;
			while ((int)bp["level"] < (int)set["maxLevel"]) {
				JsonObject next = rows(master, "BpExpList").FirstOrDefault(e => (int)e["bpExpId"] == (int)set["bpExpId"] && (int)e["level"] == (int)bp["level"]);
				if (next == null || (int)bp["exp"] < (int)next["nextExp"]) break;
				bp["level"] = (int)bp["level"] + 1;
				// 最大レベルでは経験値はそこで止まる (余りは捨てる)
				if ((int)bp["level"] == (int)set["maxLevel"]) bp["exp"] = (int)next["nextExp"];
			}
		}

		// BP を n 枚もらう: 新しければ加え，持っていれば枚数 (ランク) とスキルレベルを上げ，もう上がらなければ売ってゴールドにする
		JsonObject grantBp(UserState u, int bpSetId, int n)
		{
			JsonObject set = row("BpSetList", "bpSetId", bpSetId);
			JsonObject skill = row("BpSkillList", "skillId", (int)set["skillId"]);
			JsonObject bp = ownedBp(u, bpSetId);
			JsonObject r = new JsonObject { ["newGetFlag"] = bp == null, ["unLockFlag"] = false, ["addSkillLevelFlag"] = false, ["autoSellFlag"] = false, ["price"] = 0 };
			if (bp == null) {
				u.List("UserBpList").Add(new JsonObject { ["bpSetId"] = bpSetId, ["count"] = n, ["useFlag"] = 0, ["level"] = 1, ["exp"] = 0,
					["skillLevel"] = skill != null ? 1 : 0, ["getBpAt"] = Now.ToString(TimeFormat) });
				return r;
			}
			int count = (int)bp["count"], rank = rankOf(set, count), skillLevel = (int)bp["skillLevel"];
			bool skillMax = skill == null || skillLevel >= (int)skill["maxLevel"];
			if (rank == rankOf(set, int.MaxValue) && skillMax) {
				int price = rule("AutoSellGold") * (int)set["grade"] * n;
				u.Add("Gold", price);
				r["autoSellFlag"] = true;
				r["price"] = price;
				return r;
			}
			bp["count"] = count + n;
			r["unLockFlag"] = rankOf(set, count + n) > rank;
			if (!skillMax) {
				bp["skillLevel"] = Math.Min((int)skill["maxLevel"], skillLevel + n);
				r["addSkillLevelFlag"] = true;
			}
			return r;
		}

		// count 枚で解放されているランク (DataBpSet.UnlockRank と同じ)
		static int rankOf(JsonObject set, int count)
		{
			for (int n = 6; n >= 1; n--) {
				if ((int)set["lv" + n + "BpId"] != 0 && count >= (int)set["lv" + n + "Unlock"]) return n;
			}
			return 0;
		}

		// フレンドランキング: 自分と友達のそのステージの最高点 (高い順)
		JsonObject friendRanking(NameValueCollection f, UserState u)
		{
			int stageId = num(f, "stageId");
			string kind;
			if (stage(stageId, out kind) == null) return fail(Code.DATA_READ);
			IEnumerable<UserState> people = users.Values.Where(o => o == u || u.Friends.Contains(o.UserId));
			JsonArray ranking = new JsonArray(people.Select(o => {
				JsonObject s = o.List("User" + kind + "StageList").Cast<JsonObject>().FirstOrDefault(x => (int)x["stageId"] == stageId);
				return new JsonObject {
					["stageId"] = stageId, ["userId"] = o.UserId, ["score"] = s != null ? (int)s["score"] : 0, ["star"] = s != null ? (int)s["star"] : 0,
					["isClear"] = s != null, ["bpSetId"] = (int)leader(o)["bpSetId"], ["isOwn"] = o == u,
				};
			}).OrderByDescending(s => (int)s["score"]).Select(s => (JsonNode)s).ToArray());
			JsonObject a = answer(u, "UserID", "Name");
			a["FriendStageList"] = ranking;
			a["UserFriendList"] = friendList(u);
			return a;
		}

		//---------------
		// BP の編成
		//---------------

		// リーダーは必須，サブは 0 (空き) か持っている別の BP．編成のチュートリアル (5) はここで終わり (6)
		JsonObject setUseUserBps(NameValueCollection f, UserState u)
		{
			int[] ids = { num(f, "leader"), num(f, "sub1"), num(f, "sub2") };
			if (ownedBp(u, ids[0]) == null) return fail(Code.INVALID_LEADER_NUMBER);
			List<int> chosen = ids.Where(id => id != 0).ToList();
			if (chosen.Any(id => ownedBp(u, id) == null) || chosen.Distinct().Count() != chosen.Count) return fail(Code.INVALID_MONSTER_DATA);
			foreach (JsonObject bp in rows(u.Data, "UserBpList")) bp["useFlag"] = Array.IndexOf(ids, (int)bp["bpSetId"]) + 1;
			if (u.Int("TutorialId") == 5) u.Data["TutorialId"] = 6;
			u.Data["TutorialFlag"] = u.Int("TutorialFlag") | 1;
			return ok();
		}

		//---------------
		// ガチャ
		//---------------

		// 期限内のガチャ
		IEnumerable<JsonObject> gachas()
		{
			return rows(master, "GachaMainList").Where(g => Now <= parseTime((string)g["endAt"]));
		}

		IEnumerable<JsonObject> lineup(int gachaId)
		{
			return ((JsonArray)master["Server"]["GachaRatioList"]).Cast<JsonObject>().Where(r => (int)r["gachaId"] == gachaId);
		}

		JsonArray rowsOf(string list, string key, int id)
		{
			return new JsonArray(rows(master, list).Where(r => (int)r[key] == id).Select(r => r.DeepClone()).ToArray());
		}

		// num 回引く: 代金 (charge × num) を buyType (1 クリスタル，2 ゴールド，3 フレンドポイント) で払い，比率で BP を選ぶ
		JsonObject buyGacha(NameValueCollection f, UserState u)
		{
			int gachaId = num(f, "gachaId"), n = num(f, "num");
			JsonObject g = gachas().FirstOrDefault(x => (int)x["gachaId"] == gachaId);
			if (g == null || n <= 0) return fail(Code.NO_GACHA_PERIOD);
			int buyType = (int)g["buyType"], price = (int)g["charge"] * n;
			string money = buyType == 1 ? "Crystal" : buyType == 2 ? "Gold" : "FriendPoint";
			if (u.Int(money) < price) return fail(buyType == 1 ? Code.GACHA_BUY_SHORT_CRYSTAL : buyType == 2 ? Code.GACHA_BUY_SHORT_GOLD : Code.LACK_FPOINT_GACHA);
			u.Add(money, -price);
			JsonObject a = answer(u, "Crystal", "Gold", "FriendPoint");
			JsonArray results = new JsonArray();
			for (int i = 0; i < n; i++) {
				int bpSetId = (int)draw(lineup(gachaId))["bpSetId"];
				JsonObject r = grantBp(u, bpSetId, 1);
				r["gachaId"] = gachaId;
				r["buyType"] = buyType;
				r["bpSetId"] = bpSetId;
				results.Add(r);
			}
			u.Own["GachaResult"] = results.DeepClone();
			a["UserGachaResultList"] = results;
			a["Gold"] = u.Int("Gold");
			return a;
		}

		//---------------
		// ショップと課金
		//---------------

		// 年齢が未設定か，今月の購入額にこの商品を足すと年齢の上限 (Rules.AgeLimitYen，0 は上限なし) を超えるか
		JsonObject isPurchaseLimit(NameValueCollection f, UserState u)
		{
			JsonObject item = row("ShopCrystalList", "shopId", num(f, "shopId"));
			if (item == null) return fail(Code.DATA_READ);
			int age = u.Int("AgeType");
			int limit = (int)master["Server"]["Rules"]["AgeLimitYen"][Math.Min(age, 3)];
			int spent = (int)(u.Record("Spent")[Now.ToString("yyyy-MM")] ?? 0);
			return ok(new JsonObject { ["isAgeNoSet"] = age == 0, ["isPurchaseLimit"] = age != 0 && limit > 0 && spent + (int)item["price"] > limit });
		}

		// Google Play のレシート (JSON: orderId, productId, developerPayload) を確かめて商品のクリスタルを足す．
		// 注文 ID は 1 回だけ使える．payload が発行したものでなければ SHOP_BUY_CRYSTAL_NOT_PAYLOAD
		JsonObject buyCrystal(NameValueCollection f, UserState u)
		{
			JsonObject item = row("ShopCrystalList", "shopId", num(f, "shopId"));
			if (item == null) return fail(Code.SHOP_BUY_CRISTE_PARAM_NG);
			JsonObject receipt;
			try {
				receipt = JsonNode.Parse(f["receipt"] ?? "") as JsonObject;
			} catch (Exception) {
				receipt = null;
			}
			string order = f["transactionId"] ?? "";
			if (receipt == null || (string)receipt["orderId"] != order || (string)receipt["productId"] != (string)item["productIdA"]) return fail(Code.SHOP_BUY_CRISTE_RECEIPT_NG);
			if (usedOrders.Contains(order)) return fail(Code.SHOP_BUY_CRISTE_SAME_FAIL);
			usedOrders.Add(order);
			if (!u.Record("Payloads").Remove((string)receipt["developerPayload"] ?? "")) return fail(Code.SHOP_BUY_CRYSTAL_NOT_PAYLOAD);
			u.Add("Crystal", (int)item["num"]);
			JsonObject spent = u.Record("Spent");
			string month = Now.ToString("yyyy-MM");
			spent[month] = (int)(spent[month] ?? 0) + (int)item["price"];
			return answer(u, "Crystal");
		}

		// DataShop の payType (0 クリスタル，1 ゴールド，2 フレンドポイント) で price × quantity を払い，num × quantity 個もらう (999 まで)
		JsonObject buyItem(NameValueCollection f, UserState u)
		{
			JsonObject shop = rows(master, "ShopList").FirstOrDefault(s => (int)s["itemId"] == num(f, "itemId"));
			int quantity = num(f, "quantity");
			if (shop == null || quantity <= 0) return fail(Code.DATA_READ);
			string[] money = { "Crystal", "Gold", "FriendPoint" };
			Code[] lack = { Code.SHOP_LACK_CRISTE, Code.SHOP_LACK_GOLDE, Code.LACK_FPOINT };
			int payType = (int)shop["payType"], total = (int)shop["price"] * quantity;
			if (u.Int(money[payType]) < total) return fail(lack[payType]);
			JsonObject item = u.List("UserItemList").Cast<JsonObject>().FirstOrDefault(i => (int)i["itemId"] == (int)shop["itemId"]);
			int have = item != null ? (int)item["num"] : 0, got = (int)shop["num"] * quantity;
			if (have + got > 999) return fail(Code.SHOP_MAX_ITEM);
			u.Add(money[payType], -total);
			grant(u, 4, (int)shop["itemId"], got);
			// 303 (ハートの器): ハートの上限がその param になり，満タンになる
			if ((int)shop["itemId"] == 303) {
				int max = (int)row("ItemList", "itemId", 303)["param"];
				u.Data["LifeMax"] = max;
				u.Data["Life"] = max;
			}
			return answer(u, "Crystal", "Gold", "FriendPoint", "UserItemList");
		}

		// 報酬を 1 つ (Bonus.BonusType: 1 クリスタル，2 ハート，3 ゴールド，4 アイテム，5 BP)
		void grant(UserState u, int bonusType, int bonus, int n)
		{
			switch (bonusType) {
			case 1: u.Add("Crystal", n); break;
			case 2: addLife(u, n); break;
			case 3: u.Add("Gold", n); break;
			case 4:
				JsonObject item = u.List("UserItemList").Cast<JsonObject>().FirstOrDefault(i => (int)i["itemId"] == bonus);
				if (item == null) u.List("UserItemList").Add(item = new JsonObject { ["itemId"] = bonus, ["num"] = 0 });
				item["num"] = Math.Min(999, (int)item["num"] + n);
				break;
			case 5: grantBp(u, bonus, n); break;
			}
		}

		void grant(UserState u, JsonNode bonus)
		{
			grant(u, (int)bonus["bonusType"], (int)bonus["bonus"], (int)bonus["bonusNum"]);
		}

		//---------------
		// ゲート
		//---------------

		// リージョンのいま当たっているゲート (通っていない一番前のもの) の UserGate．なければ作る．全部通っていれば null
		JsonObject gateOf(UserState u, int regionId)
		{
			JsonArray gates = u.List("UserGateList");
			foreach (int gateId in rows(master, "StageList").Where(s => (int)s["regionId"] == regionId && (int)s["gateId"] > 0).OrderBy(s => (int)s["id"]).Select(s => (int)s["gateId"]).Distinct()) {
				JsonObject g = gates.Cast<JsonObject>().FirstOrDefault(x => (int)x["gateId"] == gateId && (int)x["regionId"] == regionId);
				if (g == null) gates.Add(g = new JsonObject { ["gateId"] = gateId, ["regionId"] = regionId, ["status"] = 0, ["count"] = 0 });
				if ((int)g["status"] == 0) return g;
			}
			return null;
		}
	}
}
