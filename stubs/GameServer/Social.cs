// Stand-in for the game server's requests (see Requests.cs): the mailbox, friends, help requests and invites.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		// メールの種類 (クライアントの MailBox.MailType)
		enum Mail { HEART_FAVOR = 1, FRIEND_REQUEST = 2, NOTIF_FROM_OP = 3, UNLOCK_REQUEST = 4, HEART_REQUEST = 5, UNLOCK_FAVOR = 6 }

		void addSocial(Dictionary<string, Func<NameValueCollection, UserState, JsonObject>> t)
		{
			t["GetAllUserReceiveBox"] = (f, u) => mailAnswer(u);
			t["GetUserReceiveBox"] = (f, u) => {
				JsonObject m = mailOf(u, num(f, "receiveBoxId"));
				if (m == null) return fail(Code.DATA_READ);
				// ゲートのお願いは助けるまで未読のまま
				if ((int)m["incentiveType"] != (int)Mail.UNLOCK_FAVOR) m["readFlag"] = true;
				claim(u, m);
				return mailAnswer(u, "Crystal", "Life", "LifeRecoverAt");
			};
			t["DeleteAllredyRead"] = (f, u) => {
				foreach (JsonObject m in box(u).ToList().Where(m => (bool)m["readFlag"] && !unclaimed(m))) u.List("UserReceiveBoxList").Remove(m);
				return mailAnswer(u);
			};
			t["DeleteReceiveBox"] = (f, u) => {
				JsonObject m = mailOf(u, num(f, "receiveBoxId"));
				if (m == null) return fail(Code.DATA_READ);
				u.List("UserReceiveBoxList").Remove(m);
				// 一覧は返さない: 端末は自分の一覧から消して描き直す (MailBox.delete)
				return ok();
			};
			t["GetAllHeart"] = (f, u) => {
				if (u.Int("Life") >= u.Int("LifeMax")) return fail(Code.ALREADY_LIFE_LIMIT);
				foreach (JsonObject m in box(u).Where(unclaimed).Reverse()) {
					m["readFlag"] = true;
					claim(u, m);
				}
				return mailAnswer(u, "Life", "LifeRecoverAt");
			};
			t["SearchFriend"] = (f, u) => {
				UserState o = byId(num(f, "userId"));
				return o == null ? fail(Code.NO_FRIEND) : ok(new JsonObject { ["UserFriend"] = friend(o) });
			};
			t["ApplyFriend"] = (f, u) => {
				UserState o = byId(num(f, "userId"));
				if (o == null) return fail(Code.NO_FRIEND);
				if (o == u) return fail(Code.INVALID_APPROVE_PARAMETER);
				if (u.Friends.Contains(o.UserId) || requestsFrom(o, u.UserId, Mail.FRIEND_REQUEST).Any()) return fail(Code.INVALID_REQUEST_RECEIVE);
				sendMail(o, u, Mail.FRIEND_REQUEST, "友達申請", u.Str("Name") + "さんから友達申請が届きました。");
				return ok();
			};
			t["ApproveFriend"] = (f, u) => {
				UserState o = byId(num(f, "userId"));
				List<JsonObject> asked = requestsFrom(u, num(f, "userId"), Mail.FRIEND_REQUEST).ToList();
				if (o == null || asked.Count == 0) return fail(Code.INVALID_APPROVE_PARAMETER);
				if (u.Friends.Count >= rule("FriendMax") || o.Friends.Count >= rule("FriendMax")) return fail(Code.INVALID_APPROVE_FULL);
				u.Friends.Add(o.UserId);
				o.Friends.Add(u.UserId);
				foreach (JsonObject m in asked) u.List("UserReceiveBoxList").Remove(m);
				JsonObject a = mailAnswer(u);
				a["UserFriend"] = friend(o);
				a["UserFriendList"] = friendList(u);
				return a;
			};
			t["DisapproveFriend"] = (f, u) => {
				List<JsonObject> asked = requestsFrom(u, num(f, "userId"), Mail.FRIEND_REQUEST).ToList();
				if (asked.Count == 0) return fail(Code.INVALID_APPROVE_PARAMETER);
				foreach (JsonObject m in asked) u.List("UserReceiveBoxList").Remove(m);
				return mailAnswer(u);
			};
			// ハートを贈る (1 人に 1 日 1 回)．その人からのお礼とお願いのメールは読んだことにする
			t["SendHeart"] = (f, u) => {
				UserState o = byId(num(f, "userId"));
				if (o == null) return fail(Code.NO_FRIEND);
				JsonObject sent = u.Record("HeartSent");
				if ((string)sent[o.UserId.ToString()] == today()) return fail(Code.INVALID_HEART_SEND);
				sent[o.UserId.ToString()] = today();
				sendMail(o, u, Mail.HEART_FAVOR, "ハートが届きました", u.Str("Name") + "さんからハートが届きました。", new JsonObject { ["heart"] = 1 });
				foreach (Mail type in new[] { Mail.HEART_FAVOR, Mail.UNLOCK_REQUEST, Mail.HEART_REQUEST }) {
					foreach (JsonObject m in requestsFrom(u, o.UserId, type)) m["readFlag"] = true;
				}
				u.Add("FriendPoint", rule("HeartFriendPoint"));
				return mailAnswer(u, "FriendPoint");
			};
			// ゲートのお願いに応える: 頼んだ人のゲートの助けが 1 つ増え，お礼のメールが届く
			t["SendUnlock"] = (f, u) => {
				UserState o = byId(num(f, "userId"));
				JsonObject m = mailOf(u, num(f, "receiveBoxId"));
				if (o == null || m == null || (int)m["incentiveType"] != (int)Mail.UNLOCK_FAVOR || (int)m["noticeUserId"] != o.UserId) return fail(Code.DATA_READ);
				if ((bool)m["readFlag"]) return fail(Code.INVALID_REQUEST_RECEIVE);
				m["readFlag"] = true;
				JsonObject g = o.List("UserGateList").Cast<JsonObject>().FirstOrDefault(x => (int)x["gateId"] == (int)m["hidden"]["gateId"] && (int)x["regionId"] == (int)m["hidden"]["regionId"]);
				if (g != null && (int)g["status"] == 0) g["count"] = (int)g["count"] + 1;
				sendMail(o, u, Mail.UNLOCK_REQUEST, "ゲートを開けました", u.Str("Name") + "さんがゲートを開けるのを手伝ってくれました。");
				u.Add("FriendPoint", rule("UnlockFriendPoint"));
				return mailAnswer(u, "FriendPoint");
			};
			t["GetHelpLifeFriendList"] = (f, u) => ok(new JsonObject { ["UserFriendList"] = helpList(u, "AskedLife") });
			t["GetHelpUnlockFriendList"] = (f, u) => ok(new JsonObject { ["UserFriendList"] = helpList(u, "AskedUnlock") });
			t["SendHelpLife"] = (f, u) => ask(f, u, Mail.HEART_REQUEST, "AskedLife", null);
			t["SendHelpUnlock"] = (f, u) => {
				JsonObject g = gateOf(u, num(f, "regionId"));
				return g == null ? fail(Code.DATA_READ) : ask(f, u, Mail.UNLOCK_FAVOR, "AskedUnlock", g);
			};
			// 招待コード: 9 桁，Rules.InviteDays 日有効
			t["PublishInviteCode"] = (f, u) => {
				string code;
				do {
					code = random.Next(100000000, 1000000000).ToString();
				} while (users.Values.Any(o => (string)o.Data["InviteCode"] == code));
				u.Data["InviteCode"] = code;
				u.Data["InviteCodeGeneratedAt"] = Now.ToString(TimeFormat);
				return answer(u, "InviteCode", "InviteCodeGeneratedAt");
			};
			// 招待された人が 1 度だけ，ステージ Rules.InviteStage (地図ではその +1 番) をクリアしてから: 招待した人の成功数が増え，自分はクリスタルをもらう
			t["ConfirmInviteCode"] = (f, u) => {
				string code = num(f, "code").ToString();
				UserState inviter = users.Values.FirstOrDefault(o => (string)o.Data["InviteCode"] == code);
				if (u.Own["InvitedBy"] != null) return fail(Code.INVITATION_INVAID_3);
				if (inviter == null) return fail(Code.INVITATION_INVAID_2);
				if (inviter == u) return fail(Code.INVITATION_INVAID);
				if (parseTime(inviter.Str("InviteCodeGeneratedAt")).AddDays(rule("InviteDays")) < Now) return fail(Code.INVITATION_HAS_EXPIRATION);
				if (!rows(u.Data, "UserStageList").Any(s => (int)s["stageId"] == rule("InviteStage"))) return fail(Code.INVITATION_NOT_PLAYED_STAGE);
				u.Own["InvitedBy"] = inviter.UserId;
				inviter.Add("InviteSuccessCount", 1);
				u.Add("Crystal", rule("InviteCrystal"));
				JsonObject a = answer(u, "Crystal");
				a["UserFriend"] = friend(inviter);
				return a;
			};
			// 招待の成功 5, 10, 15 人ごとの報酬 (BP 2007 を 1 枚ずつ)．まだ渡していない段数が InviteSuccessFlag
			t["GetInviteSuccessBonus"] = (f, u) => {
				int count = u.Int("InviteSuccessCount"), tiers = Math.Min(3, count / 5), given = (int)(u.Own["InviteTiers"] ?? 0);
				for (int i = given; i < tiers; i++) grantBp(u, 2007, 1);
				u.Own["InviteTiers"] = Math.Max(given, tiers);
				u.Data["InviteSuccessFlag"] = Math.Max(0, tiers - given);
				return answer(u, "InviteSuccessFlag", "InviteSuccessCount");
			};
		}

		static string today()
		{
			return Now.ToString("yyyy-MM-dd");
		}

		IEnumerable<JsonObject> box(UserState u)
		{
			return u.List("UserReceiveBoxList").Cast<JsonObject>();
		}

		JsonObject mailOf(UserState u, int receiveBoxId)
		{
			return box(u).FirstOrDefault(m => (int)m["receiveBoxId"] == receiveBoxId);
		}

		// その人から届いた type のメール
		IEnumerable<JsonObject> requestsFrom(UserState u, int fromUserId, Mail type)
		{
			return box(u).Where(m => (int)m["noticeUserId"] == fromUserId && (int)m["incentiveType"] == (int)type);
		}

		// 受け取り箱 (新しい順)．サーバーだけの項目 (hidden: 添付のクリスタル，ハート，お願いのゲート) は送らない
		JsonArray mails(UserState u)
		{
			return new JsonArray(box(u).Select(m => {
				JsonObject c = (JsonObject)m.DeepClone();
				c.Remove("hidden");
				return (JsonNode)c;
			}).ToArray());
		}

		JsonObject mailAnswer(UserState u, params string[] keys)
		{
			JsonObject a = answer(u, keys);
			a["UserReceiveBoxList"] = mails(u);
			return a;
		}

		void sendMail(UserState to, UserState from, Mail type, string title, string message, JsonObject hidden = null)
		{
			int id = Math.Max((int)(to.Own["LastMailId"] ?? 0), box(to).Select(m => (int)m["receiveBoxId"]).DefaultIfEmpty(0).Max()) + 1;
			to.Own["LastMailId"] = id;
			to.List("UserReceiveBoxList").Insert(0, new JsonObject {
				["receiveBoxId"] = id, ["noticeUserId"] = from.UserId, ["incentiveType"] = (int)type, ["bpSetId"] = (int)leader(from)["bpSetId"],
				["readFlag"] = false, ["sender"] = from.Str("Name"), ["passAt"] = Now.ToString(TimeFormat), ["title"] = title, ["message"] = message,
				["hidden"] = hidden ?? new JsonObject(),
			});
		}

		static bool unclaimed(JsonObject m)
		{
			JsonNode h = m["hidden"];
			return h != null && ((int)(h["crystal"] ?? 0) > 0 || (int)(h["heart"] ?? 0) > 0);
		}

		// 添付を受け取る．ハートは満タンなら残す
		void claim(UserState u, JsonObject m)
		{
			JsonNode h = m["hidden"];
			if (h == null) return;
			if ((int)(h["crystal"] ?? 0) > 0) {
				u.Add("Crystal", (int)h["crystal"]);
				h["crystal"] = 0;
			}
			if ((int)(h["heart"] ?? 0) > 0 && u.Int("Life") < u.Int("LifeMax")) {
				addLife(u, (int)h["heart"]);
				h["heart"] = 0;
			}
		}

		// 友達と，今日まだお願いできるか (isSend: StatusControllerNGUI は isSend の友達だけを選ばせる)
		JsonArray helpList(UserState u, string askedKey)
		{
			JsonObject asked = u.Record(askedKey);
			JsonArray list = friendList(u);
			foreach (JsonObject fr in list.Cast<JsonObject>()) fr["isSend"] = (string)asked[fr["friendId"].ToString()] != today();
			return list;
		}

		// 友達 (カンマ区切りの ID) にお願いのメールを送る (1 人に 1 日 1 回)．ゲートのお願いにはそのゲートを付ける
		JsonObject ask(NameValueCollection f, UserState u, Mail type, string askedKey, JsonObject gate)
		{
			List<UserState> to = new List<UserState>();
			foreach (string id in (f["friendIds"] ?? "").Split(',')) {
				int friendId;
				if (!int.TryParse(id, out friendId) || !u.Friends.Contains(friendId)) return fail(Code.NO_FRIEND);
				to.Add(byId(friendId));
			}
			JsonObject asked = u.Record(askedKey);
			foreach (UserState o in to.Where(o => (string)asked[o.UserId.ToString()] != today())) {
				asked[o.UserId.ToString()] = today();
				if (gate == null) {
					sendMail(o, u, type, "ハートをください", u.Str("Name") + "さんがハートを欲しがっています。");
				} else {
					sendMail(o, u, type, "ゲートを開けてください", u.Str("Name") + "さんがゲートを開ける手伝いを頼んでいます。",
						new JsonObject { ["gateId"] = (int)gate["gateId"], ["regionId"] = (int)gate["regionId"] });
				}
			}
			return gate == null ? ok() : answer(u, "UserGateList");
		}
	}
}
