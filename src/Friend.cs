/*
 * Runs the friend screen as four child windows: list, ID search, found user and applied notice.
 * Button handlers switch between them, and coroutines call the server and wait on IsLoading. The
 * opened flag and the mask pushed by hold pair with release, so each path that opens the screen
 * must end in one release. searchOnly and closeAfterApply decide where the search close button and
 * the applied notice lead. An application can also arrive while the screen is closed, from the
 * invite card; then the notice closes the screen again.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

/// <summary>
/// フレンド画面．フレンドの一覧 (押すとその人の BP を見る)，ID で人を探してフレンド申請，受信箱と招待への入口．
/// 受信箱 (MailBox) と招待 (Ponzi) はこの画面を閉じて開き，閉じるとまたこの画面を出す．
/// </summary>
public class Friend : WindowCluster {
	private const string friendItemPrefabPath = "Prefabs/Friend/FriendItem";

	static Friend() {
		// Registers the prefab path for this type in the shared index when the class is first
		// used.
		UniversalConstants.PrefabIndex[typeof(Friend)] = "Prefabs/UI/Friend";
	}

	public static Friend Inst() {
		return Get<Friend>();
	}

	private GameObject friendItemPrefab;
	private GameObject[] items;

	private Window main;		// フレンド一覧
	private Window search;		// ID の入力
	private Window result;		// 見つかった人
	private Window applied;		// 申請した
	private UIInput idInput;

	private UserFriend found;	// 検索で見つかった人
	private bool opened;		// 画面が入力を預かっている間 true
	private bool searchOnly;	// 一覧を出さずに検索から開いた (OpenSearch)
	private bool closeAfterApply;	// 招待から申請した: 知らせを閉じると画面も閉じる

	private void Awake() {
		friendItemPrefab = Resources.Load<GameObject>(friendItemPrefabPath);

		Transform t = transform;
		main = new Window(this, t.Find("Main"));
		search = new Window(this, t.Find("Search"));
		result = new Window(this, t.Find("Result"));
		applied = new Window(this, t.Find("Applied"));

		t = main.Transform;
		t.Find("Button_Close").GetComponent<UIButton>().onClick.Add(new EventDelegate(Close));
		addWindowTransfer(t.Find("Button_Search").GetComponent<UIButton>(), main, search);
		t.Find("Button_Inbox").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate() {
			MailBox.Inst().Show(true);
		}));
		t.Find("Button_Invite").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate() {
			Ponzi.Inst().Show(true);
		}));

		t = search.Transform;
		idInput = t.Find("Input_Id").GetComponent<UIInput>();
		t.Find("Button_Search").GetComponent<UIButton>().onClick.Add(new EventDelegate(SearchStart));
		t.Find("Button_Close").GetComponent<UIButton>().onClick.Add(new EventDelegate(SearchClose));

		t = result.Transform;
		// Applies to the user kept in found by the last successful search; opened is true here, so
		// applyCommu takes the normal path.
		t.Find("Button_Apply").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate() {
			SearchSearch(found);
		}));
		// Closing the result window goes back to the search window, not to the list.
		addWindowTransfer(t.Find("Button_Close").GetComponent<UIButton>(), result, search);

		t = applied.Transform;
		t.Find("Button_OK").GetComponent<UIButton>().onClick.Add(new EventDelegate(AppliedOK));
	}

	/// <summary>
	/// 一覧を開く．
	/// </summary>
	public void Show() {
		// hold sets opened and pushes the mask before the list is built, so Close and SearchSearch
		// see the screen as open.
		hold();
		searchOnly = false;
		generateItems();
		main.Show();
		// The flying message pushed here is taken back by release, keeping the two paired.
		FlyingMessage.Push(Localization.Get("FlyingMsgFriend"));
	}

	/// <summary>
	/// 検索から開く (ハートやランキングで「フレンドがいない」時の案内から)．
	/// </summary>
	public void OpenSearch() {
		hold();
		searchOnly = true;
		search.Show();
		FlyingMessage.Push(Localization.Get("FlyingMsgFriend"));
	}

	/// <summary>
	/// 画面を閉じる．閉じている時は何もしない (受信箱は更新のたびに呼ぶ)．
	/// </summary>
	public void Close() {
		// Skipping when closed keeps release from undoing a layer this screen never pushed.
		if (!opened) {
			return;
		}
		release();
		main.Hide();
	}

	/// <summary>
	/// 見つかった人にフレンド申請する．招待の絆カード (Ponzi) からは画面を閉じたまま呼ばれ，
	/// 申請が済むとそのカードを閉じさせる．
	/// </summary>
	public void SearchSearch(UserFriend uf) {
		// !opened marks an application from the invite card: when the screen is closed, applyCommu
		// takes the bond path.
		StartCoroutine(applyCommu(uf, !opened));
	}

	/// <summary>
	/// フレンドの BP 表示 (BpView) が閉じた．
	/// </summary>
	public void BpDisplayClose() {
		// Shows again the list that a row click hid before opening BpView.
		main.Show();
	}

	public void SearchStart() {
		int userId;
		// マイページの ID は桁区切りで表示されている
		if (!int.TryParse(idInput.value, NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out userId)) {
			return;
		}
		StartCoroutine(searchCommu(userId));
	}

	public void SearchClose() {
		// Opened by OpenSearch, so there is no list to return to and the screen releases its hold.
		if (searchOnly) {
			release();
			search.Hide();
			return;
		}
		search.Hide();
		main.Show();
	}

	public void AppliedOK() {
		applied.Hide();
		// Invite path: the flag is cleared so a later normal application does not also close the
		// screen.
		if (closeAfterApply) {
			closeAfterApply = false;
			release();
		} else if (searchOnly) {
			search.Show();
		} else {
			main.Show();
		}
	}

	private void hold() {
		opened = true;
		// Each hold pushes one mask id onto eventLayerStackIdStack; release calls releaseLayer to
		// undo it.
		eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(gameObject));
	}

	private void release() {
		opened = false;
		releaseLayer();
		FlyingMessage.Retrieve();
	}

	private void generateItems() {
		// Destroys the previous rows first, so reopening the list does not stack duplicates.
		if (items != null) {
			foreach (GameObject go in items) {
				Destroy(go);
			}
		}

		Transform panel = main.Transform.Find("ClippingPanel");
		LinearSpawner spawner = panel.GetComponent<LinearSpawner>();
		UIScrollView scrollView = panel.GetComponent<UIScrollView>();

		int count = Common.userData.UserFriendList.Count;
		main.Transform.Find("Label_Count").GetComponent<UILabel>().text = count.ToString();
		// Spawns one row per friend; the count label and the rows come from the same list.
		items = spawner.Spawn(friendItemPrefab, count);
		for (int i = 0; i < count; i++) {
			UserFriend uf = Common.userData.UserFriendList[i];
			Transform t = items[i].transform;
			uf.FillForm(t);
			t.Find("Label_LastPlay").GetComponent<UILabel>().text = uf.GetLastPlayAt();
			// The lambda captures uf, which is declared inside the loop, so each row opens its own
			// friend's BP and not the last one's.
			t.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate() {
				main.Hide();
				BpView.Inst().ShowExt(UserBp.FromSetId(uf.bpSetId));
			}));
			t.GetComponent<UIDragScrollView>().scrollView = scrollView;
		}
		// Scrolls back to the start after the rows change.
		scrollView.ResetPosition();
	}

	private IEnumerator searchCommu(int userId) {
		int searchFriendConnectID = Common.instance.gameAPI.SearchFriend(userId);
		// Waits while any request is in flight, not only this one, then reads this request's
		// result by its id.
		while (Common.instance.gameAPI.IsLoading) {
			yield return 0;
		}
		GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode(searchFriendConnectID);
		if (rc != GameAPIResult.ResultCode.SUCCESS) {
			// 答えのあった失敗では見つからなかった人がキューに積まれている
			if (rc != GameAPIResult.ResultCode.TIME_OUT && rc != GameAPIResult.ResultCode.UNKNOWN &&
				rc != GameAPIResult.ResultCode.MAINTENANCE && rc != GameAPIResult.ResultCode.VERSION_UP) {
				Common.userData.PopUserFriend();
			}
			// After any failure the screen stays on the search window.
			yield break;
		}

		// On success, the friend that GameAPI's answer queued for this search becomes found for
		// the Apply button.
		found = Common.userData.PopUserFriend();
		found.FillForm(result.Transform);
		search.Hide();
		result.Show();
	}

	private IEnumerator applyCommu(UserFriend uf, bool fromBond) {
		int applyFriendConnectID = Common.instance.gameAPI.ApplyFriend(uf.friendId);
		while (Common.instance.gameAPI.IsLoading) {
			yield return 0;
		}
		// Any code other than SUCCESS counts as failure here.
		bool ok = Common.instance.gameAPI.PopResultCode(applyFriendConnectID) == GameAPIResult.ResultCode.SUCCESS;

		if (fromBond) {
			// The invite card is told the request finished before the result is checked, so it
			// hears back even on failure.
			Ponzi.Inst().BondCommuDone();
			if (!ok) {
				yield break;
			}
			// 招待から来た時は申請の知らせだけを出し，OK で閉じる
			hold();
			closeAfterApply = true;
			FlyingMessage.Push(Localization.Get("FlyingMsgFriend"));
		} else {
			if (!ok) {
				yield break;
			}
			// Normal path: the found-user window is hidden before the notice is shown.
			result.Hide();
		}

		// Both paths reach this point only on success, and the notice shows the applicant's name.
		applied.Transform.Find("Label_Name").GetComponent<UILabel>().text = uf.name;
		applied.Show();
	}
}
