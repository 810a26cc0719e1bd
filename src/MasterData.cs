/*
 * Holds game master data in memory as typed lists of row objects (stages, areas, BPs, enemies,
 * shop, gacha, missions, bingo, events, and hard-mode copies of the stage and area tables), plus
 * per-stage integer grids and enemy set tables keyed by stage number. The constructor creates
 * every list and both dictionaries empty, so a lookup on a fresh instance fails to find a row
 * rather than dereferencing null. Any caller can change the contents of the lists, but only this
 * class can reassign the list properties. The GetData methods scan one or more lists linearly for
 * a matching key; most use First and throw InvalidOperationException when nothing matches, while a
 * few return null instead. The stage-table and enemy-set pairs store and fetch by stage number but
 * treat duplicate keys differently.
 */
using System.Collections.Generic;
using System.Linq;

public class MasterData {
	/// <summary>
	/// Both flags start false in the constructor and have no logic attached here; their meaning is
	/// decided by whatever code reads and sets them.
	/// </summary>
	public bool IsSetData;
	public bool IsExamination;

	/// <summary>
	/// Every collection property is assigned here, so none of the list getters returns null unless
	/// the two dictionaries are later replaced through their public setters.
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
		// The hard-mode and event lists reuse the same row types as the normal lists (DataArea,
		// DataStage and so on); they are kept apart only by which list a row sits in.
		HardAreaList					= new List<DataArea>();
		HardAreaCompleteBonusList		= new List<DataAreaCompleteBonus>();
		HardStageList					= new List<DataStage>();
		HardStageStarList				= new List<DataStageStar>();
		HardStageDropBpList 			= new List<DataStageDropBp>();

		// Grid tables and enemy set tables are keyed by stage number. Both dictionaries are
		// exposed through public setters, unlike the lists, so outside code can swap them out
		// entirely.
		StageTableDic = new Dictionary<int, int[,]>();
		EnemySetTableDic = new Dictionary<int, EnemySetTable>();

	}
	/// <summary>
	/// These four coefficients are not set in the constructor, so they read as 0f until something
	/// assigns them.
	/// </summary>
	public float AtkNormalK { get; set; }
	public float AtkHomingK { get; set; }
	public float AtkPierceK { get; set; }
	public float AtkE { get; set; }
	/// <summary>
	/// The maximum is fixed at 120 and has no setter; it is not derived from the size of StageList.
	/// </summary>
	private int maxStage = 120;
	public int MaxStage { get { return maxStage; } }
	/// <summary>
	/// Private setters stop other code from replacing a list, but Add, Clear and similar calls on
	/// the returned list still change the shared data seen by every lookup below.
	/// </summary>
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
	/// A public setter means this can be replaced with any IDictionary, including null, which would
	/// make AddStageTableDic and GetStageTable throw.
	/// </summary>
	public IDictionary<int, int[,]> StageTableDic { get; set; }

	public IDictionary<int, EnemySetTable> EnemySetTableDic { get; set; }

	// ■データ問い合わせ用関数
	// ステージIDからマスタデータを返す
	public DataStage GetDataStage(int stageId) {
		// Searches normal, then event, then hard stages in that order, and First returns the
		// earliest match. If the same id appears in both StageList and HardStageList, the normal
		// stage wins. An id found in no list throws.
		return StageList.Concat(EventStageList).Concat(HardStageList).Where(n => n.id == stageId).First();
	}
	public DataArea GetDataArea(int areaId) {
		// The search order here is normal, hard, then event, which differs from GetDataStage. A
		// duplicate areaId in HardAreaList and EventAreaList therefore resolves to the hard area.
		return AreaList.Concat(HardAreaList).Concat(EventAreaList).Where(n => n.areaId == areaId).First();
	}
	// BPセットIDからマスタデータを返す
	public DataBpSet GetDataBpSet(int bpSetId) {
		// First throws InvalidOperationException when no row has this bpSetId. The other
		// First-based getters below behave the same way for their own keys.
		return BpSetList.Where(n => n.bpSetId == bpSetId).First();
	}
	// SkillIDからマスタデータを返す
	public DataBpSkill GetDataBpSkill(int skillId) {
		// Unlike most getters here, FirstOrDefault returns null for an unknown skillId, so callers
		// must null-check the result.
		return BpSkillList.Where(n => n.skillId == skillId).FirstOrDefault();
	}
	// SkillIDから能力を返す
	public DataBpSkillStatus GetDataBpSkillStatus(int skillId, int level) {
		// Returns null when the skill has no row for the level.
		return BpSkillStatusList.Where(n => n.skillId == skillId && n.level == level).FirstOrDefault();
	}
	// 経験値IDからマスタデータを返す
	public DataBpExp GetDataBpExp(int bpExpId) {
		return BpExpList.Where(n => n.bpExpId == bpExpId).First();
	}
	// 敵ユニットIDからマスタデータを返す
	public DataEnemy GetDataEnemy(int enemyId) {
		return EnemyList.Where(n => n.enemyId == enemyId).First();
	}
	// アイテムIDからマスタデータを返す
	public DataItem GetDataItem(int itemId) {
		return ItemList.Where(n => n.itemId == itemId).First();
	}
	// お店IDからマスタデータを返す
	public DataShop GetDataShop(int shopId) {
		return ShopList.Where(n => n.shopId == shopId).First();
	}
	// 課金アイテムIDからマスタデータを返す
	public DataShop GetDataShopByItemId(int itemId) {
		// The query is deferred. Count() walks the whole list once and First() walks it again up
		// to the first hit, so a match costs up to two scans.
		var temp = ShopList.Where(n => n.itemId == itemId);
		// When no shop row has this itemId the method returns null instead of throwing. When
		// several rows share the itemId, the one earliest in ShopList is returned.
		if (temp.Count() > 0) {
			return temp.First();
		}
		return null;
	}
	// ガチャIDからマスタデータを返す
	public DataGachaPurchase GetDataGachaPurchase(int gachaId) {
		return GachaPurchaseList.Where(n => n.gachaId == gachaId).First();
	}
	// クリスタル購入店IDからマスタデータを返す
	public DataShopCrystal GetDataShopCrystal(int shopId) {
		return ShopCrystalList.Where(n => n.shopId == shopId).First();
	}
	// GOLD購入店IDからマスタデータを返す
	public DataShopGold GetDataShopGold(int shopId) {
		return ShopGoldList.Where(n => n.shopId == shopId).First();
	}
	// ステージIDからマスタデータを返す
	public DataStageDropBp GetDataStageDropBp(int stageId) {
		return StageDropBpList.Where(n => n.stageId == stageId).First();
	}
	// ゲートIDからマスタデータを返す
	public DataGate GetDataGate(int gateId) {
		return GateList.Where(n => n.gateId == gateId).First();
	}
	// ユーザーBPレベルからマスタデータを返す
	public DataUserBase GetDataUserBase(int level) {
		// Rows are matched by level alone. A level with no row, for example 0 or one past the last
		// defined level, throws.
		return UserBaseList.Where(n => n.level == level).First();
	}
	// サポートBPレベルからマスタデータを返す
	public DataSpBase GetDataSpBase(int level) {
		return SpBaseList.Where(n => n.level == level).First();
	}
	// 通知情報からマスタデータを返す
	public DataReceiveBoxNotice GetDataReceiveBoxNotice(int noticeId) {
		return ReceiveBoxNoticeList.Where(n => n.noticeId == noticeId).First();
	}
	// ローカル商品IDからマスタデータを返す
	public DataLocalGoods GetDataLocalGoods(int localGoodsId) {
		return LocalGoodsList.Where(n => n.localGoodsId == localGoodsId).First();
	}
	// エリアクリアボーナスIDからマスタデータを返す
	public DataAreaCompleteBonus GetDataAreaCompleteBonus(int areaCompleteBonusId) {
		return AreaCompleteBonusList.Where(n => n.areaCompleteBonusId == areaCompleteBonusId).First();
	}
	// ユーザーレベルからマスタデータを返す
	public DataUserLevel GetDataUserLevel(int level) {
		return UserLevelList.Where(n => n.level == level).First();
	}
	// デイリーミッションIDからマスタデータを返す
	public DataDailyMission GetDataDailyMission(int missionId) {
		return DailyMissionList.Where(n => n.missionId == missionId).First();
	}
	// デイリーミッション報酬IDからマスタデータを返す
	public DataDailyMissionBonus GetDataDailyMissionBonus(int bonusId) {
		return DailyMissionBonusList.Where(n => n.bonusId == bonusId).First();
	}
	// 受け渡しコードIDからマスタデータを返す
	public DataItemCode GetDataItemCode(int itemCodeId) {
		return ItemCodeList.Where(n => n.itemCodeId == itemCodeId).First();
	}
	// 受け渡しコード報酬IDからマスタデータを返す
	public DataItemCodeBonus GetDataItemCodeBonus(int bonusId) {
		return ItemCodeBonusList.Where(n => n.bonusId == bonusId).First();
	}
	// 使用シーンIDから広告マスタデータを返す
	public DataAdvertise GetDataAdvertise(int useSceneId) {
		// Looks rows up by usage scene rather than by a row id, so only the first advert row for
		// each scene can ever be returned.
		return AdvertiseList.Where(n => n.useSceneId == useSceneId).First();
	}
	// ステージIDから《イベント》マスタデータを返す
	public DataStage GetDataEventStage(int stageId) {
		// Looks only in EventStageList. An id that exists only in the normal or hard list throws
		// here, even though GetDataStage would find it.
		return EventStageList.Where(n => n.id == stageId).First();
	}
	public DataArea GetDataEventArea(int areaId) {
		return EventAreaList.Where(n => n.areaId == areaId).First();
	}
	public DataAreaCompleteBonus GetDataEventAreaCompleteBonus(int areaCompleteBonusId) {
		return EventAreaCompleteBonusList.Where(n => n.areaCompleteBonusId == areaCompleteBonusId).First();
	}
	// ステージIDから《イベント》マスタデータを返す
	public DataStageDropBp GetDataEventStageDropBp(int stageId) {
		return EventStageDropBpList.Where(n => n.stageId == stageId).First();
	}
	// 期間報酬IDからマスタデータを返す
	public DataCampaignBonus GetDataCampaignBonus(int campaignBonusId) {
		return CampaignBonusList.Where(n => n.campaignBonusId == campaignBonusId).First();
	}
	// 地域IDからマスタデータを返す
	public DataRegion GetDataRegion(int regionId) {
		return RegionList.Where(n => n.regionId == regionId).First();
	}
	// ステージIDから《高難度》マスタデータを返す
	public DataStage GetDataHardStage(int stageId) {
		// Looks only in HardStageList. This is the hard-only counterpart of GetDataEventStage, and
		// a normal or event stage id throws here.
		return HardStageList.Where(n => n.id == stageId).First();
	}
	public DataArea GetDataHardArea(int areaId) {
		return HardAreaList.Where(n => n.areaId == areaId).First();
	}
	public DataAreaCompleteBonus GetDataHardAreaCompleteBonus(int areaCompleteBonusId) {
		return HardAreaCompleteBonusList.Where(n => n.areaCompleteBonusId == areaCompleteBonusId).First();
	}
	// ステージIDから《高難度》マスタデータを返す
	public DataStageDropBp GetDataHardStageDropBp(int stageId) {
		return HardStageDropBpList.Where(n => n.stageId == stageId).First();
	}

	public void AddStageTableDic(int stageNumber, int[,] table) {
		// The indexer assignment overwrites any grid already stored for this stage number, so the
		// last call wins. Example: adding table A for stage 3, then table B for stage 3, leaves B.
		StageTableDic[stageNumber] = table;
	}

	public int[,] GetStageTable(int stageNumber) {
		// The indexer throws KeyNotFoundException when no table was added for this stage number.
		return StageTableDic[stageNumber];
	}

	public void AddEnemySetTableDic(int stageNumber, EnemySetTable enemySetTable) {
		// The first set table stored for a stage number is kept, and later calls with the same
		// number are silently ignored. This is the opposite of AddStageTableDic, where the last
		// call wins.
		if (!EnemySetTableDic.ContainsKey(stageNumber)) {
			EnemySetTableDic.Add(stageNumber, enemySetTable);
		}
	}

	public EnemySetTable GetEnemySetTable(int stageNumber) {
		// Throws KeyNotFoundException for a stage number that was never added. ContainsKey can be
		// checked first when absence is expected.
		return EnemySetTableDic[stageNumber];
	}
}
