/*
 * Drives the stage-result screen after a clear. Awake wires the UI and works out the next stage.
 * SetResult then scores the run, updates the player's stage records, waits for the server clear
 * call, and fills in the labels. PlayStar animates the stars and new-record effects.
 * SequentialPopup walks a counter through the follow-up popups in a fixed order: crystals, daily
 * mission, rating bonus, level up, drops, BP experience, then the assistant or the buttons. Tail
 * and Levelup_Next re-enter that chain. The shared fields carry values between these stages, such
 * as crystal deltas, team snapshots and the popup step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Result window component. Most public score fields are written by SetResult and read by other
/// scene code, for example entity.Result.totalscore in the play log.
/// </summary>
public class ResultInfo : MonoBehaviour, IWindowContainer
{
	/// <summary>
	/// Number of drop slots. Awake sizes dropid to this and fills every slot with -1.
	/// </summary>
	private const int DROP_MAX = 6;

	/// <summary>
	/// Seconds between consecutive star animations in PlayStar.
	/// </summary>
	private const float STAR_INTERVAL = 0.333f;

	/// <summary>
	/// Extra pause added after the last star before the full-star flash starts.
	/// </summary>
	private const float STAR_INTERVAL_STIFF = 0.25f;

	/// <summary>
	/// Gap between the new-record animation and its particle effect.
	/// </summary>
	private const float NEW_RECORD_EFF_DELAY = 0.2f;

	/// <summary>
	/// Base start time of the new-record effect, indexed by the earned star count 0 to 3.
	/// </summary>
	private static float[] newRecordDelay = new float[4] { 0.85f, 1f, 1.15f, 1.65f };

	/// <summary>
	/// Recomputed every frame in Update as stagescore + speedscore + evoscore.
	/// </summary>
	public int totalscore;

	public int bestscore;

	public int stagescore;

	public int speedscore;

	public int speedrank;

	public int evoscore;

	public int evocnt;

	/// <summary>
	/// Per-entity evolution points. Only the first evocnt entries are meaningful after SetResult.
	/// </summary>
	public int[] evounit = new int[25];

	/// <summary>
	/// Position in the stage entity list of each counted entry in evounit.
	/// </summary>
	public int[] evoid = new int[25];

	public int exp;

	public int gold;

	public int levelup;

	public int star;

	public int[] dropid;

	private StageScene entity;

	/// <summary>
	/// Stays -1 unless findNextStage finds a reachable following stage. Any value above zero
	/// enables the Next button.
	/// </summary>
	private int nextStageId = -1;

	private int nextExp;

	private GameObject totalScoreText;

	private UILabel bestscoreText;

	private UILabel expText;

	private UILabel goldText;

	private UILabel stageidText;

	private UILabel stageNameText;

	private UITexture bgTexture;

	private GameObject[] stars;

	private GameObject newRecord;

	private UIButton retryButton;

	private UIButton nextButton;

	private UIButton mapButton;

	private UISprite pin;

	private ResultDropController dropper;

	private bool isNewRecord;

	public GameObject levelupOBJ;

	private UILabel levelupText;

	private UIButton lvlNext;

	private bool isLevelUp;

	private bool isClearStageComplete;

	/// <summary>
	/// Crystal count at Setup. The three-star crystal bonus is measured against it.
	/// </summary>
	private int crstAtStart;

	/// <summary>
	/// Crystal value shown so far. It grows step by step as the tristella and level-up popups add
	/// their bonuses.
	/// </summary>
	private int crstShown;

	/// <summary>
	/// Gold at Setup. SetResult restores it so the reward only appears once Tail adds it.
	/// </summary>
	private int goldAtStart;

	private int lifeAtStart;

	/// <summary>
	/// Step counter for SequentialPopup, reset to 0 by SetResult.
	/// </summary>
	private int popup;

	private bool eventFlag;

	/// <summary>
	/// Team snapshot (leader, sub1, sub2) taken before the clear call. Step 6 compares it with
	/// growns.
	/// </summary>
	private UserBp[] origins;

	/// <summary>
	/// Team data returned by the server clear call. It can hold nulls for empty sub slots.
	/// </summary>
	private UserBp[] growns;

	/// <summary>
	/// True when this clear raised the stage to the maximum star count.
	/// </summary>
	private bool tristella;

	private int crystalTristella;

	private int crystalLevelUp;

	private Window main;

	/// <summary>
	/// Stack id returned by SetEventLayerMask in Show, released again in Hide.
	/// </summary>
	private int eventLayerStackId;

	public bool IsPenalty
	{
		get;
		set;
	}

	public int Crystal
	{
		get
		{
			return crstShown;
		}
		set
		{
			crstShown = value;
		}
	}

	private void Awake()
	{
		Setup();
		dropid = new int[DROP_MAX];
		for (int i = 0; i < DROP_MAX; i++)
		{
			dropid[i] = -1;
		}
		// The Scene object's StageScene is used for coroutines, state changes and play logging
		// throughout this class.
		entity = GameObject.Find("Scene").GetComponent<StageScene>();
		main = new Window(this, base.transform.Find("Main"));
		Transform upper = main.Transform.FindChild("Upper");
		totalScoreText = upper.FindChild("TotalScore").gameObject;
		bestscoreText = upper.FindChild("Label_BestScore").GetComponent<UILabel>();
		expText = upper.FindChild("Label_Exp").GetComponent<UILabel>();
		goldText = upper.FindChild("Label_Gold").GetComponent<UILabel>();
		stageidText = upper.FindChild("PIN").FindChild("Label_Number").GetComponent<UILabel>();
		stageNameText = upper.FindChild("Label_StageName").GetComponent<UILabel>();
		bgTexture = upper.FindChild("Texture_StageView").GetComponent<UITexture>();
		pin = upper.FindChild("PIN/Sprite_Base").GetComponent<UISprite>();
		newRecord = upper.FindChild("Sprite2D_NewRecord").gameObject;
		dropper = upper.FindChild("Acquisition").GetComponent<ResultDropController>();
		retryButton = upper.FindChild("Button_Retry").FindChild("Foreground").GetComponent<UIButton>();
		nextButton = upper.FindChild("Button_Next").FindChild("Foreground").GetComponent<UIButton>();
		mapButton = upper.FindChild("Button_Map").FindChild("Foreground").GetComponent<UIButton>();
		retryButton.onClick.Add(new EventDelegate(this, "OnRetryButtonClick"));
		nextButton.onClick.Add(new EventDelegate(this, "OnNextButtonClick"));
		mapButton.onClick.Add(new EventDelegate(this, "OnMapButtonClick"));
		// Star objects are found by child names "1", "2", … under Stars, one per possible star.
		stars = new GameObject[UniversalConstants.MAX_STAGE_STAR];
		Transform starsRoot = upper.FindChild("Stars");
		for (int j = 0; j < UniversalConstants.MAX_STAGE_STAR; j++)
		{
			stars[j] = starsRoot.FindChild((j + 1).ToString()).gameObject;
		}
		// Buttons start disabled. Only step 7 of SequentialPopup enables them.
		EnableButtons(false);
		levelupOBJ = base.transform.FindChild("LEVELUP_lev").gameObject;
		levelupText = levelupOBJ.transform.FindChild("UI/Sprite_Note/Label_Level").GetComponent<UILabel>();
		lvlNext = levelupOBJ.transform.FindChild("UI/Button_Next/Trigger").GetComponent<UIButton>();
		lvlNext.onClick.Add(new EventDelegate(this, "Levelup_Next"));
		// In event mode the expiry label in the lower panel is hidden.
		eventFlag = Common.instance.getShared<bool>("EventFlag", false);
		if (eventFlag)
		{
			Transform expireLabel = main.Transform.Find("Lower/Label_Expire");
			if (expireLabel != null)
			{
				expireLabel.gameObject.SetActive(false);
			}
		}
		// The lower panel is shown only once TutorialId reaches 7.
		main.Transform.Find("Lower").gameObject.SetActive(Common.userData.TutorialId >= 7);
		IsPenalty = false;
		origins = new UserBp[3];
		growns = new UserBp[3];
		tristella = false;
		crystalTristella = 0;
		crystalLevelUp = 0;
		// The next stage is worked out now, so EnableButtons can gate the Next button on it.
		findNextStage();
	}

	private void Update()
	{
		totalscore = stagescore + speedscore + evoscore;
	}

	public void Show()
	{
		eventLayerStackId = GuiCameraLayerMaskManager.SetEventLayerMask(main.GameObject);
		main.Show();
	}

	public void Hide()
	{
		main.SilentHide();
		GuiCameraLayerMaskManager.DrawOut(eventLayerStackId);
	}

	/// <summary>
	/// Clears all run counters and snapshots the player's crystal, gold and life. Crystal is copied
	/// twice, to the start baseline and to the shown value.
	/// </summary>
	public void Setup()
	{
		totalscore = 0;
		stagescore = 0;
		speedscore = 0;
		speedrank = 0;
		evoscore = 0;
		evocnt = 0;
		for (int i = 0; i < 25; i++)
		{
			evounit[i] = 0;
		}
		for (int j = 0; j < 25; j++)
		{
			evoid[j] = 0;
		}
		exp = 0;
		gold = 0;
		levelup = 0;
		star = 0;
		if (levelupOBJ)
		{
			levelupOBJ.SetActive(false);
		}
		crstAtStart = Common.userData.Crystal;
		crstShown = Common.userData.Crystal;
		goldAtStart = Common.userData.Gold;
		lifeAtStart = Common.userData.Life;
		origins = new UserBp[3];
		growns = new UserBp[3];
		tristella = false;
		crystalTristella = 0;
		crystalLevelUp = 0;
	}

	/// <summary>
	/// Coroutine that scores the finished stage and records the result. Normal, hard and event
	/// lists are merged so one id lookup covers all three. It yields while the clear request, bingo
	/// update, daily mission and rating bonus run, then draws the score and logs the play. The star
	/// thresholds ss and the area for this stage are expected to exist.
	/// </summary>
	public IEnumerator SetResult(IList<StageEntity> stageEntityList, int currentStage, int turn, int turnMax, int enemyCount, DropItemInfo[] dropItemInfo)
	{
		List<DataStage> dslist = new List<DataStage>();
		dslist.AddRange(Common.masterData.StageList);
		dslist.AddRange(Common.masterData.HardStageList);
		dslist.AddRange(Common.masterData.EventStageList);
		DataStage dataStage = dslist.Find((DataStage s) => s.id == currentStage);
		List<DataStageStar> dsslist = new List<DataStageStar>();
		dsslist.AddRange(Common.masterData.StageStarList);
		dsslist.AddRange(Common.masterData.HardStageStarList);
		dsslist.AddRange(Common.masterData.EventStageStarList);
		DataStageStar ss = dsslist.Find((DataStageStar s) => s.stageId == currentStage);
		List<UserStage> uslist = new List<UserStage>();
		uslist.AddRange(Common.userData.UserStageList);
		uslist.AddRange(Common.userData.UserHardStageList);
		uslist.AddRange(Common.userData.UserEventStageList);
		UserStage us = uslist.Find((UserStage s) => s.stageId == currentStage);
		// First clear of this stage: a record is created in the matching user list. Ids below
		// 10000 are normal stages with regionId equal to the default region ID. Higher ids are
		// hard stages whose regionId is offset by 1000. Event stages get no region.
		if (us == null)
		{
			us = new UserStage();
			us.stageId = currentStage;
			if (eventFlag)
			{
				Common.userData.UserEventStageList.Add(us);
			}
			else if (currentStage < 10000)
			{
				Common.userData.UserStageList.Add(us);
				us.regionId = RegionInfo.Default.ID;
			}
			else
			{
				Common.userData.UserHardStageList.Add(us);
				us.regionId = RegionInfo.Default.ID + 1000;
			}
		}
		else if (!eventFlag)
		{
			// Existing normal or hard records have their regionId brought into line with the same
			// rule.
			if (us.stageId >= 10000 && us.regionId != RegionInfo.Default.ID + 1000)
			{
				us.regionId = RegionInfo.Default.ID + 1000;
			}
			else if (us.stageId < 10000 && us.regionId != RegionInfo.Default.ID)
			{
				us.regionId = RegionInfo.Default.ID;
			}
		}
		popup = 0;
		// 600 points per unused turn, floored at 0. For example, turnMax 20 with turn 15 gives
		// (20-15)*600 = 3000. If turn exceeds turnMax, the score is 0.
		speedscore = (turnMax - turn) * 600;
		if (speedscore < 0)
		{
			speedscore = 0;
		}
		float evoscore = 0f;
		int seid = 0;
		evocnt = 0;
		// Each entity's level indexes StageConfig.EvolutionInfo. Helper BPs count two levels
		// higher, capped at 7, so Lv 6 becomes 7, not 8. Only entities whose own Lv is at least 1
		// are kept. For the others the slot is written but evocnt does not advance, so the next
		// entity overwrites it.
		foreach (StageEntity se in stageEntityList)
		{
			int adjLv = se.Lv;
			if (se.Kind == StageEntity.Kinds.HelperBP)
			{
				adjLv += 2;
				if (adjLv > 7)
				{
					adjLv = 7;
				}
			}
			evounit[evocnt] = StageConfig.EvolutionInfo[adjLv][0];
			if (se.Lv >= 1)
			{
				evoscore += (float)evounit[evocnt];
				evoid[evocnt] = seid;
				evocnt++;
			}
			seid++;
		}
		// This writes the field. The local float of the same name holds the sum for this run.
		this.evoscore += (int)evoscore;
		exp += dataStage.exp;
		totalscore = stagescore + speedscore + this.evoscore;
		// A set penalty bumps the total by one point and is then cleared.
		if (IsPenalty)
		{
			totalscore++;
			IsPenalty = false;
		}
		StageBingo.Instance.UpdateMission(StageBingo.MissionType.SCORE, this.evoscore, 2);
		StageBingo.Instance.UpdateMission(StageBingo.MissionType.SCORE, speedscore, 3);
		if (BPSkill.HasSkill(BPSkill.Kinds.IncreaseExp))
		{
			// The skill parameter is a percentage. With p = 10, 200 exp becomes (int)(200 * 1.1) =
			// 220.
			int p = BPSkill.GetTotalParam(BPSkill.Kinds.IncreaseExp);
			exp = (int)((float)exp * (1f + (float)p / 100f));
		}
		string textureName = "Sprites/Stage/BG/cult_BG" + dataStage.bgId;
		Texture tex = Resources.Load<Texture>(textureName);
		bgTexture.mainTexture = tex;
		star = 0;
		isLevelUp = false;
		Debug.Log("currentStage : " + currentStage);
		if (us != null)
		{
			if (!us.isClear)
			{
				us.isClear = true;
			}
			if (us.clearCount < 999999)
			{
				us.clearCount++;
			}
			if (!eventFlag && currentStage > Common.userData.LatestStage)
			{
				Common.userData.LatestStage = currentStage;
			}
			else if (eventFlag && currentStage > Common.userData.LatestEventStage)
			{
				Common.userData.LatestEventStage = currentStage;
			}
			bool ratingComplete = false;
			RatingBonusComplete rbc = null;
			// Thresholds are exclusive. With star1/2/3 = 1000/2000/3000, a score of 2500 gives 2
			// stars and exactly 3000 also gives 2.
			star = (int)((totalscore <= ss.star3) ? ((totalscore <= ss.star2) ? ((totalscore <= ss.star1) ? 0 : 1) : 2) : 3);
			// Only an improvement counts. The gained difference is added to the area's star count.
			// Reaching the area's num arms the rating bonus, which is completed later in this
			// coroutine.
			if (star > us.star)
			{
				tristella = (star == UniversalConstants.MAX_STAGE_STAR);
				int delta = star - us.star;
				us.star = star;
				List<UserArea> ualist = new List<UserArea>();
				ualist.AddRange(Common.userData.UserAreaList);
				ualist.AddRange(Common.userData.UserHardAreaList);
				ualist.AddRange(Common.userData.UserEventAreaList);
				UserArea ua = ualist.Find((UserArea n) => n.areaId == dataStage.areaId);
				ua.count += delta;
				if (ua.count >= ua.num)
				{
					ratingComplete = true;
					rbc = RatingBonusComplete.Inst();
					if (rbc != null)
					{
						rbc.Setup(ua.areaId);
					}
				}
			}
			// The stored best only changes on a strictly higher score. The new-record sprite is
			// disabled here and enabled by PlayStar's animation.
			isNewRecord = (totalscore > us.score);
			newRecord.GetComponent<UIWidget>().enabled = false;
			if (isNewRecord)
			{
				us.score = totalscore;
			}
			bestscore = us.score;
			isClearStageComplete = false;
			global::UnityEngine.Debug.Log(totalscore);
			// The team is cloned before the server call, so step 6 of SequentialPopup can compare
			// experience before and after.
			origins = new UserBp[3]
			{
				UserBp.Leader.Clone(),
				(UserBp.Sub1 == null) ? null : UserBp.Sub1.Clone(),
				(UserBp.Sub2 == null) ? null : UserBp.Sub2.Clone()
			};
			// The clear request runs on the scene's coroutine. Polling isClearStageComplete blocks
			// here until SendClearStage ends without a retry or MyPage choice.
			entity.StartCoroutine(SendClearStage(currentStage, totalscore, gold));
			while (!isClearStageComplete)
			{
				yield return 0;
			}
			// us.getGold is added after the server call.
			gold += us.getGold;
			string bingoSendText = StageBingo.Instance.Format();
			int bingoConnectId = Common.instance.gameAPI.UpdateUserBingoMission(bingoSendText, eventFlag, currentStage);
			while (Common.instance.gameAPI.IsLoading)
			{
				yield return 0;
			}
			Common.instance.gameAPI.PopResultCode(bingoConnectId);
			isLevelUp = us.isLevelUp;
			if (isLevelUp)
			{
				levelup = Common.userData.Level;
				levelupText.text = levelup.ToString(string.Empty);
			}
			if (TimeZone.IsValidTill(Common.userData.UserDailyMission.limitAt) && Common.userData.TutorialId >= 7)
			{
				switch (entity.DailyMissionType)
				{
				case 3:
					entity.DailyMissionValue = totalscore;
					break;
				}
				// Daily mission type 3 tracks score, so it receives the total before the updater
				// steps and the progress label is refreshed without advancing the popup chain.
				UIRoot root = NGUITools.FindInParents<UIRoot>(base.gameObject);
				yield return root.StartCoroutine(DailyMissionUpdater.Inst.Step(entity.DailyMissionValue));
				UpdateDailyMissionText((Common.userData.TutorialId < 7) ? string.Empty : Common.userData.UserDailyMission.GetProgress(), false);
			}
			if (ratingComplete && rbc != null)
			{
				rbc.Complete();
				while (rbc.Busy)
				{
					yield return 0;
				}
			}
			// The wallet is reset to its starting gold so the status bar does not show the reward
			// yet. Tail adds gold later.
			Common.userData.Gold = goldAtStart;
		}
		Transform tst = totalScoreText.transform;
		// Splits the score into decimal digits, least significant first, for up to 7 sprites.
		// 12345 gives 5,4,3,2,1 with index 5. Sprite 0 is the rightmost digit and sprites from
		// index upward are hidden.
		int[] scoreInDigit = new int[7];
		int t_score = totalscore;
		int index = 0;
		while (t_score > 0)
		{
			scoreInDigit[index] = t_score % 10;
			t_score /= 10;
			index++;
		}
		UISprite[] digits = new UISprite[7];
		for (int i = 0; i < 7; i++)
		{
			digits[i] = tst.FindChild(i.ToString()).GetComponent<UISprite>();
		}
		UISprite comma = tst.FindChild("s1").GetComponent<UISprite>();
		UISprite comma2 = tst.FindChild("s2").GetComponent<UISprite>();
		for (int j = 0; j < index; j++)
		{
			digits[j].spriteName = "cult_ScoreNumber_" + scoreInDigit[j];
			digits[j].gameObject.SetActive(true);
		}
		for (int k = index; k < 7; k++)
		{
			digits[k].gameObject.SetActive(false);
		}
		// s1 appears for four or more digits and s2 for seven.
		comma2.gameObject.SetActive(totalscore > 999999);
		comma.gameObject.SetActive(totalscore > 999);
		// The group is centred by taking the left edge of the highest shown digit and the right
		// edge of digit 0, then shifting the parent by minus their midpoint.
		float leftEnd = digits[index - 1].transform.localPosition.x + digits[index - 1].drawingDimensions.x;
		float rightEnd = digits[0].transform.localPosition.x + digits[0].drawingDimensions.z;
		float center = (leftEnd + rightEnd) / 2f;
		tst.localPosition = new Vector3(0f - center, 0f, 0f);
		bestscoreText.text = bestscore.ToString("#,##0");
		expText.text = exp.ToString(string.Empty);
		goldText.text = gold.ToString(string.Empty);
		// The stage number shown is the map index within the region, or within the event in event
		// mode.
		stageidText.text = ((!eventFlag) ? RegionInfo.Default.StageIdToMapIdx(Common.gameConfig.StageId).ToString() : EventInfo.GetDefaultEventInfo().StageIdToMapIdx(Common.gameConfig.StageId).ToString());
		stageNameText.text = Common.gameConfig.StageName;
		pin.color = UniversalConstants.StageClearGoalColor[dataStage.goal];
		for (int l = 0; l < 3; l++)
		{
			stars[l].SetActive(l < star);
		}
		StatusControllerNGUI status = entity.statusL1.transform.parent.GetComponent<StatusControllerNGUI>();
		status.UpdateExp();
		dropper.Setup();
		// If the player's entry in the friend ranking improves, it gets the BP set flagged in use
		// and the new score, then is reinserted. The list is kept in descending score order.
		IList<UserStage> list = Common.userData.FriendStageList;
		if (list.Count > 0)
		{
			UserStage us2 = ((List<UserStage>)list).Find((UserStage s) => s.userId == int.Parse(Common.userData.UserID, NumberStyles.AllowThousands));
			if (us2.score < totalscore)
			{
				us2.bpSetId = ((List<UserBp>)Common.userData.UserBpList).Find((UserBp s) => s.useFlag == 1).bpSetId;
				us2.score = totalscore;
				list.Remove(us2);
				// Binary search for the insert position between x and y. Worked case: remaining
				// scores 900, 500, 300, 100 and total 400. mid 1 (500 > 400) moves x to 1. mid 2
				// (300 ≤ 400) moves y to 2. Then mid equals x, so the entry goes in at 2, between
				// 500 and 300.
				int insertAt = -1;
				int x = 0;
				int y = list.Count - 1;
				while (x < y)
				{
					int vX = list[x].score;
					int vY = list[y].score;
					if (totalscore > vX)
					{
						insertAt = x;
						break;
					}
					if (totalscore < vY)
					{
						insertAt = y + 1;
						break;
					}
					int mid = (x + y) / 2;
					if (mid == x)
					{
						insertAt = y;
						break;
					}
					int vMid = list[mid].score;
					if (vMid > totalscore)
					{
						x = mid;
					}
					else if (vMid <= totalscore)
					{
						y = mid;
					}
				}
				// With fewer than two entries left the loop never runs. An empty list inserts at
				// 0. A single entry inserts after it only when the new score is lower.
				if (insertAt < 0)
				{
					int pos;
					if (list.Count == 1 && totalscore < list[0].score)
					{
						pos = 1;
					}
					else
					{
						pos = 0;
					}
					insertAt = pos;
				}
				if (insertAt >= list.Count)
				{
					list.Add(us2);
				}
				else
				{
					list.Insert(insertAt, us2);
				}
			}
		}
		main.Transform.Find("Lower").GetComponent<StageRank>().SetupNC(currentStage);
		// One bonus log line per dropped BP, then one each for gold, exp and stars, and finally
		// the clear entry in the play history.
		for (int n = 0; n < Common.userData.UserStageDropBpList.Count(); n++)
		{
			UserStageDropBp usdp = Common.userData.UserStageDropBpList[n];
			GamePlayLog.WriteHistoryPlayBonus(Common.gameConfig.StageId, GamePlayLog.BonusType.Bp, usdp.bpSetId, 1);
		}
		GamePlayLog.WriteHistoryPlayBonus(Common.gameConfig.StageId, GamePlayLog.BonusType.Gold, -1, gold);
		GamePlayLog.WriteHistoryPlayBonus(Common.gameConfig.StageId, GamePlayLog.BonusType.Exp, -1, exp);
		GamePlayLog.WriteHistoryPlayBonus(Common.gameConfig.StageId, GamePlayLog.BonusType.Star, -1, star);
		GamePlayLog.WriteHistoryPlay(entity.CurrentStage, GamePlayLog.PlayStatus.Clear, entity.TurnMax, entity.EnemyTotalCount - entity.EnemyLeftCount, entity.EnemyLeftCount, entity.Result.totalscore, Common.userData.currentBpSetId, Common.userData.UserHelp.bpSetId, entity.StageClearCondition.Value, entity.StageEntityList);
		yield return 0;
	}

	/// <summary>
	/// Sends the clear to the server. The callbacks store the updated team and the crystal bonuses.
	/// On failure an error dialog offers Yes/No: Yes resends, No asks whether to leave for MyPage.
	/// isClearStageComplete is set only when the call ends with no button chosen, which releases
	/// SetResult.
	/// </summary>
	public IEnumerator SendClearStage(int stage_id_, int score_, int gold_)
	{
		int clearStageConnectID = Common.instance.gameAPI.ClearStage(stage_id_, score_, gold_, delegate(UserBp[] fetched)
		{
			growns = fetched;
		}, delegate(int[] crystals)
		{
			// crystals[0] is the crystal count after the three-star bonus and crystals[1] the count
			// after the level-up bonus. Each popup adds only its own difference to crstShown.
			crystalTristella = crystals[0] - crstAtStart;
			crystalLevelUp = crystals[1] - crystals[0];
		});
		NetManager.Instance.SetErrorDialogType(clearStageConnectID, ErrorDialogBox.Type.YesNo);
		NetManager.Instance.AddResultCodeConvertInfo(clearStageConnectID, GameAPIResult.ResultCode.UNKNOWN, GameAPIResult.ResultCode.STAGE_CLEAR_ORIGINAL_ERROR_MESSAGE);
		NetManager.Instance.AddResultCodeConvertInfo(clearStageConnectID, GameAPIResult.ResultCode.TIME_OUT, GameAPIResult.ResultCode.STAGE_CLEAR_ORIGINAL_ERROR_MESSAGE);
		while (Common.instance.gameAPI.IsLoading)
		{
			yield return 0;
		}
		ErrorDialogBox.Select selectButton = ErrorDialogBox.Select.None;
		GameAPIResult.ResultCode resultCode = Common.instance.gameAPI.PopResultCode(clearStageConnectID, out selectButton);
		// Each retry starts a fresh coroutine and this one ends. Only the last call in the chain
		// sets the completion flag.
		if (selectButton == ErrorDialogBox.Select.ButtonYes)
		{
			entity.StartCoroutine(SendClearStage(stage_id_, score_, gold_));
		}
		else if (selectButton == ErrorDialogBox.Select.ButtonNo)
		{
			entity.StartCoroutine(ConfirmGotoMyPage(stage_id_, score_, gold_));
		}
		else
		{
			isClearStageComplete = true;
		}
	}

	/// <summary>
	/// Second-level confirmation after a failed clear. Yes abandons the result and loads MyPage. No
	/// goes back to resending the clear.
	/// </summary>
	public IEnumerator ConfirmGotoMyPage(int stage_id_, int score_, int gold_)
	{
		ErrorDialogBox confirmDialog = new ErrorDialogBox();
		confirmDialog.Open(GameAPIResult.ResultCode.STAGE_CLEAR_ERROR_CONFIRM_GO_TO_MY_PAGE, ErrorDialogBox.Type.YesNo);
		while (!confirmDialog.IsClose)
		{
			yield return 0;
		}
		if (confirmDialog.SelectResult == ErrorDialogBox.Select.ButtonYes)
		{
			GuiCameraLayerMaskManager.Dump();
			Common.instance.sceneChanger.start("MyPage", true);
		}
		else if (confirmDialog.SelectResult == ErrorDialogBox.Select.ButtonNo)
		{
			entity.StartCoroutine(SendClearStage(stage_id_, score_, gold_));
		}
	}

	/// <summary>
	/// Drop items are hidden when a layer is set or when another window is next on the layer stack.
	/// </summary>
	private void OnEventLayerChange(bool set)
	{
		HideDropItems(set || GuiCameraLayerMaskManager.Next != main.GameObject);
	}

	public void EnableButtons(bool isEnabled)
	{
		// Retry and Map also need the tutorial to be finished (TutorialId at least 7). Next needs
		// a known next stage.
		bool enable = isEnabled && Common.userData.TutorialId >= 7;
		retryButton.isEnabled = enable;
		mapButton.isEnabled = enable;
		nextButton.isEnabled = (isEnabled && nextStageId > 0);
	}

	public void OnRetryButtonClick()
	{
		// With no regular or extra life left, the heart purchase UI opens instead of retrying.
		// Each close or OK button gets ComeBackResult, which hides that overlay again. A retry
		// only runs when a life is available.
		if (Common.userData.ExtraLife <= 0 && Common.userData.Life <= 0)
		{
			GameObject statusNGUI = GameObject.Find("SCN_StatusNGUI");
			entity.statusL2.SetActive(true);
			statusNGUI.GetComponent<StatusControllerNGUI>().ProbeHeart();
			Transform statusRoot = statusNGUI.transform;
			UIButton heartSuccessOk = statusRoot.FindChild("PurchasePanel/HeartSuccess/Button_OK").GetComponent<UIButton>();
			heartSuccessOk.onClick.Add(new EventDelegate(ComeBackResult));
			UIButton begPostedOk = statusRoot.FindChild("PurchasePanel/HeartBegPosted/Button_OK").GetComponent<UIButton>();
			begPostedOk.onClick.Add(new EventDelegate(ComeBackResult));
			UIButton begClose = statusRoot.FindChild("PurchasePanel/HeartBeg/Button_Close").GetComponent<UIButton>();
			begClose.onClick.Add(new EventDelegate(ComeBackResult));
			UIButton confirmClose = statusRoot.FindChild("PurchasePanel/HeartConfirm/Button_Close").GetComponent<UIButton>();
			confirmClose.onClick.Add(new EventDelegate(ComeBackResult));
			UIButton tickerClose = statusRoot.FindChild("PurchasePanel/HeartTicker/Button_Close").GetComponent<UIButton>();
			tickerClose.onClick.Add(new EventDelegate(ComeBackResult));
		}
		else
		{
			CoRetry();
		}
	}

	public void ComeBackResult()
	{
		entity.statusL2.SetActive(false);
	}

	/// <summary>
	/// Logs the retry, stops and destroys any floating score popups, then reopens the current
	/// stage. On success it loads the Game scene. An event release error sends the player to
	/// StageSelect.
	/// </summary>
	private void CoRetry()
	{
		GamePlayLog.WriteHistoryPlay(entity.CurrentStage, GamePlayLog.PlayStatus.Retry, entity.TurnMax, entity.EnemyTotalCount - entity.EnemyLeftCount, entity.EnemyLeftCount, entity.Result.totalscore, Common.userData.currentBpSetId, Common.userData.UserHelp.bpSetId, entity.StageClearCondition.Value, entity.StageEntityList);
		ScorePopup[] scorePopups = UnityEngine.Object.FindObjectsOfType<ScorePopup>();
		foreach (ScorePopup scorePopup in scorePopups)
		{
			iTween.Stop(scorePopup.gameObject);
			ObjectPool.Destroy(scorePopup.gameObject);
		}
		StartStage.Open(entity.CurrentStage, delegate(bool eventFlag)
		{
			Common.instance.sceneChanger.start("Game", true);
		}, delegate(GameAPIResult.ResultCode rc)
		{
			if (rc == GameAPIResult.ResultCode.EVENT_RELEASE_STATE_ERROR)
			{
				GuiCameraLayerMaskManager.Dump();
				Common.instance.sceneChanger.start("StageSelect", true);
			}
		});
	}

	public void OnNextButtonClick()
	{
		// While the tutorial runs, Next starts stage CurrentStage + 1 directly, sets a tutorial id
		// from a fixed table and the stage name, clears the item selection, and loads the Game
		// scene. Otherwise it goes back to the map with auto-advance.
		if (Common.userData.TutorialId < 7)
		{
			int nextStageID = entity.CurrentStage + 1;
			StartStage.Open(nextStageID, delegate
			{
				Common.userData.TutorialId = new int[3] { 0, 2, 4 }[nextStageId];
				DataStage ds = Common.masterData.GetDataStage(nextStageID);
				Common.gameConfig.StageName = ds.name;
				Common.instance.setShared("ItemInUse", new int[0]);
				GuiCameraLayerMaskManager.Dump();
				Common.instance.sceneChanger.start("Game", true);
			}, null);
		}
		else
		{
			returnToMap(true);
		}
	}

	public void OnMapButtonClick()
	{
		returnToMap(false);
	}

	/// <summary>
	/// With autoNext and a known next stage, the id is stored under "AutoNextStage". The stage FSM
	/// idles, layers are cleared, and the scene goes to StageSelect, or back through the event
	/// tunnel after the event flag is removed.
	/// </summary>
	private void returnToMap(bool autoNext)
	{
		if (autoNext && nextStageId > 0)
		{
			Common.instance.setShared("AutoNextStage", nextStageId);
		}
		entity.FSM.ChangeState(Singleton.Instance<StageScene_Idle>());
		GuiCameraLayerMaskManager.Dump();
		Common.instance.setShared("TransferFrom", "Game");
		bool eventFlag = Common.instance.getShared<bool>("EventFlag", false);
		if (eventFlag)
		{
			Common.instance.removeShared("EventFlag");
			EventStageTunnel.TryGoBackToEventStage(base.gameObject);
		}
		else
		{
			if (Common.userData.TutorialId < 7)
			{
				RegionInfo.Get("Chubu");
			}
			Common.instance.sceneChanger.start("StageSelect", true);
		}
	}

	public void HideDropItems(bool hide)
	{
		// The dropper stays visible whenever there are dropped BPs, whatever the hide flag says.
		dropper.gameObject.SetActive(!hide || Common.userData.UserStageDropBpList.Count > 0);
	}

	private IEnumerator SetActiveAfterDelay(GameObject go, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		go.SetActive(true);
	}

	/// <summary>
	/// Advances the result sequence by one step per call. A step that shows something returns and
	/// waits for a later call; Tail, Levelup_Next and UpdateDailyMissionText each make one. A step
	/// with nothing to show moves on in the same call, either by incrementing popup and falling
	/// through or by calling itself. Order: 1 three-star crystals, 2 daily mission, 3 rating bonus,
	/// 4 level up, 5 tutorial and drops, 6 BP experience, 7 assistant or button enable.
	/// </summary>
	public void SequentialPopup()
	{
		popup++;
		if (popup == 1)
		{
			if (tristella)
			{
				crstShown += crystalTristella;
				TristellaCrystal.Open(crstShown);
				return;
			}
			popup++;
		}
		// When the daily mission is not complete, the progress text is written and
		// UpdateDailyMissionText immediately advances to step 3.
		if (popup == 2)
		{
			if (DailyMissionUpdater.Inst.Rippen)
			{
				DailyMissionComplete.Open();
			}
			else
			{
				UpdateDailyMissionText(Common.userData.UserDailyMission.GetProgress());
			}
			return;
		}
		if (popup == 3)
		{
			RatingBonusComplete rbc = UnityEngine.Object.FindObjectOfType<RatingBonusComplete>();
			if (rbc != null)
			{
				rbc.Popup();
				return;
			}
			popup++;
		}
		if (popup == 4)
		{
			// With no level gained, a recursive call moves straight on to step 5.
			if (levelup <= 0)
			{
				SequentialPopup();
				return;
			}
			// The level-up overlay takes the event layer and the fall-through input. Its parts
			// zoom or slide in at staggered delays (0, 0.2, 0.2, 0.5 s). The Next button appears
			// after 1.5 s and the particles after 0.6 s.
			levelupOBJ.SetActive(true);
			entity.statusL2.SetActive(true);
			entity.phase = StageScene.Phase.GameLevelup;
			GuiCameraLayerMaskManager.SetEventLayerMask(levelupOBJ, GuiCameraLayerMaskManager.Mask.None);
			UICamera.fallThrough = lvlNext.gameObject;
			SoundManager.Instance.PlayVoice(52, 1);
			SoundManager.Instance.PlaySE(8, false, 1);
			object[][] tweenParts = new object[4][]
			{
				new object[3] { "UI/Sprite_LevelUp", 0f, "UITweens/playerlevelup_zoom" },
				new object[3] { "UI/Sprite_Note", 0.2f, "UITweens/playerlevelup_zoom" },
				new object[3] { "UI/Sprite_Note/Label_Level", 0.2f, "UITweens/playerlevelup_zoom" },
				new object[3] { "UI/Sprite_Bonus", 0.5f, "UITweens/playerlevelup_slide" }
			};
			foreach (object[] tweenPart in tweenParts)
			{
				GameObject tweenObject = levelupOBJ.transform.FindChild((string)tweenPart[0]).gameObject;
				tweenObject.GetComponent<UIWidget>().enabled = false;
				Performer.AddInstantly(tweenObject, (string)tweenPart[2], Performer.Type.UITween, (float)tweenPart[1], -1f, 0f, 0f);
			}
			object[][] delayedParts = new object[2][]
			{
				new object[2] { "UI/Button_Next", 1.5f },
				new object[2] { "UI_Effect/Particle_LevelUp", 0.6f }
			};
			foreach (object[] delayedPart in delayedParts)
			{
				GameObject delayedObject = levelupOBJ.transform.FindChild((string)delayedPart[0]).gameObject;
				delayedObject.SetActive(false);
				StartCoroutine(SetActiveAfterDelay(delayedObject, (float)delayedPart[1]));
			}
			// The level-up crystal bonus is added on top of any tristella bonus already shown.
			// Life is reset to its starting value and then animated.
			crstShown += crystalLevelUp;
			StatusControllerNGUI status = UnityEngine.Object.FindObjectOfType<StatusControllerNGUI>();
			StartCoroutine(status.UpdateCrystalWithEffect(crstShown));
			status.UpdateLife(lifeAtStart);
			status.UpdateLifeWithEffect();
			return;
		}
		if (popup == 5)
		{
			GameObject go = new GameObject();
			go.name = "Tutorial";
			UIGameTutorial tutorial = go.AddComponent<UIGameTutorial>();
			tutorial.Run();
			dropper.Popup();
			return;
		}
		// Skipped during the tutorial, or when no team member's server-side exp is higher than its
		// snapshot. Otherwise the BP experience window opens with both snapshots.
		if (popup == 6)
		{
			if (Common.userData.TutorialId < 7)
			{
				SequentialPopup();
				return;
			}
			bool pass = true;
			for (int j = 0; j < 3; j++)
			{
				if (growns[j] != null && origins[j] != null && growns[j].exp > origins[j].exp)
				{
					pass = false;
					break;
				}
			}
			if (pass)
			{
				SequentialPopup();
				return;
			}
			BpExpWindow w = BpExpWindow.Open();
			w.Open(origins, growns);
			return;
		}
		if (popup == 7)
		{
			PassbyAssistant assist = PassbyAssistant.Inst();
			if (assist != null && Common.userData.TutorialId >= 7)
			{
				assist.Show();
			}
			else
			{
				EnableButtons(true);
			}
		}
	}

	/// <summary>
	/// Sets the mission label. By default it also advances the popup chain. SetResult passes false
	/// so it only updates the text.
	/// </summary>
	public void UpdateDailyMissionText(string text, bool proceed = true)
	{
		UILabel label = main.Transform.Find("Upper/Label_Mission").GetComponent<UILabel>();
		label.text = text;
		if (proceed)
		{
			SequentialPopup();
		}
	}

	/// <summary>
	/// Credits the run's gold to the wallet, which SetResult had held back, animates the gold
	/// display, and continues the chain.
	/// </summary>
	public void Tail()
	{
		Common.userData.Gold += gold;
		StatusControllerNGUI status = UnityEngine.Object.FindObjectOfType<StatusControllerNGUI>();
		status.UpdateGoldWithEffect();
		SequentialPopup();
	}

	/// <summary>
	/// Closes the level-up overlay: it restores the layer mask, animates the new level, sets the
	/// phase back to GameResult, and continues the chain.
	/// </summary>
	public void Levelup_Next()
	{
		GuiCameraLayerMaskManager.Retrieve();
		StatusControllerNGUI status = UnityEngine.Object.FindObjectOfType<StatusControllerNGUI>();
		status.UpdateLevelWithEffect();
		levelupOBJ.SetActive(false);
		entity.statusL2.SetActive(false);
		entity.phase = StageScene.Phase.GameResult;
		SequentialPopup();
	}

	/// <summary>
	/// Plays each active star with a 0.333 s stagger, plus its sound 0.2 s after its animation.
	/// Three stars put the full-star flash at 3*0.333 + 0.25 = 1.249 s. Input is masked while the
	/// animation plays. The last performer created gets a callback that unmasks input and continues
	/// the sequence 0.5 s later.
	/// </summary>
	public void PlayStar()
	{
		int length = stars.Length;
		float time = (float)length * STAR_INTERVAL + STAR_INTERVAL_STIFF;
		Performer p = null;
		int stackId = GuiCameraLayerMaskManager.SetEventLayerMask(base.gameObject, GuiCameraLayerMaskManager.Mask.None);
		for (int i = 0; i < length; i++)
		{
			GameObject go = stars[i];
			go.GetComponent<UIWidget>().enabled = false;
			if (go.activeSelf)
			{
				float delay = STAR_INTERVAL * (float)i;
				p = Performer.AddInstantly(go, "UITweens/ResultStar", Performer.Type.UITween, delay, -1f, 0f, 0f);
				p = Performer.AddInstantly(go, "Effects/cult_EFFKIRA001", Performer.Type.Effect, delay, -1f, 0f, 0f);
				StartCoroutine(new DelayedDelegate(delay + 0.2, delegate
				{
					SoundManager.Instance.PlaySE(11, false, 1);
				}));
			}
		}
		if (star == length)
		{
			p = Performer.Add(stars[1].transform.parent.gameObject, "Effects/cult_starflashset", Performer.Type.Effect, time, -1f, 0f, 0f);
			p.Offset = stars[1].transform.localPosition;
			p.Scale = new Vector3(568f, 568f);
			p.Begin();
		}
		if (isNewRecord)
		{
			// The record effect is pulled earlier by one star interval for every star not earned.
			// With 2 of 3 stars: 1.15 - 0.333 = 0.817 s, with the sound 0.433 s after that.
			float delay2 = newRecordDelay[star] - STAR_INTERVAL * (float)(UniversalConstants.MAX_STAGE_STAR - star);
			StartCoroutine(new DelayedDelegate(delay2 + 0.43333333333333335, delegate
			{
				Debug.Log("What's wrong?");
				SoundManager.Instance.PlaySE(52, false, 1);
			}));
			p = Performer.AddInstantly(newRecord, "Effects/Anime/newrecord", Performer.Type.Animation, delay2, -1f, 0f, 0f);
			p = Performer.AddInstantly(newRecord, "Effects/cult_EFFRECORD", Performer.Type.Effect, delay2 + NEW_RECORD_EFF_DELAY, -1f, 25f, 40f);
		}
		// p is the last performer created in this method. When no star is active, there is no
		// three-star flash and no record, p stays null, and the sequence continues at once.
		if (p == null)
		{
			GuiCameraLayerMaskManager.DrawOut(stackId);
			SequentialPopup();
			return;
		}
		p.Act = delegate
		{
			StartCoroutine(new DelayedDelegate(0.5, delegate
			{
				GuiCameraLayerMaskManager.DrawOut(stackId);
				SequentialPopup();
			}));
		};
	}

	/// <summary>
	/// The next stage is only offered if id + 1 exists in any stage list and shares the current
	/// stage's region. For a hard stage (id above 10000) that crosses into a new area, the matching
	/// normal area (areaId - 500) must also have all its stars (count ≥ num). Otherwise nextStageId
	/// stays -1.
	/// </summary>
	private void findNextStage()
	{
		nextStageId = -1;
		int nextStageProbe = Common.gameConfig.StageId + 1;
		DataStage nextStage = null;
		List<DataStage>[] stageLists = new List<DataStage>[3]
		{
			Common.masterData.StageList as List<DataStage>,
			Common.masterData.HardStageList as List<DataStage>,
			Common.masterData.EventStageList as List<DataStage>
		};
		foreach (List<DataStage> ls in stageLists)
		{
			nextStage = ls.Find((DataStage s) => s.id == nextStageProbe);
			if (nextStage != null)
			{
				break;
			}
		}
		if (nextStage == null)
		{
			return;
		}
		DataStage thisStage = null;
		stageLists = new List<DataStage>[3]
		{
			Common.masterData.StageList as List<DataStage>,
			Common.masterData.HardStageList as List<DataStage>,
			Common.masterData.EventStageList as List<DataStage>
		};
		foreach (List<DataStage> ds in stageLists)
		{
			thisStage = ds.Find((DataStage s) => s.id == Common.gameConfig.StageId);
			if (thisStage != null)
			{
				break;
			}
		}
		if (thisStage == null)
		{
			return;
		}
		if (thisStage.regionId != nextStage.regionId)
		{
			return;
		}
		// Example: a hard stage moving into area 601 requires normal area 101 to be complete.
		if (thisStage.id > 10000 && thisStage.areaId != nextStage.areaId)
		{
			int daNextNormal = nextStage.areaId - 500;
			UserArea ua = (Common.userData.UserAreaList as List<UserArea>).Find((UserArea s) => s.areaId == daNextNormal);
			if (ua == null)
			{
				return;
			}
			if (ua.count < ua.num)
			{
				return;
			}
		}
		nextStageId = nextStageProbe;
	}
}
