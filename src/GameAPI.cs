using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// サーバー API (Common オブジェクトのコンポーネント)．各要求は要求名，UUID，共通項目と引数を NetManager の
/// キューに積んで接続 ID を返す．応答が成功なら，応答の項目のうち MasterData / UserData のメンバーと同じ名前の
/// ものをそのメンバーへ書き込み (一覧は "j1".."jN" の行から作り直す)，要求ごとの処理とコールバックを呼ぶ．
/// それが済んでから要求は完了し，IsLoading が false になる．
/// </summary>
public class GameAPI : GameAPIResult
{
	public enum Result
	{
		OK = 0,
	}

	// 失敗の応答でも (UNKNOWN / TIME_OUT 以外) 応答のフレンドをキューに積む要求．呼び出し側が必ず取り出す
	private static readonly HashSet<string> FRIEND_ANSWERS = new HashSet<string>() {
		"CheckTakeoverCode", "SearchFriend", "ApproveFriend", "ConfirmInviteCode",
	};

	// 名前どおりのメンバーへは書かず，ここで処理する項目
	private static readonly Dictionary<string, Action<DBResult>> SPECIAL = new Dictionary<string, Action<DBResult>>() {
		// ステージの 5x5 の表: ステージ ID → 行 "j1".."j5" → 列 "j1".."j5"
		{"StageTableDic", r => {
			DBResult tables = r.getNestResult("StageTableDic");
			foreach (string id in tables.keys) {
				DBResult t = tables.getNestResult(id);
				int[,] table = new int[5, 5];
				for (int y = 0; y < 5; y++) {
					for (int x = 0; x < 5; x++) {
						table[y, x] = t.getNestResult("j" + (y + 1)).getValue<int>("j" + (x + 1));
					}
				}
				Common.masterData.AddStageTableDic(int.Parse(id), table);
			}
		}},
		// 敵の出現表: ステージ ID → XML
		{"EnemySetTableDic", r => {
			DBResult tables = r.getNestResult("EnemySetTableDic");
			foreach (string id in tables.keys) {
				Common.masterData.AddEnemySetTableDic(int.Parse(id), EnemySetTableLoader.CreateEnemySetTableFromText(tables.getValue<string>(id)));
			}
		}},
		// 所持 BP 一式: 入れ替えて配置 (リーダー / サブ) を決める
		{"UserBpList", r => {
			Common.userData.UserBpList.Clear();
			UserBp.Leader = null;
			UserBp.Sub1 = null;
			UserBp.Sub2 = null;
			foreach (DBResult bp in rows(r.getNestResult("UserBpList"))) {
				addUserBp(bp);
			}
			if (Common.userData.CurrentSpBase == null) {
				Common.userData.CurrentSpBase = Common.masterData.SpBaseList.Find(s => s.level == 1);
			}
		}},
		// BP 1 体: 追加か置き換え
		{"UserBp", r => addUserBp(r.getNestResult("UserBp"))},
	};

	private string uuid = string.Empty;
	private Dictionary<string, MemberInfo> masterMembers;
	private Dictionary<string, MemberInfo> userMembers;

	/// <summary>
	/// 要求が (どれか) 処理中なら true．
	/// </summary>
	public bool IsLoading {
		get {
			return NetManager.Instance.IsExecute;
		}
	}

	/// <summary>
	/// 応答の項目名から書き込み先のメンバーを引く表を作る．
	/// </summary>
	public void Setup()
	{
		masterMembers = members(typeof(MasterData));
		userMembers = members(typeof(UserData));
	}

	/// <summary>
	/// 以後の要求に付ける UUID．
	/// </summary>
	public void SetUUID(string uuid)
	{
		this.uuid = uuid;
	}

	public ResultCode PopResultCode(int connectID)
	{
		return NetManager.Instance.PopResultCode(connectID);
	}

	/// <summary>
	/// 結果コードと，NetManager が出したエラーダイアログで押されたボタン．
	/// </summary>
	public ResultCode PopResultCode(int connectID, out ErrorDialogBox.Select select)
	{
		return NetManager.Instance.PopResultCode(connectID, out select);
	}

	//---------------
	// 起動とアカウント
	//---------------

	// 応答の IsExamination が masterData.IsExamination に入る
	public int IsExaminationByIos()
	{
		return post("IsExaminationByIos", null);
	}

	// 端末で作った UUID でユーザーを作り，成功したらその UUID を使う
	public int CreateUserData(string uuid, string name)
	{
		return post("CreateUserData", r => SetUUID(uuid), "uuid", uuid, "name", name);
	}

	public int GetServerMasterData()
	{
		return post("GetServerMasterData", null);
	}

	public int GetServerUserData()
	{
		return post("GetServerUserData", null);
	}

	public int GetAllUserFriend(Action<List<UserFriend>> onFetched)
	{
		return post("GetAllUserFriend", r => {
			if (onFetched != null) onFetched(Common.userData.UserFriendList);
		});
	}

	public void CreateUserPushNotification(string token)
	{
		post("CreateUserPushNotification", null, "token", token);
	}

	// 応答のフレンド (コードの持ち主) は UserData のフレンドキューへ
	public int CheckTakeoverCode(string code)
	{
		return post("CheckTakeoverCode", null, "code", code);
	}

	// 引き継いだアカウントの UUID を保存用の AppData と以後の要求に使う
	public int TakeoverUserData(string code)
	{
		return post("TakeoverUserData", r => {
			string taken = r.getValue<string>("uuid");
			Common.instance.appData.UUID = taken;
			SetUUID(taken);
		}, "code", code);
	}

	//---------------
	// ステージ
	//---------------

	// ハート (Life / ExtraLife / LifeRecoverAt) と助っ人 (UserHelp) が入る．onStarted にはイベントステージか
	public int StartStage(int stageId, Action<bool> onStarted)
	{
		return post("StartStage", r => {
			if (onStarted != null) onStarted(r.getValue<bool>("eventFlag"));
		}, "stageId", stageId);
	}

	//---------------
	// 内部
	//---------------

	// 要求を積む．args は名前と値の組．then は成功の応答を反映した後に呼ぶ
	private int post(string api, Action<DBResult> then, params object[] args)
	{
		Hashtable request = new Hashtable() {
			{"api", api},
			{"uuid", uuid},
			{"version", Cult.Environment.APPLICATION_VERSION},
			{"platform", Cult.Environment.PLATFORM},
			{"device", Cult.Environment.DEVICE_NAME},
			{"region", Cult.Environment.REGION},
		};
		for (int i = 0; i < args.Length; i += 2) {
			request[args[i]] = args[i + 1];
		}
		request[GameAPIConnector.ANSWER] = new Action<DBResult>(r => answer(api, r, then));
		return NetManager.Instance.AddRequest(NetManager.Connector.Type.API, request);
	}

	private void answer(string api, DBResult r, Action<DBResult> then)
	{
		ResultCode code = (ResultCode)r.getValue<int>("result_code", (int)ResultCode.UNKNOWN);
		if (FRIEND_ANSWERS.Contains(api) && code != ResultCode.UNKNOWN) {
			DBResult friend = r.getNestResult("UserFriend");
			Common.userData.PushUserFriend(friend != null ? new UserFriend(friend) : new UserFriend());
		}
		if (code != ResultCode.SUCCESS) {
			return;
		}

		if (r.containsKey("serverTime")) {
			ClockSync.Sync(r.getValue<string>("serverTime"));
		}
		write(Common.masterData, masterMembers, r);
		foreach (KeyValuePair<string, Action<DBResult>> special in SPECIAL) {
			if (r.containsKey(special.Key)) special.Value(r);
		}
		write(Common.userData, userMembers, r);
		if (then != null) {
			then(r);
		}
	}

	private static Dictionary<string, MemberInfo> members(Type type)
	{
		Dictionary<string, MemberInfo> table = new Dictionary<string, MemberInfo>();
		foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			table[f.Name] = f;
		}
		foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
			table[p.Name] = p;
		}
		return table;
	}

	// 応答の項目を同じ名前のメンバーへ: 一覧は中身を入れ替え，行 (クラス) は (DBResult) のコンストラクタで作り，値は型を合わせる
	private static void write(object target, Dictionary<string, MemberInfo> table, DBResult r)
	{
		foreach (string key in r.keys) {
			MemberInfo m;
			if (SPECIAL.ContainsKey(key) || !table.TryGetValue(key, out m)) {
				continue;
			}
			FieldInfo f = m as FieldInfo;
			PropertyInfo p = m as PropertyInfo;
			Type type = f != null ? f.FieldType : p.PropertyType;
			object value;
			if (type.IsGenericType && typeof(IList).IsAssignableFrom(type)) {
				IList list = (IList)(f != null ? f.GetValue(target) : p.GetValue(target, null));
				if (list != null) {
					list.Clear();
				} else {
					list = (IList)Activator.CreateInstance(type);
				}
				Type rowType = type.GetGenericArguments()[0];
				DBResult n = r.getNestResult(key);
				for (int i = 1; i <= n.count; i++) {
					list.Add(read(rowType, n, "j" + i));
				}
				value = list;
			} else {
				value = read(type, r, key);
			}
			if (f != null) {
				f.SetValue(target, value);
			} else {
				p.SetValue(target, value, null);
			}
		}
	}

	private static object read(Type type, DBResult r, string key)
	{
		if (type == typeof(string) || type.IsPrimitive) {
			return Convert.ChangeType(r[key], type);
		}
		if (type.IsEnum) {
			return Enum.ToObject(type, r.getValue<int>(key));
		}
		return Activator.CreateInstance(type, r.getNestResult(key));
	}

	private static IEnumerable<DBResult> rows(DBResult n)
	{
		for (int i = 1; i <= n.count; i++) {
			yield return n.getNestResult("j" + i);
		}
	}

	private static void addUserBp(DBResult record)
	{
		UserBp bp = new UserBp(record);
		bp.AddToList();
		bp.TakePosition();
	}
}
