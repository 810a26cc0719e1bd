/*
 * Places one piece on the 5 by 5 board and resolves the evolution it causes, all within the
 * calling frame. PlaceStageEntity builds or reuses the piece and counts the connected group. If
 * the group is large enough, it merges the group into the placed cell and fires bullets or sends
 * the piece to heaven. It then updates gauges, missions, clear conditions and nearby special
 * tiles, and restarts itself on the evolved piece to resolve combos. ProceedTutorial runs
 * alongside to advance tutorial cuts that wait on evolution.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// StageScene_Game の配置・進化の部分
/// </summary>
public partial class StageScene_Game
{
    // 自分を含めてこの数だけつながったら進化する
    private const int MATCH_COUNT = 3;

    /// <summary>
    /// BPを盤面に置いて、つながった同じBPを一つ上のレベルに進化させる。
    /// 
    /// 判定はすべて置いたフレームの中で済ませる（演出だけが後に続く）。
    /// そのため進化の連鎖（コンボ）も同じフレームで数えられ、ターン終了（ProcTurnEnd は次のフレーム）の
    /// 手詰まり判定は、進化で空いたマスを見てから行われる。
    /// </summary>
    /// <param name="kind">置くBPの種類</param>
    /// <param name="lv">置くBPのレベル</param>
    /// <param name="index">置く場所（0〜24）</param>
    /// <param name="isEvolution">進化で出てきたBP（跳んで来ずにその場に出現する）</param>
    /// <param name="bonusLevel">ボーナスタイルの上（1:×2, 2:×3）。進化の弾がその回数だけ余分に出る</param>
    /// <param name="createdStageEntity">生成済みのBP（ベルトコンベアで流れてきた・牢獄や氷から出てきた）。null なら作る</param>
    private IEnumerator PlaceStageEntity(StageEntity.Kinds kind, int lv, int index, bool isEvolution, int bonusLevel, StageEntity createdStageEntity)
    {
        IList<StageEntity> list = this.scene.StageEntityList;
        // Cells are numbered row by row, five wide, e.g. index 13 is x 3, y 2.
        int x = index % 5;
        int y = index / 5;

        StageEntity placed = createdStageEntity;
        if (placed == null)
        {
            // 化け狸（なんでも合うBP）は周りで一番レベルの高いBPに化ける
            if (kind == StageEntity.Kinds.AlmightyBP)
            {
                // 化け狸のアイテムはこれで使い終わり（選択を解いて、ほかのアイテムを選べるようにする）
                this.itemManager.ResetItem();
                // kind and lv are overwritten with the strongest neighbour's, a hybrid becoming
                // HybridBP; with no BP neighbour, the piece becomes a level 1 BP.
                StageEntity maxLvEntity = this.CheckMaxLvStageEntity(index);
                if (maxLvEntity != null && maxLvEntity.IsBP())
                {
                    kind = maxLvEntity.IsHybrid ? StageEntity.Kinds.HybridBP : maxLvEntity.Kind;
                    lv = maxLvEntity.Lv;
                }
                else
                {
                    kind = StageEntity.Kinds.BP;
                    lv = 1;
                }
            }
            placed = this.CreateStageEntity(kind, lv, index, isEvolution);
        }
        else
        {
            // 同じマスにあったもの（流れてきた先のタイルなど）と置き換える
            foreach (StageEntity old in list.Where(n => n.Index == index && n != placed).ToList())
            {
                list.Remove(old);
                old.Recycle();
            }
            if (!list.Contains(placed))
            {
                list.Add(placed);
            }
            placed.IsEmpty = false;

            // 流れて空になったマスには通常タイルを敷く（盤面のマスには必ず何かがある）
            for (int i = 0; i < 25; i++)
            {
                // Each index from 0 to 24 is checked, so every cell left without an entry gets a
                // normal tile.
                if (!list.Any(n => n.Index == i))
                {
                    SingletonMonoBehaviour<TileManager>.Instance.AddNormalTile(list, i);
                }
            }
        }

        // マッチ判定：置いた場所からつながる同じBPを数える
        foreach (StageEntity entity in list)
        {
            // The flags and count are cleared first so that marks left by an earlier placement do
            // not cut this search short.
            entity.IsChecked = false;
        }
        this.scene.RemoveIndices.Clear();
        this.chainCount = 0;
        placed.IsChecked = true;
        this.CheckMatch(placed.Kind, placed.Lv, index);
        // The placed piece counts itself, so a chainCount of 2 gives a total of 3 and reaches
        // MATCH_COUNT; fewer ends the placement with no evolution.
        if (this.chainCount + 1 < MATCH_COUNT)
        {
            yield break;
        }

        // 入れ子の配置（牢獄から出たBPなど）が RemoveIndices を使い直すので写しておく
        List<int> group = new List<int>(this.scene.RemoveIndices);
        // 3つを超えてつながった数
        int chain = this.chainCount + 1 - MATCH_COUNT;
        // comboCount is not reset here, so each recursive evolution in the same chain sees it one
        // higher.
        this.comboCount++;
        int combo = this.comboCount;
        int newLv = placed.Lv + 1;
        StageEntity.Kinds newKind = placed.IsHybrid ? StageEntity.Kinds.HybridBP : placed.Kind;

        // 進化：つながったBPは置いた場所へ寄って消え、置いたBPは進化の演出の後に消える
        Vector3 pos = new Vector3(this.xs[x], this.ys[y] + StageConfig.BP_OFFSET_Y, StageConfig.STAGE_ENTITY_Z);
        foreach (int i in group)
        {
            // First throws if an index has no entry, so every index in the group must still be on
            // the board.
            StageEntity entity = list.First(n => n.Index == i);
            list.Remove(entity);
            if (entity == placed)
            {
                continue;
            }
            entity.IsMerge = true;
            entity.Merge(0, index, pos);
            // Each merged cell is refilled with a plain tile; the placed cell is left for the next
            // placement or for the heaven tile.
            this.CreateStageEntity(StageEntity.Kinds.Tile, 0, i);
        }
        placed.Evolution();
        SingletonMonoBehaviour<StageEffect>.Instance.InvokeEvolution(new Vector3(this.xs[x], this.ys[y], -4));

        // つながったBPの数だけフィーバーゲージがたまる
        if (!this.scene.IsFever)
        {
            for (int i = 0; i < group.Count; i++)
            {
                // There is one charge per group member, placed piece included, e.g. a group of 4
                // adds 4.
                this.AddTension();
            }
        }

        if (bonusLevel > 0 || combo >= 2)
        {
            SingletonMonoBehaviour<StageEffect>.Instance.InvokeComboPopup(new Vector3(this.xs[x], this.ys[y], -4), combo, bonusLevel);
        }

        StageBingo bingo = SingletonMonoBehaviour<StageBingo>.Instance;
        bingo.UpdateMission(StageBingo.MissionType.EVO_COUNT, 1, newLv);
        bingo.UpdateMission(StageBingo.MissionType.EVENT_EVO_COUNT, 1, newLv);
        if (chain > 0)
        {
            bingo.UpdateMission(StageBingo.MissionType.EVO_CHAIN, 1, chain);
        }
        if (combo >= 2)
        {
            bingo.UpdateMission(StageBingo.MissionType.EVO_COMBO, 1, combo);
        }
        if (bonusLevel > 0)
        {
            bingo.UpdateMission(StageBingo.MissionType.BONUS_TILE, 1);
        }

        bool toHeaven = newLv > StageConfig.MAX_BP_LEVEL;
        if (toHeaven)
        {
            // 最大レベルの先は成仏：スコアとゴールドになってマスは空く
            this.CreateStageEntity(StageEntity.Kinds.Tile, 0, index);
            this.AddStageScore(StageConfig.EvolutionLVMaxScore);
            this.AddStageGold(StageConfig.EvolutionLVMaxGold);
            placed.GoToHeaven(StageConfig.EvolutionLVMaxScore, newLv);
        }
        else
        {
            // 進化したBPが弾を撃つ。解放されていないレベルは解放済みの最大レベルの弾になる
            int shotLv = Mathf.Min(newLv, this.scene.UserBpMaxLv);
            // shotLv caps the level at the user's unlocked maximum, e.g. newLv 5 with a maximum of
            // 4 fires level 4 bullets; level 1 gets no bullet data.
            DataBp dataBp = (shotLv >= 2) ? BPUtility.GetDataBpByBpSetId(Common.userData.currentBpSetId, shotLv) : null;
            if (dataBp != null)
            {
                // The loop runs bonusLevel + 1 times, e.g. bonus 2 fires three bullets.
                for (int i = 0; i <= bonusLevel; i++)
                {
                    this.bulletManager.LaunchBullet(dataBp, x, y, newKind, shotLv, chain, combo);
                }
            }

            // 進化目標（HUD の絵と同じく、レベル-1 の番号で数える）
            if (this.clearConditionType == ClearCondition.Type.Bp)
            {
                // For example, evolving to level 3 reports 2.
                this.scene.UpdateClearConditionValue(newLv - 1);
                if (this.IsGameClear()) this.GameClear();
            }
        }

        // 進化したマスの周りのタイル（氷・牢獄・宝箱・砂漠）に効く。二つのBPに接するタイルには二回効く
        // 置いたマスはもうリストにないので、置いたBPで調べる
        TileManager tileManager = SingletonMonoBehaviour<TileManager>.Instance;
        foreach (int i in group)
        {
            // Other group cells are read from whatever entry the list now holds at that index;
            // cells with none are skipped.
            StageEntity entity = (i == index) ? placed : list.FirstOrDefault(n => n.Index == i);
            if (entity == null)
            {
                continue;
            }
            tileManager.CheckTile(list, entity, tileManager.ProcIceTile);
            tileManager.CheckTile(list, entity, tileManager.ProcPrisonTile);
            tileManager.CheckTile(list, entity, tileManager.ProcTreasureTile);
            tileManager.CheckTile(list, entity, tileManager.ProcDesertTile);
        }

        // チュートリアルは置いた一手ごとに一度（連鎖の進化では数えない）
        if (this.stageTutorial.IsTutorial && !isEvolution)
        {
            // ステージ0の最初の一手は Execute が操作をロックしている
            this.scene.StartCoroutine(this.ProceedTutorial(this.scene.StageNumber == 0 && this.scene.Turn == 0));
        }

        // StartCoroutine runs the new call at once up to its first yield, and PlaceStageEntity
        // only yields to end, so the whole combo resolves in this frame.
        if (!toHeaven)
        {
            // 進化したBPでさらにつながれば続けて進化する（コンボ）
            this.scene.StartCoroutine(this.PlaceStageEntity(newKind, newLv, index, true, bonusLevel, null));
        }
    }

    /// <summary>
    /// チュートリアルの盤面待ち。
    /// タップで進まないカット（操作禁止で、次のセリフへ進めない間）は進化で先へ進む：
    /// 進化の弾が片付いてから、置いた手のロックを外し、次のカットへ。
    /// カットが操作を戻すか、タップ待ちになるまで続ける。
    /// </summary>
    private IEnumerator ProceedTutorial(bool releasePlacementLock)
    {
        // Waits for queued and flying bullets so the next cut starts only after the evolution's
        // shots are done.
        while (this.bulletManager.HasWaitBullet() || this.bulletManager.HasActiveBullet())
        {
            yield return 0;
        }
        LockObject lockObject = SingletonMonoBehaviour<LockObject>.Instance;
        if (releasePlacementLock)
        {
            lockObject.Unlock();
        }
        int step = -1;
        // step starts at -1, so the first cut begins whenever the other conditions hold. The loop
        // stops when Begin leaves Step unchanged, the tutorial ends, Enable becomes true or the
        // lock is released.
        while (this.stageTutorial.IsTutorial && !this.stageTutorial.Enable && lockObject.IsLock() && this.stageTutorial.Step != step)
        {
            step = this.stageTutorial.Step;
            this.stageTutorial.Begin(true);
            // カットの切り替え（長いもので 1.5 秒）を待つ
            yield return new WaitForSeconds(1.5f);
        }
    }
}
