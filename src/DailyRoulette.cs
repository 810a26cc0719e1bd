/*
 * Runs the daily roulette window. The static constructor registers the window's prefab path, and
 * Awake wires the switch button to Spin. Show assigns bonuses, captures the input layer and opens
 * the main view. The first Spin runs startSpin, which may first play the hit effect, then attaches
 * a pin and a spinner, blocks input and starts the wheel. Setup fills the result view from the
 * user's roulette data, and ResultClose releases the layers, hides the result and destroys the
 * main view when the window closes.
 */
using UnityEngine;
using System.Collections;

public class DailyRoulette : Roulette
{

    private bool spinning;
    private RouletteSpinner spinner;
    static DailyRoulette()
    {
        // The prefab path is registered before any instance exists, so the window system can load
        // it the first time the type is requested.
        UniversalConstants.PrefabIndex[typeof(DailyRoulette)] = "Prefabs/MyPage/Roulette";
    }

    public static DailyRoulette Inst()
    {
        return WindowCluster.Get<DailyRoulette>();
    }

    public override void Awake()
    {
        base.Awake();

        Transform root = main.Transform;
        UIButton btn = root.Find("Button_Switch").GetComponent<UIButton>();

        // Every press goes to Spin, which decides from the spinning flag whether to start or stop
        // the wheel.
        btn.onClick.Add(new EventDelegate(Spin));
    }

    /// <summary>
    /// Sets up the result view from the user's roulette data.
    /// </summary>
    public void Setup()
    {
        // The result view is switched on only while its labels and sprites are filled, and is
        // switched off again at the end of this method.
        result.GameObject.SetActive(true);

        Transform root = result.Transform;
        UserRoulette ur = Common.userData.UserRoulette;

        UILabel msg = root.Find("Label_Message").GetComponent<UILabel>();
        UILabel color = root.Find("Label_Color").GetComponent<UILabel>();
        UILabel figure = root.Find("Label_Figure").GetComponent<UILabel>();
        UISprite spriteFortune = root.Find("Sprite_Fortune").GetComponent<UISprite>();
        UISprite spriteLuckyColor = root.Find("Sprite_LuckyColor").GetComponent<UISprite>();
        msg.text = ur.fortuneMessage;
        color.text = ur.fortuneColor;
        figure.text = ur.fortuneItem;

        // The sprite name is built from the id, so fortuneId 3 gives "fortune_03".
        spriteFortune.spriteName = "fortune_0" + ur.fortuneId;
        spriteLuckyColor.color = RgbDecode.Decode(ur.fortuneColorCode);

        // Bonus display setup.
        BonusDetailZone bonusZone = root.Find("BonusZone").GetComponent<BonusDetailZone>();
        // The third argument depends only on rouletteNumberId: 8 picks "s_daikichi" and any other
        // value picks "combo1".
        bonusZone.Setup(Common.userData.UserRouletteBonusList, ur.bonusName,
                ur.rouletteNumberId == 8 ? "s_daikichi": "combo1");

        result.GameObject.SetActive(false);
    }

    public void Show()
    {
        // Bonuses are assigned before the window appears, so it opens with them already in place.
        AssignBonuses(Common.userData.UserRouletteBonusList);
        clenchLayer(main);
        main.Show();

        SoundManager.Instance.PlaySE(0, false, 1);
    }

    public void Spin()
    {
        // While spinning is set, a press tells the spinner to enter its end phase and hides the
        // pressed button, the switch label and the switch sprite.
        if (spinning)
        {
            Transform root = main.Transform;
            
            this.spinner.EnterEnd();
            UIButton.current.isEnabled = false;
            UIButton.current.gameObject.SetActive(false);
            root.Find("Label_Switch").gameObject.SetActive(false);
            root.Find("Sprite_Switch").gameObject.SetActive(false);

            SoundManager.Instance.PlaySE(1, false, 1);
            return;
        }
        StartCoroutine(startSpin());
    }

    IEnumerator startSpin()
    {
        UserRoulette ur = Common.userData.UserRoulette;
        
        // 幸運中であれば幸運演出を挿入し、その後通常処理に移行する
        if (ur.isHit)
        {
            // Wait until enhancement animations are done.
            yield return StartCoroutine(enhance());
        }

        Transform root = main.Transform;
        // A new pin and a new spinner component are added on every run, and the spinner is told
        // which roulette number it must land on.
        RoulettePin pin = root.Find("Sprite_Pin").gameObject.AddComponent<RoulettePin>();
        pin.Setup();

        this.spinner = root.Find("Texture_Roulette").gameObject.AddComponent<RouletteSpinner>();
        spinner.Setup(this, Common.userData.UserRoulette.rouletteNumberId);

        // Disable to input event response during roulette roll.
        this.eventLayerStackIdStack.Push(
            GuiCameraLayerMaskManager.SetEventLayerMask(this.gameObject,
                GuiCameraLayerMaskManager.Mask.None));

        spinner.EnterStart();
        // The flag is set only after the spinner has started, so the next Spin call takes the
        // stopping branch.
        spinning = true;

        SoundManager.Instance.PlaySE(1, false, 1);
        
        GameObject btn = root.Find("Button_Switch").gameObject;
        GameObject sprite = root.Find("Sprite_Switch").gameObject;
        UILabel label = root.Find("Label_Switch").GetComponent<UILabel>();
        btn.SetActive(false);
        sprite.SetActive(false);
        label.gameObject.SetActive(false);
    }

    override public void Tail()
    {
        StartCoroutine(tail());
    }

    override public void ResultClose()
    {
        SoundManager.Instance.PlaySE_YES();

        // Two releases are made here, one after the other.
        releaseLayer();
        releaseLayer();
        result.Hide();

        destroyOnWindowClose(main);
    }
}
