/*
 * Runs a gacha window with three panels: a main list of gacha banners, a purchase panel for one
 * chosen gacha, and a list of drop rates. Show fetches the gacha main data, rebuilds the banner
 * buttons and records in buttonGachaDataMap which gacha each button stands for. A click reads
 * UIButton.current to find that gacha, fetches its purchase data into crtDataGachaPurchase and
 * opens the purchase panel. Buying goes through GachaStart, and a successful request stores shared
 * values and switches to the Gacha scene. RestoreGachaPage reads those values back to reopen the
 * same purchase panel, and every server call here starts a request, waits while IsLoading, then
 * pops its result code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

public class Gacha : WindowCluster {
    const string gachaBannerPrefabPath = "Prefabs/MyPage/GachaBanner";
    const string gachaBannerWithLabelPrefabPath = "Prefabs/MyPage/GachaBannerWithLabel";
    const string rouletteAkasaPrefabPath = "Prefabs/StageSelect/RouletteAkasa";

    const string crystalGachaTitlePath = "Sprites/GachaTitle/logo_raregacha";
    const string normalGachaTitlePath = "Sprites/GachaTitle/logo_normalgacha";

    Window mainPanel;
    Window purchasePanel;
    Window bpListPanel;

    GameObject gachaBanner, gachaBannerWithLabel;
    /// <summary>
    /// Links each spawned banner button, and the fixed normal button, to its gacha.
    /// loadGachaMainData rebuilds it, and loadGachaPurchaseData reads it through UIButton.current,
    /// so a button missing from it opens nothing.
    /// </summary>
    Dictionary<UIButton, DataGachaMain> buttonGachaDataMap;
    GameObject rouletteAkasaObject;
    UI2DSprite purchasePanelTitle;
    Sprite crystalGachaTitleSprite;
    Sprite normalGachaTitleSprite;

    GameObject gachaButtonsObject;
    UIButton normalButton;
    UILabel oneGachaPriceLabel;
    UILabel tenGachaPriceLabel;
    GameObject lawButtonObject;
    GameObject bpListButtonObject;
    UILabel tenButtonLabel;

    UILabel summaryRarityLabel;
    UILabel summaryRatioLabel;
    UILabel bpListRarityLabel;
    UILabel bpListNameLabel;

    /// <summary>
    /// GachaStart sets this before the purchase request, and only a failed request clears it. On
    /// success the scene changes, so later purchase taps on this object are ignored.
    /// </summary>
    bool underProcess;

    /// <summary>
    /// Holds the gacha last loaded into the purchase panel. It is null until loadGachaPurchaseData
    /// succeeds, and the ten button, purchase and the rate list all read its gachaId and num.
    /// </summary>
    DataGachaPurchase crtDataGachaPurchase;
    StatusControllerNGUI statusControllerNGUI;

    /// <summary>
    /// Holds the WebImages started for each panel so the close handlers can stop them; entries are
    /// added here but never removed.
    /// </summary>
    List<WebImage> mainPanelImageList, purchasePanelImageList;
    /// <summary>
    /// Sets the layout in panel units: the first banner sits at y 240, each labelled banner 220
    /// lower, then a 30 gap before the fixed gacha buttons. With two banners the buttons land at y
    /// 240 - 440 - 30 = -230.
    /// </summary>
    Vector2 bannerStartPos = new Vector2(0, 240), bannerWithLabelHeight = new Vector2(0, -220), intervalBannerButton = new Vector2(0, -30);

    public Gacha() {
        buttonGachaDataMap = new Dictionary<UIButton, DataGachaMain>();
        mainPanelImageList = new List<WebImage>();
        purchasePanelImageList = new List<WebImage>();
    }

    static Gacha() {
        // Registers this type's prefab path in UniversalConstants.PrefabIndex once, before the
        // type is first used.
        UniversalConstants.PrefabIndex[typeof(Gacha)] = "Prefabs/MyPage/Gacha";
    }

    public static Gacha Inst() { return WindowCluster.Get<Gacha>(); }

    /// <summary>
    /// Loads the resources and finds child objects by fixed paths. If a child is renamed, Find
    /// returns null and the following GetComponent or gameObject access throws.
    /// </summary>
    void Awake() {
        gachaBanner = Resources.Load<GameObject>(gachaBannerPrefabPath);
        gachaBannerWithLabel = Resources.Load<GameObject>(gachaBannerWithLabelPrefabPath);
        crystalGachaTitleSprite = Resources.Load<Sprite>(crystalGachaTitlePath);
        normalGachaTitleSprite = Resources.Load<Sprite>(normalGachaTitlePath);
        rouletteAkasaObject = Resources.Load<GameObject>(rouletteAkasaPrefabPath);
        statusControllerNGUI = FindObjectOfType<StatusControllerNGUI>();

        mainPanel = new Window(this, transform.Find("Main"));
        purchasePanel = new Window(this, transform.Find("Purchase"));
        bpListPanel = new Window(this, transform.Find("BPList"));

        UIButton mainCloseButton = mainPanel.Transform.Find("Button_Close").GetComponent<UIButton>();
        gachaButtonsObject = mainPanel.Transform.Find("Panel_Content/GachaButtons").gameObject;
        UIButton rouletteButton = mainPanel.Transform.Find("Panel_Content/GachaButtons/Roulette/Button/Trigger").GetComponent<UIButton>();
        normalButton = mainPanel.Transform.Find("Panel_Content/GachaButtons/Normal/Button/Trigger").GetComponent<UIButton>();
        // The normal button is wired once here because it belongs to the prefab and survives the
        // banner rebuild, which destroys only spawned banners.
        normalButton.onClick.Add(new EventDelegate(showGachaPurchasePanel));
        mainCloseButton.onClick.Add(new EventDelegate(closeMainPanel));

        purchasePanelTitle = purchasePanel.Transform.Find("Sprite_Title").GetComponent<UI2DSprite>();
        oneGachaPriceLabel = purchasePanel.Transform.Find("Button_One/Background/Label_Price").GetComponent<UILabel>();
        tenGachaPriceLabel = purchasePanel.Transform.Find("Button_Ten/Background/Label_Price").GetComponent<UILabel>();

        lawButtonObject = purchasePanel.Transform.Find("Button_Law").gameObject;
        bpListButtonObject = purchasePanel.Transform.Find("Button_BPList").gameObject;

        tenButtonLabel = purchasePanel.Transform.Find("Button_Ten/Label").GetComponent<UILabel>();

        UIButton purchaseCloseButton = purchasePanel.Transform.Find("Button_Close").GetComponent<UIButton>();
        UIButton purchaseOne = purchasePanel.Transform.Find("Button_One/Trigger").GetComponent<UIButton>();
        UIButton purchaseTen = purchasePanel.Transform.Find("Button_Ten/Trigger").GetComponent<UIButton>();
        UIButton purchaseLaw = purchasePanel.Transform.Find("Button_Law/Trigger").GetComponent<UIButton>();
        UIButton purchaseBpList = purchasePanel.Transform.Find("Button_BPList/Trigger").GetComponent<UIButton>();

        // Closing the purchase panel stops its carousel loads and goes back to the main panel
        // instead of closing the whole window.
        purchaseCloseButton.onClick.Add(new EventDelegate(() => {
            foreach (WebImage wi in purchasePanelImageList)
                wi.Stop();

            purchasePanel.Hide();
            mainPanel.Show();
        }));

        purchaseOne.onClick.Add(new EventDelegate(() => {
            purchase(1);
        }));

        purchaseTen.onClick.Add(new EventDelegate(() => {
            // The multi-buy button buys num from the current purchase data rather than a fixed
            // count.
            purchase(crtDataGachaPurchase.num);
        }));

        purchaseLaw.onClick.Add(new EventDelegate(() => {
            Application.OpenURL("https://member.example/?page_id=29");
        }));

        purchaseBpList.onClick.Add(new EventDelegate(showGachaBpListPanel));

        summaryRatioLabel = bpListPanel.Transform.Find("Summary/Label_Ratio").GetComponent<UILabel>();
        summaryRarityLabel = bpListPanel.Transform.Find("Summary/Label_Rarity").GetComponent<UILabel>();
        bpListNameLabel = bpListPanel.Transform.Find("Panel_BPList/Label_Name").GetComponent<UILabel>();
        bpListRarityLabel = bpListPanel.Transform.Find("Panel_BPList/Label_Rarity").GetComponent<UILabel>();

        UIButton bpCloseButton = bpListPanel.Transform.Find("Button_Close").GetComponent<UIButton>();

        bpCloseButton.onClick.Add(new EventDelegate(() => {
            releaseLayer();
            bpListPanel.Hide();
        }));

        // Refreshes the NEW mark on MyPage as soon as the window wakes, whether or not Show is
        // called.
        StartCoroutine(updateNewGachaMark());
    }

    /// <summary>
    /// Requests the gacha main data, waits for loading to end, then tells MyPageInit whether any
    /// gacha in GachaMainList is flagged new.
    /// </summary>
    private IEnumerator updateNewGachaMark()
    {
        var connectID = Common.instance.gameAPI.GetGachaMainData();
        // IsLoading is one shared flag, so this loop waits for any request in flight, not only
        // this one.
        while( Common.instance.gameAPI.IsLoading ){
            yield return 0;
        }

        bool isNew = false;
        foreach( var gachaMainData in Common.masterData.GachaMainList )
        {
            if( gachaMainData.isNew )
            {
                isNew = true;
                break;
            }
        }

        // NEWマークの更新と呼んだ所に処理を戻す
        MyPageInit mp = FindObjectOfType<MyPageInit>();
        if( mp != null ) {
            mp.updateNewGachaMark( isNew );
        }
    }

    /// <summary>
    /// Stops the banner image loads, releases the layer taken by clenchLayer in loadGachaMainData,
    /// then hides the panel.
    /// </summary>
    void closeMainPanel() {
        foreach (WebImage wi in mainPanelImageList)
            wi.Stop();

        releaseLayer();
        mainPanel.Hide();
    }

    public void CloseMainPanel() {
        closeMainPanel();
    }

    public void Show() {
        StartCoroutine(loadGachaMainData());
    }

    /// <summary>
    /// Routes through GachaStart so underProcess guards against repeated taps.
    /// </summary>
    void purchase(int num) {
        GachaStart(crtDataGachaPurchase.gachaId, num);
    }

    /// <summary>
    /// Buys through the API and, on success, refreshes the crystal, gold and friend point displays.
    /// </summary>
    IEnumerator processPurchase(int num) {
        var connectID = Common.instance.gameAPI.BuyGacha(crtDataGachaPurchase.gachaId, num);

        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }

        var resultCode = Common.instance.gameAPI.PopResultCode(connectID);

        if (resultCode == GameAPIResult.ResultCode.SUCCESS) {
            Debug.Log("<color=red>success</color>");

            statusControllerNGUI.UpdateCrystal();
            statusControllerNGUI.UpdateGold();
            statusControllerNGUI.UpdateFriendPoint();
        }
    }

    void showGachaPurchasePanel() {
        StartCoroutine(loadGachaPurchaseData());
    }

    void showGachaBpListPanel() {
        StartCoroutine(loadGachaBpListData());
    }

    /// <summary>
    /// Requests the rate list for the current gacha. The callback fills a per-grade summary and a
    /// per-item list, and the panel opens only if the request succeeds.
    /// </summary>
    IEnumerator loadGachaBpListData() {
        var connectID = Common.instance.gameAPI.GetGachaBpList(crtDataGachaPurchase.gachaId, (List<DataGachaRatio> dataGachaRatioList) => {
            float allRatio = 0f;
            // Indexed by grade: six slots let grades 1 to 5 index directly, and slot 0 is never
            // printed. A grade above 5 throws IndexOutOfRangeException.
            int[] rarityRatioTotalTable = new int[6];
            List<DataBpSet> dataBpSetList = new List<DataBpSet>();

            Array.Clear(rarityRatioTotalTable, 0, rarityRatioTotalTable.Length);

            foreach (DataGachaRatio dgr in dataGachaRatioList) {
                DataBpSet dbs = Common.masterData.GetDataBpSet(dgr.bpSetId);

                dataBpSetList.Add(dbs);

                allRatio += dgr.ratio;

                // allRatio sums every ratio and the table sums ratios per grade, which gives each
                // grade's share below.
                rarityRatioTotalTable[dbs.grade] += dgr.ratio;
            }

            // Orders the items by highest grade first, then by ascending bpSetId within a grade.
            dataBpSetList.Sort((dbs1, dbs2) => {
                int result = dbs2.grade - dbs1.grade;

                if (result != 0)
                    return result;

                return dbs1.bpSetId - dbs2.bpSetId;
            });

            string[] gradeNameList = new string[6];

            // Starts at 1, so gradeNameList[0] stays null.
            for (int i = 1; i < gradeNameList.Length; ++i)
                gradeNameList[i] = Localization.Get("BPGrade" + i);

            StringBuilder ratioBuilder = new StringBuilder();
            StringBuilder rarityBuilder = new StringBuilder();

            // Walks from grade 5 down to 1 and skips grades whose total is below 1. Totals of 5
            // for grade 5 and 95 for grade 3 give "5.0%" and "95.0%" beside those two grade names.
            for (int i = gradeNameList.Length - 1; i > 0; --i) {
                if (1 > rarityRatioTotalTable[i])
                    continue;

                ratioBuilder.Append((rarityRatioTotalTable[i] / allRatio * 100f).ToString("f1")).Append("%\n");
                rarityBuilder.Append(gradeNameList[i]).Append("\n");
            }

            // Drops the trailing newline. If no grade had a total, Length is already 0 and setting
            // it to -1 throws.
            ratioBuilder.Length--;
            rarityBuilder.Length--;

            summaryRatioLabel.text = ratioBuilder.ToString();
            summaryRarityLabel.text = rarityBuilder.ToString();

            // Empties both builders for reuse; from here ratioBuilder collects item names, not
            // ratios.
            ratioBuilder.Length = 0;
            rarityBuilder.Length = 0;

            foreach (DataBpSet dbs in dataBpSetList) {
                rarityBuilder.Append(gradeNameList[dbs.grade]).Append("\n");
                ratioBuilder.Append(dbs.name).Append("\n");
            }

            rarityBuilder.Length--;
            ratioBuilder.Length--;

            bpListNameLabel.text = ratioBuilder.ToString();
            bpListRarityLabel.text = rarityBuilder.ToString();
        });

        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }

        // On failure the coroutine ends and the panel stays hidden.
        if (Common.instance.gameAPI.PopResultCode(connectID) != GameAPIResult.ResultCode.SUCCESS)
            yield break;

        // Takes the layer for this panel; the close button's releaseLayer undoes it.
        clenchLayer(bpListPanel);
        bpListPanel.Show();

        // Resizes the colliders to the new text and moves the scroll view back to its start once
        // the panel is visible.
        bpListNameLabel.ResizeCollider();
        bpListRarityLabel.ResizeCollider();

        NGUITools.FindInParents<UIScrollView>(bpListNameLabel.gameObject).ResetPosition();
    }

    /// <summary>
    /// Finds the gacha from UIButton.current, read before the first yield while the click is still
    /// current. restorePage sets current to a chosen button to reuse this path.
    /// </summary>
    IEnumerator loadGachaPurchaseData() {
        UIButton uib = UIButton.current;
        DataGachaMain dgm;
        buttonGachaDataMap.TryGetValue(uib, out dgm);

        if (dgm == null)
            yield break;

        var connectID = Common.instance.gameAPI.GetGachaPurchaseData(dgm.gachaId);

        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }

        var resultCode = Common.instance.gameAPI.PopResultCode(connectID);

        if (resultCode != GameAPIResult.ResultCode.SUCCESS)
            yield break;

        crtDataGachaPurchase = Common.masterData.GetDataGachaPurchase(dgm.gachaId);

        string suffixStr = string.Empty;

        // buyType 1 is a crystal gacha: it shows the law button and moves the rate-list button
        // right. Type 2 is a gold gacha: it hides the law button and centres the rate-list button.
        // Any other type ends here without opening the panel.
        if (dgm.buyType == 1) {
            lawButtonObject.SetActive(true);
            bpListButtonObject.transform.localPosition = new Vector3(110, -425, 0);
            suffixStr = Localization.Get("Crystal");
            purchasePanelTitle.sprite2D = crystalGachaTitleSprite;
        } else if (dgm.buyType == 2) {
            lawButtonObject.SetActive(false);
            bpListButtonObject.transform.localPosition = new Vector3(0, -425, 0);
            suffixStr = Localization.Get("Gold");
            purchasePanelTitle.sprite2D = normalGachaTitleSprite;
        } else {
            yield break;
        }

        purchasePanelTitle.MakePixelPerfect();

        oneGachaPriceLabel.text = string.Format(Localization.Get("GachaPrice"), crtDataGachaPurchase.charge) + suffixStr;
        // With charge 300 and num 10, the single price reads 300 and the multi price 3000, each
        // followed by the currency word.
        tenGachaPriceLabel.text = string.Format(Localization.Get("GachaPrice"), crtDataGachaPurchase.charge * crtDataGachaPurchase.num) + suffixStr;
        tenButtonLabel.text = string.Format(Localization.Get("NGachaLabel"), crtDataGachaPurchase.num);

        UITexture carouselTexture = purchasePanel.Transform.Find("Texture_Carousel").GetComponent<UITexture>();
        // Builds full image addresses from the file names. More than one image also gets an
        // auto-looping carousel on the same texture.
        string[] imageList = new string[crtDataGachaPurchase.imageList.Count];

        for (int i = 0; i < crtDataGachaPurchase.imageList.Count; ++i)
            imageList[i] = "http://images.example/img/" + crtDataGachaPurchase.imageList[i];

        WebImage carouselImage = WebImage.SBegin(carouselTexture, gameObject, imageList);

        purchasePanelImageList.Add(carouselImage);

        if (crtDataGachaPurchase.imageList.Count > 1) {
            carouselImage.Carousel = new SimpleAutoLoopCarousel(carouselTexture, crtDataGachaPurchase.imageList.Count);
        }

        // Hides the main panel only if it is active, since restorePage reaches here while it is
        // hidden.
        if (mainPanel.GameObject.activeSelf)
            mainPanel.Hide();

        purchasePanel.Show();
    }

    /// <summary>
    /// restorePage passes show as false to rebuild the buttons without opening the main panel.
    /// </summary>
    IEnumerator loadGachaMainData(bool show = true) {
        var connectID = Common.instance.gameAPI.GetGachaMainData();

        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }

        var resultCode = Common.instance.gameAPI.PopResultCode(connectID);

        if (resultCode != GameAPIResult.ResultCode.SUCCESS)
            yield break;

        // buyType 1 and 3 get labelled banners, with type 1 ahead of type 3 and ascending gachaId
        // within each. Ids 7 (type 3), 4 (type 1) and 2 (type 1) come out as 2, 4, 7.
        List<DataGachaMain> goldGachaMainDataList1 = Common.masterData.GachaMainList.FindAll(dgm => dgm.buyType == 1 || dgm.buyType == 3);
        goldGachaMainDataList1.Sort((dgm1, dgm2) => {
            if (dgm1.buyType == dgm2.buyType) {
                return dgm1.gachaId - dgm2.gachaId;
            }

            return dgm1.buyType == 1 ? -1 : 1;
        });

        // buyType 2 gets no banner; only the lowest id is bound to normalButton below.
        List<DataGachaMain> normalGachaMainDataList = Common.masterData.GachaMainList.FindAll(dgm => dgm.buyType == 2);
        normalGachaMainDataList.Sort((dgm1, dgm2) => {
            return dgm1.gachaId - dgm2.gachaId;
        });

        // Destroys the banner object (each button's parent) from the last build, but skips the
        // prefab's normal button, before the map is cleared.
        foreach (UIButton uib in buttonGachaDataMap.Keys) {
            if (uib == normalButton) {
                continue;
            }

            Destroy(uib.transform.parent.gameObject);
        }

        buttonGachaDataMap.Clear();
        Spawner spawner = mainPanel.Transform.Find("Panel_Content").GetComponent<Spawner>();
        Vector2 position = bannerStartPos;

        foreach (DataGachaMain dgm in goldGachaMainDataList1) {
            GameObject go = spawner.Spawn(gachaBannerWithLabel, position);

            position += bannerWithLabelHeight;

            UITexture ut = go.transform.Find("Button").GetComponent<UITexture>();

            // Each banner shows only its first image, so an empty imageList throws here.
            WebImage webImage = WebImage.SBegin(ut, gameObject, new string[] { "http://images.example/img/" + dgm.imageList[0] });
            mainPanelImageList.Add(webImage);

            UIButton button = go.transform.Find("Button").GetComponent<UIButton>();

            buttonGachaDataMap[button] = dgm;

            button.onClick.Add(new EventDelegate(showGachaPurchasePanel));

            UILabel label = go.transform.Find("Label_Comment").GetComponent<UILabel>();
            label.text = dgm.comment;

            // Parses endAt with Convert.ToDateTime under the current culture; only type 1 banners
            // show the deadline.
            DateTime dt = Convert.ToDateTime(dgm.endAt);
            string deadlineLabelString = string.Format(Localization.Get("GachaDeadline"), dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);

            if (dgm.buyType == 1) {
                label.text += "\n" + deadlineLabelString;
            }
        }

        // Adds the gap and places the fixed gacha buttons below the last banner.
        position += intervalBannerButton;

        if (normalGachaMainDataList.Count > 0) {
            buttonGachaDataMap[normalButton] = normalGachaMainDataList[0];
        }

        gachaButtonsObject.transform.localPosition = position;

        // Activates the panel briefly so the scroll view can reset against the new content, then
        // deactivates it so showMainPanel decides when it appears.
        mainPanel.GameObject.SetActive(true);
        UIScrollView scrollView = spawner.GetComponent<UIScrollView>();
        scrollView.ResetPosition();
        mainPanel.GameObject.SetActive(false);

        // Takes the layer for the main panel; closeMainPanel releases it.
        clenchLayer(mainPanel);

        if (show)
            showMainPanel();
    }

    void showMainPanel() {
        mainPanel.Show();
    }

    public void RestoreGachaPage() {
        StartCoroutine(restorePage());
    }

    /// <summary>
    /// Reads the gacha id that GachaCommu stored before the scene change and removes it so a later
    /// restore does not reuse it. It rebuilds the buttons without showing the main panel; if that
    /// gacha or its button is gone, it shows the main panel instead.
    /// </summary>
    IEnumerator restorePage() {
        int dgpID = Common.instance.getShared("DataGachaPurchaseID", 0);

        Common.instance.removeShared("DataGachaPurchaseID");

        yield return StartCoroutine(loadGachaMainData(false));

        DataGachaMain dgm = ((List<DataGachaMain>)Common.masterData.GachaMainList).Find(n => n.gachaId == dgpID);
        if (dgm == null) {
            showMainPanel();
            yield break;
        }

        UIButton fakeButton = null;

        foreach (UIButton btn in buttonGachaDataMap.Keys) {
            if (buttonGachaDataMap[btn] == dgm) {
                fakeButton = btn;
                break;
            }
        }

        if (fakeButton == null) {
            showMainPanel();
            yield break;
        }

        // Swaps UIButton.current so loadGachaPurchaseData finds the restored gacha, then puts back
        // the previous value afterward.
        UIButton tmp = UIButton.current;
        UIButton.current = fakeButton;
        yield return StartCoroutine(loadGachaPurchaseData());
        UIButton.current = tmp;
    }

    /// <summary>
    /// Ignores the call while a purchase is in flight or when gachaId matches no entry in
    /// GachaMainList.
    /// </summary>
    public void GachaStart(int gachaId, int buyNum) {
        if (underProcess)
            return;

        DataGachaMain dgm = null;

        foreach (DataGachaMain dbm in Common.masterData.GachaMainList) {
            if (dbm.gachaId == gachaId) {
                dgm = dbm;
                break;
            }
        }

        if (dgm == null)
            return;

        int price = dgm.charge * buyNum;

        underProcess = true;
        // Clears the previous results before the new purchase request.
        Common.userData.UserGachaResultList.Clear();

        StartCoroutine(GachaCommu(gachaId, buyNum));
    }

    public IEnumerator GachaCommu(int gachaId, int buyNum) {
        var connectId = Common.instance.gameAPI.BuyGacha(gachaId, buyNum);

        while (Common.instance.gameAPI.IsLoading) {
            yield return 0;
        }

        var rc = Common.instance.gameAPI.PopResultCode(connectId);
        // A failed purchase clears underProcess so the player can retry. A crystal or gold
        // shortage opens the matching store, and other errors just return.
        if (rc != GameAPIResult.ResultCode.SUCCESS) {
            underProcess = false;

            if (rc == GameAPIResult.ResultCode.GACHA_BUY_SHORT_CRYSTAL) {
                statusControllerNGUI.EnterCrystalPurchase();
            } else if (rc == GameAPIResult.ResultCode.GACHA_BUY_SHORT_GOLD) {
                statusControllerNGUI.EnterGoldPurchase();
            }
            yield break;
        }

        // Stores the route key, the gacha id and the starting scene for use after the switch. From
        // scene MyPage, the key TransferToMyPage gets the value MyPageToGacha.
        var sceneName = Application.loadedLevelName;
        Common.instance.setShared("TransferTo" + sceneName, sceneName + "ToGacha");
        Common.instance.setShared("DataGachaPurchaseID", gachaId);
        Common.instance.setShared("GachaStartScene", sceneName);
        GuiCameraLayerMaskManager.Dump();
        Common.instance.sceneChanger.start("Gacha", true);
    }
}
