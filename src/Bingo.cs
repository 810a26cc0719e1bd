/*
 * Drives the bingo sheet window: it fetches the user's sheet from the game API, lays the missions
 * out as a square grid over the background sprite, and wires the popups for mission detail,
 * bonuses, waiting and the reward list. Show or a sheet scroll starts the getBingo coroutine.
 * After a successful call it runs scrollPrep, then initialize, which splits the missions into
 * three groups and hands them to generateContent to spawn one board object per mission. Board
 * objects and the slot-to-object map are rebuilt on every load, while the master mission map and
 * the sheet id list are built once. Once event mode is entered, later scrolls use the event API
 * too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class Bingo : WindowCluster
{
	/// <summary>
	/// Used only when looking up the sheet's bonus sprite throws, for example when the sheet has no
	/// bonus.
	/// </summary>
	private const string fallbackSpritePath = "Sprites/Stage/UI/cult_JIBAKUN000A";
	private const string prefab_finish = "Prefabs/MyPage/BingoFinishMission";
	private const string prefab_unfinish = "Prefabs/MyPage/BingoUnfinishMission";
	private const string prefab_default = "Prefabs/MyPage/BingoDefaultMission";
	private GameObject main;
	private BingoMissionView missionView;
	private BingoMissionView mvStandalone;
	private BingoBonusView bonusView;
	private BingoPopupView popupView;
	private BingoWaitView waitView;
	private BingoListView listView;
	private Window mainWindow;
	private Window missionWindow;
	private Window bonusWindow;
	private Window waitWindow;
	private Window listWindow;
	/// <summary>
	/// Maps a board slot number (1-based, row by row from the top left) to the local position of
	/// that cell; scrollPrep clears it and generatePositionMap refills it on each load.
	/// </summary>
	public Dictionary<int, Vector2> missionPositionMap = new Dictionary<int, Vector2>();
	private GameObject obj_finish;
	private GameObject obj_unfinish;
	private GameObject obj_default;
	/// <summary>
	/// Master missions by missionId, built once; every user mission's missionId must be in it, or
	/// the lookups in initialize and missionOption throw.
	/// </summary>
	private Dictionary<int, DataBingoMission> dataBingoMissionMap = new Dictionary<int, DataBingoMission>();
	/// <summary>
	/// Maps a board slot number to its spawned mission object and is handed to popupView after each
	/// load; a slot filled again on a later load is overwritten.
	/// </summary>
	private Dictionary<int, GameObject> posObjMap = new Dictionary<int, GameObject>();
	/// <summary>
	/// The missionObj_* and userBingoMissions* arrays are parallel: index i of an object array is
	/// the spawned cell for index i of the matching mission array, which OnMissionClick relies on.
	/// </summary>
	private GameObject[] missionObj_finish;
	private GameObject[] missionObj_unfinish;
	private GameObject[] missionObj_default;
	private UserBingoMission[] userBingoMissionsFinish;
	private UserBingoMission[] userBingoMissionsUnfinish;
	private UserBingoMission[] userBingoMissionsDefault;
	private Vector2 bgPosition;
	private Vector2 bgScale;
	private Vector2 missionScale;
	private GameObject bPrev;
	private GameObject sPrev;
	private UIButton bNext;
	/// <summary>
	/// Ids of the sheets linked from the current master sheet, set by scrollPrep and read by Scroll
	/// and isSheetEnd.
	/// </summary>
	private int prev, next;
	private Color cBg, cTxt;
	/// <summary>
	/// All master sheet ids, filled once in Awake; a neighbour sheet counts as reachable only if
	/// its id is in this list.
	/// </summary>
	private List<int> availableSheetIds = new List<int>();
	/// <summary>
	/// Set once an event sheet is fetched; nothing in this class clears it, so later scrolls and
	/// isSheetEnd stay in event mode.
	/// </summary>
	private bool eventFlag = false;
	private GameObject[] hint;
	/// <summary>
	/// Child popup windows keyed by their GameObject name, which is the name the child views pass
	/// to ShowChild and CloseChild.
	/// </summary>
	private Dictionary<string, Window> childWindowMap = new Dictionary<string, Window>();

	static Bingo()
	{
		// Registers the resource path of this window's prefab under the Bingo type.
		UniversalConstants.PrefabIndex[typeof(Bingo)] = "Prefabs/UI/Bingo";
	}
	public static new Bingo Inst()
	{
		return WindowCluster.Get<Bingo>();
	}

	public Color BackgroundColor { get { return cBg; } }
	public Color TextColor { get { return cTxt; } }

	/// <summary>
	/// Caches the prefabs, the child views and their Window wrappers, and wires the navigation,
	/// hint and reward buttons; the four child names registered here are the only keys ShowChild
	/// and CloseChild accept.
	/// </summary>
	private void Awake()
	{
		this.obj_finish = Resources.Load<GameObject>(prefab_finish);
		this.obj_unfinish = Resources.Load<GameObject>(prefab_unfinish);
		this.obj_default = Resources.Load<GameObject>(prefab_default);
		this.main = transform.Find("Main").gameObject;
		this.missionView = transform.Find("Main/MissionDetail").GetComponent<BingoMissionView>();
		this.mvStandalone = transform.Find("MissionPopup").GetComponent<BingoMissionView>();
		this.bonusView = transform.Find("BonusPopup").GetComponent<BingoBonusView>();
		this.popupView = transform.Find("BingoPopup").GetComponent<BingoPopupView>();
		this.waitView = transform.Find("WaitPopup").GetComponent<BingoWaitView>();
		this.listView = transform.Find("BonusList").GetComponent<BingoListView>();
		this.mainWindow = new Window(this, this.main.transform);
		this.missionWindow = new Window(this, this.mvStandalone.transform);
		this.bonusWindow = new Window(this, this.bonusView.transform);
		this.waitWindow = new Window(this, this.waitView.transform);
		this.listWindow = new Window(this, this.listView.transform);
		this.childWindowMap[this.mvStandalone.name] = this.missionWindow;
		this.childWindowMap[this.bonusView.name] = this.bonusWindow;
		this.childWindowMap[this.waitView.name] = this.waitWindow;
		this.childWindowMap[this.listView.name] = this.listWindow;
		this.missionView.PassiveInit();
		this.mvStandalone.PassiveInit();
		this.listView.PassiveInit();

		var tm = main.transform;

		//close button & navigation
		var b = tm.Find("Button_Close").GetComponent<UIButton>();
		b.onClick.Add(new EventDelegate(OnCloseClick));

		this.bPrev = tm.Find("Button_Back").gameObject;
		this.sPrev = tm.Find("Sprite_Back").gameObject;
		this.bNext = tm.Find("Button_Next").GetComponent<UIButton>();
		// Back and next both refetch through Scroll, which ignores a target that is not in
		// availableSheetIds.
		bPrev.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
		{
			Scroll(false);
		}));
		bNext.onClick.Add(new EventDelegate(() =>
		{
			Scroll(true);
		}));

		//hint button
		var h = tm.Find("Button_Hint").GetComponent<UIButton>();
		h.onClick.Add(new EventDelegate(() =>
		{
			// Opens the standalone mission popup for the mission shown in the embedded detail
			// view; the hint is only visible after OnMissionClick has selected one.
			mvStandalone.Show(this.missionView.MissionID);
		}));
		// The button and the label are toggled together by enableHintButton.
		hint = new GameObject[] { h.gameObject, tm.Find("Label_Hint").gameObject };

		//reward button
		var l = tm.Find("Button_Reward").GetComponent<UIButton>();
		l.onClick.Add(new EventDelegate(() =>
		{
			this.listView.Show(Common.userData.userBingoSheet.sheetId);
		}));

		foreach (DataBingoSheet bingoSheet in Common.masterData.BingoSheetList)
		{
			availableSheetIds.Add(bingoSheet.sheetId);
		}
	}

	/// <summary>
	/// Runs only when the mission count is a positive perfect square: 25 missions give a 5 by 5
	/// board with sheetEdge 5, while 24 leave the board untouched. It relies on scrollPrep having
	/// already set cBg and cleared missionPositionMap.
	/// </summary>
	private void initialize()
	{
		int size = Common.userData.UserBingoMissionList.Count;
		int sheetEdge = (int)Mathf.Sqrt(size);
		if (size > 0 && (Mathf.Sqrt(size) % 1) == 0)
		{
			if (!mainWindow.Active)
			{
				this.mainWindow.Show();
			}
			this.shadowShow();
			this.generateDataMap(Common.masterData.BingoMissionList);
			var missions = Common.userData.UserBingoMissionList.ToArray();
			var finishedList = new List<UserBingoMission>();
			var unfinishedList = new List<UserBingoMission>();
			var defaultList = new List<UserBingoMission>();
			foreach (UserBingoMission m in missions)
			{
				// Type 1 missions go to the default group whatever their clear state; the others
				// are split by clearState.
				if (dataBingoMissionMap[m.missionId].type == 1)
				{
					defaultList.Add(m);
				}
				else if (m.clearState)
				{
					finishedList.Add(m);
				}
				else
				{
					unfinishedList.Add(m);
				}
			}
			userBingoMissionsDefault = defaultList.ToArray();
			userBingoMissionsFinish = finishedList.ToArray();
			userBingoMissionsUnfinish = unfinishedList.ToArray();
			var bgS = main.transform.Find("Sprite_Bg");
			var bgO = bgS.gameObject;
			var bgW = bgO.GetComponent<UIWidget>();
			var bgP = bgO.transform.localPosition;
			bgW.color = cBg;
			this.bgPosition = new Vector2(bgP.x, bgP.y);
			this.bgScale = new Vector2(bgW.width, bgW.height);
			// The grid is centred on the background, and each cell is bgScale divided by
			// sheetEdge, so a 600 by 600 background with 25 missions gives 120 by 120 cells.
			this.generatePositionMap(bgPosition, bgScale, size);
			this.missionScale = new Vector2(bgScale.x / sheetEdge, bgScale.y / sheetEdge);
			generateContent();
		}
	}

	/// <summary>
	/// Spawns the three groups in the order default, finished, unfinished, each followed by
	/// missionOption to place and style them. It also sets the sheet title and the background
	/// sprite of the sheet's bonus with the highest bingoType.
	/// </summary>
	private void generateContent()
	{
		//destory if previous parent exist every time regenerating
		destroyIfExist(missionObj_default);
		destroyIfExist(missionObj_finish);
		destroyIfExist(missionObj_unfinish);
		var tm = main.transform;
		var mission = tm.Find("Board");
		var spawner = mission.GetComponent<LinearSpawner>();
		int sheetId = Common.userData.userBingoSheet.sheetId;
		var bingoSheet = Common.masterData.BingoSheetList.Find(s => s.sheetId == sheetId);
		var title = tm.Find("Label_SheetTitle").GetComponent<UILabel>();
		// Master names store line breaks as a literal backslash-n, which is turned into a real
		// newline here.
		title.text = bingoSheet.name.Replace("\\n", "\n");
		var bgSprite = tm.Find("Sprite2D_BP").GetComponent<UI2DSprite>();
		// Picks the sheet's bonus with the highest bingoType; the result is null when the sheet
		// has none.
		var bonus = Common.masterData.BingoBonusList.OrderByDescending(s => s.bingoType).Where(s => s.sheetId == bingoSheet.sheetId).FirstOrDefault();
		Sprite set = null;
		try
		{
			// Takes the sprite named "01" from the bonus's BP texture set. A null bonus throws
			// here and the catch loads the fallback, while a set without "01" leaves set null.
			set = Array.Find(Resources.LoadAll<Sprite>(UniversalConstants.GetBpTexturePath(bonus.relatedId)), s => s.name == "01");
		}
		catch (Exception)
		{
			set = Resources.Load<Sprite>(fallbackSpritePath);
		}
		bgSprite.sprite2D = set;
		bgSprite.MakePixelPerfect();
		missionObj_default = spawner.Spawn(obj_default, userBingoMissionsDefault.Length);
		missionOption(missionObj_default, userBingoMissionsDefault);

		missionObj_finish = spawner.Spawn(obj_finish, userBingoMissionsFinish.Length);
		missionOption(missionObj_finish, userBingoMissionsFinish);

		missionObj_unfinish = spawner.Spawn(obj_unfinish, userBingoMissionsUnfinish.Length);
		missionOption(missionObj_unfinish, userBingoMissionsUnfinish);

	}

	/// <summary>
	/// Builds the missionId lookup only on the first call; later calls keep the first master list,
	/// and a duplicate missionId would make Add throw.
	/// </summary>
	private void generateDataMap(IList<DataBingoMission> list)
	{
		if (this.dataBingoMissionMap.Count != 0) return;
		foreach (DataBingoMission data in list)
		{
			this.dataBingoMissionMap.Add(data.missionId, data);
		}
	}

	/// <summary>
	/// Lays out a square grid centred on panelPosition, stepping by the shorter panel side divided
	/// by the grid edge. For 25 cells and a 600 by 500 panel the edge is 5, the step 100 and
	/// Ceil(2.5) is 3, so column 1 sits 200 left of centre, column 5 sits 200 right, row 1 sits 200
	/// above, and slot (i - 1) * 5 + j numbers the cells 1 to 25 from the top left.
	/// </summary>
	private void generatePositionMap(Vector2 panelPosition, Vector2 panelScale, float num)
	{
		// Skipped when the map is already filled; scrollPrep clears it before each load, so the
		// grid follows the current mission count.
		if (missionPositionMap.Count != 0) return;
		float half = Mathf.Sqrt(num);
		float min = (Mathf.Min(panelScale.x, panelScale.y) / half);
		for (var i = 1; i <= half; i++)
		{
			for (var j = 1; j <= half; j++)
			{
				float posX = panelPosition.x - (Mathf.Ceil(half / 2) - j) * (min);
				float posY = panelPosition.y + (Mathf.Ceil(half / 2) - i) * (min);
				int position = (int)((i - 1) * half + j);
				missionPositionMap.Add(position, new Vector2(posX, posY));
			}
		}
	}

	private void destroyIfExist(GameObject[] missions)
	{
		if (missions != null)
		{
			foreach (GameObject mission in missions)
			{
				// Detaching first takes the old cell off the board at once, since Destroy only
				// removes it at the end of the frame while the new cells are spawned now.
				mission.transform.parent = null;
				Destroy(mission);
			}
		}
	}

	/// <summary>
	/// Pairs the i-th object with the i-th mission, so both arrays must have the same length, as
	/// generateContent spawns them.
	/// </summary>
	private void missionOption(GameObject[] missionObjs, UserBingoMission[] userMissionDatas)
	{
		EventDelegate ed = new EventDelegate(OnMissionClick);
		for (var i = 0; i < userMissionDatas.Length; i++)
		{
			posObjMap[userMissionDatas[i].position] = missionObjs[i];
			var missionO = missionObjs[i];
			var missionT = missionO.transform;
			//set position on board based on mission's position on the database;
			missionT.localPosition = missionPositionMap[userMissionDatas[i].position];
			var missionW = missionO.GetComponent<UIWidget>();
			// The ratios are taken before the widget is resized: a 100 wide prefab in a 120 cell
			// gives scaleX 1.2, so a font size of 30 becomes 36.
			float scaleX = missionScale.x / missionW.width;
			float scaleY = missionScale.y / missionW.height;
			//cause of uiatlasSrite...
			missionW.width = (int)missionScale.x;
			missionW.height = (int)missionScale.y;
			var numberLabel = missionT.Find("Label_Num").GetComponent<UILabel>();
			numberLabel.text = dataBingoMissionMap[userMissionDatas[i].missionId].number.ToString();
			numberLabel.fontSize = (int)(numberLabel.fontSize * scaleX);
			// Cleared cells use the sheet's text color, and all others use white.
			numberLabel.color = userMissionDatas[i].clearState ? cTxt : Color.white;
			var maskSprite = missionT.Find("Sprite_FinishMask").GetComponent<UISprite>();
			maskSprite.width = (int)(maskSprite.width * scaleX);
			maskSprite.height = (int)(maskSprite.height * scaleY);
			// Type 1 cells get no click handler, so they cannot be selected; every other cell
			// shares the single delegate ed.
			if (dataBingoMissionMap[userMissionDatas[i].missionId].type != 1)
			{
				missionO.GetComponent<UIButton>().onClick.Add(ed);
			}
		}
	}

	public void Show()
	{
		// Takes the input layer for the main window before fetching; the shared
		// "TransferFromStageSelect" value chooses the event sheet over the normal one.
		clenchLayer(mainWindow);
		GameObject.FindObjectOfType<MyPageInit>().UpdateBingo(0);
		var transferFromStageSelect = Common.instance.getShared<string>("TransferFromStageSelect", null);
		if (transferFromStageSelect != null) {
			dataInitialize(true, true);
		} else {
			dataInitialize(true, false);
		}
	}

	public void ShowChild(string name)
	{
		// The indexer requires name to be a key registered in Awake; ShowChild takes the layer
		// before showing, and CloseChild releases it before hiding.
		var window = childWindowMap[name];
		if (window == null) return;

		clenchLayer(window);
		window.Show();
	}

	public void CloseChild(string name)
	{
		var window = childWindowMap[name];
		if (window == null) return;

		releaseLayer();
		window.Hide();
	}

	//get sheet by calling API, sets releaseLayer on non-scrolling when false
	public void dataInitialize(bool retrieveFlag, bool eventFlag = false)
	{
		// Requests every sheet (specificSheet -1) unless eventFlag selects the event API.
		StartCoroutine(getBingo(retrieveFlag, -1, eventFlag));
	}

	//coroutine function that do the actual API call
	private IEnumerator getBingo(bool retrieveFlag, int specificSheet = -1, bool eventFlag = false)
	{
		int connectId;
		// Chooses the call: the event API when requested or when scrolling after an event load,
		// otherwise all sheets for -1 or one sheet for a positive id. A value of 0 or any other
		// negative exits without a request.
		if (eventFlag || (!retrieveFlag && this.eventFlag)) {
			this.eventFlag = true;
			connectId = Common.instance.gameAPI.GetUserEventBingoAll(EventInfo.GetDefaultEventInfo().EventId);
		} else if (specificSheet == -1) {
			connectId = Common.instance.gameAPI.GetUserBingoAll();
		} else if (specificSheet > 0) {
			connectId = Common.instance.gameAPI.GetUserBingo(specificSheet);
		} else {
			yield break;
		}

		// Polls once per frame until the API finishes; PopResultCode then reads the code for this
		// request.
		while (Common.instance.gameAPI.IsLoading) {
			yield return 0;
		}
		if ((int)Common.instance.gameAPI.PopResultCode(connectId) != 0) {
			// Only a load started by dataInitialize releases the layer Show took; a failed scroll
			// leaves the window as it was.
			if (retrieveFlag) {
				releaseLayer();
			}
			yield break;
		}

		// scrollPrep must run first: it sets the colors that initialize applies, clears the
		// position map and sets next, which isSheetEnd reads.
		scrollPrep();
		initialize();
		// A newly loaded sheet starts with no mission selected, so the detail view is cleared and
		// the hint is hidden.
		missionView.Clear();
		enableHintButton(false);
		missionView.SyncColor();
		mvStandalone.SyncColor();

		// Checks the parameter rather than the field, so only a call that requested the event
		// sheet rearranges the layout.
		if (eventFlag) {
			eventLayout();
		}

		popupView.Show(this, this.posObjMap);

		if (isSheetEnd())
		{
			waitView.Show(this);
		}
	}

	/// <summary>
	/// True when there is no sheet, or when the sheet is complete, every bonus is achieved, no next
	/// sheet is reachable and event mode is off; only then does getBingo show the wait popup.
	/// </summary>
	public bool isSheetEnd()
	{
		var no = Common.userData.UserBingoBonusList.FindAll(s => !s.achieveState);
		return Common.userData.userBingoSheet == null
			|| (Common.userData.userBingoSheet.completeState && no.Count == 0 && !availableSheetIds.Contains(next) && !eventFlag);
	}

	//disable left arrow when there is no previous sheet, right arrow for indicating next sheet
	private void scrollPrep()
	{
		// Also decodes the sheet's background and text colors and clears the position map, so that
		// initialize rebuilds the grid for this sheet.
		UserBingoSheet ubs = Common.userData.userBingoSheet;
		DataBingoSheet m = Common.masterData.BingoSheetList.Find(s => s.sheetId == ubs.sheetId);
		this.prev = m.sheetPrevId;
		this.next = m.sheetNextId;
		var hasPrev = availableSheetIds.Contains(prev);
		bPrev.SetActive(hasPrev);
		sPrev.SetActive(hasPrev);
		var hasNext = availableSheetIds.Contains(next);
		bNext.isEnabled = hasNext;
		cBg = RgbDecode.Decode(m.bgColor);
		cTxt = RgbDecode.Decode(m.charColor);
		missionPositionMap.Clear();
	}

	//hide / alter display elements for event bingo
	private void eventLayout()
	{
		string[] disabled = new string[] { "Button_Back", "Button_Next",
			"Label_SheetTitle", "Sprite_Back", "Sprite_Cracker",
			"Sprite_Inner", "Sprite_Next", "Sprite_SheetTitleBase"
		};
		var tm = main.transform;
		foreach (string path in disabled)
		{
			var dis = tm.Find(path).gameObject;
			if (dis != null)
			{
				dis.SetActive(false);
			}
		}
		//replace title
		var fr = tm.Find("Sprite_Frame").GetComponent<UISprite>();
		// The event layout uses fixed values for the frame height, the title sprite and the title
		// position.
		fr.height = 800;
		var t = tm.Find("Sprite_Title").GetComponent<UISprite>();
		t.spriteName = "Title_EventBingo";
		t.MakePixelPerfect();
		t.transform.localPosition = new Vector3(-16f, 320f);

		var ej = EventInfo.GetDefaultEventInfo();
		// Event id 1 also centres the reward base horizontally and hides the BP sprite.
		if(ej.EventId == 1){
			var rb = tm.Find("Sprite_RewardBase");
			rb.localPosition = new Vector3(0f, rb.localPosition.y);
			tm.Find("Sprite2D_BP").gameObject.SetActive(false);
		}
	}

	public void OnCloseClick()
	{
		// When the window was opened from the stage select, closing also starts the scene change
		// back to EventStageSelect; in both cases the layer is released and the main window
		// hidden.
		var transferFromStageSelect = Common.instance.getShared<string>("TransferFromStageSelect", null);
		if (transferFromStageSelect != null) {
			// Dump before 'start' to keep the correct order.
			GuiCameraLayerMaskManager.Dump();
			Common.instance.sceneChanger.start("EventStageSelect", /*framedelay*/ true);
		}

		releaseLayer();
		mainWindow.Hide();
	}

	public void Scroll(bool forward)
	{
		// The target must be in availableSheetIds; the fetch passes retrieveFlag false, so it
		// keeps using the event API once eventFlag is set.
		int n = forward ? next : prev;
		if (availableSheetIds.Contains(n))
		{
			StartCoroutine(getBingo(false, n));
		}
	}

	public void OnMissionClick()
	{
		// Finds which group the clicked cell belongs to; the index in that object array is the
		// index of its mission, because missionOption filled both in the same order.
		UIButton uib = UIButton.current;
		int pi = Array.IndexOf(missionObj_default, uib.gameObject);
		int fi = Array.IndexOf(missionObj_finish, uib.gameObject);
		int ub = Array.IndexOf(missionObj_unfinish, uib.gameObject);
		// Starts from an empty mission, which is replaced by the entry from whichever group
		// contains the clicked button.
		UserBingoMission n = new UserBingoMission(); ;
		n = pi >= 0 ? userBingoMissionsDefault[pi] : n;
		n = fi >= 0 ? userBingoMissionsFinish[fi] : n;
		n = ub >= 0 ? userBingoMissionsUnfinish[ub] : n;
		if (n != null)
		{
			missionView.Show(n.missionId);
			// Showing a mission reveals the hint button, which opens mvStandalone for that
			// mission.
			enableHintButton(true);
		}
	}

	/// <summary>
	/// Empty; initialize calls it after showing the main window.
	/// </summary>
	public void shadowShow() { }

	private void enableHintButton(bool enabled)
	{
		foreach (GameObject obj in hint)
		{
			obj.SetActive(enabled);
		}
	}
}
