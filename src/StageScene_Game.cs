/*
 * Runs the in-play state of a stage: a 5×5 grid of cells held in scene.StageEntityList (cell index
 * = y*5 + x), a queue of three upcoming BPs, enemy spawning, fever, clear conditions and scoring.
 * Enter builds the managers, the shuffled list of upcoming BPs and the clear-condition values,
 * then spawns the first enemies. Execute runs every frame: it handles deferred enemy checks, the
 * adjacency nudge, fever, the time limit and taps. A tap on an empty cell places the head of the
 * queue, advances the turn and starts ProcTurnEnd → TurnEnd, which refills the queue, spawns
 * enemies and tests for clear or game over. Enemy deaths arrive through CheckGameClear, which
 * scores the kill and sets enemyDeadCheck so the next Execute can advance spawning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Random = UnityEngine.Random;

public partial class StageScene_Game : Singleton, IState<StageScene>
{
    /// <summary>
    /// The vertical band used to normalise an enemy's deadHeight in CheckGameClear. With these
    /// values the band is 1.0 tall, so a death at height 1.5 maps to 1.0 and one at 0.5 maps to
    /// 0.0.
    /// </summary>
    const float ENEMY_LIMTOP = 1.5f;    //プレイエリア上部のy座標
    const float ENEMY_LIMBOTTOM = 0.5f; //プレイエリア下部のy座標

    /// <summary>
    /// Refreshed on every Enter and Execute call, because this state object is a reused singleton
    /// shared across stage runs.
    /// </summary>
    private StageScene scene;
    //FINFIN
    private FINFIN finfin;

    /// <summary>
    /// Up to three queued BPs. Index 0 is the one placed on the next tap and the others are
    /// previews. Each has Index -1, which is how the tap handlers tell them apart from grid cells.
    /// </summary>
    private IList<BP> nextCandidates = new List<BP>();

    private BulletManager bulletManager;

    private TensionGauge tensionGauge;
    /// <summary>
    /// Multiplier on each AddTension step. Enter resets it to 1.0, then skills and items move it up
    /// or down in hundredths of a percent value, so a +20 skill gives 1.2.
    /// </summary>
    private float tensionItemParam;
    private EnemyGauge enemyGauge;

    /// <summary>
    /// Seconds since the last DoAdjacentProcess. Execute resets it to zero whenever it reaches
    /// adjacentTime.
    /// </summary>
    private float elapsedTime;
    private float adjacentTime;

    private StageTutorial stageTutorial;
    private EnemyManager enemyManager;
    private DropBpManager dropBpManager;
    private BeltConveyor beltConveyor;
    private Desert desert;
    private Freezer freezer;
    private GameObject feverEffect;
    /// <summary>
    /// Neighbours found by the recursive CheckMatch flood fill. The caller has to reset it before a
    /// new match.
    /// </summary>
    private int chainCount;
    /// <summary>
    /// Reset to zero on every Execute frame and by PlaceStageEntity(StageEntity).
    /// </summary>
    private int comboCount;
    /// <summary>
    /// Seconds of fever used so far. CheckFever compares it with maxFeverTime, which FeverEffect
    /// fills in from the fever effect prefab.
    /// </summary>
    private float feverTime;
    private float maxFeverTime;
    private int maxLv;
    /// <summary>
    /// Column and row world coordinates of the grid cells, indexed by a cell's X and Y.
    /// </summary>
    private float[] xs;
    private float[] ys;
    /// <summary>
    /// Set by CheckGameClear when an enemy dies. It defers CheckOnEnemyDead to the start of the
    /// next Execute frame.
    /// </summary>
    private bool enemyDeadCheck;

    /// <summary>
    /// Displayed score, kept apart from result.stagescore. It only changes through
    /// AddStageScoreDisp.
    /// </summary>
    private int stagescore_disp;

    private const int BPMAX = 6;

    private HUD_StageScore stageScore;

    private IList<ParticleSystem> effectList;
    private GameObject[] effFeverDrinks;

    private ItemManager itemManager;

    /// <summary>
    /// One entry of the upcoming-BP list. SetupBpPackInfo creates one per turn and
    /// GetRandomNextBPPackInfo removes them one by one from the front.
    /// </summary>
    private class BpPackInfo
    {
        public StageEntity.Kinds kind;
        public int lv;
        public int ctrlFlg;
        /// <summary>
        /// Defaults to a plain level-0 BP. SetupBpPackInfo always overwrites lv with 1 or more
        /// before use.
        /// </summary>
        public BpPackInfo()
        {
            this.kind = StageEntity.Kinds.BP;
            this.lv = 0;
            this.ctrlFlg = 0;
        }
    }
    /// <summary>
    /// The shuffled list of upcoming BP kinds and levels. When it runs empty,
    /// GetRandomNextBPPackInfo rebuilds it through SetupBpPackInfo.
    /// </summary>
    private IList<BpPackInfo> bpPackInfoList;

    private ResultInfo result;

    private HUD_ClearConditon clearCondition;
    private ClearCondition.Type clearConditionType;

    private PhaseText phaseText;

    /// <summary>
    /// Resets all per-run state and builds the stage. The order matters: the enemy table must be
    /// scanned before TurnMax and the enemy counts are read, and the skills and items must adjust
    /// TurnMax and the time before the clear-condition display and the first spawn use them.
    /// </summary>
    public void Enter(StageScene entity)
    {
        this.scene = entity;
        this.finfin = GameObject.Find("FINFIN").GetComponent<FINFIN>(); //LIFELINE
        this.elapsedTime = 0.0f;
        // Stages numbered at or above STAGE_ID_ADJACENT_TIME_CHANGED use ADJACENT_TIME_1 as the
        // nudge interval. Earlier stages use ADJACENT_TIME_0.
        this.adjacentTime = (this.scene.StageNumber >= StageConfig.STAGE_ID_ADJACENT_TIME_CHANGED) ? StageConfig.ADJACENT_TIME_1 : StageConfig.ADJACENT_TIME_0;
        this.feverEffect = null;
        this.xs = StageConfig.CELL_XS;
        this.ys = StageConfig.CELL_YS;
        // Both flags are cleared so that Execute's first fever check sees a clean false→true edge.
        this.scene.IsFeverOld = this.scene.IsFever = false;
        this.nextCandidates = new List<BP>();
        this.effectList = new List<ParticleSystem>();

        // Score and gold accumulate on the scene's shared result object, not on a local copy.
        this.result = scene.Result;

        this.stageScore = GameObject.Find("HUDRoot/HUD_StageScore").GetComponent<HUD_StageScore>();

        this.tensionGauge = GameObject.Find("HUD_tensiongauge").GetComponent<TensionGauge>();
        this.tensionGauge.SetTension(0.0f);
        // Base multiplier before the skill and item adjustments further down in Enter.
        this.tensionItemParam = 1.0f;

        this.clearCondition = GameObject.Find("HUDRoot/HUD_ClearCondition").GetComponent<HUD_ClearConditon>();
        // Cached once here. Execute and the clear checks branch on this cached type.
        this.clearConditionType = this.clearCondition.Type;

        this.enemyGauge = GameObject.Find("HUDRoot/HUD_EnemyGauge").GetComponent<EnemyGauge>();

        this.phaseText = GameObject.Find("PhaseText").GetComponent<PhaseText>();

        this.bulletManager = GameObject.Find("BulletManager").GetComponent<BulletManager>();

        this.itemManager = GameObject.FindObjectOfType<ItemManager>();

        this.stageTutorial = SingletonMonoBehaviour<StageTutorial>.Instance;
        var tutorial = Common.userData.tutorial;
        stageTutorial.IsTutorial = false;
        // Tutorial keys count stages from 1, so StageNumber 0 looks up "stage1".
        string tutorialKey = "stage" + (this.scene.StageNumber + 1);
        // A stage with a pending tutorial disables the pause menu and announces OnTutorialBegin.
        // Other stages enable the pause menu.
        if (tutorial.IsExistKey(Tutorial.SceneId.Game, tutorialKey) == true)
        {
            stageTutorial.IsTutorial = true;

            stageTutorial.Setup(this.scene.StageNumber);
            stageTutorial.Begin();

            this.scene.OnEnablePauseMenu(false);
            NotificationCenter.DefaultCenter.PostNotification(this.scene, "OnTutorialBegin");
        }
        else
        {
            this.scene.OnEnablePauseMenu(true);
        }

        // The enemy manager is destroyed and rebuilt on every Enter, so enemies from a previous
        // run never carry over. The conveyor, desert and freezer objects below are created only
        // once and then reused.
        if (this.enemyManager != null)
        {
            GameObject.Destroy(this.enemyManager.gameObject);
            this.enemyManager = null;
        }
        // 敵管理クラスのインスタンス生成
        GameObject enemyManagerObj = new GameObject("EnemyManager");
        this.enemyManager = enemyManagerObj.AddComponent<EnemyManager>();

        // ベルトコンベア
        if (this.beltConveyor == null)
        {
            // ベルトコンベアのインスタンス生成
            GameObject beltConveyorObj = new GameObject("BeltConveyor");
            this.beltConveyor = beltConveyorObj.AddComponent<BeltConveyor>();
        }

        // 砂漠状態
        if (this.desert == null)
        {
            // 砂漠状態のインスタンス生成
            GameObject desertObj = new GameObject("Desert");
            this.desert = desertObj.AddComponent<Desert>();
        }

        // 凍結状態
        if (this.freezer == null)
        {
            // 凍結状態のインスタンス生成
            GameObject freezerObj = new GameObject("Freezer");
            this.freezer = freezerObj.AddComponent<Freezer>();
        }

        // フィーバー残り時間
        this.feverTime = 0;

        // Runs before TurnMax is read from the enemy table below, so this first list is sized by
        // whatever TurnMax the scene held at this point. Later rebuilds use the updated value.
        this.SetupBpPackInfo();

        // 現在のステージ
        this.scene.CurrentStage = this.scene.StageNumber;

        // 敵配置表を解析
        // ステージ番号とターン数と敵出現情報リストから配置表を作る
        this.enemyManager.ScanEnemySetTable(this.scene.StageNumber);

        // 敵の出現ターン数の最大
        this.scene.TurnMax = this.enemyManager.TurnMax;

        // Rebuilt like the enemy manager, then sized from the enemy count of the freshly scanned
        // table.
        if (this.dropBpManager != null)
        {
            GameObject.Destroy(this.dropBpManager.gameObject);
            this.dropBpManager = null;
        }

		// ドロップアイテム管理クラスのインスタンス生成
		GameObject dropBpManagerObj = new GameObject("DropBpManager");
		this.dropBpManager = dropBpManagerObj.AddComponent<DropBpManager>();
        this.dropBpManager.Setup(this.enemyManager.EnemyCount);

        // 制限時間
        this.startTime = this.leftTime = 0;
        // Elapsed play time for the time-attack countdown. Execute converts it to tenths of a
        // second.
        this.frameCount = 0.0f;
        // For timed stages, leftTime starts in the goal's units (goal_param1). Execute then
        // rewrites it each frame as tenths: startTime*10 minus elapsed tenths.
        if (this.clearConditionType == ClearCondition.Type.Time)
        {
            this.leftTime = this.clearCondition.DataStage.goal_param1;
            this.startTime = this.leftTime;
        }

        // スコア初期化
        this.AddStageScore(0);
        // The display counter starts from the stored stage score, and AddStageScoreDisp(0) pushes
        // it to the HUD.
        this.stagescore_disp = this.result.stagescore;
        this.AddStageScoreDisp(0);

        // ターン数増加スキル
        if (BPSkill.HasSkill(BPSkill.Kinds.IncreaseTurn))
        {
            Debug.Log("skill : " + BPSkill.GetTotalParam(BPSkill.Kinds.IncreaseTurn));
            // IncreaseTurn and DecreaseTurn apply their total parameters, so +5 and -2 together
            // turn a TurnMax of 30 into 33.
            this.scene.TurnMax += BPSkill.GetTotalParam(BPSkill.Kinds.IncreaseTurn);
        }

        // ターン数減少スキル
        if (BPSkill.HasSkill(BPSkill.Kinds.DecreaseTurn))
        {
            this.scene.TurnMax -= BPSkill.GetTotalParam(BPSkill.Kinds.DecreaseTurn);
        }

        // フィーバーゲージ増加量ダウン
        if (BPSkill.HasSkill(BPSkill.Kinds.Thunderstroke))
        {
            // Thunderstroke uses the smallest parameter among holders, not the sum. A minimum of
            // 30 lowers the multiplier from 1.0 to 0.7.
            float minParam = BPSkill.GetMinParam(BPSkill.Kinds.Thunderstroke);
            this.tensionItemParam -= minParam / 100.0f;
        }

        // フィーバーゲージ増加量アップ
        if (BPSkill.HasSkill(BPSkill.Kinds.FeverSpeedUp))
        {
            // FeverSpeedUp uses the summed parameter. A total of 25 adds 0.25 to the multiplier.
            float totalParam = BPSkill.GetTotalParam(BPSkill.Kinds.FeverSpeedUp);
            this.tensionItemParam += totalParam / 100.0f;
        }

        // 使用アイテム
        if (this.scene.ItemInUse != null)
        {
            // Item 202's master-data param is read as a percentage added to the tension
            // multiplier. The gauge fire effect started here is removed in Exit.
            if (this.scene.ItemInUse.Contains(202))
            {
                int feverItemId = 202;
                float feverParam = Common.masterData.GetDataItem(feverItemId).param;
                this.tensionItemParam += feverParam / 100.0f;
                SingletonMonoBehaviour<StageEffect>.Instance.InvokeFeverGaugeFire();
                this.scene.StartCoroutine(this.itemManager.CoUseItem(feverItemId));
            }

            // Item 401's param grants extra turns, extra time units, or param×1000 points,
            // depending on the clear condition. On a score stage a param of 5 adds 5000 to both
            // the real and the displayed score.
            if (this.scene.ItemInUse.Contains(401))
            {
                int bonusItemId = 401;
                int bonusParam = Common.masterData.GetDataItem(bonusItemId).param;
                if (this.clearConditionType == ClearCondition.Type.Turn)
                {
                    this.scene.TurnMax += bonusParam;
                }
                else if (this.clearConditionType == ClearCondition.Type.Time)
                {
                    // Both start and remaining time grow, so the countdown, which is computed from
                    // startTime, actually gains the bonus.
                    this.startTime += bonusParam;
                    this.leftTime += bonusParam;
                }
                else if (this.clearConditionType == ClearCondition.Type.Score)
                {
                    int bonusScore = bonusParam * 1000;
                    this.AddStageScore(bonusScore);
                    this.AddStageScoreDisp(bonusScore);
                }
                this.scene.StartCoroutine(this.itemManager.CoUseItem(bonusItemId));
            }
        }

        // 倒した敵の数
        this.scene.EnemyLeftCount = this.scene.EnemyTotalCount = this.enemyManager.EnemyCount;

        this.scene.SetupClearConditionValue(0);

        // 敵出現
        this.enemyManager.SpawnEnemy();

        // The queue is empty after Enter's reset, so this takes NextCandidates' initial-fill
        // branch and creates three BPs.
        this.NextCandidates();

        this.UpdateEnemyGauge();

        // Clears the GameOver guard so a new run can end again.
        this.IsOver = false;

        this.enemyDeadCheck = false;
	}

    /// <summary>
    /// Per-frame loop. The order inside it matters: deferred enemy checks come first, then
    /// adjacency, mouse-down feedback, fever, the time limit (which can return early), and finally
    /// the tap on mouse-up that places a BP or uses a hold slot.
    /// </summary>
    public void Execute(StageScene entity)
    {
        this.scene = entity;
        //ターン終了時、敵追加出現チェック
        if (this.enemyDeadCheck)
        {
            this.CheckOnEnemyDead();
            this.enemyDeadCheck = false;
        }

        // 一定時間おきに、隣接する同じBPを近づける
        this.elapsedTime += Time.deltaTime;
        // Once adjacentTime has elapsed, the timer resets to zero and neighbouring equal BPs are
        // nudged toward each other.
        if (this.elapsedTime >= this.adjacentTime)
        {
            this.elapsedTime = 0.0f;
            this.DoAdjacentProcess();
        }

        float[] xs = StageConfig.CELL_XS;
        float[] ys = StageConfig.CELL_YS;

        // Mouse-down only gives feedback: a ripple at the touched cell, plus the finger marker if
        // the "finger" preference is "ON". Nothing is placed until mouse-up.
        if (Input.GetMouseButtonDown(0))
        {
            // 判定
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll(ray);
            foreach (RaycastHit2D hit in hits)
            {
                if (hit.collider.GetComponent<StageEntity>())
                {
                    StageEntity stageEntity = hit.collider.GetComponent<StageEntity>();
                    // Queue previews (Index -1) and entities that are still moving get no cell
                    // ripple.
                    if (stageEntity.Index != -1 && !stageEntity.IsMoving())
                    {
                        SingletonMonoBehaviour<StageEffect>.Instance.InvokeRipple2_Down(new Vector3(xs[stageEntity.X], ys[stageEntity.Y], -2.0f));
                        // LIFELINE
                        if (PlayerPrefs.GetString("finger") == "ON")
                        {
                            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                            finfin.SetPosition(new Vector3(pos.x, pos.y, -2.0f));
                        }
                    }
                }
                else
                {
                    SingletonMonoBehaviour<StageEffect>.Instance.InvokeRipple();
                }
            }
        }
        // Keeps last frame's fever flag so the fever start is caught on exactly one frame.
        this.scene.IsFeverOld = this.scene.IsFever;
        this.scene.IsFever = this.CheckFever();
        // On the rising edge, maxFeverTime is zeroed and then FeverEffect starts. FeverEffect
        // reads the real duration from its prefab before its first yield, so the value is set
        // before CheckFever runs again.
        if (this.scene.IsFever && !this.scene.IsFeverOld)
        {
            // フィーバーのときは演出のためにタイムスケールを0にして呼び出したいので、Execが抜ける前にやる
            this.maxFeverTime = 0.0f;
            this.scene.StartCoroutine(this.scene.ProcFever());
            this.scene.StartCoroutine(this.FeverEffect());

            // DailyMission bp lvup
            SingletonMonoBehaviour<StageBingo>.Instance.UpdateMission(StageBingo.MissionType.FEVER, 1);
        }

        // Bullet targeting is refreshed every frame, regardless of input.
        this.bulletManager.LockOn();

        this.comboCount = 0;

        // The countdown only runs on timed stages that are still playing: not paused by fever, a
        // tutorial, a time-stop item, a clear or a game over. Because leftTime must be above zero,
        // the final CheckBullet coroutine is started only once.
        if (this.clearConditionType == ClearCondition.Type.Time
            && this.leftTime > 0
            && !this.scene.IsFever
            && !this.stageTutorial.IsTutorial
            && !this.IsGameClear()
            && !this.itemManager.IsTimeStop
            && this.scene.phase != StageScene.Phase.GameOver)
        {
            // タイムアタック
            this.frameCount += Time.deltaTime;
            // Tenths of a second. With startTime 60 and frameCount 12.34, leftTime = 600 − 123 =
            // 477, which shows 47.7 s.
            this.leftTime = this.startTime * 10 - (int)(this.frameCount * 10);
            if (this.leftTime < 0)
            {
                this.leftTime = 0;
            }
            this.scene.UpdateClearConditionValue(this.leftTime);
            if (this.leftTime <= 0)
            {
                // Returning here skips tap handling on the frame time runs out. CheckBullet then
                // lets bullets finish before deciding clear or failure.
                this.scene.StartCoroutine(this.CheckBullet());
                return;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // 判定
            SingletonMonoBehaviour<StageEffect>.Instance.InvokeRipple();

            SoundManager.Instance.PlaySE(14);

            // During a tutorial, a tap that Begin() reports as consumed only advances the tutorial
            // text.
            if (this.stageTutorial.IsTutorial && this.stageTutorial.Begin())
            {
                // チュートリアル中は他操作抑制のために処理を出抜ける
                return;
            }

            // Taps are ignored outside the Game phase and while the global lock is held. TurnEnd
            // and RemoveStageEntity set that lock.
            if (this.scene.phase != StageScene.Phase.Game)
            {
                return;
            }

            if (SingletonMonoBehaviour<LockObject>.Instance.IsLock())
            {
                return;
            }

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll(ray);
            // 状態タイルの追加した判定
            bool isRecovEggFlg = false;      // MissingNo状態でタップしても違うBPにしない
            // First pass over all hits. Any blocking tile aborts the whole tap before anything
            // else is processed: a MoleTile still animating, or a CrackTile that is destroyed.
            foreach (RaycastHit2D hit in hits)
            {
                if (hit.collider.GetComponent<StageEntity>())
                {
                    StageEntity CheckStageEntity = hit.collider.GetComponent<StageEntity>();
                    // MissingNo状態はすり抜けみたいにタップしても違うBPになる。
                    if (CheckStageEntity is MoleTile)
                    {
                        if (!(CheckStageEntity as MoleTile).IsEnable())
                        {
                            // ステージクリア条件に回収が含まれていない隠しBPが
                            // アニメ中なのでリターンして設置ブロック回収を行わない
                            return;
                        }
                        isRecovEggFlg = true;
                    }

                    // 落とし穴状態は危険で元に戻さないとタップ出来ない
                    if (CheckStageEntity is CrackTile)
                    {
                        if ((CheckStageEntity as CrackTile).IsDestroyed)
                        {
                            return;
                        }
                    }
                }
            }

            // Second pass. Alert HUDs post their notification, hold slots swap or store the queue
            // head, and the first grid cell that qualifies consumes the tap through break.
            foreach (RaycastHit2D hit in hits)
            {
                if (hit.collider.name.Equals("HUD_alert_kidnap"))
                {
                    // 誘拐アラート通知
                    NotificationCenter.DefaultCenter.PostNotification(this.scene, "OnTouchAlertKidnap");
                }

                if (hit.collider.name.Equals("HUD_alert_turn"))
                {
                    // 残りターンアラート通知
                    NotificationCenter.DefaultCenter.PostNotification(this.scene, "OnTouchAlertTurn");
                }

                // Hold slots are ignored during a tutorial. A hit on an enabled slot stores the
                // queue head, or swaps it with the held BP, without spending a turn, and continue
                // moves on to the next hit.
                if (!this.stageTutorial.IsTutorial)
                {
                    if (hit.collider.name.Equals("cult_HUDHOLD001A"))
                    {
                        // Stage_HUD_hold001
                        HUD_Hold holdHUD001 = GameObject.Find("HUD_hold").GetComponent<HUD_Hold>();

                        if (holdHUD001.IsEnabled001)
                        {
                            // Local position of hold slot 1's frame, where the held BP jumps to.
                            // Slot 2 differs only in x.
                            Vector3 holdFrameLocalPos = new Vector3(-0.64f, -0.18f, -2f);
                            if (holdHUD001.IsSet001)
                            {
                                /* ホールド済みならば入れ替え */
                                holdHUD001.holdBP001 = ReplaceNextCandidateWithHoldEntity(holdHUD001.holdBP001, holdFrameLocalPos);
                            }
                            else
                            {
                                holdHUD001.holdBP001 = MoveNextCandidateToHoldCell(holdFrameLocalPos);
                                holdHUD001.IsSet001 = true;
                            }
                            // Holding does not consume the tap, so later hits in the same ray are
                            // still examined.
                            continue;
                        }
                    }

                    if (hit.collider.name.Equals("cult_HUDHOLD002A"))
                    {
                        // Stage_HUD_hold002
                        HUD_Hold holdHUD002 = GameObject.Find("HUD_hold").GetComponent<HUD_Hold>();

                        if (holdHUD002.IsEnabled002)
                        {
                            Vector3 holdFrameLocalPos = new Vector3(-0.356f, -0.18f, -2f);
                            if (holdHUD002.IsSet002)
                            {
                                holdHUD002.holdBP002 = ReplaceNextCandidateWithHoldEntity(holdHUD002.holdBP002, holdFrameLocalPos);
                            }
                            else
                            {
                                holdHUD002.holdBP002 = MoveNextCandidateToHoldCell(holdFrameLocalPos);
                                holdHUD002.IsSet002 = true;
                            }
                            continue;
                        }
                    }
                }

                if (hit.collider.GetComponent<StageEntity>())
                {
                    StageEntity CheckStageEntity = hit.collider.GetComponent<StageEntity>();

                    // Scripted tutorial gating. For stage indices 0–2, each turn or tutorial step
                    // allows exactly one cell (X, Y). Any other cell returns and discards the tap.
                    // An allowed tap advances the tutorial through Begin(true) and then goes on to
                    // the normal placement below.
                    if (this.stageTutorial.IsTutorial)
                    {
                        if (this.scene.StageNumber == 0)
                        {
                            if (this.scene.Turn == 0)
                            {
                                // Stage 0, turn 0 accepts only cell (2,2), and it locks input
                                // until the tutorial releases it.
                                if (CheckStageEntity.X != 2 || CheckStageEntity.Y != 2)
                                {
                                    return;
                                }
                                SingletonMonoBehaviour<LockObject>.Instance.Lock();
                            }

                            // Turns 1–3 must be in column 1, at rows 1, 3 and 2 in that order.
                            if (this.scene.Turn >= 1 && this.scene.Turn <= 3)
                            {
                                if (CheckStageEntity.X != 1)
                                {
                                    return;
                                }
                                if (this.scene.Turn == 1 && CheckStageEntity.Y != 1)
                                {
                                    return;
                                }
                                if (this.scene.Turn == 2 && CheckStageEntity.Y != 3)
                                {
                                    return;
                                }
                                if (this.scene.Turn == 3 && CheckStageEntity.Y != 2)
                                {
                                    return;
                                }
                            }

                            if (this.scene.Turn == 4)
                            {
                                if (CheckStageEntity.X != 2 || CheckStageEntity.Y != 3)
                                {
                                    return;
                                }
                            }

                            if (this.stageTutorial.Step == 2)
                            {
                                this.stageTutorial.Begin(true);
                            }

                            if (this.scene.Turn >= 1 && this.scene.Turn <= 4)
                            {
                                this.stageTutorial.Begin(true);
                            }
                            else if (this.scene.Turn == 5)
                            {
                                this.stageTutorial.Begin(true);
                            }
                        }
                        else if (this.scene.StageNumber == 1)
                        {
                            // Stage 1 gates by tutorial step instead of turn. Steps 2, 3 and 4
                            // allow cells (1,1), (2,1) and (2,2).
                            if (this.stageTutorial.Step == 2)
                            {
                                if (CheckStageEntity.X != 1 || CheckStageEntity.Y != 1)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                            else if (this.stageTutorial.Step == 3)
                            {
                                if (CheckStageEntity.X != 2 || CheckStageEntity.Y != 1)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                            else
                            if (this.stageTutorial.Step == 4)
                            {
                                if (CheckStageEntity.X != 2 || CheckStageEntity.Y != 2)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                        }
                        else if (this.scene.StageNumber == 2)
                        {
                            // Stage 2 has its own sequence of allowed cells per step. Steps that
                            // are not listed accept any cell.
                            if (this.stageTutorial.Step == 1)
                            {
                                if (CheckStageEntity.X != 1 || CheckStageEntity.Y != 2)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                            else if (this.stageTutorial.Step == 2)
                            {
                                if (CheckStageEntity.X != 2 || CheckStageEntity.Y != 2)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                            else if (this.stageTutorial.Step == 3)
                            {
                                if (CheckStageEntity.X != 3 || CheckStageEntity.Y != 2)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                            else if (this.stageTutorial.Step == 7)
                            {
                                if (CheckStageEntity.X != 1 || CheckStageEntity.Y != 3)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                            else if (this.stageTutorial.Step == 8)
                            {
                                if (CheckStageEntity.X != 2 || CheckStageEntity.Y != 3)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                            else if (this.stageTutorial.Step == 9)
                            {
                                if (CheckStageEntity.X != 3 || CheckStageEntity.Y != 3)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                            else if (this.stageTutorial.Step == 10)
                            {
                                if (CheckStageEntity.X != 1 || CheckStageEntity.Y != 3)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                            else if (this.stageTutorial.Step == 11)
                            {
                                if (CheckStageEntity.X != 1 || CheckStageEntity.Y != 2)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                            else if (this.stageTutorial.Step == 12)
                            {
                                if (CheckStageEntity.X != 2 || CheckStageEntity.Y != 2)
                                {
                                    return;
                                }
                                this.stageTutorial.Begin(true);
                            }
                        }
                    }

                    // ネクスト候補は操作対象外
                    if (CheckStageEntity.Index == -1)
                    {
                        continue;
                    }
                    SingletonMonoBehaviour<StageEffect>.Instance.InvokeRipple2_Up(new Vector3(xs[CheckStageEntity.X], ys[CheckStageEntity.Y], -2.0f));

                    // けしけしスキル（BPを消して穴を出現させる）の処理
                    if (this.itemManager.IsKeshiKeshi)
                    {
                        if (CheckStageEntity.IsBP() && !CheckStageEntity.IsEmpty)
                        {
                            this.scene.StartCoroutine(this.RemoveStageEntity(CheckStageEntity, new Vector3(xs[CheckStageEntity.X], ys[CheckStageEntity.Y], -2.0f)));
                        }
                        continue;
                    }

                    // Only empty cells accept a placement. Occupied cells fall through and the
                    // loop goes on to the next hit.
                    if (CheckStageEntity.IsEmpty)
                    {
						int newX = CheckStageEntity.X;
                        int newY = CheckStageEntity.Y;
                        int newLv = 1;
                        // 解析したステージのけいそうで、
                        newLv = this.nextCandidates.First().Lv;
                        StageEntity.Kinds newKind = this.nextCandidates.First().Kind;
                        int newIndex = CheckStageEntity.Index;

                        int bonusLevel = 0;
                        // Bonus tiles raise the placed BP's bonus level: 1 on an X2 tile and 2 on
                        // an X3 tile.
                        if (CheckStageEntity.Kind == StageEntity.Kinds.BonusTileX2)
                        {
                            bonusLevel = 1;
                        }
                        else if (CheckStageEntity.Kind == StageEntity.Kinds.BonusTileX3)
                        {
                            bonusLevel = 2;
                        }

                        bool isEvolution = false;

                        // The six-argument PlaceStageEntity coroutine does the actual placement.
                        // Passing null means a new entity is created rather than an existing one
                        // reused.
                        this.scene.StartCoroutine(this.PlaceStageEntity(newKind, newLv, newIndex, isEvolution, bonusLevel, null));

                        // 配置音
                        SoundManager.Instance.PlaySE(13);

                        // During fever, every placement also fires a fever bullet from the placed
                        // cell.
                        if (this.scene.IsFever)
                        {
                            this.bulletManager.LaunchFeverBullet(newX, newY);
                        }

                        // Recycles the head BP but leaves it at index 0. The next NextCandidates
                        // call removes that slot with RemoveAt(0), either directly in the
                        // time-stop branch or through TurnEnd.
                        this.HideNextCandidate();

                        if (isRecovEggFlg && this.scene.BgStageEntityList.Any(n => n.Index == newIndex))
                        {
                            StageEntity targetMoleTile = this.scene.BgStageEntityList.First(n => n.Index == newIndex);
                            targetMoleTile.IsEmpty = false;
                        }

                        // タイムストップ中はターンを進めずに次のBPを出す
                        if (this.itemManager.IsTimeStop && (this.clearCondition.Type != ClearCondition.Type.Time))
                        {
                            this.NextCandidates();
                            this.itemManager.TimeStopCount--;
                            if (this.stageTutorial.IsTutorial && this.scene.StageNumber == 6)
                            {
                                this.stageTutorial.Begin(true);
                            }
                            break;
                        }
                        else
                        {
                            // フィーバー中はターンを進めない
                            if (!CheckFever())
                            {
                                this.scene.Turn++;
                                Common.userData.PlayTurn++;
                            }

                            if (this.clearConditionType == ClearCondition.Type.Turn)
                            {
                                // The display shows Turn + 1, so after the first placement (Turn
                                // 1) it reads 2.
                                this.scene.UpdateClearConditionValue(this.scene.Turn + 1);
                            }

                            //敵殲滅ターンの場合
                            if (this.enemyManager.SpawnCtrl == EnemySpawnInfo.CtrlCmd.Elim)
                            {
                                bool hasEnemyLeft = this.enemyManager.EnemyList.Any(n => !n.IsDead);
                                if (!hasEnemyLeft)
                                {
                                    this.enemyManager.SpawnTurn++;
                                    this.enemyManager.SpawnCtrl = EnemySpawnInfo.CtrlCmd.None;
                                }
                            }
                            else
                            {
                                this.enemyManager.SpawnTurn++;
                            }
                            // Turn-end work runs as a coroutine so it can wait a frame and then
                            // for bullets. The break ensures a single tap places at most one BP.
                            this.scene.StartCoroutine(this.ProcTurnEnd(newIndex));
                            break;
                        }
                    }
                }
                else
                {
                    SingletonMonoBehaviour<StageEffect>.Instance.InvokeRipple();
                }
            }
        }
    }

    /// <summary>
    /// Leaving the state cleans up what Enter and Execute created: finished particles, fever state
    /// and its effect, the fever-gauge fire, the queued BPs, and the input lock.
    /// </summary>
    public void Exit(StageScene entity)
    {
        // 終了しているパーティクルを削除する
        IList<ParticleSystem> aliveEff = this.effectList.Where(eff => !eff.IsAlive()).ToList();
        foreach (var eff in aliveEff)
        {
            this.effectList.Remove(eff);
            GameObject.Destroy(eff.gameObject);
        }

        // If the state is left mid-fever, for example after a clear, ExitFever is run so the scene
        // does not stay in fever.
        if (this.scene.IsFever)
        {
            // フィーバーが抜けた場合は終了処理を呼ぶ
            this.scene.ExitFever();
        }

        if (this.feverEffect)
        {
            GameObject.Destroy(this.feverEffect);
            this.feverEffect = null;
        }

        SingletonMonoBehaviour<StageEffect>.Instance.DestroyFeverGaugeFire();

        foreach (var bp in this.nextCandidates)
        {
            bp.Recycle();
        }
        this.nextCandidates.Clear();

        // 操作のロック解除
        SingletonMonoBehaviour<LockObject>.Instance.Unlock();
    }

    /// <summary>
    /// Runs whatever the telegram carries and always reports the message as handled.
    /// </summary>
    public bool OnMessage(StageScene entity, Telegram telegram)
    {
        telegram.DoCommand();
        return true;
    }

    /// <summary>
    /// KeshiKeshi removal. Input is locked for the 1 s effect, then the BP is replaced by an empty
    /// tile at the same index and its object is returned to the pool.
    /// </summary>
    private IEnumerator RemoveStageEntity(StageEntity stageEntity, Vector3 pos)
    {
		// 操作のロック
		SingletonMonoBehaviour<LockObject>.Instance.Lock();

		// 配置エフェクト
		SingletonMonoBehaviour<StageEffect>.Instance.InvokeKeshi(pos - new Vector3(0, 0, 0.1f));
        SoundManager.Instance.PlaySE(53);

        yield return new WaitForSeconds(1.0f);

        // The old entity is taken out of the list before CreateStageEntity, so the new tile is the
        // only entry at that index.
        this.scene.StageEntityList.Remove(stageEntity);
        var removeIndex = stageEntity.Index;
        this.CreateStageEntity(StageEntity.Kinds.Tile, 0, removeIndex);
        stageEntity.Recycle();

        // (もぐたん状態などから戻ってくるときに必要)隠しタイルとして着弾、配置のチェック処理
        var removeBGStageEntity = this.scene.BgStageEntityList.FirstOrDefault(n => n.Index == removeIndex);
        // When a JibakunTile lies under the freed cell, its counter is reset.
        if (removeBGStageEntity != null && removeBGStageEntity is JibakunTile)
        {
            (removeBGStageEntity as JibakunTile).ResetCounter();
        }

        // Resetting the item ends KeshiKeshi mode after one removal. The queue head starts
        // blinking again to show it is ready.
        this.itemManager.ResetItem();
        this.nextCandidates[0].Blink();
        // 操作のロック解除
        SingletonMonoBehaviour<LockObject>.Instance.Unlock();
    }

    /// <summary>
    /// 生成済みのStageEntityを配置する。
    /// 
	/// フィーバー中のドリンクの上に置いた時の演出のための流れです。
    /// </summary>
    public void PlaceStageEntity(StageEntity createdStageEntity)
    {
        var kind = createdStageEntity.Kind;
        var lv = createdStageEntity.Lv;
        var index = createdStageEntity.Index;
        var isEvolution = false;
        int bonusTileLevel = 0;

        comboCount = 0;

        this.scene.StartCoroutine(this.PlaceStageEntity(kind, lv, index, isEvolution, bonusTileLevel, createdStageEntity));
    }

    /// <summary>
    /// 直接シーンには配置せずStageEntityを生成する
    /// </summary>
    public StageEntity CreateStageEntity(StageEntity.Kinds kind, int lv, int index, bool isEvolution = false)
    {
		int x = index % 5;
        int y = index / 5;
        string prefabName = string.Empty;
        if (kind == StageEntity.Kinds.Tile)
        {
            prefabName = "Prefabs/Stage/Tile";
        }
        else
        {
            prefabName = "Prefabs/Stage/BP";
        }

        StageEntity stageEntity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName);
        stageEntity.Kind = kind;
        // BPs sit 0.18 below the cell centre. Tiles sit exactly on it and at z −1, behind BPs at z
        // −2.
        float landingY = (kind != StageEntity.Kinds.Tile) ? (ys[y] + -0.18f) : (ys[y]);

        if (kind == StageEntity.Kinds.Tile)
        {
            stageEntity.transform.localPosition = new Vector3(xs[x], landingY, -1);
        }
        else
        {
            // The sprite is chosen from the original kind and a zero-based level (lv − 1). A
            // HybridBP is then stored as a plain BP with IsHybrid set.
            stageEntity.SetSprite(this.scene.GetBPSprite(kind, lv - 1));
            if (kind == StageEntity.Kinds.HybridBP)
            {
                stageEntity.Kind = StageEntity.Kinds.BP;
                stageEntity.IsHybrid = true;
            }

            // An evolved BP appears in place with a smoke effect. A normal placement starts at (0,
            // −0.18) and jumps to the cell in 0.2 s.
            if (isEvolution)
            {
                stageEntity.transform.localPosition = new Vector3(xs[x], landingY, -2);
                stageEntity.Appear();
                // 出現エフェクト表示
                SingletonMonoBehaviour<StageEffect>.Instance.InvokeAppearSmoke(new Vector3(xs[x], ys[y], -4));
            }
            else
            {
                stageEntity.transform.localPosition = new Vector3(0, -0.18f, -2);
                stageEntity.Jump(new Vector3(xs[x], landingY, -2), 0.2f);
            }
        }
        stageEntity.Index = index;
        stageEntity.Lv = lv;
        // Only tiles count as empty. Stalemate detection in ProcTurnEnd depends on this flag.
        stageEntity.IsEmpty = kind == StageEntity.Kinds.Tile;
        stageEntity.Setup();
        
        // 同じIndexのものがあれば置き換える
        if (this.scene.StageEntityList.Any(n => n.Index == index))
        {
            StageEntity oldEntity = this.scene.StageEntityList.First(n => n.Index == index);
            this.scene.StageEntityList.Remove(oldEntity);
            oldEntity.Recycle();
        }

        this.scene.StageEntityList.Add(stageEntity);

        return stageEntity;
    }

    /// <summary>
    /// マッチ判定
    /// 自分が置いた場所（index）の上下左右から同じBPを探して連鎖を数えている
    /// </summary>
    public void CheckMatch(StageEntity.Kinds kind, int lv, int index)
    {
        int checkX = index % 5;
        int checkY = index / 5;

        // マッチ箇所に巻き込まれたら消す対象に登録する
        if (!this.scene.RemoveIndices.Any(n => n == index))
        {
            this.scene.RemoveIndices.Add(index);
        }

        // 左
        if (checkX - 1 >= 0 && this.scene.StageEntityList.Any(e => e.Index == index - 1))
        {
            StageEntity entity = this.scene.StageEntityList.First(e => e.Index == index - 1);
            // Every neighbour inspected overwrites maxLv with the larger of lv and that
            // neighbour's level. The value left is the one from the last neighbour checked.
            this.maxLv = Math.Max(lv, entity.Lv);
            if (lv == entity.Lv && !entity.IsChecked)
            {
                if (lv == 1 || kind == entity.Kind)
                {
                    this.chainCount++;
                    entity.IsChecked = true;
                    CheckMatch(kind, lv, index - 1);
                }
            }
        }

        // 右
        if (checkX + 1 < 5 && this.scene.StageEntityList.Any(e => e.Index == index + 1))
        {
            StageEntity entity = this.scene.StageEntityList.First(e => e.Index == index + 1);

            this.maxLv = Math.Max(lv, entity.Lv);
            if (lv == entity.Lv && !entity.IsChecked)
            {
                if (lv == 1 || kind == entity.Kind)
                {
                    this.chainCount++;
                    entity.IsChecked = true;
                    CheckMatch(kind, lv, index + 1);
                }
            }
        }

        // 上
        if (checkY - 1 >= 0 && this.scene.StageEntityList.Any(e => e.Index == index - 5))
        {
            StageEntity entity = this.scene.StageEntityList.First(e => e.Index == index - 5);

            this.maxLv = Math.Max(lv, entity.Lv);
            if (lv == entity.Lv && !entity.IsChecked)
            {
                if (lv == 1 || kind == entity.Kind)
                {
                    this.chainCount++;
                    entity.IsChecked = true;
                    CheckMatch(kind, lv, index - 5);
                }
            }
        }

        // 下
        if (checkY + 1 < 5 && this.scene.StageEntityList.Any(e => e.Index == index + 5))
        {
            StageEntity entity = this.scene.StageEntityList.First(e => e.Index == index + 5);

            this.maxLv = Math.Max(lv, entity.Lv);
            if (lv == entity.Lv && !entity.IsChecked)
            {
                if (lv == 1 || kind == entity.Kind)
                {
                    this.chainCount++;
                    entity.IsChecked = true;
                    CheckMatch(kind, lv, index + 5);
                }
            }
        }
    }

    // 上下左右の中で最大のLvのものを探す
    public StageEntity CheckMaxLvStageEntity(int index)
    {
        var checkX = index % 5;
        var checkY = index / 5;

        int maxLv = 0;
        StageEntity mergeStageEntity = null;

        // 左
        if (checkX - 1 >= 0)
        {
            StageEntity entity = this.scene.StageEntityList.First(e => e.Index == index - 1);
            maxLv = Math.Max(maxLv, entity.Lv);
            if (maxLv == entity.Lv)
            {
                mergeStageEntity = entity;
            }
        }

        // Right
        if (checkX + 1 < 5)
        {
            StageEntity entity = this.scene.StageEntityList.First(e => e.Index == index + 1);
            maxLv = Math.Max(maxLv, entity.Lv);
            if (maxLv == entity.Lv)
            {
                mergeStageEntity = entity;
            }
        }

        // Up
        if (checkY - 1 >= 0)
        {
            StageEntity entity = this.scene.StageEntityList.First(e => e.Index == index - 5);
            maxLv = Math.Max(maxLv, entity.Lv);
            if (maxLv == entity.Lv)
            {
                mergeStageEntity = entity;
            }
        }

        // Below
        if (checkY + 1 < 5)
        {
            StageEntity entity = this.scene.StageEntityList.First(e => e.Index == index + 5);
            maxLv = Math.Max(maxLv, entity.Lv);
            if (maxLv == entity.Lv)
            {
                mergeStageEntity = entity;
            }
        }

        // 周辺のボールが全部空だった
        if (maxLv == 0)
        {
            mergeStageEntity = null;
        }

        return mergeStageEntity;
    }

    /// <summary>
    /// Keeps three queued BPs. On later calls the consumed head is dropped, one new BP is drawn
    /// from the pack list and appended, and all three are laid out again. The first call creates
    /// all three from scratch.
    /// </summary>
    public void NextCandidates()
    {
        Vector3[] nextCandidatePos = StageConfig.NEXT_CANDIDATE_POS;

        if (this.nextCandidates.Count > 0)
        {
            // 着弾済みのBPを叩き出したので一個減らす
            this.nextCandidates.RemoveAt(0);

            BpPackInfo bpPack = this.GetRandomNextBPPackInfo();

            StageEntity.Kinds ck = bpPack.kind;
            int lv = bpPack.lv;

            string prefabName = "Prefabs/Stage/BP";

            BP candidate = ObjectPool.InstantiateResourcesComponent<BP>(prefabName);
            candidate.SetSprite(this.scene.GetBPSprite(ck, lv - 1));
            // New BPs start at an offscreen-right spot and move into their queue slot.
            candidate.transform.localPosition = new Vector3(1.0f, -0.18f, -1.3f);
            candidate.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

            candidate.Index = -1;
            candidate.Kind = ck;
            candidate.Lv = lv;
            candidate.Setup();

            this.nextCandidates.Add(candidate);

            for (int i = 0; i < 3; i++)
            {
                BP bp = this.nextCandidates[i];

                //計画書上ではNextに集中させるため、Hold箇所はBPを目立たせないように小さくする
                if (i == 0)
                {
                    bp.Blink();
                    bp.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }
                else
                {
                    bp.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
                }

                // The newly appended BP rolls into slot 2. The existing ones jump forward one slot
                // over 0.8 s.
                if (i == 2)
                {
                    bp.Roll(nextCandidatePos[i]);
                }
                else
                {
                    bp.Jump(nextCandidatePos[i], 0.8f);
                }
            }
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                BpPackInfo bpPack = this.GetRandomNextBPPackInfo();
                // チュートリアルSTAGE02の対応
                if (this.stageTutorial.IsTutorial && this.scene.StageNumber == 2 && i > 0)
                {
                    bpPack.kind = StageEntity.Kinds.BP;
                }
                StageEntity.Kinds ck = bpPack.kind;
                int lv = bpPack.lv;

                // ターン０のNextの先頭はLv1
                if (i == 0 && this.scene.Turn == 0)
                {
                    lv = 1;
                }

                string prefabName = "Prefabs/Stage/BP";

                BP candidate = ObjectPool.InstantiateResourcesComponent<BP>(prefabName);
                candidate.SetSprite(this.scene.GetBPSprite(ck, lv - 1));
                candidate.transform.localPosition = new Vector3(1.0f, -0.18f, -1.3f);

                candidate.Index = -1;
                candidate.Kind = ck;
                candidate.Lv = lv;
                candidate.Setup();

                //計画書上ではNextに集中させるため、Hold箇所はBPを目立たせないように小さくする
                if (i == 0)
                {
                    candidate.Blink();
                    candidate.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }
                else
                {
                    candidate.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
                }

                candidate.Roll(nextCandidatePos[i]);

                this.nextCandidates.Add(candidate);
            }
        }
    }

    /// <summary>
    /// Returns the head BP to the pool but leaves it in the list. NextCandidates or the hold and
    /// almighty methods remove the slot afterwards.
    /// </summary>
    public void HideNextCandidate()
    {
        if (this.nextCandidates.Count > 0)
        {
            BP candidate = this.nextCandidates.First();
            if (candidate != null)
            {
                candidate.Recycle();
            }
        }
    }

    /// <summary>
    /// Needs at least one queued BP, because First throws on an empty list.
    /// </summary>
    public void StopBlinkNextCandidate()
    {
        this.nextCandidates.First().StopBlink();
    }

    /// <summary>
    /// The first yield delays turn-end work by one frame, so the placement started in the same tap
    /// can begin first. A board with no empty entity left then starts ProcNoMore.
    /// </summary>
    private IEnumerator ProcTurnEnd(int index)
    {
        yield return 0;
        Hashtable sendParam = new Hashtable()
        {
            { "index", index }
        };
        NotificationCenter.DefaultCenter.PostNotification(this.scene, "TurnEnd", sendParam);

        this.scene.StartCoroutine(this.TurnEnd());

        bool isStalemate = this.scene.StageEntityList.Any(n => n.IsEmpty == true) == false;
        if (isStalemate)
        {
            //特にエフェクト無し
            this.scene.StartCoroutine("ProcNoMore");
        }
    }

    /// <summary>
    /// Locks input, handles the turn limit, refills the queue, spawns enemies, checks for a clear
    /// and unlocks. During a tutorial the lock is left to the tutorial. When the turn limit ends
    /// the game, the method exits without unlocking and GameOver keeps input locked.
    /// </summary>
    private IEnumerator TurnEnd()
    {
        if (!this.stageTutorial.IsTutorial)
        {
            // 操作のロック
            SingletonMonoBehaviour<LockObject>.Instance.Lock();
        }

		if (this.clearConditionType == ClearCondition.Type.Turn)
		{
            // The low-turn alert is on when five or fewer turns remain. TurnMax 30 at Turn 25
            // shows it, and at Turn 24 hides it.
            if (this.scene.TurnMax - this.scene.Turn <= 5)
            {
                NotificationCenter.DefaultCenter.PostNotification(this.scene, "OnAlertTurn_On");
            }
            else
            {
                NotificationCenter.DefaultCenter.PostNotification(this.scene, "OnAlertTurn_Off");
            }

            // ターン切れ判定
            int turnLimit = this.scene.TurnMax;

            //フィーバー中はターン終了させない
            if (this.scene.Turn >= turnLimit && !CheckFever())
            {
                // 次のBPを用意する
                this.NextCandidates();

                // バレットの処理が終わるまで待つ
                int breakCount = 0;
                // Waits one frame at a time for queued bullets (up to 150 frames) and then for
                // flying bullets (up to 300), so kills from the final placement are counted before
                // the result is decided.
                while (this.bulletManager.HasWaitBullet())
                {
                    breakCount++;
                    if (breakCount >= 150)
                    {
                        break;
                    }

                    yield return 0;
                }

                breakCount = 0;
                while (this.bulletManager.HasActiveBullet())
                {
                    breakCount++;
                    if (breakCount >= 300)
                    {
                        break;
                    }

                    yield return 0;
                }

                // Lets any enemies still scheduled for this turn appear before the final clear
                // test.
                this.enemyManager.CheckSpawnTurn();

                if (!this.IsGameClear())
                {
                    // 敵の位置を見てゲームオーバー処理
                    this.GameOver();
                    FailureMessage.Show(FailureMessage.FailureReason.Turn);
                }
                yield break;
            }
        }

        // 次のBPを用意する
        this.NextCandidates();

        // 二種類の出現条件での出現処理
        this.enemyManager.SpawnEnemy();

        // Spawning may have emptied the schedule, so clear is tested after SpawnEnemy.
        if (this.IsGameClear()) this.GameClear();

        // 敵情報ゲージの更新
        this.UpdateEnemyGauge();

        if (!this.stageTutorial.IsTutorial)
        {
            // 操作のロック解除
            SingletonMonoBehaviour<LockObject>.Instance.Unlock();
        }
    }

    /// <summary>
    /// Runs once when the timed countdown reaches zero. It waits for bullets with the same frame
    /// caps as TurnEnd, then either clears the stage or fails it with the time reason.
    /// </summary>
    private IEnumerator CheckBullet()
    {
        // バレットの処理が終わるまで待つ
        int breakCount = 0;
        while (this.bulletManager.HasWaitBullet())
        {
            breakCount++;
            if (breakCount >= 150)
            {
                break;
            }

            yield return 0;
        }

        breakCount = 0;
        while (this.bulletManager.HasActiveBullet())
        {
            breakCount++;
            if (breakCount >= 300)
            {
                break;
            }

            yield return 0;
        }

        if (this.IsGameClear()) this.GameClear();
        else{
            // 失敗リザルト
            FailureMessage.Show(FailureMessage.FailureReason.Time);
            this.GameOver();
        }
    }

    // フィーバー状態の判定
    public bool CheckFever()
    {
        // チュートリアル中はフィーバーゲージが加算しないようにしています
        if (this.scene.IsFever && !this.stageTutorial.IsTutorial)
        {
            this.feverTime += Time.deltaTime;
            // With maxFeverTime 8 and feverTime 7.9, the gauge shows 0.1. At 8.0 the gauge and
            // timer reset, the fever effect is destroyed and false is returned.
            if (this.feverTime >= this.maxFeverTime)
            {
                this.tensionGauge.SetTension(0.0f);
                this.feverTime = 0.0f;
                this.scene.ExitFever();
                if (this.feverEffect)
                {
                    GameObject.Destroy(this.feverEffect);
                    this.feverEffect = null;
                }
                return false;
            }
            else {
                // フィーバーゲージ減らす
                float tem = this.maxFeverTime - this.feverTime;
                this.tensionGauge.SetTension(tem);
                this.scene.SetStageFever(this.maxFeverTime - this.feverTime);
                return true;
            }
        }

        return this.tensionGauge.IsMaxGauge();
    }

    /// <summary>
    /// Creates the fever effect and reads its FeverTime into maxFeverTime before the first yield.
    /// Because Execute zeroes maxFeverTime just before starting this coroutine, the ordering
    /// matters.
    /// </summary>
    public IEnumerator FeverEffect()
    {
        string prefabName = "Effects/cult_EFFFEVER001";
        this.feverEffect = Utility.InstantiateResources(prefabName);
        this.feverEffect.transform.localPosition = new Vector3(0, 0, -1);
        EffectFever ef = this.feverEffect.GetComponent<EffectFever>();
        this.maxFeverTime = ef.FeverTime;

        // Scaled time. After half a second, in the stage-1 tutorial's fever step, the game freezes
        // (timeScale 0) until the tutorial resumes it.
        yield return new WaitForSeconds(0.5f);

        // チュートリアルSTAGE02FEVER中は操作不可
        if (this.stageTutorial.IsTutorial && this.scene.StageNumber == 1 && this.stageTutorial.Step == 6)
        {
            Time.timeScale = 0.0f;
            this.stageTutorial.Begin(true);
            yield break;
        }
    }

    // 敵出現カウントの更新
    public void UpdateEnemyGauge()
    {
        int data = 0;

        // 残りのターンで最後の敵が出現
        data = this.enemyManager.EnemySpawnInfoList.Where(n => n.ctrl != EnemySpawnInfo.CtrlCmd.Wave).Count();

        // フィールド上の敵残数
        data += this.enemyManager.EnemyList.Where(n => !n.IsDead).Count();

		this.enemyGauge.SetEnemyGauge(data);
        this.scene.EnemyLeftCount = data;
    }

    /// <summary>
    /// Each call adds 0.8 × tensionItemParam to the gauge. With a multiplier of 1.2 a step adds
    /// 0.96.
    /// </summary>
    public void AddTension()
    {
        float tem = this.tensionGauge.Number + ((1.0f / 1.25f) * this.tensionItemParam);

        this.tensionGauge.SetTension(tem);
    }

    /// <summary>
    /// ステージ開始時に作成したランダム配布システムから次のBPを決めて取り出す
    /// </summary>
    /// <returns></returns>
    private BpPackInfo GetRandomNextBPPackInfo()
    {
        // ステージ開始時に作ったランダム配布システムが使い切った時
        if (this.bpPackInfoList.Count <= 0)
        {
            // もっかい作ります
            this.SetupBpPackInfo();
        }

        BpPackInfo bpPackInfo = this.bpPackInfoList.First();

        //チュートリアル中は全て1Lvで固定
        if (this.stageTutorial.IsTutorial)
        {
            bpPackInfo.lv = 1;
            if (this.scene.StageNumber == 0 && this.scene.Turn == 2)
            {
                // STAGE01でのターン２のみLv2
                bpPackInfo.lv = 2;
            }

            if (this.scene.StageNumber == 2 && this.scene.Turn == 0)
            {
                // STAGE03のターン１のみ助っ人卵
                bpPackInfo.kind = StageEntity.Kinds.HelperBP;
            }
            else
            {
                // それ以外はノーマル卵
                bpPackInfo.kind = StageEntity.Kinds.BP;
            }
        }
        else
        {
            // エッグブーストが無効の場合
            if (!BPSkill.HasSkill(BPSkill.Kinds.NextEggBoost))
            {
                int emptyCount = this.scene.StageEntityList.Count(n => n.IsEmpty == true);
                // With six or fewer empty cells, 20 of the 100 possible values of Random.Range(0,
                // 100) turn the entry into a plain BP and raise levels 1–2 by one. A Lv2 becomes
                // Lv3, while Lv3 and above are left unchanged.
                if (emptyCount <= 6)
                {
                    // 20%の確率でBPにする
                    if (Random.Range(0, 100) < 20)
                    {
                        bpPackInfo.kind = StageEntity.Kinds.BP;
                        if (bpPackInfo.lv <= 2)
                        {
                            bpPackInfo.lv++;
                        }
                    }
                }
            }
        }

        // Applied after the tutorial and boost rules, so it overrides them.
        if (this.scene.StageNumber <= 1)
        {
            // STAGE01,02ではすべてノーマル卵
            bpPackInfo.kind = StageEntity.Kinds.BP;
        }

        // このターンでの配置BPを消す。
        this.bpPackInfoList.Remove(bpPackInfo);

        return bpPackInfo;
    }

    /// <summary>
    /// 次のBPをセットする配布表を作る
    /// </summary>
    private void SetupBpPackInfo()
    {
        this.bpPackInfoList = new List<BpPackInfo>();

        // ターン数分だけBPPackInfoを作る
        for (int i = 0; i < this.scene.TurnMax; i++)
        {
            BpPackInfo bpPackInfo = new BpPackInfo();

            bpPackInfo.lv = 1;
            this.bpPackInfoList.Add(bpPackInfo);
        }

        float[] rateList = StageConfig.BP_PACK_RATE_LIST[0]; // ベースのレベル率
        if (BPSkill.HasSkill(BPSkill.Kinds.NextEggBoost))
        {
            return;
        }
        else if (BPSkill.HasSkill(BPSkill.Kinds.NextHighLevelBoost))
        {
            // 次ターンBPレベルUpスキルの倍率を加算する
            int percent = BPSkill.GetTotalParam(BPSkill.Kinds.NextHighLevelBoost);
            // NextHighLevelBoost picks the rate table row by its summed percent, capped at row 30.
            if (percent <= 30)
            {
                rateList = StageConfig.BP_PACK_RATE_LIST[percent];
            }
            else
            {
                rateList = StageConfig.BP_PACK_RATE_LIST[30];
            }
        }

        int count = 0;
        // rateList[i] is the percentage of turns at level i + 1, for levels 2–6. With TurnMax 30
        // and a rate of 10, Ceil(3.0) = 3 entries become Lv2. Entries are filled from the front,
        // and the counts for all levels together must not exceed TurnMax.
        for (int i = 1; i < 6; i++)
        {
            // 配布BPのランダム要素を決める。
            float rate = rateList[i];
            rate = Mathf.Ceil((rate * this.scene.TurnMax / 100.0f));

            // 上記でBPPackInfoを作ったときにLvは決まっていないので、先ほど算出した率を元にBPPackInfoにLvの情報を格納する
            for (int j = 0; j < (int)rate; j++)
            {
                this.bpPackInfoList[count].lv = i + 1;
                count++;
            }
        }

        // ユーザーのBPの最大Lvを制限する
        var maxbpLv = BPUtility.GetUserBpMaxLv();
        foreach (var bpPack in this.bpPackInfoList)
        {
            if (bpPack.lv > maxbpLv)
            {
                bpPack.lv = maxbpLv;
            }
        }

        // Lv1のものだけヘルパーBPを混ぜる
        float baseHRate = StageConfig.HELPER_BP_RATE;
        if (BPSkill.HasSkill(BPSkill.Kinds.NextHelperBoost))
        {
            int val = BPSkill.GetTotalParam(BPSkill.Kinds.NextHelperBoost);
            baseHRate += val / 100.0f;
        }

        // Hybrid count = Ceil(HELPER_BP_NUM_BASE × rate × TurnMax / 100). NextHelperBoost adds its
        // total / 100 to the rate first.
        float hr = StageConfig.HELPER_BP_NUM_BASE * baseHRate;
        float hrNum = Mathf.Ceil(hr * this.scene.TurnMax / 100.0f);
        int hrCnt = 0;
        foreach (var bpPack in this.bpPackInfoList)
        {
            // Only level-1 entries become hybrids, in list order. Because the count is tested
            // after conversion, at least one level-1 entry is converted even when hrNum is 0.
            if (bpPack.lv == 1)//Lv1ならば
            {
                bpPack.kind = StageEntity.Kinds.HybridBP;
                hrCnt++;
                if (hrCnt >= hrNum)
                {
                    break;
                }
            }
        }

        // ターン数分だけ入れ替えたらターンの出現BPがランダム化される。
        for (int i = 0; i < this.scene.TurnMax; i++)
        {
            for (int j = 0; j < 100; j++)
            {
                count = Random.Range(0, this.scene.TurnMax);

                BpPackInfo bpPack = this.bpPackInfoList[count];
                this.bpPackInfoList[count] = this.bpPackInfoList[i];
                this.bpPackInfoList[i] = bpPack;
            }
        }
    }

    /// <summary>
    /// Guards GameOver so its effects, lock and play log happen once per run. GameRestart clears
    /// it.
    /// </summary>
    bool IsOver = false;
    /// <summary>
    /// Restarts after a game over. With isContinue true, play resumes on the current board with
    /// penalties and extra time or enemies. Otherwise the run's score, items, hold, queue and BPs
    /// are wiped, ready for a fresh Enter.
    /// </summary>
    public void GameRestart(bool isContinue)
    {
        this.phaseText.gameObject.SetActive(false);

        NotificationCenter.DefaultCenter.PostNotification(this.scene, "OnAlertTurn_Off");

        // 生きている敵の持つアイテムを解放する
        var items = this.enemyManager.EnemyList.Where(n => !n.IsDead).ToList();
        foreach (var item in items)
        {
            item.ReleaseTreasure();
        }

        // ターン制の場合はターンを戻す
        if (this.clearCondition.Type == ClearCondition.Type.Turn)
        {
            this.scene.RestartStageTurn();
        }

        if (isContinue)
        {
            // コンティニュー

            // GameScene_Gameの限定ペナルティ対象
            this.result.IsPenalty = true;

            // コンティニューすると、全滅系の条件の場合は敵がフィールドに増える
            if (this.clearCondition.Type == ClearCondition.Type.Bp ||
                this.clearCondition.Type == ClearCondition.Type.Ice ||
                this.clearCondition.Type == ClearCondition.Type.Score)
            {
                // 残り10体より少ない時
                if(this.scene.EnemyLeftCount < 10)
                {
                    this.enemyManager.AddEnemies(10, this.scene.Turn);

                    UpdateEnemyGauge();
                }
            }

            if (this.clearCondition.Type == ClearCondition.Type.Time)
            {
                // 追加時間（延命猶予）
                this.leftTime += 200;
                this.startTime = this.leftTime / 10;
                this.frameCount = 0.0f;
                this.scene.UpdateClearConditionValue(leftTime);
            }


            // 出現スケジュールだった敵がいれば出現させる。
            this.enemyManager.CheckSpawnTurn();

            this.itemManager.UpdateItemInfo();

			this.scene.OnEnablePauseMenu(true);

            // 操作のロック解除
            SingletonMonoBehaviour<LockObject>.Instance.Unlock(true);
		}
        else
        {
            // ゲームオーバー

            // 使用したアイテムを消去
            this.scene.ItemInUse = null;

            // DailyMissionの計測値を初期化
            this.scene.DailyMissionValue = 0;

            // ホールドクリーニング
            this.CleanHold();

            // 敵情報を消す
            this.enemyManager.Cleanup();
            // Clears the shared result, so the score and gold of the failed run are dropped.
            this.result.Setup();

            // スコア表示を初期化
            this.stageScore.ClearFormat();
            this.stageScore.SetScore(0, true);

            // 敵情報ゲージの初期化
            this.scene.SetupClearConditionValue(0);
            this.clearCondition.Reset();

            // ネクスト卵を消去
            foreach (var bp in this.nextCandidates)
            {
                bp.Recycle();
            }
            this.nextCandidates.Clear();

            // プレイエリア内のBPを消去
            var bps = GameObject.FindObjectsOfType<BP>();
            foreach (var bpObj in bps)
            {
                bpObj.Recycle();
            }
        }

		IsOver = false;
    }

    /// <summary>
    /// ゲームオーバー処理らしい。
    /// </summary>
    /// <param name="param"></param>
    public void GameEnd(NotificationCenter.Notification param)
    {
        // 失敗の理由を表示
        FailureMessage.Show(FailureMessage.FailureReason.Meisan);

        this.GameOver();
        NotificationCenter.DefaultCenter.PostNotification(this.scene, "OnAlertTurn_Off");
    }

    /// <summary>
    /// Moves to the GameOver phase, shows the banner, plays feedback, disables pause, locks input
    /// and writes the play log. Because of IsOver, repeated calls during one run do nothing.
    /// </summary>
    public void GameOver()
    {
        if (this.IsOver)
        {
            return;
        }

        this.IsOver = true;

        this.scene.phase = StageScene.Phase.GameOver;

        this.phaseText.gameObject.SetActive(true);
        this.phaseText.SetSprite(PhaseText.SpriteIds.Id_GameOver);

        SoundManager.Instance.PlayVoice(37);

        SingletonMonoBehaviour<StageEffect>.Instance.InvokeNegative();

        this.scene.OnEnablePauseMenu(false);

        // 操作をロック
        SingletonMonoBehaviour<LockObject>.Instance.Lock();

        //GamePlayLogトレース
        GamePlayLog.WriteHistoryPlay(this.scene.CurrentStage
            , GamePlayLog.PlayStatus.GameOver
            , this.scene.TurnMax
            , this.scene.EnemyTotalCount - this.scene.EnemyLeftCount
            , this.scene.EnemyLeftCount
            , this.scene.Result.totalscore
            , Common.userData.currentBpSetId
            , Common.userData.UserHelp.bpSetId
            , this.scene.StageClearCondition.Value
            , this.scene.StageEntityList);
    }

    /// <summary>
    /// Only a stage still in the Game phase can clear, so clears triggered from score, kills or
    /// turn end apply once. The state machine is moved to StageScene_Idle and input stays locked.
    /// </summary>
    private void GameClear()
    {
        if (this.scene.phase != StageScene.Phase.Game)
        {
            return;
        }

        this.stageTutorial.End();
        NotificationCenter.DefaultCenter.PostNotification(this.scene, "OnAlertTurn_Off");

        this.scene.phase = StageScene.Phase.GameClear;

        this.scene.FSM.ChangeState(Singleton.Instance<StageScene_Idle>());

        SoundManager.Instance.PlayVoice(36);

        SingletonMonoBehaviour<StageEffect>.Instance.InvokeStageClear();

        this.itemManager.ResetItem();

        this.scene.OnEnablePauseMenu(false);

        // 操作をロック
        SingletonMonoBehaviour<LockObject>.Instance.Lock();

        this.UpdateEnemyGauge();
    }

    /// <summary>
    /// Reports whether the stage is cleared. When no enemies remain but a Score, Ice or Bp goal is
    /// unmet, it also calls GameOver, so calling it can end the game. Every score change, kill and
    /// turn end checks it.
    /// </summary>
    public bool IsGameClear()
    {
        // クリア状態
        if (this.scene.phase == StageScene.Phase.GameClear)
        {
            return true;
        }

        // ゲームオーバー状態
        if (this.scene.phase == StageScene.Phase.GameOver)
        {
            return false;
        }

        // 残り敵数が0になったら条件クリア
        if (this.IsEnemyNone())
        {
            if (this.clearConditionType == ClearCondition.Type.Turn || this.clearConditionType == ClearCondition.Type.Time)
            {
                return true;
            }
            else if (this.clearConditionType == ClearCondition.Type.Score)
            {
                // For example, a goal of 50,000 with 42,000 scored and no enemies left returns
                // false after ending the game.
                int value = this.clearCondition.DataStage.goal_param1;
                if (this.result.stagescore >= value)
                {
                    return true;
                }

                // ゲームオーバー
                this.GameOver();

                return false;
            }
            else if (this.clearConditionType == ClearCondition.Type.Ice
              || this.clearConditionType == ClearCondition.Type.Bp)
            {
                // Ice and Bp goals are met when the counter DecreseClearConditionValue lowers
                // reaches zero.
                if (this.clearCondition.Value <= 0)
                {
                    return true;
                }

                if (this.clearConditionType == ClearCondition.Type.Bp)
                {
                    FailureMessage.Show(FailureMessage.FailureReason.Evo);
                }

                // 失敗
                this.GameOver();

                return false;// 失敗
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// 敵が出撃してないかつ 表示中敵リストが0になったら　全滅　と判断するらしいです。
    /// </summary>
    /// <returns></returns>
    public bool IsEnemyNone()
    {
        var enemys = this.enemyManager.EnemyList.Where(n => !n.IsDead).ToList();

        if (enemys.Count == 0)
        {
            var restEnemys = this.enemyManager.EnemySpawnInfoList.Where(n => n.ctrl != EnemySpawnInfo.CtrlCmd.Wave).ToList();
            if (restEnemys.Count == 0)
            {
                return true;
            }
        }

        return false;
    }

    //NotificationCenter関数
    public void CheckGameClear(NotificationCenter.Notification param)
    {
        //スコア算出
        int id = Common.userData.BaseLevel;
        DataUserBase dataUserBase = Common.masterData.GetDataUserBase(id);
        int add = dataUserBase.addPoint;

        // 呪いスキルがあった場合
        if (BPSkill.HasSkill(BPSkill.Kinds.Curse))
        {
            // The Curse skill drops the base-level bonus to zero.
            add = 0;
        }

        BaseEnemy baseEnemyObj = param.sender as BaseEnemy;

        float score = (float)baseEnemyObj.RewardScore + (float)add;
        // Death height mapped so 0.5 → 0 and 1.5 → 1. For example, 320 points at height 1.3 gives
        // 0.8, so ×2 = 640. Without fever, Floor(640/50) = 12, which gives 600.
        float temValue = (baseEnemyObj.deadHeight - ENEMY_LIMBOTTOM) / (ENEMY_LIMTOP - ENEMY_LIMBOTTOM);

        if (temValue > 0.66f) // 1.0f - 0
        {
            score *= 2.0f;
        }
        else if (temValue > 0.33f) // 2 - 1
        {
            // ENEMY_LIMTOP is 1.5, so this band multiplies the score by 1.5.
            score *= ENEMY_LIMTOP;
        }
        else if (temValue > 0.0f) // y : 3 - 2
        {
            score *= 1.2f;
        }
        else if (temValue > -0.33f) // y : 4 - 3
        {
            score *= 1.0f;
        }
        else if (temValue > -0.66f) // y : 5 - 4
        {
            score *= 0.8f;
        }
        else // y : 6 - 5
        {
            score *= 0.6f;
        }

        if (this.scene.IsFever)
        {
            score *= ENEMY_LIMTOP;
        }

        // 正規化
        score = Mathf.Floor(score / 50.0f);
        // A small score such as 40 gives Floor(0.8) = 0, which is raised to 1 and becomes 50.
        if(score <= 1) score = 1;
        score = score * 50.0f;

        //スコア加算
        this.AddStageScore((int)score);

        //敵の死亡位置
        Vector3 popupPos = baseEnemyObj.transform.localPosition + new Vector3(0, 0, -2);
        popupPos.y = baseEnemyObj.deadHeight;
        // The popup appears at the absolute death height, so a death below zero shows the popup
        // mirrored above it.
        if (popupPos.y < 0)
        {
            popupPos.y *= -1;
        }

        //スコアポップアップ
        SingletonMonoBehaviour<StageEffect>.Instance.InvokeScorePopup(popupPos, (int)score, 0);

        // ゲームクリア判定
        if (this.IsGameClear()) this.GameClear();

        // 次の敵をスポーンさせるので、次ターン終了でスポーンチェックを行う
        this.enemyDeadCheck = true;

        //敵情報ゲージを更新する
        this.UpdateEnemyGauge();

        // DailyMission enemy_dead
        if (this.scene.DailyMissionType == 2)
        {
            this.scene.DailyMissionValue++;
        }
    }

    /// <summary>
    /// Runs one frame after a kill. In Elim mode it moves to the next spawn step once every enemy
    /// is dead. Otherwise, if the field is empty and entries remain, it jumps SpawnTurn ahead to
    /// the next turn that has an entry, or stops at TurnLimit, and spawns right away.
    /// </summary>
    public void CheckOnEnemyDead()
    {
        // 敵殲滅ターンの場合
        if (this.enemyManager.SpawnCtrl == EnemySpawnInfo.CtrlCmd.Elim)
        {
            bool hasEnemyLeft = this.enemyManager.EnemyList.Any(n => !n.IsDead);
            if (!hasEnemyLeft)
            {
                this.enemyManager.SpawnTurn++;
                this.enemyManager.SpawnCtrl = EnemySpawnInfo.CtrlCmd.None;

                // 次の敵処理へ
                this.enemyManager.SpawnEnemy();
            }
        }
        else
        {
            // 敵が一掃された場合に、残りの敵出現ターンがあれば無しに進める
            bool hasEnemyLeft = this.enemyManager.EnemyList.Any(n => !n.IsDead);
            // A deferred query, re-evaluated on each Any call in the loop. With SpawnTurn 4 and
            // the next entry at turn 7, spturn ends at 7.
            var enemyInfoList = this.enemyManager.EnemySpawnInfoList.Where(n => n.ctrl != EnemySpawnInfo.CtrlCmd.Wave);
            if (!hasEnemyLeft && enemyInfoList.Any())
            {
                int spturn = this.enemyManager.SpawnTurn;
                while (!enemyInfoList.Any(n => n.turn == spturn))
                {
                    spturn++;
                    if (spturn >= this.enemyManager.TurnLimit)
                    {
                        break;
                    }
                }

                this.enemyManager.SpawnTurn = spturn;

                // 次の敵処理へ
                this.enemyManager.SpawnEnemy();
            }
        }
    }

    /// <summary>
    /// Seconds (goal units) between Enter and the first countdown frame, and tenths of a second
    /// after that. Continue converts it back with /10 into startTime.
    /// </summary>
    private int leftTime;

    private int startTime;
    private float frameCount;

    /// <summary>
    /// Lowers the Ice or Bp goal counter by one and checks whether that clears the stage.
    /// </summary>
    public void DecreseClearConditionValue()
    {
        this.clearCondition.Value--;

        if (this.IsGameClear()) this.GameClear();
    }

    /// <summary>
    /// Capped at 99,999,999. The HUD score does not change here; only AddStageScoreDisp updates it.
    /// </summary>
    public void AddStageScore(int add)
    {
        this.result.stagescore += add;

        if (this.result.stagescore > 99999999)
        {
            this.result.stagescore = 99999999;
        }

        if (this.IsGameClear()) this.GameClear();
    }

    public void AddStageScoreDisp(int add)
    {
        this.stagescore_disp += add;
        this.stageScore.SetScore(this.stagescore_disp, false);
    }

    /// <summary>
    /// Gold skills change the percentage: +30 Increase and −10 Decrease turn 100 gold into 100 ×
    /// 1.2 = 120. The cast truncates any fraction.
    /// </summary>
    public void AddStageGold(int add)
    {
        float data = add;

        // 獲得GOLDアップの倍率
        float temValue = 0.0f;
        if (BPSkill.HasSkill(BPSkill.Kinds.IncreaseGold))
        {
            temValue += BPSkill.GetTotalParam(BPSkill.Kinds.IncreaseGold);
        }
        if (BPSkill.HasSkill(BPSkill.Kinds.DecreaseGold))
        {
            temValue -= BPSkill.GetTotalParam(BPSkill.Kinds.DecreaseGold);
        }

        data = data * (1.0f + temValue / 100.0f);

        this.result.gold += (int)data;
    }

    /// <summary>
    /// Swaps the queue head with a held BP. A new entity copying the head's kind and level jumps
    /// into the hold frame, the held BP jumps to the head position at full size and blinking, and
    /// the old head is recycled and replaced in slot 0. No turn is used.
    /// </summary>
    private BP ReplaceNextCandidateWithHoldEntity(BP bp, Vector3 to)
    {
        //解析したステージのけいそうで、レベルを決める
        int newLv = this.nextCandidates.First().Lv;
        StageEntity.Kinds newKind = this.nextCandidates.First().Kind;

        string prefabName = "Prefabs/Stage/BP";
        BP bpEntity = ObjectPool.InstantiateResourcesComponent<BP>(prefabName);
        bpEntity.Index = -1;
        bpEntity.Kind = newKind;

        // Almighty BPs get their special look instead of a level sprite. Hybrids are stored as
        // plain BPs with IsHybrid set, the same as in CreateStageEntity.
        if (newKind == StageEntity.Kinds.AlmightyBP)
        {
            bpEntity.SetAlmighty();
        }
        else
        {
            bpEntity.SetSprite(this.scene.GetBPSprite(newKind, newLv - 1));
        }

        if (newKind == StageEntity.Kinds.HybridBP)
        {
            bpEntity.Kind = StageEntity.Kinds.BP;
            bpEntity.IsHybrid = true;
        }

        bpEntity.transform.localPosition = new Vector3(0.0f, -0.18f, -2.5f);
        bpEntity.Jump(to, 0.2f);
        bpEntity.Lv = newLv;
        bpEntity.Setup();

        bp.Jump(new Vector3(0.0f, -0.18f, -2.0f), 0.2f);
        bp.Blink();
        bp.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        this.HideNextCandidate();

        this.nextCandidates.RemoveAt(0);
        this.nextCandidates.Insert(0, bp);

        return bpEntity;
    }

    /// <summary>
    /// Copies the queue head into an empty hold slot, recycles the head and calls NextCandidates so
    /// the previews move forward and a new BP is drawn.
    /// </summary>
    private BP MoveNextCandidateToHoldCell(Vector3 to)
    {
        //解析したステージのけいそうで、レベルを決める
        int newLv = this.nextCandidates.First().Lv;
        StageEntity.Kinds newKind = this.nextCandidates.First().Kind;

        string prefabName = "Prefabs/Stage/BP";

        // ホールドするBPを生成
        BP bpEntity = ObjectPool.InstantiateResourcesComponent<BP>(prefabName);
        bpEntity.Index = -1;
        bpEntity.Kind = newKind;

        if (newKind == StageEntity.Kinds.AlmightyBP)
        {
            bpEntity.SetAlmighty();
        }
        else
        {
            bpEntity.SetSprite(this.scene.GetBPSprite(newKind, newLv - 1));
        }

        if (newKind == StageEntity.Kinds.HybridBP)
        {
            bpEntity.Kind = StageEntity.Kinds.BP;
            bpEntity.IsHybrid = true;
        }

        bpEntity.transform.localPosition = new Vector3(0.0f, -0.18f, -2.5f);
        bpEntity.Jump(to, 0.2f);
        bpEntity.Lv = newLv;
        bpEntity.Setup();

        this.HideNextCandidate();

        this.NextCandidates();

        return bpEntity;
    }

    /// <summary>
    /// 次の着弾候補をメガミオセロメガネ状態のものに上書きする
    /// </summary>
    public void TurnNextCandidateToAlmightyBP()
    {
        this.HideNextCandidate();

        this.nextCandidates.RemoveAt(0);
        string prefabName = "Prefabs/Stage/BP";

        // 置き換えるBPを生成
        BP almightyBp = ObjectPool.InstantiateResourcesComponent<BP>(prefabName);
        almightyBp.SetAlmighty();

        // 指定座標に配置
        almightyBp.transform.localPosition = new Vector3(0.0f,
                                                         -0.23f,
                                                         -2.5f);
        almightyBp.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        almightyBp.Setup();
        almightyBp.Blink();
        this.nextCandidates.Insert(0, almightyBp);

        // 出現発生エフェクト表示
        SingletonMonoBehaviour<StageEffect>.Instance.InvokeAppearSmoke(almightyBp.transform.localPosition + new Vector3(0,0.3f,-0.1f));
        SoundManager.Instance.PlaySE(54);
    }

    // HOLD（手持ちのクラブモン）状態
    public void CleanHold()
    {
        var hudHold = GameObject.Find("HUD_hold").GetComponent<HUD_Hold>();
        if (hudHold.IsSet001)
        {
            /* ホールド内容の削除 */
            ObjectPool.Destroy(hudHold.holdBP001.gameObject);
            hudHold.IsSet001 = false;
        }
        if (hudHold.IsSet002)
        {
            ObjectPool.Destroy(hudHold.holdBP002.gameObject);
            hudHold.IsSet002 = false;
        }
    }

    /// <summary>
    /// 隣接する同じBP同士を近づける。
    /// </summary>
    public void DoAdjacentProcess()
    {
        foreach (var entity in this.scene.StageEntityList)
        {
            entity.IsChecked = false;
        }

        var target = this.scene.StageEntityList.Where(n => !n.IsEmpty);
        foreach (var e in target) 
        {
            if (e.IsBP())
            {
                this.CheckAdjacent(e);
            }
        }
    }

    /// <summary>
    /// Neighbours are tried left, right, up, down, and the first one that qualifies ends the
    /// search, so each BP moves toward at most one neighbour per pass.
    /// </summary>
    public void CheckAdjacent(StageEntity checkStageEntity)
    {
        int index = checkStageEntity.Index;

        int checkX = index % 5;
        int checkY = index / 5;

        // 左
        if (checkX - 1 >= 0)
        {
            if (this.ApproachEachOther(index - 1, checkStageEntity))
            {
                return;
            }
        }

        // Right
        if (checkX + 1 < 5)
        {
            if (this.ApproachEachOther(index + 1, checkStageEntity))
            {
                return;
            }
        }

        // 上
        if (checkY - 1 >= 0)
        {
            if (this.ApproachEachOther(index - 5, checkStageEntity))
            {
                return;
            }
        }

        // 下
        if (checkY + 1 < 5)
        {
            if (this.ApproachEachOther(index + 5, checkStageEntity))
            {
                return;
            }
        }
    }

    /// <summary>
    /// Uses the same match rule as CheckMatch. The pair only approach when neither is moving, but
    /// true is returned for any match, so a moving match still ends CheckAdjacent's search.
    /// </summary>
    private bool ApproachEachOther(int index, StageEntity checkStageEntity)
    {
        var kind = checkStageEntity.Kind;
        var lv = checkStageEntity.Lv;
        if (this.scene.StageEntityList.Any(e => e.Index == index))
        {
            StageEntity entity = this.scene.StageEntityList.First(e => e.Index == index);
            if (lv == entity.Lv && !entity.IsChecked)
            {
                if (lv == 1 || kind == entity.Kind)
                {
                    if (!checkStageEntity.IsMoving() && !entity.IsMoving())
                    {
                        checkStageEntity.Approach(entity);
                        entity.Approach(checkStageEntity);
                    }

                    return true;
                }
            }
        }

        return false;
    }
}
