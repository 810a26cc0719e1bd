/*
 * Turns a stage's enemy set table into a spawn schedule keyed by turn and creates enemies from it.
 * ScanEnemySetTable walks the rows until END, adding each row's count to a running spawn turn and
 * recording one entry per filled lane plus a marker per wave row. SpawnEnemy creates every entry
 * due on SpawnTurn and removes it from the schedule; AddEnemies refills it from a copy taken at
 * scan time. Created enemies stay in EnemyList until Cleanup destroys them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Linq;        
using System.Text;          // UTF8Encoding用

/// <summary>
/// One scheduled event: an enemy on a lane, or, for Wave, a wave banner whose type sits in eneId.
/// </summary>
public class EnemySpawnInfo {
    public enum CtrlCmd
    {
        None,           //通常
        Elim,           //消滅
        Wave,           //ウェーブ（敵のIDが１つの数字で表記している場合は抹殺数(killcount)）
    };


    public CtrlCmd ctrl;            //特殊コマンド：消滅、ウェーブ
    public int eneId;               //敵のID
    /// <summary>
    /// Absolute turn: the running total of the count column up to this row.
    /// </summary>
    public int turn;                //行動開始するターン数
    public int lineId;              //初期行動座標

    public EnemySpawnInfo(EnemySpawnInfo.CtrlCmd ctrl, int eneId, int turn, int lineId)
    {
        this.ctrl = ctrl;
        this.eneId = eneId;
        this.turn = turn;
        this.lineId = lineId;
    }
}

/// <summary>
/// 敵の行動管理
/// </summary>
public class EnemyManager : MonoBehaviour {
    public int SpawnTurn { get; set; }                      //敵の登場したターン数
    public int SpawnPt { get; set; }                        //登場した敵の指標
    public EnemySpawnInfo.CtrlCmd SpawnCtrl { get; set; }   //敵のコントロールコード
    /// <summary>
    /// 100 unless the END row or stage master data supplies a cap.
    /// </summary>
    public int TurnMax { get; private set; }
    public int EnemyCount { get; private set; }             // 出現する敵の総数

    private int uniqueEnemyId;                              // 生成した敵のユニークID
    private IList<BaseEnemy> enemyList;                     // 生成した敵のリスト

    private EnemySetTable enemySetTable;                    // 敵設定テーブル
    private IList<EnemySpawnInfo> enemySpawnInfoList;       //敵の設定リスト
    /// <summary>
    /// Copied from the schedule after the scan; SpawnEnemy never removes from it, so AddEnemies can
    /// reuse every entry.
    /// </summary>
    private IList<EnemySpawnInfo> addEnemySpawnInfoList;    // 追加用の敵の設定リスト

    public IList<BaseEnemy> EnemyList { get { return enemyList; } }
    public IList<EnemySpawnInfo> EnemySpawnInfoList { get { return enemySpawnInfoList; } }
    public IList<EnemySpawnInfo> AddEnemySpawnInfoList { get { return addEnemySpawnInfoList; } }
    public int TurnLimit { get; set; }

    public int SpawnTurnLatest { get; set; }

    // Use this for initialization
    void Awake() {

        uniqueEnemyId = 0;
        SpawnTurn = 0;
        SpawnPt = 0;
        SpawnCtrl = EnemySpawnInfo.CtrlCmd.None;
        enemyList = new List<BaseEnemy>();
    }
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void Cleanup() {
        // 敵を総ざらい
        foreach (var enemy in EnemyList) {
            Destroy(enemy.gameObject);  // 敵の削除
        }
        EnemyList.Clear();  // リストがらがら
    }

    void SetEnemySetTable(int stageNumber) {
        enemySetTable = ScriptableObject.CreateInstance<EnemySetTable>();

        // Stage 7 loads cult_EnemySetTable007_est; a missing or differently named asset leaves the
        // blank instance.
        string fileName = "cult_EnemySetTable" + stageNumber.ToString("d3") + "_est";
        string resourceName = "SetTables/EnemySetTables/" + fileName;
        UnityEngine.Object data = Resources.Load(resourceName);

        if (data != null && data.name.Equals(fileName)) {
            enemySetTable = data as EnemySetTable;
        }

    }


    public void ScanEnemySetTable(int stageNumber) {
        Debug.Log("Stage Number : " + stageNumber);

        enemySetTable = ScriptableObject.CreateInstance<EnemySetTable>();

        enemySetTable = Common.masterData.GetEnemySetTable(stageNumber);
        EnemySetTable table = this.enemySetTable;

        enemySpawnInfoList = new List<EnemySpawnInfo>();

        int ptr = 0;
        int turn = 0;
        int spawnTurn = 0;          //敵の出現ターン
        TurnMax = 100;
        int totalCount = 0;         //敵の総数

        // The table needs at least one row and must end with a row whose ctrlcmd is END, since
        // rows are read by index without a bounds check. Counts 1, 2 and ELIM_3 put their lanes on
        // turns 1, 3 and 6.
        EnemySetTableInnerClass innerClass = table.inner[0];
        while (innerClass.ctrlcmd != "END") {
            int eneId, killcount;
            EnemySpawnInfo.CtrlCmd ctrl;
            // ELIM_n adds n to the running turn like a plain count, but tags its lanes Elim.
            if (innerClass.ctrlcmd.IndexOf("ELIM_") >= 0) {     // 消滅コマンド
                ctrl = EnemySpawnInfo.CtrlCmd.Elim;
                string killCountText = innerClass.ctrlcmd.Substring(5);
                killcount = Int32.Parse(killCountText);

                spawnTurn += killcount;

                turn = 0;
            }
            else if (innerClass.ctrlcmd.IndexOf("WAVE_") >= 0) {    // ウエーブ
                ctrl = EnemySpawnInfo.CtrlCmd.Wave;
                string wave = innerClass.ctrlcmd.Substring(5);
                killcount = Int32.Parse(wave);

                spawnTurn += killcount;

                //ウェーブの種類を取得
                if (innerClass.queue0 != String.Empty) {
                    eneId = Int32.Parse(innerClass.queue0);
                }
                else {
                    eneId = 0;
                }
                EnemySpawnInfo esi = new EnemySpawnInfo(ctrl, eneId, spawnTurn, 0);
                enemySpawnInfoList.Add(esi);    // 出現情報を記憶

                ptr++;
                innerClass = table.inner[ptr];
                continue;       // 一回ループを回して次の敵IＤを取得
            }
            else {                                              // 通常コマンド
                ctrl = EnemySpawnInfo.CtrlCmd.None;
                // Any other text must be an integer count, or Int32.Parse throws; a count of 0
                // shares the previous row's turn.
                killcount = Int32.Parse(innerClass.ctrlcmd);

                spawnTurn += killcount;

                turn++;
            }

            // queue0側 出現位置
            if (innerClass.queue0 != String.Empty) {
                eneId = Int32.Parse(innerClass.queue0.Substring(0));
                EnemySpawnInfo esi = new EnemySpawnInfo(ctrl, eneId, spawnTurn, 0);
                enemySpawnInfoList.Add(esi);    // 出現情報を記憶
                totalCount++;

            }
            // queue1 側出現位置
            if (innerClass.queue1 != String.Empty) {
                eneId = Int32.Parse(innerClass.queue1.Substring(0));
                EnemySpawnInfo esi = new EnemySpawnInfo(ctrl, eneId, spawnTurn, 1);
                enemySpawnInfoList.Add(esi);    // 出現情報を記憶
                totalCount++;
            }
            // queue2 側出現位置
            if (innerClass.queue2 != String.Empty) {
                eneId = Int32.Parse(innerClass.queue2.Substring(0));
                EnemySpawnInfo esi = new EnemySpawnInfo(ctrl, eneId, spawnTurn, 2);
                enemySpawnInfoList.Add(esi);    // 出現情報を記憶
                totalCount++;
            }
            // queue3 側出現位置
            if (innerClass.queue3 != String.Empty) {
                eneId = Int32.Parse(innerClass.queue3.Substring(0));
                EnemySpawnInfo esi = new EnemySpawnInfo(ctrl, eneId, spawnTurn, 3);
                enemySpawnInfoList.Add(esi);    // 出現情報を記憶
                totalCount++;
            }
            // queue4 側出現位置
            if (innerClass.queue4 != String.Empty) {
                eneId = Int32.Parse(innerClass.queue4.Substring(0));
                EnemySpawnInfo esi = new EnemySpawnInfo(ctrl, eneId, spawnTurn, 4);
                enemySpawnInfoList.Add(esi);    // 出現情報を記憶
                totalCount++;
            }

            // 次の列へ
            ptr++;
            innerClass = table.inner[ptr];
        }
        // TurnMax comes from the stage master data when it exists, otherwise from the END row's
        // queue0; an empty queue0 leaves it at 100.
        if (innerClass.ctrlcmd == "END" && innerClass.queue0 != String.Empty) {
            // マスターデータに限界のターンがあるか探す
            var stage = Common.masterData.GetDataStage(stageNumber);

            if (stage != null) {
                TurnMax = stage.turn;
            }
            else {
                // Endの後に続く値を使う
                TurnMax = Int32.Parse(innerClass.queue0);
            }
        }

        // 追加用の敵出現情報
        addEnemySpawnInfoList = new List<EnemySpawnInfo>(enemySpawnInfoList);

        TurnLimit = spawnTurn;
        EnemyCount = totalCount;
    }

    public void CreateEnemy(int id, int lineId) {
        var path = "Prefabs/Stage/Enemies/Enemy" + id.ToString();
        BaseEnemy enemy = Utility.InstantiateResourcesComponent<BaseEnemy>(path);
        enemy.UniqueId = this.uniqueEnemyId++;
        enemy.EnemyId = id;

        enemy.Setup();  // ベースパラメータ生成 20140603 一度に生成するようにした。

        //ベースの高さを変更
        float baseY = StageConfig.ENEMY_YS[0] - 0.3f;
        // Depth offset is (id % 4) × 0.2 unless id % 10000 matches a case below. Id 10100 gives
        // case 100, offset 0, z −1.0; id 10007 matches none, 10007 % 4 = 3, offset 0.6, z −1.6.
        float zOfs = ((id % 4) * 0.2f);
        switch(id % 10000)
        {
            case 1:
            case 6:
                zOfs = 0.4f;
                break;
            case 2:
            case 5:
                zOfs = 0.6f;
                break;
            case 3:
                zOfs = 0.2f;
                break;
            case 4:
                zOfs = 0.8f;
                break;
            case 100:
                zOfs = 0.0f;
                break;
        }

        // x comes from the lane table; y is the same for every lane.
        enemy.transform.localPosition = new Vector3(StageConfig.ENEMY_XS[lineId], baseY, -1.0f - zOfs);
        enemy.LineId = lineId;

        EnemyList.Add(enemy);

        //ボスだった場合
        if (enemy.IsBoss())
        {
            //警告音発動
            SoundManager.Instance.PlaySE(SoundData.SE.SE_INGAME_BOSSALERT);
        }

        // アレを持っていたら自動でさらわれる
        var kidnapped = EnemyList.Where(c => c.LineId == lineId && c.GetCurrentState() == BaseEnemy.State.Kidnapping && c.Hp > 0).Any();
        if (kidnapped) {
            enemy.OnChangeState_Kidnapping(null);
        }
    }

    //設定に基づき敵の出現
    public void SpawnEnemy() {
        SpawnTurnLatest = SpawnTurn;
        // ToList takes a copy because the loop removes the same entries from EnemySpawnInfoList,
        // and removing from a List while enumerating it directly would throw.
        IList<EnemySpawnInfo> list = EnemySpawnInfoList.Where(n => n.turn == SpawnTurn).ToList();
        foreach (EnemySpawnInfo info in list) {
            //ウエーブ処理
            if (info.ctrl == EnemySpawnInfo.CtrlCmd.Wave)
            {
                WaveDisp newDisp = Utility.InstantiateResourcesComponent<WaveDisp>("Prefabs/Stage/UI/POP_wave");
                // A wave entry only shows a banner; eneId is passed as its type.
                newDisp.type = info.eneId;
            }
            else
            {
                //コントロールコードの設定
                SpawnCtrl = info.ctrl;

                //敵の作成
                CreateEnemy(info.eneId, info.lineId);

            }
            
            //敵の出現情報から削除
            EnemySpawnInfoList.Remove(info);
        }
    }

    public void CheckSpawnTurn()
    {
        // Pulls SpawnTurn back to the turn SpawnEnemy last ran with if it has moved past it.
        if (SpawnTurn > SpawnTurnLatest)
        {
            SpawnTurn = SpawnTurnLatest;
            Debug.Log("RESET SPAWN TURN:" + SpawnTurn);
        }
    }
    /// <summary>
    /// ステージの最後になっても終わらない場合、敵を追加で出現させる
    /// </summary>
    /// <param name="count">追加する数</param>
    /// <param name="currentTurn">現在のターン数</param>
    public void AddEnemies(int count, int currentTurn) {
        // ウェーブの敵を除く
        var list = addEnemySpawnInfoList.Where(n => n.ctrl != EnemySpawnInfo.CtrlCmd.Wave).ToList();
        // Clamped to the number of non-wave entries; zero or less adds nothing.
        if (list.Count() < count) {
            count = list.Count();
        }
        // ターンでソートしておく
        list.Sort((a, b) => {
            // Earliest turns are re-added first: turns 5, 1, 3 with count 2 add those on 1 and 3.
            return a.turn - b.turn;
        });

        for (int i = 0; i < count; i++) {
            var info = list[i];
            Debug.LogWarning(info.turn);
            EnemySpawnInfoList.Add(info);
        }
        // Re-added entries keep their original turns, so only those on turn 0 spawn now; the rest
        // wait until SpawnTurn reaches their turn again.
        SpawnTurn = SpawnTurnLatest = 0;
        SpawnEnemy();
    }
}
