/*
 * Drives the main menu screen. Awake wires each named button to open its window and subscribes to
 * inbox updates. The Start coroutine waits for shared data, fills in the name, ID and avatar, and
 * then runs a fixed chain of checks and popups one after another. Each popup step waits on a
 * GameObject held in waitTarget until Unity destroys it, so the next popup waits for the previous
 * one to close. After the chain, countBingo fetches the bingo count, and OnEventLayerChange reruns
 * it on later mask releases when GuiCameraLayerMaskManager.Next is null.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using Cult.AppDriver;

public class MyPageInit : MonoBehaviour
{
    /// <summary>
    /// Set only at the end of Start; until then OnEventLayerChange ignores layer changes, so no
    /// bingo count is fetched during the startup popup chain.
    /// </summary>
    bool countBingoTimeIsMature = false;
    /// <summary>
    /// Set by countBingo just before it sends its request; the next qualifying release in
    /// OnEventLayerChange only clears it instead of starting another countBingo.
    /// </summary>
    bool countBingoSwitch = false;
    /// <summary>
    /// Incremented on every layer change; countBingo resets it and abandons its 0.1 second wait as
    /// soon as it becomes nonzero.
    /// </summary>
    int layerChangesDuringAwait = 0;

	// Use this for initialization
	void Awake ()
    {
        // Removed again in OnDestroy; UpdateUnread receives the unread count each time the inbox
        // content changes.
        InboxUpdater.Inst.InboxContentUpdateEvent += UpdateUnread;

        UIButton start = transform.Find("Button_Start").GetComponent<UIButton>();
        UIButton bp = transform.Find("Button_BP").GetComponent<UIButton>();
        UIButton gacha = transform.Find("Button_Shop").GetComponent<UIButton>();
        UIButton headquarter = transform.Find("Button_Headquarter").GetComponent<UIButton>();
        UIButton social = transform.Find("Button_Social").GetComponent<UIButton>();
        UIButton bingo = transform.Find("Button_Bingo").GetComponent<UIButton>();

        start.onClick.Add(new EventDelegate(delegate()
        {
            RegionInfo r = RegionInfo.GetByStage(Common.instance.appData.LastStageId);
            GuiCameraLayerMaskManager.Dump();
            Common.instance.sceneChanger.start("StageSelect");
        }));

        bp.onClick.Add(new EventDelegate(delegate()
        {
            BpSelect.Inst().Show();
        }));

        gacha.onClick.Add(new EventDelegate(delegate()
        {
            Shop.Inst().Show();
        }));

        headquarter.onClick.Add(new EventDelegate(delegate()
        {
            HeadQuarterFullpack.Inst().Show();
        }));

        social.onClick.Add(new EventDelegate(delegate()
        {
            Friend.Inst().Show();
        }));

        bingo.onClick.Add(new EventDelegate(delegate ()
        {
            Bingo.Inst().Show();
        }));

        UIButton daily = transform.Find("Button_DailyMission").GetComponent<UIButton>();
        UIButton inbox = transform.Find("Button_Inbox").GetComponent<UIButton>();
        UIButton invite = transform.Find("Button_Invite").GetComponent<UIButton>();
        UIButton settings = transform.Find("Button_Settings").GetComponent<UIButton>();

        inbox.onClick.Add(new EventDelegate(delegate()
        {
            MailBox.Inst().Show();
        }));

        invite.onClick.Add(new EventDelegate(delegate()
        {
            Ponzi.Inst().Show();
        }));

        settings.onClick.Add(new EventDelegate(delegate()
        {
            Settings.Inst().Show();
        }));

        daily.onClick.Add(new EventDelegate(delegate ()
        {
            DailyMissionView.Open();
        }));
    }

    /// <summary>
    /// Polls once per frame until Common, master data and user data are ready, because every later
    /// step reads from them.
    /// </summary>
    IEnumerator Start()
    {
        while (Common.instance == null || !Common.masterData.IsSetData || !Common.userData.IsInitialized)
            yield return null;

        // Finishes a scene transition still in progress from the previous scene before this page
        // plays music and builds its labels.
        if (Common.instance.sceneChanger.processing == true)
        {
            Common.instance.sceneChanger.finish();
        }

        SoundManager.Instance.PlayBGM(SoundManager.BGM.BGM098);

        UILabel name = transform.Find("Label_Name").GetComponent<UILabel>();
        // An empty name hides both the label and its backing sprite; ShowName turns them on again
        // once a name is set.
        if (!string.IsNullOrEmpty(Common.userData.Name))
        {
            name.text = Common.userData.Name;
        }
        else
        {
            name.gameObject.SetActive(false);
            transform.Find("Sprite_Name").gameObject.SetActive(false);
        }

        UILabel selfId = transform.Find("Label_Id_MyPage").GetComponent<UILabel>();
        // UserID must be a numeric string within int range or int.Parse throws; N0 adds group
        // separators, so 1234567 becomes 1,234,567 under a comma-grouping culture.
        selfId.text = int.Parse(Common.userData.UserID).ToString("N0");

        changeAvatar();

        MyPageTutorial tt = FindObjectOfType<MyPageTutorial>();
        // Unity's overloaded null comparison treats a destroyed object as null, so the loop below
        // ends when the tutorial's GameObject is destroyed, or at once if there is no tutorial.
        GameObject waitTarget = null == tt ? null : tt.gameObject;
        while (null != waitTarget)
        {
            yield return 0;
        }

        // Limits input to dialog boxes while recovery and reward checks may show dialogs; Retrieve
        // is called only after the inbox request has finished loading.
        GuiCameraLayerMaskManager.SetEventLayerMask(gameObject, GuiCameraLayerMaskManager.Mask.DialogBoxOnly);

        PurchaseRecovery pr = FindObjectOfType<PurchaseRecovery>();
        if (null != pr)
            yield return StartCoroutine(pr.CheckRecovery());
        RewardChecker rc = RewardChecker.Inst;
        if (rc != null)
            yield return StartCoroutine(rc.CheckReward());

        InboxUpdater.Inst.UpdateData();

        // Waits on the shared loading flag, which covers the inbox request started by UpdateData.
        while (Common.instance.gameAPI.IsLoading)
            yield return 0;

        GuiCameraLayerMaskManager.Retrieve();

        if (!DailyMissionUpdater.Inst.ValidData)
            yield return StartCoroutine(DailyMissionUpdater.Inst.UpdateMission());
        UpdateDailyMissionText();

        StatusControllerNGUI status = FindObjectOfType<StatusControllerNGUI>();
        yield return StartCoroutine(status.CheckHeartRecoveredCoroutine());

        // A value left by stage select opens one window and ends Start, so the notification,
        // campaign, roulette, invite bonus, gacha reminder and bingo steps are skipped for this
        // visit. Only the Friend value is removed from shared state here.
        string transferFrom = Common.instance.getShared<string>("TransferFromStageSelect", null);
        if (null != transferFrom)
        {
            if (transferFrom == "Friend")
            {
                Friend.Inst().OpenSearch();
                Common.instance.removeShared("TransferFromStageSelect");
            }
            else if (transferFrom == "RatingBonusEvent")
            {
                RatingBonusView rbv = RatingBonusView.Inst();
                rbv.Show(true);
            }
            else if (transferFrom == "BingoEvent")
            {
                Bingo.Inst().Show();
            }

            yield break;
        }

        // MyPageToGacha clears both shared keys so the restore happens once, then ends Start; any
        // other value falls through to the normal chain.
        transferFrom = Common.instance.getShared<string>("TransferToMyPage", null);
        if (null != transferFrom)
        {
            if (transferFrom == "MyPageToGacha")
            {
                Common.instance.removeShared("TransferToMyPage");
                Common.instance.removeShared("GachaStartScene");

                var gacha = Gacha.Inst();
                gacha.RestoreGachaPage();

                yield break;
            }
        }

        if (!Common.userData.HasShownNotification)
        {
            Settings.Inst().OpenNotification();
        }

        // Waits for the Settings browser to close whether or not the notification was just opened;
        // the shown flag is saved only after that wait.
        waitTarget = Settings.Inst().transform.Find("Browser").gameObject;
        while (waitTarget.activeSelf)
            yield return 0;

        Common.userData.HasShownNotification = true;

        // pump stores the shown window's GameObject in waitTarget, or null if nothing was shown,
        // so the following loop waits for the campaign window to be destroyed before the roulette
        // runs.
        yield return StartCoroutine(pump<Campaign>(go => waitTarget = go, Common.instance.gameAPI.GetCampaign));

        while (null != waitTarget)
            yield return null;

        yield return StartCoroutine(pump<DailyRoulette>(go => waitTarget = go, Common.instance.gameAPI.GetRoulette));

        while (null != waitTarget)
            yield return null;

        yield return StartCoroutine(PonziBonusChecker.Inst.Check());
        if (PonziBonusChecker.Inst.Has)
        {
            yield return StartCoroutine(Ponzi.Inst().ShowInviteBonusResult(false));
        }

        GachaDailyReminder gdr = GachaDailyReminder.Open();
        if (null != gdr)
        {
            waitTarget = gdr.gameObject;
            while (null != waitTarget)
                yield return null;
        }

        // sync a bingo count
        countBingoTimeIsMature = true;
        // The flag above is set first, so layer releases after this point may start further
        // counts.
        StartCoroutine(countBingo());
    }

    void OnDestroy()
    {
        InboxUpdater.Inst.InboxContentUpdateEvent -= UpdateUnread;
    }

    /// <summary>
    /// On a release (set false) after startup, with no Next mask, the bingo count is refreshed. The
    /// first such release after countBingo sent its request only clears countBingoSwitch.
    /// </summary>
    void OnEventLayerChange(bool set)
    {
        ++layerChangesDuringAwait;

        if (!set
            && countBingoTimeIsMature
            && null == GuiCameraLayerMaskManager.Next)
        {
            if (countBingoSwitch)
            {
                countBingoSwitch = false;
                return;
            }

            StartCoroutine(countBingo());
        }
    }

    public void ChangeAvatar()
    {
        changeAvatar();
    }

    void changeAvatar()
    {
        UI2DSprite bpSprite = transform.Find("Sprite2D_BP").GetComponent<UI2DSprite>();
        // Loads every sprite at the leader's texture path and picks the one named 01; sprite2D
        // becomes null if none has that name.
        bpSprite.sprite2D = System.Array.Find(Resources.LoadAll<Sprite>(UniversalConstants.GetBpTexturePath(UserBp.Leader.bpSetId)), s => s.name == "01");

        string lName = UserBp.Leader.data.name;
        // An empty leader name leaves the previous text of Label_BpName unchanged.
        if (lName != string.Empty)
        {
            UILabel levelInName = transform.Find("Label_BpName").GetComponent<UILabel>();
            levelInName.text = lName + " Lv" + UserBp.Leader.level.ToString();
        }
    }

    public void ShowName()
    {
        UILabel name = transform.Find("Label_Name").GetComponent<UILabel>();
        name.text = Common.userData.Name;

        if (!name.gameObject.activeSelf)
        {
            name.gameObject.SetActive(true);
            transform.Find("Sprite_Name").gameObject.SetActive(true);
        }
    }

    public void UpdateDailyMissionText()
    {
        UILabel label = transform.Find("Label_DailyMission").GetComponent<UILabel>();
        label.text = Common.userData.UserDailyMission.GetProgress();
    }

    public void UpdateBingo(int n)
    {
        updateNotif(n, "Bingo");
    }

    public void UpdateUnread(int n)
    {
        updateNotif(n, "Unread");
        GameObject unread = transform.Find("Sprite_Unread").gameObject;

        // Deactivating and then reactivating makes Unity call the sprite's OnDisable and OnEnable
        // handlers again for each positive count.
        if (0 < n)
        {
            unread.SetActive(false);
            unread.SetActive(true);
        }
    }

    public void updateNewGachaMark(bool activeFlag)
    {
        transform.Find("Sprite_NewGacha").gameObject.SetActive(activeFlag);
    }

    /// <summary>
    /// Shows Sprite_ and Label_ plus key only for a positive count; the text is set even when
    /// hidden, so 0 hides both with the text 0.
    /// </summary>
    void updateNotif(int n, string key)
    {
        UISprite spriteSource = transform.Find("Sprite_" + key).GetComponent<UISprite>();
        UILabel labelSource = transform.Find("Label_" + key).GetComponent<UILabel>();

        bool visFlg = 0 < n;

        spriteSource.gameObject.SetActive(visFlg);
        labelSource.gameObject.SetActive(visFlg);

        labelSource.text = n.ToString();
    }

    /// <summary>
    /// api receives a callback that records whether there is something to show and returns a
    /// request id. Input is limited to this page while loading, then released with DrawOut, and a
    /// non-OK result code forces hasResult to false.
    /// </summary>
    IEnumerator pump<T>(System.Action<GameObject> setWaitTarget, System.Func<System.Action<bool>, int> api) where T : WindowCluster
    {
        // Clears waitTarget first, so the caller's wait loop passes at once when nothing is shown.
        setWaitTarget(null);

        bool hasResult = false;

        int stackId = GuiCameraLayerMaskManager.SetEventLayerMask(this.gameObject);
        int id = api(delegate(bool flag) { hasResult = flag; });

        while (Common.instance.gameAPI.IsLoading)
            yield return 0;

        GuiCameraLayerMaskManager.DrawOut(stackId);

        if ((GameAPI.Result)Common.instance.gameAPI.PopResultCode(id) != GameAPI.Result.OK)
            hasResult = false;

        if (hasResult)
        {
            // The public static Inst method supplies the instance; Setup and Show are invoked with
            // no arguments only when T defines them.
            System.Type t = typeof(T);
            MethodInfo mi = t.GetMethod("Inst", BindingFlags.Static | BindingFlags.Public);
            T controller = mi.Invoke(null, null) as T;

            mi = t.GetMethod("Setup");
            if (null != mi)
            {
                mi.Invoke(controller, new object[] { });
            }

            mi = t.GetMethod("Show");
            if (null != mi)
            {
                mi.Invoke(controller, new object[] { });
            }

            setWaitTarget(controller.gameObject);
        }
    }

    /// <summary>
    /// Waits 0.1 seconds of real time and quits if any layer change arrives meanwhile, since
    /// OnEventLayerChange may start a fresh count. Otherwise it fetches the bingo count and the new
    /// flag, then updates the badge.
    /// </summary>
    IEnumerator countBingo()
    {
        layerChangesDuringAwait = 0;

        float t = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - t < 0.1f)
        {
            if (layerChangesDuringAwait != 0)
                yield break;

            yield return null;
        }

        countBingoSwitch = true;

        int bingoCount = 0;
        bool isNew = false;
        int cid = Common.instance.gameAPI.GetUserBingoCount(delegate(int n)
        {
            bingoCount = n;
        }, delegate(bool a)
        {
            isNew = a;
        });

        while(Common.instance.gameAPI.IsLoading)
            yield return null;

        UpdateBingo(bingoCount);

        // The new mark shows only for zero bingos that the server flagged as new; a count of 3
        // shows the count badge and hides the mark.
        showNewBingoSign(0 == bingoCount && isNew);
    }

    void showNewBingoSign(bool show)
    {
        GameObject go = transform.Find("Sprite_NewBingo").gameObject;
        go.SetActive(show);
    }
}
