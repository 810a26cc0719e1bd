/*
 * Builds stage tiles from packed hexadecimal tile IDs and applies neighbour effects to them on a
 * 5×5 board. CreateTileFromId decodes an ID through Cult.TileUtility's bit-mask tests, picks one
 * pooled prefab per kind and sets the IsEmpty, Lv and Kind values each tile starts with; some
 * kinds also raise a flag on the scene. CheckTile walks the up-to-four orthogonal neighbours of an
 * entity and hands each index to a Proc* callback. That callback damages or opens the tile found
 * there and, once it breaks, swaps in a normal tile or the frozen BP. Awake must run first, since
 * it loads the ice sprites and caches the scene and its two entity lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

///<summary>
///タイル群を管理する
///</summary>
public class TileManager : SingletonMonoBehaviour<TileManager>
{
    /// <summary>
    /// Ordered by sprite-name suffix, so index 0 is cult_BGPANEL110_0; filled once in Awake.
    /// </summary>
    private IList<Sprite> iceSprites;// カチコチ氷のスプライト
    /// <summary>
    /// Stays empty until the first GetBPIceSprite call loads it.
    /// </summary>
    private IList<Sprite> bpIceSprites;// ガチガチ氷に隠されたBP
    private IList<Sprite> treasureSprites;// 宝箱のスプライト
    private StageScene scene;
    /// <summary>
    /// Cached from the scene in Awake. ChangeIceTile, SelectNormalTile and SetMole search this
    /// list, while the Proc* methods and AddNormalTile work on whatever list is passed to them.
    /// </summary>
    private IList<StageEntity> stageEntityList;
    /// <summary>
    /// Read only by SelectNormalTile, to keep background cells out of the pick.
    /// </summary>
    private IList<StageEntity> bgStageEntityList;

    /// <summary>
    /// Prepares the ice sprites and binds to the scene object named Scene. Everything below that
    /// reads scene, stageEntityList or bgStageEntityList depends on this having run.
    /// </summary>
    protected override void Awake()
    {
        this.iceSprites = new List<Sprite>();
        // カチコチ氷のスプライトを用意
        Sprite[] icesSprites = Resources.LoadAll<Sprite>("Sprites/Stage/Tile/cult_BGPANEL110");
        // Names are copied into a plain array so that Array.IndexOf can find a sprite by name.
        string[] iceSpriteNames = new string[icesSprites.Length];
        for (int i = 0; i < iceSpriteNames.Length; i++)
        {
            iceSpriteNames[i] = icesSprites[i].name;
        }
        // Sprites are reordered by name rather than kept in load order: the loop asks for suffix
        // 0, 1, 2 … up to the sprite count. With four sprites the list becomes _0, _1, _2, _3
        // whatever order LoadAll returned. Each suffix in that range must exist, or IndexOf
        // returns -1 and the indexer throws.
        for (int i = 0; i < iceSpriteNames.Length; i++)
        {
            string iceSpriteName = "cult_BGPANEL110_" + i;
            this.iceSprites.Add(icesSprites[Array.IndexOf(iceSpriteNames, iceSpriteName)]);
        }

        this.bpIceSprites = new List<Sprite>();

        // Throws if no GameObject named Scene with a StageScene component exists when this Awake
        // runs.
        this.scene = GameObject.Find("Scene").GetComponent<StageScene>();
        this.stageEntityList = scene.StageEntityList;
        this.bgStageEntityList = scene.BgStageEntityList;
    }

    /// <summary>
    /// 指定したパターンのカチコチ氷スプライトを取得する
    /// </summary>
    /// <param name="pattern">パターン</param>
    /// <returns>cult_BGPANEL110_0.png 〜 cult_BGPANEL110_3.pngの氷スプライト</returns>
    public Sprite GetIceSprite(int pattern)
    {
        // No range check: pattern must be from 0 up to one less than the number of sprites loaded
        // in Awake.
        return iceSprites[pattern];
    }

    /// <summary>
    /// 指定したパターンの宝箱ばりの氷スプライトを取得する
    /// </summary>
    /// <param name="pattern">パターン</param>
    /// <returns>cult_BGPANEL510_0.png 〜 cult_BGPANEL510_3.pngの氷スプライト</returns>
    public Sprite GetBPIceSprite(int pattern)
    {
        // Loaded lazily on first use, with the same name ordering as the ice sprites in Awake. If
        // the folder yields no sprites, the list stays empty, the load repeats on every call and
        // the index below throws.
        if (bpIceSprites.Count == 0)
        {
            Sprite[] bpIcesSprites = Resources.LoadAll<Sprite>("Sprites/Stage/Tile/cult_BGPANEL510");
            string[] bpSpriteNames = new string[bpIcesSprites.Length];
            for (int i = 0; i < bpSpriteNames.Length; i++)
            {
                bpSpriteNames[i] = bpIcesSprites[i].name;
            }
            for (int i = 0; i < bpSpriteNames.Length; i++)
            {
                string bpSpriteName = "cult_BGPANEL510_" + i;
                this.bpIceSprites.Add(bpIcesSprites[Array.IndexOf(bpSpriteNames, bpSpriteName)]);
            }
        }
        // Same range rule as GetIceSprite, against the BP ice sprite count.
        return bpIceSprites[pattern];
    }

    /// <summary>
    /// タイルIDから対応するタイルを作る
    /// </summary>
    /// <param name="id">ID</param>
    /// <returns>タイル</returns>
    public StageEntity CreateTileFromId(int id)
    {
        // Each test masks the ID, e.g. 0x2300 & 0xFF00 == 0x2300 matches IsPrisonLV3. The families
        // tested here do not overlap, so at most one branch matches. IDs that match none fall
        // through to a normal tile: 0, prison levels 1, 2 and 5, and 0x4A00 upward.
        if (Cult.TileUtility.IsBonus(id))
        {
            return this.CreateBonusTileX2();
        }
        else if (Cult.TileUtility.IsBonusX3(id))
        {
            return this.CreateBonusTileX3();
        }
        else if (Cult.TileUtility.IsIce(id))
        {
            // 3の位が耐久性
            return this.CreateIceTile(id);
        }
        else if (Cult.TileUtility.IsPrisonLV3(id))
        {
            return this.CreatePrisonLV3Tile();
        }
        else if (Cult.TileUtility.IsPrisonLV4(id))
        {
            return this.CreatePrisonLV4Tile();
        }
        else if (Cult.TileUtility.IsTreasure1(id))
        {
            return this.CreateTreasure1Tile();
        }
        else if (Cult.TileUtility.IsTreasure2(id))
        {
            return this.CreateTreasure2Tile();
        }
        else if (Cult.TileUtility.IsBeltConveyor0(id))
        {
            // Marks on the scene that a conveyor tile was created; the four conveyor branches
            // differ only in which creation method they call.
            scene.ExistBeltConveyor = true;
            return this.CreateBeltConveyor0Tile();
        }
        else if (Cult.TileUtility.IsBeltConveyor1(id))
        {
            scene.ExistBeltConveyor = true;
            return this.CreateBeltConveyor1Tile();
        }
        else if (Cult.TileUtility.IsBeltConveyor2(id))
        {
            scene.ExistBeltConveyor = true;
            return this.CreateBeltConveyor2Tile();
        }
        else if (Cult.TileUtility.IsBeltConveyor3(id))
        {
            scene.ExistBeltConveyor = true;
            return this.CreateBeltConveyor3Tile();
        }
        else if (Cult.TileUtility.IsJibakun(id))
        {
            return this.CreateJibakunTile();
        }
        else if (Cult.TileUtility.IsMole(id))
        {
            return this.CreateMoleTile();
        }
        else if (Cult.TileUtility.IsCrack(id))
        {
            return this.CreateCrackTile();
        }
        else if (Cult.TileUtility.IsDesert(id))
        {
            // Like the conveyor branches, the desert kind and both freezer kinds raise their own
            // scene flag as a side effect of creation.
            scene.ExistDesert = true;
            return this.CreateDesertTile();
        }
        else if (Cult.TileUtility.IsFreezer(id))
        {
            scene.ExistFreezer = true;
            return CreateFreezerTile();
        }
        else if (Cult.TileUtility.IsFreezer2(id))
        {
            scene.ExistFreezer2 = true;
            return CreateFreezer2Tile();
        }
        // Reached only after every branch above failed, so this acts as one more alternative in
        // the chain.
        if (Cult.TileUtility.IsBPIce(id))
        {
            return CreateBPIceTile(id);
        }

        return this.CreateNormalTile();
    }

    /// <summary>
    /// ノーマルタイルを生成する
    /// </summary>
    /// <returns>ノーマルタイル</returns>
    public StageEntity CreateNormalTile()
    {
        // All Create* methods follow this shape: take a pooled instance of a Resources prefab,
        // then set IsEmpty, Lv and Kind on it. Position and Index are not set; callers such as
        // ChangeIceTile and AddNormalTile assign them.
        var prefabName = "Prefabs/Stage/Tile";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        // IsEmpty true marks the cell as open. Normal, bonus, conveyor, jibakun and mole tiles are
        // created open. Ice, prison, treasure, crack, desert, freezer and BP ice tiles are created
        // occupied.
        entity.IsEmpty = true;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.Tile;

        return entity;
    }

    /// <summary>
    /// ボーナスタイルを生成する
    /// </summary>
    /// <returns>ボーナスタイル</returns>
    public StageEntity CreateBonusTileX2()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL11";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = true;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.BonusTileX2;

        return entity;
    }

    /// <summary>
    /// ボーナスx3タイルを生成する
    /// </summary>
    /// <returns>ボーナスx3タイル</returns>
    public StageEntity CreateBonusTileX3()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL21";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = true;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.BonusTileX3;

        return entity;
    }

    /// <summary>
    /// 氷結タイルを生成する
    /// </summary>
    /// <returns>HP2の氷結タイル</returns>
    public StageEntity CreateIceTile(int id)
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL111";
        // The cast below assumes this prefab carries an IceTile. Durability comes from bits 8–11
        // of the ID: 0x1201 & 0x0F00 = 0x0200, shifted right by 8, gives HP 2.
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.IceTile;

        //耐久力をセット
        int HP = (id & 0x0F00) >> 8;
        (entity as IceTile).SetHP(HP);

        return entity;
    }

    /// <summary>
    /// 氷結タイルを生成する
    /// </summary>
    /// <returns>HP2の氷結タイル</returns>
    public StageEntity CreateIceTile(Tile.Ids tileId)
    {
        // Overload used by ChangeIceTile. Traced through the formula below, Ice2 = 0x131 gives
        // (0x30 >> 4) - 1 = 2, Ice1 gives 1 and Ice3 gives 3.
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL111";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.IceTile;

        //耐久力をセット（Tile.Ids は Ice1 = 0x121, Ice2 = 0x131, Ice3 = 0x141：2 桁目 - 1 が耐久。>> 8 では常に 0 だった）
        int HP = (((int)tileId & 0xF0) >> 4) - 1;
        (entity as IceTile).SetHP(HP);

        return entity;
    }

    /// <summary>
    /// 牢獄LV3タイルを生成する
    /// </summary>
    /// <returns>牢獄LV3タイル</returns>
    public StageEntity CreatePrisonLV3Tile()
    {
        // The LV3 and LV4 prison tiles share Kind PrisonTile and differ only in prefab.
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL231";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.PrisonTile;

        return entity;
    }

    /// <summary>
    /// 牢獄LV4タイルを生成する
    /// </summary>
    /// <returns>牢獄LV4タイル</returns>
    public StageEntity CreatePrisonLV4Tile()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL241";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.PrisonTile;

        return entity;
    }

    /// <summary>
    /// 宝箱LV1タイルを生成する
    /// </summary>
    /// <returns>宝箱LV1タイル</returns>
    public StageEntity CreateTreasure1Tile()
    {
        // Kind is what separates the two treasure levels; TreasureTile reads it to choose its gold
        // amount and effect.
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL311";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.TreasureTile_1;

        return entity;
    }

    /// <summary>
    /// 宝箱LV2タイルを生成する
    /// </summary>
    /// <returns>宝箱LV2タイル</returns>
    public StageEntity CreateTreasure2Tile()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL321";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.TreasureTile_2;

        return entity;
    }

    /// <summary>
    /// 上下タイルを生成する
    /// </summary>
    /// <returns>上下タイル</returns>
    public StageEntity CreateBeltConveyor0Tile()
    {
        // The cast assumes the prefab carries a BeltConveyorTile. Each of the four conveyor
        // methods pairs one prefab with one direction: 0 up, 1 right, 2 down, 3 left.
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL401";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = true;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.BeltConveyorTile;
        (entity as BeltConveyorTile).Dir = BeltConveyorTile.Direct.Up;

        return entity;
    }

    /// <summary>
    /// 右タイルを生成する
    /// </summary>
    /// <returns>右タイル</returns>
    public StageEntity CreateBeltConveyor1Tile()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL411";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = true;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.BeltConveyorTile;
        (entity as BeltConveyorTile).Dir = BeltConveyorTile.Direct.Right;

        return entity;
    }

    /// <summary>
    /// 下タイルを生成する
    /// </summary>
    /// <returns>下タイル</returns>
    public StageEntity CreateBeltConveyor2Tile()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL421";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = true;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.BeltConveyorTile;
        (entity as BeltConveyorTile).Dir = BeltConveyorTile.Direct.Down;

        return entity;
    }

    /// <summary>
    /// 左タイルを生成する
    /// </summary>
    /// <returns>左タイル</returns>
    public StageEntity CreateBeltConveyor3Tile()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL431";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = true;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.BeltConveyorTile;
        (entity as BeltConveyorTile).Dir = BeltConveyorTile.Direct.Left;

        return entity;
    }

    /// <summary>
    /// 自爆くんタイルを生成する
    /// </summary>
    /// <returns>自爆くんタイル</returns>
    public StageEntity CreateJibakunTile()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL441";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = true;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.JibakunTile;

        return entity;
    }

    /// <summary>
    /// モグラタイルを生成する
    /// </summary>
    /// <returns>モグラタイル</returns>
    public StageEntity CreateMoleTile()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL451";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = true;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.MoleTile;

        return entity;
    }

    /// <summary>
    /// ヒビ割れタイルを生成する
    /// </summary>
    /// <returns>ヒビ割れタイル</returns>
    public StageEntity CreateCrackTile()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL461";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.CrackTile;

        return entity;
    }

    /// <summary>
    /// 砂漠タイルを生成する
    /// </summary>
    /// <returns>砂漠タイル</returns>
    public StageEntity CreateDesertTile()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL471";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.DesertTile;

        return entity;
    }

    /// <summary>
    /// 冷凍庫タイルを生成する
    /// </summary>
    /// <returns>冷凍庫タイル</returns>
    public StageEntity CreateFreezerTile()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL481";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.FreezerTile;

        return entity;
    }

    /// <summary>
    /// 冷凍庫タイル2を生成する
    /// </summary>
    /// <returns>冷凍庫タイル</returns>
    public StageEntity CreateFreezer2Tile()
    {
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL491";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.Freezer2Tile;

        return entity;
    }

    /// <summary>
    /// 宝箱ばりに氷結したBPを生成する
    /// </summary>
    /// <returns>宝箱ばりに氷結BP</returns>
    public StageEntity CreateBPIceTile(int id)
    {
        // 0x50xx の表の ID には耐久の桁がない（3 桁目は 0）：冷凍庫で凍ったときと同じく 1 から（LevelUp で増える）
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL511";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.BPIceTile;

        //耐久力をセット
        int HP = 1;
        (entity as BPIceTile).SetHP(HP);

        return entity;
    }

    /// <summary>
    /// 宝箱ばりに氷結したBPを生成する
    /// </summary>
    /// <returns>宝箱ばりに氷結BP</returns>
    public StageEntity CreateBPIceTile(Tile.Ids tileId)
    {
        // Same durability rule as the Tile.Ids ice overload. An ID whose low byte is 0x31 gives 3
        // - 1 = 2, and one whose second hex digit is 1 gives 0.
        var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL511";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.IsEmpty = false;
        entity.Lv = 0;
        entity.Kind = StageEntity.Kinds.BPIceTile;

        //耐久力をセット（氷と同じく 2 桁目 - 1。>> 8 では常に 0 だった）
        int HP = (((int)tileId & 0xF0) >> 4) - 1;
        (entity as BPIceTile).SetHP(HP);

        return entity;
    }

    /// <summary>
    ///  囚人を生成する
    /// </summary>
    /// <returns>囚人</returns>
    public StageEntity CreatePrisoner(int id)
    {
        // Level stays 0 when the ID matches no prison level, so the sprite lookup below is then
        // asked for pattern -1.
        var level = 0;
        if (Cult.TileUtility.IsPrisonLV1(id))
        {
            level = 1;
        }
        else if (Cult.TileUtility.IsPrisonLV2(id))
        {
            level = 2;
        }
        else if (Cult.TileUtility.IsPrisonLV3(id))
        {
            level = 3;
        }
        else if (Cult.TileUtility.IsPrisonLV4(id))
        {
            level = 4;
        }
        else if (Cult.TileUtility.IsPrisonLV5(id))
        {
            level = 5;
        }
        var prefabName = "Prefabs/Stage/BP";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        // The sprite pattern is level - 1, so LV1 uses pattern 0 and LV5 uses pattern 4.
        entity.SetSprite(this.scene.GetBPSprite(entity.Kind, level - 1));
        entity.IsEmpty = false;
        entity.Lv = level;
        entity.Kind = StageEntity.Kinds.Prisoner;

        return entity;
    }

    /// <summary>
    /// タイルをチェックする
    /// </summary>
    /// <param name="checkStageEntity">対象エンティティ</param>
    /// <param name="func">処理メソッド</param>
    public void CheckTile(IList<StageEntity> stageEntityList, StageEntity checkStageEntity, Action<IList<StageEntity>, StageEntity, int> func)
    {
        // インデックスの取得
        var idx = checkStageEntity.Index;
        // 端なのか避けるため計算しやすいよう0~4のインデックスに変換する
        int xIndex = idx % 5;
        // Assumes a 5-column board with indices 0–24. For idx 7 this gives x 2 and y 1, so func is
        // called for 6, 8, 2 and 12 in that order. For idx 4, x is 4 and y is 0, so only 3 and 9
        // are visited.
        int yIndex = idx / 5;

        // 左のインデックスを探す
        if (xIndex - 1 >= 0)
        {
            // Neighbours are handled one after another in the order left, right, up, down, so a
            // callback that replaces a tile in the list already sees the changes made by the
            // earlier calls.
            func(stageEntityList, checkStageEntity, idx - 1);
        }
        // 右のインデックスを探す
        if (xIndex + 1 < 5)
        {
            func(stageEntityList, checkStageEntity, idx + 1);
        }
        // 上のインデックスを探す
        if (yIndex - 1 >= 0)
        {
            func(stageEntityList, checkStageEntity, idx - 5);
        }
        // 下のインデックスを探す
        if (yIndex + 1 < 5)
        {
            func(stageEntityList, checkStageEntity, idx + 5);
        }
    }

    /// <summary>
    /// 氷結タイルの処理
    /// </summary>
    /// <param name="stageEntityList">ステージエンティティー群</param>
    /// <param name="checkStageEntity">対象となる自爆くんのエンティティ</param>
    /// <param name="index">対象となるインデックス</param>
    public void ProcIceTile(IList<StageEntity> stageEntityList, StageEntity checkStageEntity, int index)
    {
        // Looks the cell up by Index, and an empty cell does nothing. If several entities share
        // the index, only the first in list order is hit.
        if (stageEntityList.Where(e => e.Index == index).Any())
        {
            StageEntity obj = stageEntityList.Where(e => e.Index == index).First();
            // The cult_BGPANEL511 prefab carries a BPIceTile (a Tile, not an IceTile), so BP ice is
            // handled by the branch below.
            if (obj is IceTile)
            {
                IceTile iceTile = obj as IceTile;
                // IceTile's own Damage and IsDestroyed decide when the ice breaks. Once it breaks,
                // the ice is removed from the list and a normal tile is added at the same index.
                iceTile.Damage(1);


                if (iceTile.IsDestroyed == true)
                {
                    stageEntityList.Remove(obj);
                    this.AddNormalTile(stageEntityList, index);
                }
            }
            else if (obj is BPIceTile)
            {
                BPIceTile iceTile = obj as BPIceTile;
                iceTile.Damage(1);

                if (iceTile.IsDestroyed == true)
                {
                    stageEntityList.Remove(obj);
                    // Breaking BP ice puts the BP it held into the list in its place and has the
                    // game scene place it on the board.
                    stageEntityList.Add(iceTile.FreezeBP);

                    Singleton.Instance<StageScene_Game>().PlaceStageEntity(iceTile.FreezeBP);
                }
            }
        }
    }

    /// <summary>
    /// 牢獄タイルの処理
    /// </summary>
    /// <param name="stageEntityList">ステージエンティティー群</param>
    /// <param name="checkStageEntity">対象となる自爆くんのエンティティ</param>
    /// <param name="index">対象となるインデックス</param>
    public void ProcPrisonTile(IList<StageEntity> stageEntityList, StageEntity checkStageEntity, int index)
    {
        // 指定インデックスの牢獄の処理
        StageEntity obj = stageEntityList.Where(e => e.Index == index).FirstOrDefault();

        // FirstOrDefault plus the null check does the same lookup as the other Proc methods in a
        // single pass. Prisons are only damaged here; this method never removes them from the
        // list.
        if (obj != null)
        {
            if (obj is PrisonTile)
            {
                PrisonTile prisonTile = obj as PrisonTile;
                prisonTile.Damage(1);
            }
        }
    }

    /// <summary>
    /// 宝箱タイルの処理
    /// </summary>
    /// <param name="stageEntityList">ステージエンティティー群</param>
    /// <param name="checkStageEntity">対象となる自爆くんのエンティティ</param>
    /// <param name="index">対象となるインデックス</param>
    public void ProcTreasureTile(IList<StageEntity> stageEntityList, StageEntity checkStageEntity, int index)
    {
        if (stageEntityList.Where(e => e.Index == index).Any())
        {
            StageEntity obj = stageEntityList.Where(e => e.Index == index).First();
            if (obj is TreasureTile)
            {
                TreasureTile treasureTile = obj as TreasureTile;
                // Open starts the chest's own delayed destroy coroutine. The list entry is removed
                // and replaced with a normal tile right away, while the chest stays visible for
                // its animation.
                treasureTile.Open();

                // リスト削除＆Destroy
                stageEntityList.Remove(obj);

                this.AddNormalTile(stageEntityList, index);
            }
        }
    }

    /// <summary>
    /// 砂漠タイルの処理
    /// </summary>
    /// <param name="stageEntityList">ステージエンティティー群</param>
    /// <param name="checkStageEntity">対象となる自爆くんのエンティティ</param>
    /// <param name="index">対象となるインデックス</param>
    public void ProcDesertTile(IList<StageEntity> stageEntityList, StageEntity checkStageEntity, int index)
    {
        if (stageEntityList.Where(e => e.Index == index).Any())
        {
            StageEntity obj = stageEntityList.Where(e => e.Index == index).First();
            if (obj is DesertTile)
            {
                DesertTile desertTile = obj as DesertTile;
                // Desert damage takes no amount; the tile reports through IsDestroyed when it
                // should be replaced by a normal tile.
                desertTile.Damage();

                if (desertTile.IsDestroyed == true)
                {
                    stageEntityList.Remove(obj);
                    this.AddNormalTile(stageEntityList, index);
                }
            }
        }
    }

    /// <summary>
    /// 通常タイルを空いているタイルに作る
    /// </summary>
    /// <param name="stageEntityList"></param>
    /// <param name="index"></param>
    public void AddNormalTile(IList<StageEntity> stageEntityList, int index)
    {

        // Builds the tile directly instead of through CreateNormalTile, because it also sets the
        // position and Index. Column and row are index % 5 and index / 5, so index 12 uses
        // CELL_XS[2] and CELL_YS[2] at z -1. The cell is not checked for an existing entity.
        var xs = StageConfig.CELL_XS;
        var ys = StageConfig.CELL_YS;

        int xIndex = index % 5;
        int yIndex = index / 5;

        var prefabName = "Prefabs/Stage/Tile";
        var entity = ObjectPool.InstantiateResourcesComponent<StageEntity>(prefabName, false);
        entity.Kind = StageEntity.Kinds.Tile;
        entity.transform.localPosition = new Vector3(xs[xIndex], ys[yIndex], -1);
        entity.Index = index;
        entity.Lv = 0;
        entity.IsEmpty = true;

        stageEntityList.Add(entity);
    }

    /// <summary>
    /// BPを空いているタイルに作る
    /// </summary>
    /// <param name="stageEntityList"></param>
    /// <param name="bp"></param>
    public void AddBP(IList<StageEntity> stageEntityList, StageEntity bp)
    {
        // Sets neither Index nor position on bp; it is appended to the list as given.
        stageEntityList.Add(bp);
    }

    /// <summary>
    /// 通常の氷結タイルを出現させる
    /// </summary>
    /// <param name="index">置くのインデックス(0~24)</param>
    public void ChangeIceTile(int index, Tile.Ids tileId)
    {
        // 指定インデックスのシーンタイルを取得
        if ( stageEntityList.Where( e => e.Index == index ).Count() == 0 )
        {
            // Nothing at the index means there is nothing to replace with ice.
            return;
        }
        // The old entity is taken out of the list before it goes back to the pool, so the list
        // does not keep a reference to a recycled object.
        StageEntity stageEntity = stageEntityList.Where(e => e.Index == index).First();
        // リストから削除
        stageEntityList.Remove(stageEntity);
        // スタックに積む
        stageEntity.Recycle();

        var xs = StageConfig.CELL_XS;
        var ys = StageConfig.CELL_YS;
        // 端なのか避けるため計算しやすいよう0~4のインデックスに変換する
        int xIndex = index % 5;
        int yIndex = index / 5;

        // 氷結タイルの作成
        var obj = CreateIceTile(tileId);

        // ポジションをセット
        obj.transform.localPosition = new Vector3(xs[xIndex], ys[yIndex], -1);
        obj.Index = index;
        // リストに追加
        stageEntityList.Add(obj);

        // Ice tiles are created with IsEmpty false, so freezing the last open cell leaves no empty
        // entity in the scene list. That is treated as a stalemate, and the scene's ProcNoMore
        // coroutine is started by name.
        var isStalemate = scene.StageEntityList.Where(n => n.IsEmpty == true).Count() == 0;

        if (isStalemate == true)
        {
            Debug.Log("Stalemate (by Boss Attack)");
            scene.StartCoroutine("ProcNoMore");
        }
    }

    /// <summary>
    /// Adds and removes go through the scene's StageEntityList property rather than the cached
    /// field.
    /// </summary>
    public void AddStageEntity(StageEntity entity)
    {
        scene.StageEntityList.Add(entity);
    }

    public void RemoveStageEntity(StageEntity entity)
    {
        scene.StageEntityList.Remove(entity);
    }

    public StageEntity SelectNormalTile()
    {
        StageEntity selectTile = null;

        // Candidates are open normal tiles; null entries are skipped.
        IList<StageEntity> normalTiles = stageEntityList.Where(e => e != null && e.Kind == StageEntity.Kinds.Tile && e.IsEmpty == true).ToList();
        IList<StageEntity> normalTilesX = Cult.Algorithm.Shuffle(normalTiles);
        // The loop has no break. It returns the last candidate in shuffled order whose index is
        // not also in the background list, or null when no candidate qualifies.
        foreach (var tile in normalTilesX)
        {
            // 背景のタイルじゃないか確認
            if (bgStageEntityList.Any(n => n.Index == tile.Index))
            {
                continue;
            }
            selectTile = tile;
        }

        return selectTile;
    }

    // モグラをセットする
    public void SetMole(bool flg, int index)
    {
        // flg true marks the cell occupied (IsEmpty false) and false frees it. Only the first
        // entity with that index changes, and a missing index is ignored.
        if (stageEntityList.Any(n => n.Index == index))
        {
            var tile = stageEntityList.Where(n => n.Index == index).First();
            tile.IsEmpty = !flg;
        }
    }
}

namespace Cult
{
    /// <summary>
    /// IDs pack the kind into hex digits: the top digit is the family and the next one the variant,
    /// e.g. 0x4100 is conveyor 1 and 0x3200 is treasure 2. The ice test reads the top digit only,
    /// which leaves the next digit for durability.
    /// </summary>
    public static class TileUtility
    {
        /// <summary>
        /// True for 0, for bonus 0x01xx, for any 0x1xxx, 0x2xxx or 0x3xxx ID, and for 0x4000
        /// through 0x49xx and 0x50xx matched by their upper byte.
        /// </summary>
        public static bool IsSpecialTile(int id)
        {
            // 4が1であるかどうか
            return id == 0 || (id & 0xFF00) == 0x0100
            || (id & 0xF000) == 0x1000
            || (id & 0xF000) == 0x2000
            || (id & 0xF000) == 0x3000
            || (id & 0xFF00) == 0x4000
            || (id & 0xFF00) == 0x4100
            || (id & 0xFF00) == 0x4200
            || (id & 0xFF00) == 0x4300
            || (id & 0xFF00) == 0x4400
            || (id & 0xFF00) == 0x4500
            || (id & 0xFF00) == 0x4600
            || (id & 0xFF00) == 0x4700
            || (id & 0xFF00) == 0x4800
            || (id & 0xFF00) == 0x4900
            || (id & 0xFF00) == 0x5000;
        }

        public static bool IsBonus(int id)
        {
            // 4が1であるかどうか
            return (id & 0xFF00) == 0x0100;
        }

        public static bool IsBonusX3(int id)
        {
            // 4が1であるかどうか
            return (id & 0xFF00) == 0x0200;
        }

        public static bool IsIce(int id)
        {
            // 3が1であるかどうか
            return (id & 0xF000) == 0x1000;
        }

        /// <summary>
        /// Covers prison levels 1 to 5, while CreateTileFromId builds tiles only for levels 3 and
        /// 4.
        /// </summary>
        public static bool IsPrison(int id)
        {
            return IsPrisonLV1(id)
            || IsPrisonLV2(id)
            || IsPrisonLV3(id)
            || IsPrisonLV4(id)
            || IsPrisonLV5(id);
        }

        public static bool IsPrisonLV1(int id)
        {
            return (id & 0xFF00) == 0x2100;
        }

        public static bool IsPrisonLV2(int id)
        {
            return (id & 0xFF00) == 0x2200;
        }

        public static bool IsPrisonLV3(int id)
        {
            return (id & 0xFF00) == 0x2300;
        }

        public static bool IsPrisonLV4(int id)
        {
            return (id & 0xFF00) == 0x2400;
        }

        public static bool IsPrisonLV5(int id)
        {
            return (id & 0xFF00) == 0x2500;
        }

        public static bool IsTreasure(int id)
        {
            return IsTreasure1(id) || IsTreasure2(id);
        }

        public static bool IsTreasure1(int id)
        {
            return (id & 0xFF00) == 0x3100;
        }

        public static bool IsTreasure2(int id)
        {
            return (id & 0xFF00) == 0x3200;
        }

        public static bool IsBeltConveyor(int id)
        {
            return IsBeltConveyor0(id) || IsBeltConveyor1(id) || IsBeltConveyor2(id) || IsBeltConveyor3(id);
        }

        public static bool IsBeltConveyor0(int id)
        {
            return (id & 0xFF00) == 0x4000;
        }

        public static bool IsBeltConveyor1(int id)
        {
            return (id & 0xFF00) == 0x4100;
        }

        public static bool IsBeltConveyor2(int id)
        {
            return (id & 0xFF00) == 0x4200;
        }

        public static bool IsBeltConveyor3(int id)
        {
            return (id & 0xFF00) == 0x4300;
        }

        public static bool IsJibakun(int id)
        {
            return (id & 0xFF00) == 0x4400;
        }

        public static bool IsMole(int id)
        {
            return (id & 0xFF00) == 0x4500;
        }

        public static bool IsCrack(int id)
        {
            return (id & 0xFF00) == 0x4600;
        }

        public static bool IsDesert(int id)
        {
            return (id & 0xFF00) == 0x4700;
        }

        public static bool IsFreezer(int id)
        {
            return (id & 0xFF00) == 0x4800;
        }

        public static bool IsFreezer2(int id)
        {
            return (id & 0xFF00) == 0x4900;
        }

        public static bool IsBPIce(int id)
        {
            return (id & 0xFF00) == 0x5000;
        }


        /// <summary>
        /// True for the three BP kinds, both bonus tiles and both treasure tiles; every other kind
        /// returns false.
        /// </summary>
        public static bool IsSelfDestructTarget(StageEntity.Kinds kind)
        {
            if (kind == StageEntity.Kinds.BP || kind == StageEntity.Kinds.HelperBP || kind == StageEntity.Kinds.HybridBP || kind == StageEntity.Kinds.BonusTileX2 || kind == StageEntity.Kinds.BonusTileX3 || kind == StageEntity.Kinds.TreasureTile_1 || kind == StageEntity.Kinds.TreasureTile_2)
            {
                return true;
            }
            return false;
        }
    }
}
