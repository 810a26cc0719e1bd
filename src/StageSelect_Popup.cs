/*
 * Drives a stage-detail popup. Awake finds child widgets by fixed path names and wires the button
 * callbacks. Start fills the item slots from the user's inventory, and it can reopen the popup at
 * once when a shared flag is set. SetupStage fills the upper panel for one stage, and the IsActive
 * setter opens and closes the popup, resetting the item selection on open. Item buttons toggle
 * per-item use flags in itemUseFlag, which Play copies into shared data before loading the Game
 * scene. Subclasses supply the stage lookup by id, the number label and the intro text.
 */
using UnityEngine;
using System.Collections.Generic;

// 例：ステージ選択ポップアップのベースクラス
public abstract class StageSelect_Popup : WindowCluster {
    const string DEFAULT_MESSAGE = "NoItemSelected";

    /// <summary>
    /// Maps a stage goal value to the localization key for the clear-condition text. SetupStage
    /// indexes it by DataStage.goal, so a goal that is not among these keys (for example 3) throws
    /// KeyNotFoundException.
    /// </summary>
    static Dictionary<int, string> termTemplate
        = new Dictionary<int, string> {
            {0, "ClearTerm1"},
            {1, "ClearTerm2"},
            {2, "ClearTerm3"},
            {4, "ClearTerm4"},
            {8, "ClearTerm5"},
            {16, "ClearTerm6"}
        };

    /// <summary>
    /// Item ids shown in the slots, in slot order, and slot i uses the button under Item_(i+1).
    /// Awake creates one button per positive id, and Start and RefreshItemCount index itemButtons
    /// by the same positions, so entries must stay aligned with the buttons.
    /// </summary>
    static int[] itemList = new int[] { 201, 202, 203 };

    StatusControllerNGUI status = null;
    Map map = null;
    StageRank rank = null;

    protected Window main = null;
    protected Transform upper = null;
    protected Transform lower = null;

    UITexture stageView = null;
    UILabel stageIdText = null;
    UILabel stageNameText = null;
    UILabel termText = null;
    UISprite pin = null;
    UIButton hqButton = null;

    UISprite itemHeading = null;
    UILabel itemMessage = null;
    UI2DSprite itemIcon = null;
    UIButton[] itemButtons = null;

    /// <summary>
    /// Count of items currently flagged for use. Item adds or removes one per toggle, and
    /// clearItemSelection sets it back to 0.
    /// </summary>
    int selected = 0;
    int currentStage = 0;
    string currentStageName = string.Empty;
    GameObject[] stars = null;
    /// <summary>
    /// Use flag per item id, read by Play to build the ItemInUse list. Item reads it with the
    /// indexer, so each id must already have been seeded by Start or clearItemSelection.
    /// </summary>
    Dictionary<int, bool> itemUseFlag = new Dictionary<int, bool>();

    /// <summary>
    /// Set while a stage start request is in flight so that repeated Play taps are ignored. Only
    /// the failure callback clears it.
    /// </summary>
    bool underProcess = false;

    /// <summary>
    /// Seconds accumulated by Update, used only for the HQ button blink.
    /// </summary>
    float timer = 0f;

    /// <summary>
    /// 表示状態の変化に応じたポップアップ本体の制御
    /// </summary>
    bool isActive = false;
    public bool IsActive {
        get {
            return isActive;
        }
        // Opening clears the item flags and sets up the rank for currentStage before clenchLayer,
        // and closing calls releaseLayer. map.ToggleEvent runs on every assignment, even when the
        // value assigned is the one already held.
        set {
            isActive = value;
            main.Show(value);
            map.ToggleEvent();
            if (value) {
                clearItemSelection();
                rank.Setup(currentStage);
                clenchLayer(main);
            } else {
                releaseLayer();
            }
        }
    }

    public Window Main {
        get {
            return main;
        }
    }

    /// <summary>
    /// Every Find path below must exist under this object, since each result is dereferenced at
    /// once.
    /// </summary>
    protected void Awake() {
        // 各種コンポーネントの取得
        status = FindObjectOfType<StatusControllerNGUI>();
        map = FindObjectOfType<Map>();

        main = new Window(this, transform.Find("Main"));
        upper = main.Transform.Find("Upper");
        lower = main.Transform.Find("Lower");
        rank = lower.GetComponent<StageRank>();

		stageView = upper.Find("Texture_StageView").GetComponent<UITexture>();
		stageIdText = upper.Find("Label_Number").GetComponent<UILabel>();
		stageNameText = upper.Find("Label_Name").GetComponent<UILabel>();
		termText = upper.Find("Label_ClearTerm").GetComponent<UILabel>();
		pin = upper.Find("Sprite_Number").GetComponent<UISprite>();
		hqButton = upper.Find("Button_HqUpgrade").GetComponent<UIButton>();
		UIButton close = upper.Find("Button_Close").GetComponent<UIButton>();
		UIButton play = upper.Find("Button_Play").GetComponent<UIButton>();
        UIButton setbp = upper.Find("Button_SetBP").GetComponent<UIButton>();

		hqButton.onClick.Add(new EventDelegate(Hq));

		close.onClick.Add(new EventDelegate(Close));
		play.onClick.Add(new EventDelegate(Play));
        setbp.onClick.Add(new EventDelegate(SetBp));
		
		// Counts the positive ids; with the three ids listed this gives three buttons.
		int minItems = 0;
		
		for (int i = 0; i < itemList.Length; i++) {
			if (itemList[i] > 0) {
				minItems++;
			}
		}
		
		itemButtons = new UIButton[minItems];
		
		Transform itembox = upper.Find("ItemBox");
		itemHeading = itembox.Find("Sprite_ItemHeading").GetComponent<UISprite>();
        itemIcon = itembox.Find("Sprite2D_Icon").GetComponent<UI2DSprite>();
		itemMessage = itembox.Find("Label_Message").GetComponent<UILabel>();
		
		for (int i = 0; i < itemButtons.Length; i++) {
			UIButton button = itembox.Find("Item_" + (i + 1) + "/Sprite_Box").GetComponent<UIButton>();
			button.onClick.Add(new EventDelegate(this.Item));
			itemButtons[i] = button;
		}
		
		// Star objects are children of Stars named 1, 2 and so on up to MAX_STAGE_STAR.
		stars = new GameObject[UniversalConstants.MAX_STAGE_STAR];
		
		Transform starBase = upper.Find("Stars");
        for(int i = 0; i < UniversalConstants.MAX_STAGE_STAR; ++i)
            stars[i] = starBase.Find((i + 1).ToString()).gameObject;
    }
	
	protected void Start() {
        itemIcon.sprite2D = null;
        itemMessage.text = string.Empty;
		for(int i = 0; i < itemButtons.Length; ++i) {
			int itemId = itemList[i];
			Transform box = itemButtons[i].transform.parent;
			UI2DSprite icon = box.Find("Sprite2D_Icon").GetComponent<UI2DSprite>();
			UILabel count = box.Find("Label_Number").GetComponent<UILabel>();
            // A negative id blanks and disables its slot. Otherwise the slot gets the icon, the
            // owned count ("0" when the user has no record) and an unset use flag.
            if (itemId < 0)
            {
                icon.sprite2D = null;
                count.text = string.Empty;
                itemButtons[i].isEnabled = false;
                checkItem(i, false);
            }
            else
            {
                BonusSprites.Fill(icon, "i_" + itemId);
                UserItem item = Common.userData.UserItemList.Find((UserItem n) => { return n.itemId == itemId; });
                count.text = item != null ? item.num.ToString() : "0";
                itemUseFlag[itemId] = false;
                checkItem(i, false);
            }
		}
		
		//ステージ選択トランジションタイプ判定
		if(Common.instance.getShared<string>("TransferFromStageSelect", null) != null) {
			SetupStage (Common.gameConfig.StageId);
			Common.instance.removeShared ("TransferFromStageSelect");

			isActive = true;
			map.ToggleEvent ();
			main.Show ();
			rank.Setup (Common.gameConfig.StageId);
			clenchLayer (main);
		}
	}

    protected void Update()
    {
        timer += Time.deltaTime;
        DataUserBase db = Common.masterData.GetDataUserBase(Common.userData.BaseLevel);
        int price = db.nextGold;
        int gold = Common.userData.Gold;
        Color c = new Color(1f, 1f, 1f);
        if (gold >= price)
        {
            if(Common.userData.BaseLevel == 1 || price > 0)
            {
                // t runs from 0 to 99 once per second: timer 2.37 gives 37 and a grey button,
                // while timer 2.81 gives 81 and white. The button therefore blinks once a second
                // while gold reaches nextGold and either BaseLevel is 1 or the price is positive.
                int t = (int)(timer * 100f) % 100;
                if(t < 50) c = new Color(0.4f, 0.4f, 0.4f);
            }
        }
        hqButton.defaultColor = c;
    }

	/// <summary>
	/// Hook for subclasses to turn an id into stage data; Start calls it with gameConfig.StageId.
	/// </summary>
	public virtual void SetupStage(int id) {
    }
	
	/// <summary>
	/// Records the stage as currentStage, which Play and the IsActive setter use.
	/// </summary>
	public void SetupStage(DataStage ds, UserStage us) {
		currentStage = ds.id;
		stageView.mainTexture = Resources.Load<Texture>("Sprites/Stage/BG/cult_BG" + ds.bgId);
		stageIdText.text = getStageNumberText(currentStage);
		stageNameText.text = ds.name;
        currentStageName = ds.name;
		// goal_param1 and goal_param2 fill placeholders {0} and {1} of the localized template.
		termText.text = string.Format(Localization.Get(termTemplate[ds.goal]), ds.goal_param1, ds.goal_param2);
		pin.color = UniversalConstants.StageClearGoalColor[ds.goal];
		foreach(int itemId in itemList) {
			RefreshItemCount(itemId);
		}

		// A missing user record counts as zero stars. With star 2, stars 0 and 1 show and star 2
		// is hidden.
		int star = us == null ? 0 : us.star;
		for(int i = 0; i < 3; ++i) {
			stars[i].SetActive(i < star);
		}
		
		loadStageIntro(ds.comment);
	}

	protected virtual void loadStageIntro(string intro) {}
	
	/// <summary>
	/// The default label is one-based, so id 0 shows "1".
	/// </summary>
	protected virtual string getStageNumberText(int id) {
		return (id + 1).ToString();
	}

    public void Close()
    {
        IsActive = false;
    }
	public void Play() {
        SoundManager.Instance.PlaySE(SeAssetNumber.UiClick01);

        // With neither extra life nor normal life left, the status controller takes over and no
        // request is sent.
        if (Common.userData.ExtraLife <= 0 && Common.userData.Life <= 0)
        {
            status.ProbeHeart();
            return;
        }
       
        if (underProcess || rank.Busy) {
            // ボタンが押された瞬間,many tapされると、
            // ゲームに入るWWWがmany回来て、
            // ロードも含めて30~40秒かかる状況が発生する。
            return;
        }
        // Input is blocked on this object while the request runs. The failure path calls
        // releaseLayer, and the success path calls GuiCameraLayerMaskManager.Dump before the scene
        // change.
        underProcess = true;

        // ステージ開始APIには、DataStage.Eventフラグによって取得する情報が変わるという
        // 特性がある。
        // 通信中(isLoading==true)時の入力をブロックする.
        eventLayerStackIdStack.Push(
                        GuiCameraLayerMaskManager.SetEventLayerMask(gameObject,
                            GuiCameraLayerMaskManager.Mask.None));

        StartStage.Open(
            currentStage,
            (bool eventFlag) => {
                // ステージIDの通信に成功
                status.UpdateLifeWithEffect();
                status.CheckHeartRecovered();

                // Waits one second after the life update before collecting the checked items and
                // loading Game.
                StartCoroutine(new DelayedDelegate(1.0f,()=>{
                    // 状態の更新成功, シーン遷移

                    // 使用チェックが入っているアイテムをUserDataに保存
                    List<int> itemInUse = new List<int>();
                    // Only items whose flag is still set go into ItemInUse.
                    foreach (int itemId in itemUseFlag.Keys) {
                        if (itemUseFlag[itemId]) itemInUse.Add(itemId);
                    }
                    Common.instance.setShared("ItemInUse", itemInUse.ToArray());

                    // コンテンツイベントフラグを伝える.この動作はシェアードを通して行うことを基本合意とする
                    Common.instance.setShared("EventFlag", eventFlag);
                    Common.gameConfig.StageName = currentStageName;

                    // ここまで来るとロック解除をdumpしてもいいと思われ
                    GuiCameraLayerMaskManager.Dump();

                    Common.instance.sceneChanger.start("Game");
                }));
            },
            (GameAPIResult.ResultCode rc) => {
                // ステージの情報を参照する→失敗
                underProcess = false;
                releaseLayer();
            }
        );
    }

    public void SetBp() {
        SoundManager.Instance.PlaySE_INC();
        // Closes this popup before the BP selection is shown.
        IsActive = false;
        BpSelect.Inst().Show();
    }

    public void Hq()
    {
        SoundManager.Instance.PlaySE_INC();
        HeadQuarterMini.Inst().Show();
    }

    /// <summary>
    /// Updates the count label of the slot that holds itemId; ids not in itemList change nothing.
    /// With forceUse, the slot's click handlers run as if it were tapped. UIButton.current is
    /// swapped in because Item finds its slot from it, then restored afterwards.
    /// </summary>
    public void RefreshItemCount(int itemId, bool forceUse = false)
    {
        for (int i = 0; i < itemList.Length; ++i)
        {
            int t = itemList[i];
            if (t != itemId) continue;
            UserItem item = Common.userData.UserItemList.Find((UserItem s) => { return s.itemId == itemId; });
            Transform box = itemButtons[i].transform.parent;

            box.Find("Label_Number").GetComponent<UILabel>().text = item == null ? "0" : item.num.ToString();

            if (forceUse)
            {
                UIButton tmp = UIButton.current;
                UIButton.current = itemButtons[i];
                foreach (EventDelegate ed in UIButton.current.onClick) ed.Execute();
                UIButton.current = tmp;
            }
        }
    }

    /// <summary>
    /// アイテムボタンが押された時の挙動定義
    /// </summary>
    public void Item()
    {
        // The slot comes from the button that raised the click, so Item must run from a click or
        // with UIButton.current set, as RefreshItemCount does.
        int index = System.Array.IndexOf<UIButton>(itemButtons, UIButton.current);
        int id = itemList[index];

        UserItem item = Common.userData.UserItemList.Find((UserItem s) => { return s.itemId == id; });
        bool num = item != null && item.num > 0;

        // When none are owned, a tap opens a purchase instead of toggling the item.
        if (!num)
        {
            //数０ --> 数量の少ない順に並べて先頭のショップIDを取る
            List<DataShop> dss = Common.masterData.ShopList.FindAll((DataShop s) => { return s.itemId == id; });
            if (dss.Count <= 0) return;

            // Sorts ascending by num: shops with num 10, 3 and 5 put the num 3 entry first.
            dss.Sort((DataShop ds1, DataShop ds2) => { return ds1.num - ds2.num; });
            status.Purchase(dss[0].shopId);
            return;
        }

        bool use = !itemUseFlag[id];
        itemUseFlag[id] = use;
        checkItem(index, use);
        selected += use ? 1 : -1;

        if (!use)
        {
            deselectItem();
        }
        else
        {
            DataItem di = Common.masterData.GetDataItem(id);
            itemMessage.text = di.comment;
            BonusSprites.Fill(itemIcon, "i_" + di.itemId);
            itemHeading.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The id parameter here is a slot index, not an item id. The method swaps the box sprite for
    /// every button state and shows the check mark when use is true.
    /// </summary>
    private void checkItem(int id, bool use)
    {
        UIButton button = itemButtons[id];
        Transform box = button.transform;
        UISprite boxSprite = box.GetComponent<UISprite>();
        GameObject check = box.parent.Find("Sprite_Check").gameObject;

        string spriteName = use ? "ItemBoxOnBase" : "ItemBoxBase";
        button.normalSprite = spriteName;
        button.hoverSprite = spriteName;
        button.pressedSprite = spriteName;
        check.SetActive(use);
    }

    private void deselectItem()
    {
        itemMessage.text = string.Empty;
        itemIcon.sprite2D = null;
        itemHeading.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unchecks every slot and clears its use flag, then restores the empty item message and
    /// heading.
    /// </summary>
    private void clearItemSelection()
    {
        for (int i = 0; i < itemButtons.Length; i++)
        {
            checkItem(i, false);
            itemUseFlag[itemList[i]] = false;
            selected = 0;
        }
        deselectItem();
    }
}
