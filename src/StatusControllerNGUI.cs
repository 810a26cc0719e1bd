/*
 * Drives the lobby status bar (crystal, gold, level, experience, hearts, friend points) and every
 * purchase or request dialog opened from it. Awake wires each Window under PurchasePanel to its
 * button handlers, and the Start coroutine waits for Common's user and master data before spawning
 * the hearts and gold list, requesting product IDs and checking the crystal campaign. Each server
 * step follows one pattern: call Common.instance.gameAPI, yield while IsLoading, then test
 * PopResultCode for that connection ID. Handlers share selection state (goods, ds, the crystal and
 * gold button arrays, peerList) between the click that opens a dialog and the confirm that sends
 * it. Windows opened with clenchLayer are mostly closed through closeWindow, which calls
 * releaseLayer; a Hide/Show pair between two windows keeps the layer held across the switch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class StatusControllerNGUI : WindowCluster {
    /// <summary>
    /// Chooses the message and title that setAbort writes into the abort window; FriendP changes
    /// neither, so the window keeps whatever text it showed last.
    /// </summary>
    private enum AbortType {
        Crystal,
        Gold,
        FriendP,
    }
    /// <summary>
    /// Selects both the friend-list request in begCommu and the send request in sendCommu, so a
    /// list opened for one purpose is always sent with the matching API call.
    /// </summary>
    private enum BegType {
        Heart,  // ハート乞い
        Gate,   // 脱出ゲート
    }

    /// <summary>
    /// X scale of the experience bar at 100%; a 50% value gives 0.852 * 50 / 100 = 0.426 in
    /// updateExpGaugeFloat.
    /// </summary>
    private const float EXP_GAUGE_MAX = 0.852f; // (0 (0%) ～ 0.852 (100%))
    /// <summary>
    /// The heart spawner's spacing in the scene is laid out for this many hearts; Start rescales it
    /// only when LifeMax differs from this value.
    /// </summary>
    private const int DEFAULT_HEART_NUM = 5; // 初期のハート表示数

    private const string crystalPrefabPathNormal = "Prefabs/UI/CrystalPurchaseItemNormal";
    private const string crystalPrefabPathFree = "Prefabs/UI/CrystalPurchaseItemFree";
    private const string crystalPrefabPathBP = "Prefabs/UI/CrystalPurchaseItemBP";
    private const string crystalPrefabPathLimit = "Prefabs/UI/CrystalPurchaseItemLimit";
    private const string goldPrefabPath = "Prefabs/UI/GoldPurchaseItem";
    private const string heartPrefabPath = "Prefabs/UI/Heart";
    private const string peerPrefabPath = "Prefabs/UI/PeerItem";

    /// <summary>
    /// Quantity choices for the item popup list in Purchase; PurchaseConfirm parses the selected
    /// entry with Convert.ToInt32, so every entry must be a plain integer string. Durable items
    /// only ever offer "1".
    /// </summary>
    private static List<string> consumable = new List<string>{"1","2","3","4","5"};
    private static List<string> durable = new List<string>{"1"};
    /// <summary>
    /// Local positions of the checker sprite in the heart ticker window, picked from
    /// Common.userData.RecoverLifePushFlag in ProbeHeart and switchPushCommu.
    /// </summary>
    private static Vector3 lifePushCheckerPosYes = new Vector3(25f, 47f);
    private static Vector3 lifePushCheckerPosNo = new Vector3(164f, 47f);
    /// <summary>
    /// Static, so it outlives scene reloads; recover uses it to send at most one heart recovery
    /// request per minute.
    /// </summary>
    private static TimeSpan recoveryRetryInterval = TimeSpan.FromSeconds(60);   // リトライ間隔
    /// <summary>
    /// Starts at DateTime(0), so the first recover call always goes to the server instead of
    /// postponing LifeRecoverAt.
    /// </summary>
    private static System.DateTime lastRecoveryTime = new System.DateTime(0);   // リトライ前の最後の回復時刻

    // Prefabs
    private GameObject crystalPrefabNormal;
    private GameObject crystalPrefabFree;
    private GameObject crystalPrefabBP;
    private GameObject crystalPrefabLimit;
    private GameObject goldPrefab;
    private GameObject heartPrefab;
    private GameObject peerPrefab;
    /// <summary>
    /// Found by linkComponents, which Awake runs first; every label, button and spawner used later
    /// is looked up under one of these two bars.
    /// </summary>
    private Transform upperBar;
    private Transform lowerBar;

    // Labels
    private UILabel lCrystal;
    /// <summary>
    /// UpdateCrystalWithEffect, UpdateGoldWithEffect and UpdateFriendPointWithEffect parse these
    /// labels back into integers with NumberStyles.AllowThousands, so their text must stay in the
    /// "N0" form written by updateText.
    /// </summary>
    private UILabel lGold;
    private UILabel lLevel;
    private UILabel lExp;
    private UILabel lHeart;
    private UILabel lFriendP;

    // Gauge
    private GameObject expGauge;

    // Hearts
    private UISprite[] heartSprites;

    // Buttons
    private UIButton heartIncreaseButton;

    // Crystal Window
    private Window ageBan;
    /// <summary>
    /// Each Window wraps one child of PurchasePanel; Hide and Show switch between dialogs, while
    /// closeWindow also releases the event layer.
    /// </summary>
    private Window ageSet;
    private Window crystalAbort;
    private Window crystalList;
    private Window crystalCPDetail;
    private Window crystalCPBonus;
    private Window crystalSuccess;

    // Gold Window
    private Window goldConfirm;
    private Window goldList;
    private Window goldSuccess;

    // Heart Window
    private Window heartBeg;            // 乞い先リスト
    private Window heartBegPosted;      // 発送完了
    private Window heartConfirm;        // 危険な取引確認
    private Window heartExtra;          // ハートの上限以上のアクションが起こされた時のウィンドウ
    private Window heartSuccess;
    private Window heartTicker;         // ハートカウンタ

    // Etc Window
    private Window abort;
    private Window itemDetail;
    private Window itemSuccess;

    // Browser
    private Window browser;
    /// <summary>
    /// Found or created in Start; used only by the two legal-page buttons and CloseWebPage.
    /// </summary>
    private WebViewController wvc;

    // Purchase
    private PurchaseBase purchase;
    /// <summary>
    /// Set as soon as the product ID request is issued, not when the store returns product data.
    /// </summary>
    private bool isStartRequestProductData = false;
    /// <summary>
    /// Guards CrystalItemPurchaseClicked against a second tap and makes startPurchase push the
    /// event mask exactly once, with endPurchase releasing it.
    /// </summary>
    private bool isExecutePurchase = false;
    /// <summary>
    /// One shared dialog; callers poll IsClose each frame before continuing.
    /// </summary>
    private ErrorDialogBox errorDialogBox;
    /// <summary>
    /// Real-time start of the current store purchase; OnApplicationPause resets it on resume so
    /// time spent in the store's own UI while paused does not count toward the ten-second timeout.
    /// </summary>
    private float _purchaseTimeOutStartTime;

    // Crystal Store
    private UIButton[] crystalButtons;
    /// <summary>
    /// Parallel to crystalButtons: the index of the pressed button in that array gives the shop ID
    /// here, and both are rebuilt on every spawnShopCrystalItem.
    /// </summary>
    private int[] crystalIds;
    private UISprite crystalShopFrame;
    private Transform cPanel;
    private UIScrollView cScrollView;
    /// <summary>
    /// One delegate shared by every crystal buy button; the handler finds which item was pressed
    /// through UIButton.current.
    /// </summary>
    private EventDelegate edBuyC;
    private LinearSpawner cSpawner;
    /// <summary>
    /// Becomes true only after the frame has been shrunk for a list of fewer than six items, so
    /// adjustListFrameHeight, which moves children relative to their current positions, does not
    /// shift them again when the list is rebuilt.
    /// </summary>
    private bool crystalFrameAdjusted = false;
    private GameObject crystalCPIcon;
    private WebImage crystalCPImage;
    private WebImage crystalCPDetailImage;
    private WebImage crystalCPBonusImage;

    // クリスタルCPで使用(ボーナス)
    private string crystalCPDetailImageUrl = string.Empty;
    /// <summary>
    /// Set by setCrystalCPBonusData; the crystal success OK button then shows the bonus window
    /// instead of closing, and CloseCCPBonus clears it.
    /// </summary>
    private bool hasBonus = false;
    private Bonus ccpBonus = null;

    // Gold Store
    private DataShopGold goods;
    /// <summary>
    /// Shop row chosen in Purchase; PurchaseConfirm, purchaseConfirmCommu and Continue all read it
    /// afterwards.
    /// </summary>
    private DataShop ds;
    private UIButton[] goldButtons;
    private int[] goldIds;
    private UISprite goldShopFrame;

    // Beg
    private GameObject[] peers;             // リスト
    private GameObject lone;                // だれもいないかな・・・
    private UIButton[] peerButtons;         // ボタン
    private UserFriend[] peerList;          // ユーザーフレンドリスト
    private int maxSelection;               // ハートを贈れる対象の最大人数
    /// <summary>
    /// Together with maxSelection, decides whether the select-all checker is shown: it is on
    /// exactly when every sendable friend is checked.
    /// </summary>
    private int nSelected;                  // ハートを贈る対象の現在人数
    private bool selectAll = true;          // 全選択するか
    private BegType begType;                // ポーパスの種別
    private bool begCalledFromOutSide;      // 乞い先リストが呼ばれたかどうか(対象が無く、一旦閉じたウィンドウを再度開くか)

    // Effects
    private GameObject cEffect;
    /// <summary>
    /// At most one live effect per counter: a new update destroys the previous effect before
    /// starting its own.
    /// </summary>
    private GameObject gEffect;
    private GameObject fEffect;

    // Callback
    public bool Busy = false;

    // 年齢設定のみ
    private bool purelySetAgeOnly;

    public PurchaseBase GetPurchase() {
        return purchase;
    }

    /// <summary>
    /// True once initializeProductID has asked the store for product data.
    /// </summary>
    public bool IsStartRequestProductData() {
        return isStartRequestProductData;
    }

    private void Awake() {
        // Must run before anything else here or in Start, since everything below depends on
        // upperBar, lowerBar and the labels.
        linkComponents();

        Transform purchasePanel = transform.Find("PurchasePanel");

        // Crystal Window
        ageBan = new Window(this, purchasePanel.Find("AgeBan"));
        ageSet = new Window(this, purchasePanel.Find("AgeSet"));
        crystalAbort = new Window(this, purchasePanel.Find("CrystalAbort"));
        crystalList = new Window(this, purchasePanel.Find("CrystalList"));
        crystalCPDetail = new Window(this, purchasePanel.Find("CrystalCPDetail"));
        crystalCPBonus = new Window(this, purchasePanel.Find("CrystalCPBonus"));
        crystalSuccess = new Window(this, purchasePanel.Find("CrystalSuccess"));

        // Gold Window
        goldConfirm = new Window(this, purchasePanel.Find("GoldConfirm"));
        goldList = new Window(this, purchasePanel.Find("GoldList"));
        goldSuccess = new Window(this, purchasePanel.Find("GoldSuccess"));

        // Heart Window
        heartBeg = new Window(this, purchasePanel.Find("HeartBeg"));
        heartBegPosted = new Window(this, purchasePanel.Find("HeartBegPosted"));
        heartConfirm = new Window(this, purchasePanel.Find("HeartConfirm"));
        heartExtra = new Window(this, purchasePanel.Find("HeartExtra"));
        heartSuccess = new Window(this, purchasePanel.Find("HeartSuccess"));
        heartTicker = new Window(this, purchasePanel.Find("HeartTicker"));

        // Etc Window
        abort = new Window(this, purchasePanel.Find("Abort"));
        itemDetail = new Window(this, purchasePanel.Find("ItemDetail"));
        itemSuccess = new Window(this, purchasePanel.Find("ItemSuccess"));

        // Browser Window
        browser = new Window(this, purchasePanel.Find("Browser"));

        // Created here so it is initialized before Start requests product data; OnDestroy releases
        // it.
        purchase = new AndroidPurchase();
        purchase.Initialize();

        errorDialogBox = new ErrorDialogBox();

        // 年齢設定フォーム起動
        {
            Transform ban = ageBan.Transform;
            UIButton goSet = ban.Find("Button_Set").GetComponent<UIButton>();
            UIButton close = ban.Find("Button_OK").GetComponent<UIButton>();
            // Moves from the age-ban notice straight to the age setter, so the user can change the
            // age bracket that blocked the purchase.
            addWindowTransfer(goSet, ageBan, ageSet);
            close.onClick.Add(new EventDelegate(() => { closeWindow(ageBan); }));
        }

        // 年齢設定
        {
            Transform setter = ageSet.Transform;
            UIButton adult = setter.Find("Button_Adult").GetComponent<UIButton>();
            UIButton teen = setter.Find("Button_Teen").GetComponent<UIButton>();
            UIButton kid = setter.Find("Button_Kid").GetComponent<UIButton>();
            adult.onClick.Add(new EventDelegate(OnClickSetAdultButton));
            teen.onClick.Add(new EventDelegate(OnClickSetTeenButton));
            kid.onClick.Add(new EventDelegate(OnClickSetKidButton));
        }

        // クリスタル商品一覧ウィンドウ
        // 商品ページ遷移とクリスタルCP
        {
            Transform list = crystalList.Transform;
            crystalShopFrame = list.Find("Sprite_Frame").GetComponent<UISprite>();
            UIButton aos = list.Find("Button_Aos").GetComponent<UIButton>();
            UIButton aosct = list.Find("Button_Aosct").GetComponent<UIButton>();
            UIButton crystalCP = list.Find("Button_CrystalCP").GetComponent<UIButton>();
            UIButton close = list.Find("Button_Close").GetComponent<UIButton>();

            aos.onClick.Add(new EventDelegate(OpenPageAos));
            aosct.onClick.Add(new EventDelegate(OpenPageAosct));
            crystalCP.onClick.Add(new EventDelegate(OpenCCPDetail));
            close.onClick.Add(new EventDelegate(() => { closeWindow(crystalList); }));
        }

        // クリスタル購入完了
        {
            Transform success = crystalSuccess.Transform;
            UIButton ok = success.Find("Button_OK").GetComponent<UIButton>();
            // Stops the campaign banner download and clears it, so SetCrystalCPInfo starts a fresh
            // one the next time the list opens.
            ok.onClick.Add(new EventDelegate(() => {
                if (crystalCPImage != null) {
                    crystalCPImage.Stop();
                    crystalCPImage = null;
                }

                // ボーナスがあるなら表示、無いなら閉じるだけ
                if (hasBonus) {
                    // Hide rather than closeWindow keeps the event layer held; CloseCCPBonus
                    // releases it when the bonus window is dismissed.
                    crystalSuccess.Hide();
                    crystalCPBonus.Show();
                }
                else {
                    closeWindow(crystalSuccess);
                }
            }));
        }

        // クリスタル購入失敗
        {
            Transform failure = crystalAbort.Transform;
            UIButton ok = failure.Find("Button_OK").GetComponent<UIButton>();
            ok.onClick.Add(new EventDelegate(() => { closeWindow(crystalAbort); }));
        }

        // クリスタルCP詳細
        {
            Transform cpDetail = crystalCPDetail.Transform;
            UIButton close = cpDetail.Find("Button_Close").GetComponent<UIButton>();
            close.onClick.Add(new EventDelegate(CloseCCPDetail));
        }

        // クリスタルCPボーナス
        {
            Transform cpBonus = crystalCPBonus.Transform;
            UIButton ok = cpBonus.Find("Button_OK").GetComponent<UIButton>();
            ok.onClick.Add(new EventDelegate(CloseCCPBonus));
        }

        // ゴールド商品一覧
        {
            Transform list = goldList.Transform;
            goldShopFrame = list.Find("Sprite_Frame").GetComponent<UISprite>();
            UIButton close = list.Find("Button_Close").GetComponent<UIButton>();
            close.onClick.Add(new EventDelegate(() => { closeWindow(goldList); }));
        }

        // ゴールド購入確認
        {
            Transform confirm = goldConfirm.Transform;
            UIButton ok = confirm.Find("Button_OK").GetComponent<UIButton>();
            UIButton close = confirm.Find("Button_Close").GetComponent<UIButton>();
            ok.onClick.Add(new EventDelegate(GoldItemPurchaseConfirmed));
            // Cancel on the gold confirmation returns to the gold list rather than closing the
            // store.
            addWindowTransfer(close, goldConfirm, goldList);
        }

        // ゴールド購入完了
        {
            Transform success = goldSuccess.Transform;
            UIButton ok = success.Find("Button_OK").GetComponent<UIButton>();
            ok.onClick.Add(new EventDelegate(() => { closeWindow(goldSuccess); }));
        }

        // ハート乞いページ
        {
            Transform beg = heartBeg.Transform;
            UIButton selectAll = beg.Find("Button_SelectAll").GetComponent<UIButton>();
            UIButton send = beg.Find("Button_Send").GetComponent<UIButton>();
            UIButton close = beg.Find("Button_Close").GetComponent<UIButton>();
            selectAll.onClick.Add(new EventDelegate(SelectAll));
            send.onClick.Add(new EventDelegate(Send));
            close.onClick.Add(new EventDelegate(() => { closeWindow(heartBeg); }));
        }

        // 発送完了
        {
            Transform begPosted = heartBegPosted.Transform;
            UIButton ok = begPosted.Find("Button_OK").GetComponent<UIButton>();
            ok.onClick.Add(new EventDelegate(() => { closeWindow(heartBegPosted); }));
        }

        // ハート危険な取引確認
        {
            Transform confirm = heartConfirm.Transform;
            UIButton ok = confirm.Find("Button_OK").GetComponent<UIButton>();
            UIButton close = confirm.Find("Button_Close").GetComponent<UIButton>();
            // Confirming the risky trade spends crystals on a heart refill through Bleed.
            ok.onClick.Add(new EventDelegate(Bleed));
            close.onClick.Add(new EventDelegate(() => { closeWindow(heartConfirm); }));
        }

        // ハート加入呼び出し
        {
            Transform extra = heartExtra.Transform;
            UIButton beg = extra.Find("Button_Beg").GetComponent<UIButton>();
            UIButton close = extra.Find("Button_Close").GetComponent<UIButton>();
            beg.onClick.Add(new EventDelegate(BegHeart));
            close.onClick.Add(new EventDelegate(() => { closeWindow(heartExtra); }));
        }

        // ハートチケット
        {
            Transform ticker = heartTicker.Transform;
            UIButton beg = ticker.Find("Button_Beg").GetComponent<UIButton>();
            UIButton consume = ticker.Find("Button_Consume").GetComponent<UIButton>();
            UIButton yes = ticker.Find("Button_Yes").GetComponent<UIButton>();
            UIButton no = ticker.Find("Button_No").GetComponent<UIButton>();
            UIButton close = ticker.Find("Button_Close").GetComponent<UIButton>();
            beg.onClick.Add(new EventDelegate(BegHeart));
            consume.onClick.Add(new EventDelegate(Consume));
            // Both the Yes and No buttons run the same handler; switchPushCommu then moves the
            // checker to match the stored push flag.
            yes.onClick.Add(new EventDelegate(SwitchPush));
            no.onClick.Add(new EventDelegate(SwitchPush));
            close.onClick.Add(new EventDelegate(() => { closeWindow(heartTicker); }));
        }

        // ハート購入完了
        {
            Transform success = heartSuccess.Transform;
            UIButton ok = success.Find("Button_OK").GetComponent<UIButton>();
            ok.onClick.Add(new EventDelegate(() => { closeWindow(heartSuccess); }));
        }

        // オファーウォールへの遷移
        {
            // 遷移ボタン
            UIButton extraOfferwall = heartExtra.Transform.Find("Button_OfferWall").GetComponent<UIButton>();
            UIButton tickerOfferwall = heartTicker.Transform.Find("Button_OfferWall").GetComponent<UIButton>();

            // オファーウォール表示フラグ
            bool isEOfferWallShow = false;
            // Despite the names, a true flag hides the offer-wall button and shrinks its window,
            // while false shows and wires it.
            bool isTOfferWallShow = false;

            // 端末用プラグインフラグ
            int android2Level = 0;  // プレイヤーに報奨を配布したいとき
            int android3Level = 0;  // プレイヤーに報奨を配布したくないとき

            // 端末用設定取得
            android2Level = Common.masterData.GetDataAdvertise(3).usePluginAndroid;
            // Advertising master rows 3 and 4 each carry a plugin level; only level 2 can show the
            // corresponding offer-wall button.
            android3Level = Common.masterData.GetDataAdvertise(4).usePluginAndroid;

            // Noah連携フラグ
            bool isNoahAvailable = (!Cult.Noah.CultNoah.Instance.GetOfferFlag());

            // The button is shown only when every term is false: not in examination mode, plugin
            // level exactly 2, and the offer plugin's GetOfferFlag true, since isNoahAvailable is
            // its negation.
            isEOfferWallShow = (Common.masterData.IsExamination) ||
                      (android2Level != 2) ||
                      isNoahAvailable;

            isTOfferWallShow = (Common.masterData.IsExamination) ||
                      (android3Level != 2) ||
                      isNoahAvailable;

            // 遷移ボタンが有効であれば、シングルトンで作成されたクラスのメソッドを呼び出すよう、登録する
            if (!isEOfferWallShow) {
                // The click handler is added only when the button will be visible.
                extraOfferwall.onClick.Add (new EventDelegate (Cult.Noah.CultNoah.Instance.OpenOfferList));
            }
            if (!isTOfferWallShow) {
                tickerOfferwall.onClick.Add (new EventDelegate (Cult.Noah.CultNoah.Instance.OpenOfferList));
            }
            //ハートExtra背景のリサイズ
            heartExtra.Transform.Find ("Sprite_Frame").GetComponent<UISprite> ().height = (isEOfferWallShow) ? 416 : 582;
            //ハートExtraオファーウォールボタンの表示
            heartExtra.Transform.Find ("Sprite_OfferWall").gameObject.SetActive (!isEOfferWallShow);
            // Frame heights differ by 166 (416 vs 582) here and 177 (519 vs 696) for the ticker
            // below, space taken up only when the offer-wall sprite and button are shown.
            extraOfferwall.gameObject.SetActive (!isEOfferWallShow);

            //ハートTicker背景のリサイズ
            heartTicker.Transform.Find ("Sprite_Frame").GetComponent<UISprite> ().height = (isTOfferWallShow) ? 519 : 696;
            //ハートTickerオファーウォールボタンの表示
            heartTicker.Transform.Find ("Sprite_OfferWall").gameObject.SetActive (!isTOfferWallShow);
            tickerOfferwall.gameObject.SetActive(!isTOfferWallShow);        
        }

        // アイテム詳細
        {
            Transform detail = itemDetail.Transform;
            UIButton buy = detail.Find("Button_Purchase").GetComponent<UIButton>();
            UIButton close = detail.Find("Button_Close").GetComponent<UIButton>();
            buy.onClick.Add(new EventDelegate(PurchaseConfirm));
            close.onClick.Add(new EventDelegate(() => { closeWindow(itemDetail); }));
        }

        // アイテム購入完了
        {
            Transform success = itemSuccess.Transform;
            UIButton ok = success.Find("Button_OK").GetComponent<UIButton>();
            ok.onClick.Add(new EventDelegate(() => { closeWindow(itemSuccess); }));
        }

        // アイテム購入失敗
        {
            Transform iAbort = abort.Transform;
            UIButton ok = iAbort.Find("Button_OK").GetComponent<UIButton>();
            UIButton close = iAbort.Find("Button_Close").GetComponent<UIButton>();
            ok.onClick.Add(new EventDelegate(Continue));
            close.onClick.Add(new EventDelegate(() => { closeWindow(abort); }));
        }

        // ブラウザ
        {
            UIButton close = browser.Transform.Find("Button_OK").GetComponent<UIButton>();
            close.onClick.Add(new EventDelegate(CloseWebPage));
        }
    }

    /// <summary>
    /// Runs as a coroutine: it polls every frame until Common, user data and master data all exist,
    /// then builds the parts that need them, waiting on the product-ID and campaign requests in
    /// turn.
    /// </summary>
    private IEnumerator Start() {

        while (Common.instance == null || !Common.userData.IsInitialized || !Common.masterData.IsSetData) {
            yield return 0;
        }

        // Once the bar can show real data, finishes any scene transition still running.
        if (Common.instance.sceneChanger.processing) {
            Common.instance.sceneChanger.finish();
        }

        // Reuses a WebViewController already in the scene; otherwise it instantiates the manager
        // prefab so the legal-page buttons always have one.
        wvc = FindObjectOfType<WebViewController>();
        if (wvc == null) {
            GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/WebViewManager")) as GameObject;
            wvc = go.GetComponent<WebViewController>();
        }

        // ハート表示生成
        heartPrefab = Resources.Load<GameObject>(heartPrefabPath);
        Transform th = lowerBar.Find("Hearts");
        LinearSpawner hSpawner = th.GetComponent<LinearSpawner>();
        UISprite heartPrefabSprite = heartPrefab.GetComponent<UISprite>();
        int numHeart = Common.userData.LifeMax;

        // ハートの上限が通常時と異なる(=5以外)場合はそのハート数にあわせて配置を調整する
        if (numHeart != DEFAULT_HEART_NUM) {
            // Keeps the span from first to last heart fixed; with a delta.x of 60 and LifeMax 7,
            // the spacing becomes 60 * 4 / 6 = 40. The new delta stays on the spawner, and
            // ExtendLifeSlots builds on it later.
            float delta = hSpawner.delta.x * (DEFAULT_HEART_NUM - 1) / (numHeart - 1);
            hSpawner.delta = new Vector3(delta, 0f);
        }

        GameObject[] heartObjects = hSpawner.Spawn(heartPrefab, numHeart);
        heartSprites = new UISprite[numHeart];
        // Depths run 50, 48, 46 and so on, so each heart draws behind the one to its left and the
        // odd depth just above it is free for the effect icon placed in UpdateLifeWithEffect.
        int startDepth = 50;
        for (int i = 0; i < numHeart; i++) {
            heartSprites[i] = heartObjects[i].GetComponent<UISprite>();
            heartSprites[i].depth = startDepth;
            startDepth -= 2;
        }

        // Must follow the heart spawning, because UpdateLife indexes heartSprites up to LifeMax.
        initializeValues();

        crystalPrefabNormal = Resources.Load<GameObject>(crystalPrefabPathNormal);
        crystalPrefabFree = Resources.Load<GameObject>(crystalPrefabPathFree);
        crystalPrefabBP = Resources.Load<GameObject>(crystalPrefabPathBP);
        crystalPrefabLimit = Resources.Load<GameObject>(crystalPrefabPathLimit);
        UIButton crystalPurchaseButton = upperBar.Find("STAT_BUTTON_CRYSTAL").GetComponent<UIButton>();
        crystalPurchaseButton.onClick.Add(new EventDelegate(CrystalPurchaseClicked));

        // Panel, scroll view, shared delegate and spawner are stored now because the crystal items
        // are spawned later, each time the list opens, in spawnShopCrystalItem.
        cPanel = crystalList.Transform.Find("ClippingPanel");
        cScrollView = cPanel.GetComponent<UIScrollView>();
        edBuyC = new EventDelegate(CrystalItemPurchaseClicked);
        cSpawner = cPanel.GetComponent<LinearSpawner>();

        // Waits until the product ID request is no longer loading before building the gold store.
        yield return StartCoroutine(loadProductIDData());

        goldPrefab = Resources.Load<GameObject>(goldPrefabPath);
        UIButton goldPurchaseButton = upperBar.Find("STAT_BUTTON_GOLD").GetComponent<UIButton>();
        goldPurchaseButton.onClick.Add(new EventDelegate(GoldPurchaseClicked));

        Transform gPanel = goldList.Transform.Find("ClippingPanel");
        UIScrollView gScrollView = gPanel.GetComponent<UIScrollView>();
        EventDelegate edBuyG = new EventDelegate(GoldItemPurchaseClicked);
        LinearSpawner gSpawner = gPanel.GetComponent<LinearSpawner>();
        // Unlike the crystal list, the gold list is built once here from master data and never
        // rebuilt.
        List<DataShopGold> gList = new List<DataShopGold>();
        gList.AddRange(Common.masterData.ShopGoldList);

        GameObject[] golds = gSpawner.Spawn(goldPrefab, gList.Count);
        goldButtons = new UIButton[gList.Count];
        goldIds = new int[gList.Count];

        for (int i = 0; i < gList.Count; i++) {
            Transform t = golds[i].transform;
            UILabel name = t.Find("Label_Name").GetComponent<UILabel>();
            UILabel price = t.Find("Label_Price").GetComponent<UILabel>();
            UIButton buy = t.Find("Button_Purchase").GetComponent<UIButton>();
            name.text = gList[i].name;
            price.text = gList[i].price.ToString();
            goldButtons[i] = buy;
            goldIds[i] = gList[i].shopId;
            // Every gold button shares one delegate; GoldItemPurchaseClicked maps UIButton.current
            // back to an index in goldButtons.
            buy.onClick.Add(edBuyG);
            t.GetComponent<UIDragScrollView>().scrollView = gScrollView;
        }

        adjustListFrameHeight(goldList.GameObject, gList, gSpawner);
        // Six or fewer rows need no horizontal offset, so every item is moved to x = 0.
        if (gList.Count <= 6) {
            foreach (Transform t in gPanel) {
                Vector3 pos = t.localPosition;
                pos.x = 0f;
                t.localPosition = pos;
            }
        }
        gPanel.GetComponent<UIScrollView>().ResetPosition();

        peerPrefab = Resources.Load<GameObject>(peerPrefabPath);
        heartIncreaseButton = lowerBar.Find("STAT_BUTTON_HEART").GetComponent<UIButton>();
        heartIncreaseButton.onClick.Add(new EventDelegate(ProbeHeart));

        crystalCPIcon = upperBar.Find("STAT_SPRITE_CRYSTAL_CP").gameObject;
        // Shows or hides the campaign icon on the upper bar from the server's answer.
        yield return StartCoroutine(updateCrystalCPStatus());
    }

    // クリスタル商品一覧を生成し、表示を更新する
    private void spawnShopCrystalItem() {
        // Works on a copy of the master list so free items can be removed without touching master
        // data.
        List<DataShopCrystal> cList = new List<DataShopCrystal>();
        cList.AddRange(Common.masterData.ShopCrystalList);

        // フリークリスタルを取得
        int crystalAd = 0;
        crystalAd = Common.masterData.GetDataAdvertise(1).usePluginAndroid;

        // フリークリスタルが、通常設定かつNoah未使用時はリストから外す
        if (crystalAd == 2 && !Cult.Noah.CultNoah.Instance.GetOfferFlag()) {
            // When advertising row 1 uses plugin level 2 and the offer plugin reports no offers,
            // every price-0 (free) item is dropped.
            cList.RemoveAll((DataShopCrystal s) => {
                return s.price == 0;
            });
        }

        // Clears the previous rebuild's items; the arrays below are reallocated to match the new
        // list length.
        foreach (Transform t in cPanel) {
            Destroy(t.gameObject);
        }
        GameObject[] cs = new GameObject[cList.Count];
        crystalButtons = new UIButton[cList.Count];
        crystalIds = new int[cList.Count];
        for (int i = 0; i < cList.Count; i++) {
            GameObject prefab;
            // Price 0 wins over type, so a free item always uses the free prefab; type 0 is
            // normal, SPECIAL uses the BP prefab, and any other type the limited prefab.
            if (cList[i].price == 0) {
                prefab = crystalPrefabFree;
            } else if (cList[i].type == 0) {
                prefab = crystalPrefabNormal;
            } else if (cList[i].type == (int)MasterDataDefineLabel.ShopCrystalType.SPECIAL) {
                prefab = crystalPrefabBP;
            } else {
                prefab = crystalPrefabLimit;
            }

            // Positioned by index, so item i lands in the same slot on every rebuild.
            cs[i] = cSpawner.SpawnFromIndex(prefab, i);
            Transform t = cs[i].transform;

            // フリークリスタルの場合は名前と所持数の表示を行わない
            if (cList[i].price != 0) {
                // Free items show none of these labels, so only paid items look them up.
                UILabel name = t.Find("Label_Name").GetComponent<UILabel>();
                UILabel price = t.Find("Label_Price").GetComponent<UILabel>();
                UILabel quantity = t.Find("Label_Quantity").GetComponent<UILabel>();

                name.text = cList[i].name;
                // Price gets thousands separators and the localized currency mark, e.g. 1200
                // becomes the mark followed by "1,200" where the culture uses commas.
                price.text = Localization.Get("CurrencyMark") + cList[i].price.ToString("N0");
                quantity.text = "×" + cList[i].num;
            }

            UIButton buy = t.Find("Button_Purchase").GetComponent<UIButton>();
            crystalButtons[i] = buy;
            crystalIds[i] = cList[i].shopId;
            buy.onClick.Add(edBuyC);
            t.GetComponent<UIDragScrollView>().scrollView = cScrollView;
        }

        // 常に一覧には6つ以上表示されている
        if (!crystalFrameAdjusted) {
            adjustListFrameHeight(crystalList.GameObject, cList, cSpawner);
            // A list of six or more never changes the frame, so the flag stays false and the
            // adjustment is tried again on the next rebuild.
            crystalFrameAdjusted = cList.Count < 6;
        }
        if (cList.Count <= 6) {
            foreach (Transform t in cPanel) {
                Vector3 pos = t.localPosition;
                pos.x = 0f;
                t.localPosition = pos;
            }
        }
        // Scrolls back to the top after the items are replaced.
        cPanel.GetComponent<UIScrollView>().ResetPosition();
    }

    private void initializeProductID(List<string> productIDList) {
        // Callback for GetProductID in loadProductIDData; sends every received ID to the store in
        // one request.
        purchase.RequestProductData(productIDList.ToArray());
        isStartRequestProductData = true;
    }

    private void OnApplicationPause(bool isPause) {
        // ポーズが終わるタイミングでハートの回復状態を確認しに行く
        if (!isPause) {
            // タイムアウトカウント再スタート
            _purchaseTimeOutStartTime = Time.realtimeSinceStartup;
        }

        // The heart check below runs only when the app returns to the foreground.
        if (isPause) {
            return;
        }
        // Skips the check while the heart label is not visible in the hierarchy.
        if (!lHeart.gameObject.activeInHierarchy) {
            return;
        }

        checkHeartRecovered();
    }

    // ハートがゲーム中に回復していないかを確認する
    public void CheckHeartRecovered() {
        // ロビーのハート数表示されていない時にはonになる
        GameObject status = lowerBar.gameObject;
        // Turns the lower bar on first so the heart label and ticker are active while the check
        // runs.
        if(!status.activeSelf) {
            status.SetActive(true);
        }
        
        checkHeartRecovered();
    }

    public IEnumerator CheckHeartRecoveredCoroutine() {
        // 終了している場合は何もしない
        if(deleteTickerIfFull()) {
            // Hearts are already full: the ticker is stopped and the label reads FULL.
            yield break;
        }

        // Unlike checkHeartRecovered, this version yields until recover finishes, so callers can
        // wait for the server reply and the heart animation.
        TimeSpan ts = calcNextRecovery();
        if (ts.TotalSeconds <= 0) {
            yield return StartCoroutine(recover());
        } else {
            setupTicker(ts);
        }
    }

    // ハートがゲーム中に回復していないかを確認する
    private void checkHeartRecovered() {
        // 終了している場合は何もしない
        if(deleteTickerIfFull()) {
            return;
        }

        // A zero or negative interval means the next heart is due, so the server is asked;
        // otherwise the label counts down the remaining time.
        TimeSpan ts = calcNextRecovery();
        if (ts.TotalSeconds <= 0) {
            // 数値はサーバの時刻から取る
            StartCoroutine(recover());
        } else {
            setupTicker(ts);
        }
    }

    // ハートの回復を要求
    private IEnumerator recover() {
        // リトライ間隔が経過するまでは何もしない（実質、毎フレーム毎にサーバに要求が来ないようにする為のもの）
        TimeSpan ts =System.DateTime.Now.Subtract(lastRecoveryTime);

        // Another request within 60 seconds of the last is not sent; LifeRecoverAt is moved 60
        // seconds later instead, which makes the following checkHeartRecovered find a positive
        // interval and show a countdown instead of retrying every frame.
        if (ts.CompareTo(recoveryRetryInterval) <= 0) {
            Common.userData.LifeRecoverAt = DateTime.Parse(Common.userData.LifeRecoverAt).Add(recoveryRetryInterval).ToString(UniversalConstants.DATE_TIME_FORMAT);
        } else {
            // On a failed result the coroutine stops before lastRecoveryTime is updated, so the
            // next check may send a request again straight away.
            int recoveryHeartConnectID = Common.instance.gameAPI.RecoveryHeart();
            while(Common.instance.gameAPI.IsLoading) {
                yield return 0;
            }
            if(Common.instance.gameAPI.PopResultCode(recoveryHeartConnectID) != GameAPIResult.ResultCode.SUCCESS) {
                yield break;
            }

            // Animates the hearts from the server's new life count; this sets Busy until the
            // animation ends.
            UpdateLifeWithEffect();
        }

        // サーバ時刻の取得に成功しても失敗しても、ロビーシーンに留まっている間はフレーム毎にサーバ時刻が要求されないように、サーバに要求する毎にローカル時刻を退避する
        lastRecoveryTime = System.DateTime.Now;

        // Re-checks with the updated data: the label shows FULL if all hearts are back, otherwise
        // a countdown to the next heart.
        checkHeartRecovered();

        // Holds this coroutine open until the heart animation finishes, so
        // CheckHeartRecoveredCoroutine does not complete before it.
        while(Busy) {
            yield return 0;
        }
    }

    // ティッカーを削除できる場合は削除する
    private bool deleteTickerIfFull() {
        // 何もしない場合
        if(Common.userData.Life == Common.userData.LifeMax) {
            // A countdown may still be running from before the hearts filled; End stops it before
            // the label is overwritten.
            ExtraLifeTicker ticker = lHeart.gameObject.GetComponent<ExtraLifeTicker>();
            if(ticker != null) {
                ticker.End();
            }

            lHeart.gameObject.GetComponent<UILabel>().text = "FULL";

            // True tells both heart checks that nothing more is needed.
            return true;
        }

        return false;
    }

    // 次の回復時刻を取得
    private TimeSpan calcNextRecovery() {
        // LifeRecoverAt is treated as the time all hearts are full, with 20 minutes per heart, so
        // the next heart is due that many minutes earlier for each heart beyond the next one. With
        // LifeMax 5, Life 2 and LifeRecoverAt 12:00, 20 * (5 - 2 - 1) = 40 minutes are subtracted,
        // giving 11:20.
        DateTime nextTime = TimeZone.ConvertToLocalTime(Common.userData.LifeRecoverAt).Subtract(TimeSpan.FromMinutes(20 * (Common.userData.LifeMax - Common.userData.Life - 1)));
        // Negative when the heart is already due, which the callers use to choose recover.
        TimeSpan ts = nextTime.Subtract(DateTime.Now);

        return ts;
    }

    // カウントダウンのセットアップ
    private void setupTicker(TimeSpan ts) {
        // Adds the countdown component once and restarts it on later calls.
        ExtraLifeTicker ticker = lHeart.gameObject.GetComponent<ExtraLifeTicker>();
        if (ticker == null) {
            ticker = lHeart.gameObject.AddComponent<ExtraLifeTicker>();
        }

        ticker.Set(Convert.ToSingle(ts.TotalSeconds));
    }

    // ライン上のハートを作り直す
    public void ExtendLifeSlots() {
        // Removes the current heart objects before spawning a row sized for the new LifeMax.
        foreach (UISprite s in heartSprites) {
            Destroy(s.gameObject);
        }

        // Nullチェック
        if(heartPrefab == null){
            heartPrefab = Resources.Load<GameObject>(heartPrefabPath);
        }

        Transform th = lowerBar.Find("Hearts");
        LinearSpawner hSpawner = th.GetComponent<LinearSpawner>();
        UISprite heartPrefabSprite = heartPrefab.GetComponent<UISprite>();
        // heartSprites still holds the old array at this point, so its Length is the previous
        // heart count.
        int numHeart = Common.userData.LifeMax;
        // Unlike Start this always rescales, from the spacing of the hearts just removed so the
        // first-to-last span stays the same; LifeMax 1 divides by zero.
        float delta = hSpawner.delta.x * (heartSprites.Length - 1) / (numHeart - 1);
        hSpawner.delta = new Vector3(delta, 0f);
        // The same 50, 48, 46 depth pattern as in Start keeps room for effect icons.
        GameObject[] heartObjects = hSpawner.Spawn(heartPrefab, numHeart);
        heartSprites = new UISprite[numHeart];
        int startDepth = 50;
        for (int i = 0; i < numHeart; i++) {
            heartSprites[i] = heartObjects[i].GetComponent<UISprite>();
            heartSprites[i].depth = startDepth;
            startDepth -= 2;
        }
        // Refreshes the new sprites from the current life count; UpdateLife skips this while a
        // heart animation holds Busy.
        UpdateLife();
    }

    // カスタマイズ用リストの枠高さを調節
    private void adjustListFrameHeight(GameObject listFrame, IList list, LinearSpawner spawner) {
        // Lists of six or more fill the frame as laid out, so only shorter lists shrink it.
        if (list.Count >= 6) {
            return;
        }

        // 全体の帳尻（枠高さの調整前）
        float delta = spawner.delta.y * (list.Count - 6);

        // 枠ボード
        UISprite board = listFrame.transform.Find("Sprite_Frame").GetComponent<UISprite>();

        // 枠の上端の座標
        Vector3 ref_ = board.transform.localPosition;
        // The frame's center y minus half its height; children above this line move one way and
        // the rest the other. With a spawner delta.y of -120 and four items, delta is 240: the
        // frame loses 240 in height and each child moves 120.
        int topLine = Convert.ToInt32(ref_.y - board.height / 2);

        // 帳尻から枠高さを算出
        board.height -= Convert.ToInt32(delta);

        // 1要素あたりの帳尻（枠高さの調整後）
        delta /= 2;

        // 商品枠と商品を調整(上半分に対しては+=。下半分に対しては-=)
        foreach (Transform t in listFrame.transform) {
            // Applies to every direct child of the window, including buttons and the clipping
            // panel, so the whole layout follows the smaller frame.
            Vector3 pos = t.localPosition;
            bool isUpper = (pos.y > topLine);
            Vector3 newPos = t.localPosition;
            newPos.y += (isUpper ? -delta : delta);
            t.localPosition = newPos;
        }

        // リストのスクロール不備防止
        Transform clip = listFrame.transform.Find("ClippingPanel");
        // Also puts the items inside the clipping panel at x = 0 so a short list does not keep a
        // scroll offset.
        foreach (Transform t in clip) {
            Vector3 newPos = t.localPosition;
            newPos.x = 0f;
            t.localPosition = newPos;
        }
    }

    public void OnDestroy() {
        // Releases the store connection created in Awake.
        purchase.Release();
    }

    // 外部からクリスタル購入ウィンドウに入る場合に使用
    public void EnterCrystalPurchase() {
        // Public entry point for other screens; runs the same age check and shop load as the bar
        // button.
        CrystalPurchaseClicked();
    }

    // クリスタル購入ウィンドウを開く
    public void CrystalPurchaseClicked() {
        // AgeType 0 means no age bracket is stored, so the age setter opens first and
        // requestUpdateUserAge opens the shop after it.
        if (Common.userData.AgeType == 0) {
            clenchLayer(ageSet);
            ageSet.Show();
        } else {
            // loadShopCrystalData holds the event layer and shows the list only after the server
            // request succeeds.
            StartCoroutine(loadShopCrystalData());
        }
    }

    // 年齢を設定ボタンを押した場合の処理(成人)
    public void OnClickSetAdultButton() {
        // The label is updated before the server request; its result does not change the label.
        updateLabelCurrentAge((int)MasterDataDefineLabel.UserAgeType.ADULT);
        StartCoroutine(requestUpdateUserAge((int)MasterDataDefineLabel.UserAgeType.ADULT));
    }

    // 年齢を設定ボタンを押した場合の処理(青年)
    public void OnClickSetTeenButton() {
        updateLabelCurrentAge((int)MasterDataDefineLabel.UserAgeType.YOUNG);
        StartCoroutine(requestUpdateUserAge((int)MasterDataDefineLabel.UserAgeType.YOUNG));
    }

    // 年齢を設定ボタンを押した場合の処理(少年)
    public void OnClickSetKidButton() {
        updateLabelCurrentAge((int)MasterDataDefineLabel.UserAgeType.CHILD);
        StartCoroutine(requestUpdateUserAge((int)MasterDataDefineLabel.UserAgeType.CHILD));
    }

    // 現在の年齢を示すラベルを更新する
    private void updateLabelCurrentAge(int ageType){
        // The label lives in the age-ban window, so it shows the bracket in effect if that window
        // later blocks a purchase.
        UILabel currentAge = ageBan.Transform.Find("Label_CurrentAge").GetComponent<UILabel>();
        if (currentAge != null) {
            string text = string.Empty;
            // Each known age type has its own bracket text; any other value leaves the label
            // empty.
            switch (ageType) {
                case (int)MasterDataDefineLabel.UserAgeType.CHILD:
                    text = "16才未満（1ヶ月　5,000円まで）";
                    break;
                case (int)MasterDataDefineLabel.UserAgeType.YOUNG:
                    text = "16～19才（1ヶ月　20,000円まで）";
                    break;
                case (int)MasterDataDefineLabel.UserAgeType.ADULT:
                    text = "20才以上（上限はありません）";
                    break;
            }
            currentAge.text = text;
        }
    }

    // サーバに年齢を送信する
    private IEnumerator requestUpdateUserAge(int ageType) {
        int updateUserAgeConnectID = Common.instance.gameAPI.UpdateUserAge(ageType);
        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }
        // The result code is removed from the queue but not checked, so the flow continues even
        // when the update failed.
        Common.instance.gameAPI.PopResultCode(updateUserAgeConnectID);

        // 年齢だけの変更なら何もせず戻る
        if (purelySetAgeOnly) {
            // Opened through OpenAgeSet for an age change only, so the window closes without
            // opening the shop.
            closeWindow(ageSet);
            yield break;
        }

        // Releases the layer held for the age window; loadShopCrystalData then takes it for the
        // crystal list.
        ageSet.Hide();
        releaseLayer();
        StartCoroutine(loadShopCrystalData());
    }

    private void startPurchase() {
        if (!isExecutePurchase) {
            // Pushes a mask that blocks input on this object onto the base class's stack, once per
            // purchase no matter how often this is called.
            eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(gameObject, GuiCameraLayerMaskManager.Mask.None));
        }
        
        isExecutePurchase = true;
    }

    private void endPurchase() {
        if (isExecutePurchase) {
            // Releases only if startPurchase pushed a mask, so extra calls after a purchase has
            // ended do nothing.
            releaseLayer();
        }
        isExecutePurchase = false;
    }

    // 商品スプライトがクリックされた場合のアクション
    public void CrystalItemPurchaseClicked() {
        if (!isExecutePurchase) {
            // Input is masked from the first tap until a purchase path calls endPurchase.
            startPurchase();

            // Looked up before any yield, while UIButton.current still refers to the pressed
            // button.
            int i = Array.IndexOf(crystalButtons, UIButton.current);
            int id = crystalIds[i];

            DataShopCrystal dsc = Common.masterData.GetDataShopCrystal(id);
            // Free items open an advertising plugin (row 1 level 1: reward ad, level 2: offer
            // list) instead of a store purchase; any other level opens nothing. The purchase ends
            // at once either way.
            if (dsc.price == 0) {
                int useAndroidPlugin = Common.masterData.GetDataAdvertise(1).usePluginAndroid;
                if (useAndroidPlugin == 1) {
                    Cult.AppDriver.CultAppDriver.OpenRewardAd ();
                } else	if (useAndroidPlugin == 2) {
                    Cult.Noah.CultNoah.Instance.OpenOfferList ();
                }
                endPurchase();
            } else {
                // Paid items go through the age and limit checks, then the store.
                StartCoroutine(crystalItemPurchase());
            }
        }
    }

    private IEnumerator crystalItemPurchase() {
        // StartCoroutine runs this up to its first yield inside the click handler, so
        // UIButton.current is still the pressed button here.
        int index = Array.IndexOf(crystalButtons, UIButton.current);
        int id = crystalIds[index];
        DataShopCrystal dsc = Common.masterData.GetDataShopCrystal(id);

        // 年齢に関しての情報（登録していない or 購入制限額に達している）
        bool isAgeNoSet = false;
        bool isPurchaseLimit = false;
        // The callback fills both flags before the request finishes; they are read only after the
        // request has finished and succeeded.
        int isPurchaseLimitConnectID = Common.instance.gameAPI.IsPurchaseLimit(dsc.shopId,
            (bool isAgeNoSet_, bool isPurchaseLimit_) => {
            isAgeNoSet = isAgeNoSet_;
            isPurchaseLimit = isPurchaseLimit_;
        });
        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }
        // Any failed check ends the purchase and returns the mask so the list can be used again.
        if (Common.instance.gameAPI.PopResultCode(isPurchaseLimitConnectID) != GameAPIResult.ResultCode.SUCCESS) {
            endPurchase();
            yield break;
        }

        if (isAgeNoSet) {
            // Age not registered: after the error dialog closes, the list is swapped for the age
            // setter, which keeps the event layer held.
            errorDialogBox.Open(GameAPIResult.ResultCode.SHOP_BUY_CRYSTAL_AGE_UNKNOWN, ErrorDialogBox.Type.OK);
            while (errorDialogBox.IsClose == false) {
                yield return 0;
            }
            crystalList.Hide();
            ageSet.Show();
            endPurchase();
            yield break;
        }

        // The monthly limit for the stored age bracket is reached: the age-ban notice replaces the
        // list.
        if (isPurchaseLimit) {
            crystalList.Hide();
            ageBan.Show();
            endPurchase();
            yield break;
        }

        string payload = string.Empty;
        // The payload ID from the server is passed to the store purchase; the cancel and error
        // paths ask the server to delete it.
        int getPayloadIdConnectID = Common.instance.gameAPI.GetPayloadId((string payload_) => { payload = payload_; });
        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }
        if (Common.instance.gameAPI.PopResultCode(getPayloadIdConnectID) != GameAPIResult.ResultCode.SUCCESS) {
            endPurchase();
            yield break;
        }

        // The purchase flag stays set; purchaseProduct or its follow-up calls endPurchase.
        StartCoroutine(purchaseProduct(purchase, dsc, payload));
    }

    /// <summary>
    /// The purchase parameter shadows the field of the same name; both refer to the object Awake
    /// created.
    /// </summary>
    private IEnumerator purchaseProduct(PurchaseBase purchase, DataShopCrystal dsc, string payload) {

        // Only the Android product ID (productIdA) is used, matching the AndroidPurchase created
        // in Awake.
        var productID = dsc.productIdA;

        _purchaseTimeOutStartTime = Time.realtimeSinceStartup;

        // 決済開始
        purchase.PurchaseProduct(productID, payload);
        // Polls once per frame while the store reports Busy.
        while(purchase.PurchaseState == PurchaseBase.State.Busy) {

            // タイムアウト検知
            var t = Time.realtimeSinceStartup - _purchaseTimeOutStartTime;
            // After ten seconds of real time in Busy, a buttonless error dialog opens and this
            // coroutine then yields every frame without end, so none of the code after it runs and
            // endPurchase is not called.
            if(t >= 10f && purchase.PurchaseState != PurchaseBase.State.Success) {
                var edb = new ErrorDialogBox();
                edb.Open(GameAPIResult.ResultCode.SHOP_BUY_CRYSTAL_PLUGIN_NOTIFICATION_ERROR_MESSAGE, ErrorDialogBox.Type.ButtonNone);
                while(true) {
                    yield return 0;
                }
            }

            yield return 0;
        }

        // Only Success grants crystals; Cancel and Error delete the payload on the server, show
        // their own message and end the purchase.
        switch (purchase.PurchaseState) {
            case PurchaseBase.State.Success:
                // CultPartyTrack
                // Analytics : 決済
                Cult.PartyTrack.CultPartyTrack.SendPayment(productID, 1, "JPY", dsc.price);
                // Server verification and crediting run in a separate coroutine, which calls
                // endPurchase when done.
                StartCoroutine(crystalItemPurchaseClickedCommu(purchase, dsc));

                break;
            case PurchaseBase.State.Cancel: {
                    // The delete result is popped but not checked; the cancel message is shown
                    // either way.
                    int deletePayloadIdConnectID = Common.instance.gameAPI.DeletePayloadId(payload);
                    while (Common.instance.gameAPI.IsLoading) {
                        yield return 0;
                    }
                    Common.instance.gameAPI.PopResultCode(deletePayloadIdConnectID);
                }
                errorDialogBox.Open(GameAPIResult.ResultCode.SHOP_BUY_CRYSTAL_GOOGLE_AND_APPLE_PURCHASE_CANCEL, ErrorDialogBox.Type.OK);
                while (errorDialogBox.IsClose == false) {
                    yield return 0;
                }
                endPurchase();
                break;
            case PurchaseBase.State.Error: {
                    int deletePayloadIdConnectID = Common.instance.gameAPI.DeletePayloadId(payload);
                    while (Common.instance.gameAPI.IsLoading) {
                        yield return 0;
                    }
                    Common.instance.gameAPI.PopResultCode(deletePayloadIdConnectID);
                }
                errorDialogBox.Open(GameAPIResult.ResultCode.SHOP_BUY_CRYSTAL_GOOGLE_AND_APPLE_PURCHASE_ERROR, ErrorDialogBox.Type.OK);
                while (errorDialogBox.IsClose == false) {
                    yield return 0;
                }
                endPurchase();
                break;
        }
    }

    private void setCrystalCPBonusData(CrystalCampaignBonus ccb) {
        UILabel shopInfo = crystalCPBonus.Transform.Find("Label_ShopInfo").GetComponent<UILabel>();
        UILabel limit = crystalCPBonus.Transform.Find("Label_Limit").GetComponent<UILabel>();
        UILabel bName = crystalCPBonus.Transform.Find("Label_Name").GetComponent<UILabel>();
        UITexture tBonus = crystalCPBonus.Transform.Find("Texture_Bonus").GetComponent<UITexture>();

        // Fills the bonus window from the campaign data; the image path is the fixed image base
        // plus ccb.image.
        shopInfo.text = string.Format(Localization.Get("CCPBonusShopInfo"), ccb.shopName);
        limit.text = string.Format(Localization.Get("CCPBonusLimit"), ccb.limit);
        bName.text = ccb.name;
        crystalCPBonusImage = WebImage.SBegin(tBonus, gameObject, new string[] { "http://res.game.example/img/" + ccb.image });
        // Makes the crystal success OK button open the bonus window.
        hasBonus = true;

        // ボーナス
        if (ccb.type == Bonus.BonusType.Bp) { // パートナー交換書
            // Only a Bp bonus creates an object whose effect plays when the bonus window closes;
            // any other type leaves ccpBonus null and shows nothing extra.
            ccpBonus = Bonus.New(Bonus.BonusType.Bp, ccb.param, 1);
        }
        else {
            ccpBonus = null;
        }
    }

    private IEnumerator crystalItemPurchaseClickedCommu(PurchaseBase purchase, DataShopCrystal dsc) {
        // Sends the store receipt and transaction ID so the server can verify the purchase and
        // credit crystals.
        int buyCrystalForAndroidConnectID = Common.instance.gameAPI.BuyCrystalForAndroid(dsc.shopId, purchase.Receipt, purchase.TransactionID);
        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }

        GameAPIResult.ResultCode resultCode = Common.instance.gameAPI.PopResultCode(buyCrystalForAndroidConnectID);
        if (resultCode == GameAPIResult.ResultCode.SUCCESS) {
            // The product is consumed only after the server accepted the receipt, and this
            // coroutine waits for that to finish before showing success.
            this.purchase.ConsumeProduct(dsc.productIdA);
            while (this.purchase.ConsumeState == PurchaseBase.State.Busy) {
                yield return 0;
            }

            // Animates the label from its current text to the new crystal total in
            // Common.userData.
            UpdateCrystalWithEffect();
            UILabel label = crystalSuccess.Transform.Find("Label_Message").GetComponent<UILabel>();
            label.text = string.Format(Localization.Get("CrystalPurchaseSuccess"), dsc.num);
            crystalList.Hide();
            crystalSuccess.Show();
        } else if (resultCode == GameAPIResult.ResultCode.SHOP_BUY_CRYSTAL_NOT_PAYLOAD) {
            // This result code also consumes the product, but shows no success window or crystal
            // update.
            this.purchase.ConsumeProduct(dsc.productIdA);
            while (this.purchase.ConsumeState == PurchaseBase.State.Busy) {
                yield return 0;
            }
        }

        // Every result code, success or not, ends here and lifts the input mask.
        endPurchase();
    }

    public void OpenCCPDetail() {
        crystalList.Hide();
        crystalCPDetail.Show();

        // The detail image is fetched once per opening; CloseCCPDetail stops it and clears the
        // field so the next opening fetches again.
        if (crystalCPDetailImage == null) {
            UITexture tCPDetail = crystalCPDetail.Transform.Find("Texture_CPDetail").GetComponent<UITexture>();
            crystalCPDetailImage = WebImage.SBegin(tCPDetail, crystalCPDetail.GameObject, new string[] { "http://res.game.example/img/" + crystalCPDetailImageUrl });
        }
    }

    public void CloseCCPDetail() {
        if (crystalCPDetailImage != null) {
            crystalCPDetailImage.Stop();
            crystalCPDetailImage = null;
        }

        crystalCPDetail.Hide();
        crystalList.Show();
    }

    /// <summary>
    /// Both page buttons swap the list for the browser window; CloseWebPage closes the web view and
    /// shows the list again.
    /// </summary>
    public void OpenPageAos() {
        crystalList.Hide();
        browser.Show();
        wvc.OpenWebView_Tokutei();
    }

    public void OpenPageAosct() {
        crystalList.Hide();
        browser.Show();
        wvc.OpenWebView_ShikinKessai();
    }

    public void CloseCCPBonus() {
        closeWindow(crystalCPBonus);
        // Cleared after closeWindow so a later success dialog closes directly unless a new bonus
        // is set.
        hasBonus = false;

        if (crystalCPBonusImage != null) {
            crystalCPBonusImage.Stop();
            crystalCPBonusImage = null;
        }

        // Plays the granted bonus effect only after the window is gone.
        if (ccpBonus != null) {
            ccpBonus.ShowEffect();
        }
    }

    /// <summary>
    /// Returns to the crystal list without releasing the layer, since the list still holds it.
    /// </summary>
    public void CloseWebPage() {
        wvc.CloseWebView();
        browser.Hide();
        crystalList.Show();
    }

    // ゴールド商品一覧を開く
    public void EnterGoldPurchase() {
        GoldPurchaseClicked();
    }

    // ゴールド商品一覧を開く
    public void GoldPurchaseClicked() {
        // Takes the layer, activates the list, scrolls it to the top, then shows it; goldList is
        // built once in Start.
        clenchLayer(goldList);
        goldList.GameObject.SetActive(true);
        goldList.Transform.Find("ClippingPanel").GetComponent<UIScrollView>().ResetPosition();
        goldList.Show();
    }

    // ゴールド商品がクリックされた
    public void GoldItemPurchaseClicked() {
        // Maps the pressed button to its shop ID through the parallel goldIds array.
        int i = Array.IndexOf(goldButtons, UIButton.current);
        int id = goldIds[i];
        DataShopGold dsg = Common.masterData.GetDataShopGold(id);
        // Kept for GoldItemPurchaseConfirmed and the success text, and checked for null in
        // Continue.
        goods = dsg;
        goldList.Hide();
        goldConfirm.Show();
    }

    // ゴールド購入確定
    public void GoldItemPurchaseConfirmed() {
        // Checks the local crystal count against the price before sending; a shortage opens the
        // abort window, whose OK leads through Continue to the crystal store.
        if (Common.userData.Crystal >= goods.price) {
            StartCoroutine(goldItemPurchaseConfirmedCommu());
        } else {
            goldConfirm.Hide();
            setAbort(AbortType.Crystal);
            abort.Show();
        }
    }

    private IEnumerator goldItemPurchaseConfirmedCommu() {
        int buyGoldConnectID = Common.instance.gameAPI.BuyGold(goods.shopId);
        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }
        // A failed buy returns to the gold list without a message from this code.
        if (Common.instance.gameAPI.PopResultCode(buyGoldConnectID) != GameAPIResult.ResultCode.SUCCESS) {
            goldConfirm.Hide();
            goldList.Show();
            yield break;
        }

        // Gold is bought with crystals, so both counters animate.
        UpdateCrystalWithEffect();
        UpdateGoldWithEffect();

        goldConfirm.Hide();
        UILabel label = goldSuccess.Transform.Find("Label_Message").GetComponent<UILabel>();
        label.text = string.Format(Localization.Get("GoldPurchaseSuccess"), goods.num.ToString("N0"));
        goldSuccess.Show();

        // Refreshes the headquarters view if one is in the scene, so it reflects the new gold.
        HeadQuarter hq = FindObjectOfType<HeadQuarter>();
        if (hq != null) {
            hq.Refresh();
        }
    }

    // ハートExtraか、ハートTicker(新規カット)を開く
    public void ProbeHeart() {
        // ハートが満タンの場合
        if (Common.userData.Life == Common.userData.LifeMax) {
            // Full hearts open the extra window, which offers friend requests and, where enabled,
            // the offer wall.
            clenchLayer(heartExtra);
            heartExtra.Show();
        }
        // ティッカーに余裕がある場合
        else {
            // ラベルのセットアップ
            Transform l = heartTicker.Transform.Find("Label_Timer");
            Transform s = l.parent.Find("Sprite_Checker");
            // Places the checker on Yes or No from the stored push flag.
            s.localPosition = Common.userData.RecoverLifePushFlag ? lifePushCheckerPosYes : lifePushCheckerPosNo;

            // 元となるカウントダウンのセットアップ
            ExtraLifeTicker cd1 = lHeart.GetComponent<ExtraLifeTicker>();
            // Copies the running countdown from the bar's heart label when there is one; otherwise
            // the ticker is set with no arguments.
            ExtraLifeTicker cd2 = l.GetComponent<ExtraLifeTicker>();
            if (cd2 == null) {
                cd2 = l.gameObject.AddComponent<ExtraLifeTicker>();
            }

            if(cd1) {
                cd2.Set(cd1); // これはカウントダウンなし
            } else {
                cd2.Set();
            }

            // タイトルのセットアップ
            UISprite se = heartTicker.Transform.Find("Sprite_Title").GetComponent<UISprite>();
            // Opened by the heart button the normal title is used; when called from code,
            // UIButton.current differs and the failure title is shown.
            se.spriteName = UIButton.current != heartIncreaseButton ? "title_FailureHeart" : "title_Heart01";
            se.MakePixelPerfect();

            // きゅいん
            clenchLayer(heartTicker);
            heartTicker.Show();
        }
    }

    // ハートの乞い先リストに入る(ハート不足からの場合)
    public void BegHeart() {
        // Called from the heart extra or ticker window, so begCommu hides that window rather than
        // taking the layer.
        begCalledFromOutSide = false;
        beg(BegType.Heart);
    }

    // ハートの乞い先リストに入る(脱出ゲートからの場合)
    public void BegGate() {
        // Called from outside the bar's windows, so begCommu takes the layer for the request list
        // itself.
        begCalledFromOutSide = true;
        beg(BegType.Gate);
    }

    // 乞い先リストを開く・候補が入る
    private void beg(BegType type) {
        StartCoroutine(begCommu(type));
    }

    private IEnumerator begCommu(BegType type) {
        // Stored for sendCommu, which picks the send request from it.
        begType = type;

        // Destroys the rows and placeholder from the previous opening; peerButtons is emptied so
        // SelectAll and Send never touch destroyed buttons.
        if (peers != null) {
            // 削除
            foreach (GameObject go in peers) {
                if (go == null) {
                    continue;
                }
                Destroy(go);
            }
        }
        if (lone != null) {
            Destroy(lone);
            lone = null;
        }
        peerButtons = new UIButton[0];

        Transform tBeg = heartBeg.Transform;
        UISprite spriteTitle = tBeg.Find("Sprite_Title").GetComponent<UISprite>();
        UILabel labelMsg = tBeg.Find("Label_Message").GetComponent<UILabel>();
        string loneMsg = string.Empty;
        int connectID = 0;
        // Gate and Heart differ in title, messages and the friend-list request; any other value
        // falls to Heart.
        switch(type) {
            case BegType.Gate:
                spriteTitle.spriteName = "title_SendList";
                labelMsg.text = Localization.Get("ReachOutGate");
                loneMsg = Localization.Get("ReachOutGateLone");
                connectID = Common.instance.gameAPI.GetHelpUnlockFriendList();
                break;

            case BegType.Heart:
            default:
                spriteTitle.spriteName = "title_PleaseFriends";
                labelMsg.text = Localization.Get("ReachOutHeart");
                loneMsg = Localization.Get("ReachOutHeartLone");
                connectID = Common.instance.gameAPI.GetHelpLifeFriendList();
                break;
        }
        spriteTitle.MakePixelPerfect();

        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }
        // On failure the calling window stays open and no list is shown.
        if (Common.instance.gameAPI.PopResultCode(connectID) != GameAPIResult.ResultCode.SUCCESS) {
            yield break;
        }

        // どちらかのウィンドウを閉じる
        if (!begCalledFromOutSide) {
            // Only one of the two calling windows is hidden, so the event layer it holds carries
            // over to the list.
            if (heartExtra.GameObject.activeSelf) {
                heartExtra.Hide();
            } else if (heartTicker.GameObject.activeSelf) {
                heartTicker.Hide();
            }
        } else {
            clenchLayer(heartBeg);
        }

        Transform tPanel = tBeg.Find("ClippingPanel");
        UIScrollView scroll = tPanel.GetComponent<UIScrollView>();
        // Reads the friend list from Common.userData after the request succeeds.
        peerList = (Common.userData.UserFriendList as List<UserFriend>).ToArray();
        // Provisional; both branches below overwrite it once the sendable friends are counted.
        nSelected = peerList.Length;

        // 仲よしピープルがいない場合、専用表示
        if (peerList.Length == 0) {
            // With no friends a placeholder with a search button replaces the rows; Lone handles
            // its button.
            lone = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Lone")) as GameObject;
            Transform tLone = lone.transform;
            tLone.parent = tPanel;
            tLone.localPosition = Vector3.zero;
            tLone.localScale = Vector3.one;

            UIButton button = tLone.Find("Button_Search").GetComponent<UIButton>();
            button.onClick.Add(new EventDelegate(Lone));

            UILabel label = tLone.Find("Label_Message").GetComponent<UILabel>();
            label.text = Localization.Get(loneMsg);

            // No friends means nothing can be selected, so the block at the end disables selection
            // and sending.
            maxSelection = 0;

            clenchLayer(heartBeg);
            heartBeg.Show();

            scroll.ResetPosition();
        }
        // 仲よしピープルを一人以上確認
        else {
            EventDelegate edSelect = new EventDelegate(Select);
            LinearSpawner spawner = tPanel.GetComponent<LinearSpawner>();

            // 人が5人以下の場合、枠を広くとってしまうので、中央よせに
            if (peerList.Length <= 5) {
                // Five or fewer rows are centered by zeroing the spawner's origin; the change
                // stays on the spawner.
                spawner.ori.x = 0f;
            }

            peers = spawner.Spawn(peerPrefab, peerList.Length);
            peerButtons = new UIButton[peerList.Length];

            maxSelection = 0;

            for (int i = 0; i < peerList.Length; i++) {
                Transform t = peers[i].transform;
                UILabel name = t.Find("Label_Name").GetComponent<UILabel>();
                UILabel last = t.Find("Label_LastPlay").GetComponent<UILabel>();
                UIButton check = t.Find("Button_Check").GetComponent<UIButton>();
                UI2DSprite avatar = t.Find("Sprite2D_Avatar").GetComponent<UI2DSprite>();

                UserFriend uf = peerList[i];
                name.text = uf.name;
                last.text = uf.GetLastPlayAt();
                peerButtons[i] = check;
                check.onClick.Add(edSelect);
                Avatar.FillAvatar(avatar, uf.bpSetId);
                t.GetComponent<UIDragScrollView>().scrollView = scroll;

                // Only friends with isSend count toward maxSelection; the rest are disabled,
                // grayed and unchecked, and Send skips them.
                if (uf.isSend) {
                    maxSelection++;
                } else {
                    check.isEnabled = false;
                    name.color = Color.gray;
                    last.color = Color.gray;
                    t.Find("Sprite_Checker").gameObject.SetActive(false);
                }
            }

            // Every sendable friend starts checked, matching the select-all checker turned on
            // below.
            nSelected = maxSelection;
            selectAll = true;
            heartBeg.Transform.Find("Sprite_Checker").gameObject.SetActive(true);
            heartBeg.Show();

            scroll.ResetPosition();
        }

        // With nothing sendable, SelectAll flips selectAll from true to false, which hides every
        // checker and sets nSelected to 0, and both buttons are disabled.
        if (maxSelection == 0) {
            selectAll = true;
            SelectAll();
            tBeg.Find("Button_SelectAll").GetComponent<UIButton>().isEnabled = false;
            tBeg.Find("Button_Send").GetComponent<UIButton>().isEnabled = false;
        }
    }

    public void Lone() {
        // Outside MyPage a shared value tells MyPage to open the friend screen, and the scene
        // changes; on MyPage the list closes and the friend search opens directly.
        if (Application.loadedLevelName != "MyPage") {
            Common.instance.setShared("TransferFromStageSelect", "Friend");
            GuiCameraLayerMaskManager.Dump();
            Common.instance.sceneChanger.start("MyPage", true);
        } else {
            closeWindow(heartBeg);
            Friend.Inst().OpenSearch();
        }
    }

    // ハートを使用する
    public void Consume() {
        // Hide and Show keep the layer held while switching to the crystal-for-heart confirmation.
        heartTicker.Hide();
        heartConfirm.Show();
    }

    public void SwitchPush() {
        StartCoroutine(switchPushCommu());
    }

    private IEnumerator switchPushCommu() {
        // Always sends FALSE as the new push flag; afterwards the checker follows whatever the
        // stored flag now holds.
        int updatePushFlagConnectID = Common.instance.gameAPI.UpdatePushFlag((int)MasterDataDefineLabel.BoolType.FALSE);
        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }
        if (Common.instance.gameAPI.PopResultCode(updatePushFlagConnectID) != GameAPIResult.ResultCode.SUCCESS) {
            yield break;
        }

        Transform checker = heartTicker.Transform.Find("Sprite_Checker");
        checker.localPosition = Common.userData.RecoverLifePushFlag ? lifePushCheckerPosYes : lifePushCheckerPosNo;
    }

    public void Select() {
        // The checker is a sibling of the pressed check button, reached through the button's
        // parent.
        GameObject checker = UIButton.current.transform.parent.Find("Sprite_Checker").gameObject;
        bool current = checker.activeSelf;
        checker.SetActive(!current);
        // Unchecking subtracts one and checking adds one; with maxSelection 3, unchecking one
        // gives 2, so the select-all checker turns off.
        nSelected += current ? -1 : 1;

        GameObject selectAllChecker = heartBeg.Transform.Find("Sprite_Checker").gameObject;
        selectAll = (nSelected == maxSelection);
        selectAllChecker.SetActive(selectAll);
    }

    public void SelectAll() {
        GameObject selectAllChecker = heartBeg.Transform.Find("Sprite_Checker").gameObject;
        // Shows the opposite of the current state, since selectAll is flipped at the end.
        selectAllChecker.SetActive(!selectAll);

        // Disabled rows (friends who cannot receive) are never checked, whichever way the toggle
        // goes.
        foreach (UIButton b in peerButtons) {
            GameObject checker = b.transform.parent.Find("Sprite_Checker").gameObject;
            checker.SetActive(b.isEnabled && !selectAll);
        }

        selectAll = !selectAll;
        // After the flip every sendable friend is checked or none is, so the count is either
        // maxSelection or 0.
        nSelected = selectAll ? maxSelection : 0;
    }

    public void Send() {
        StartCoroutine(sendCommu());
    }

    private IEnumerator sendCommu() {
        // Nothing is sent when no friend is checked.
        if (nSelected == 0) {
            yield break;
        }

        // Builds a comma-led list of the checked, enabled friends' IDs; for IDs 12 and 34 it is
        // ",12,34", and the Substring below drops the first comma to give "12,34".
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < peerButtons.Length; i++) {
            if (!peerButtons[i].isEnabled) {
                continue;
            }

            GameObject checker = peerButtons[i].transform.parent.Find("Sprite_Checker").gameObject;
            if (checker.activeSelf) {
                sb.Append(",");
                sb.Append(peerList[i].friendId);
            }
        }

        string sendList = sb.ToString().Substring(1);

        int connectID = 0;
        // The request matches the purpose the list was opened for.
        if (begType == BegType.Heart) {
            connectID = Common.instance.gameAPI.SendHelpLife(sendList);
        } else if (begType == BegType.Gate) {
            connectID = Common.instance.gameAPI.SendHelpUnlock(sendList, RegionInfo.Default.ID);
        }

        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }
        if (Common.instance.gameAPI.PopResultCode(connectID) != GameAPIResult.ResultCode.SUCCESS) {
            yield break;
        }

        // On success the list is swapped for the sent notice, keeping the layer held.
        heartBeg.Hide();
        heartBegPosted.Show();
    }

    public void Bleed() {
        StartCoroutine(bleedCommu());
    }

    private IEnumerator bleedCommu() {
        // Only a positive local crystal count is checked here; the server handles the actual cost
        // in AddHeart.
        if (Common.userData.Crystal <= 0) {
            heartConfirm.Hide();
            setAbort(AbortType.Crystal);
            abort.Show();
            yield break;
        }

        int addHeartConnectID = Common.instance.gameAPI.AddHeart();
        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }
        if (Common.instance.gameAPI.PopResultCode(addHeartConnectID) != GameAPIResult.ResultCode.SUCCESS) {
            yield break;
        }

        heartConfirm.Hide();

        // Ends the recovery countdown on the heart label, since the refill changes the recovery
        // state.
        ExtraLifeTicker ticker = lHeart.GetComponent<ExtraLifeTicker>();
        if (ticker) {
            ticker.End();
        }

        // The refill costs crystals, so the crystal and heart displays both animate.
        UpdateCrystalWithEffect();
        UpdateLifeWithEffect();
        heartSuccess.Show();
    }

    public void Continue() {
        // The gold list is chosen only when goods is null and the current item is paid in gold,
        // the case PurchaseConfirm creates for a gold shortage on an item; every other case,
        // including a gold shortage when buying gold, returns to the crystal list.
        Window toShow = goods == null && ds != null && ds.payType == (int)MasterDataDefineLabel.ShopPayTypeType.GOLD ? goldList : crystalList;

        abort.Hide();

        // The gold list reuses the layer the abort window holds; the crystal path releases it
        // because loadShopCrystalData takes a new one.
        if (toShow == goldList) {
            toShow.GameObject.SetActive(true);
            toShow.Transform.Find("ClippingPanel").GetComponent<UIScrollView>().ResetPosition();
            toShow.Show();
        } else {
            releaseLayer();
            StartCoroutine(loadShopCrystalData());
        }
    }

    public void Purchase(int shopId) {
        // Stored for PurchaseConfirm, purchaseConfirmCommu and Continue, which read it after this
        // method returns.
        ds = Common.masterData.GetDataShop(shopId);

        Transform tDetail = itemDetail.Transform;
        UILabel name = tDetail.Find("Label_Name").GetComponent<UILabel>();
        UILabel message = tDetail.Find("Label_Message").GetComponent<UILabel>();
        UILabel price = tDetail.Find("Label_Price").GetComponent<UILabel>();
        UISprite priceIcon = tDetail.Find("Sprite_PriceIcon").GetComponent<UISprite>();
        UI2DSprite itemIcon = tDetail.Find("Sprite2D_Icon").GetComponent<UI2DSprite>();
        UIPopupList list = tDetail.Find("PopupList").GetComponent<UIPopupList>();
        name.text = ds.name;
        message.text = ds.comment;
        price.text = ds.price.ToString();
        // The icon comes from the item sprite sheet through UniversalConstants.ItemIcon; items not
        // in that map get the default panel sprite.
        Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/cult_ITEMS");
        Sprite defaultSprite = Resources.Load<Sprite>("Sprites/Stage/Tile/cult_BGPANEL100");

        if (UniversalConstants.ItemIcon.ContainsKey(ds.itemId)) {
            itemIcon.sprite2D = Array.Find(sprites, (Sprite s) => {
                return s.name == UniversalConstants.ItemIcon[ds.itemId];
            });
        } else {
            itemIcon.sprite2D = defaultSprite;
        }
        priceIcon.spriteName = ds.GetPayTypeSprite();
        UISprite bg = tDetail.Find("Sprite_IconBase").GetComponent<UISprite>();
        bg.spriteName = ds.GetBackgroundSprite();
        // Durable items can only be bought one at a time; the list starts at its first choice,
        // "1".
        list.items = ds.shopType == (int)MasterDataDefineLabel.ShopType.DURABLE ? durable : consumable;
        list.value = list.items[0];

        // Holds the layer for the detail window and its confirm or abort follow-ups.
        clenchLayer(itemDetail);
        itemDetail.Show();
    }

    public void PurchaseConfirm() {
        // The popup value is parsed back into an integer; with a price of 150 and quantity 3, the
        // total checked is 450.
        int quantity = System.Convert.ToInt32(itemDetail.Transform.Find("PopupList").GetComponent<UIPopupList>().value);
        int total = ds.price * quantity;
        // Each pay type is checked against its own balance; a pay type outside these three is
        // never affordable.
        bool affordable =
            (ds.payType == (int)MasterDataDefineLabel.ShopPayTypeType.CRYSTAL && Common.userData.Crystal >= total) ||
            (ds.payType == (int)MasterDataDefineLabel.ShopPayTypeType.GOLD && Common.userData.Gold >= total) ||
            (ds.payType == (int)MasterDataDefineLabel.ShopPayTypeType.FRIEND_POINT && Common.userData.FriendPoint >= total);
        if (affordable) {
            StartCoroutine(purchaseConfirmCommu(quantity));
        } else {
            // Only crystal items get the crystal message; gold and friend-point items both get the
            // gold message.
            bool isCrystal = ds.payType == (int)MasterDataDefineLabel.ShopPayTypeType.CRYSTAL;
            setAbort(isCrystal ? AbortType.Crystal : AbortType.Gold);
            // Nulling goods makes Continue return to the gold list for a gold item instead of the
            // crystal list.
            if (!isCrystal) {
                goods = null;
            }
            itemDetail.Hide();
            abort.Show();
        }
    }

    private IEnumerator purchaseConfirmCommu(int quantity) {
        // Item ID and quantity are sent; the server decides the cost.
        int buyItemConnectID = Common.instance.gameAPI.BuyItem(ds.itemId, quantity);
        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }
        if (Common.instance.gameAPI.PopResultCode(buyItemConnectID) != GameAPIResult.ResultCode.SUCCESS) {
            yield break;
        }

        // On failure the detail window stays open for another try.
        itemDetail.Hide();
        UILabel message = itemSuccess.Transform.Find("Label_Message").GetComponent<UILabel>();
        message.text = string.Format(Localization.Get("ItemPurchaseSuccess"), ds.name, quantity);
        itemSuccess.Show();

        // ds is read earlier in this method, so this check never finds it null here. The label of
        // the currency paid counts down.
        if (ds != null) {
            // Gold, friend points and crystals each have their own label; any other pay type
            // animates the crystal label.
            if (ds.payType == (int)MasterDataDefineLabel.ShopPayTypeType.GOLD) {
                UpdateGoldWithEffect();
            } else if (ds.payType == (int)MasterDataDefineLabel.ShopPayTypeType.FRIEND_POINT) {
                UpdateFriendPointWithEffect();
            } else {
                UpdateCrystalWithEffect();
            }
        }

        // Updates the shop screen and the stage-select popup's item count if either is in the
        // scene.
        Shop shop = FindObjectOfType<Shop>();
        if (shop != null) {
            shop.Refresh();
        }

        StageSelect_Popup popup = FindObjectOfType<StageSelect_Popup>();
        if (popup != null) {
            popup.RefreshItemCount(ds.itemId,true);
        }
    }

    public void OpenAgeSet() {
        clenchLayer(ageSet);
        ageSet.Show();
        // Makes requestUpdateUserAge close the setter instead of opening the crystal store
        // afterwards.
        purelySetAgeOnly = true;
    }

    private void linkComponents() {
        // Both bars are direct children of this object, and all labels and the gauge are looked up
        // under them.
        upperBar = transform.Find("SCN_StatusL1");
        lowerBar = transform.Find("SCN_StatusL2");

        Transform t = upperBar;
        lCrystal = t.Find("STAT_TEXT_CRYSTAL").GetComponent<UILabel>();
        lGold = t.Find("STAT_TEXT_GOLD").GetComponent<UILabel>();
        lLevel = t.Find("STAT_TEXT_LEVEL").GetComponent<UILabel>();
        lExp = t.Find("STAT_TEXT_EXP").GetComponent<UILabel>();
        expGauge = t.Find("STAT_INNER_EXP").gameObject;

        t = lowerBar;
        lHeart = t.Find("STAT_TEXT_HEART").GetComponent<UILabel>();
        lFriendP = t.Find("STAT_TEXT_FRIEND").GetComponent<UILabel>();
    }

    /// <summary>
    /// Only the message and title change; the buttons were wired in Awake.
    /// </summary>
    private void setAbort(AbortType type) {
        Transform tAbort = abort.Transform;
        UILabel message = tAbort.Find("Label_Message").GetComponent<UILabel>();
        UISprite title = tAbort.Find("Sprite_Title").GetComponent<UISprite>();
        switch (type) {
            case AbortType.Crystal:
                message.text = Localization.Get("CrystalNotEnough");
                title.spriteName = "title_Failure";
                break;
            case AbortType.Gold:
                message.text = Localization.Get("GoldNotEnough");
                title.spriteName = "title_FailureGold";
                break;
            case AbortType.FriendP:
            default:
                break;
        }
        // Resizes the title sprite to the new sprite's natural size.
        title.MakePixelPerfect();
    }

    /// <summary>
    /// Releases the event layer before hiding, so every closing path returns input to the bar.
    /// </summary>
    private void closeWindow(Window w) {
        releaseLayer();

        // ウィンドウを閉じる
        w.Hide();

        // ゲーム中であれば購入完了を通知する
        if (Application.loadedLevelName == "Game") {
            // Inside the Game scene, listeners are notified whenever any of these windows closes
            // through here, not only after a successful purchase.
            NotificationCenter.DefaultCenter.PostNotification(this, "OnCallbackPurchaseCompleteInGame");
        }
    }

    /// <summary>
    /// Fills every label and the gauge from Common.userData without animation; Start runs it after
    /// the hearts are spawned.
    /// </summary>
    private void initializeValues() {
        UpdateCrystal(Common.userData.Crystal);
        UpdateGold(Common.userData.Gold);
        UpdateLevel(Common.userData.Level);
        UpdateExp(calculateExpFloat());
        UpdateLife(Common.userData.Life);
        UpdateFriendPoint(Common.userData.FriendPoint);
    }

    // 整数でゲージ更新用
    private int calculateExp() {
        // Produces hundredths of a percent for UpdateExp(int): CurrentExp 450 becomes 4500, shown
        // as "45.00%". Negative values become 0, and values above 10000 become 9999.
        int current = Common.userData.CurrentExp*10;
        if (current < 0) {
            current = 0;
        }
        if (current > 10000) {
            current = 9999;
        }

        return current;
    }

    // 小数でゲージ更新用
    private float calculateExpFloat() {
        // At or beyond the last level in the master table there is no next level, so the bar shows
        // 0.
        if(Common.userData.Level >= Common.masterData.UserLevelList.Count) {
            return 0f;
        }

        // Gives the percentage of the current level done as CurrentExp / (next level's nextExp -
        // this level's nextExp); with 100 and 300 and CurrentExp 50 that is 25. Level 1 has no
        // earlier level, so 0 is used for it.
        float rawExp = 0f;
        
        // プレイヤの現在レベル
        int level = Common.userData.Level;

        // プレイヤの現在レベル／次のレベル到達の必要経験値
        int nextExp = Common.masterData.GetDataUserLevel(level).nextExp;

        // プレイヤの現在レベルより一個下のレベル／一個下のレベルへの必要経験値(一個下のレベルがない場合=>0)
        int prevExp = (level-1 > 0) ? Common.masterData.GetDataUserLevel(level - 1).nextExp : 0;

        // プレイヤの現在レベル／次のレベル到達の必要経験値 = 必要経験値（0だと 0-0=0）
        if(nextExp - prevExp > 0) {
            // A zero or negative span leaves the result at 0.
            rawExp = (float)Common.userData.CurrentExp / (nextExp - prevExp);
        }

        Debug.Log(rawExp * 100.0f);
        return rawExp * 100.0f;
    }

    /// <summary>
    /// Overloads without arguments read from Common.userData; the int overloads show the given
    /// value without animation.
    /// </summary>
    public void UpdateCrystal() {
        UpdateCrystal(Common.userData.Crystal);
    }

    public void UpdateCrystal(int crystal) {
        updateText(lCrystal, crystal);
    }

    /// <summary>
    /// クリスタルを演出付きで表示を更新する処理
    /// </summary>
    public void UpdateCrystalWithEffect() {
        // Animates to the current Common.userData value; callers update user data before calling.
        StartCoroutine( UpdateCrystalWithEffect(Common.userData.Crystal));
    }

    /// <summary>
    /// Stops any running counter, reads the shown value back from the label, then counts to the new
    /// one. Duration is 0.1 s per crystal up to 2 s: a change of 5 takes 0.5 s, 20 or more take 2
    /// s.
    /// </summary>
    public IEnumerator UpdateCrystalWithEffect(int crystal) {
        if (cEffect != null) {
            Destroy(cEffect);
            cEffect = null;
        }

        NumberCounter nc = lCrystal.GetComponent<NumberCounter>();
        if (nc != null) {
            nc.End();
        }

        // Parses the label as written by updateText or a stopped counter, so it must be an integer
        // with optional separators.
        int currentCrystal = Int32.Parse(lCrystal.text, NumberStyles.AllowThousands);

        // The rising icon effect is shown only for increases; decreases just count down.
        if (crystal > currentCrystal) {
            cEffect = Instantiate(Resources.Load<GameObject>("Effects/cult_EFFICONUP001")) as GameObject;
            cEffect.transform.parent = upperBar;
            cEffect.transform.localPosition = lCrystal.transform.localPosition;
        }

        if (currentCrystal != crystal) {
            nc = lCrystal.gameObject.AddComponent<NumberCounter>();
            float duration = 2f * Math.Abs(crystal - currentCrystal) / 20;
            if (duration > 2f) {
                duration = 2f;
            }
            nc.Begin(lCrystal.text, crystal.ToString(), duration);
        }

        // Waits the longest possible count duration before removing the effect.
        yield return new WaitForSeconds(2f);

        if (cEffect != null) {
            Destroy(cEffect); // 消す
        }
        cEffect = null;
    }

    public void UpdateGold() {
        UpdateGold(Common.userData.Gold);
    }

    public void UpdateGold(int gold) {
        updateText(lGold, gold);
    }

    /// <summary>
    /// ゴールドを演出付きで表示を更新する処理
    /// </summary>
    public void UpdateGoldWithEffect() {
        StartCoroutine(UpdateGoldWithEffect(Common.userData.Gold));
    }

    /// <summary>
    /// Same pattern as the crystal counter, but 0.01 s per gold unit up to 2 s: a change of 100
    /// takes 1 s, 200 or more take 2 s.
    /// </summary>
    public IEnumerator UpdateGoldWithEffect(int gold) {
        if (gEffect != null) {
            Destroy(gEffect);
            gEffect = null;
        }

        NumberCounter nc = lGold.gameObject.GetComponent<NumberCounter>();
        if (nc != null) {
            nc.End();
        }

        int currentGold = Int32.Parse(lGold.text, NumberStyles.AllowThousands);

        if (gold > currentGold) {
            gEffect = Instantiate(Resources.Load<GameObject>("Effects/cult_EFFICONUP002")) as GameObject;
            gEffect.transform.parent = upperBar;
            // The effect sits at the label's left edge, half its width left of its center.
            Vector3 pos = lGold.transform.localPosition;
            pos.x -= lGold.width / 2;
            gEffect.transform.localPosition = pos;
        }

        if (currentGold != gold) {
            nc = lGold.gameObject.AddComponent<NumberCounter>();
            float duration = 2f * Math.Abs(gold - currentGold) / 200;
            if (duration > 2f) {
                duration = 2f;
            }
            // The counter keeps "N0" formatting, so the label stays parseable by the next update.
            nc.Begin(lGold.text, gold.ToString(), duration, "N0", NumberCounter.Type.Figure);
        }

        yield return new WaitForSeconds(2f);

        if (gEffect != null) {
            Destroy(gEffect); // 消す
        }
        gEffect = null;
    }

    public void UpdateLevel() {
        UpdateLevel(Common.userData.Level);
    }

    public void UpdateLevel(int level) {
        // The digits argument is not used by updateText; levels are shown with thousands
        // separators.
        updateText(lLevel, level, 2);
    }

    public void UpdateLevelWithEffect() {
        StartCoroutine(UpdateLevelWithEffect(Common.userData.Level));
    }

    /// <summary>
    /// Swaps the level icon and label for a level-up prefab for one second, then restores them with
    /// the level as two digits (7 becomes "07").
    /// </summary>
    public IEnumerator UpdateLevelWithEffect(int level) {
        GameObject levelIcon = upperBar.Find("STAT_ICON_LEVEL").gameObject;

        // 演出用の差し替え処理
        levelIcon.SetActive(false);
        lLevel.gameObject.SetActive(false);
        GameObject go = NGUITools.AddChild(upperBar.gameObject, Resources.Load<GameObject>("Prefabs/UI/STAT_ICON_LEVELUP"));
        go.transform.localPosition = levelIcon.transform.localPosition;

        // 演出用に小さくしたレベルを表示
        UILabel label = go.transform.Find("root/TEXT_LEVEL").GetComponent<UILabel>();
        label.text = level.ToString("D2");

        // アイコン差し替え
        yield return new WaitForSeconds(1f);

        Destroy(go);
        levelIcon.SetActive(true);
        lLevel.gameObject.SetActive(true);
        lLevel.text = level.ToString("D2");
    }

    public void UpdateExp() {
        UpdateExp(this.calculateExpFloat());
    }

    public void UpdateExp(int exp) {
        // The int form is in hundredths of a percent: 4507 shows "45.07%" and scales the gauge by
        // 4507 / 10000.
        updateText(lExp, (exp / 100).ToString() + "." + (exp % 100).ToString("D2") + "%");
        updateExpGauge(exp);
    }

    public void UpdateExp(float exp) {
        // The float form is a percentage with one decimal, e.g. 25 shows "25.0%".
        updateText(lExp,  exp.ToString("F1") + "%");
        updateExpGaugeFloat(exp);
    }

    private void updateExpGauge(int exp) {
        Vector3 s = expGauge.transform.localScale;
        expGauge.transform.localScale = new Vector3(EXP_GAUGE_MAX * exp / 10000f, s.y, s.z);
    }

    private void updateExpGaugeFloat(float exp) {
        Vector3 s = expGauge.transform.localScale;
        expGauge.transform.localScale = new Vector3(EXP_GAUGE_MAX * exp / 100f, s.y, s.z);
    }

    public void UpdateLife() {
        UpdateLife(Common.userData.Life);
    }

    public void UpdateLife(int life) {
        // While Busy is set and no crystal or gold effect is active, the refresh is skipped so it
        // does not undo a heart animation in progress.
        if (Busy && cEffect == null && gEffect == null) {
            // エフェクト中ではないのに再表示が求められたらスキップ
            return;
        }

        // The first life hearts are lit and the rest dimmed, using the ON and OFF sprites that
        // UpdateLifeWithEffect counts.
        for (int i = 0; i < Common.userData.LifeMax; i++) {
            heartSprites[i].spriteName = i < life ? "cult_STATHEART003ON" : "cult_STATHEART003OFF";
        }
    }

    public void UpdateLifeWithEffect() {
        StartCoroutine(UpdateLifeWithEffect(Common.userData.Life));
    }

    /// <summary>
    /// Sets Busy and masks input, counts the lit hearts from the left, then animates only the
    /// difference. Going from 2 to 4 puts rise effects on hearts 2 and 3, 0.2 s apart, waits 0.8 s,
    /// then lights them, for 1.2 s in total.
    /// </summary>
    public IEnumerator UpdateLifeWithEffect(int life) {
        // 他の処理よりも先にロック
        Busy = true;
        // The stack ID is kept so DrawOut removes exactly this mask at the end.
        int stackId = GuiCameraLayerMaskManager.SetEventLayerMask(gameObject, GuiCameraLayerMaskManager.Mask.None);

        // 現在のハート数を取得
        int currentHeart = 0;
        // Counting stops at the first dim heart, so only lit hearts from the left are counted.
        foreach (UISprite heartSprite in heartSprites) {
            if (heartSprite.spriteName == "cult_STATHEART003ON") {
                currentHeart++;
            } else {
                break;
            }
        }

        // エフェクト後片付け用のリスト
        List<GameObject> listToDelete = new List<GameObject>();

        // 増加
        if (currentHeart < life) {
            GameObject effect = Resources.Load<GameObject>("Prefabs/UI/STAT_ICON_HEARTRISE");
            for (int i = currentHeart; i < life; i++) {
                Transform t = heartSprites[i].transform;
                GameObject go = NGUITools.AddChild(t.parent.gameObject, effect);
                go.transform.localPosition = t.localPosition;
                listToDelete.Add(go);
                go.transform.Find("ICON").GetComponent<UISprite>().depth = heartSprites[i].depth + 1;
                yield return new WaitForSeconds(0.2f);
            }

            yield return new WaitForSeconds(0.8f);
            for (int i = currentHeart; i < life; i++) {
                heartSprites[i].spriteName = "cult_STATHEART003ON";
            }

            foreach (GameObject go in listToDelete) {
                Destroy(go);
            }
        }
        // 減少
        else if (currentHeart > life) {
            GameObject effect = Resources.Load<GameObject>("Prefabs/UI/STAT_ICON_HEARTDOWAN");
            // Decreases go from the rightmost lit heart leftward, dimming each heart before its
            // effect starts.
            for (int i = currentHeart - 1; i >= life; i--) {
                heartSprites[i].spriteName = "cult_STATHEART003OFF";
                Transform t = heartSprites[i].transform;
                GameObject go = NGUITools.AddChild(t.parent.gameObject, effect);
                go.transform.localPosition = t.localPosition;
                listToDelete.Add(go);
                go.transform.Find("ICON").GetComponent<UISprite>().depth = heartSprites[i].depth + 1;
                yield return new WaitForSeconds(0.2f);
            }

            yield return new WaitForSeconds(0.8f);
        }

        // 元に戻す
        GuiCameraLayerMaskManager.DrawOut(stackId);
        // Clearing Busy lets UpdateLife refresh hearts again and lets recover finish.
        Busy = false;
    }

    public void UpdateExtraLife() {
        UpdateExtraLife(Common.userData.ExtraLife);
    }

    /// <summary>
    /// Shows the extra-life count as a plain number on the heart label; UpdateExtraLifeFloat reuses
    /// the same label to show time.
    /// </summary>
    public void UpdateExtraLife(int extraLife) {
        updateText(lHeart, extraLife);
    }

    /// <summary>
    /// Treats the value as seconds and shows it as minutes and seconds.
    /// </summary>
    public void UpdateExtraLifeFloat(float extraLife) {
        updateTextFloat(lHeart, extraLife, true, 2);
    }

    public void UpdateFriendPoint() {
        UpdateFriendPoint(Common.userData.FriendPoint);
    }

    public void UpdateFriendPoint(int friendPoint) {
        updateText(lFriendP, friendPoint);
    }

    public void UpdateFriendPointWithEffect() {
        StartCoroutine(UpdateFriendPointWithEffect(Common.userData.FriendPoint));
    }

    /// <summary>
    /// Same pattern as the gold counter (0.01 s per point, 2 s cap), but for the friend-point
    /// label; the effect is parented under the upper bar.
    /// </summary>
    public IEnumerator UpdateFriendPointWithEffect(int point) {
        if (fEffect != null) {
            Destroy(fEffect);
            fEffect = null;
        }

        NumberCounter nc = lFriendP.gameObject.GetComponent<NumberCounter>();
        if (nc != null) {
            nc.End();
        }

        int currentFp = Int32.Parse(lFriendP.text, NumberStyles.AllowThousands);

        if (point > currentFp) {
            fEffect = Instantiate(Resources.Load<GameObject>("Effects/cult_EFFICONUP002")) as GameObject;
            fEffect.transform.parent = upperBar;
            Vector3 pos = lFriendP.transform.localPosition;
            pos.x -= lFriendP.width / 2;
            fEffect.transform.localPosition = pos;
        }

        if (currentFp != point) {
            nc = lFriendP.gameObject.AddComponent<NumberCounter>();
            float duration = 2f * Math.Abs(point - currentFp) / 200;
            if (duration > 2f) {
                duration = 2f;
            }

            nc.Begin(lFriendP.text, point.ToString(), duration, "N0", NumberCounter.Type.Figure);
        }

        yield return new WaitForSeconds(2f);

        if (fEffect != null) {
            Destroy(fEffect); // 消す
        }
        fEffect = null;
    }

    /// <summary>
    /// Formats with thousands separators, e.g. 12345 becomes "12,345" where the culture uses
    /// commas; digits is not used.
    /// </summary>
    private void updateText(UILabel label, int value, int digits = 3) {
        label.text = value.ToString("N0");
    }

    private void updateTextFloat(UILabel label, float value, int digits = 2) {
        updateTextFloat(label, value, false, digits);
    }

    private void updateTextFloat(UILabel label, float value, bool isTime, int digits = 2) {
        if (isTime) {
            // Hours fold into minutes, so 3725 seconds (1 h 2 m 5 s) shows "62:05".
            TimeSpan ts = TimeSpan.FromSeconds(value);
            updateText(label, ts);
        } else {
            // Builds a fixed-point format such as "F2" from the digit count.
            label.text = value.ToString(string.Concat('F', digits));
        }
    }

    private void updateText(UILabel label,TimeSpan ts) {
        label.text = string.Format("{0:D2}:{1:D2}", ts.Hours * 60 + ts.Minutes, ts.Seconds);
    }

    /// <summary>
    /// Same minutes:seconds layout as the TimeSpan overload, taken from a time of day.
    /// </summary>
    private void updateText(UILabel label, DateTime time) {
        label.text = string.Format("{0:D2}:{1:D2}", time.Hour * 60 + time.Minute, time.Second);
    }

    private void updateText(UILabel label, string text) {
        label.text = text;
    }

    private IEnumerator updateCrystalCPStatus() {
        // The callback shows or hides the campaign icon; the result code is not popped here.
        Common.instance.gameAPI.IsCrystalCP((bool isCP) => {
            crystalCPIcon.SetActive(isCP);
        });
        while (Common.instance.gameAPI.IsLoading) {
            yield return null;
        }
    }

    private IEnumerator loadShopCrystalData() {
        // SetCrystalCPInfo is the callback that adjusts the list for a campaign before the items
        // are rebuilt.
        int getAllShopCrystalConnectID = Common.instance.gameAPI.GetAllShopCrystal(SetCrystalCPInfo);
        while (Common.instance.gameAPI.IsLoading) {
            yield return null;
        }
        if (Common.instance.gameAPI.PopResultCode(getAllShopCrystalConnectID) != GameAPIResult.ResultCode.SUCCESS) {
            yield break;
        }

        // Rebuilds the items each time the list opens, so changes to the free-item filter and the
        // server's shop data take effect; then it takes the layer and shows the list scrolled to
        // the top.
        spawnShopCrystalItem();
        clenchLayer(crystalList);
        crystalList.GameObject.SetActive(true);
        crystalList.Transform.Find("ClippingPanel").GetComponent<UIScrollView>().ResetPosition();
        crystalList.Show();
    }

    private IEnumerator loadProductIDData() {
        // initializeProductID forwards the received IDs to the store.
        Common.instance.gameAPI.GetProductID(initializeProductID);
        while (Common.instance.gameAPI.IsLoading) {
            yield return null;
        }
    }

    // クリスタルCPで使用(商品一覧)
    public void SetCrystalCPInfo(bool isCampaign, List<string> imageUrlList) {
        // Called during GetAllShopCrystal; the campaign banner, clipping panel and scroll bar
        // background change together.
        UITexture cpImageTex = crystalList.Transform.Find("Button_CrystalCP").GetComponent<UITexture>();
        UIPanel clipPanel = cPanel.GetComponent<UIPanel>();
        UISprite frame = crystalList.Transform.Find("ScrollBar/Background").GetComponent<UISprite>();

        cpImageTex.gameObject.SetActive(isCampaign);
        if (isCampaign) {
            clipPanel.clipOffset.Set(0f, 0f);
            // The banner is fetched only if none is active; the crystal success OK button clears
            // it so a later opening fetches again.
            if(crystalCPImage == null) {
                crystalCPImage = WebImage.SBegin(cpImageTex, gameObject, new string[] { "http://res.game.example/img/" + imageUrlList[0] });
            }
            // With a campaign the clip region is 128 shorter (626 vs 754) and its center 64 lower
            // (-118 vs -54), so the bottom edge stays at -431 and the top drops to make room for
            // the banner; the scroll bar background shrinks by the same 128.
            clipPanel.baseClipRegion = new Vector4(-9f, -118f, 560f, 626f);
            frame.height = 592;

            // The second URL is the detail image that OpenCCPDetail loads.
            crystalCPDetailImageUrl = imageUrlList[1];
        } else {
            clipPanel.baseClipRegion.Set(-9f, -54f, 560f, 754f);
            frame.height = 720;
        }
    }
}
