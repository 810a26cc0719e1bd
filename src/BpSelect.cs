/*
 * Runs a formation screen for choosing one leader and up to two sub BPs from a scrollable reserve
 * list. Awake wires the buttons and finds the leader and sub items once, then Show pushes the main
 * layer and initialize resets press state before generateContent rebuilds the reserve list.
 * Presses on any item go through OnItemPress, which works with the shared BpCursor to select,
 * deselect, exchange or open the detail view, and interruptor replays a release after 800 ms when
 * a press is still held. Exchanges refresh the five attack slots, and Submit sends the three set
 * ids to the game API, recording positions locally only on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BpSelect : WindowCluster {

	/// <summary>
	/// Awake parses each sprite name in Sprites/button_formation into this enum and stores the
	/// sprite at that index, so sprite names must match these member names exactly.
	/// </summary>
	public enum ButtonSprite {
		Add_Disabled,
		Add_Normal,
		Add_Pressed,
		Remove_Disabled,
		Remove_Normal,
		Remove_Pressed
	}

	private class BpDisplaySlot {
		readonly static Color cPlus = new Color (0.176470590f, 0.862745166f, 1.00000000f); //2ddcff
		readonly static Color cZero = new Color (0.654902040f, 0.654902040f, 0.654902040f); //a7a7a7
		readonly static Color cMinus = new Color (1.00000000f, 0.211764723f, 0.211764723f); //ff3636
		/// <summary>
		/// Black at alpha 200/255 dims the sprite of a slot that is within max rank but not yet
		/// reached.
		/// </summary>
		readonly static Color cInactive = new Color (0f, 0f, 0f, 200f / 255f);
		const string ATTACK_ZERO = "-";
		const string DELTA_ZERO = "(-)";

		/// <summary>
		/// Last shown attack; -1 means there is no earlier value, so the next update shows a zero
		/// delta.
		/// </summary>
		int atk;
		UILabel labelAttack;
		UILabel labelDelta;
		UI2DSprite img;

		private BpDisplaySlot() {}

		public BpDisplaySlot(Transform t) {
			this.atk = -1;
			this.labelAttack = t.Find("Label_Attack").GetComponent<UILabel>();
			this.labelDelta = t.Find("Label_Diff").GetComponent<UILabel>();
			this.img = t.Find ("Sprite2D_BP").GetComponent<UI2DSprite>();
		}

		/// <summary>
		/// The delta is taken against the stored atk before it is overwritten. Example: stored 120,
		/// new 150 shows "(+30)" in cPlus, then new 140 shows "(-10)" in cMinus, because ToString
		/// supplies the minus sign. An inactive update stores its atk too, so after an inactive
		/// update with 0 the next active update shows its full attack as a positive delta.
		/// </summary>
		public void UpdateInfo(Sprite img, int atk, bool active = true) {
			this.img.sprite2D = img;
			this.img.color = active ? Color.white : cInactive;

			int delta = this.atk < 0 ? 0 : atk - this.atk;
			this.atk = atk;

			// The condition amounts to a null sprite or an inactive slot; both show "-" and an
			// empty delta.
			if (img == null || (img != null && !active)) {
				this.labelAttack.text = ATTACK_ZERO;
				this.labelDelta.text = string.Empty;
			}
			else {
				this.labelAttack.text = this.atk.ToString ();

				if (delta > 0) {
					this.labelDelta.text = "(+" + delta.ToString() + ")";
					this.labelDelta.color = cPlus;
				}
				else if (delta < 0) {
					this.labelDelta.text = "(" + delta.ToString() + ")";
					this.labelDelta.color = cMinus;
				}
				else {
					this.labelDelta.text = DELTA_ZERO;
					this.labelDelta.color = cZero;
				}
			}
		}
		public void Reset() {
			this.atk = -1;
		}
	}

	private class BpVisualizer {
		const int SLOT_NUM = 5;
		BpDisplaySlot[] slots;

		private BpVisualizer() {}

		/// <summary>
		/// Child transforms must be named "1" to "5"; a child named n fills slots[n-1], and any
		/// other name makes int.Parse throw or the index fall out of range.
		/// </summary>
		public BpVisualizer(Transform t) {
			this.slots = new BpDisplaySlot[SLOT_NUM];

			foreach (Transform slot in t) {
				int id = int.Parse (slot.name) - 1;

				this.slots [id] = new BpDisplaySlot (slot);
			}
		}

		/// <summary>
		/// args[0] is the leader. Each later entry adds its attack only to slots below its own
		/// rank.
		/// </summary>
		public void UpdateInfo(params UserBp[] args) {
			int cnt = args.Length;

			//ボスのため(足場はチェックする)
			if (cnt <= 0)
				return;

			UserBp leader = args [0];
			// The sprite sheet is picked by the leader's bpSetId, and each slot takes the sprite
			// named by its 1-based index.
			Sprite[] sprites = Resources.LoadAll<Sprite> (UniversalConstants.GetBpTexturePath (leader.bpSetId));

			for (int i = 0; i < SLOT_NUM; i++) {
				// Example: leader rank 3 and maxRank 4 with one sub of rank 2. Slots 0 and 1 sum
				// both attacks, slot 2 shows only the leader's attack, slot 3 shows a dimmed
				// sprite with 0, and slot 4 is empty.
				if (i < leader.rank) {
					int atk = leader.dataBps [i].attack;

					for (int j = 1; j < cnt; j++)
						atk += i < args [j].rank ? args [j].dataBps [i].attack : 0;

					this.slots[i].UpdateInfo(
						Array.Find<Sprite>(sprites, (Sprite s) => {return s.name == (i+1).ToString();}),
						atk, 
						true
					);
				}
				else if (i < leader.maxRank) {
					this.slots [i].UpdateInfo (Array.Find<Sprite> (
						sprites, 
						(Sprite s) => {return s.name == (i + 1).ToString ();}),
					                           0, 
					                           false);
				}
				else {
					this.slots [i].UpdateInfo (null, 0, false);
				}
			}
		}

		/// <summary>
		/// Clears each slot's stored attack so that deltas restart at "(-)" when the screen is
		/// opened again.
		/// </summary>
		public void Reset() {
			foreach (BpDisplaySlot b in this.slots)
				b.Reset ();
		}
	}

	/// <summary>
	/// Registers this type's prefab path in UniversalConstants.PrefabIndex before any instance is
	/// used.
	/// </summary>
	static BpSelect() {
		UniversalConstants.PrefabIndex[typeof(BpSelect)] = "Prefabs/UI/BpSelect";
	}

	const string itemPrefabPath = "Prefabs/BPSelect/BpItem";
	static Color buttonEnabledTextEffectColor = new Color(116f/255f, 121f/255f, 6f/255f);
	static Color buttonDisabledTextEffectColor = new Color(66f/255f, 66f/255f, 66f/255f);

	GameObject itemPrefab;
	Sprite[] buttonSprites;

	Window main;
	Window sortMenu;

	LeaderBpItem leader;
	SubBpItem sub1;
	SubBpItem sub2;

	BindedList<UserBp> reserves;

	UILabel detailButtonLabel;
	UIButton detailButton;
	ReserveBpItem nullBpItem;

	/// <summary>
	/// Press state shared by OnItemPress and interruptor: start time in ticks, whether the reserve
	/// list was dragged, whether a press is still unresolved, a counter identifying the latest
	/// press, and the object that was pressed.
	/// </summary>
	long timePressed;
	bool draggedDuringPress;
	bool pressed;
	int pressAutoInc;
	GameObject pressedObject;
	/// <summary>
	/// Converts screen pixels to UI root units. Example: a manualHeight of 720 on a 1440-pixel
	/// screen gives 0.5, so a 40-pixel drag counts as 20 units.
	/// </summary>
	float screenSelfCoordRatio;

	BpVisualizer visualizer;

	#region Instance Creation
	public static BpSelect Inst() {
		return WindowCluster.Get<BpSelect>();
	}
	#endregion

	#region Initialize
	void Awake() {
		// Prefab Load
		this.itemPrefab = Resources.Load<GameObject>(itemPrefabPath);
		this.main = new Window(this, this.transform.Find("Main"));
		this.sortMenu = new Window(this, this.transform.Find("SortMenu"));

		// グローバルアイコンだか足場だかその他部品
		Transform t = this.main.Transform;
		this.visualizer = new BpVisualizer(t.Find("DisplaySlots"));

		// Transform of Bottom Buttons
		UIButton closeButton = t.Find ("Button_Close").GetComponent<UIButton> ();
		UIButton sortButton = t.Find ("Button_Sort").GetComponent<UIButton> ();
		UIButton submitButton = t.Find ("Button_Submit").GetComponent<UIButton>();

		// Close plays the cancel sound and then hides the window through OnCloseClick.
		closeButton.onClick.Add(new EventDelegate(delegate() {
			SoundManager.Instance.PlaySE_NO();
			this.OnCloseClick();
		})); // OpenではなくHideを呼ぶ

		sortButton.onClick.Add(new EventDelegate(OnSortMenuClick));

		submitButton.onClick.Add(new EventDelegate(Submit));

		// 選択されたアイテム表示用のボタン
		this.detailButton = t.Find ("Button_Detail").GetComponent<UIButton> ();
		this.detailButtonLabel = t.Find("Label_Detail").GetComponent<UILabel>();
		this.detailButton.onClick.Add (new EventDelegate (OpenDetail));

		// ヘルプ
		var helpBtn = t.Find ("Button_Help").GetComponent<UIButton> ();
		helpBtn.onClick.Add(new EventDelegate(
			delegate {
				HelpWindow.Open(HelpWindow.Category.BpFormation);
			}
		));

		// Transform of Current Items
		t = t.Find ("Startup");

		this.leader = t.Find("Leader").gameObject.GetComponent<LeaderBpItem>();
		this.sub1 = t.Find("Sub1").gameObject.GetComponent<SubBpItem>();
		this.sub2 = t.Find("Sub2").gameObject.GetComponent<SubBpItem>();

		UIEventListener.Get(this.leader.gameObject).onPress = OnItemPress;
		UIEventListener.Get(this.sub1.gameObject).onPress = OnItemPress;
		UIEventListener.Get(this.sub2.gameObject).onPress = OnItemPress;

		t = this.sortMenu.Transform;
		// Every SortMenu child whose name starts with "Button_" becomes a sort option; OnSortClick
		// reads the sort type from the text after the underscore.
		foreach (Transform c in t) {
			if ((c.name.StartsWith("Button_"))) {
				UIButton bt = c.GetComponent<UIButton>();
				bt.onClick.Add(new EventDelegate(OnSortClick));
			}
		}

		Sprite[] spAll = Resources.LoadAll<Sprite>("Sprites/button_formation");
		// The array is sized by the number of sprites, so the sheet needs at least one more sprite
		// than the highest ButtonSprite index.
		this.buttonSprites = new Sprite[spAll.Length];
		foreach (Sprite s in spAll) {
			ButtonSprite key = (ButtonSprite) Enum.Parse(typeof(ButtonSprite), s.name);
			this.buttonSprites[(int)key] = s;
		}

		this.screenSelfCoordRatio = UIRoot.list[0].manualHeight / (float)Screen.height;
	}

	/// <summary>
	/// Dismisses any cursor, disables the detail button, clears the press state and the
	/// visualizer's deltas, shows the main window, and then rebuilds the content.
	/// </summary>
	void initialize() {
		BpCursor.Dismiss ();

		this.enableDetailButton (null);

		this.timePressed = 0;
		this.draggedDuringPress = false;
		this.pressed = false;
		this.pressAutoInc = 0;
		this.pressedObject = null;

		this.visualizer.Reset();

		this.main.Show();

		this.generateContent();
	}
	#endregion

	#region Item Generator
	void generateContent() {
		// Clear Last Content
		if (this.reserves != null)
			this.reserves.Clear();

		// Generate Actives
		this.leader.Data = UserBp.Leader;
		this.sub1.Data = UserBp.Sub1;
		this.sub2.Data = UserBp.Sub2;

		Transform t = this.main.Transform.Find ("ClippingPanel");
		UIScrollView sv = t.GetComponent<UIScrollView>();
		RandomIndexBilinearSpawner spawner = t.GetComponent<RandomIndexBilinearSpawner>();

		// Generate Reserves
		List<UserBp> list = new List<UserBp>();
		// A null entry is put first to act as the empty reserve choice; Traverse skips index 0 for
		// this reason.
		list.Add(null);
		list.AddRange(Common.userData.UserBpList);

		this.reserves = new BindedList<UserBp>(list, this.itemPrefab, spawner, delegate(GameObject go) {
			UIEventListener el = UIEventListener.Get(go);
			el.onPress = OnItemPress;
			el.onDrag = delegate(GameObject gObj, Vector2 delta) {this.draggedDuringPress = true;};

			ReserveBpItem item = go.GetComponent<ReserveBpItem>();
			// HookFlag is matched against the bpSetIds of the leader and the subs, and a value of
			// zero or less means no hook. A match hooks this reserve item to that active item. The
			// leader's Data is read without a null check, so a leader must be set.
			item.OnReserveBpItemDataBind += delegate(ReserveBpItem rbi) {
				int flag = rbi.HookFlag;
				if (flag <= 0)
					return;

				if (flag == this.leader.Data.bpSetId)
					rbi.Hook(this.leader);
				else if (this.sub1.Data != null && flag == this.sub1.Data.bpSetId)
					rbi.Hook(this.sub1);
				else if (this.sub2.Data != null && flag == this.sub2.Data.bpSetId)
					rbi.Hook(this.sub2);
			};
		});

		// The stored int is cast to the sort enum, and the enum name doubles as the localization
		// key for the sort label.
		UserBpComparer.SortType st = (UserBpComparer.SortType)Common.instance.appData.BpSortType;
		this.setSortLabelText (Enum.GetName (typeof(UserBpComparer.SortType), st));

		this.reserves.Sort (UserBpComparer.Get (st));

		// After sorting, the first item is taken as nullBpItem and its data is forced back to
		// null.
		this.nullBpItem = this.reserves[0].GetComponent<ReserveBpItem>();
		this.nullBpItem.Data = null;

		this.updateVisualizer ();

		sv.ResetPosition ();
	}
	#endregion

	#region Open / Close
	/// <summary>
	/// clenchLayer runs before initialize, and each call creates a new FormationTutorial object.
	/// </summary>
	public void Show() {
		this.clenchLayer(this.main);

		this.initialize ();

		FlyingMessage.Push (Localization.Get ("FlyingMsgFormation"));

		GameObject go = new GameObject ("FormationTutorial");
		go.AddComponent<FormationTutorial> ();
	}

	public void OnCloseClick() {
		this.releaseLayer();
		this.main.Hide();

		// If a StageInfo exists it is reactivated; otherwise the flying message pushed in Show is
		// retrieved.
		StageInfo si = FindObjectOfType<StageInfo>();
		if (si != null)
			si.IsActive = true;
		else
			FlyingMessage.Retrieve ();
	}
	#endregion

	#region Sort
	public void OnSortMenuClick() {
		this.clenchLayer(this.sortMenu);
		this.sortMenu.Show();
	}

	public void OnSortClick() {
		this.releaseLayer();
		this.sortMenu.Hide();

		// UIButton.current is the clicked sort button, so "Button_X" yields "X".
		string goName = UIButton.current.gameObject.name;
		string ttype = goName.Substring(goName.IndexOf('_')+1);

		this.setSortLabelText (ttype);

		UserBpComparer.SortType st = (UserBpComparer.SortType)Enum.Parse(typeof(UserBpComparer.SortType), ttype);

		// The label is updated on every click, but the cursor is cleared and the sort is saved and
		// reapplied only when the type actually changes.
		if (Common.instance.appData.BpSortType != (int)st) {
			BpCursor.Dismiss ();
			this.enableDetailButton (null);

			Common.instance.appData.BpSortType = (int)st;
			Common.instance.SaveAppData ();

			reserves.Sort (UserBpComparer.Get (st));
		}
	}

	void setSortLabelText(string sortType) {
		UILabel label = this.main.Transform.Find("Label_Sort").GetComponent<UILabel>();
		label.text = Localization.Get (sortType);
	}
	#endregion

	#region Submit
	public void Submit() {
		SoundManager.Instance.PlaySE(2);
		StartCoroutine(submit());
	}

	IEnumerator submit() {
		// An empty sub slot is sent as id 0.
		int bpConnectId = Common.instance.gameAPI.SetUseUserBps(this.leader.Data.bpSetId,
		                                                        this.sub1.Data != null ? this.sub1.Data.bpSetId : 0,
		                                                        this.sub2.Data != null ? this.sub2.Data.bpSetId : 0);
		// Polls once per frame until the API call finishes. On a failure code the coroutine stops
		// without changing local data and without closing the window.
		while(Common.instance.gameAPI.IsLoading) {
			yield return null;
		}

		if (Common.instance.gameAPI.PopResultCode(bpConnectId) != GameAPI.ResultCode.SUCCESSED) {
			yield break;
		}

		// On success the useFlag values 1, 2 and 3 mark leader, sub1 and sub2, and a sub slot left
		// empty is cleared instead.
		this.leader.Data.useFlag = 1;
		this.leader.Data.TakePosition();

		if (this.sub1.Data != null) {
			this.sub1.Data.useFlag = 2;
			this.sub1.Data.TakePosition();
		}
		else {
			UserBp.ClearSub1();
		}

		if (this.sub2.Data != null) {
			this.sub2.Data.useFlag = 3;
			this.sub2.Data.TakePosition();
		}
		else {
			UserBp.ClearSub2();
		}

		MyPageInit mp = FindObjectOfType<MyPageInit>();
		if (mp != null)
			mp.ChangeAvatar();

		this.OnCloseClick();
	}
	#endregion

	#region Select Handlers
	void enableDetailButton(BpItem item) {
		if (item == null || item.Data == null) {
			this.detailButton.isEnabled = false;
			this.detailButtonLabel.effectColor = buttonDisabledTextEffectColor;
		}
		else {
			this.detailButton.isEnabled = true;
			this.detailButtonLabel.effectColor = buttonEnabledTextEffectColor;
		}
	}

	/// <summary>
	/// When a sub item is selected, its data is copied onto nullBpItem, and Deselect paths reset it
	/// to null.
	/// </summary>
	void selectItem(BpItem item) {
		SoundManager.Instance.PlaySE(16);
		item.Select();
		BpCursor.Select(item);

		if (item is SubBpItem)
			this.nullBpItem.Data = item.Data;

		this.enableDetailButton(item);
	}

	/// <summary>
	/// A press-down records time and target and starts interruptor. A release then does one of
	/// three things: if a drag happened it only restores color; if a tap happened it selects,
	/// deselects or exchanges; if it was a long press it selects and opens BpView. The pressed flag
	/// ensures that only the first release after a press-down is handled.
	/// </summary>
	public void OnItemPress(GameObject go, bool isDown) {

		// Press 開始。ここではタイマーなどのリセットを行い、
		// Press 解除のタイミングで計算する

		if (isDown) {
			this.timePressed = System.DateTime.Now.Ticks;
			this.draggedDuringPress = false;
			this.pressed = true;

			this.pressAutoInc++;

			this.pressedObject = go;

			go.GetComponent<BpItem>().TweenColorOnPressDown();

			//画面プレスしたままだと、onpressがfalseにならず画面周りのdrag処理がきかないため
			//coroutineでプレスをリリースする
			StartCoroutine(interruptor(UICamera.currentTouch, UICamera.current, pressAutoInc));

			return;
		}

		if (this.draggedDuringPress) {
			go.GetComponent<BpItem>().TweenColorOnPressUp();
			return;
		}

		// isDown が false の場合、Press が解除された際に必ず
		// go == FocusedObject か確認
		// なぜなら、ドラッグの判定をスクロールビューが取り合っているので
		// Press 解除はスクロールビュー上だがドラッグと判断した場合に
		// 強制的にタッチを奪ってしまう。
		// その場合 FocusedObject は null となる

		// 上記の理由から、FocusedObject チェックは廃止
		// Press していたか Press をキャンセルしているかの確認に置き換える

		if (!this.pressed)
			return;
		this.pressed = false;

		// 0.8 seconds separates a tap from a long press, which matches the 800 ms used by
		// interruptor.
		double ts = TimeSpan.FromTicks(System.DateTime.Now.Ticks - this.timePressed).TotalSeconds;

		BpItem item = go.GetComponent<BpItem>();

		if (ts < 0.8) {
			// タップ

			// タッチされた位置がスプラッシュの判定枠外だったら
			//（=スプラッシュの判定枠内で長いことドラッグしてタッチを離した）
			//スプラッシュを反応させない
			float currentDistance = UICamera.currentTouch.totalDelta.magnitude * screenSelfCoordRatio;

			// The total touch movement is scaled to UI units and compared with the camera's click
			// threshold, so a press that moved too far does nothing more than restore color.
			if (currentDistance > UICamera.current.mouseClickThreshold)  {
				go.GetComponent<BpItem>().TweenColorOnPressUp();
				return;
			}

			// With a cursor present, tapping the same item deselects it, tapping an item it can
			// exchange with swaps them and refreshes the attack slots, and tapping another
			// selectable item moves the selection. Any other tap plays the rejection sound.
			if (BpCursor.Current != null) {
				if (BpCursor.Current == item) {
					// 今あるキーリストをクリアする
					BpCursor.Dismiss();
					go.GetComponent<BpItem>().TweenColorOnPressUp();

					SoundManager.Instance.PlaySE(16);

					this.nullBpItem.Data = null;
					this.enableDetailButton(null);
				}
				else if (BpCursor.Current.canExchange(item)) {
					// Exchangeする
					item.ClearTween(); //exchangeに入ったらOnPressUpに入れないので、強制的にクリアする。
					BpCursor.Current.Exchange(item);
					BpCursor.Dismiss();

					SoundManager.Instance.PlaySE(12);

					this.nullBpItem.Data = null;
					this.enableDetailButton(null);

					this.updateVisualizer();
				}
				else if (item.canSelect()) {
					// 選択リストを差し替える
					this.selectItem(item);
					go.GetComponent<BpItem>().TweenColorOnPressUp();
				}
				else {
					//SE選択不可
					SoundManager.Instance.PlaySE(15);
					go.GetComponent<BpItem>().TweenColorOnPressUp();
				}
			}
			else if (item.canSelect()) {
				// 選択リストを差し替える
				this.selectItem(item);
				go.GetComponent<BpItem>().TweenColorOnPressUp();
			}
			else {
				//SE選択不可
				SoundManager.Instance.PlaySE(15);
				go.GetComponent<BpItem>().TweenColorOnPressUp();
			}
		}
		else {
			// 長押し
			if (item.canSelect()) {
				// 今あるキーリストをクリアする
				if (!item.Equals(BpCursor.Current))
					selectItem(item);

				go.GetComponent<BpItem>().TweenColorOnPressUp();

				SoundManager.Instance.PlaySE(17);

				// ダイアログを表示する
				if (item.Data != null)
					BpView.Inst().Show(item.Data);
			}
		}
	}

	/// <summary>
	/// Waits frame by frame, and after 800 ms replays a release for the press identified by
	/// pressId.
	/// </summary>
	IEnumerator interruptor(UICamera.MouseOrTouch mot, UICamera uiCam, int pressId) {
		
		DateTime start = System.DateTime.Now;
		
		while (true) {

			yield return null;

			DateTime now = System.DateTime.Now;
			TimeSpan ts = now.Subtract(start);
			
			if (ts.TotalMilliseconds > 800f) {

				//オートインクリメントを獲得してるのが最後のプレスだった場合
				if (this.pressAutoInc == pressId) {

					//長押しのデータをそのまま踏襲し、totalDelta のみゼロにしておく
					mot.totalDelta = Vector2.zero;
					
					// OnItemPress reads UICamera.currentTouch and UICamera.current, so these are
					// swapped to the saved touch and camera for the call and restored afterwards.
					UICamera.MouseOrTouch oriMot = UICamera.currentTouch;
					UICamera oriCam = UICamera.current;
					
					UICamera.currentTouch = mot;
					UICamera.current = uiCam;
					
					UIEventListener el = UIEventListener.Get(this.pressedObject);
					el.onPress(this.pressedObject, false);
					
					UICamera.currentTouch = oriMot;
					UICamera.current = oriCam;
				}

				break;
			}
		}
	}
	#endregion

	#region Details
	/// <summary>
	/// Shows the cursor's data; the detail button is enabled only after selectItem runs with an
	/// item that has data.
	/// </summary>
	public void OpenDetail() {
		SoundManager.Instance.PlaySE(17);
		BpView.Inst().Show(BpCursor.Current.Data);
	}

	public void OnDetailsClose() {
	}
	#endregion

	#region ButtonSprites
	public Sprite GetButtonSprite(ButtonSprite name) {
		return this.buttonSprites[(int) name];
	}
	#endregion

	#region Visualize
	/// <summary>
	/// Passes only the non-null members, with the leader first and sub1 before sub2, so the
	/// visualizer sees its args in slot order.
	/// </summary>
	void updateVisualizer() {
		if (this.sub1.Data == null) {
			if (this.sub2.Data == null)
				this.visualizer.UpdateInfo(this.leader.Data);
			else
				this.visualizer.UpdateInfo(this.leader.Data, this.sub2.Data);
		}
		else {
			if (this.sub2.Data == null)
				this.visualizer.UpdateInfo(this.leader.Data, this.sub1.Data);
			else
				this.visualizer.UpdateInfo(this.leader.Data, this.sub1.Data, this.sub2.Data);
		}
	}
	#endregion

	#region Other Input
	/// <summary>
	/// Wraps around the list. When Next returns null, the result is index 1, skipping the empty
	/// entry at 0. When Prev returns null, the result is the last entry.
	/// </summary>
	public UserBp Traverse(UserBp current, bool forward) {
		if (forward) {
			UserBp next = this.reserves.Next(current);

			if (next == null)
				next = this.reserves.GetDataAt(1);

			return next;
		}
		else {
			UserBp prev = this.reserves.Prev(current);

			if (prev == null)
				prev = this.reserves.GetDataAt(this.reserves.Count - 1);

			return prev;
		}
	}
	#endregion
}
