/*
 * Runs the title screen. Awake finds the buttons, hides them and wires the device change button.
 * Start waits for Common and for the user and master data before showing the buttons. Update plays
 * the opening movie after ten idle seconds when that is allowed. OnGameStart, guarded by
 * pushedFlag, sends the player either to a tutorial stage chosen from TutorialId or to MyPage.
 */
using UnityEngine;
using System.Collections;
using Cult.Noah;

public class Title : MonoBehaviour
{
	private const	float	START_MOVIE_TIME = 10.0f;

	private	float count;
	private	GameObject	cow;
	private	Vector3	oldScale;
	private	Camera	uiCamera;

	private	GameObject gameStartButton;
	private	GameObject deviceChangeButton;

	private bool pushedFlag;

	private bool isMovieEnable;
	private float elapsedTime;

	private void Awake()
	{
		this.pushedFlag = false;
		this.isMovieEnable = false;
		this.elapsedTime = 0.0f;

		// GameStartボタンを非表示にし、押せないように
		this.gameStartButton = GameObject.Find("GameStartButton");
		this.gameStartButton.SetActive(false);

		// 機種変更ボタンを非表示にし、押せないように
		this.deviceChangeButton = GameObject.Find("DeviceChangeButton");
		this.deviceChangeButton.SetActive(false);
		UIButton deviceChangeComp = this.deviceChangeButton.GetComponent<UIButton>();
		deviceChangeComp.onClick.Add( new EventDelegate( () => {
			DeviceChange.Inst().Show();
		}));


		count = 0;
		this.cow = GameObject.Find("cow");
		this.oldScale = this.cow.transform.localScale;

		// Versionの表示
		this.uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();

		UILabel versionLabel = GameObject.Find("Version").GetComponent<UILabel>();

		// The digit string becomes a version number: 201 / 100 gives 2.01, shown with two decimals
		// as "Version 2.01".
		float tmpVersion = float.Parse("201") / 100.0f;
		versionLabel.text = "Version " + tmpVersion.ToString("f2");
	}
	//ここから始まる
	private IEnumerator Start() {
		CultNoah.Instance.OpenBanner();

		// Polls once per frame until Common.instance exists, then finishes any scene change still
		// in progress.
		while (Common.instance == null) {
			yield return 0;
		}
		if(Common.instance.sceneChanger.processing) Common.instance.sceneChanger.finish();
		// Both the user data and the master data must be ready before the buttons appear.
		while (!Common.userData.IsInitialized || !Common.masterData.IsSetData) {
			yield return 0;
		}

		if(Common.userData.IsInitialLaunch){	//起動後１度もタッチしてないは、機種変更画面出す
			this.isMovieEnable = false;
			// 機種変更ボタンの表示し、押せるように
			this.deviceChangeButton.SetActive(true);
			Transform buttonWindowTransform = this.gameStartButton.transform.Find("Background");
			// The start button's background is moved down to make room for the device change
			// button. Tail hides that button and sets the background to -350.
			buttonWindowTransform.localPosition = new Vector3(0,-320);
		}
		else {
			this.isMovieEnable = true;
		}
		// GameStartボタンの表示し、押せるように
		this.gameStartButton.SetActive(true);

		SoundManager.Instance.PlayBGM(0,true);
		SoundManager.Instance.PlayVoice(34,1);
	}

	// Update is called once per frame
	void Update ()
	{
		// 操作されていない時間が一定時間に達したらオープニングムービー再生
		if (this.isMovieEnable && !this.pushedFlag) {
			this.elapsedTime += Time.deltaTime;
			// elapsedTime only grows while the movie is allowed and no press has happened, and it
			// resets after each play, so the movie repeats after every ten idle seconds.
			if (START_MOVIE_TIME <= this.elapsedTime) {
				this.PlayOpMovie(true);
				this.elapsedTime = 0.0f;
			}
		}
	}

	public void OnGameStart ()
	{
		if (this.pushedFlag) {
			return;
		}

		SoundManager.Instance.PlayVoice(17,1);

		// A first launch always starts tutorial stage 0, whatever TutorialId holds.
		if (Common.userData.IsInitialLaunch) {
			TutorialGameStart(0);

		} else {

			int step = Common.userData.TutorialId;

			// TutorialId 0 starts stage 0, 1 and 2 start stage 1, and 3 and 4 start stage 2. Any
			// other value, negatives included, goes straight to MyPage.
			switch (step) {
			case 0:
				TutorialGameStart(0);
				break;
			case 1:
			case 2:
				TutorialGameStart(1);
				break;
			case 3:
			case 4:
				TutorialGameStart(2);
				break;
			case 5:
			case 6:
			default: {
					// 通常のWindow生成
					Common.instance.sceneChanger.start("MyPage", true);
				}
				break;
			}
		}
		// Marks the launch as used and blocks further presses. Setting pushedFlag also stops the
		// idle movie timer.
		Common.userData.IsInitialLaunch = false;
		CultNoah.Instance.CloseBanner ();
		this.pushedFlag = true;				//多押し対策
	}

	/// <summary>
	/// オープニングムービー再生
	/// </summary>
	private void PlayOpMovie (bool isSkip = false) {
		// iPhone OS 5 の場合は再生しない
		if (SystemInfo.operatingSystem.Contains("iPhone OS 5.")) {
			return;
		}

		SoundManager.Instance.StopSE(null);
		SoundManager.Instance.StopBGM();

		string tmpCgConfigPath = "cult_op.mp4";
		// With isSkip the movie can be cancelled by a touch, and the title music and voice restart
		// afterwards. Without it the controls are hidden and no sound is restarted.
		Handheld.PlayFullScreenMovie(tmpCgConfigPath, Color.black, isSkip ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.Hidden);
		if (isSkip == true) {
			SoundManager.Instance.PlayBGM(0,true);
			SoundManager.Instance.PlayVoice(34,1);
		}
	}

	/// <summary>
	/// チュートリアル開始
	/// </summary>
	/// <param name="stageId">使用するステージ番号</param>
	void TutorialGameStart(int stageId){

		StartStage.Open(stageId, (bool eventFlag) => {

			DataStage dStage = Common.masterData.GetDataStage(stageId);
			Common.gameConfig.StageName = dStage.name;

			if (stageId == 0) {
				// Only for stage 0: after a one-second delay the UI camera is turned off and the
				// movie plays without a skip option.
				StartCoroutine(new DelayedDelegate(1.0f, () => {
					uiCamera.enabled = false;
					PlayOpMovie();
				}));
			}

			//チュートリアルの場合はおばけ無しにしておく
			Common.instance.setShared("ItemInUse",new int[]{});

			RegionInfo.Get("Chubu");
			GuiCameraLayerMaskManager.Dump();

			Common.instance.sceneChanger.start ("Game", true);
		}, null);
	}

	public void Tail()
	{
		this.deviceChangeButton.SetActive(false);
		Transform buttonWindowTransform = this.gameStartButton.transform.Find("Background");
		buttonWindowTransform.localPosition = new Vector3(0,-350);
	}
}
