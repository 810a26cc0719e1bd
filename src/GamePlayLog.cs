/*
 * Builds play-log events for the analytics SDK and queues them with TreasureData.AddEvent. Every
 * event starts from newRecord, so each one carries user_id and stage_id. Status and bonus enums
 * are stored by name, for example "GiveUp". The board is flattened into one comma-separated
 * string.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// プレイ履歴。ステージの開始・終わり方、使った BP、消費アイテム、リザルトの報酬を
/// 解析 SDK（TreasureData）のイベントとして積む。送信は Common が TreasureData.UpLoadEvents でまとめて行う。
/// </summary>
public static class GamePlayLog
{
	public enum PlayStatus
	{
		Start,
		Clear,
		GameOver,
		GiveUp,
		Retry,
		NoMore,
		SelfDestruct,
	}

	public enum BonusType
	{
		Gold,
		Exp,
		Star,
		Bp,
	}

	/// <summary>
	/// ステージの節目（開始・クリア・ゲームオーバー・ギブアップ・リトライ・手詰まり・自爆）。
	/// 盤面は各マスのレベルを Index 順に並べて残す。
	/// </summary>
	public static void WriteHistoryPlay(int stageId, PlayStatus status, int turnMax, int killCount, int enemyLeft, int score, int bpSetId, int helperBpSetId, int clearConditionValue, IList<StageEntity> stageEntityList)
	{
		// The board has 25 cells. Null entities and indexes outside 0..24 are skipped, and empty
		// cells stay 0. Example: a single entity with Index 3 and Lv 2 gives "0,0,0,2,0,…" with 25
		// values.
		int[] board = new int[25];
		foreach (StageEntity se in stageEntityList) {
			if (se != null && se.Index >= 0 && se.Index < board.Length) board[se.Index] = se.Lv;
		}
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < board.Length; i++) {
			if (i > 0) sb.Append(',');
			sb.Append(board[i]);
		}

		Dictionary<string, object> record = newRecord(stageId);
		record["status"] = status.ToString();
		record["turn_max"] = turnMax;
		record["kill_count"] = killCount;
		record["enemy_left"] = enemyLeft;
		record["score"] = score;
		record["bp_set_id"] = bpSetId;
		record["helper_bp_set_id"] = helperBpSetId;
		record["clear_condition_value"] = clearConditionValue;
		record["board"] = sb.ToString();
		TreasureData.AddEvent("history_play", record);
	}

	/// <summary>
	/// 使った BP（1: 自分のリーダー, 2: 助っ人）
	/// </summary>
	public static void WriteHistoryPlayBp(int stageId, int type)
	{
		Dictionary<string, object> record = newRecord(stageId);
		record["type"] = type;
		// Only type 1 takes the player's own current set. Any other value takes the helper's set.
		record["bp_set_id"] = type == 1 ? Common.userData.currentBpSetId : Common.userData.UserHelp.bpSetId;
		TreasureData.AddEvent("history_play_bp", record);
	}

	public static void WriteHistoryPlayItemConsume(int stageId, int itemId)
	{
		Dictionary<string, object> record = newRecord(stageId);
		record["item_id"] = itemId;
		TreasureData.AddEvent("history_play_item", record);
	}

	/// <summary>
	/// リザルトの報酬（id は BP のときの bpSetId、それ以外は -1）
	/// </summary>
	public static void WriteHistoryPlayBonus(int stageId, BonusType type, int id, int value)
	{
		Dictionary<string, object> record = newRecord(stageId);
		record["bonus_type"] = type.ToString();
		record["id"] = id;
		record["value"] = value;
		TreasureData.AddEvent("history_play_bonus", record);
	}

	/// <summary>
	/// Holds the fields shared by every event. Callers add their own keys on top.
	/// </summary>
	private static Dictionary<string, object> newRecord(int stageId)
	{
		Dictionary<string, object> record = new Dictionary<string, object>();
		record["user_id"] = Common.userData.UserID;
		record["stage_id"] = stageId;
		return record;
	}
}
