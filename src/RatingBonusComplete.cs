/*
 * Shows the reward window for a completed area. Setup finds the area and its bonus in master data,
 * Popup shows the chest, and Perform opens it with tweens and grants the bonus. ExitOrShowUnlock
 * then shows an unlock page when a hard area exists at areaId + 500. Complete sends the claim to
 * the server separately and reports progress through Busy. Each shown page pushes an id onto
 * eventLayerStackIdStack and each close pops it into DrawOut, so pushes and pops must stay paired,
 * and every exit ends in tail.
 */
using System.Collections.Generic;
using UnityEngine;

public class RatingBonusComplete : WindowCluster
{
    public RatingBonusComplete() : base()
    {
    }

    /// <summary>
    /// The static constructor runs before the first use of the type, including Inst, so the prefab
    /// path is registered by then.
    /// </summary>
    static RatingBonusComplete()
    {
        UniversalConstants.PrefabIndex[typeof(RatingBonusComplete)] = "Prefabs/UI/RatingBonusComplete";
    }

    public static RatingBonusComplete Inst()
    {
        return WindowCluster.Get<RatingBonusComplete>();
    }

    /// <summary>
    /// True only while completeCommu waits for its server request.
    /// </summary>
    bool busy;
    public bool Busy
    {
        get { return busy; }
    }

    Window main;
    Window unlock;

    /// <summary>
    /// The bonus sprite object filled in by Setup; perform fades it in after the chest fades out.
    /// </summary>
    GameObject bonusObject;
    int areaId = 0;
    DataAreaCompleteBonus dacb = null;
    /// <summary>
    /// Set at the end of a full Setup and cleared by Popup, so Complete must run before Popup, and
    /// a Popup without a new Setup only calls tail.
    /// </summary>
    bool isSet = false;
    bool showUnlock = false;

    void Awake()
    {
        Transform t = transform;

        main = new Window(this, t.Find("Main"));
        t = main.Transform;

        UIButton open = t.Find("Button_Open").GetComponent<UIButton>();
        UIButton x = t.Find("Hidden/Button_Close").GetComponent<UIButton>();
        UIButton ok = t.Find("Hidden/Button_OK").GetComponent<UIButton>();

        // One shared delegate sends both the close and OK buttons down the same exit path.
        EventDelegate closeOrUnlocked = new EventDelegate(ExitOrShowUnlock);

        open.onClick.Add(new EventDelegate(Perform));
        x.onClick.Add(closeOrUnlocked);
        ok.onClick.Add(closeOrUnlocked);

        unlock = new Window(this, transform.Find("Unlock"));
        t = unlock.Transform;

        UIButton unlockOk = t.Find("Button_OK").GetComponent<UIButton>();
        unlockOk.onClick.Add(new EventDelegate(UnlockedAndExit));
    }

    /// <summary>
    /// Finds areaId among the normal, hard and event areas, then looks for its bonus in the normal,
    /// hard and event bonus lists in that order. If no list matches, it returns before setting
    /// isSet.
    /// </summary>
    public void Setup(int areaId)
    {
        this.areaId = areaId;
        Transform t = transform;

        List<DataArea> l = new List<DataArea>();

        l.AddRange(Common.masterData.AreaList);
        l.AddRange(Common.masterData.HardAreaList);
        l.AddRange(Common.masterData.EventAreaList);

        DataArea da = l.Find(s => s.areaId == areaId);
        bool isEventArea = false;

        dacb = ((List<DataAreaCompleteBonus>)Common.masterData.AreaCompleteBonusList).Find(n => n.areaCompleteBonusId == da.areaCompleteBonusId);
        if (null == dacb)
            dacb = ((List<DataAreaCompleteBonus>)Common.masterData.HardAreaCompleteBonusList).Find(n => n.areaCompleteBonusId == da.areaCompleteBonusId);
        if (null == dacb)
        {
            dacb = ((List<DataAreaCompleteBonus>)Common.masterData.EventAreaCompleteBonusList).Find(n => n.areaCompleteBonusId == da.areaCompleteBonusId);
            if (null == dacb)
                return;
            // Only a bonus found in the event list can mark an event area, which replaces the
            // bonus sprite with the event item image below.
            isEventArea = da.eventId == 1;
        }

        t = main.Transform;
        UILabel title = t.Find("Label_Title").GetComponent<UILabel>();
        UILabel message = t.Find("Label_MessageArea").GetComponent<UILabel>();
        UILabel bonusName = t.Find("Hidden/Label_BonusName").GetComponent<UILabel>();
        UILabel num = t.Find("Hidden/Label_BonusNum").GetComponent<UILabel>();
        UISprite frame = t.Find("Sprite_Frame").GetComponent<UISprite>();

        title.text = string.Format(Localization.Get("AreaComplete"), da.name);
        message.text = string.Format(Localization.Get("AreaCompleteMessage"), da.name);
        frame.spriteName = "cult_windowtype4";

        num.text = dacb.bonusNum.ToString();

        Bonus b = Bonus.New(dacb.bonusType, dacb.bonus, dacb.bonusNum);

        t = t.Find("FrontPanel");
        UI2DSprite bSprite = t.Find("Sprite2D_Bonus").GetComponent<UI2DSprite>();

        // BP bonuses show only their image; the plus sign and count labels are hidden.
        if (b is BpBonus)
        {
            (b as BpBonus).FillImage(bSprite, false, "00");
            t.parent.Find("Hidden/Label_Plus").gameObject.SetActive(false);
            t.parent.Find("Hidden/Label_BonusNum").gameObject.SetActive(false);

        }
        else
            b.FillImage(bSprite, true);

        bonusName.text = b.ToString();
        bonusObject = bSprite.gameObject;

        if (isEventArea)
        {
            bSprite.sprite2D = Resources.Load<Sprite>("Sprites/cult_ITEM_Event1");
        }

        showUnlock = false;
        // A normal area's hard counterpart has areaId + 500, so area 12 gets the unlock page only
        // if HardAreaList contains area 512.
        if (da.type == DataArea.Type.Normal)
        {
            DataArea nda = ((List<DataArea>)Common.masterData.HardAreaList).Find(s => s.areaId == (da.areaId + 500));
            showUnlock = null != nda;
        }

        if (showUnlock)
        {
            t = unlock.Transform;
            UILabel unlockMessage = t.Find("Label_Message").GetComponent<UILabel>();
            string s = Localization.Get("MutantUnlockMessage");
            s = string.Format(s, da.name, da.name);
            unlockMessage.text = s;
        }

        isSet = true;
    }

    public void Complete() { StartCoroutine(completeCommu()); }

    /// <summary>
    /// Sends the claim for areaId and waits on the shared loading flag; busy is cleared whether the
    /// result is OK or not.
    /// </summary>
    System.Collections.IEnumerator completeCommu()
    {
        if (!isSet)
            yield break;
        busy = true;

        int sendAreaCompleteConnectId = Common.instance.gameAPI.SendAreaCompleteBonus(areaId);
        while (Common.instance.gameAPI.IsLoading)
            yield return 0;

        if ((GameAPI.Result)Common.instance.gameAPI.PopResultCode(sendAreaCompleteConnectId) != GameAPI.Result.OK)
        {
            busy = false;
            yield break;
        }

        busy = false;
    }

    public void Popup()
    {
        if (!isSet)
        {
            tail();
            return;
        }

        eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(main.GameObject));
        main.Show();
        isSet = false;
    }

    public void Perform()
    {
        // Disables the Open button at once, so a second tap cannot start a second perform.
        UIButton.current.isEnabled = false;
        StartCoroutine(perform());
    }

    System.Collections.IEnumerator perform()
    {
        // Pushes the None mask for the whole animation; the matching pop is the final step.
        eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(gameObject, GuiCameraLayerMaskManager.Mask.None));

        Transform t = main.Transform.Find("FrontPanel");
        UISprite chest = t.Find("Sprite_Chest").GetComponent<UISprite>();

        chest.spriteName = "AreaCompleteBox2";
        chest.MakePixelPerfect();

        main.Transform.Find("Label_Message").gameObject.SetActive(false);

        // The chest fades to transparent over one second and is then hidden, and the bonus fades
        // in over the next second.
        TweenAlpha.Begin(chest.gameObject, 1f, 0f);
        yield return new WaitForSeconds(1.0f);
        chest.gameObject.SetActive(false);

        bonusObject.SetActive(true);
        TweenAlpha.Begin(bonusObject, 1.0f, 1.0f);
        yield return new WaitForSeconds(1.0f);

        // A new Bonus is built from the same data to grant it; crystals update ResultInfo and the
        // status bar counter, while other types play their own effect.
        Bonus bonus = Bonus.New(dacb.bonusType, dacb.bonus, dacb.bonusNum);
        bonus.Assign();

        if (bonus is CrystalBonus)
        {
            ResultInfo result = FindObjectOfType<ResultInfo>();
            result.Crystal += bonus.Num;

            StatusControllerNGUI status = FindObjectOfType<StatusControllerNGUI>();
            status.StartCoroutine(status.UpdateCrystalWithEffect(result.Crystal));
        }
        else
            bonus.ShowEffect();

        // Waits for a BP bonus effect to finish before the Hidden group with the close and OK
        // buttons is revealed.
        if (bonus is BpBonus)
        {
            BpBonus bb = bonus as BpBonus;
            while (bb.Busy)
                yield return null;
        }

        t = t.parent;
        UISprite frame = t.Find("Sprite_Frame").GetComponent<UISprite>();
        frame.spriteName = "cult_windowtype1";

        t = t.Find("Hidden");
        // Fades in the Hidden group over 0.2 seconds.
        TweenAlpha.Begin(t.gameObject, 0.2f, 1f);

        yield return new WaitForSeconds(1.0f);

        GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());
    }

    /// <summary>
    /// Pops the mask pushed by Popup, then either ends through tail or shows the unlock page with a
    /// newly pushed mask.
    /// </summary>
    public void ExitOrShowUnlock()
    {
        main.Hide();
        GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());

        if (!showUnlock)
        {
            tail();
            return;
        }

        unlock.Show();
        eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(unlock.GameObject));
    }

    public void UnlockedAndExit()
    {
        unlock.Hide();
        GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());
        tail();
    }

    /// <summary>
    /// If no ResultInfo exists, closing the window ends the sequence here.
    /// </summary>
    void tail()
    {
        ResultInfo result = FindObjectOfType<ResultInfo>();
        if (null != result)
        {
            result.SequentialPopup();
        }
    }
}
