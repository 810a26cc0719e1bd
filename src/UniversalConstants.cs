/*
 * Shared constants and lookup tables: resource paths, limits, BP texture UV offsets, rank letters,
 * mission names, goal colors keyed by 0 and powers of two, item icon names by item id, and status
 * sprite names. Also provides a lazily created PrefabIndex and two helpers that append an id to a
 * base path. The arrays and dictionaries are static and mutable, so every caller shares and can
 * alter the same instances.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 定数集１号
/// </summary>
public class UniversalConstants {

	// ■固定値
	// ------------------------------------------------------------------------
	// BP最大段階数
	public const int BP_MAX_LEVEL = 6;
	// ステージ最大星数．
	public const int MAX_STAGE_STAR = 3;
	// BP画像の参照先ディレクトリ
	public const string BP_TEXTURE_PATH = "Textures/BP/BP";
	// アイテム画像の参照先ディレクトリ
	public const string ITEM_SPRITES_PATH = "Sprites/cult_ITEMS";
	// デフォルトのアイテムアイコン
	public const string DEFAULT_ITEM_ICON = "Sprites/Stage/Tile/cult_BGPANEL100";
	// 日時文字列のフォーマット
	public const string DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
	// デイリーミッション画像の参照先ディレクトリ
	public const string DAILY_MISSION_FIGURE_PATH = "Textures/DailyMission/";
	// ステージの背景画像の参照先ディレクトリ
	public const string STAGE_BACKGROUND_TEXTURE_PATH = "Sprites/Stage/BG/cult_BG";
	// URI
	public const string URI = "http://res.gamehost.example/img/";

	// ------------------------------------------------------------------------

	// ■可変値
	// ------------------------------------------------------------------------
	// BPイメージ集
	public static Vector2[] BpTextureUV =  
	{
		new Vector2(0.25f, 0.75f),
		new Vector2(0.5f, 0.75f),
		new Vector2(0.75f, 0.75f),
		new Vector2(0.0f, 0.5f),
		new Vector2(0.25f, 0.5f)
	};


	/// <summary>
	/// Avatar sprite folders, selected by array index.
	/// </summary>
	public static string[] AvatarSpritesFilePath = {
				"Sprites/Avatars",
				"Sprites/Avatars02"
			};

	/// <summary>
	/// Indexed by rank number with a blank at 0: rank 1 gives 'F' and rank 7 gives 'S'.
	/// </summary>
	public static char[] RankToSprite = { ' ', 'F', 'E', 'D', 'C', 'B', 'A', 'S' };
	/// <summary>
	/// Slot 0 is empty, so daily mission types are used from 1 to 3.
	/// </summary>
	public static string[] DailyMissionDescription = { string.Empty, "DailyMission1", "DailyMission2", "DailyMission3" };
	/// <summary>
	/// Same indexing as the descriptions. Type 2 gives "DailyMission02", which
	/// GetDailyMissionFigure prefixes with its folder.
	/// </summary>
	public static string[] DailyMissionFigures = { string.Empty, "DailyMission01", "DailyMission02", "DailyMission03" };

	// ステージクリア目標の色
	public static Dictionary<int, Color> StageClearGoalColor = new Dictionary<int, Color>()
	{
		{0, new Color(1.0f, 0.5294118f, 0.94901961f)},
		{1, new Color(0.2f, 0.8f, 0.2f)},
		{2, new Color(0.3882353f, 0.69803923f, 1.0f)},
		{4, new Color(1.0f, 0.3019608f, 0.3019608f)},
		{8, new Color(0.89803922f, 0.0f, 0.87058824f)},
		{16, new Color(1.0f, 0.33333334f, 0.0f)}
	};

	/// <summary>
	/// Maps item id to icon sprite name. The ids come in hundreds groups: 101–103, 201–203, 301–303
	/// and 401.
	/// </summary>
	public static Dictionary<int, string> ItemIcon = new Dictionary<int, string>()
	{
		{101, "cult_ITEM000A"},
		{102, "cult_ITEM000B"},
		{103, "cult_ITEM000D"},
		{201, "cult_ITEM000C"},
		{202, "cult_ITEM000E"},
		{203, "cult_ITEM000F"},
		{301, "cult_ITEM000G"},
		{302, "cult_ITEM000H"},
		{303, "cult_ITEM000I"},
		{401, "cult_ITEM000J"}
	};


	/// <summary>
	/// Maps a status name to its sprite name.
	/// </summary>
	public static Dictionary<string, string> StatusSprites = new Dictionary<string, string>()
	{
		{"Crystal", "cult_STATCRYTAL001"},
		{"Gold", "cult_STATGOLD001"},
		{"Heart", "cult_STATHEART003ON"},
		{"Friend", "cult_STATFRIEND001"}
	};


	// ------------------------------------------------------------------------

	private static PrefabIndex prefabIndex = null;
	/// <summary>
	/// The PrefabIndex is created on first read and the same instance is returned afterwards.
	/// </summary>
	public static PrefabIndex PrefabIndex
	{
		get
		{
			if (prefabIndex == null)
			{
				prefabIndex = new PrefabIndex();
			}
			return prefabIndex;
		}
	}

	// ■関数
	// ------------------------------------------------------------------------

	public static string GetBpTexturePath(int bpSetId)
	{
		// Appends the id with no separator: bpSetId 3 gives "Textures/BP/BP3".
		return BP_TEXTURE_PATH + bpSetId;
	}

	// ------------------------------------------------------------------------

	public static string GetDailyMissionFigure(int missionType)
	{
		// missionType must be 0–3 or the array index throws IndexOutOfRangeException; 0 yields the
		// bare folder path.
		return DAILY_MISSION_FIGURE_PATH + DailyMissionFigures[missionType];
	}
	// ------------------------------------------------------------------------
}
