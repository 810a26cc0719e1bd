/*
 * Runs the shop window: it builds one row per shop entry of the chosen tab's shop types, wires
 * each row's buttons to purchasing, and rebuilds the rows after a purchase. The consumable tab
 * shows types 0 and 1, the durable tab type 2, where an item already held is marked as bought and
 * its buttons disabled. Show opens the window on the consumable tab, Purchase records the chosen
 * shop id and hands it to the status controller, and Refresh later rebuilds the list, first
 * playing a life-extension sequence when the bought item is 303.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ResolutionUtility;
using System;

public class Shop : WindowCluster {
	private const string itemPrefabPath = "Prefabs/Shop/ConsumableItem";
	private static Color cUnavailable;

	private StatusControllerNGUI status;

	private GameObject itemPrefab;

	private Window main;
	private UIScrollView scrollView;
	private UIButton consumableTab;
	private UISprite consumableSprite;
	private UIButton durableTab;
	private UISprite durableSprite;

	private GameObject[] spawns;
	private int[] filter;
	/// <summary>
	/// Maps each row's purchase and main buttons to their shop id so Purchase can tell which entry
	/// was clicked; cleared on every rebuild.
	/// </summary>
	private Dictionary<UIButton, int> buttons = new Dictionary<UIButton, int>();

	/// <summary>
	/// Shop id of the last purchase, read again by Refresh and refresh.
	/// </summary>
	private int selectedId;

	/// <summary>
	/// True while the list is being dragged, so a tab click during a drag is ignored.
	/// </summary>
	private bool underDrag;

	static Shop() {
		UniversalConstants.PrefabIndex[typeof(Shop)] = "Prefabs/UI/Shop";
		cUnavailable = new Color(0.25882354f, 0.25882354f, 0.25882354f);
	}

	public static Shop Inst() {
		return Get<Shop>();
	}

	void Awake() {
		status = FindObjectOfType<StatusControllerNGUI>();

		itemPrefab = Resources.Load<GameObject>(itemPrefabPath);

		Transform container = transform.Find("ItemList");

		main = new Window(this, container);

		scrollView = container.Find("ClippingPanel").GetComponent<UIScrollView>();
		consumableTab = container.Find("Tab_Consumable").GetComponent<UIButton>();
		consumableSprite = container.Find("Sprite_TabConsumable").GetComponent<UISprite>();
		durableTab = container.Find("Tab_Durable").GetComponent<UIButton>();
		durableSprite = container.Find("Sprite_TabDurable").GetComponent<UISprite>();

		consumableTab.onClick.Add(new EventDelegate(Tab));
		durableTab.onClick.Add(new EventDelegate(Tab));

		UIButton closeButton = container.Find("Button_Close").GetComponent<UIButton>();
		closeButton.onClick.Add(new EventDelegate(Close));

		underDrag = false;
		scrollView.onDragStarted = () => underDrag = true;
		scrollView.onDragFinished = () => underDrag = false;
	}

	public void Tab() {
		if (underDrag) {
			return;
		}

		// Tab handles both tab buttons, so the clicked button decides the tab; the chosen tab's
		// button is disabled and its highlight sprite shown.
		bool cons = UIButton.current == consumableTab;

		consumableTab.isEnabled = !cons;
		consumableSprite.gameObject.SetActive(cons);
		durableTab.isEnabled = cons;
		durableSprite.gameObject.SetActive(!cons);

		generateContents(cons ? new int[] { 0, 1 } : new int[] { 2 });

		FlyingMessage.RetrieveTill(0);
		FlyingMessage.Push(Localization.Get(cons ? "FlyingMsgShopConsumable" : "FlyingMsgShopDurable"));
	}

	private void generateContents(int[] filter) {
		// The filter is kept so refreshItems can rebuild the same tab.
		this.filter = filter;

		List<DataShop> tempShop = new List<DataShop>();
		foreach (var f in filter) {
			int shopType = f;
			List<DataShop> tmp = (Common.masterData.ShopList as List<DataShop>).FindAll(ds => ds.shopType == shopType);
			tempShop.AddRange(tmp);
		}

		// Rows are ordered by shop id across all selected types.
		tempShop.Sort((ds1, ds2) => ds1.shopId - ds2.shopId);

		// Old rows are destroyed before new ones are spawned.
		if (spawns != null) {
			foreach (var s in spawns) {
				Destroy(s);
			}
			spawns = null;
		}

		scrollView.ResetPosition();

		spawns = new GameObject[tempShop.Count];

		buttons.Clear();

		Transform trans = scrollView.transform;
		// One delegate is shared by every button; Purchase tells them apart through
		// UIButton.current and the buttons map.
		EventDelegate eventDelegate = new EventDelegate(Purchase);

		Sprite[] itemIcons = Resources.LoadAll<Sprite>("Sprites/cult_ITEMS");
		Sprite iconPanel = Resources.Load<Sprite>("Sprites/Stage/Tile/cult_BGPANEL100");

		LinearSpawner linearSpawner = trans.GetComponent<LinearSpawner>();
		// The spawner's array replaces the one allocated above.
		spawns = linearSpawner.Spawn(itemPrefab, tempShop.Count);

		for (int i = 0; i < tempShop.Count; ++i) {
			DataShop dataShop = tempShop[i];
			GameObject go = spawns[i];

			var tmp = Common.userData.UserItemList as List<UserItem>;
			UserItem haveItems = tmp.Find(n => n.itemId == dataShop.itemId);
			int itemHaveNum = haveItems == null ? 0 : haveItems.num;

			// Only type 2 entries can count as bought, and only when the user holds at least one
			// of the item.
			bool alreadyPurchased = dataShop.shopType == 2 && itemHaveNum > 0;

			Transform t = go.transform;

			UILabel itemNameLabel = t.Find("Label_Name").GetComponent<UILabel>();
			UILabel holdingLabel = t.Find("Label_Holding").GetComponent<UILabel>();
			UILabel priceLabel = t.Find("Label_Price").GetComponent<UILabel>();
			UILabel commentLabel = t.Find("Label_Comment").GetComponent<UILabel>();

			UI2DSprite iconSprite = t.Find("Sprite2D_Icon").GetComponent<UI2DSprite>();
			GameObject saleSprite = t.Find("Sprite_Sale").gameObject;
			UIButton purchaseButton = t.Find("Button_Purchase").GetComponent<UIButton>();
			UIButton mainButton = go.GetComponent<UIButton>();

			itemNameLabel.text = dataShop.name;
			holdingLabel.text = itemHaveNum.ToString();
			priceLabel.text = dataShop.price.ToString();
			commentLabel.text = dataShop.comment;

			purchaseButton.onClick.Add(eventDelegate);
			mainButton.onClick.Add(eventDelegate);

			purchaseButton.isEnabled = !alreadyPurchased;
			mainButton.isEnabled = purchaseButton.isEnabled;

			buttons.Add(purchaseButton, dataShop.shopId);
			// Both buttons of a row map to the same shop id.
			buttons.Add(mainButton, dataShop.shopId);

			saleSprite.SetActive(dataShop.sale != 0);

			// アイコン読み込みファイルが仕様と異なるため、暫定対応
			Sprite iconSpt = null;
			string spriteFile = null;
			// Items without an icon table entry get the panel sprite; an entry whose name matches
			// no loaded sprite leaves the icon null.
			if (UniversalConstants.ItemIcon.ContainsKey(dataShop.itemId))
			{
				spriteFile = UniversalConstants.ItemIcon[dataShop.itemId];
				iconSpt = Array.Find<Sprite>(itemIcons, (Sprite s) => s.name == spriteFile);
			}
			else
			{
				iconSpt = iconPanel;
			}
			// --- ここまで ---

			iconSprite.sprite2D = iconSpt;

			UISprite panelSprite = t.Find("Sprite_IconBase").GetComponent<UISprite>();
			panelSprite.spriteName = dataShop.GetBackgroundSprite();

			// Bought rows relabel the purchase button and give it a dimmed outline colour and
			// another disabled sprite.
			if (alreadyPurchased) {
				UILabel purchaseLabel = t.Find("Label_Purchase").GetComponent<UILabel>();
				purchaseLabel.text = Localization.Get("AlreadyBought");

				purchaseLabel.effectColor = cUnavailable;
				purchaseButton.disabledSprite = "cult_RESULTBUT006";
			}

			UISprite priceSprite = go.transform.Find("Sprite_PriceIcon").GetComponent<UISprite>();
			priceSprite.spriteName = dataShop.GetPayTypeSprite();
		}

		// The view is reset a second time once the new rows exist.
		scrollView.ResetPosition();
	}

	public void Show() {
		clenchLayer(main);
		
		main.Show();
		generateContents(new int[] { 0, 1 });

		// Tab reads UIButton.current, so it is pointed at the consumable tab for the call and
		// restored afterwards; Tab rebuilds the rows again unless a drag is in progress.
		UIButton tmp = UIButton.current;
		UIButton.current = consumableTab;
		Tab();
		UIButton.current = tmp;
	}

	public void Close() {
		releaseLayer();

		main.Hide();

		FlyingMessage.Retrieve();
	}

	public void Purchase() {
		SoundManager.Instance.PlaySE_YES();

		// Throws if the current button is not one of the row buttons.
		selectedId = buttons[UIButton.current];
		status.Purchase(selectedId);
	}

	// API から返ってきたデータで更新
	// フレンドパスポート購入
	public void Refresh() {
		// Find returns null when no shop entry has selectedId, and reading itemId then throws.
		int itemId = (Common.masterData.ShopList as List<DataShop>).Find(s => s.shopId == selectedId).itemId;
		if (itemId == 303) {
			StartCoroutine(refresh());
		} else {
			refreshItems();
		}
	}

	/// <summary>
	/// Refresh starts this only for item 303, and the check is repeated, so a direct call for
	/// another item just rebuilds the rows.
	/// </summary>
	public IEnumerator refresh() {
		int itemId = (Common.masterData.ShopList as List<DataShop>).Find(s => s.shopId == selectedId).itemId;
		if (itemId == 303) {
			// Plays the effect, sets life and max life to 8 one second in, removes the effect a
			// second later, then waits until the status controller is no longer busy before
			// rebuilding.
			GameObject eff = Instantiate(Resources.Load<GameObject>("Effects/cult_EFFITEM006")) as GameObject;
			yield return new WaitForSeconds(1.0f);
			Common.userData.LifeMax = 8;
			Common.userData.Life = 8;
			status.ExtendLifeSlots();
			yield return new WaitForSeconds(1.0f);
			Destroy(eff);
			status.UpdateLifeWithEffect();
			status.CheckHeartRecovered();
			while (status.Busy) yield return 0;
		}
		refreshItems();
		yield break;
	}

	public void refreshItems() {
		// The scroll bar value is saved and restored so the list stays at the same place after the
		// rebuild.
		float y = scrollView.verticalScrollBar.value;
		generateContents(filter);
		scrollView.verticalScrollBar.value = y;
	}
}
