/*
 * Sends every server request through post, which packs common fields and arguments into a
 * hashtable and queues it on NetManager. post returns a connection id that the caller later passes
 * to PopResultCode. In the answer, a friend is first pushed onto the user friend queue for the
 * requests in FRIEND_ANSWERS. Then, only on SUCCESS, it syncs the clock, copies matching master
 * data members, runs the SPECIAL handlers, copies matching user data members and runs the
 * request's own callback. Setup must run before the first answer, because write looks members up
 * in the tables it builds.
 */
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

	// 応答のフレンドをキューに積む要求と，積む結果: 呼び出し側が取り出す時だけ (UNKNOWN / TIME_OUT では積まない)．
	// メンテナンス / バージョンアップで取り出すのは引き継ぎだけ，フレンドの承認は失敗の時だけ取り出す
	private static readonly Dictionary<string, Func<ResultCode, bool>> FRIEND_ANSWERS = new Dictionary<string, Func<ResultCode, bool>>() {
		{"CheckTakeoverCode", c => true},
		{"SearchFriend", c => c != ResultCode.MAINTENANCE && c != ResultCode.VERSION_UP},
		{"ConfirmInviteCode", c => c != ResultCode.MAINTENANCE && c != ResultCode.VERSION_UP},
		{"ApproveFriend", c => c != ResultCode.SUCCESS && c != ResultCode.MAINTENANCE && c != ResultCode.VERSION_UP},
	};

	// 名前どおりのメンバーへは書かず，ここで処理する項目
	private static readonly Dictionary<string, Action<DBResult>> SPECIAL = new Dictionary<string, Action<DBResult>>() {
		// ステージの 5x5 の表: ステージ ID → 行 "j1".."j5" → 列 "j1".."j5"
		{"StageTableDic", r => {
			// Each stage table arrives as rows j1..j5, each holding columns j1..j5, so table[y, x]
			// reads row j(y+1), column j(x+1); table[0, 4] comes from row j1, column j5.
			DBResult tables = r.getNestResult("StageTableDic");
			foreach (string id in tables.keys) {
				DBResult t = tables.getNestResult(id);
				int[,] table = new int[5, 5];
				for (int y = 0; y < 5; y++) {
					for (int x = 0; x < 5; x++) {
						table[y, x] = t.getNestResult("j" + (y + 1)).getValue<int>("j" + (x + 1));
					}
				}
				// Stage ids arrive as string keys and are parsed to int; a non-numeric key makes
				// int.Parse throw.
				Common.masterData.AddStageTableDic(int.Parse(id), table);
			}
		}},
		// 敵の出現表: ステージ ID → XML
		{"EnemySetTableDic", r => {
			DBResult tables = r.getNestResult("EnemySetTableDic");
			foreach (string id in tables.keys) {
				// Each value is XML text that the loader turns into a table before it is stored
				// under the parsed id.
				Common.masterData.AddEnemySetTableDic(int.Parse(id), EnemySetTableLoader.CreateEnemySetTableFromText(tables.getValue<string>(id)));
			}
		}},
		// 所持 BP 一式: 入れ替えて配置 (リーダー / サブ) を決める
		{"UserBpList", r => {
			// The list and the three position slots are cleared first, so addUserBp rebuilds them
			// from the rows alone.
			Common.userData.UserBpList.Clear();
			UserBp.Leader = null;
			UserBp.Sub1 = null;
			UserBp.Sub2 = null;
			foreach (DBResult bp in rows(r.getNestResult("UserBpList"))) {
				addUserBp(bp);
			}
			// If no support base is set yet, the level 1 row of SpBaseList becomes current; Find
			// gives null if there is no such row.
			if (Common.userData.CurrentSpBase == null) {
				Common.userData.CurrentSpBase = Common.masterData.SpBaseList.Find(s => s.level == 1);
			}
		}},
	};

	private string uuid = string.Empty;
	private Dictionary<string, MemberInfo> masterMembers;
	private Dictionary<string, MemberInfo> userMembers;

	/// <summary>
	/// 要求が (どれか) 処理中なら true．
	/// </summary>
	public bool IsLoading {
		get {
			// True while NetManager is running any queued request, so a caller waiting on it also
			// waits for other requests.
			return NetManager.Instance.IsExecute;
		}
	}

	/// <summary>
	/// 応答の項目名から書き込み先のメンバーを引く表を作る．
	/// </summary>
	public void Setup()
	{
		// A property replaces a public field of the same name in the table, because properties are
		// added second.
		masterMembers = members(typeof(MasterData));
		userMembers = members(typeof(UserData));
	}

	/// <summary>
	/// 以後の要求に付ける UUID．
	/// </summary>
	public void SetUUID(string uuid)
	{
		// Requests already queued keep the uuid they were built with, because post copies the
		// field into the hashtable when it is called.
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
		// The new UUID is adopted only in the success callback, so a failed creation leaves the
		// old one in use.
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
			// The callback gets the user friend list after the answer's fields have been written
			// into it.
			if (onFetched != null) onFetched(Common.userData.UserFriendList);
		});
	}

	public void CreateUserPushNotification(string token)
	{
		post("CreateUserPushNotification", null, "token", token);
	}

	// 名前に使えるか (空や NG ワードは失敗) だけを確かめる
	public int CheckUserName(string name)
	{
		return post("CheckUserName", null, "name", name);
	}

	// 成功したら呼び出し側が userData.Name を書き換える．NG ワードは USER_NAME_NG_WORD
	public int UpdateUserName(string name)
	{
		return post("UpdateUserName", null, "name", name);
	}

	// DeviceChangeCode / DeviceChangeCodeLimitAt が入る
	public int PublishTakeoverCode()
	{
		return post("PublishTakeoverCode", null);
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
			// The taken-over UUID is saved to app data and is used for every later request.
			Common.instance.appData.UUID = taken;
			SetUUID(taken);
		}, "code", code);
	}

	// AgeType (MasterDataDefineLabel.UserAgeType) が入る
	public int UpdateUserAge(int ageType)
	{
		return post("UpdateUserAge", null, "ageType", ageType);
	}

	// ハート回復のお知らせの可否を切り替え，RecoverLifePushFlag が入る
	public int UpdatePushFlag(int flag)
	{
		return post("UpdatePushFlag", null, "flag", flag);
	}

	//---------------
	// ステージ
	//---------------

	// ハート (Life / ExtraLife / LifeRecoverAt) と助っ人 (UserHelp) が入る．onStarted にはイベントステージか
	public int StartStage(int stageId, Action<bool> onStarted)
	{
		return post("StartStage", r => {
			// eventFlag is read from the top level of the answer, after the shared fields are
			// written.
			if (onStarted != null) onStarted(r.getValue<bool>("eventFlag"));
		}, "stageId", stageId);
	}

	// クリアの記録．Gold / Crystal / Level / CurrentExp / Life と UserStageDropBpList が入り，呼び出し側が持つ
	// UserStage の getGold / isLevelUp をその場で書き換える．grown にはリーダー / サブ 1 / サブ 2 の育った BP
	// (いなければ null)，crystals には [星 3 つのボーナス後, レベルアップのボーナス後] のクリスタル
	public int ClearStage(int stageId, int score, int gold, Action<UserBp[]> grown, Action<int[]> crystals)
	{
		return post("ClearStage", r => {
			DBResult s = r.getNestResult("UserStage");
			// Updates the entry with this stageId in each of the normal, hard and event lists that
			// holds one.
			foreach (List<UserStage> list in new List<UserStage>[] { Common.userData.UserStageList, Common.userData.UserHardStageList, Common.userData.UserEventStageList }) {
				UserStage held = list.Find(us => us.stageId == stageId);
				if (held != null) {
					held.getGold = s.getValue<int>("getGold");
					held.isLevelUp = s.getValue<bool>("isLevelUp");
				}
			}
			UserBp[] bps = new UserBp[3];
			DBResult g = r.getNestResult("grownBps");
			// Slots j1..j3 become leader, sub 1 and sub 2; a missing or empty nested row leaves
			// that slot null.
			for (int i = 0; i < bps.Length; i++) {
				DBResult bp = g.getNestResult("j" + (i + 1));
				if (bp != null && bp.count > 0) {
					bps[i] = new UserBp(bp);	// the EXP window adds it to the list when it shows the growth (BpExpWindow quit)
				}
			}
			if (grown != null) grown(bps);
			DBResult c = r.getNestResult("crystals");
			// crystals gets [j1, j2]: an answer with j1 120 and j2 150 gives { 120, 150 }.
			if (crystals != null) crystals(new int[] { c.getValue<int>("j1"), c.getValue<int>("j2") });
		}, "stageId", stageId, "score", score, "gold", gold);
	}

	// missions は StageBingo.Format() の "type,count,value;" の並び
	public int UpdateUserBingoMission(string missions, bool eventFlag, int stageId)
	{
		return post("UpdateUserBingoMission", null, "missions", missions, "eventFlag", eventFlag, "stageId", stageId);
	}

	// UserItemList が入る
	public int UseItem(int itemId)
	{
		return post("UseItem", null, "itemId", itemId);
	}

	// ゲームオーバーからのコンティニュー．クリスタルはサーバーが払う (はじめての一回はただ)．Crystal / ContinueCount が入る．
	// 足りなければ LACK_CRISTE_FOR_CHANGE_MONSTER_IN_GAME
	public int ContinueStage(int stageId)
	{
		return post("ContinueStage", null, "stageId", stageId);
	}

	// FriendStageList (自分を含む，スコアの高い順) と UserFriendList が入る
	public int GetFriendRanking(int stageId)
	{
		return post("GetFriendRanking", null, "stageId", stageId);
	}

	public int GetReleaseEventData(int eventId, Action<bool> open)
	{
		// open is called without a null check, so callers must pass a callback.
		return post("GetReleaseEventData", r => open(r.getValue<bool>("open")), "eventId", eventId);
	}

	public int CheckEventOfficialSite(int eventId, Action<string> url)
	{
		return post("CheckEventOfficialSite", r => url(r.getValue<string>("url")), "eventId", eventId);
	}

	//---------------
	// BP の編成
	//---------------

	// 0 は空き．成功してから呼び出し側が useFlag を付ける
	public int SetUseUserBps(int leaderSetId, int sub1SetId, int sub2SetId)
	{
		return post("SetUseUserBps", null, "leader", leaderSetId, "sub1", sub1SetId, "sub2", sub2SetId);
	}

	// BP 1 体を取り直す．addToList なら UserBpList に入れる (置き換え)
	public int GetUserBp(int bpSetId, bool addToList, Action<UserBp> onFetched = null)
	{
		return post("GetUserBp", r => {
			// With addToList the BP also joins UserBpList and takes its position through
			// addUserBp; otherwise it is built on its own and the list is left unchanged.
			UserBp bp = addToList ? addUserBp(r.getNestResult("UserBp")) : new UserBp(r.getNestResult("UserBp"));
			if (onFetched != null) onFetched(bp);
		}, "bpSetId", bpSetId);
	}

	//---------------
	// ガチャ
	//---------------

	// GachaMainList を入れ替える
	public int GetGachaMainData()
	{
		return post("GetGachaMainData", null);
	}

	// GachaPurchaseList (そのガチャの行) が入る
	public int GetGachaPurchaseData(int gachaId)
	{
		return post("GetGachaPurchaseData", null, "gachaId", gachaId);
	}

	public int GetGachaBpList(int gachaId, Action<List<DataGachaRatio>> lineup)
	{
		return post("GetGachaBpList", r => {
			List<DataGachaRatio> list = new List<DataGachaRatio>();
			// Rows j1..jN of GachaRatioList become ratio entries in order; the list is handed to
			// lineup, not stored.
			foreach (DBResult row in rows(r.getNestResult("GachaRatioList"))) {
				list.Add(new DataGachaRatio(row));
			}
			lineup(list);
		}, "gachaId", gachaId);
	}

	// UserGachaResultList と Crystal / Gold / FriendPoint が入る．足りなければ GACHA_BUY_SHORT_*
	public int BuyGacha(int gachaId, int num)
	{
		return post("BuyGacha", null, "gachaId", gachaId, "num", num);
	}

	public int BuyGachaFinsh()
	{
		return post("BuyGachaFinsh", null);
	}

	//---------------
	// ショップと課金
	//---------------

	// ShopCrystalList が入る．onLoaded にはキャンペーン中かとその画像 ([0] バナー，[1] 詳細)
	public int GetAllShopCrystal(Action<bool, List<string>> onLoaded)
	{
		// strings turns a missing imageList into an empty list.
		return post("GetAllShopCrystal", r => onLoaded(r.getValue<bool>("isCampaign"), strings(r.getNestResult("imageList"))));
	}

	public void IsCrystalCP(Action<bool> isCampaign)
	{
		// No connection id is returned, so only the callback reports the result.
		post("IsCrystalCP", r => isCampaign(r.getValue<bool>("isCampaign")));
	}

	// ストアに問い合わせる商品 ID
	public void GetProductID(Action<List<string>> productIds)
	{
		post("GetProductID", r => productIds(strings(r.getNestResult("productIdList"))));
	}

	public int IsPurchaseLimit(int shopId, Action<bool, bool> onChecked)
	{
		// onChecked gets isAgeNoSet first, then isPurchaseLimit.
		return post("IsPurchaseLimit", r => onChecked(r.getValue<bool>("isAgeNoSet"), r.getValue<bool>("isPurchaseLimit")), "shopId", shopId);
	}

	// ストアの購入に付ける payload を発行する
	public int GetPayloadId(Action<string> onIssued)
	{
		return post("GetPayloadId", r => onIssued(r.getValue<string>("payload")));
	}

	public int DeletePayloadId(string payload)
	{
		return post("DeletePayloadId", null, "payload", payload);
	}

	// レシートを確かめてクリスタルを足す．Crystal が入る
	public int BuyCrystalForAndroid(int shopId, string receipt, string transactionId)
	{
		return post("BuyCrystalForAndroid", null, "shopId", shopId, "receipt", receipt, "transactionId", transactionId);
	}

	// クリスタルでゴールドを買う．Crystal / Gold が入る
	public int BuyGold(int shopId)
	{
		return post("BuyGold", null, "shopId", shopId);
	}

	// DataShop の payType で払う．Crystal / Gold / FriendPoint と UserItemList が入る
	public int BuyItem(int itemId, int quantity)
	{
		return post("BuyItem", null, "itemId", itemId, "quantity", quantity);
	}

	// 本部のレベルを上げる (DataUserBase(BaseLevel).nextGold のゴールドを払う)．Gold / BaseLevel が入る．
	// ゴールド不足は LACK_GOLDE_FOR_UPGRADE，最高レベルは ALREADY_LV_MAX
	public int LevelUpBase()
	{
		return post("LevelUpBase", null);
	}

	//---------------
	// ハート，助け，ゲート
	//---------------

	// Life / LifeRecoverAt / IsLifeAllRecover が入る
	public int RecoveryHeart()
	{
		return post("RecoveryHeart", null);
	}

	// クリスタルでハートを満タンにする．Crystal / Life が入る
	public int AddHeart()
	{
		return post("AddHeart", null);
	}

	// 届いたハートをまとめて受け取る．Life と UserReceiveBoxList が入る
	public int GetAllHeart()
	{
		return post("GetAllHeart", null);
	}

	// UserFriendList (isSend: 今日まだお願いできる) が入る
	public int GetHelpLifeFriendList()
	{
		return post("GetHelpLifeFriendList", null);
	}

	public int GetHelpUnlockFriendList()
	{
		return post("GetHelpUnlockFriendList", null);
	}

	// friendIds は "12,34" のようにカンマ区切り
	public int SendHelpLife(string friendIds)
	{
		return post("SendHelpLife", null, "friendIds", friendIds);
	}

	public int SendHelpUnlock(string friendIds, int regionId)
	{
		return post("SendHelpUnlock", null, "friendIds", friendIds, "regionId", regionId);
	}

	// そのリージョンのゲートに友達の助けがそろったか．そろえば開いて UserGateList が入る
	public int ConfirmHelpCount(int regionId, Action<bool> unlocked)
	{
		return post("ConfirmHelpCount", r => unlocked(r.getValue<bool>("unlocked")), "regionId", regionId);
	}

	// Crystal と UserGateList が入る
	public int UnlockGate(int gateId, int unlockType, int regionId)
	{
		return post("UnlockGate", null, "gateId", gateId, "unlockType", unlockType, "regionId", regionId);
	}

	//---------------
	// 受け取り箱とフレンド
	//---------------

	public int GetAllUserReceiveBox()
	{
		return post("GetAllUserReceiveBox", null);
	}

	// 開封する．添付のクリスタルやハートがあれば受け取る (Crystal / Life / UserReceiveBoxList が入る)
	public int GetUserReceiveBox(int receiveBoxId)
	{
		return post("GetUserReceiveBox", null, "receiveBoxId", receiveBoxId);
	}

	public int DeleteAllredyRead()
	{
		return post("DeleteAllredyRead", null);
	}

	public int DeleteReceiveBox(int receiveBoxId)
	{
		return post("DeleteReceiveBox", null, "receiveBoxId", receiveBoxId);
	}

	// 見つかった人はフレンドキューへ (失敗の応答でも積む)
	public int SearchFriend(int userId)
	{
		return post("SearchFriend", null, "userId", userId);
	}

	public int ApproveFriend(int userId)
	{
		return post("ApproveFriend", null, "userId", userId);
	}

	public int DisapproveFriend(int userId)
	{
		return post("DisapproveFriend", null, "userId", userId);
	}

	// FriendPoint が入る
	public int SendHeart(int userId)
	{
		return post("SendHeart", null, "userId", userId);
	}

	public int SendUnlock(int userId, int receiveBoxId)
	{
		return post("SendUnlock", null, "userId", userId, "receiveBoxId", receiveBoxId);
	}

	public int ApplyFriend(int userId)
	{
		return post("ApplyFriend", null, "userId", userId);
	}

	//---------------
	// 招待
	//---------------

	// InviteCode / InviteCodeGeneratedAt が入る
	public int PublishInviteCode()
	{
		return post("PublishInviteCode", null);
	}

	// 招待した人はフレンドキューへ (失敗の応答でも積む)．Crystal が入る
	public int ConfirmInviteCode(int code)
	{
		return post("ConfirmInviteCode", null, "code", code);
	}

	// InviteSuccessFlag (受け取っていない報酬の段数) / InviteSuccessCount が入る
	public int GetInviteSuccessBonus()
	{
		return post("GetInviteSuccessBonus", null);
	}

	//---------------
	// キャンペーン，ルーレット，デイリーミッション，ビンゴ，エリアボーナス，アイテムコード
	// (報酬は呼び出し側が Bonus.Assign で自分に足す)
	//---------------

	// UserCampaignList / UserCampaignBonusList が入る．has には今日見せるものがあるか
	public int GetCampaign(Action<bool> has)
	{
		return post("GetCampaign", r => has(r.getValue<bool>("has")));
	}

	// UserRoulette / UserRouletteBonusList が入る．has には今日まだ回していないか
	public int GetRoulette(Action<bool> has)
	{
		return post("GetRoulette", r => has(r.getValue<bool>("has")));
	}

	// payMode は RoulettePayMode．UserHeavenRoulette / UserHeavenRouletteBonusList と払った後の Crystal / FriendPoint が入る
	public int GetHeavenRoulette(int payMode)
	{
		return post("GetHeavenRoulette", null, "payMode", payMode);
	}

	public int GetUserDailyMission(Action<UserDailyMission> onFetched = null)
	{
		return post("GetUserDailyMission", r => {
			if (onFetched != null) onFetched(Common.userData.UserDailyMission);
		});
	}

	// 進みは呼び出し側が count に足す．ここでは status (2: 達成) だけを書き換える
	public int UpdateUserCount(int step)
	{
		return post("UpdateUserCount", r => Common.userData.UserDailyMission.status = r.getValue<int>("status"), "step", step);
	}

	// UserBingoMissionList / UserBingoBonusList / userBingoSheet が入る
	public int GetUserBingoAll()
	{
		return post("GetUserBingoAll", null);
	}

	public int GetUserBingo(int sheetId)
	{
		return post("GetUserBingo", null, "sheetId", sheetId);
	}

	public int GetUserEventBingoAll(int eventId)
	{
		return post("GetUserEventBingoAll", null, "eventId", eventId);
	}

	// count には受け取れるビンゴ報酬の数，isNew にはまだ開いていないシートか
	public int GetUserBingoCount(Action<int> count, Action<bool> isNew)
	{
		return post("GetUserBingoCount", r => {
			// count is called before isNew, and neither callback is null-checked.
			count(r.getValue<int>("count"));
			isNew(r.getValue<bool>("isNew"));
		});
	}

	public int SendBingoBonus(int bonusId)
	{
		return post("SendBingoBonus", null, "bonusId", bonusId);
	}

	public int SendAreaCompleteBonus(int areaId)
	{
		return post("SendAreaCompleteBonus", null, "areaId", areaId);
	}

	public int SendItemCodeBonus(int itemCodeId, string code)
	{
		return post("SendItemCodeBonus", null, "itemCodeId", itemCodeId, "code", code);
	}

	//---------------
	// 内部
	//---------------

	// 要求を積む．args は名前と値の組．then は成功の応答を反映した後に呼ぶ
	private int post(string api, Action<DBResult> then, params object[] args)
	{
		// The common fields go in first, so an argument of the same name overwrites them:
		// CreateUserData's "uuid" argument replaces the stored uuid for that one request.
		Hashtable request = new Hashtable() {
			{"api", api},
			{"uuid", uuid},
			{"version", Cult.Environment.APPLICATION_VERSION},
			{"platform", Cult.Environment.PLATFORM},
			{"device", Cult.Environment.DEVICE_NAME},
			{"region", Cult.Environment.REGION},
		};
		// args alternate name and value: ("stageId", 3, "score", 900) sets stageId = 3 and score =
		// 900. An odd count indexes past the end.
		for (int i = 0; i < args.Length; i += 2) {
			request[args[i]] = args[i + 1];
		}
		// The closure captures api and then, so each queued request carries its own answer
		// handler.
		request[GameAPIConnector.ANSWER] = new Action<DBResult>(r => answer(api, r, then));
		return NetManager.Instance.AddRequest(NetManager.Connector.Type.API, request);
	}

	private void answer(string api, DBResult r, Action<DBResult> then)
	{
		// A missing result_code counts as UNKNOWN, which skips both the friend push and every
		// write.
		ResultCode code = (ResultCode)r.getValue<int>("result_code", (int)ResultCode.UNKNOWN);
		// The push comes before the success check. An answer without UserFriend still pushes an
		// empty UserFriend, so each qualifying answer adds exactly one queue entry.
		if (FRIEND_ANSWERS.ContainsKey(api) && code != ResultCode.UNKNOWN && FRIEND_ANSWERS[api](code)) {
			DBResult friend = r.getNestResult("UserFriend");
			Common.userData.PushUserFriend(friend != null ? new UserFriend(friend) : new UserFriend());
		}
		if (code != ResultCode.SUCCESS) {
			return;
		}

		// The clock is synced only on success and only when serverTime is present.
		if (r.containsKey("serverTime")) {
			ClockSync.Sync(r.getValue<string>("serverTime"));
		}
		// Master data is written before the SPECIAL handlers, so the UserBpList handler reads the
		// new SpBaseList. User data is written after them, so a CurrentSpBase in the answer
		// replaces the level 1 default.
		write(Common.masterData, masterMembers, r);
		foreach (KeyValuePair<string, Action<DBResult>> special in SPECIAL) {
			if (r.containsKey(special.Key)) special.Value(r);
		}
		write(Common.userData, userMembers, r);
		// The request's own callback runs last and sees every written field.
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
			// Keys in SPECIAL, and keys with no member of the same name, are skipped, so unknown
			// answer fields are ignored.
			if (SPECIAL.ContainsKey(key) || !table.TryGetValue(key, out m)) {
				continue;
			}
			FieldInfo f = m as FieldInfo;
			PropertyInfo p = m as PropertyInfo;
			Type type = f != null ? f.FieldType : p.PropertyType;
			object value;
			// An existing generic list is refilled in place, so other holders of the same list see
			// the new rows; a null list is created with its default constructor.
			if (type.IsGenericType && typeof(IList).IsAssignableFrom(type)) {
				IList list = (IList)(f != null ? f.GetValue(target) : p.GetValue(target, null));
				if (list != null) {
					list.Clear();
				} else {
					list = (IList)Activator.CreateInstance(type);
				}
				Type rowType = type.GetGenericArguments()[0];
				DBResult n = r.getNestResult(key);
				// Rows are read from j1 to j{count}; with a count of 0 the list ends up empty.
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
		// Strings and primitives go through Convert.ChangeType, so a long 12 becomes the int 12
		// for an int member.
		if (type == typeof(string) || type.IsPrimitive) {
			return Convert.ChangeType(r[key], type);
		}
		if (type.IsEnum) {
			// Enums are read as ints, so 2 becomes the member whose value is 2.
			return Enum.ToObject(type, r.getValue<int>(key));
		}
		DBResult n = r.getNestResult(key);
		// Any other type is built with its constructor that takes a DBResult; a missing nested
		// entry gives null.
		return n != null ? Activator.CreateInstance(type, n) : null;
	}

	private static IEnumerable<DBResult> rows(DBResult n)
	{
		// Yields rows j1..j{count} in order, one at a time as they are asked for.
		for (int i = 1; i <= n.count; i++) {
			yield return n.getNestResult("j" + i);
		}
	}

	private static List<string> strings(DBResult n)
	{
		List<string> list = new List<string>();
		// A null map gives an empty list instead of throwing.
		for (int i = 1; n != null && i <= n.count; i++) {
			list.Add(n.getValue<string>("j" + i));
		}
		return list;
	}

	private static UserBp addUserBp(DBResult record)
	{
		UserBp bp = new UserBp(record);
		bp.AddToList();
		bp.TakePosition();
		return bp;
	}
}
