/*
 * Drives one in-stage item button. It shows remaining uses as three limit marks, the owned count
 * as digit sprites, and a shop button when none are owned. A tap while unlocked and outside the
 * tutorial either opens the in-game purchase panel or posts a SelectItem notification. The
 * purchase path locks input and relies on the purchase-complete notification to unlock it. Use
 * spends one use and one item and reports the use to the game API, while tutorial notifications
 * dim and restore the visuals.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class Item : MonoBehaviour {
	public const int DEFAULT_LIMIT = 3;
	private const int CHILD_COUNT = 10;
	[SerializeField]
	private Item.ItemId id;
	private Color color;
	private GameObject itemImage;
	private StageTutorial tutorial;
	private GameObject[] limits;
	private SpriteRenderer[] numberChilds;
	private GameObject numberBase;
	private GameObject shopButton;
	private Sprite[] numberSprites;
	private StatusControllerNGUI statusController;
	private UIButton completeButton;
	private UIButton cancelButton;
	private UIButton crystalSuccessButton;
	private bool inShop;
	private StageScene scene;
	private ItemManager itemManager;

	public Item.ItemId Id {
		get {
			return id;
		}
		set {
			id = value;
		}
	}

	public bool IsSelected { get; set; }

	public int Limit { get; set; }

	public int Number { get; set; }

	void Awake() {
		color = gameObject.renderer.material.color;
		itemImage = transform.FindChild("item").gameObject;
		tutorial = GameObject.Find("Tutorial/Stage").GetComponent<StageTutorial>();
		// Limit marks are fixed at three, matching DEFAULT_LIMIT, and their children are named
		// limit_base1 to limit_base3.
		limits = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			limits[i] = transform.FindChild("limit_base" + (i + 1) + "/limit").gameObject;
			limits[i].SetActive(true);
		}
		// Only three digit children exist, so SetNumber can show counts up to 999.
		numberChilds = new SpriteRenderer[3];
		for (int j = 0; j < 3; j++) {
			numberChilds[j] = transform.FindChild("number/n" + j).GetComponent<SpriteRenderer>();
			numberChilds[j].gameObject.SetActive(false);
		}
		numberBase = transform.FindChild("number/number_Base").gameObject;
		shopButton = transform.FindChild("ShopButton").gameObject;
		statusController = GameObject.Find("SCN_StatusNGUI").GetComponent<StatusControllerNGUI>();
		Transform purchasePanel = GameObject.Find("PurchasePanel").transform;
		completeButton = purchasePanel.FindChild("ItemSuccess/Button_OK").GetComponent<UIButton>();
		cancelButton = purchasePanel.FindChild("ItemDetail/Button_Close").GetComponent<UIButton>();
		NotificationCenter.DefaultCenter.AddObserver(this, "OnTutorialBegin");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnTutorialEnd");
		scene = FindObjectOfType<StageScene>();
		itemManager = FindObjectOfType<ItemManager>();
	}

	private void Start() {
		numberSprites = new Sprite[10];
		for (int i = 0; i < 10; i++) {
			numberSprites[i] = HUD_Root.Instance.GetSprite("cult_HUDSCORENUMBER" + i);
		}
		NotificationCenter.DefaultCenter.AddObserver(this, "OnCallbackPurchaseCompleteInGame");
	}

	private void Update() {
	}

	public void Setup() {
		IsSelected = false;
		Limit = DEFAULT_LIMIT;
		inShop = false;
		for (int i = 0; i < 3; i++) {
			limits[i].SetActive(true);
		}
		iTween.FadeTo(itemImage, iTween.Hash("alpha", 1f, "time", 0.1f));
		iTween.FadeTo(shopButton, iTween.Hash("alpha", 1f, "time", 0.1f));
		for (int j = 0; j < 3; j++) {
			iTween.FadeTo(numberChilds[j].gameObject, iTween.Hash("alpha", 1f, "time", 0.1f));
		}
		for (int k = 0; k < 3; k++) {
			numberChilds[k].gameObject.SetActive(false);
		}
	}

	private void OnMouseUp() {
		if (SingletonMonoBehaviour<LockObject>.Instance.IsLock() || tutorial.IsTutorial) {
			return;
		}
		if (IsSelected) {
			return;
		}
		// KeshiKeshi taps are ignored while no stage entity reports IsBP.
		if (id == Item.ItemId.Id_KeshiKeshi) {
			if (scene.StageEntityList.Where(n => n.IsBP() == true).Count() == 0) {
				return;
			}
		}
		// With uses left but none owned, the tap opens the shop entry for this item id, if master
		// data has one. With uses and stock it posts SelectItem carrying the id, and with Limit 0
		// it does nothing.
		if (Limit != 0 && Number == 0) {
			int itemId = (int)id;
			DataShop dataShopByItemId = Common.masterData.GetDataShopByItemId(itemId);
			if (dataShopByItemId != null) {
				// Input stays locked until CoCallbackPurchaseComplete or CallbackPurchaseCancel
				// unlocks it.
				SingletonMonoBehaviour<LockObject>.Instance.Lock();
				statusController.Purchase(dataShopByItemId.shopId);
				statusController.transform.FindChild("SCN_StatusL1").gameObject.SetActive(true);
				inShop = true;
			}
		} else if (Limit > 0) {
			Hashtable hashtable = new Hashtable();
			hashtable.Add("item_id", Id);
			Hashtable param = hashtable;
			NotificationCenter.DefaultCenter.PostNotification(this, "SelectItem", param);
		}
	}

	public void OnCallbackPurchaseCompleteInGame(NotificationCenter.Notification param) {
		// Every Item observes this notification, so inShop limits the response to the item that
		// opened the shop. The count is refreshed only if the user now owns the item.
		if (inShop) {
			if (Common.userData.UserItemList.Where(n => n.itemId == (int)id).Count() > 0) {
				UserItem userItem = Common.userData.UserItemList.Where(n => n.itemId == (int)id).First();
				SetNumber(userItem.num);
				StartCoroutine(CoCallbackPurchaseComplete());
			} else {
				StartCoroutine(CoCallbackPurchaseComplete());
			}
		}
	}

	private IEnumerator CoCallbackPurchaseComplete() {
		yield return new WaitForSeconds(0.2f);
		statusController.transform.FindChild("SCN_StatusL1").gameObject.SetActive(false);
		SingletonMonoBehaviour<LockObject>.Instance.Unlock(false);
		inShop = false;
	}

	public void CallbackPurchaseCancel() {
		SingletonMonoBehaviour<LockObject>.Instance.Unlock(false);
	}

	public void Use() {
		// The per-stage limit and the owned count both drop by one. Nothing happens if either is
		// already zero.
		if (Number > 0 && Limit > 0) {
			SetLimit(Limit - 1);
			SetNumber(Number - 1);
			StartCoroutine(CoUse());
		}
	}

	private IEnumerator CoUse() {
		GamePlayLog.WriteHistoryPlayItemConsume(scene.CurrentStage, (int)id);
		var connectId = Common.instance.gameAPI.UseItem((int)id);
		// Waits a frame at a time while the API reports loading, then pops the result code for
		// this request and marks the stage result as penalised.
		while (Common.instance.gameAPI.IsLoading) {
			yield return 0;
		}
		Common.instance.gameAPI.PopResultCode(connectId);
		scene.Result.IsPenalty = true;
	}

	public void Select() {
		StartCoroutine(CoSelect());
	}

	private IEnumerator CoSelect() {
		iTween.FadeTo(itemImage, iTween.Hash("alpha", .3f, "time", 0.2f));
		IsSelected = true;
		yield return new WaitForSeconds(0.2f);
		// The image returns to full opacity after 0.2 seconds only while Limit is above zero.
		if (Limit > 0) {
			iTween.FadeTo(itemImage, iTween.Hash("alpha", 1f, "time", 0.2f));
		}
		yield break;
	}

	public void Unselect() {
		IsSelected = false;
	}

	public void SetLimit(int n) {
		Limit = n;
		// Marks show where i < n, so n=2 shows the first two. At zero or below, the whole button
		// is dimmed and its own SpriteRenderer is disabled.
		for (int i = 0; i < 3; i++) {
			limits[i].SetActive(i < n);
		}
		if (Limit <= 0) {
			iTween.FadeTo(itemImage, iTween.Hash("alpha", .3f, "time", 0.2f));
			iTween.FadeTo(shopButton, iTween.Hash("alpha", .3f, "time", 0.2f));
			SetNumber(Number);
			for (int j = 0; j < 3; j++) {
				iTween.FadeTo(numberChilds[j].gameObject, iTween.Hash("alpha", .3f, "time", 0.2f));
			}
			GetComponent<SpriteRenderer>().enabled = false;
        }
	}

	public void SetNumber(int n) {
		Number = n;
		for (int i = 0; i < 3; i++) {
			numberChilds[i].gameObject.SetActive(false);
		}
		if (n == 0) {
			shopButton.SetActive(true);
			numberBase.SetActive(false);

		} else {
			shopButton.SetActive(false);
			numberBase.SetActive(true);
			// Digits are written right to left starting at n0, so 25 puts '5' on n0 and '2' on n1.
			// All three are hidden first so shorter numbers leave no stale digits.
			string text = n.ToString();
			int length = text.Length;
			int j = 0;
			while (j < length) {
				int num = length - 1 - j;
				int value = text[num] - '0';
				numberChilds[j].gameObject.SetActive(true);
				numberChilds[j].sprite = numberSprites[value];
				j++;
			}
		}
	}

	public void OnTutorialBegin(NotificationCenter.Notification param) {
		iTween.FadeTo(itemImage, iTween.Hash("alpha", .3f, "time", 0.2f));
		iTween.FadeTo(shopButton, iTween.Hash("alpha", .3f, "time", 0.2f));
		// The digits are redrawn before fading so the fade reaches the children active for the
		// current count.
		SetNumber(Number);
		for (int i = 0; i < 3; i++) {
			iTween.FadeTo(numberChilds[i].gameObject, iTween.Hash("alpha", .3f, "time", 0.2f));
		}
	}

	public void OnTutorialEnd(NotificationCenter.Notification param) {
		iTween.FadeTo(itemImage, iTween.Hash("alpha", 1f, "time", 0.2f));
		iTween.FadeTo(shopButton, iTween.Hash("alpha", 1f, "time", 0.2f));
		SetNumber(Number);
		for (int i = 0; i < 3; i++) {
			iTween.FadeTo(numberChilds[i].gameObject, iTween.Hash("alpha", 1f, "time", 0.2f));
		}
	}
	// 定義
	public enum ItemId {
		/// <summary>
		/// These values are the item ids passed to the shop lookup, the user item list and the game
		/// API. 301 and 302 are the ids HUD_Hold checks.
		/// </summary>
		Id_TimeStop = 101,
		Id_KeshiKeshi = 102,
		Id_BakeDanuki = 103,
		Id_X2Candy = 201,
		Id_FeverDrink = 202,
		Id_GarlicBarrier = 203,
		Id_Hold_LV1 = 301,
		Id_Hold_LV2 = 302,
		Id_FriedPower3 = 401
	}
}
