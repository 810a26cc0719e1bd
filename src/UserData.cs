/*
 * Models the player's owned sets and the player's overall state. UserBp entries are built either
 * from a server DBResult or from master data (FromSetId), and are merged into
 * Common.userData.UserBpList by AddToList. The static Leader, Sub1 and Sub2 slots are filled
 * through TakePosition according to useFlag 1, 2 or 3. Leveling goes through AbsorbExp, duplicates
 * through CountUp, and gatherExpInfo derives a per-level exp table from master data. UserData
 * holds the player's lists, which Initialize recreates empty, plus a FIFO of users found by friend
 * requests.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UserBp
{
	public static UserBp Leader;
	public static UserBp Sub1;
	public static UserBp Sub2;

	/// <summary>
	/// Number of owned entries whose level has reached data.maxLevel; only AddToList raises it, and
	/// every assignment also reselects CurrentSpBase.
	/// </summary>
	private static int levelMaxCount;

	/// <summary>
	/// Localized "None" text, set once by the static constructor and used to fill statusComment
	/// slots that have no skill status.
	/// </summary>
	private static string NONE;

	public DataBpSet data;
	public DataBp[] dataBps;
	public DataBpSkill dataSkill;
	public DataBpExp dataExp;

	public int userId;
	public int bpSetId;
	public int count;
	public int useFlag;
	public int skillId;
	public string getBpAt;

	public int level;
	public int exp;
	public int skillLevel;
	public int rank;
	public int maxRank;
	public int currentTotalAttack;
	public int currentTotalAmmo;
	/// <summary>
	/// Two skill comments: [0] for the previous skill level and [1] for the current one;
	/// updateSkill shifts [1] into [0].
	/// </summary>
	public string[] statusComment;
	/// <summary>
	/// Exp gained since reaching the current level, as opposed to exp, which is cumulative.
	/// </summary>
	public int expOnCurrentLevel;
	/// <summary>
	/// Index L holds the exp needed to go from level L to L+1, with index 0 always 0; built by
	/// gatherExpInfo.
	/// </summary>
	public int[] ExpTable;

	public UserBp()
	{
		data = null;
		dataBps = new DataBp[0];
		dataSkill = null;
		dataExp = null;

		userId = 0;
		bpSetId = 0;
		count = 0;
		useFlag = 0;
		skillId = 0;
		getBpAt = string.Empty;

		level = 0;
		exp = 0;
		skillLevel = 0;
		rank = 0;
		maxRank = 0;
		currentTotalAttack = 0;
		currentTotalAmmo = 0;
		statusComment = new string[] { string.Empty, string.Empty };
		expOnCurrentLevel = 0;
		ExpTable = new int[1];
	}

	/// <summary>
	/// A null or empty result returns at once without running the parameterless constructor, so
	/// arrays, strings and data stay null.
	/// </summary>
	public UserBp(DBResult result)
	{
		if(result == null || result.count <= 0) {
			return;
		}

		userId = result.getValue("userId", 0);
		bpSetId = result.getValue("bpSetId", 0);
		count = result.getValue("count", 0);
		useFlag = result.getValue("useFlag", 0);
		skillId = result.getValue("skillId", 0);
		getBpAt = result.getValue<string>("getBpAt", null);

		level = result.getValue("level", 0);
		exp = result.getValue("exp", 0);
		skillLevel = result.getValue("skillLevel", 0);

		data = Common.masterData.GetDataBpSet(bpSetId);
		dataSkill = new DataBpSkill(result);

		statusComment = new string[2] { NONE, NONE };
		if(dataSkill.skillId != 0) {
			updateSkill();
		}

		dataExp = Common.masterData.BpExpList.Find((DataBpExp s) => {
			return s.bpExpId == data.bpExpId && s.level == level;
		});
		// nextExp is cumulative, so the previous level's threshold is subtracted: level 3 with exp
		// 300 and level 2 nextExp 250 gives 50.
		if(level > 1) {
			DataBpExp prevExp = Common.masterData.BpExpList.Find((DataBpExp s) => {
				return s.bpExpId == data.bpExpId && s.level == level - 1;
			});
			expOnCurrentLevel = exp - prevExp.nextExp;
		} else {
			expOnCurrentLevel = exp;
		}
		gatherExpInfo();

		// Nested rows are keyed "j1" to "jn"; attack and ammo are summed over them, and rank is
		// then recomputed from count, which also fills maxRank.
		DBResult bpResult = result.getNestResult("bpData");
		if(bpResult == null || bpResult.count == 0) {
			dataBps = new DataBp[0];
			rank = 0;
			maxRank = 0;
			return;
		}

		int n = bpResult.count;
		dataBps = new DataBp[n];
		currentTotalAttack = 0; currentTotalAmmo = 0;
		for(int i = 0; i < n; i++) {
			dataBps[i] = new DataBp(bpResult.getNestResult("j" + (i + 1)));
			currentTotalAttack += dataBps[i].attack;
			currentTotalAmmo += dataBps[i].ammo;
		}

		rank = data.UnlockRank(count, ref maxRank);
	}

	static UserBp()
	{
		NONE = Localization.Get("None");
	}

	/// <summary>
	/// When no Leader is set, the first list entry with useFlag 0 stands in; the subs may be null
	/// in the returned three-slot array.
	/// </summary>
	public static UserBp[] LineUp {
		get {
			UserBp leader = Leader;
			if(leader == null) {
				foreach(UserBp bp in Common.userData.UserBpList) {
					if(bp.useFlag == 0) {
						leader = bp;
						break;
					}
				}
			}
			return new UserBp[]{ leader, Sub1, Sub2 };
		}
	}

	public static int LevelMaxCount {
		get {
			return levelMaxCount;
		}
		// Example: a count of 2 selects the support base of level 3, capped at
		// DataSpBase.MaxLevel.
		private set {
			levelMaxCount = value;
			int spLevel = levelMaxCount + 1;
			if(spLevel > DataSpBase.MaxLevel) {
				spLevel = DataSpBase.MaxLevel;
			}
			Common.userData.CurrentSpBase = (Common.masterData.SpBaseList as List<DataSpBase>).Find((DataSpBase s) => {
				return s.level == spLevel;
			});
		}
	}

	/// <summary>
	/// Returns the rank of the first owned entry with this set id, or -1 when none is owned.
	/// </summary>
	public static int GetMaxLvId(int id)
	{
		var stl = Common.userData.UserBpList.Find((UserBp s) => {
			return s.bpSetId == id;
		});

		return stl == null ? -1 : stl.rank;
	}

	/// <summary>
	/// Builds a level 1, skill level 0 entry from master data alone, stamped with the current
	/// server time. The set id must exist in BpSetList, because the later lookups read
	/// returnValue.data. maxRank is still 0 here, so dataBps comes out empty.
	/// </summary>
	public static UserBp FromSetId(int bpSetId)
	{
		UserBp returnValue = new UserBp();

		returnValue.bpSetId = bpSetId;
		returnValue.level = 1;
		returnValue.skillLevel = 0;
		returnValue.getBpAt = TimeZone.ConvertToServerTime(DateTime.Now).ToString(UniversalConstants.DATE_TIME_FORMAT);
		returnValue.data = Common.masterData.BpSetList.Find((DataBpSet s) => {
			return s.bpSetId == bpSetId;
		});
		returnValue.dataBps = new DataBp[returnValue.maxRank];
		returnValue.dataSkill =
			Common.masterData.BpSkillList.Find((DataBpSkill s) => {
				return s.skillId == returnValue.data.skillId;
			});
		returnValue.dataExp = Common.masterData.BpExpList.Find((DataBpExp s) => {
			return s.bpExpId == returnValue.data.bpExpId && s.level == returnValue.level;
		});
		returnValue.gatherExpInfo();
		returnValue.statusComment = new string[2];
		// Slot [1] gets the comment for the current skill level and slot [0] the one for the level
		// below; both become NONE when the current level has no status row.
		DataBpSkillStatus dbss = Common.masterData.BpSkillStatusList.Find((DataBpSkillStatus s) => {
			return s.skillId == returnValue.data.skillId && s.level == returnValue.skillLevel;
		});
		if(dbss == null) {
			returnValue.statusComment = new string[] { UserBp.NONE, UserBp.NONE };
		}
		else {
			returnValue.statusComment[1] = dbss.comment;
			dbss = Common.masterData.BpSkillStatusList.Find((DataBpSkillStatus s) => {
				return s.skillId == returnValue.data.skillId && s.level == returnValue.skillLevel - 1;
			});
			if(dbss == null) {
				returnValue.statusComment[0] = NONE;
			}
			else {
				returnValue.statusComment[0] = dbss.comment;
			}
		}

		return returnValue;
	}

	/// <summary>
	/// The flag is reset only if it still says slot 2, so an entry that was moved to another slot
	/// keeps its new flag.
	/// </summary>
	public static void ClearSub1()
	{
		if(Sub1 != null && Sub1.useFlag == 2) {
			Sub1.useFlag = 0;
		}
		Sub1 = null;
	}

	public static void ClearSub2()
	{
		if(Sub2 != null && Sub2.useFlag == 3) {
			Sub2.useFlag = 0;
		}
		Sub2 = null;
	}

	/// <summary>
	/// Replaces any entry with the same bpSetId, or appends. LevelMaxCount rises only when this
	/// entry is at max level and the one it replaces was not, so re-adding a maxed entry is not
	/// counted twice. The larger count is kept, and rank is recomputed from it.
	/// </summary>
	public void AddToList()
	{
		bool isMaxLevelBeforeAdd = level >= data.maxLevel;

		int index = Common.userData.UserBpList.FindIndex((UserBp s) => {
			return s.bpSetId == bpSetId;
		});
		if(index < 0) {
			Common.userData.UserBpList.Add(this);
			if(isMaxLevelBeforeAdd) {
				LevelMaxCount++;
			}
		}
		else {
			UserBp previous = Common.userData.UserBpList[index];
			Common.userData.UserBpList[index] = this;
			if(isMaxLevelBeforeAdd && previous.level < previous.data.maxLevel) {
				LevelMaxCount++;
			}

			if(previous.count > count) {
				count = previous.count;
				rank = data.UnlockRank(count, ref maxRank);
			}
		}
	}

	/// <summary>
	/// useFlag 1, 2 and 3 map to Leader, Sub1 and Sub2; zero or negative does nothing. The old
	/// leader's flag is cleared only while it still reads 1, and becoming leader also records
	/// bpSetId as currentBpSetId.
	/// </summary>
	public void TakePosition()
	{
		if(useFlag <= 0){
			return;
		}
		else if(useFlag == 1) {
			if(Leader != null && Leader != this && Leader.useFlag == 1) {
				Leader.useFlag = 0;
			}
			Leader = this;
			Common.userData.currentBpSetId = bpSetId;
		}
		else if(useFlag == 2 && Sub1 != this) {
			ClearSub1();
			Sub1 = this;
		}
		else if(useFlag == 3 && Sub2 != this) {
			ClearSub2();
			Sub2 = this;
		}
	}

	/// <summary>
	/// Copies every field; the arrays are new, so resizing or reassigning their slots does not
	/// touch this entry, but elements and master data objects are shared references.
	/// </summary>
	public UserBp Clone()
	{
		UserBp returnValue = new UserBp();
		returnValue.data = data;
		returnValue.dataBps = new DataBp[dataBps.Length];
		Array.Copy(dataBps, returnValue.dataBps, dataBps.Length);
		returnValue.dataSkill = dataSkill;
		returnValue.dataExp = dataExp;
		returnValue.userId = userId;
		returnValue.bpSetId = bpSetId;
		returnValue.count = count;
		returnValue.useFlag = useFlag;
		returnValue.skillId = skillId;
		returnValue.getBpAt = getBpAt;
		returnValue.level = level;
		returnValue.exp = exp;
		returnValue.skillLevel = skillLevel;
		returnValue.rank = rank;
		returnValue.maxRank = maxRank;
		returnValue.currentTotalAttack = currentTotalAttack;
		returnValue.currentTotalAmmo = currentTotalAmmo;
		returnValue.statusComment = new string[2];
		Array.Copy(statusComment, returnValue.statusComment, 2);
		returnValue.expOnCurrentLevel = expOnCurrentLevel;
		returnValue.ExpTable = new int[ExpTable.Length];
		Array.Copy(ExpTable, returnValue.ExpTable, ExpTable.Length);

		return returnValue;
	}

	/// <summary>
	/// Each added count also raises skillLevel by the same amount, capped at dataSkill.maxLevel.
	/// Example: skill 4, max 5, delta 3 gives 5, and updateSkill runs only because the level rose.
	/// </summary>
	public void CountUp(int delta)
	{
		count += delta;
		rank = data.UnlockRank(count, ref maxRank);
		if(dataSkill == null || dataSkill.skillId == 0) {
			return;
		}
		int origLevel = skillLevel;
		skillLevel += delta;
		if(skillLevel > dataSkill.maxLevel) {
			skillLevel = dataSkill.maxLevel;
		}
		if(skillLevel > origLevel) {
			updateSkill();
		}
	}

	/// <summary>
	/// Gains at most one level per call and returns the unused exp. Example: nextExp 250, exp 200,
	/// absorbing 80 fills the 50 needed, raises the level and returns 30.
	/// </summary>
	public int AbsorbExp(int exp)
	{
		int delta = dataExp.nextExp - this.exp;
		if(exp >= delta) //level up
		{
			this.exp += delta;
			expOnCurrentLevel = 0;
			++level;
			dataExp = (Common.masterData.BpExpList as List<DataBpExp>).Find((DataBpExp s) => {
				return s.bpExpId == data.bpExpId && s.level == level;
			});
			
			return exp - delta;
		}
		
		this.exp += exp;
		expOnCurrentLevel += exp;
		return 0;
	}

	/// <summary>
	/// Looks up the status row for the set's skill at the current skillLevel. On a match it copies
	/// param1 and shifts the comments; on a miss it only logs and leaves state unchanged.
	/// </summary>
	private void updateSkill()
	{
		DataBpSkillStatus dbss = Common.masterData.BpSkillStatusList.Find((DataBpSkillStatus s) => {
			return s.skillId == data.skillId && s.level == skillLevel;
		});
		if(dbss != null) {
			dataSkill.param = dbss.param1;
			statusComment = new string[] { statusComment[1], dbss.comment };
		}
		else {
			Debug.LogError("skillId = " + skillId);
			Debug.LogError("skillLevel = " + skillLevel);
			Debug.LogError("dbss == null");
		}
	}
	
	/// <summary>
	/// Collects this set's exp rows sorted by level and places each nextExp at level minus the
	/// lowest level. When level gaps push an index past the array, the array doubles until the
	/// index fits.
	/// </summary>
	private void gatherExpInfo()
	{
		List<DataBpExp> at = (Common.masterData.BpExpList as List<DataBpExp>).FindAll((DataBpExp s) => {
			return s.bpExpId == data.bpExpId;
		});
		int btSize = at.Count;
		if(btSize <= 0) {
			ExpTable = new int[1];
			return;
		}

		at.Sort((DataBpExp dbe1, DataBpExp dbe2) => {
			return dbe1.level - dbe2.level;
		});
		int botLv = at[0].level;
		int[] exps = new int[btSize];
		for(int i = 0; i < btSize; i++) {
			DataBpExp ex = at[i];
			int index = ex.level - botLv;
			if(index < exps.Length) {
				exps[index] = ex.nextExp;
			}
			else {
				while(index >= exps.Length) {
					int[] larger = new int[exps.Length << 1];
					Array.Copy(exps, larger, exps.Length);
					exps = larger;
				}
				exps[index] = ex.nextExp;
			}
		}
		
		// r becomes the last positive entry; if there is none, the table is just the single zero.
		int r = exps.Length - 1;
		for(; r >= 0 && exps[r] <= 0; r--);
		if(r < 0) {
			ExpTable = new int[1];
			return;
		}

		// Walks down from r turning cumulative thresholds into per-level amounts: cumulative
		// values 100, 250, 450 become 100, 150, 200. Going downward keeps exps[i-1] unmodified
		// when it is subtracted.
		for(int i = r; i > 0; i--) {
			if(exps[i-1] > 0) {
				exps[i] -= exps[i-1];
			}
			else {
				// When the entry below is unset, u is the nearest positive entry below, or 0.
				// Entries from i-1 down to u are then refilled in equal integer steps from exps[u]
				// up toward exps[i].
				int u = i - 1;
				for(; u >= 0 && exps[u] <= 0; u--);
				if(u < 0) {
					u = 0;
				}
				int begin = u;

				int step = (exps[i] - exps[begin]) / (i - begin);
				int value = exps[i];
				for(int y = i - 1; y >= begin; y--) {
					value -= step;
					exps[y] = value;
				}
			}
		}
		
		// This part: unknown values at higher levels.
		if(r < data.maxLevel - 1) {
			if(exps.Length < data.maxLevel) {
				int[] grown = new int[data.maxLevel];
				Array.Copy(exps, grown, exps.Length);
				exps = grown;
			}
			
			int value = exps[r];
			// Levels past the last known one continue the last per-level increase: 100, 150, 200
			// with maxLevel 5 continue as 250 and 300.
			int step = r > 0 ? exps[r] - exps[r - 1] : exps[r];
			for(int y = r + 1; y < data.maxLevel; y++) {
				value += step;
				exps[y] = value;
			}
		}
		
		// Shifted by one so that ExpTable[level] is read directly; the table has maxLevel + 1
		// entries.
		ExpTable = new int[data.maxLevel + 1];
		ExpTable[0] = 0;
		Array.Copy(exps, 0, ExpTable, 1, data.maxLevel);
	}
}

public class UserInvite
{
	public int userId;
	public int inviteeUserId;
	public int inviteIncentiveFlag;
	public int inviteeIncentiveFlag;
	public int inviteSuccessFlag;

	public UserInvite()
	{
		userId = 0;
		inviteeUserId = 0;
		inviteIncentiveFlag = 0;
		inviteeIncentiveFlag = 0;
		inviteSuccessFlag = 0;
	}
}

/// <summary>
/// The player's state (Common.userData). GameAPI fills it from the server's answers; the lists
/// are created empty by Initialize, before the first fetch.
/// </summary>
public class UserData
{
	// Common sets IsInitialized once GetServerUserData has succeeded.
	public bool IsInitialized;
	public bool IsInitialLaunch;
	public bool HasShownNotification;

	public string UserID;
	public string Name;
	public int Level;
	public int CurrentExp;
	public int Gold;
	public int Crystal;
	public int FriendPoint;

	// Hearts: LifeRecoverAt is the server time when the last missing heart is back.
	public int Life;
	public int LifeMax;
	public int ExtraLife;
	public string LifeRecoverAt;
	public bool IsLifeAllRecover;
	public bool RecoverLifePushFlag;

	public int BaseLevel;
	public int AgeType;
	public int TutorialId;
	public int TutorialFlag;
	public Tutorial tutorial;
	public int ContinueCount;
	public int PlayTurn;
	public int LatestStage;
	public int LatestEventStage;

	// The leader's set (UserBp.TakePosition) and the support base for the count of max-level BPs
	// (UserBp.LevelMaxCount).
	public int currentBpSetId;
	public DataSpBase CurrentSpBase;

	public List<UserBp> UserBpList;
	public List<UserStage> UserStageList;
	public List<UserStage> UserEventStageList;
	public List<UserStage> UserHardStageList;
	// Friend ranking of the current stage, best score first.
	public List<UserStage> FriendStageList;
	public List<UserArea> UserAreaList;
	public List<UserArea> UserEventAreaList;
	public List<UserArea> UserHardAreaList;
	public List<UserGate> UserGateList;
	public List<UserItem> UserItemList;
	public List<UserFriend> UserFriendList;
	public UserHelp UserHelp;
	public List<UserReceiveBox> UserReceiveBoxList;
	public List<UserGachaResult> UserGachaResultList;
	public List<UserStageDropBp> UserStageDropBpList;
	public UserDailyMission UserDailyMission;
	public List<UserCampaign> UserCampaignList;
	public List<UserCampaignBonus> UserCampaignBonusList;
	public UserRoulette UserRoulette;
	public List<UserBonus> UserRouletteBonusList;
	public UserHeavenRoulette UserHeavenRoulette;
	public List<UserBonus> UserHeavenRouletteBonusList;
	public List<UserBingoMission> UserBingoMissionList;
	public List<UserBingoBonus> UserBingoBonusList;
	// null while there is no bingo sheet (Bingo.isSheetEnd).
	public UserBingoSheet userBingoSheet;

	public string DeviceChangeCode;
	public string DeviceChangeCodeLimitAt;
	public string InviteCode;
	public string InviteCodeGeneratedAt;
	public int InviteSuccessCount;
	public int InviteSuccessFlag;
	public bool ContactsWarning;

	// Users found by friend requests (search, approve, invite code, takeover), oldest first.
	private Queue<UserFriend> userFriendQueue = new Queue<UserFriend>();

	/// <summary>
	/// Replaces every list with a new empty one and empties the friend queue. The single objects
	/// (UserHelp, UserDailyMission, the roulettes, userBingoSheet) are not touched. Only tutorial
	/// is recreated.
	/// </summary>
	public void Initialize()
	{
		UserBpList = new List<UserBp>();
		UserStageList = new List<UserStage>();
		UserEventStageList = new List<UserStage>();
		UserHardStageList = new List<UserStage>();
		FriendStageList = new List<UserStage>();
		UserAreaList = new List<UserArea>();
		UserEventAreaList = new List<UserArea>();
		UserHardAreaList = new List<UserArea>();
		UserGateList = new List<UserGate>();
		UserItemList = new List<UserItem>();
		UserFriendList = new List<UserFriend>();
		UserReceiveBoxList = new List<UserReceiveBox>();
		UserGachaResultList = new List<UserGachaResult>();
		UserStageDropBpList = new List<UserStageDropBp>();
		UserCampaignList = new List<UserCampaign>();
		UserCampaignBonusList = new List<UserCampaignBonus>();
		UserRouletteBonusList = new List<UserBonus>();
		UserHeavenRouletteBonusList = new List<UserBonus>();
		UserBingoMissionList = new List<UserBingoMission>();
		UserBingoBonusList = new List<UserBingoBonus>();
		userFriendQueue.Clear();

		tutorial = new Tutorial();
		tutorial.Initialize();
	}

	/// <summary>
	/// Queued users are taken back in arrival order by PopUserFriend.
	/// </summary>
	public void PushUserFriend(UserFriend userFriend)
	{
		userFriendQueue.Enqueue(userFriend);
	}

	/// <summary>
	/// Takes the oldest queued user; null when none is queued.
	/// </summary>
	public UserFriend PopUserFriend()
	{
		return userFriendQueue.Count > 0 ? userFriendQueue.Dequeue() : null;
	}
}
