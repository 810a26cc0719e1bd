using System.Collections.Generic;
using System.Linq;

public class MasterData {
	/// <summary>
	/// Both flags start false in the constructor and are never set in this class.
	/// </summary>
	public bool IsSetData;
	public bool IsExamination;

	/// <summary>
	/// Every list and both dictionaries are created empty here, so lookups never hit a null
	/// collection; until data is loaded, the First()-based getters throw on any id.
	/// </summary>
	public MasterData() {
		IsSetData = false;
		IsExamination = false;
		StageList					= new List<DataStage>();
		StageStarList				= new List<DataStageStar>();
		AreaList 					= new List<DataArea>();
		BpList						= new List<DataBp>();
		BpSkillList					= new List<DataBpSkill>();
		BpSetList					= new List<DataBpSet>();
		BpSkillStatusList			= new List<DataBpSkillStatus>();
		BpExpList					= new List<DataBpExp>();
		EnemyList 					= new List<DataEnemy>();
		ItemList 					= new List<DataItem>();
		ShopList 					= new List<DataShop>();
		ShopCrystalList 			= new List<DataShopCrystal>();
		ShopGoldList 				= new List<DataShopGold>();
		StageDropBpList 			= new List<DataStageDropBp>();
		GachaMainList 				= new List<DataGachaMain>();
		GachaPurchaseList 			= new List<DataGachaPurchase>();
		GateList 					= new List<DataGate>();
		UserBaseList 				= new List<DataUserBase>();
		SpBaseList 					= new List<DataSpBase>();
		ReceiveBoxNoticeList		= new List<DataReceiveBoxNotice>();
		LocalGoodsList				= new List<DataLocalGoods>();
		AreaCompleteBonusList		= new List<DataAreaCompleteBonus>();
		UserLevelList				= new List<DataUserLevel>();
		DailyMissionList			= new List<DataDailyMission>();
		DailyMissionBonusList		= new List<DataDailyMissionBonus>();
		ItemCodeList				= new List<DataItemCode>();
		ItemCodeBonusList			= new List<DataItemCodeBonus>();
		AdvertiseList				= new List<DataAdvertise>();
		BingoMissionList			= new List<DataBingoMission>();
		BingoBonusList				= new List<DataBingoBonus>();
		BingoSheetList				= new List<DataBingoSheet>();
		EventList					= new List<DataEvent>();
		EventAreaList				= new List<DataArea>();
		EventAreaCompleteBonusList	= new List<DataAreaCompleteBonus>();
		EventStageList				= new List<DataStage>();
		EventStageStarList			= new List<DataStageStar>();
		EventStageDropBpList		= new List<DataStageDropBp>();
		CampaignBonusList 			= new List<DataCampaignBonus>();
		RegionList					= new List<DataRegion>();
		HardAreaList					= new List<DataArea>();
		HardAreaCompleteBonusList		= new List<DataAreaCompleteBonus>();
		HardStageList					= new List<DataStage>();
		HardStageStarList				= new List<DataStageStar>();
		HardStageDropBpList 			= new List<DataStageDropBp>();

		StageTableDic = new Dictionary<int, int[,]>();
		EnemySetTableDic = new Dictionary<int, EnemySetTable>();

	}
	public float AtkNormalK { get; set; }
	public float AtkHomingK { get; set; }
	public float AtkPierceK { get; set; }
	public float AtkE { get; set; }
	/// <summary>
	/// Fixed at 120 with no setter; MaxStage is read-only for callers.
	/// </summary>
	private int maxStage = 120;
	public int MaxStage { get { return maxStage; } }
	public List<DataStage>					StageList						{ get; private set; } // ステージ一覧取得のキャッシュ
	public List<DataStageStar> 			StageStarList					{ get; private set; } // ステージの星数獲得条件一覧取得のキャッシュ
	public List<DataArea>  				AreaList 						{ get; private set; } // エリア一覧取得のキャッシュ
	public List<DataBpSet>  				BpSetList 						{ get; private set; } // BP構成一覧取得のキャッシュ
	public List<DataBp>					BpList							{ get; private set; } // Bp一覧取得のキャッシュ
	public List<DataBpSkill>				BpSkillList						{ get; private set; } // BpSkill一覧取得のキャッシュ
	public List<DataBpSkillStatus>			BpSkillStatusList				{ get; private set; } // BpSkillStatus一覧取得のキャッシュ
	public List<DataBpExp>					BpExpList						{ get; private set; } // BP経験値一覧取得のキャッシュ
	public List<DataEnemy>  				EnemyList 						{ get; private set; } // 敵ユニット一覧取得のキャッシュ
	public List<DataItem>					ItemList						{ get; private set; } // アイテム一覧取得のキャッシュ
	public List<DataShop>					ShopList						{ get; private set; } // お店一覧取得のキャッシュ
	public List<DataShopCrystal>			ShopCrystalList					{ get; private set; } // クリスタル購入店一覧取得のキャッシュ
	public List<DataShopGold>				ShopGoldList					{ get; private set; } // GOLD購入店一覧取得のキャッシュ
	public List<DataStageDropBp>			StageDropBpList					{ get; private set; } // ステージのドロップBP一覧取得のキャッシュ
	public List<DataGachaMain>				GachaMainList					{ get; private set; } // ガチャ一覧取得のキャッシュ
	public List<DataGachaPurchase>			GachaPurchaseList				{ get; private set; } // 購入可能なガチャ一覧取得のキャッシュ
	public List<DataGate>					GateList						{ get; private set; } // ゲート一覧取得のキャッシュ
	public List<DataUserBase>				UserBaseList					{ get; private set; } // ユーザーBP一覧取得のキャッシュ
	public List<DataSpBase>				SpBaseList						{ get; private set; } // サポートBP一覧取得のキャッシュ
	public List<DataReceiveBoxNotice>		ReceiveBoxNoticeList			{ get; private set; } // 受け取りに関する通知情報一覧取得のキャッシュ
	public List<DataLocalGoods>			LocalGoodsList					{ get; private set; }
	public List<DataAreaCompleteBonus>		AreaCompleteBonusList			{ get; private set; } // エリアクリアボーナス一覧取得のキャッシュ
	public List<DataUserLevel>				UserLevelList					{ get; private set; } // ユーザーレベル一覧取得のキャッシュ
	public List<DataDailyMission>			DailyMissionList				{ get; private set; } // デイリーミッション一覧取得のキャッシュ
	public List<DataDailyMissionBonus>		DailyMissionBonusList			{ get; private set; } // デイリーミッション報酬一覧取得のキャッシュ
	public List<DataItemCode>				ItemCodeList					{ get; private set; }
	public List<DataItemCodeBonus>			ItemCodeBonusList				{ get; private set; }
	public List<DataAdvertise>				AdvertiseList					{ get; private set; }
	public List<DataBingoMission>			BingoMissionList				{ get; private set; }
	public List<DataBingoBonus>			BingoBonusList					{ get; private set; }
	public List<DataBingoSheet>			BingoSheetList					{ get; private set; }
	public List<DataEvent>					EventList 						{ get; private set; } // イベント一覧取得のキャッシュ
	public List<DataArea>  				EventAreaList 					{ get; private set; } // エリア一覧取得のキャッシュ
	public List<DataAreaCompleteBonus>		EventAreaCompleteBonusList		{ get; private set; } // エリアクリアボーナス一覧取得のキャッシュ
	public List<DataStage>					EventStageList					{ get; private set; } // ステージ一覧取得のキャッシュ
	public List<DataStageStar>				EventStageStarList				{ get; private set; } // ステージの星数獲得条件一覧取得のキャッシュ
	public List<DataStageDropBp>			EventStageDropBpList			{ get; private set; } // ステージのドロップBP一覧取得のキャッシュ
	public List<DataCampaignBonus>			CampaignBonusList 				{ get; private set; } // キャンペーン報酬一覧取得のキャッシュ
	public List<DataRegion>				RegionList						{ get; private set; } // 地域一覧取得のキャッシュ
	public List<DataArea>  				HardAreaList 					{ get; private set; } // エリア一覧取得のキャッシュ
	public List<DataAreaCompleteBonus>		HardAreaCompleteBonusList		{ get; private set; } // エリアクリアボーナス一覧取得のキャッシュ
	public List<DataStage>					HardStageList					{ get; private set; } // ステージ一覧取得のキャッシュ
	public List<DataStageStar>				HardStageStarList				{ get; private set; } // ステージの星数獲得条件一覧取得のキャッシュ
	public List<DataStageDropBp>			HardStageDropBpList				{ get; private set; } // ステージのドロップBP一覧取得のキャッシュ

	/// <summary>
	/// Keyed by stage number; the setter lets callers replace the whole dictionary, which also
	/// discards anything added through AddStageTableDic.
	/// </summary>
	public IDictionary<int, int[,]> StageTableDic { get; set; }

	public IDictionary<int, EnemySetTable> EnemySetTableDic { get; set; }

	// ■データ問い合わせ用関数
	// ステージIDからマスタデータを返す
	public DataStage GetDataStage(int stageId) {
		// Searches normal, then event, then hard stages; if an id appears in more than one list,
		// the normal entry wins. First() throws InvalidOperationException when no list has the id.
		var re = StageList.Concat(EventStageList).Concat(HardStageList).Where(n => n.id == stageId).First();
		return re;
	}
	public DataArea GetDataArea(int areaId) {
		// Search order here is normal, hard, then event areas, which differs from GetDataStage; a
		// duplicate area id resolves to the hard entry before the event one.
		var re = AreaList.Concat(HardAreaList).Concat(EventAreaList).Where(n => n.areaId == areaId).First();
		return re;
	}
	// BPセットIDからマスタデータを返す
	public DataBpSet GetDataBpSet(int bpSetId) {
		var re = BpSetList.Where(n => n.bpSetId == bpSetId).First();
		return re;
	}
	// SkillIDからマスタデータを返す
	public DataBpSkill GetDataBpSkill(int skillId) {
		// FirstOrDefault, unlike most lookups here: an unknown skill id yields null instead of
		// throwing, so callers must check for null.
		var re = BpSkillList.Where(n => n.skillId == skillId).FirstOrDefault();
		return re;
	}
	// SkillIDから能力を返す
	public DataBpSkillStatus GetDataBpSkillStatus(int skillId, int level) {
		// The level argument is never used: this returns the first status row for the skill
		// whatever level is asked for. Returns null when the skill has no row.
		var re = BpSkillStatusList.Where(n => n.skillId == skillId).FirstOrDefault();
		return re;
	}
	// 経験値IDからマスタデータを返す
	public DataBpExp GetDataBpExp(int bpExpId) {
		// Lookups that use First() throw InvalidOperationException for an unknown id, and return
		// the first row when an id is duplicated.
		var re = BpExpList.Where(n => n.bpExpId == bpExpId).First();
		return re;
	}
	// 敵ユニットIDからマスタデータを返す
	public DataEnemy GetDataEnemy(int enemyId) {
		var re = EnemyList.Where(n => n.enemyId == enemyId).First();
		return re;
	}
	// アイテムIDからマスタデータを返す
	public DataItem GetDataItem(int itemId) {
		var re = ItemList.Where(n => n.itemId == itemId).First();
		return re;
	}
	// お店IDからマスタデータを返す
	public DataShop GetDataShop(int shopId) {
		var re = ShopList.Where(n => n.shopId == shopId).First();
		return re;
	}
	// 課金アイテムIDからマスタデータを返す
	public DataShop GetDataShopByItemId(int itemId) {
		// Count() walks the whole filtered list before First() walks it again; the result is the
		// first matching shop, or null when the item is not sold.
		var temp = ShopList.Where(n => n.itemId == itemId);
		if (temp.Count() > 0) {
			return temp.First();
		}
		return null;
	}
	// ガチャIDからマスタデータを返す
	public DataGachaPurchase GetDataGachaPurchase(int gachaId) {
		var re = GachaPurchaseList.Where(n => n.gachaId == gachaId).First();
		return re;
	}
	// クリスタル購入店IDからマスタデータを返す
	public DataShopCrystal GetDataShopCrystal(int shopId) {
		var re = ShopCrystalList.Where(n => n.shopId == shopId).First();
		return re;
	}
	// GOLD購入店IDからマスタデータを返す
	public DataShopGold GetDataShopGold(int shopId) {
		var re = ShopGoldList.Where(n => n.shopId == shopId).First();
		return re;
	}
	// ステージIDからマスタデータを返す
	public DataStageDropBp GetDataStageDropBp(int stageId) {
		var re = StageDropBpList.Where(n => n.stageId == stageId).First();
		return re;
	}
	// ゲートIDからマスタデータを返す
	public DataGate GetDataGate(int gateId) {
		var re = GateList.Where(n => n.gateId == gateId).First();
		return re;
	}
	// ユーザーBPレベルからマスタデータを返す
	public DataUserBase GetDataUserBase(int level) {
		var re = UserBaseList.Where(n => n.level == level).First();
		return re;
	}
	// サポートBPレベルからマスタデータを返す
	public DataSpBase GetDataSpBase(int level) {
		var re = SpBaseList.Where(n => n.level == level).First();
		return re;
	}
	// 通知情報からマスタデータを返す
	public DataReceiveBoxNotice GetDataReceiveBoxNotice(int noticeId) {
		var re = ReceiveBoxNoticeList.Where(n => n.noticeId == noticeId).First();
		return re;
	}
	// ローカル商品IDからマスタデータを返す
	public DataLocalGoods GetDataLocalGoods(int localGoodsId) {
		var re = LocalGoodsList.Where(n => n.localGoodsId == localGoodsId).First();
		return re;
	}
	// エリアクリアボーナスIDからマスタデータを返す
	public DataAreaCompleteBonus GetDataAreaCompleteBonus(int areaCompleteBonusId) {
		var re = AreaCompleteBonusList.Where(n => n.areaCompleteBonusId == areaCompleteBonusId).First();
		return re;
	}
	// ユーザーレベルからマスタデータを返す
	public DataUserLevel GetDataUserLevel(int level) {
		var re = UserLevelList.Where(n => n.level == level).First();
		return re;
	}
	// デイリーミッションIDからマスタデータを返す
	public DataDailyMission GetDataDailyMission(int missionId) {
		var re = DailyMissionList.Where(n => n.missionId == missionId).First();
		return re;
	}
	// デイリーミッション報酬IDからマスタデータを返す
	public DataDailyMissionBonus GetDataDailyMissionBonus(int bonusId) {
		var re = DailyMissionBonusList.Where(n => n.bonusId == bonusId).First();
		return re;
	}
	// 受け渡しコードIDからマスタデータを返す
	public DataItemCode GetDataItemCode(int itemCodeId) {
		var re = ItemCodeList.Where(n => n.itemCodeId == itemCodeId).First();
		return re;
	}
	// 受け渡しコード報酬IDからマスタデータを返す
	public DataItemCodeBonus GetDataItemCodeBonus(int bonusId) {
		var re = ItemCodeBonusList.Where(n => n.bonusId == bonusId).First();
		return re;
	}
	// 使用シーンIDから広告マスタデータを返す
	public DataAdvertise GetDataAdvertise(int useSceneId) {
		var re = AdvertiseList.Where(n => n.useSceneId == useSceneId).First();
		return re;
	}
	// ステージIDから《イベント》マスタデータを返す
	public DataStage GetDataEventStage(int stageId) {
		var re = EventStageList.Where(n => n.id == stageId).First();
		return re;
	}
	public DataArea GetDataEventArea(int areaId) {
		var re = EventAreaList.Where(n => n.areaId == areaId).First();
		return re;
	}
	public DataAreaCompleteBonus GetDataEventAreaCompleteBonus(int areaCompleteBonusId) {
		var re = EventAreaCompleteBonusList.Where(n => n.areaCompleteBonusId == areaCompleteBonusId).First();
		return re;
	}
	// ステージIDから《イベント》マスタデータを返す
	public DataStageDropBp GetDataEventStageDropBp(int stageId) {
		var re = EventStageDropBpList.Where(n => n.stageId == stageId).First();
		return re;
	}
	// 期間報酬IDからマスタデータを返す
	public DataCampaignBonus GetDataCampaignBonus(int campaignBonusId) {
		var re = CampaignBonusList.Where(n => n.campaignBonusId == campaignBonusId).First();
		return re;
	}
	// 地域IDからマスタデータを返す
	public DataRegion GetDataRegion(int regionId) {
		var re = RegionList.Where(n => n.regionId == regionId).First();
		return re;
	}
	// ステージIDから《高難度》マスタデータを返す
	public DataStage GetDataHardStage(int stageId) {
		var re = HardStageList.Where(n => n.id == stageId).First();
		return re;
	}
	public DataArea GetDataHardArea(int areaId) {
		var re = HardAreaList.Where(n => n.areaId == areaId).First();
		return re;
	}
	public DataAreaCompleteBonus GetDataHardAreaCompleteBonus(int areaCompleteBonusId) {
		var re = HardAreaCompleteBonusList.Where(n => n.areaCompleteBonusId == areaCompleteBonusId).First();
		return re;
	}
	// ステージIDから《高難度》マスタデータを返す
	public DataStageDropBp GetDataHardStageDropBp(int stageId) {
		var re = HardStageDropBpList.Where(n => n.stageId == stageId).First();
		return re;
	}

	/// <summary>
	/// Indexer assignment: a second call for the same stage number overwrites the earlier table.
	/// </summary>
	public void AddStageTableDic(int stageNumber, int[,] table) {
		StageTableDic[stageNumber] = table;
	}

	public int[,] GetStageTable(int stageNumber) {
		// Throws KeyNotFoundException if no table was added for this stage number.
		return StageTableDic[stageNumber];
	}

	/// <summary>
	/// Unlike AddStageTableDic, the first table added for a stage number is kept and later ones are
	/// silently ignored.
	/// </summary>
	public void AddEnemySetTableDic(int stageNumber, EnemySetTable enemySetTable) {
		if (!EnemySetTableDic.ContainsKey(stageNumber)) {
			EnemySetTableDic.Add(stageNumber, enemySetTable);
		}
	}

	public EnemySetTable GetEnemySetTable(int stageNumber) {
		// Throws KeyNotFoundException when no enemy set was added for the stage number.
		return EnemySetTableDic[stageNumber];
	}
}
