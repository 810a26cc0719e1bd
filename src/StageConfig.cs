/*
 * Holds shared stage tuning: the grid size, the cell, lane and next-candidate positions, the
 * resource paths for tiles, bullets and effects, the evolution thresholds and rewards, and rows of
 * spawn weights. The const members are compiled into the code that uses them. The public static
 * fields and arrays are ordinary shared data that any code can change at run time.
 */
using UnityEngine;

public static class StageConfig
{
    //-- Const
    // マップ定数
    public const int MAP_ROW = 5;
    /// <summary>
    /// The 5×5 board matches the five entries in CELL_XS and CELL_YS.
    /// </summary>
    public const int MAP_COL = 5;

    // テンションポイント増加量
    public const float ADD_TENSION_POINT = 0.8f;
    // フィーバータイム
    public const float MAX_FEVER_TIME = 10.0f;

	public const float BP_OFFSET_Y = -0.18f;

    // Building Personalの最大値
    public const int MAX_BP_LEVEL = 7;

    // Stageエンティティ
    public const float STAGE_ENTITY_JUMP_TIME = 0.2f;
    /// <summary>
    /// The same z of -2 is used by NEXT_CANDIDATE_POS and by StageEffect.InvokeRipple, so these
    /// share one depth.
    /// </summary>
    public const float STAGE_ENTITY_Z = -2.0f;

    // ステージ隣接時間が特殊計算されるステージ
    public const int STAGE_ID_ADJACENT_TIME_CHANGED = 10;

    public const float ADJACENT_TIME_0 = 3.0f;
    public const float ADJACENT_TIME_1 = 5.0f;

    // Prefab
    public const string PREFAB_BP = "Prefabs/Stage/BP";                             // Building Personal
    /// <summary>
    /// These strings are Resources-style paths without file extension; StageEffect.CoInvoke passes
    /// strings of the same form to Resources.Load.
    /// </summary>
    public const string PREFAB_TILE = "Prefabs/Stage/Tile";                         // 通常タイル

    public const string PREFAB_BONUS_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL11";         // ボーナスタイル
    public const string PREFAB_BONUS_TILE_X3 = "Prefabs/Stage/BGParts/cult_BGPANEL21";      // ボーナスタイル

    public const string PREFAB_ICE_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL111";             // 氷タイル

    public const string PREFAB_PRISON_LV3_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL231";  // 牢獄タイル Lv3  
    public const string PREFAB_PRISON_LV4_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL241";  // 牢獄タイル Lv4

    public const string PREFAB_TREASURE_1_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL311";    // 宝箱タイル
    public const string PREFAB_TREASURE_2_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL321";    // 宝箱タイル

    public const string PREFAB_BELTCONVEYOR_0_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL401";
    public const string PREFAB_BELTCONVEYOR_1_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL411";
    public const string PREFAB_BELTCONVEYOR_2_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL421";
    public const string PREFAB_BELTCONVEYOR_3_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL431";
    public const string PREFAB_JIBAKUN_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL441";
    public const string PREFAB_MOLE_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL451";
    public const string PREFAB_CRACK_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL461";
    public const string PREFAB_DESERT_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL471";
    public const string PREFAB_FREEZER_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL481";
	public const string PREFAB_FREEZER2_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL491";
    public const string PREFAB_BP_ICE_TILE = "Prefabs/Stage/BGParts/cult_BGPANEL511";
    
    /// <summary>
    /// Plain and homing bullets each come in a normal and an _L prefab.
    /// </summary>
    public const string PREFAB_FLAMEARROW = "Prefabs/Stage/Bullets/FlameArrow";                     // フレアロウ
    public const string PREFAB_NORMAL_BULLET = "Prefabs/Stage/Bullets/NormalBullet";             
    public const string PREFAB_NORMAL_BULLET_L = "Prefabs/Stage/Bullets/NormalBullet_L";             
    public const string PREFAB_HOMING_BULLET = "Prefabs/Stage/Bullets/HomingBullet";               
    public const string PREFAB_HOMING_BULLET_L = "Prefabs/Stage/Bullets/HomingBullet_L";             
    public const string PREFAB_LASER = "Prefabs/Stage/Bullets/Laser";

    /// <summary>
    /// StageEffect uses PREFAB_EFF_FIRE001 by name, but most of its other effects pass the same
    /// path strings as literals, for example "Effects/cult_EFFKESHI001". Changing a constant here
    /// does not change those calls.
    /// </summary>
    public const string PREFAB_EFF_CHARGE001 = "Effects/cult_EFFCHARGE001";
    public const string PREFAB_EFF_BOSSSHOT001 = "Effects/cult_EFFBOSSSHOT001";
    public const string PREFAB_EFF_BOSSFIRE001 = "Effects/cult_EFFBOSSFIRE001";
    public const string PREFAB_EFF_EVOPART = "Effects/cult_EFFEVOPART";
    public const string PREFAB_EFF_PIYORI001 = "Effects/cult_EFFPIYORI001";
    public const string PREFAB_EFF_PIYORI002 = "Effects/cult_EFFPIYORI002";
    public const string PREFAB_EFF_EXPLOSION001 = "Effects/cult_EFFEXPLOSION001";
    public const string PREFAB_EFF_EXPLOSION002 = "Effects/cult_EFFEXPLOSION002";
    public const string PREFAB_EFF_JOBUTSU_FK = "Effects/cult_EFFJOBUTU_FUKI";
    public const string PREFAB_EFF_JOBUTSU = "Effects/cult_EFFJOBUTU";
    /// <summary>
    /// The path, not the member name, decides which asset loads: this one points at ICE002, the
    /// same path StageEffect.InvokeIceTile uses directly.
    /// </summary>
    public const string PREFAB_EFF_ICE001 = "Effects/cult_EFFICE002";
	public const string PREFAB_EFF_BPICE = "Effects/cult_EFFBGPANEL481";
    public const string PREFAB_EFF_CAGE001 = "Effects/cult_EFFCAGE001";
    public const string PREFAB_EFF_TREASURE001 = "Effects/cult_EFFTREASURE001";
    public const string PREFAB_EFF_TREASURE002 = "Effects/cult_EFFTREASURE002";
    public const string PREFAB_EFF_MOGURA001 = "Effects/cult_EFFMOGURA001";
    public const string PREFAB_EFF_JIBAKU001 = "Effects/cult_EFFJIBAKU001";
    public const string PREFAB_EFF_DESERT001 = "Effects/cult_EFFDESERT001";
    /// <summary>
    /// As with the ice effect, the member name ends in 001 while the path ends in 002.
    /// </summary>
    public const string PREFAB_EFF_TIMESTOP001 = "Effects/cult_EFFTIMESTOP002";
    public const string PREFAB_EFF_KESHI001 = "Effects/cult_EFFKESHI001";
    public const string PREFAB_EFF_FIRE001 = "Effects/cult_EFFFIRE001";
    public const string PREFAB_EFF_ITEM001 = "Effects/cult_EFFITEM001";
    public const string PREFAB_EFF_ITEM002 = "Effects/cult_EFFITEM002";
    public const string PREFAB_EFF_ITEM003 = "Effects/cult_EFFITEM003";
    public const string PREFAB_EFF_ITEM004 = "Effects/cult_EFFITEM004";
    public const string PREFAB_EFF_ITEM005 = "Effects/cult_EFFITEM005";
    public const string PREFAB_EFF_ITEM006 = "Effects/cult_EFFITEM006";
    public const string PREFAB_EFF_ITEM_PARTICLE = "Effects/cult_EFFITEM_Parti";
    /// <summary>
    /// PREFAB_BARRIER sits under Prefabs/Stage like the tile and bullet prefabs, not under Effects.
    /// </summary>
    public const string PREFAB_BARRIER = "Prefabs/Stage/Barrier";
	public const string PREFAB_EFF_MEISAN001 = "Effects/cult_EFFMEISAN001";
    public const string PREFAB_EFF_STEAM001 = "Effects/cult_EFFSTEAM001";
    /// <summary>
    /// StageEffect spawns the negative, positive and stage-clear effects at fixed z values of -9.9,
    /// -10.1 and -10.1.
    /// </summary>
    public const string PREFAB_EFF_NEGATIVE = "Effects/cult_EFFNEGATIVE";
    public const string PREFAB_EFF_POSITIVE = "Effects/cult_EFFPOSITIVE";
    public const string PREFAB_EFF_STAGECLEAR = "Effects/cult_EFFSTAGECLEAR";

    // 最大レベル
    public static int[][] EvolutionInfo = new int[][] { // 0:閾値 1:回復 2:Fever
        new int[]{ 0,0,0 },
        new int[]{ 30,6,10 },
        new int[]{ 120,12,20 },
        new int[]{ 480,24,40 },
        new int[]{ 3600,96,160 },
        new int[]{ 28800,192,320 },
        new int[]{ 115200,768,1280 },
        new int[]{ 460800,768,1280 },
        new int[]{ 1843200,768,1280 }
    };

	/// <summary>
	/// EvolutionInfo rows hold threshold, recovery and fever per level, starting from an all-zero
	/// row 0. Each threshold is 4 times the previous one, except 480 to 3600 (×7.5) and 3600 to
	/// 28800 (×8). Fever is 5/3 of recovery in every nonzero row, and the last three rows share 768
	/// and 1280. This field equals the final threshold, 1843200.
	/// </summary>
	public static int EvolutionLVMaxScore = 1843200;
	public static int EvolutionLVMaxGold = 20;
	public static int TreasureLV1Gold = 50;
	public static int TreasureLV2Gold = 100;
	public static int FeverGold = 10;
    

    // 各セルの位置
    public static float[] CELL_XS = new float[]{
        -0.78f, -0.39f, 0f, 0.39f,  0.78f
    };
    /// <summary>
    /// Columns are 0.39 apart around x = 0. Rows run downward from y = -0.393 in steps of 0.349, so
    /// the bottom row sits at -1.789.
    /// </summary>
    public static float[] CELL_YS = new float[]{
        -0.393f, -0.742f, -1.091f, -1.44f, -1.789f
    };

    // 各レーンの位置
    public static float[] ENEMY_XS = new float[]{
        -0.774f, -0.387f, 0f, 0.387f,  0.774f
    };
    /// <summary>
    /// Enemy lanes are 0.387 apart, slightly narrower than the 0.39 cell spacing, and every
    /// ENEMY_YS entry is 1.8, above the top cell row.
    /// </summary>
    public static float[] ENEMY_YS = new float[]{
        1.8f, 1.8f, 1.8f, 1.8f, 1.8f, 1.8f
    };

    /// <summary>
    /// Three fixed slots: the first is centred at x = 0 and the other two lie to its right, all at
    /// z = -2.
    /// </summary>
    public static Vector3[] NEXT_CANDIDATE_POS = new Vector3[]{
        new Vector3(0.0f, -0.19f, -2),
        new Vector3(0.35f, -0.175f, -2),
        new Vector3(0.62f, -0.175f, -2)
    };

    #region ステージ：BPのレート情報

    /// <summary>
    /// Each row's six weights add up to 100, so they read directly as percentages. Across the 31
    /// rows the first weight falls from 80 to 60, the fourth becomes 1 from the 21st row on, and
    /// the last two stay 0.
    /// </summary>
    public static float[][] BP_PACK_RATE_LIST =
    {
        new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            80,14,6,0,0,0
        },
        new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            79,15,6,0,0,0
        },
        new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            78,16,6,0,0,0
        },
        new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            77,17,6,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            76,18,6,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            75,18,7,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            74,19,7,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            73,20,7,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            72,21,7,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            71,22,7,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            70,22,8,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            69,23,8,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            69,22,9,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            68,24,8,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            68,23,9,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            67,25,8,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            67,24,9,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            66,25,9,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            66,24,10,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            65,25,10,0,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            65,25,9,1,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            64,25,10,1,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            64,24,11,1,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            63,25,11,1,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            63,24,12,1,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            62,25,12,1,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            62,24,13,1,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            61,25,13,1,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            61,24,14,1,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            60,25,14,1,0,0
        },
		new float[]
        {
            //シード、ソプラノ、せいじん、青年、老人、三角錐
            60,24,15,1,0,0
        },
    };
	#endregion

	public static int HELPER_BP_NUM_BASE = 80;
	public static float HELPER_BP_RATE = 0.13f;
}
