// Stand-in for the game server's requests (see Requests.cs): login campaigns, the daily and the heaven roulette,
// the daily mission, bingo sheets, area complete bonuses and item codes.
// Their rewards are granted here to the user's state; the client adds the same rewards to its own copy (Bonus.Assign).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		void addEvents(Dictionary<string, Func<NameValueCollection, UserState, JsonObject>> t)
		{
			t["GetCampaign"] = getCampaign;
			// 1 日 1 回: 比率で当たりを選び，報酬を渡す
			t["GetRoulette"] = (f, u) => {
				if ((string)u.Own["RouletteDate"] == today()) return ok(new JsonObject { ["has"] = false, ["UserRouletteBonusList"] = new JsonArray() });
				u.Own["RouletteDate"] = today();
				JsonObject n = draw(((JsonArray)master["Server"]["Roulette"]).Cast<JsonObject>());
				grant(u, n);
				JsonObject r = new JsonObject();
				foreach (string k in new[] { "rouletteNumberId", "fortuneId", "isHit", "bonusName", "fortuneMessage", "fortuneColor", "fortuneColorCode", "fortuneItem" }) r[k] = n[k].DeepClone();
				return ok(new JsonObject { ["has"] = true, ["UserRoulette"] = r, ["UserRouletteBonusList"] = new JsonArray(bonusOf(n)) });
			};
			// payMode 0: フレンドポイント，1: クリスタルで回す．当たりならフィーバーの期限が付く
			t["GetHeavenRoulette"] = (f, u) => {
				JsonObject hr = (JsonObject)master["Server"]["HeavenRoulette"];
				bool byCrystal = num(f, "payMode") == 1;
				string money = byCrystal ? "Crystal" : "FriendPoint";
				int price = (int)hr[byCrystal ? "crystal" : "friendPoint"];
				if (u.Int(money) < price) return fail(byCrystal ? Code.ROULETTE_SHORT_CRYSTAL : Code.ROULETTE_LACK_FPOINT);
				u.Add(money, -price);
				JsonObject a = answer(u, "Crystal", "FriendPoint");
				JsonObject n = draw(((JsonArray)hr["numbers"]).Cast<JsonObject>());
				string fever = (bool)n["isHit"] ? Now.AddMinutes((int)hr["feverMinutes"]).ToString(TimeFormat) : "";
				if (fever != "") u.Own["FeverLimitAt"] = fever;
				grant(u, n);
				a["UserHeavenRoulette"] = new JsonObject {
					["rouletteNumberId"] = (int)n["rouletteNumberId"], ["isHit"] = (bool)n["isHit"], ["bonusName"] = (string)n["bonusName"],
					["fortuneMessage"] = (string)n["fortuneMessage"], ["feverLimitAt"] = fever,
				};
				a["UserHeavenRouletteBonusList"] = new JsonArray(bonusOf(n));
				return a;
			};
			t["GetUserDailyMission"] = (f, u) => ok(new JsonObject { ["UserDailyMission"] = dailyMission(u) });
			// 進みを足し，num に届いたら達成 (status 2) にして報酬を渡す
			t["UpdateUserCount"] = (f, u) => {
				JsonObject m = dailyMission(u), own = (JsonObject)u.Data["UserDailyMission"];
				if ((int)own["status"] == 0) {
					own["count"] = Math.Min((int)m["num"], (int)own["count"] + Math.Max(0, num(f, "step")));
					if ((int)own["count"] >= (int)m["num"]) {
						own["status"] = 2;
						grant(u, m);
					}
				}
				return ok(new JsonObject { ["status"] = (int)own["status"] });
			};
			t["GetUserBingoAll"] = (f, u) => {
				JsonObject b = bingo(u);
				int sheetId = (int)b["sheet"];
				if (!seen(b).Contains(sheetId)) ((JsonArray)b["seen"]).Add(sheetId);
				return sheetAnswer(u, sheetId);
			};
			t["GetUserBingo"] = (f, u) => {
				int sheetId = num(f, "sheetId");
				JsonObject b = bingo(u);
				return sheetId == (int)b["sheet"] || ((JsonArray)b["done"]).Any(d => (int)d == sheetId) ? sheetAnswer(u, sheetId) : fail(Code.NO_BINGO_PARAMETER);
			};
			t["GetUserEventBingoAll"] = (f, u) => {
				int sheetId = eventSheet(num(f, "eventId"));
				return sheetId == 0 ? fail(Code.NO_BINGO_PLAY_PERIOD) : sheetAnswer(u, sheetId);
			};
			// "type,count,value;" ごとに，そのシートの type と value が同じマスに count を足す
			t["UpdateUserBingoMission"] = (f, u) => {
				string kind;
				JsonObject st = stage(num(f, "stageId"), out kind);
				int sheetId = f["eventFlag"] == "1" ? (st != null ? eventSheet((int)st["eventId"]) : 0) : (int)bingo(u)["sheet"];
				JsonObject progress = (JsonObject)bingo(u)["progress"];
				foreach (string item in (f["missions"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries)) {
					int[] v = item.Split(',').Select(int.Parse).ToArray();
					foreach (JsonObject m in sheetMissions(sheetId).Where(m => (int)m["type"] == v[0] && (int)m["value"] == v[2])) {
						string id = m["missionId"].ToString();
						progress[id] = (int)(progress[id] ?? 0) + v[1];
					}
				}
				return ok();
			};
			t["GetUserBingoCount"] = (f, u) => {
				JsonObject b = bingo(u);
				int sheetId = (int)b["sheet"];
				JsonArray bonuses = (JsonArray)sheetAnswer(u, sheetId)["UserBingoBonusList"];
				return ok(new JsonObject {
					["count"] = bonuses.Count(x => (bool)x["availableState"] && !(bool)x["achieveState"]),
					["isNew"] = !seen(b).Contains(sheetId),
				});
			};
			// 揃った列の報酬を受け取る．シートが全部そろい報酬も全部受け取ったら次のシートへ
			t["SendBingoBonus"] = (f, u) => {
				JsonObject b = bingo(u), bonus = row("BingoBonusList", "bonusId", num(f, "bonusId"));
				if (bonus == null) return fail(Code.INVALID_BINGO_PARAMETER);
				int sheetId = (int)bonus["sheetId"];
				JsonObject state = sheetAnswer(u, sheetId);
				JsonNode mine = ((JsonArray)state["UserBingoBonusList"]).First(x => (int)x["bonusId"] == (int)bonus["bonusId"]);
				if (!(bool)mine["availableState"] || (bool)mine["achieveState"]) return fail(Code.INVALID_BINGO_PARAMETER);
				((JsonArray)b["achieved"]).Add((int)bonus["bonusId"]);
				grant(u, (int)bonus["bonusType"], (int)bonus["relatedId"], (int)bonus["count"]);
				JsonObject sheet = row("BingoSheetList", "sheetId", sheetId);
				bool allTaken = rows(master, "BingoBonusList").Where(x => (int)x["sheetId"] == sheetId).All(x => ((JsonArray)b["achieved"]).Any(a => (int)a == (int)x["bonusId"]));
				if (sheetId == (int)b["sheet"] && (bool)state["userBingoSheet"]["completeState"] && allTaken && (int)sheet["sheetNextId"] != 0) {
					((JsonArray)b["done"]).Add(sheetId);
					b["sheet"] = (int)sheet["sheetNextId"];
				}
				return ok();
			};
			// エリアの星がそろったら 1 度だけ
			t["SendAreaCompleteBonus"] = (f, u) => {
				int areaId = num(f, "areaId");
				foreach (string kind in new[] { "", "Event", "Hard" }) {
					JsonObject area = row(kind + "AreaList", "areaId", areaId);
					if (area == null) continue;
					JsonObject got = u.Record("AreaBonus");
					if (got[areaId.ToString()] != null) return fail(Code.DATA_END_BONUS_COMPLETE);
					JsonNode stars = areas(u, kind + "AreaList", kind + "StageList", "User" + kind + "StageList").First(a => (int)a["areaId"] == areaId);
					if ((int)stars["count"] < (int)stars["num"]) return fail(Code.DATA_READ);
					got[areaId.ToString()] = Now.ToString(TimeFormat);
					grant(u, row(kind + "AreaCompleteBonusList", "areaCompleteBonusId", (int)area["areaCompleteBonusId"]));
					return ok();
				}
				return fail(Code.DATA_READ);
			};
			// アイテムコード: 期間内で，コードが合い，まだ使っていなければ ItemCodeBonusList の報酬を渡す
			t["SendItemCodeBonus"] = (f, u) => {
				int itemCodeId = num(f, "itemCodeId");
				JsonObject ic = row("ItemCodeList", "itemCodeId", itemCodeId);
				JsonNode code = ((JsonArray)master["Server"]["ItemCodes"]).FirstOrDefault(c => (int)c["itemCodeId"] == itemCodeId);
				if (ic == null || code == null || !string.Equals((string)code["code"], (f["code"] ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) return fail(Code.INVALID_ITEM_CODE);
				if (Now < parseTime((string)ic["startAt"])) return fail(Code.INVALID_ITEM_CODE_NO_PUBLISH);
				if (Now > parseTime((string)ic["endAt"])) return fail(Code.INVALID_ITEM_CODE_PAST_PUBLISH);
				JsonObject used = u.Record("ItemCodes");
				if (used[itemCodeId.ToString()] != null) return fail(Code.INVALID_ITEM_CODE_NO_MULTIPLE_JOIN);
				used[itemCodeId.ToString()] = Now.ToString(TimeFormat);
				foreach (JsonObject bonus in rows(master, "ItemCodeBonusList").Where(x => (int)x["itemCodeId"] == itemCodeId)) grant(u, bonus);
				return ok();
			};
		}

		static JsonObject bonusOf(JsonNode n)
		{
			return new JsonObject { ["bonusType"] = (int)n["bonusType"], ["bonus"] = (int)n["bonus"], ["bonusNum"] = (int)n["bonusNum"] };
		}

		// 報酬の名前 (例 "ゴールド×500")
		string bonusName(JsonNode n)
		{
			int type = (int)n["bonusType"], id = (int)n["bonus"];
			string name = type == 1 ? "クリスタル" : type == 2 ? "ハート" : type == 3 ? "ゴールド" : type == 4 ? (string)row("ItemList", "itemId", id)["name"] : (string)row("BpSetList", "bpSetId", id)["name"];
			return name + "×" + (int)n["bonusNum"];
		}

		// 期間中のキャンペーンごとに 1 日 1 回: 次の日の報酬 (CampaignBonusList の day) を渡す
		JsonObject getCampaign(NameValueCollection f, UserState u)
		{
			JsonArray list = new JsonArray(), bonuses = new JsonArray();
			JsonObject record = u.Record("Campaign");
			foreach (JsonObject c in ((JsonArray)master["Server"]["Campaigns"]).Cast<JsonObject>().Where(within)) {
				int id = (int)c["campaignId"];
				JsonNode st = record[id.ToString()];
				int day = (st != null ? (int)st["day"] : 0) + 1;
				List<JsonObject> rowsOfDay = rows(master, "CampaignBonusList").Where(x => (int)x["campaignId"] == id && (int)x["day"] == day).ToList();
				if ((st != null && (string)st["date"] == today()) || rowsOfDay.Count == 0) continue;
				record[id.ToString()] = new JsonObject { ["day"] = day, ["date"] = today() };
				foreach (JsonObject x in rowsOfDay) {
					grant(u, x);
					JsonObject b = bonusOf(x);
					b["campaignId"] = id;
					b["imageId"] = (int)x["imageId"];
					bonuses.Add(b);
				}
				JsonObject next = rows(master, "CampaignBonusList").FirstOrDefault(x => (int)x["campaignId"] == id && (int)x["day"] == day + 1);
				list.Add(new JsonObject {
					["campaignId"] = id, ["categoryId"] = (int)c["categoryId"], ["day"] = day, ["title"] = (string)c["title"], ["bonusName"] = (string)c["bonusName"],
					["nextBonus"] = next != null ? bonusName(next) : "", ["startAt"] = (string)c["startAt"], ["endAt"] = (string)c["endAt"],
				});
			}
			return ok(new JsonObject { ["has"] = list.Count > 0, ["UserCampaignList"] = list, ["UserCampaignBonusList"] = bonuses });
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

		//---------------
		// ビンゴ: Own.Bingo = { sheet: いまのシート, progress: {missionId: 進み}, achieved: [受け取った bonusId], seen: [開いたシート], done: [終えたシート] }
		//---------------

		JsonObject bingo(UserState u)
		{
			JsonObject b = u.Record("Bingo");
			if (b["sheet"] == null) {
				HashSet<int> eventSheets = new HashSet<int>(((JsonArray)master["Server"]["EventBingo"]).Select(e => (int)e["sheetId"]));
				b["sheet"] = rows(master, "BingoSheetList").Select(s => (int)s["sheetId"]).Where(id => !eventSheets.Contains(id)).Min();
				b["progress"] = new JsonObject();
				b["achieved"] = new JsonArray();
				b["seen"] = new JsonArray();
				b["done"] = new JsonArray();
			}
			return b;
		}

		static List<int> seen(JsonObject b)
		{
			return ((JsonArray)b["seen"]).Select(s => (int)s).ToList();
		}

		// 開催中のイベントのシート (なければ 0)
		int eventSheet(int eventId)
		{
			JsonObject ev = row("EventList", "eventId", eventId);
			JsonNode e = ((JsonArray)master["Server"]["EventBingo"]).FirstOrDefault(x => (int)x["eventId"] == eventId);
			return ev != null && e != null && released(ev) ? (int)e["sheetId"] : 0;
		}

		List<JsonObject> sheetMissions(int sheetId)
		{
			return rows(master, "BingoMissionList").Where(m => (int)m["sheetId"] == sheetId).OrderBy(m => (int)m["number"]).ToList();
		}

		// シートの状態: マス (position = number，type 1 は最初から空いたマス)，揃った列 (行，列，斜め) と報酬，全部そろったか
		JsonObject sheetAnswer(UserState u, int sheetId)
		{
			JsonObject b = bingo(u), progress = (JsonObject)b["progress"];
			List<JsonObject> missions = sheetMissions(sheetId);
			JsonArray cells = new JsonArray();
			HashSet<int> open = new HashSet<int>();
			foreach (JsonObject m in missions) {
				int current = (int)(progress[m["missionId"].ToString()] ?? 0);
				bool clear = (int)m["type"] == 1 || current >= (int)m["count"];
				if (clear) open.Add((int)m["number"]);
				cells.Add(new JsonObject { ["missionId"] = (int)m["missionId"], ["position"] = (int)m["number"], ["current"] = current, ["clearState"] = clear });
			}
			int edge = (int)Math.Round(Math.Sqrt(missions.Count));
			List<int[]> lines = new List<int[]>();
			for (int i = 0; i < edge; i++) {
				lines.Add(Enumerable.Range(0, edge).Select(x => i * edge + x + 1).ToArray());
				lines.Add(Enumerable.Range(0, edge).Select(y => y * edge + i + 1).ToArray());
			}
			lines.Add(Enumerable.Range(0, edge).Select(i => i * edge + i + 1).ToArray());
			lines.Add(Enumerable.Range(0, edge).Select(i => i * edge + edge - i).ToArray());
			List<int[]> done = lines.Where(l => l.All(open.Contains)).ToList();
			JsonArray bonuses = new JsonArray(rows(master, "BingoBonusList").Where(x => (int)x["sheetId"] == sheetId).Select(x => {
				int need = (int)x["bingoType"];
				return (JsonNode)new JsonObject {
					["bonusId"] = (int)x["bonusId"],
					["positionStr"] = done.Count >= need ? string.Join(";", done.Take(need).Select(l => string.Join(",", l))) : "",
					["achieveState"] = ((JsonArray)b["achieved"]).Any(a => (int)a == (int)x["bonusId"]),
					["availableState"] = done.Count >= need,
				};
			}).ToArray());
			return ok(new JsonObject {
				["UserBingoMissionList"] = cells, ["UserBingoBonusList"] = bonuses,
				["userBingoSheet"] = new JsonObject { ["sheetId"] = sheetId, ["completeState"] = open.Count == missions.Count },
			});
		}
	}
}
