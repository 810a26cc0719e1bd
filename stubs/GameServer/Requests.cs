// Stand-in for the game server's requests: each one computes its answer from the user's state and the master data.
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
		DATA_GET = 13,
		DATA_READ = 100,
		LACK_HEART = 158,
		INVALID_MOVE_CODE = 179,
		INVALID_MOVE_CODE_2 = 182,
		INVALID_MOVE_CODE_3 = 183,
	}

	public partial class Server
	{
		const int LifeRecoverMinutes = 20;

		// 要求名 → 処理．ユーザーが要るものはユーザー不明なら DATA_GET
		readonly Dictionary<string, Func<NameValueCollection, UserState, JsonObject>> requests;

		Dictionary<string, Func<NameValueCollection, UserState, JsonObject>> makeRequests()
		{
			return new Dictionary<string, Func<NameValueCollection, UserState, JsonObject>> {
				["IsExaminationByIos"] = (f, u) => ok(new JsonObject { ["IsExamination"] = master["IsExamination"].DeepClone() }),
				["CreateUserData"] = createUserData,
				["GetServerMasterData"] = (f, u) => ok((JsonObject)masterAnswer.DeepClone()),
				["GetServerUserData"] = (f, u) => ok(userRecord(u)),
				["GetAllUserFriend"] = (f, u) => ok(new JsonObject { ["UserFriendList"] = friendList(u) }),
				["CreateUserPushNotification"] = (f, u) => { u.PushToken = f["token"]; return ok(); },
				["CheckTakeoverCode"] = checkTakeoverCode,
				["TakeoverUserData"] = takeoverUserData,
				["StartStage"] = startStage,
			};
		}

		static readonly HashSet<string> withoutUser = new HashSet<string> { "IsExaminationByIos", "CreateUserData", "GetServerMasterData" };

		JsonObject createUserData(NameValueCollection f, UserState u)
		{
			string uuid = f["uuid"] ?? "";
			if (uuid == "" || users.ContainsKey(uuid)) return fail(Code.DATA_GET);
			string now = Now.ToString(TimeFormat);
			u = new UserState { Uuid = uuid, UserId = ++lastUserId, LastPlayAt = Now, Data = (JsonObject)newUser.DeepClone() };
			u.Data["UserID"] = u.UserId.ToString();
			if (!string.IsNullOrEmpty(f["name"])) u.Data["Name"] = f["name"];
			u.Data["LifeRecoverAt"] = now;
			foreach (JsonObject bp in rows(u.Data, "UserBpList")) bp["getBpAt"] = now;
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
				["isSend"] = false, ["lastPlayAt"] = o.LastPlayAt.ToString(TimeFormat),
			};
		}

		JsonObject leader(UserState u)
		{
			return rows(u.Data, "UserBpList").First(bp => (int)bp["useFlag"] == 1);
		}

		// 今日のデイリーミッション．期限が過ぎていれば日替わりで次を割り当てる
		JsonObject dailyMission(UserState u)
		{
			JsonObject m = u.Data["UserDailyMission"] as JsonObject;
			if (m == null || parseTime((string)m["limitAt"]) < Now) {
				JsonArray list = (JsonArray)master["DailyMissionList"];
				JsonNode pick = list[(int)(Now.Date.Ticks / TimeSpan.TicksPerDay % list.Count)];
				m = new JsonObject {
				["missionId"] = (int)pick["missionId"], ["status"] = 0, ["count"] = 0,
				["limitAt"] = Now.Date.AddDays(1).AddSeconds(-1).ToString(TimeFormat),
				};
				u.Data["UserDailyMission"] = m;
			}
			JsonObject r = (JsonObject)row("DailyMissionList", "missionId", (int)m["missionId"]).DeepClone();
			foreach (var e in m) r[e.Key] = e.Value.DeepClone();
			return r;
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

		// ステージ開始: ハートを 1 つ使い (通常のハート，なければ追加ハート)，助っ人を選ぶ
		JsonObject startStage(NameValueCollection f, UserState u)
		{
			int stageId;
			int.TryParse(f["stageId"], out stageId);
			bool isEvent = row("EventStageList", "id", stageId) != null;
			if (!isEvent && row("StageList", "id", stageId) == null && row("HardStageList", "id", stageId) == null) return fail(Code.DATA_READ);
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
			return ok(new JsonObject {
				["Life"] = u.Int("Life"), ["ExtraLife"] = u.Int("ExtraLife"), ["LifeRecoverAt"] = u.Str("LifeRecoverAt"),
				["eventFlag"] = isEvent,
				["UserHelp"] = new JsonObject {
				["userId"] = h.UserId, ["bpSetId"] = (int)leaderBp["bpSetId"], ["lastStageId"] = h.Int("LatestStage"),
				["level"] = h.Int("Level"), ["name"] = h.Str("Name"), ["isFriendApply"] = u.Friends.Contains(h.UserId),
				["leaderBp"] = bpRecord(h, leaderBp),
				},
			});
		}
	}
}
