/*
 * Paid roulette. The confirm window offers spinning with friend points or crystals. spin asks the
 * server for a result. A crystal shortage opens crystal purchase, and any other failure stops
 * quietly. On success it applies bonuses, refreshes the status bar, prepares the result window,
 * and, on a hit, starts the fever effects and countdown. The spinner is attached only when main is
 * shown. ResultClose releases the layers taken along the way and hands control back to the
 * trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RouletteAkasa : Roulette {
	private const string IMG_Banner = "rouletteBanner_Android.png";
	private Window confirm;
	private RouletteAkasaTriggerBase trigger;

	static RouletteAkasa() {
		UniversalConstants.PrefabIndex[typeof(RouletteAkasa)] = "Prefabs/StageSelect/RouletteAkasa";
	}
	public static RouletteAkasa Inst() {
		return Get<RouletteAkasa>();
	}
	public override void Awake() {
        base.Awake();
		// window
		Transform t = transform;
		confirm = new Window(this, t.Find("Confirm"));

		// closure of confirm window
		t = confirm.Transform;
		UIButton btnX = t.Find("Button_Close").GetComponent<UIButton>();
		UIButton btnFP = t.Find("Button_FP").GetComponent<UIButton>();
		UIButton btnC = t.Find("Button_C").GetComponent<UIButton>();
		btnX.onClick.Add(new EventDelegate(Close));
		btnFP.onClick.Add(new EventDelegate(() => StartCoroutine(spin((int)RoulettePayMode.FriendPoint))));
		btnC.onClick.Add(new EventDelegate(() => StartCoroutine(spin((int)RoulettePayMode.Crystal))));


		// stocks to show
		UILabel fpStock = t.Find("Label_FPStock").GetComponent<UILabel>();
		UILabel cStock = t.Find("Label_CStock").GetComponent<UILabel>();
		fpStock.text = Common.userData.FriendPoint.ToString();
		cStock.text = Common.userData.Crystal.ToString();

		// web image
		UITexture banner = t.Find("Texture_Banner").GetComponent<UITexture>();
		// Loads the banner texture from the web into Texture_Banner.
		WebImage.SBegin(banner, gameObject, "http://res.game-assets.example/img/rouletteBanner_Android.png");
    }
	// public methods
	private void OnEventLayerChange(bool set) {
		// When the event layer is released and confirm is GuiCameraLayerMaskManager.Next again,
		// the crystal stock label is redrawn from current user data.
		if(!set && GuiCameraLayerMaskManager.Next == confirm.GameObject) {
			UILabel cStock = confirm.Transform.Find("Label_CStock").GetComponent<UILabel>();
			cStock.text = Common.userData.Crystal.ToString();
		}
	}
	public void Show(RouletteAkasaTriggerBase trigger, int fp, int c) {
		this.trigger = trigger;
		Transform t = confirm.Transform;
		UILabel m = t.Find("Label_Message").GetComponent<UILabel>();
		UILabel f = t.Find("Label_FP").GetComponent<UILabel>();
		m.text = string.Format(Localization.Get("RouletteAkasaMessage"), fp, c);
		f.text = string.Format(Localization.Get("RouletteAkasaFP"), fp);
		UIButton btn = t.Find("Button_FP").GetComponent<UIButton>();
		// With fewer friend points than fp, the friend-point button is disabled, leaving only the
		// crystal option.
		if(Common.userData.FriendPoint < fp) {
			btn.isEnabled = false;
			btn.SetState(UIButtonColor.State.Disabled, true);
		}
		confirm.Show();
		clenchLayer(confirm);
	}
	public void Close() {
		releaseLayer();
		// Liberate lets the trigger that opened this window accept input again.
		trigger.Liberate();
		destroyOnWindowClose(confirm);
	}
	public void Setup() {
		// result is active only while it is filled in and is hidden again afterwards.
		result.GameObject.SetActive(true);
		Transform t = result.Transform;
		UserHeavenRoulette uhr = Common.userData.UserHeavenRoulette;
		// message
		UILabel message = t.Find("Label_Message").GetComponent<UILabel>();
		message.text = uhr.fortuneMessage;
		// bonus
		string name = "combo1";
		// Roulette number 8 uses its own bonus sprite, "s_saiten" on a hit and "s_ishizaru" on a
		// miss; every other number uses "combo1".
		if(uhr.isHit == true && uhr.rouletteNumberId == 8)
			name = "s_saiten";
		else if(uhr.isHit == false && uhr.rouletteNumberId == 8)
			name = "s_ishizaru";
		BonusDetailZone bndZone = t.Find("BonusZone").GetComponent<BonusDetailZone>();
		bndZone.Setup(Common.userData.UserHeavenRouletteBonusList, uhr.bonusName, name);
		result.GameObject.SetActive(false);
	}
	// coroutines
	private IEnumerator spin(int payMode) {
		int getHeavenRouletteConnectID = Common.instance.gameAPI.GetHeavenRoulette(payMode);
		while(Common.instance.gameAPI.IsLoading) yield return null;
		StatusControllerNGUI status = FindObjectOfType<StatusControllerNGUI>();
		GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode(getHeavenRouletteConnectID);
		// A crystal shortage opens crystal purchase, and any other non-success code ends the spin,
		// leaving confirm open.
		if(rc == GameAPIResult.ResultCode.ROULETTE_SHORT_CRYSTAL) {
			status.EnterCrystalPurchase();
			yield break;
		}else if(rc != GameAPIResult.ResultCode.SUCCESS)
			yield break;
		AssignBonuses(Common.userData.UserHeavenRouletteBonusList);
		status.UpdateCrystal();
		status.UpdateFriendPointWithEffect();
		Setup();
		// disable selective roulette button
		Transform t = main.Transform;
		GameObject btn = t.Find("Button_Switch").gameObject;
		GameObject sprite = t.Find("Sprite_Switch").gameObject;
		UILabel label = t.Find("Label_Switch").GetComponent<UILabel>();
		btn.SetActive(false);
		sprite.SetActive(false);
		label.gameObject.SetActive(false);
		if(Common.userData.UserHeavenRoulette.isHit == true) {
			yield return StartCoroutine(enhance());
			GameObject go;
			go = t.Find("Sprite_Thunder").gameObject;
			go.SetActive(true);
			// fever timer
			go = t.Find("Countdown").gameObject;
			go.SetActive(true);
			go = go.transform.Find("Label_Countdown").gameObject;
			NumberCounter nc = go.GetComponent<NumberCounter>();
			if(nc != null) {
				Destroy(nc);
			}
			// Any earlier NumberCounter is replaced, so the countdown runs from this spin's limit.
			nc = go.AddComponent<NumberCounter>();
			System.DateTime serverTime = System.DateTime.Parse(Common.userData.UserHeavenRoulette.feverLimitAt);
			System.TimeSpan ts;
			// Remaining time is the server's feverLimitAt minus local now. Local now is corrected
			// by ClockSync.Drift when the sync is stable, and converted to server time otherwise.
			// For example, 270 seconds left shows as "04:30".
			if(ClockSync.Stable)
				ts = serverTime.Subtract(System.DateTime.Now.Add(ClockSync.Drift));
			else
				ts = serverTime.Subtract(TimeZone.ConvertToServerTime(System.DateTime.Now));
			nc.Begin(ts, "mm:ss");
		}
		// Pin and spinner are attached only when main is shown. The mask pushed here, with
		// Mask.None, blocks input while the wheel turns.
		main.WindowShowEvent += window => {
			RoulettePin p = t.Find("Sprite_Pin").gameObject.AddComponent<RoulettePin>();
			p.Setup();
			RouletteSpinner s = t.Find("Texture_Roulette").gameObject.AddComponent<RouletteSpinner>();
			s.Setup(this, Common.userData.UserHeavenRoulette.rouletteNumberId);
			eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(gameObject, GuiCameraLayerMaskManager.Mask.None));
			s.EnterStart();
		};
		confirm.Hide();
		main.Show();
		SoundManager.Instance.PlaySE((int)SE.SE001);
	}
	public override void Tail() {
		StartCoroutine(tail());
	}
	public override void ResultClose() {
		SoundManager.Instance.PlaySE_YES();
		// Two layers are released: the one Show took through clenchLayer and the mask pushed in
		// the main show handler.
		releaseLayer();
		releaseLayer();
		unregister();
		// Spawn restores the trigger before the windows are torn down.
		trigger.Spawn();
		main.SilentHide();
		destroyOnWindowClose(result);
	}
}
