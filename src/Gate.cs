using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gate : WindowCluster {
	private const string peerPrefabPath = "Prefabs/StageSelect/Sprite_Victim";
	private GameObject peerPrefab;
	private int gateID = int.MaxValue;
	private Window main,
				   invite,
			  	   pay,
			       confirm,
			       failure,
			       pass;
	private GameObject[] peers = null;
	private Vector3 spawnerBaseDelta, spawnerBaseOri;

	static Gate() {
		UniversalConstants.PrefabIndex[typeof(Gate)] = "Prefabs/UI/Gate";
	}

	public static Gate Inst() {
		return Get<Gate>();
	}

	private void Awake() {
		peerPrefab = Resources.Load<GameObject>(peerPrefabPath);
		Transform t = transform;
		main = new Window(this, t.Find("Main"));
		invite = new Window(this, t.Find("Invite"));
		pay = new Window(this, t.Find("Pay"));
		confirm = new Window(this, t.Find("PayConfirm"));
		failure = new Window(this, t.Find("PayFailure"));
		pass = new Window(this, t.Find("Breakthrough"));

		t = main.Transform;
		UIButton btnClose = t.Find("Button_Close").GetComponent<UIButton>();
		UIButton btnInvite = t.Find("Button_Invite").GetComponent<UIButton>();
		UIButton btnSuffer = t.Find("Button_Suffer").GetComponent<UIButton>();
		UIButton btnPay = t.Find("Button_Pay").GetComponent<UIButton>();
		btnClose.onClick.Add(new EventDelegate(Close));
		btnInvite.onClick.Add(new EventDelegate(MainInvite));
		btnSuffer.onClick.Add(new EventDelegate(MainSuffer));
		addWindowTransfer(btnPay, main, pay);

		t = invite.Transform;
		LinearSpawner spawner = t.GetComponent<LinearSpawner>();
		spawnerBaseDelta = spawner.delta;
		spawnerBaseOri = spawner.ori;
		UIButton btnInvite_ = t.Find("Button_Invite").GetComponent<UIButton>();
		UIButton btnClose_ = t.Find("Button_Close").GetComponent<UIButton>();
		btnInvite_.onClick.Add(new EventDelegate(InviteInvite));
		addWindowTransfer(btnClose_, invite, main);

		t = pay.Transform;
		UIButton btnClose__ = t.Find("Button_Close").GetComponent<UIButton>();
		UIButton btnPay_ = t.Find("Button_Pay").GetComponent<UIButton>();
		addWindowTransfer(btnClose__, pay, main);
		addWindowTransfer(btnPay_, pay, confirm);

		t = confirm.Transform;
		UIButton btnOk = t.Find("Button_OK").GetComponent<UIButton>();
		UIButton btnClose__1 = t.Find("Button_Close").GetComponent<UIButton>();
		btnOk.onClick.Add(new EventDelegate(ConfirmOk));
		addWindowTransfer(btnClose__1, confirm, pay);

		t = failure.Transform;
		UIButton btnOk_ = t.Find("Button_OK").GetComponent<UIButton>();
		UIButton btnClose_1 = t.Find("Button_Close").GetComponent<UIButton>();
		addWindowTransfer(btnClose_1, failure, pay);
		btnOk_.onClick.Add(new EventDelegate(() => {
			failure.Hide();
			GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());
		}));

		t = pass.Transform;
		UIButton btnClose___ = t.Find("Button_Close").GetComponent<UIButton>();
		UIButton btnOk__ = t.Find("Button_OK").GetComponent<UIButton>();
		EventDelegate passCloseEvent = new EventDelegate(PassOk);
		btnClose___.onClick.Add(passCloseEvent);
		btnOk__.onClick.Add(passCloseEvent);
	}

	/* ******** ******** ******** ******** ******** ******** ******** ******** ******** ******** ******** ******** ********
	 * 
	 *  public methods
	 * 
	 * ******** ******** ******** ******** ******** ******** ******** ******** ******** ******** ******** ******** ********/
	public void Show(int gateID) {
		this.gateID = gateID;

		// find out first stage in the gate
		List<DataStage> dss = (Common.masterData.StageList as List<DataStage>).FindAll(s => s.gateId == gateID);
		if(dss.Count <= 0) return;
		dss.Sort((s1, s2) => s1.id - s2.id);

		DataStage ds = dss[0];
		int areaId = ds.areaId;
		DataArea da = Common.masterData.GetDataArea(areaId);

		UILabel areaLabel = main.Transform.Find("Label_Title").GetComponent<UILabel>();
		areaLabel.text = String.Format(Localization.Get("GateOf"), da.name);

		string bgPath = "Sprites/Stage/BG/cult_BG" + ds.bgId;
		Texture illust = Resources.Load<Texture>(bgPath);
		main.Transform.Find("Texture_Illust").GetComponent<UITexture>().mainTexture = illust;
		pass.Transform.Find("Texture_Illust").GetComponent<UITexture>().mainTexture = illust;

		Transform t = main.Transform;
		GameObject goSuffer = t.Find("Button_Suffer").gameObject;
		GameObject goSufferBase = t.Find("Sprite_SufferBase").gameObject;
		GameObject goSufferLabel = t.Find("Label_Suffer").gameObject;
		UISprite frameSprite = t.Find("Sprite_Frame").gameObject.GetComponent<UISprite>();

		int useAds = 0;
		useAds = Common.masterData.GetDataAdvertise(AdInfo.OFFERWALL).usePluginAndroid;
		bool useSufferButton = (useAds != (int)PluginSelect.NendOfferWall || Cult.Noah.CultNoah.Instance.GetOfferFlag());
		goSuffer.SetActive(useSufferButton);
		goSufferBase.SetActive(useSufferButton);
		goSufferLabel.SetActive(useSufferButton);
		frameSprite.height = useSufferButton? 694 : 607;
		
		StartCoroutine(showCommu(gateID));
	}
	private IEnumerator showCommu(int gateID) {
		bool unlocked = false;
		int connectID = Common.instance.gameAPI.ConfirmHelpCount(RegionInfo.Default.ID, (isUnlock) => {
			unlocked = isUnlock;
		});
		while(Common.instance.gameAPI.IsLoading)
			yield return 0;
		if(unlocked) {
			pass.Show();
			eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(pass.GameObject));
			yield break;
		}
		eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(main.GameObject));
		main.Show();
		yield break;
	}
	public void Close() {
		main.Hide();
		GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());
	}
	public void MainInvite() {
		if(peers != null) {
			foreach(GameObject peer in peers) {
				Destroy(peer);
			}
		}
		DataGate dg = Common.masterData.GetDataGate(gateID);
		LinearSpawner s = invite.Transform.GetComponent<LinearSpawner>();
		s.delta = spawnerBaseDelta;
		s.ori = spawnerBaseOri;
		if(dg.friend != 3) {
			if(dg.friend > 1) {
				Vector3 delta = s.delta;
				delta *= 2f / (dg.friend - 1);
				s.delta = delta;
			}else if(dg.friend == 1) {
				Vector3 ori = s.ori;
				ori.x = 0f;
				s.ori = ori;
			}
		}
		UserGate ug = (Common.userData.UserGateList as List<UserGate>).Find(
			us => (us.regionId == RegionInfo.Default.ID && us.gateId == gateID)
		);
		int lit = ug != null? ug.count : 0;
		peers = s.Spawn(peerPrefab, dg.friend);
		UISprite[] peerSprites = new UISprite[peers.Length];
		for(int i=0; i<peerSprites.Length; i++) {
			peerSprites[i] = peers[i].GetComponent<UISprite>();
			peerSprites[i].spriteName = i<lit? "icon_friend_on" : "icon_friend_off";
		}
		main.Hide();
		invite.Show();
	}
	public void MainSuffer() {
		int usePlugin = Common.masterData.GetDataAdvertise(AdInfo.SUFFERING).usePluginAndroid;
#if UNITY_ANDROID
		switch(usePlugin) {
		case (int)PluginSelect.AppDriver:
			#if UNITY_ANDROID && !UNITY_EDITOR
			Cult.AppDriver.CultAppDriver.OpenRewardAd();
			#endif
			break;
		case (int)PluginSelect.NendOfferWall:
			Cult.Noah.CultNoah.Instance.OpenOfferList();
			break;
		}
#endif
	}
	public void InviteInvite() {
		invite.SilentHide();
		main.SilentShow();
		StatusControllerNGUI s = FindObjectOfType<StatusControllerNGUI>();
		s.BegGate();
	}
	public void ConfirmOk() {
		if(Common.userData.Crystal > 0) {
			StartCoroutine(unlockCrystal());
		}else {
			confirm.Hide();
			failure.Show();
		}
	}
	private IEnumerator unlockCrystal() {
		int unlockGateConnectID = Common.instance.gameAPI.UnlockGate(gateID, (int)UnlockType.CRYSTAL , RegionInfo.Default.ID);
		while(Common.instance.gameAPI.IsLoading) {
			yield return 0;
		}
		GameAPIResult.ResultCode unlockGateRC = Common.instance.gameAPI.PopResultCode(unlockGateConnectID);
		if(unlockGateRC != GameAPIResult.ResultCode.SUCCESS) {
			yield break;
		}
		StatusControllerNGUI status = FindObjectOfType<StatusControllerNGUI>();
		status.UpdateCrystal();
		confirm.Hide();
		pass.Show();
	}
	public void FailureOk() {
		GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());
		StatusControllerNGUI s = FindObjectOfType<StatusControllerNGUI>();
		s.EnterCrystalPurchase();
	}
	public void PassOk() {
		pass.Hide();
		GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());
	}
}
