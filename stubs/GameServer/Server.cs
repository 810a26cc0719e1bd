// Stand-in for the game server: an HttpListener on 127.0.0.1 that takes GameAPI's POSTs at /i.php and answers JSON; a GET (an image or asset bundle of the resource hosts) gets an empty file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GameServer
{
	/// <summary>
	/// One player's state. Data is the record under the client's UserData member names (lists as arrays);
	/// Own is what only the server keeps (total exp, payloads, bingo progress, dates of daily things ...).
	/// </summary>
	public class UserState
	{
		public string Uuid;
		public int UserId;
		public string PushToken;
		public DateTime LastPlayAt;
		public List<int> Friends = new List<int>();
		public JsonObject Data;
		public JsonObject Own = new JsonObject();

		public int Int(string key) { return (int)Data[key]; }
		public string Str(string key) { return (string)Data[key]; }
		public void Add(string key, int delta) { Data[key] = Int(key) + delta; }

		/// <summary>The list Data[key], made empty when missing.</summary>
		public JsonArray List(string key)
		{
			if (Data[key] == null) Data[key] = new JsonArray();
			return (JsonArray)Data[key];
		}

		/// <summary>The server-only record Own[key], made empty when missing.</summary>
		public JsonObject Record(string key)
		{
			if (Own[key] == null) Own[key] = new JsonObject();
			return (JsonObject)Own[key];
		}
	}

	/// <summary>
	/// The server: master data and a new user's state come from data/ (master.json, new_user.json, enemy/*.xml);
	/// each user's state lives in memory keyed by UUID. Requests are in Requests.cs, Social.cs and Events.cs.
	/// </summary>
	public partial class Server
	{
		const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

		readonly HttpListener listener = new HttpListener();
		readonly JsonObject master;          // master.json (its "Server" part is never sent)
		readonly JsonObject masterAnswer;    // GetServerMasterData's answer
		/// <summary>A new user's state (data/new_user.json); a test may change it before the app creates its account.</summary>
		public readonly JsonObject NewUser;
		readonly UserState passerBy;         // the helper when no other player exists
		readonly Dictionary<string, UserState> users = new Dictionary<string, UserState>();
		readonly Dictionary<string, (int userId, DateTime limitAt)> takeoverCodes = new Dictionary<string, (int, DateTime)>();
		readonly HashSet<string> usedOrders = new HashSet<string>();   // 課金の注文 ID (1 回だけ使える)
		/// <summary>Draws (gacha, roulettes, helpers ...); a test may seed it.</summary>
		public Random random = new Random();
		int lastUserId;
		string stateFile;                    // where the users are kept between runs (null: memory only)

		public string Url { get; private set; }

		/// <summary>The operator's switches (kept in the state file too): while Maintenance is set every request answers
		/// MAINTENANCE; an app older than MinAppVersion (the "version" it sends, e.g. 201) gets VERSION_UP.</summary>
		public bool Maintenance;
		public int MinAppVersion;

		/// <summary>Server time: Japan time.</summary>
		static DateTime Now { get { return DateTime.UtcNow.AddHours(9); } }

		Server(string dataDir)
		{
			master = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "master.json")));
			NewUser = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "new_user.json")));
			masterAnswer = (JsonObject)master.DeepClone();
			masterAnswer.Remove("Server");
			JsonObject tables = new JsonObject();
			foreach (var e in (JsonObject)master["EnemySetTableDic"])
				tables[e.Key] = File.ReadAllText(Path.Combine(dataDir, "enemy", (string)e.Value));
			masterAnswer["EnemySetTableDic"] = tables;
			JsonObject helper = (JsonObject)master["Server"]["Helper"].DeepClone();
			requests = makeRequests();
			passerBy = new UserState { Uuid = "", UserId = int.Parse((string)helper["UserID"]), Data = helper };
		}

		/// <summary>Starts listening on 127.0.0.1:port (0 = a free port); users are loaded from and saved to stateFile when given.</summary>
		public static Server Start(string dataDir = null, int port = 0, string stateFile = null)
		{
			Server s = new Server(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
			s.stateFile = stateFile;
			if (stateFile != null && File.Exists(stateFile)) s.load();
			if (port == 0) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			s.Url = "http://127.0.0.1:" + port;
			s.listener.Prefixes.Add(s.Url + "/");
			s.listener.Start();
			new Thread(s.serve) { IsBackground = true }.Start();
			return s;
		}

		public void Stop()
		{
			listener.Close();
		}

		/// <summary>The state of the user with that UUID, or null.</summary>
		public UserState GetUser(string uuid)
		{
			lock (users) {
				UserState u;
				return users.TryGetValue(uuid ?? "", out u) ? u : null;
			}
		}

		/// <summary>Issues a takeover code (16 characters, valid 7 days) for the user; PublishTakeoverCode uses this too.</summary>
		public string IssueTakeoverCode(string uuid)
		{
			lock (users) {
				UserState u = users[uuid];
				const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
				string code = new string(Enumerable.Range(0, 16).Select(i => letters[random.Next(letters.Length)]).ToArray());
				DateTime limitAt = Now.AddDays(7);
				takeoverCodes[code] = (u.UserId, limitAt);
				u.Data["DeviceChangeCode"] = code;
				u.Data["DeviceChangeCodeLimitAt"] = limitAt.ToString(TimeFormat);
				return code;
			}
		}

		void serve()
		{
			while (true) {
				HttpListenerContext c;
				try {
					c = listener.GetContext();
				} catch (Exception) {
					return;     // stopped
				}
				string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
				string answer = "";
				if (c.Request.HttpMethod == "GET") {
					// 画像やアセットバンドルの置き場 (res.*.example): 中身の無いファイル
				} else if (c.Request.HttpMethod != "POST" || c.Request.Url.AbsolutePath != "/i.php") {
					c.Response.StatusCode = 404;
				} else {
					try {
						lock (users) {
							answer = handle(HttpUtility.ParseQueryString(body)).ToJsonString();
							save();
						}
					} catch (Exception e) {
						Console.WriteLine("GameServer: " + e);
						c.Response.StatusCode = 500;
					}
				}
				byte[] bytes = Encoding.UTF8.GetBytes(answer);
				c.Response.ContentType = "application/json; charset=utf-8";
				c.Response.OutputStream.Write(bytes, 0, bytes.Length);
				c.Response.Close();
			}
		}

		JsonObject handle(NameValueCollection form)
		{
			string api = form["api"] ?? "";
			UserState user;
			users.TryGetValue(form["uuid"] ?? "", out user);
			Func<NameValueCollection, UserState, JsonObject> request;
			JsonObject answer;
			int version;
			if (Maintenance) {
				answer = fail(Code.MAINTENANCE);
			} else if (int.TryParse(form["version"], out version) && version < MinAppVersion) {
				answer = fail(Code.VERSION_UP);
			} else if (!requests.TryGetValue(api, out request) || (user == null && !withoutUser.Contains(api))) {
				answer = fail(Code.DATA_GET);
			} else {
				if (user != null) {
					recoverLife(user);
					user.LastPlayAt = Now;
				}
				answer = request(form, user);
			}
			answer["serverTime"] = Now.ToString(TimeFormat);
			return (JsonObject)wire(answer);
		}

		void save()
		{
			if (stateFile == null) return;
			JsonArray list = new JsonArray();
			foreach (UserState u in users.Values)
				list.Add(new JsonObject { ["Uuid"] = u.Uuid, ["UserId"] = u.UserId, ["PushToken"] = u.PushToken, ["LastPlayAt"] = u.LastPlayAt,
					["Friends"] = new JsonArray(u.Friends.Select(f => (JsonNode)f).ToArray()), ["Data"] = u.Data.DeepClone(), ["Own"] = u.Own.DeepClone() });
			JsonObject codes = new JsonObject();
			foreach (var c in takeoverCodes) codes[c.Key] = new JsonObject { ["UserId"] = c.Value.userId, ["LimitAt"] = c.Value.limitAt };
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(stateFile)));
			File.WriteAllText(stateFile, new JsonObject { ["LastUserId"] = lastUserId, ["Users"] = list, ["TakeoverCodes"] = codes,
				["UsedOrders"] = new JsonArray(usedOrders.Select(o => (JsonNode)o).ToArray()), ["Maintenance"] = Maintenance, ["MinAppVersion"] = MinAppVersion }.ToJsonString());
		}

		void load()
		{
			JsonObject state = (JsonObject)JsonNode.Parse(File.ReadAllText(stateFile));
			lastUserId = (int)state["LastUserId"];
			foreach (JsonObject u in (JsonArray)state["Users"])
				users[(string)u["Uuid"]] = new UserState { Uuid = (string)u["Uuid"], UserId = (int)u["UserId"], PushToken = (string)u["PushToken"],
					LastPlayAt = (DateTime)u["LastPlayAt"], Friends = ((JsonArray)u["Friends"]).Select(f => (int)f).ToList(), Data = (JsonObject)u["Data"].DeepClone(), Own = (JsonObject)(u["Own"] ?? new JsonObject()).DeepClone() };
			foreach (var c in (JsonObject)state["TakeoverCodes"])
				takeoverCodes[c.Key] = ((int)c.Value["UserId"], (DateTime)c.Value["LimitAt"]);
			foreach (JsonNode o in (JsonArray)state["UsedOrders"] ?? new JsonArray())
				usedOrders.Add((string)o);
			Maintenance = (bool?)state["Maintenance"] ?? false;
			MinAppVersion = (int?)state["MinAppVersion"] ?? 0;
		}

		// 送信形式: 配列は "j1".."jN" のマップにする
		static JsonNode wire(JsonNode n)
		{
			if (n is JsonArray a) {
				JsonObject o = new JsonObject();
				for (int i = 0; i < a.Count; i++) o["j" + (i + 1)] = wire(a[i]);
				return o;
			}
			if (n is JsonObject obj) {
				JsonObject o = new JsonObject();
				foreach (var e in obj) o[e.Key] = wire(e.Value);
				return o;
			}
			return n == null ? null : n.DeepClone();
		}

		static JsonObject ok(JsonObject answer = null)
		{
			answer = answer ?? new JsonObject();
			answer["result_code"] = (int)Code.SUCCESS;
			return answer;
		}

		static JsonObject fail(Code code)
		{
			return new JsonObject { ["result_code"] = (int)code };
		}

		static DateTime parseTime(string s)
		{
			DateTime t;
			return DateTime.TryParse(s, out t) ? t : DateTime.MinValue;
		}

		// マスターの表 list から key == id の行
		JsonObject row(string list, string key, int id)
		{
			return ((JsonArray)master[list]).FirstOrDefault(r => (int)r[key] == id) as JsonObject;
		}

		IEnumerable<JsonObject> rows(JsonObject record, string list)
		{
			return ((JsonArray)record[list]).Cast<JsonObject>();
		}

		static int num(NameValueCollection f, string key)
		{
			int v;
			int.TryParse(f[key], out v);
			return v;
		}

		// master.json の Server.Rules の値 (値段や報酬の数)
		int rule(string key)
		{
			return (int)master["Server"]["Rules"][key];
		}

		// その時刻が [startAt, endAt] の中か
		static bool within(JsonNode row)
		{
			return parseTime((string)row["startAt"]) <= Now && Now <= parseTime((string)row["endAt"]);
		}

		// 比率 (ratio) で 1 行を選ぶ
		JsonObject draw(IEnumerable<JsonObject> lineup)
		{
			List<JsonObject> list = lineup.ToList();
			int r = random.Next(list.Sum(x => (int)x["ratio"]));
			foreach (JsonObject x in list) {
				r -= (int)x["ratio"];
				if (r < 0) return x;
			}
			return list.Last();
		}

		// そのユーザーのデータのうち keys の項目だけの答え
		static JsonObject answer(UserState u, params string[] keys)
		{
			JsonObject a = new JsonObject();
			foreach (string k in keys) a[k] = u.Data[k] == null ? null : u.Data[k].DeepClone();
			return ok(a);
		}

		// ID の人 (通りすがりの助っ人を含む)．いなければ null
		UserState byId(int userId)
		{
			return users.Values.FirstOrDefault(o => o.UserId == userId) ?? (passerBy.UserId == userId ? passerBy : null);
		}
	}
}
