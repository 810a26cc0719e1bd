/*
 * Runs one stage of a 5x5 tile puzzle as a Unity scene controller: it builds the board from the
 * stage table in master data, tracks the clear condition, turns, fever and dropped items, and
 * shows the result or continue flow. Awake wires up scene objects and notification handlers, and
 * the Start coroutine waits until Common's user and master data are ready before it lets Update
 * run. Update then drives the public phase field, a shared timer in phaseCount, and a StateMachine
 * whose states (Idle, Splash, Game, LastHappy) forward to the notification handlers here. Setup,
 * SetupBG and SetupStageEntities build a board, and Cleanup and ResetStageEntities tear one down
 * or rebuild it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StageScene : SingletonMonoBehaviour<StageScene>
{
	
	// FSM
	private StateMachine<StageScene> stateMachine;
	public StateMachine<StageScene> FSM { get { return this.stateMachine; } }

	// lock object
	private LockObject lockObject;

	// stage entity list
	private IList<StageEntity> stageEntityList;
	/// <summary>
	/// Playable board entities, one per cell index 0..24 after SetupStageEntities;
	/// ResetStageEntities and Cleanup recycle them and empty the list.
	/// </summary>
	public IList<StageEntity> StageEntityList { get { return stageEntityList; } }
	private IList<StageEntity> bgStageEntityList;
	/// <summary>
	/// Tiles kept under the board (conveyor, mole, crack, jibakun, freezer), created once in Start
	/// at z -0.6; SetupStageEntities looks them up by Index to read or change their state.
	/// </summary>
	public IList<StageEntity> BgStageEntityList { get { return bgStageEntityList; } }
	/// <summary>
	/// Sprite lists indexed by zero-based BP level, filled by SetupBPSprites; the second list
	/// serves HelperBP entities in GetBPSprite.
	/// </summary>
	private IList<Sprite> bpSprites;
	private IList<Sprite> bpSpritesFriend;
	private IList<int>	  removeIndices;	// list of indices that were removed by special action.
	/// <summary>
	/// Cleared together with the board in Cleanup and ResetStageEntities, so it only holds indices
	/// for the current board.
	/// </summary>
	public IList<int>	  RemoveIndices { get { return removeIndices; } }
	private IList<BaseTreasure> treasureList;
		
	private GameObject bgBase;
	private GameObject bgEffect;
	private IList<GameObject> bgEffects;	// BG効果エフェクト
	public bool IsX2Candy;		// X2キャンディアイテム使用フラグ
	public bool ExistBeltConveyor;
	public bool ExistDesert;
	public bool ExistFreezer;
	public bool ExistFreezer2;

	
	/// <summary>
	/// Game flow read by Update; Setup, GameReady, GameStart, GameClear, GameOver and Cleanup
	/// advance themselves there, while the other phases are set from outside this switch.
	/// </summary>
	public enum Phase {
		Setup,
		Splash,
		GameReady,
		GameStart,
		Game,
		GameClear,
		GameLastHappy,
		GameResult,
		GameLevelup,
		GameOver,
		Cleanup
	}
	
	private ItemManager itemManager;

	// item in use
	public int[] ItemInUse { get; set; }
	
	// fever
	public bool IsFever {
		get { return isFever; }
		set { isFever = value; }
	}
	private bool isFever;
	
	public bool IsFeverOld {
		get { return isFeverOld; }
		set { isFeverOld = value; }
	}
	private bool isFeverOld;
	
	public int TurnMax {
		get { return turnMax; }
		set { turnMax = value; }
	}
	private int turnMax;
	
	public int LeftTime {
		get { return leftTime; }
		set { leftTime = value; }
	}
	private int leftTime;
	
	// 残り敵生存数
	public int EnemyLeftCount { 
		get { return enemyCnt; }
		set { enemyCnt = value; }
	}
	private int enemyCnt;
	
	public int EnemyTotalCount {
		get;
		set;
	}
	
	// 砲台敵
	private EnemyGauge enemyGauge;
	
	// current turn
	public int Turn {
		get { return turn; }
		set { turn = value; }
	}
	
	private int turn = 0;
	
	// stage number
	public int StageNumber {
		get { return stageNumber; }
	}
	private int stageNumber;
	
	// demo
	private int currentStage;
	public int CurrentStage {
		get { return currentStage; }
		set { currentStage = value; }
	}
	
	//BP裏表
	public int UserBpMaxLv { get; private set; }

	// Dropped item informations
	private DropItemInfo[] dropItemInfo;
	/// <summary>
	/// Four counters, rebuilt on each Setup and indexed by DropItem.Ids in OnSetDropItem.
	/// </summary>
	public DropItemInfo[] DropItemInfo { get { return dropItemInfo; } }

	// tutorial BG
	private GameObject tutorialBG;
	
	// result
	private ResultInfo result;
	public ResultInfo Result { get { return result; } }
	
	// last happy info
	private LastHappyInfo lasthappy;
	public LastHappyInfo LastHappy { get { return lasthappy; } }
	
	// clear conditon
	private HUD_ClearConditon hudClearCondition;
	public HUD_ClearConditon StageClearCondition { get { return hudClearCondition; } }
	
	// fever
	private FeverDisp stagefeverOBJ;
	
	// コンティニューダイアログ
	private ContinueModal continueModal;
	
	// status 
	private StatusControllerNGUI statusController;
	
	// L2 status
	public GameObject statusL1;
	public GameObject statusL2;

	// game phase
	public Phase phase = Phase.Setup;
	
	// phase text
	public PhaseText phaseText;
	/// <summary>
	/// Seconds spent in the current timed phase; each transition sets it back to 0 so the next
	/// phase counts from zero.
	/// </summary>
	private float phaseCount = 0.0f;

	// elapsed time
	private ElapsedTime elapsedTime;

	// stage effect
	private StageEffect stageEffect;

	// pause menu
	private PauseMenu pauseMenu;

	// デイリーミッション
	public int DailyMissionType { get; private set; }
	public int DailyMissionParam { get; private set; }
	public int DailyMissionValue { get; set; }

	// イベントステージ
	public bool IsEventStage { get; private set; }

	/// <summary>
	/// Everything here needs no master data, so it runs before Start has waited for Common. The
	/// scene starts locked and in the Idle state, and the lock stays until GameStart unlocks it.
	/// </summary>
	protected override void Awake() {
		Application.targetFrameRate = 60;

		base.Awake();

		// state machine
		this.stateMachine = new StateMachine<StageScene>(this);
		// Entering Idle first gives the machine a current state before Update calls
		// stateMachine.Update.
		this.stateMachine.ChangeState(Singleton<StageScene_Idle>.Instance);

		// stage entity list
		this.stageEntityList = new List<StageEntity>();
		this.bgStageEntityList = new List<StageEntity>();
		this.removeIndices = new List<int>();


		// lock object
		if(this.lockObject == null) {
			// Only built when the field is still null, then locked through the shared
			// LockObject.Instance.
			lockObject = (new GameObject("LockObject")).AddComponent<LockObject>();
		}
		LockObject.Instance.Lock();

		// initial phase
		this.phase = Phase.Setup;
		
		// phase text
		this.phaseText = GameObject.Find("PhaseText").GetComponent<PhaseText>();
		this.phaseCount = 0.0f;
		
		// item manager
		this.itemManager = GameObject.Find("ItemManager").GetComponent<ItemManager>();
		
		// stage bingo
		GameObject goStageBingoController = new GameObject("StageBingo");
		goStageBingoController.AddComponent<StageBingo>();
		
		// tutorialBG
		this.tutorialBG = GameObject.Find ("Mask");
		
		// result
		this.result = GameObject.Find ("SCN_Result").GetComponent<ResultInfo>();
		
		// lasthappy
		this.lasthappy = GameObject.Find ("SCN_LastHappy").GetComponent<LastHappyInfo>();
		
		// status
		statusController = GameObject.Find ("SCN_StatusNGUI").GetComponent<StatusControllerNGUI>();
		statusL1 = GameObject.Find ("SCN_StatusL1");
		statusL2 = GameObject.Find ("SCN_StatusL2");
		
		// hud clear condition
		this.hudClearCondition = GameObject.Find ("HUD_ClearCondition").GetComponent<HUD_ClearConditon>();
	
		// stage fever
		this.stagefeverOBJ = GameObject.Find ("StageFever").GetComponent<FeverDisp>();
		this.stagefeverOBJ.gameObject.SetActive(false);

		// tile manager
		GameObject goStageTileManager = new GameObject("TileManager");
		goStageTileManager.AddComponent<TileManager>();

		// stage effect
		this.stageEffect = (new GameObject("StageEffect")).AddComponent<StageEffect>();

		// pause menu
		this.pauseMenu = GameObject.Find("PauseMenu").GetComponent<PauseMenu>();
		
		// notification setting
		NotificationCenter.DefaultCenter.AddObserver(this, "GameEnd");
		// Each registered name matches a public handler method further down (GameEnd,
		// CheckGameClear, DecreaseClearConditionValue, OnCheckNoMore, OnSetDropItem).
		NotificationCenter.DefaultCenter.AddObserver(this, "CheckGameClear");
		NotificationCenter.DefaultCenter.AddObserver(this, "DecreaseClearConditionValue");
		NotificationCenter.DefaultCenter.AddObserver(this, "HideNextCandidate");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnCheckNoMore");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnSetDropItem");
	}
	
	/// <summary>
	/// Runs as a coroutine, yielding one frame at a time until Common and its user and master data
	/// exist, because the stage id, stage table and item data all come from them. Setting
	/// startComplete at the end is what allows Update to begin the phase flow.
	/// </summary>
	IEnumerator Start()
	{
		// ポーズボタンを無効化
		OnEnablePauseMenu(false);

		while (Common.instance == null || !Common.userData.IsInitialized || !Common.masterData.IsSetData) {
			yield return 0;
		}

		// Finishes a pending scene transition once the data is ready.
		if( Common.instance.sceneChanger.processing ) Common.instance.sceneChanger.finish();

		// get current stage
		CurrentStage = stageNumber = Common.gameConfig.StageId;

		// 通常ステージかイベントステージか
		this.IsEventStage = Common.instance.getShared<bool>("EventFlag", false);
		
		// Clear condition の DataMeisan をセット
		hudClearCondition.Setup(Common.masterData.GetDataStage(stageNumber));
		
		this.elapsedTime = GameObject.Find("ElapsedTime").GetComponent<ElapsedTime>();

		
		UserBpMaxLv = BPUtility.GetUserBpMaxLv();
		Debug.Log ("UserBpMaxLv : " + UserBpMaxLv);

		// stage tile sprites
		float[] xs = StageConfig.CELL_XS;
		float[] ys = StageConfig.CELL_YS;
		int[,] stageTable = Common.masterData.GetStageTable(stageNumber);
		
		// Walks the 5x5 stage table row by row; the cell index is iy*5+ix, so row 2, column 3
		// gives index 13.
		for( int iy=0;iy<5;iy++ ) {
			for( int ix=0;ix<5;ix++ ) {
				int bgPartsId = stageTable[iy,ix];
				int index = iy*5+ix;
				string bgPartsPrefabName = BGParts.GetPrefabName(bgPartsId);
				GameObject bgParts = Utility.InstantiateResources(bgPartsPrefabName);
				bgParts.transform.localPosition = new Vector3( xs[ix], ys[iy], -0.5f );
				
				// Only these tile ids get an underlying entity in bgStageEntityList; every cell
				// also gets a BGParts prefab.
				if (Cult.TileUtility.IsBeltConveyor(bgPartsId) || Cult.TileUtility.IsMole(bgPartsId) || Cult.TileUtility.IsCrack(bgPartsId) || Cult.TileUtility.IsJibakun(bgPartsId) || Cult.TileUtility.IsFreezer(bgPartsId) || Cult.TileUtility.IsFreezer2(bgPartsId)){
					StageEntity stageTile = SingletonMonoBehaviour<TileManager>.Instance.CreateTileFromId(bgPartsId);
					stageTile.transform.localPosition = new Vector3(xs[ix], ys[iy], -0.6f);
					stageTile.Index = index;
					bgStageEntityList.Add(stageTile);
				}
			}
		}

		// item in use (barrier)
		ItemInUse = Common.instance.getShared<int[]>("ItemInUse", null);
		// Item 203 places a Barrier whose HP is the item's param from master data, and the
		// coroutine then spends the item.
		if( ItemInUse != null && ItemInUse.Contains(203) ) {
			int usedItemId = 203;
			int barrierCount = Common.masterData.GetDataItem(usedItemId).param;
			Barrier barrier = Utility.InstantiateResourcesComponent<Barrier>("Prefabs/Stage/Barrier");
			barrier.transform.localPosition = new Vector3( 0, 0.3f, -2.0f );
			barrier.SetHP( barrierCount );
			StartCoroutine( this.itemManager.CoUseItem( usedItemId ) );
		}

		// デイリーミッションの取得
		this.DailyMissionType = Common.userData.UserDailyMission.missionType;
		this.DailyMissionParam = Common.userData.UserDailyMission.param;
		this.DailyMissionValue = 0;

		// Set last so Update never runs Setup before stageNumber and the board-layer tiles exist.
		this.startComplete = true;
	}

	private bool startComplete = false;

	/// <summary>
	/// Steps the state machine every frame, then handles the phase. GameReady and GameStart each
	/// wait 0.7 s in phaseCount, so play begins about 1.4 s after Ready is shown.
	/// </summary>
	void Update()
	{
		if (!startComplete)
			return;

		this.stateMachine.Update();

		switch (this.phase) {
		// Hides the result, last-happy and status UI, builds the board and background, and hands
		// over to the Splash state.
		case Phase.Setup:
			this.result.Hide();
			this.lasthappy.gameObject.SetActive(false);
			this.phaseText.gameObject.SetActive(false);
			statusController.CheckHeartRecovered();
			statusL1.SetActive(false);
			statusL2.SetActive(false);
			Setup();
			this.SetupBG();
			SoundManager.Instance.StopBGM();

			this.phase = Phase.Splash;
			this.stateMachine.ChangeState(Singleton<StageScene_Splash>.Instance);
			break;
		case Phase.Splash:						/*「スタート」表示後*/
			break;
		case Phase.GameReady:
			this.phaseCount += Time.deltaTime;
			if (this.phaseCount >= 0.7f) {
				this.phaseCount = 0.0f;
				this.phase = Phase.GameStart;
			}
			break;
		case Phase.GameStart:
			this.phaseCount += Time.deltaTime;
			if (this.phaseCount >= 0.7f) {
				this.phaseCount = 0.0f;
				
				// Starts the elapsed timer, switches the state machine to Game, starts the main
				// BGM and unlocks input, in that order, before logging the play start.
				this.elapsedTime.Begin();
				this.phase = Phase.Game;
				this.stateMachine.ChangeState(Singleton<StageScene_Game>.Instance);
				this.phaseText.gameObject.SetActive(false);
				PlayBGM_Main();
				// cult
				LockObject.Instance.Unlock(true);
				GamePlayLog.WriteHistoryPlay(CurrentStage, GamePlayLog.PlayStatus.Start, TurnMax, 0, EnemyTotalCount, 0, Common.userData.currentBpSetId, Common.userData.UserHelp.bpSetId, 0, StageEntityList );
			}
			break;
		case Phase.Game:
			this.phaseCount = 0.0f;
			break;
		// After 2 s, a mouse release or reaching 3.5 s starts SetResult. SetResult sets the phase
		// to GameLastHappy before its first yield, so this case does not start it again on the
		// next frame.
		case Phase.GameClear:
			this.elapsedTime.End();
			this.phaseCount += Time.deltaTime;
			if (this.phaseCount < 2.0f) {
				break;
			}
			if (Input.GetMouseButtonUp(0) || this.phaseCount >= 3.5f) {
				StartCoroutine(SetResult());
			}
			break;
		case Phase.GameLastHappy:
			break;
		case Phase.GameResult:
			this.phaseCount += Time.deltaTime;
			break;
		case Phase.GameLevelup:
			this.phaseCount += Time.deltaTime;
			break;
		case Phase.GameOver:
			this.elapsedTime.End();
			// Keeping the previous time lets the voice play only on the frame that crosses 2.5 s,
			// for example going from 2.49 to 2.51.
			float oldTime = this.phaseCount;
			this.phaseCount += Time.deltaTime;
			if (this.phaseCount >= 2.5f) {
				if (oldTime < 2.5f) {
					// cult
					SoundManager.Instance.PlayVoice(39, 1);
				}
				
				// Created once per game over; later frames see the stored modal and do not open
				// another.
				if (this.continueModal == null) {
					this.continueModal = ContinueModal.Inst();
					this.continueModal.Show();
				}
				
				FailureMessage.Hide();
			}
			break;
		// Tears the board down and builds a fresh one with the same stage number, then re-enters
		// GameReady with the Ready text.
		case Phase.Cleanup:
			this.Cleanup();
			// demo 
			this.phase = Phase.GameReady;
			this.phaseText.gameObject.SetActive(true);
			this.phaseText.SetSprite(PhaseText.SpriteIds.Id_Ready);
			this.phaseCount = 0.0f;
			this.Setup();
			this.SetupBG();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Saves app data and stops and resets the elapsed timer, each only if its object still exists.
	/// </summary>
	void OnDestroy()
	{
		if (Common.instance) {
			Common.instance.SaveAppData();
		}
		if (this.elapsedTime) {
			this.elapsedTime.End();
			this.elapsedTime.Reset();
		}
	}


	/// <summary>
	/// Instantiates the base background with the stage's bgId texture, then adds effect prefabs
	/// listed for that bgId. BP set 2031 always gets one fixed effect and returns before the table
	/// is read.
	/// </summary>
	public void SetupBG() {
		this.bgEffects = new List<GameObject>();
		int bgId = Common.masterData.GetDataStage(stageNumber).bgId;
		
		string bgPath = "Prefabs/Stage/BG/cult_BGBASE";
		
		Cult.BG bg = Utility.InstantiateResourcesComponent<Cult.BG>(bgPath);
		bg.SetTexture(bgId);
		
		int currentBpSetId = Common.userData.currentBpSetId;
		
		if (currentBpSetId == 2031){
			this.bgEffects.Add(Utility.InstantiateResources("Prefabs/Stage/BG/cult_BG10003_001"));
			return;
		}
		
		var effectPresets = new Dictionary<int, IEnumerable<string>>() {
			{ 10001, new string[]{
					"Prefabs/Stage/BG/cult_BG10001_001",
				} },
			{ 10002, new string[]{
					"Prefabs/Stage/BG/cult_BG10002_001",
					"Prefabs/Stage/BG/cult_BG10002_002",
				}},
			{ 10003, new string[]{
					"Prefabs/Stage/BG/cult_BG10003_001",
				}},
			{ 10005, new string[]{
					"Prefabs/Stage/BG/cult_BG10005_001",
				}},
			{ 10006, new string[]{
					"Prefabs/Stage/BG/cult_BG10006_001",
				}},
			{ 10007, new string[]{
					"Prefabs/Stage/BG/cult_BG10007_001",
				}},
			{ 10012, new string[]{
					"Prefabs/Stage/BG/cult_BG10012_001",
				}},
			{ 10016, new string[]{
					"Prefabs/Stage/BG/cult_BG10016_001",
				}},
			{ 10017, new string[]{
					"Prefabs/Stage/BG/cult_BG10017_001",
				}},
			{ 10019, new string[]{
					"Prefabs/Stage/BG/cult_BG10019_001",
				}},
			{ 10020, new string[]{
					"Prefabs/Stage/BG/cult_BG10020_001",
				}},
			{ 10021, new string[]{
					"Prefabs/Stage/BG/cult_BG10003_001",
				}},
			{ 10022, new string[]{
					"Prefabs/Stage/BG/cult_BG10003_001",
					"Prefabs/Stage/BG/cult_BG10017_001",
				}},
			{ 10023, new string[]{
					"Prefabs/Stage/BG/cult_BG10003_001",
				}},
			{ 10025, new string[]{
					"Prefabs/Stage/BG/cult_BG10003_001",
					"Prefabs/Stage/BG/cult_BG10017_001",
				}},
			{ 20001, new string[]{
					"Prefabs/Stage/BG/cult_BG20001_001",
				}},
			{ 20002, new string[]{
					"Prefabs/Stage/BG/cult_BG20002_001",
				}},
		};
		
		IDictionary<int, IEnumerable<string>> bgEffectPrefabs = effectPresets;
		
		
		// A bgId with no entry gets no effects, only the base.
		if (bgEffectPrefabs.ContainsKey(bgId) == true) {
			foreach (var path in bgEffectPrefabs[bgId]) {
				this.bgEffects.Add(Utility.InstantiateResources(path));
			}
		}
	}
	
	/// <summary>
	/// Builds a fresh round: sprites first, because SetupStageEntities needs GetBPSprite, then turn
	/// and clear condition, result, treasures, drop counters, board and items.
	/// </summary>
	public void Setup() {
		UserHelp help = Common.userData.UserHelp;
		int BPSetId = help.bpSetId;

		if (BPSetId == 0)
		{
			// To avoid the crash issue, we need to set some bp set id.
			// BPSetId : CULT3の制作用のBPIdである
			BPSetId = 2007;
		}

		SetupBPSprites(Common.userData.currentBpSetId, BPSetId);
		
		GamePlayLog.WriteHistoryPlayBp( stageNumber, 1 );
		GamePlayLog.WriteHistoryPlayBp( stageNumber, 2 );
		
		turn = 0;
		
		// Runs before SetupStageEntities, which overwrites the Ice condition value with the ice
		// count it finds.
		SetupClearConditionValue();
		
		// result setup
		result.Setup();
		
		// drop item
		SpawnTreasures(Common.masterData.GetDataStage(this.StageNumber).localGoodsId);
		// Replaced on each Setup, so drop counts never carry over between rounds.
		this.dropItemInfo = new DropItemInfo[4];
		for (int i=0;i<this.dropItemInfo.Length;++i) {
			this.dropItemInfo[i] = new DropItemInfo();
		}
		
		// drop item pockets
		DropItemPockets dropItemPockets = GameObject.Find("HUD_dropitem").GetComponent<DropItemPockets>();
		dropItemPockets.Reset();
		
		IsX2Candy = false;
		
		// stage entities
		SetupStageEntities();
		
		// item
		itemManager.Setup();

		// bingo
		SingletonMonoBehaviour<StageBingo>.Instance.Clear();
	}

	/// <summary>
	/// Loads the player's and the helper's BP sprite lists; GetBPSprite reads from them by level
	/// index.
	/// </summary>
	public void SetupBPSprites(int bpSetId, int friendBPSetId)
	{
		bpSprites = BPUtility.GetBPSpriteList(bpSetId);
		bpSpritesFriend = BPUtility.GetBPSpriteList(friendBPSetId);
	}
	
	/// <summary>
	/// Creates one entity per cell from a copy of the stage table and adds it to stageEntityList,
	/// skipping indices that already have one. With isReset true (from ResetStageEntities) crack
	/// tiles keep their state, the X2 item is not used again, and bonus, prison and treasure cells
	/// become normal tiles.
	/// </summary>
	public void SetupStageEntities(bool isReset = false)
	{
		float[] xs = StageConfig.CELL_XS;
		float[] ys = StageConfig.CELL_YS;
		int[,] originalStageTable = Common.masterData.GetStageTable(stageNumber);
		int[,] stageTable = new int[5, 5];
		// The copy lets the X2 step change cells without touching master data; it assumes the
		// table has no more than 25 cells.
		System.Array.Copy(originalStageTable, stageTable, originalStageTable.Length);
		Debug.Log(originalStageTable.Length);
		
		if (isReset == false) {
			foreach (var stageEntity in bgStageEntityList) {
				if (stageEntity is CrackTile) {
					(stageEntity as CrackTile).Setup();
				}
			}
		}

		// 空タイル位置のリスト
		IList<int> emptyIndexList = new List<int>();
		// Counts non-special cells; the count chooses how many BPs to place and which cells the X2
		// item can use.
		int emptyTileCount = 0;
		for (int iy=0;iy<5;++iy) {
			for (int ix=0;ix<5;++ix) {

				int index = iy*5+ix;
				int stTypeId = stageTable[iy, ix];

				if (! Cult.TileUtility.IsSpecialTile(stTypeId)) {
					++emptyTileCount;
					emptyIndexList.Add(index);
				}
			}
		}
		
		// X2キャンディ使用判定
		if(!isReset && ItemInUse != null && ItemInUse.Contains(201) ) {
			// Only when enough empty cells exist: bonusTileCount shuffled empty cells get the 256
			// bit ORed into their copied table entry, and then the item is spent.
			int usedItemId = 201;
			int bonusTileCount = Common.masterData.GetDataItem(usedItemId).param;
			if( emptyIndexList.Count() >= bonusTileCount ) {
				IsX2Candy = true;
				var emptyList = Cult.Algorithm.Shuffle<int>(emptyIndexList);
				for (int i = 0; i < bonusTileCount; ++i) {
					int x = emptyList[i] % 5;
					int y = emptyList[i] / 5;
					int kind = stageTable[y, x];
					stageTable[y, x] = kind | 256;
				}
				StartCoroutine( itemManager.CoUseItem( usedItemId ) );
			}
		}
		
		// BP enemy count
		int bpCount = 0;
		// Thresholds on empty cells: fewer than 6 gives 0 BPs, 6-9 gives 1, 10-15 gives 2, 16-19
		// gives 3, 20 or more gives 4. For example 12 empty cells give 2.
		if(emptyTileCount < 6) {
			bpCount = 0;
		} else if(emptyTileCount < 10) {
			bpCount = 1;
		} else if(emptyTileCount < 16) {
			bpCount = 2;
		} else if(emptyTileCount < 20) {
			bpCount = 3;
		} else {
			bpCount = 4;
		}

		// place BP
		IList<int> bpIndexList = new List<int>();
		// Cells next to a placed BP go into ngIndexList. Index 7 (x 2, y 1) adds 6, 8, 2 and 12,
		// so no two random BPs share an edge.
		IList<int> ngIndexList = new List<int>();
		int i1 = 0;
		while(i1 < bpCount) {

			// デモ　チュートリアルの場合は通常の発生位置で
			if (stageNumber == 2) {
				// Stage 2 places its BPs at fixed cells below, so no random ones are chosen.
				break;
			}

			// Draws cells until bpCount valid ones are found, rejecting special tiles, chosen
			// cells and their neighbours.
			int index = Random.Range(0, 25);
			int x = index % 5;
			int y = index / 5;
			int kind = stageTable[y, x];
			if( Cult.TileUtility.IsSpecialTile(kind) ) {
				continue;
			}
			
			
			if (bpIndexList.Contains (index) || ngIndexList.Contains (index)) {
				continue;
			} else {
				if( x - 1 >= 0 ) {
					ngIndexList.Add(index-1);
			   	}
				if( x + 1 < 5 ) {
					ngIndexList.Add(index+1);
				}
				if( y - 1 >= 0 ) {
					ngIndexList.Add(index-5);
				}
				if( y + 1 < 5 ) {
					ngIndexList.Add(index+5);
				}
				bpIndexList.Add(index);
				++i1;
			}
		}

		bool hasBonusX3 = BPSkill.HasSkill(BPSkill.Kinds.BonusTileX3);
		// Watch instantiated ice count
		int objCount = 0;
		// The 16 border cells of the 5x5 grid, shuffled; the first two become X2 bonus tiles when
		// the X2 item is active.
		IList<int> bonusIndices = new List<int>(){0,1,2,3,4,5,9,10,14,15,19,20,21,22,23,24};
		bonusIndices = Cult.Algorithm.Shuffle<int>(bonusIndices);
		// All randomly placed BPs are level 1; GetBPSprite takes bpLv - 1 because sprite lists are
		// zero-based.
		int bpLv = 1;
		for (int iy=0;iy<5;++iy) {
			for (int ix=0;ix<5;++ix) {
				StageEntity stageEntity = null;
				int index = iy*5+ix;
				int stTypeId = stageTable[iy, ix];

				// 既に作っているかどうか
				if (stageEntityList.Any( se => (se.Index == index) )) {
					// Entities kept through a reset, such as prison tiles, already occupy their
					// index and are not created again.
					continue;
				}
				
				bool makeNormalTile = false;
				
				// Stages 0, 1 and 2 use fixed BP cells with fixed levels (1, 2 and 3), and every
				// other cell there is a normal tile. These are the only stages where
				// makeNormalTile is set.
				if (stageNumber == 0) {
					if (index == 11 || index == 13) {
						// LvBPを３マス目に置く
						stageEntity = ObjectPool.InstantiateResourcesComponent<StageEntity>("Prefabs/Stage/BP");
						stageEntity.Kind = StageEntity.Kinds.BP;
						stageEntity.SetSprite( GetBPSprite( stageEntity.Kind, bpLv - 1 ) );
						stageEntity.IsEmpty = false;
						stageEntity.Lv = bpLv;
					} else {
						makeNormalTile = true;
					}
				} else if (stageNumber == 1) {
					if (index == 11 || index == 13) {
						// LvBPを３マス目に置く
						stageEntity = ObjectPool.InstantiateResourcesComponent<StageEntity>("Prefabs/Stage/BP");
						stageEntity.Kind = StageEntity.Kinds.BP;
						stageEntity.SetSprite( GetBPSprite( stageEntity.Kind, 1 ) );
						stageEntity.IsEmpty = false;
						stageEntity.Lv = 2;
					} else {
						makeNormalTile = true;
					}
				} else if (stageNumber == 2) {
					if (index == 6 || index == 7) {
						// LvBPを３マス目に置く
						stageEntity = ObjectPool.InstantiateResourcesComponent<StageEntity>("Prefabs/Stage/BP");
						stageEntity.Kind = StageEntity.Kinds.BP;
						stageEntity.SetSprite( GetBPSprite( stageEntity.Kind, 2 ) );
						stageEntity.IsEmpty = false;
						stageEntity.Lv = 3;
					} else {
						makeNormalTile = true;
					}
				} else if (bpIndexList.Contains(index)) {
					stageEntity = ObjectPool.InstantiateResourcesComponent<StageEntity>("Prefabs/Stage/BP");
					stageEntity.Kind = StageEntity.Kinds.BP;
					stageEntity.SetSprite( GetBPSprite( stageEntity.Kind, bpLv - 1 ) );
					stageEntity.IsEmpty = false;
					stageEntity.Lv = bpLv;
					stageEntity.Kind = StageEntity.Kinds.BP;
				} else if (Cult.TileUtility.IsFreezer(stTypeId) || Cult.TileUtility.IsFreezer2(stTypeId)) {
					stageEntity = SingletonMonoBehaviour<TileManager>.Instance.CreateNormalTile();
					stageEntity.IsEmpty = false;
				} else if (Cult.TileUtility.IsMole(stTypeId) || Cult.TileUtility.IsBeltConveyor(stTypeId) || Cult.TileUtility.IsCrack(stTypeId) || Cult.TileUtility.IsJibakun(stTypeId)) {
					stageEntity = SingletonMonoBehaviour<TileManager>.Instance.CreateNormalTile();
					// A crack tile already destroyed makes the tile above it not empty.
					if (Cult.TileUtility.IsCrack(stTypeId) && bgStageEntityList.Any( bgse => bgse.Index == index ))
					{
						StageEntity crackEntity = bgStageEntityList.First( bgse => bgse.Index == index );
						if (crackEntity is CrackTile && (crackEntity as CrackTile).IsDestroyed == true)
						{
							stageEntity.IsEmpty = false;
						}
					}

					// Each rebuild switches the mole tile under this cell off.
					if (Cult.TileUtility.IsMole(stTypeId) && bgStageEntityList.Any( bgse => bgse.Index == index ))
					{
						StageEntity moleEntity = bgStageEntityList.First( bgse => bgse.Index == index );
						(moleEntity as MoleTile).SetOff();
					}
				} else {
					// In a first build, bonus cells become X3 bonus tiles when the BonusTileX3
					// skill is held; prison and BP-ice cells also get a second entity linked to
					// the tile.
					if (isReset == false) {
						if (Cult.TileUtility.IsBonus(stTypeId) && hasBonusX3)
						{
							stageEntity = SingletonMonoBehaviour<TileManager>.Instance.CreateBonusTileX3();
						}
						else if( Cult.TileUtility.IsPrison(stTypeId) ) {
							stageEntity = SingletonMonoBehaviour<TileManager>.Instance.CreateTileFromId(stTypeId);
							stageEntity.transform.localPosition = new Vector3(xs[ix], ys[iy], -2.1f);
							StageEntity prisoner = SingletonMonoBehaviour<TileManager>.Instance.CreatePrisoner(stTypeId);
							prisoner.transform.localPosition = new Vector3(xs[ix], ys[iy]+-0.18f, -2.0f);
							prisoner.Index = index;
							(stageEntity as PrisonTile).SetPrisoner(prisoner);
						} else if( Cult.TileUtility.IsBPIce(stTypeId) ) {
							// 表の BP 氷はレベル 1 の BP を閉じ込めている（割れるとそのマスに出る。BP なしでは割れたときに落ちていた）
							stageEntity = SingletonMonoBehaviour<TileManager>.Instance.CreateTileFromId(stTypeId);
							// The trapped BP is level 1 and placed at z -0.9, behind the ice tile.
							StageEntity frozen = ObjectPool.InstantiateResourcesComponent<StageEntity>("Prefabs/Stage/BP");
							frozen.Kind = StageEntity.Kinds.BP;
							frozen.SetSprite( GetBPSprite( frozen.Kind, 0 ) );
							frozen.IsEmpty = false;
							frozen.Lv = 1;
							frozen.Index = index;
							frozen.transform.localPosition = new Vector3(xs[ix], ys[iy]+-0.18f, -0.9f);	// 氷（-1.0）の奥
							(stageEntity as BPIceTile).SetFreezeBP(frozen);
						} else {
							stageEntity = SingletonMonoBehaviour<TileManager>.Instance.CreateTileFromId(stTypeId);
						}
					}
					else {
						if (Cult.TileUtility.IsBonus(stTypeId) || Cult.TileUtility.IsPrison(stTypeId) || Cult.TileUtility.IsTreasure(stTypeId))
						{
							// RESET中: 囚われた人やミケなどをランダムなノーマルブロックにするために初期化
							stageEntity = SingletonMonoBehaviour<TileManager>.Instance.CreateNormalTile();
						} else
						{
							// RESET中
							stageEntity = SingletonMonoBehaviour<TileManager>.Instance.CreateTileFromId(stTypeId);
						}
					}
					
					// Counts ice cells for the Ice clear condition written further down.
					if (Cult.TileUtility.IsIce(stTypeId)) {
						objCount++;
					}
				}
				
				if( makeNormalTile ) {
					if( IsX2Candy ) {
						// Only the two shuffled border cells become X2 tiles; other normal cells
						// stay plain.
						if(index == bonusIndices[0] || index == bonusIndices[1]) {
							stageEntity = SingletonMonoBehaviour<TileManager>.Instance.CreateBonusTileX2();
						} else {
							stageEntity = SingletonMonoBehaviour<TileManager>.Instance.CreateNormalTile();
						}
					} else {
						stageEntity = SingletonMonoBehaviour<TileManager>.Instance.CreateNormalTile();
					}
				}
				
				if( stageTable[iy, ix] == 0 ) {	// 空白ならばタップイベント反応させない
					stageEntity.collider2D.enabled = false;
					stageEntity.IsEmpty = false;
				}
				
				stageEntity.IsChecked = false;

				// Prison tiles keep the position set above. Entities with a level above 0 (BPs)
				// sit 0.18 lower than plain tiles.
				if (stageEntity.Kind != StageEntity.Kinds.PrisonTile) {
					float x = (stageEntity.Lv > 0 ? ys[iy]+-0.18f : ys[iy]);
					stageEntity.transform.localPosition = new Vector3(xs[ix], x, -1.0f);
				}
				
				stageEntity.Index = index;
				// Index must be set before Setup and before the entity joins the list, since later
				// lookups use Index.
				stageEntity.Setup();
				
				this.stageEntityList.Add(stageEntity);

				// クリア条件にアイス数があったら再計算しなおし
				if (this.hudClearCondition.Type == ClearCondition.Type.Ice)
				{
					// Written after every cell, so after the last cell it equals the total ice
					// counted on the board.
					this.hudClearCondition.Value = objCount;
				}
			}
		}
	}

	/// <summary>
	/// Recycles board entities, destroys background effects, treasures, any leftover lock-on effect
	/// and Barrier, clears the item in use and resets items. The tiles in bgStageEntityList stay in
	/// place.
	/// </summary>
	public void Cleanup()
	{
		foreach (var entity in this.stageEntityList) {
			entity.Recycle();
		}
		this.stageEntityList.Clear();
		this.removeIndices.Clear();
		
		// bgbase
		Destroy(this.bgBase);
		
		// bgEffect
		foreach (var effectObj in this.bgEffects) {
			if (effectObj != null) {
				Destroy(effectObj);
			}
		}
		this.bgEffects = new List<GameObject>();
		
		// Treasures are destroyed here and rebuilt by SpawnTreasures in the next Setup.
		foreach (var entity in this.treasureList) {
			Destroy(entity.gameObject);
		}
		this.treasureList.Clear();
		
		// DEMO バリア出現のままのケースがあるためStage解放時に確認して削除
		GameObject go = GameObject.Find("cult_EFFLOCKON001");
		if(go != null)
			Destroy(go);
		
		Barrier barrier = FindObjectOfType<Barrier>();
		if( barrier != null ) {
			Destroy(barrier.gameObject);
		}
		
		this.ItemInUse = null;
		
		// CULT2-4 アイテム情報の初期化
		this.itemManager.ResetItem();
	}

	/// <summary>
	/// Moves to GameLastHappy first, then waits for the result coroutine before changing state.
	/// Time stages pass 0 turns and leftTime; others pass turn and turnMax.
	/// </summary>
	public IEnumerator SetResult()
	{
		Debug.Log("To Last Happy");
		this.phase = Phase.GameLastHappy;
		
		if (this.hudClearCondition.Type == ClearCondition.Type.Time) {
			yield return StartCoroutine(result.SetResult(this.stageEntityList, currentStage, 0, this.leftTime, EnemyTotalCount, dropItemInfo));
		} else {
			yield return StartCoroutine(result.SetResult(this.stageEntityList, currentStage, this.turn, this.turnMax, EnemyTotalCount, dropItemInfo));
		}
		stateMachine.ChangeState( Singleton<StageScene_LastHappy>.Instance );

		
		// last happy
		SoundManager.Instance.PlayVoice(38, 1);
		SoundManager.Instance.PlayBGM(4);
		phaseText.gameObject.SetActive(false);
		phaseCount = 0.0f;
	}
	
	/// <summary>
	/// lv is a zero-based index into the sprite list, so a level 1 BP uses lv 0.
	/// </summary>
	public Sprite GetBPSprite(StageEntity.Kinds kind, int lv) {
		if (kind == StageEntity.Kinds.HelperBP) {
			return this.bpSpritesFriend[lv];
		} else {
			return this.bpSprites[lv];
		}
	}
	
	/// <summary>
	/// Places five treasures at the five ENEMY_XS positions. Id 1001 uses a separate prefab per
	/// slot (Meisan11001_0 to _4); other ids repeat one prefab, for example id 5 gives Meisan10005.
	/// </summary>
	public void SpawnTreasures(int localGoodsId) {
		treasureList = new List<BaseTreasure>();
		
		if (localGoodsId == 1001) {
			for (int i=0;i<5;++i) {
				string prefabName = "Prefabs/Stage/Meisan/Meisan1" + localGoodsId.ToString("D4") + "_" + i;
				GameObject prefab = Utility.InstantiateResources(prefabName);
				prefab.transform.localPosition = new Vector3( StageConfig.ENEMY_XS[i], 0.16f, -1.0f );
				Animation aniLib = prefab.GetComponent<Animation>();
				if (aniLib.enabled == false) {
					// When the root Animation is disabled, the one on the child named root is
					// played instead.
					aniLib = prefab.transform.FindChild("root").GetComponent<Animation>();
				}
				aniLib.Play("Idle000");
				
				BaseTreasure treasure = prefab.GetComponent<BaseTreasure>();
				treasure.LocalGoodsId = localGoodsId;
				treasureList.Add( treasure );
			}
		} else {
			string prefabName = "Prefabs/Stage/Meisan/Meisan1" + localGoodsId.ToString("D4");
			for (int i=0;i<5;++i) {
				GameObject prefab = Utility.InstantiateResources(prefabName);
				prefab.transform.localPosition = new Vector3( StageConfig.ENEMY_XS[i], 0.16f, -1.0f );
				Animation aniLib = prefab.GetComponent<Animation>();
				if (aniLib.enabled == false) {
					aniLib = prefab.transform.FindChild("root").GetComponent<Animation>();
				}
				// Unlike the 1001 path, this one plays Idle000 only when the Animation has clips.
				if( aniLib.GetClipCount() > 0 ) aniLib.Play("Idle000");
				
				BaseTreasure treasure = prefab.GetComponent<BaseTreasure>();
				treasure.LocalGoodsId = localGoodsId;
				treasureList.Add( treasure );
			}
		}
	}

	// fever
	public IEnumerator ProcFever() {
		//フィーバー開始
		SoundManager.Instance.StopBGM();
		SoundManager.Instance.PlayVoice(28, 1);
		phaseText.gameObject.SetActive(true);
		phaseText.SetSprite(PhaseText.SpriteIds.Id_Fever);
		stagefeverOBJ.gameObject.SetActive(true);
		hudClearCondition.FreezePosition(true);
		StageEffect.Instance.InvokePositive();
		yield return new WaitForSeconds(1.5f);
		phaseText.gameObject.SetActive(false);
		SoundManager.Instance.PlayBGM(2, true);
	}
	
	/// <summary>
	/// A stalemate is a board where no entity has IsEmpty set; then ProcNoMore is started by name.
	/// </summary>
	public void OnCheckNoMore (NotificationCenter.Notification param)
	{
		bool noMore = StageEntityList.Where (n => { var v = true; return (n.IsEmpty == v); }).Count () == 0;
		
		if (noMore) {
			Debug.Log ("Stalemate");
			StartCoroutine ("ProcNoMore");
		}
	}
	
	/// <summary>
	/// Shows the No More text for one second, logs the stalemate and rebuilds the board.
	/// </summary>
	public IEnumerator ProcNoMore () {
		phaseText.gameObject.SetActive (true);
		phaseText.SetSprite (PhaseText.SpriteIds.Id_NoMore);
		yield return new WaitForSeconds (1f);
		phaseText.gameObject.SetActive (false);

		// cult
		GamePlayLog.WriteHistoryPlay(CurrentStage, GamePlayLog.PlayStatus.NoMore, TurnMax, EnemyTotalCount - EnemyLeftCount, EnemyLeftCount, Result.totalscore, Common.userData.currentBpSetId, Common.userData.UserHelp.bpSetId,StageClearCondition.Value, StageEntityList );

		ResetStageEntities();
	}
	
	// cult
	public IEnumerator ProcSelfDestruct(){
		OnEnablePauseMenu(false);
		var effList = new System.Collections.Generic.List<GameObject>();
		var indices = new List<int>();
		float[] xs = StageConfig.CELL_XS;
		float[] ys = StageConfig.CELL_YS;
		// 爆発エフェクト1
		string prefabNameA = "Effects/cult_EFFEXPLOSION001";
		foreach (var se in stageEntityList){
			if (Cult.TileUtility.IsSelfDestructTarget(se.Kind))
			{
				float x = xs[se.X];
				float y = ys[se.Y];
				GameObject go = Utility.InstantiateResources(prefabNameA);
				go.transform.localPosition = new Vector3(x, y, -3f);
				effList.Add(go);
				indices.Add(se.Index);
			}
		}
		
		// Underlying tiles get an effect only where no board entity already had one.
		foreach (var se in bgStageEntityList){
			if (! indices.Contains(se.Index) && Cult.TileUtility.IsSelfDestructTarget(se.Kind))
			{
				float x = xs[se.X];
				float y = ys[se.Y];
				GameObject go = Utility.InstantiateResources(prefabNameA);
				go.transform.localPosition = new Vector3(x, y, -3f);
				effList.Add(go);
			}
		}
		
		yield return new WaitForSeconds(3f);
		
		SoundManager.Instance.PlaySE(29, false, 1);
		
		// 爆発エフェクト2
		string prefabNameB = "Effects/cult_EFFEXPLOSION002";
		foreach (var se in stageEntityList){
			if (Cult.TileUtility.IsSelfDestructTarget(se.Kind))
			{
				float x = xs[se.X];
				float y = ys[se.Y];
				GameObject go = Utility.InstantiateResources(prefabNameB);
				go.transform.localPosition = new Vector3(x, y, -3f);
				// Each second-wave effect waits 0.01 s after the previous one, so they appear one
				// by one.
				yield return new WaitForSeconds(0.01f);
				effList.Add(go);
			}
		}
		
		foreach (var se in bgStageEntityList){
			if (! indices.Contains(se.Index) && Cult.TileUtility.IsSelfDestructTarget(se.Kind))
			{
				float x = xs[se.X];
				float y = ys[se.Y];
				GameObject go = Utility.InstantiateResources(prefabNameB);
				go.transform.localPosition = new Vector3(x, y, -3f);
				yield return new WaitForSeconds(0.01f);
				effList.Add(go);
			}
		}
		
		yield return new WaitForSeconds(0.1f);
		
		iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("time", 0.7f, "x", 0.1f));
		
		yield return new WaitForSeconds(0.7f);

		// cult
		GamePlayLog.WriteHistoryPlay(CurrentStage, GamePlayLog.PlayStatus.SelfDestruct, TurnMax, EnemyTotalCount - EnemyLeftCount, EnemyLeftCount, Result.totalscore, Common.userData.currentBpSetId, Common.userData.UserHelp.bpSetId,StageClearCondition.Value, StageEntityList );

		// プレイ中ボードの再セットアップ
		ResetStageEntities();
		
		foreach( var eff in effList ) {
			Destroy(eff);
		}
		
		// Posted after the board is rebuilt, so observers see the new entities.
		NotificationCenter.DefaultCenter.PostNotification(this, "OnSelfDestruct");

		OnEnablePauseMenu(true);
		LockObject.Instance.Unlock();

	}
	
	/// <summary>
	/// Starts the self-destruct sequence and counts one JIBAKUN bingo mission step.
	/// </summary>
	public void SelfDestruct() {
		Debug.Log ("self-destruct");
		
		// cult
		SoundManager.Instance.PlayVoice(56, 1);
		
		// 自爆くん
		StartCoroutine(ProcSelfDestruct());
		SingletonMonoBehaviour<StageBingo>.Instance.UpdateMission (StageBingo.MissionType.JIBAKUN ,1);
	}

	/// <summary>
	/// Rebuilds the board after a stalemate or self-destruct and marks the result with a penalty.
	/// Prison tiles survive, crack tiles and anything at their indices stay, and mole and jibakun
	/// tiles elsewhere are recreated from the original table.
	/// </summary>
	public void ResetStageEntities() {
		// On self-destruct
		IList<int> crackTileIndices = new List<int>();
		foreach (var se in this.bgStageEntityList) {
			if (se.Kind == StageEntity.Kinds.CrackTile) {
				crackTileIndices.Add(se.Index);
			}
		}
		// Walking backwards keeps the indices still to visit valid after RemoveAt.
		for (int i = this.bgStageEntityList.Count() - 1; i >= 0; --i) {	// reverse in order to remove easily
			StageEntity se = this.bgStageEntityList[i];

			// Skip passable tiles
			if (crackTileIndices.Contains(se.Index))
				continue;
			
			if (se.Kind == StageEntity.Kinds.MoleTile || se.Kind == StageEntity.Kinds.JibakunTile) {
				se.Recycle();
				this.bgStageEntityList.RemoveAt(i);
			}
		}
		for (int i = this.stageEntityList.Count() - 1; i >= 0; --i) {	// reverse in order to remove easily
			StageEntity se = this.stageEntityList[i];
			if (se.Kind == StageEntity.Kinds.PrisonTile) {
				// 捕らわれ人は再配置させない
				continue;
			}
			// The BP frozen inside a BP-ice tile is destroyed before the tile is recycled.
			if (se.Kind == StageEntity.Kinds.BPIceTile) {
				(se as BPIceTile).DestroyFreezeBP();
			}
			
			se.Recycle();
			this.stageEntityList.RemoveAt(i);
		}
		this.removeIndices.Clear();
		
		// Passing true keeps crack state, skips the X2 item and turns bonus, prison and treasure
		// cells into normal tiles; surviving prison tiles are skipped by their index.
		SetupStageEntities(true);
		
		// StageEnvironment Setup
		float[] xs = StageConfig.CELL_XS;
		float[] ys = StageConfig.CELL_YS;
		int[,] originalStageTable = Common.masterData.GetStageTable(stageNumber);
		
		// Only mole and jibakun tiles removed above are recreated; crack indices are skipped to
		// match the removal rule.
		for( int iy=0;iy<5;++iy ) {
			for( int ix=0;ix<5;++ix ) {
				int stTypeId = originalStageTable[iy,ix];
				int index = iy*5+ix;

				// on self-destruct
				if (crackTileIndices.Contains(index)) {
					continue;
				}

				// mole, jibakun
				if ( Cult.TileUtility.IsMole(stTypeId) || Cult.TileUtility.IsJibakun(stTypeId) ) {
					StageEntity stageTile = SingletonMonoBehaviour<TileManager>.Instance.CreateTileFromId(stTypeId);
					stageTile.transform.localPosition = new Vector3(xs[ix], ys[iy], -0.6f);
					stageTile.Index = index;
					this.bgStageEntityList.Add(stageTile);
				}
			}
		}
		
		result.IsPenalty = true;
	}
	
	// fever
	public void ExitFever() {
		stagefeverOBJ.gameObject.SetActive(false);
		hudClearCondition.FreezePosition(false);
		PlayBGM_Main();
	}
	public void SetStageFever(float num) {
		stagefeverOBJ.Number = num;
	}

	// turn limit
	public void SetStageTurn(int num) {
		// Remaining turns: with turnMax 20, num 1 shows 20 and num 21 shows 0; num 25 would give
		// -4, clamped to 0.
		int turn = this.turnMax - num + 1;
		if (turn < 0) {
			turn = 0;
		}
		hudClearCondition.Value = turn;
	}
	
	// turn limit
	public void RestartStageTurn() {
		this.hudClearCondition.Value += 15;
		this.Turn = this.turnMax - this.hudClearCondition.Value;
	}

	/// <summary>
	/// Sets the starting HUD value by condition type. Turn starts at turnMax, Time at ten times
	/// goal_param1, Score at goal_param1, and Bp counts goal_param2 with goal_param1 as the value
	/// to match.
	/// </summary>
	public void SetupClearConditionValue(int value = 0)
	{
		ClearCondition.Type clType = this.hudClearCondition.Type;
		DataStage dataStage = this.hudClearCondition.DataStage;
		switch (clType) {
		case ClearCondition.Type.Meisan:
			break;

		case ClearCondition.Type.Turn:
			this.SetStageTurn(1);
			break;

		case ClearCondition.Type.Time:
			this.hudClearCondition.Value = dataStage.goal_param1 * 10;
			break;

		case ClearCondition.Type.Score:
			this.hudClearCondition.Value = dataStage.goal_param1;
			break;

		case ClearCondition.Type.Ice:
			break;

		case ClearCondition.Type.Bp:
			this.hudClearCondition.Value = dataStage.goal_param2;
			this.hudClearCondition.Value2 = dataStage.goal_param1;
			this.hudClearCondition.SetBPSprite();
			break;

		default:
			Debug.LogError("Unexpected Clear Condition");
			break;
		}
	}

	/// <summary>
	/// Time keeps the HUD value and sets leftTime by integer division, so 455 gives 45. Bp lowers
	/// its count only when the value passed equals Value2.
	/// </summary>
	public void UpdateClearConditionValue(int value = 0)
	{
		ClearCondition.Type clType = this.hudClearCondition.Type;
		switch (clType) {
		case ClearCondition.Type.Meisan:
			break;

		case ClearCondition.Type.Turn:
			this.SetStageTurn(value);
			break;

		case ClearCondition.Type.Time:
			if (value != this.hudClearCondition.Value) {
				this.hudClearCondition.Value = value;
			}
			this.leftTime = value / 10;
			break;

		case ClearCondition.Type.Score:
			break;

		case ClearCondition.Type.Ice:
			this.hudClearCondition.Value = value;
			break;

		case ClearCondition.Type.Bp:
			if (this.hudClearCondition.Value2 == value) {
				this.hudClearCondition.Value--;
			}
			break;

		default:
			Debug.LogError("Unexpected Clear Condition");
			break;
		}
	}

	/// <summary>
	/// The drop id indexes the four-entry dropItemInfo, so it must be 0 to 3; a null notification
	/// is ignored.
	/// </summary>
	public void OnSetDropItem(NotificationCenter.Notification param) {
		if (param == null) return;
		
		DropItem.Ids dropId = (DropItem.Ids)(int)param.data["drop_item_id"];
		this.dropItemInfo[(int)dropId].Count++;
	}

	// Broadcasted from StageScene_Game
	public void GameEnd(NotificationCenter.Notification param)
	{
		// Forwarded only in the Game state; in any other state the notification is dropped.
		if (this.stateMachine.IsInState(Singleton<StageScene_Game>.Instance)) {
			(this.stateMachine.CurrentState as StageScene_Game).GameEnd(param);
		}
	}
	
	// Broadcasted from StageScene_Game & Meisan
	public void CheckGameClear(NotificationCenter.Notification param)
	{
		if (this.stateMachine.IsInState(Singleton<StageScene_Game>.Instance)) {
			(this.stateMachine.CurrentState as StageScene_Game).CheckGameClear(param);
		}
	}

	// Broadcasted from Ice, Meisan, Bp
	public void DecreaseClearConditionValue (NotificationCenter.Notification param) {
		// Acts only for Ice conditions and only during the Game state.
		if (this.hudClearCondition.Type == ClearCondition.Type.Ice) {
			if (this.stateMachine.IsInState(Singleton<StageScene_Game>.Instance)) {
				(this.stateMachine.CurrentState as StageScene_Game).DecreseClearConditionValue();
			}
		}
	}

	// ポーズボタン押下時
	public void OnPushPauseButton() {
		// Toggles the input lock, but only during play.
		if (this.stateMachine.IsInState(Singleton<StageScene_Game>.Instance)) {
			if (LockObject.Instance.IsLock()) {
				LockObject.Instance.Unlock();
			} else {
				LockObject.Instance.Lock();
			}
		}
	}

	/// <summary>
	/// Enables or disables the pause button's collider and look; disabling also closes any open
	/// pause menus.
	/// </summary>
	public void OnEnablePauseMenu(bool enable) {
		UIButton button = pauseMenu.transform.FindChild("button01").GetComponent<UIButton>();
		button.collider.enabled = enable;
		
		if (enable) {
			button.SetState(UIButtonColor.State.Normal, true);
		} else {
			this.pauseMenu.CloseAll();
			button.SetState(UIButtonColor.State.Disabled, true);
		}
	}

	// 通常BGM流す
	// 歪BGM流す
	public void PlayBGM_Main() {
		// BP set 2031 gets BGM 5 and every other set BGM 1, both looped.
		int currentBpSetId = Common.userData.currentBpSetId;
		if (currentBpSetId == 2031) {
			SoundManager.Instance.PlayBGM(5, true);
		} else {
			SoundManager.Instance.PlayBGM(1, true);
		}
	}
}
