/*
 * Drives the gacha result sequence. Awake reads the first result's gacha id and purchase type,
 * sets the reveal variant from the highest grade among all results, and hides the status layers;
 * Start binds one result panel per result. Update moves a shared phase counter that child
 * GachaAnimationParam and GachaAnimationSe components read each frame, and a tap either starts the
 * sequence or skips it to phase 100, where the first result panel appears. continueButton steps
 * through each result's extra windows and panels, then loads gacha master data so the retry window
 * can show prices. Retry and return both report the finished purchase before changing scene, and
 * underProcess blocks a second request while one is pending.
 */
using UnityEngine;
using System.Collections;

public class GachaAnimation : MonoBehaviour
{
		/// <summary>
		/// Phases below this value play the reveal animation; Update moves any value from here up
		/// to 99 straight to 100, and 100 and above belong to the result panels.
		/// </summary>
		public int MAX_PHASE = 8;
		/// <summary>
		/// One slot per result panel, so the result list may hold at most ten entries.
		/// </summary>
		private GameObject[] bpAnimeList = new GameObject[10];

		const int ANIMATION_NORMAL = 0;
		const int ANIMATION_RARE = 1;
		const int ANIMATION_CHANGEOVER = 2;
		/// <summary>
		/// Read every frame by child animation and sound components: 0 waits for the first tap, 100
		/// shows the first result panel, and 101 marks that it has been shown.
		/// </summary>
		public int phase = 0;
		private int gachaId = 0;
		private DataGachaMain gacha = null;
		private int buyType = 0;
		private int bpCount = 0;
		private int viewBPCount = 0;
		private int maxGrade = 0;
		/// <summary>
		/// Chosen in rarityCheck and copied by each child GachaAnimationParam in its Start to pick
		/// sprite, colour and animation variants.
		/// </summary>
		public int variableAnimationKey = 0;
		public Sprite spriteGold = null;
		public Sprite[] obatamaSpriteList = null;

		/// <summary>
		/// Set by a tap during the reveal; each child then forces its skip look every frame.
		/// </summary>
		public bool isSkip = false;
		/// <summary>
		/// Frames left before another press is accepted.
		/// </summary>
		private int touchCoolTime = 0;

		/// <summary>
		/// Which extra window the current result panel is on: 0 none, 1 limit unlock shown, 2
		/// skill-up shown.
		/// </summary>
		private int windowModeState = 0;
		private GameObject retryWindow = null;
		/// <summary>
		/// True while a request started here is pending; it blocks retry, return and a second
		/// master-data load.
		/// </summary>
		private bool underProcess = false;
		/// <summary>
		/// Set once gacha master data has loaded; together with selectRetryPhase it lets retryView
		/// fill the window once.
		/// </summary>
		private bool loadGacha = false;
		private bool selectRetryPhase = false;
		private string nextScene = "MyPage";
		
		private StatusControllerNGUI	statusController			= null;
		private GameObject				statusL1					= null;
		private GameObject				statusL2					= null;
		int					eventLayerStackId			= 0;
		
		// Use this for initialization
		void Awake()
		{
				if (Common.instance.sceneChanger.processing) {
						Common.instance.sceneChanger.finish ();
				}
				
				// All results come from one purchase, so the first entry's gacha id and type stand
				// for all of them.
				gachaId = Common.userData.UserGachaResultList [0].gachaId;
				buyType = Common.userData.UserGachaResultList [0].buyType;
				// Must run in Awake so variableAnimationKey is set before the children's Start
				// copies it.
				rarityCheck ();
				
				statusController			= GameObject.Find("SCN_StatusNGUI").GetComponent<StatusControllerNGUI>();
				statusL1					= statusController.transform.FindChild("SCN_StatusL1").gameObject;
				statusL2					= statusController.transform.FindChild("SCN_StatusL2").gameObject;

				statusL1.SetActive( false );
				statusL2.SetActive( false );
		}
		
		void Start()
		{
				loadBp ();
				retryWindow = transform.FindChild ("retry_window").gameObject;
				// Ten results show the ten-draw retry label; any other count shows the single-draw
				// one.
				if (bpCount == 10) {
						retryWindow.transform.FindChild ("Label_10retry").gameObject.SetActive (true);
				} else {
						retryWindow.transform.FindChild ("Label_1retry").gameObject.SetActive (true);
				}
				loadFixImage ();
		}
		
		// Update is called once per frame
		void Update ()
		{
				particleView ();
				// A child finishing its last step can set any phase of MAX_PHASE or more; this
				// folds all of them to 100.
				if (phase >= MAX_PHASE && phase < 100) {
						phase = 100;
				}
				tapEvent ();
				// Because viewBPCount is still 0, only the first panel starts here, and moving to
				// 101 stops it from restarting on the next frame.
				if (phase == 100 && viewBPCount == 0) {
						BpView ();
						phase = 101;
				}
				retryView ();
		}

		public void particleView ()
		{
				GameObject particle = transform.FindChild ("Particle_spirit").gameObject;
				if (phase == 5) {
						particle.SetActive (true);
				} else {
						particle.SetActive (false);
				}
		}

		public void loadBp ()
		{
				int j = 0;
				// Binds AnimeBp_1, AnimeBp_2 and so on to the results in list order; bpCount ends
				// as the number of results.
				foreach (UserGachaResult gr in Common.userData.UserGachaResultList) {
						bpAnimeList [j] = transform.FindChild ("AnimeBp_" + (j + 1).ToString ()).gameObject;
						bpAnimeList [j].GetComponent<GachaBpAnimation> ().setBp (gr);
						j++;
				}
				bpCount = j;
		}

		public void loadFixImage ()
		{
				// Type 1 keeps the scene's crystal sprites; type 2 replaces all five with the gold
				// sprite.
				if (buyType == 1) {
						return;
				}
				if (buyType == 2) {
						for (int i=1; i<=5; i++) {
								GameObject obj = transform.FindChild ("Sprite_Cryste" + i.ToString ()).gameObject;
								obj.GetComponent<UI2DSprite> ().sprite2D = spriteGold;
						}
				}
		}

		public void rarityCheck ()
		{
				int i = 1;
				foreach (UserGachaResult gr in Common.userData.UserGachaResultList) {
						UserBp userBp = UserBp.FromSetId (gr.bpSetId);
						if (userBp.data.grade > maxGrade) {
								maxGrade = userBp.data.grade;
						}
						
						GameObject obj = transform.FindChild ("Sprite_obatama" + i.ToString ()).gameObject;
						obj.GetComponent<GachaAnimationParam>().enabled = true;
						// Only the last obatama sprite keeps changePhaseDisable false, so only its
						// animation finishing can advance the shared phase.
						if (i < Common.userData.UserGachaResultList.Count) {
							obj.GetComponent<GachaAnimationParam>().changePhaseDisable = true;
						}
						// Grades above the list length use the last sprite; otherwise grade n uses
						// entry n-1. With five sprites, grade 3 gives index 2 and grade 7 gives
						// index 4.
						int index = (userBp.data.grade > obatamaSpriteList.Length)  ? obatamaSpriteList.Length - 1 : userBp.data.grade - 1;
						obj.GetComponent<UI2DSprite> ().sprite2D = obatamaSpriteList [index];
						i++;
				}
				
				// Grade 4 or more picks the rare variant, grade 3 the changeover variant, and
				// lower grades keep the normal variant 0.
				if (maxGrade >= 4) {
						variableAnimationKey = ANIMATION_RARE;
				} else if (maxGrade == 3) {
						variableAnimationKey = ANIMATION_CHANGEOVER;
				}
		}

		public void BpView ()
		{
				// Shows only the panel at viewBPCount and starts its animation; every other panel
				// is hidden.
				for (int i=0; i<bpCount; i++) {
						if (i == viewBPCount) {
								bpAnimeList [i].SetActive (true);
								bpAnimeList [i].GetComponent<GachaBpAnimation> ().animationStart ();
						} else {
								bpAnimeList [i].SetActive (false);
						}
				}
		}

		public void tapEvent ()
		{
				// The button is read as held, not as pressed, so an accepted press ignores the
				// next 20 frames and a held press registers again on the 21st frame.
				if (touchCoolTime > 0) {
						touchCoolTime--;
						return;
				}
				if (!Input.GetMouseButton (0) && Input.touchCount <= 0) {
						return;
				}
				touchCoolTime = 20;
				
				// A tap at phase 0 moves to phase 1 and starts the reveal. During the reveal a tap
				// jumps to 100 and flags the skip. At MAX_PHASE and above taps do nothing here.
				if (phase <= 0) {
						phase++;
				} else if (phase < MAX_PHASE) {
						phase = 100;
						isSkip = true;
				}
		}

		public void continueButton ()
		{
				// Each tap walks one result through up to three steps: limit unlock if flagged,
				// then skill-up if flagged, then the next panel. A result with both flags takes
				// three taps, and one with neither takes one.
				if (windowModeState < 1 && Common.userData.UserGachaResultList [viewBPCount].unLockFlag) {
						windowModeState = 1;
						bpAnimeList [viewBPCount].GetComponent<GachaBpAnimation> ().limitUnlock ();
				} else if (windowModeState < 2 && Common.userData.UserGachaResultList [viewBPCount].addSkillLevelFlag) {
						windowModeState = 2;
						bpAnimeList [viewBPCount].GetComponent<GachaBpAnimation> ().skillUpView ();
				} else {
						windowModeState = 0;
						viewBPCount++;
						// After the last result, the final panel's windows are closed, newly
						// obtained items are fetched again, and the retry data load begins.
						if (viewBPCount >= bpCount) {
						  bpAnimeList [viewBPCount-1].GetComponent<GachaBpAnimation>().closeObakeWindow();
						  bpAnimeList [viewBPCount-1].GetComponent<GachaBpAnimation>().redisplayResultSet();
							foreach (UserGachaResult gr in Common.userData.UserGachaResultList) {
								if (gr.newGetFlag) {
									Common.instance.gameAPI.GetUserBp(gr.bpSetId, true);
								}
							}
							setRetry();
						} else {
								BpView ();
						}
				}
		}

		public void setRetry ()
		{
				// Starts at most one load; retryView picks up the result on a later frame.
				if (!loadGacha && !underProcess) { 
						underProcess = true;
						StartCoroutine (loadGachaMainData ());
				}
		}

		private void retryView ()
		{
				// Fills the window once, after master data has loaded and no request is pending;
				// OnEventLayerChange clears selectRetryPhase so the window is filled again.
				if (!loadGacha || selectRetryPhase || underProcess) {
						return;
				}
				
				selectRetryPhase = true;
				foreach (DataGachaMain dgm in Common.masterData.GachaMainList) {
						if (dgm.gachaId == gachaId) {
								gacha = dgm;
								break;
						}
				}
				
				// If no master entry matches, selectRetryPhase stays true and the window stays
				// hidden.
				if (gacha == null) {
						return;
				}
				
				int num = bpCount;
				// The price covers as many draws as this result had: a charge of 300 with ten
				// results gives 3000.
				int price = gacha.charge * num;
				GameObject labelText1;
				GameObject labelText2;
				int userMoney = 0;
				string priceString = string.Empty;
				string userMoneyString = string.Empty;
				// Type 2 charges gold; any other type charges crystals.
				switch (gacha.buyType) {
				case 2:
						labelText1 = retryWindow.transform.FindChild ("Label_gold_price1").gameObject;
						labelText2 = retryWindow.transform.FindChild ("Label_gold_price2").gameObject;
						userMoney = Common.userData.Gold;
						break;
				default:
						labelText1 = retryWindow.transform.FindChild ("Label_cryste_price1").gameObject;
						labelText2 = retryWindow.transform.FindChild ("Label_cryste_price2").gameObject;
						userMoney = Common.userData.Crystal;
						break;
				}

				priceString = price.ToString ();
				userMoneyString = userMoney.ToString ();
				// NGUI colour markup shows the balance in red when it cannot cover the price.
				if (price > userMoney) {
						userMoneyString = "[ff0000]" + userMoneyString + "[-]";
				}
				UILabel label = labelText2.GetComponent<UILabel> ();
				// Template in which _P1_ becomes the price and _P2_ the balance.
				string labeltext = (gacha.buyType == 2) ? "_P1_ゴールデ\n_P2_ゴールデ" : "_P1_個\n_P2_個";
				labeltext = labeltext.Replace ("_P1_", priceString); 
				label.text = labeltext.Replace ("_P2_", userMoneyString); 
				labelText1.SetActive (true);
				labelText2.SetActive (true);
				
				if (num > 1) {
						retryWindow.transform.FindChild ("Label_1retry").gameObject.SetActive (false);
						GameObject retrylabel = retryWindow.transform.FindChild ("Label_10retry").gameObject;
						retrylabel.SetActive (true);
						// After the first fill the _PARAM_ placeholder is gone, so refilling
						// leaves the count as it is.
						retrylabel.GetComponent<UILabel> ().text = retrylabel.GetComponent<UILabel> ().text.Replace ("_PARAM_", num.ToString ());
				}
				
				retryWindow.SetActive (true);
		}

		public void retryGacha ()
		{
				if (underProcess) {
						return;
				}

				int num = bpCount;
				underProcess = true;
				// A successful purchase reloads the gacha scene. Each StartCoroutine runs to its
				// first wait at once, so the finish call is sent before the list is cleared and
				// the new purchase is requested.
				nextScene = "Gacha";
				StartCoroutine (GachaFinishCommu());
				Common.userData.UserGachaResultList.Clear ();
				StartCoroutine (GachaCommu (gachaId, num));
		}

		public void returnMyPage ()
		{
				if (underProcess) {
						return;
				}
				underProcess = true;
				// Goes back to the scene stored under GachaStartScene, changing scene only after
				// the finish call completes.
				nextScene = Common.instance.getShared<string> ("GachaStartScene");
				StartCoroutine (GachaFinishCommu(true));
		}
		
		public IEnumerator GachaFinishCommu(bool sceneChangeFlag = false) {
			int connectID = Common.instance.gameAPI.BuyGachaFinsh();
			// Both coroutines wait on the shared IsLoading flag, not on their own connection id.
			while(Common.instance.gameAPI.IsLoading){
				yield return 0;
			}
			if (sceneChangeFlag) {
				Common.instance.sceneChanger.start( nextScene, true );
			}
		}

		public IEnumerator GachaCommu (int gachaId, int buyNum)
		{
				// Hidden while the purchase is pending; each failure path below re-enables input.
				retryWindow.SetActive (false);
				int connectID = Common.instance.gameAPI.BuyGacha (gachaId, buyNum);
				while (Common.instance.gameAPI.IsLoading)
						yield return 0;

				GameAPIResult.ResultCode rc	= Common.instance.gameAPI.PopResultCode( connectID );
				
				// When the player is short of crystals or gold, input is limited to the retry
				// window's layer and a purchase screen opens over it; OnEventLayerChange refreshes
				// the window when that layer returns.
				if(rc == GameAPIResult.ResultCode.GACHA_BUY_SHORT_CRYSTAL){
					eventLayerStackId = GuiCameraLayerMaskManager.SetEventLayerMask( retryWindow );
					statusL1.SetActive( true );
					statusController.EnterCrystalPurchase();
					underProcess = false;
				}
				else if(rc == GameAPIResult.ResultCode.GACHA_BUY_SHORT_GOLD){
					eventLayerStackId = GuiCameraLayerMaskManager.SetEventLayerMask( retryWindow );
					statusL1.SetActive( true );
					statusController.EnterGoldPurchase();
					underProcess = false;
				}
				else if( rc != GameAPIResult.ResultCode.OK ){
					retryWindow.SetActive( true );
					underProcess = false;
				}
				else{
					GuiCameraLayerMaskManager.Dump();
					Common.instance.sceneChanger.start (nextScene, true);
				}
		}

		private IEnumerator loadGachaMainData ()
		{
				int connectId = Common.instance.gameAPI.GetGachaMainData ();
				while (Common.instance.gameAPI.IsLoading) {
						yield return 0;
				}
				loadGacha = true;
				underProcess = false;
		}
		
		/// <summary>
		/// Runs when an event layer is released. If the retry window is next, its prices are
		/// rebuilt with the new balance and the status layer is hidden again.
		/// </summary>
		private void OnEventLayerChange( bool set ){
			if( !set ){
				if( GuiCameraLayerMaskManager.Next == retryWindow ){
					selectRetryPhase = false;
					retryView();
					statusL1.SetActive( false );
				}
			}
		}
}
