/*
 * Reads skill effects of the three equipped BP slots: leader, sub 1 and sub 2. A slot counts when
 * its skill's effect code equals the requested kind, and its values come from the master status
 * row matching that slot's skill id and level. GetParamArray returns one value per slot, with 0
 * for slots that do not match or lack a status row. The sum, max and min helpers fold that
 * three-entry array, so with no matching slot each of them returns 0.
 */
using System;
using System.Linq;

/// <summary>
/// BPスキルクラス
/// </summary>
public class BPSkill
{
	/// <summary>
	/// BPスキルの種類
	/// </summary>
	public enum Kinds
	{
		EnemySpeedDown = 1, // 1ステージ表示速度ダウン
		EnemySpeedUp = 2, // 240％表示速度アップ
		IncreaseFeverTime = 3, // フィーバー時間アップ
		DecreaseFeverTime = 4, // フィーバー時間ダウン
		NextEggBoost = 5,    // 次の卵20倍
		NextHighLevelBoost = 6, // 次の高レベル出現率10倍
		NextHelperBoost = 7,    // 次のヘルパー10倍
		IncreaseTurn = 8,      // 1ステージターン数プラス
		DecreaseTurn = 9,      // 1ステージターン数マイナス
		BonusTileX3 = 10,       // 3倍タイル確率上昇
		IncreaseGold = 11,     // 獲得ゴールド数上昇
		DecreaseGold = 12,     // 獲得ゴールド数下降
		IncreaseExp = 13,      // 獲得経験値上昇
		IncreaseAttackChain = 14,  // 3chainから画面揺れ
		IncreaseAttackCombo = 15,  // 3comboから画面揺れ
		MeisanGetsHeavy = 16, // 明山のジワジワ裏BP
		GodOfForest = 17,// 森の化身伝説BP
		Thunderstroke = 18, // 落雷BP
		FeverSpeedUp = 19,// フィーバースピード上昇BP
		FeatherWeight = 20,// 羽と化すBP
		Curse = 21,// 呪いのBP
		Neigh = 22,// 嘶きのBP
		IncreaseAttackFever = 23, // 2 feverから画面揺れ
	}


	/// <summary>
	/// BPスキルか
	/// </summary>
	public static bool IsDefined(int n)
	{
		// Checks a raw effect number against the enum values: 23 passes, while 0 and 24 fail.
		return Enum.IsDefined(typeof(BPSkill.Kinds), n);
	}

	/// <summary>
	/// スキルを所持しているか
	/// </summary>
	public static bool HasSkill(Kinds kind)
	{
		// Returns at the first matching slot; empty slots are skipped.
		if (UserBp.Leader != null && UserBp.Leader.dataSkill.effect == (int)kind)
		{
			return true;
		}
		if (UserBp.Sub1 != null && UserBp.Sub1.dataSkill.effect == (int)kind)
		{
			return true;
		}
		if (UserBp.Sub2 != null && UserBp.Sub2.dataSkill.effect == (int)kind)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 効果値合計
	/// </summary>
	public static int GetTotalParam(Kinds kind)
	{
		return GetParamArray(kind).Sum();
	}

	/// <summary>
	/// 効果値最大値
	/// </summary>
	public static int GetMaxParam(Kinds kind)
	{
		return GetParamArray(kind).Max();
	}

	/// <summary>
	/// 効果値最小値
	/// </summary>
	public static int GetMinParam(Kinds kind)
	{
		var param = GetParamArray(kind);
		// Ignores the zero entries of non-matching slots, so {0, 30, 50} gives 30; an all-zero
		// array returns 0 rather than calling Min on an empty sequence.
		if (param.Any(p => p > 0))
		{
			return param.Where(p => p > 0).Min();
		}
		return 0;
	}

	/// <summary>
	/// 効果値param2
	/// </summary>
	public static int[] GetSubParamArray(Kinds kind)
	{
		return GetParamArray(kind, false);
	}

	/// <summary>
	/// 効果値配列
	/// </summary>
	public static int[] GetParamArray(Kinds kind, bool param1 = true)
	{
		// Index 0 holds the leader, 1 sub 1 and 2 sub 2.
		var param = new int[3];
		DataBpSkillStatus status = null;
		if (UserBp.Leader != null && UserBp.Leader.dataSkill.effect == (int)kind)
		{
			status = GetDataBpSkillStatus(UserBp.Leader);
			if (status != null)
			{
				// With param1 false this reads param2, which is how GetSubParamArray gets its
				// values.
				param[0] = param1 ? status.param1 : status.param2;
			}
		}
		if (UserBp.Sub1 != null && UserBp.Sub1.dataSkill.effect == (int)kind)
		{
			status = GetDataBpSkillStatus(UserBp.Sub1);
			if (status != null)
			{
				param[1] = param1 ? status.param1 : status.param2;
			}
		}
		if (UserBp.Sub2 != null && UserBp.Sub2.dataSkill.effect == (int)kind)
		{
			status = GetDataBpSkillStatus(UserBp.Sub2);
			if (status != null)
			{
				param[2] = param1 ? status.param1 : status.param2;
			}
		}

		return param;
	}

	private static DataBpSkillStatus GetDataBpSkillStatus(UserBp userBp)
	{
		// Null when no status row has both the slot's skill id and its skill level.
		return Common.masterData.BpSkillStatusList.FirstOrDefault(s => s.skillId == userBp.skillId && s.level == userBp.skillLevel);
	}
}
