/*
 * Persistent singleton that boots the game and carries services across scenes. Awake wires the UI,
 * modal and net-manager references, and Start then runs a fixed sequence: a server check that can
 * switch to review mode, loading or creating saved app data with its UUID, push registration, a
 * bounded wait for the web view, and then master and user data fetches. Each network coroutine
 * polls gameAPI.IsLoading, pops the result by connect id, and on failure shows an error dialog and
 * retries once it closes. It also resets to the title after a long pause, toggles modals, and
 * offers a key/value store shared between scenes.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using Cult;

public class Common : MonoBehaviour 
{
	private const string APP_DATA_KEY = "app_data";
	private const string APP_DATA_APPLE_KEY = "app_data_apple";

	// シングルトン
	private static Common commonInstance;
	
	// ローディング
	private LoadingScreen loadingObject;
	
	// ダイアログのルートオブジェクト
	private GameObject dialogRoot;
	
	//モーダルオブジェクト
	private GameObject maintenanceModal;
	private GameObject appUpdateModal;
	private GameObject appUpdatingModal;
	
	// ゲーム再開
	private bool isPause;
	private DateTime pauseStartTime;
	
	// シーン間共有
	private Dictionary<string, object> sharedStorage;
		
	// その他
	private bool tokenSent;
	
	private AndroidJavaObject pushJavaObject;

	//---------------
	// プロパティ
	//---------------

	public static Common instance {
		get {
			if (commonInstance == null) {
				// The first lookup searches the loaded scenes. If nothing is found, it loads the
				// "Common" scene additively and searches again, and it can still return null after
				// a warning.
				commonInstance = (Common)FindObjectOfType (typeof(Common));
				if (commonInstance == null) {
					Application.LoadLevelAdditive ("Common");
					commonInstance = (Common)FindObjectOfType (typeof(Common));
					
					if(commonInstance == null){
						Debug.LogWarning("Common instance is not found.");
					}
				}
			}
				
			return commonInstance;
		}
	}

	/// <summary>
	/// These static data objects are created when the class is first used, so they outlive any
	/// Common instance and every scene change.
	/// </summary>
	private static UserData userDataInstance = new UserData();
	public static UserData userData {
		get {
			return userDataInstance;
		}
	}
	
	private static MasterData masterDataInstance = new MasterData();
	public static MasterData masterData {
		get {
			return masterDataInstance;
		}
	}
	
	private static GameConfig gameConfigInstance = new GameConfig();
	public static GameConfig gameConfig {
		get {
			return gameConfigInstance;
		}
	}
	
	
	public AppData appData { get; private set; }
	public WebViewController WebView { get; private set; }
	
	public LoadingScreen loading {
		get {
			return loadingObject;
		}
	}
	
	public GameAPI gameAPI { get; private set; }
	/// <summary>
	/// Looked up with GetComponent on every access rather than cached.
	/// </summary>
	public SceneChanger sceneChanger { get { return gameObject.GetComponent<SceneChanger>(); } }
	
	// ---------------
	// コールバック
	// ---------------

	void Awake () 
	{
		// インスタンス作成済みなら破棄
		if (this != Common.instance) {
			// A second Common, for example one that arrives with a reloaded scene, removes its
			// whole GameObject and skips the rest of the setup.
			Destroy (gameObject);
			return;
		}

		Application.targetFrameRate = 60;

		//シーンを跨っても消えないようにする
		DontDestroyOnLoad (gameObject);
		
		// ゲームAPI
		gameAPI = GetComponent<GameAPI>();
		
		//参照の取得
		loadingObject = transform.FindChild("UIRootCommon/Camera/Anchor/Panel/LoadingScreen").GetComponent<LoadingScreen>();
		dialogRoot = transform.FindChild("UIRootCommon/Camera/Anchor/Popup").gameObject;
		WebView = transform.FindChild("UIRootCommon/Camera/Anchor/WebViewManager").GetComponent<WebViewController>();

		maintenanceModal = transform.FindChild("UIRootCommon/Camera/Anchor/Modal/Maintenance").gameObject;
		appUpdateModal = transform.FindChild("UIRootCommon/Camera/Anchor/Modal/AppUpdate").gameObject;
		appUpdatingModal = transform.FindChild("UIRootCommon/Camera/Anchor/Modal/AppUpdating").gameObject;
		
		// シーン間共有変数
		sharedStorage = new Dictionary<string, object>();
	
		// FPS 画面の表示
		GameObject.Find("FPS").GetComponent<FPS>().showFlag = true;

		NetManager netManager = NetManager.Instance;
		// NetManager receives the small connection indicator, and its Update is driven each frame
		// by this object's Update.
		netManager.Initialize(transform.FindChild("UIRootCommon/Camera/Anchor/Panel/ConnectionSmall").gameObject);

		// その他初期化
		tokenSent = false;

		string flag = "release";
		
		// Obtains the Android push plugin object, passing the "release" flag. Start later calls
		// Publish on it.
		using (AndroidJavaClass jc = new AndroidJavaClass ("jp.zalrotec.obaoke.pn.UnityPlugin")) {
			this.pushJavaObject = jc.CallStatic<AndroidJavaObject > ("getInstance", flag);
		}

	}
	
	void OnDestroy()
	{
		if(this == Common.instance){
			commonInstance = null;
		}
	}
	
	// Use this for initialization
	IEnumerator Start () 
	{
		// ゲーム API のセットアップ
		gameAPI.Setup();
		// Requests sent before the saved UUID is read carry an empty UUID.
		gameAPI.SetUUID(string.Empty);
		
		// 接続先サーバー取得
		yield return StartCoroutine(SetConnectServer());


		// UUIDの読み込みと作成
		if (masterData.IsExamination) {
			appData = Prefs.Load<AppData>(APP_DATA_APPLE_KEY);
			if (appData == null) {
				appData = new AppData();
				appData.Initialize();
				userData.IsInitialLaunch = true;
				yield return StartCoroutine(CreateUserData());
				Debug.LogWarning("Create User Data");
			} else {
				gameAPI.SetUUID(appData.UUID);
			}
		} else {
			appData = Prefs.Load<AppData>(APP_DATA_KEY);
			if (appData == null) {
				appData = new AppData();
				appData.Initialize();
				userData.IsInitialLaunch = true;
				yield return StartCoroutine(CreateUserData());
				Debug.LogWarning("Create User Data");
			}
			else {
				gameAPI.SetUUID(appData.UUID);
				Debug.LogWarning("Exist User Data");
			}
		}

		if (!userDataInstance.IsInitialized) {
			userDataInstance.Initialize ();
		}


		// プッシュ通知サーバ登録
		pushJavaObject.CallStatic ("Publish");

		// webview の準備完了まで待つ
		int breakCount = 0;
		// breakCount is post-incremented, so the loop gives up when the old value reaches 301.
		// After about 301 one-frame waits, roughly 5 s at 60 fps, startup continues without the
		// web view.
		while(!WebView.IsEnable()){
			if(breakCount++ > 300){
				Debug.LogWarning("cannot use webview");
				break;
			}
			yield return 0;
		}

		// サーバーからデータを取得
		yield return StartCoroutine(GetServerData());
	}
	
	void Update()
	{
		// ネットワークアクセスマネージャ
		NetManager.Instance.Update();
	}
	
	// ゲーム再開
	void OnApplicationPause(bool isPause)
	{
		Debug.Log("OnApplicationPause: " + isPause);
		// The parameter shadows the field. this.isPause still holds the previous call's state, so
		// a resume is checked only after a recorded pause. With a limit of 3600 s, a 3700 s pause
		// triggers a reset and a 600 s pause does nothing.
		if(isPause){
			// 中断開始時刻
			pauseStartTime = DateTime.Now;
			
			// ログイベントアップ
			TreasureData.UpLoadEvents();		
		}else{
			// 再開
			if(this.isPause){
				// 中断から再開
				TimeSpan diff = DateTime.Now - pauseStartTime;
				Debug.Log(" DiffTime: " + diff.TotalSeconds);
				if(diff.TotalSeconds >= Cult.Environment.APPLICATION_RESET_TIME){
					StartCoroutine(ResetApplication());
				}
			}
		}
		// Stored after the branch so the next call compares against this one.
		this.isPause = isPause;
	}
	
	public IEnumerator ResetApplication()
	{
		if(WebView != null){
			WebView.CloseWebView();	
		}
		// A failed attempt shows a dialog and then retries as a nested coroutine, so this step
		// ends only once the friends are loaded.
		yield return StartCoroutine(GetAllUserFriend());
		// Cleared so the notification can show again after the title scene restarts.
		userDataInstance.HasShownNotification = false;
		sceneChanger.start("Title", true);
	}
	
	private IEnumerator GetAllUserFriend()
	{
		int connectID = instance.gameAPI.GetAllUserFriend(null);
		while (instance.gameAPI.IsLoading) {
			yield return 0;
		}
		
		// エラー発生なら再度通信
		if (instance.gameAPI.PopResultCode(connectID) != GameAPIResult.ResultCode.SUCCESS) {
			ErrorDialogBox dialog = new ErrorDialogBox();
			dialog.Open(GameAPIResult.ResultCode.USER_DATA_RETRY_MESSAGE, ErrorDialogBox.Type.OK);
			
			// ダイアログのコールバックを待つ
			while (!dialog.IsClose) {
				yield return 0;
			}
			
			yield return StartCoroutine(GetAllUserFriend());
		}
	}
	
	//---------------
	// 関数
	//---------------
	
	// アプリ情報の保存
	public void SaveAppData()
	{
		string keyName = (masterData.IsExamination == true ? APP_DATA_APPLE_KEY : APP_DATA_KEY);
		Prefs.Save<AppData>(keyName, appData);
	}

	public void DeleteAppData()
	{
		string keyName = (masterData.IsExamination == true ? APP_DATA_APPLE_KEY : APP_DATA_KEY);
		Prefs.DeleteKey(keyName);
	}
	
	// サーバー接続
	private IEnumerator SetConnectServer()
	{
		// The reply to this check decides the masterData.IsExamination flag used below.
		int connectID = gameAPI.IsExaminationByIos();
		while (gameAPI.IsLoading) {
			yield return 0;
		}

		var resultcode = instance.gameAPI.PopResultCode(connectID);

		// サーバーエラーなら再度通信
		if (resultcode != GameAPIResult.ResultCode.SUCCESS) {
			// The user must close the dialog first. The retry then runs as a nested coroutine, so a
			// caller waiting on this one resumes only after the retry finishes.
			ErrorDialogBox dialog = new ErrorDialogBox();
			dialog.Open(GameAPIResult.ResultCode.MASTER_DATA_RETRY_MESSAGE, ErrorDialogBox.Type.OK);
			
			// ダイアログのコールバックを待つ
			while (!dialog.IsClose) {
				yield return 0;
			}
			
			yield return StartCoroutine(SetConnectServer());
			
			yield break;
		}

		// 審査モードか
		if(Common.masterData.IsExamination)
		{
			Debug.Log("Review Mode");
			Cult.Environment.SetReviewMode(Common.masterData.IsExamination);
		}
		
		yield break;
	}
	
	// ユーザーデータ作成
	private IEnumerator CreateUserData()
	{
		// Registers the UUID held in appData with the server. The second argument is passed empty.
		int connectID = gameAPI.CreateUserData(appData.UUID,string.Empty);
		while(gameAPI.IsLoading){
			yield return 0;
		}
		
		// サーバーエラーなら再度通信
		if (instance.gameAPI.PopResultCode(connectID) != GameAPIResult.ResultCode.SUCCESS) {
			ErrorDialogBox dialog = new ErrorDialogBox();
			dialog.Open(GameAPIResult.ResultCode.USER_DATA_RETRY_MESSAGE, ErrorDialogBox.Type.OK);
			
			// ダイアログのコールバックを待つ
			while (!dialog.IsClose) {
				yield return 0;
			}
			
			yield return StartCoroutine(CreateUserData());
			
			yield break;
		}
		
		// データ保存
		SaveAppData();
	}
	
	public IEnumerator GetServerData()
	{
		// The flags are polled instead of yielding on the coroutines. A failed fetch restarts
		// itself fire-and-forget and ends, but IsSetData or IsInitialized stays false until a
		// retry succeeds, so this wait still covers the retries. User data is requested only after
		// master data is set.
		StartCoroutine(GetServerMasterData());
		
		while(!masterData.IsSetData){
			yield return 0;
		}

		StartCoroutine(GetServerUserData());
		
		while (!userData.IsInitialized) {
			yield return 0;
		}
	}
	
	public IEnumerator GetServerMasterData()
	{
		int connectID = instance.gameAPI.GetServerMasterData();
		while(instance.gameAPI.IsLoading){
			yield return 0;
		}
		
		// サーバーエラーなら再度通信
		if (instance.gameAPI.PopResultCode(connectID) != GameAPIResult.ResultCode.SUCCESS) {
			ErrorDialogBox dialog = new ErrorDialogBox();
			dialog.Open(GameAPIResult.ResultCode.MASTER_DATA_RETRY_MESSAGE, ErrorDialogBox.Type.OK);
			
			// ダイアログのコールバックを待つ
			while (!dialog.IsClose) {
				yield return 0;
			}
			
			// Not yielded, so this run ends here and the retry continues independently.
			// GetServerData's flag polling keeps waiting.
			StartCoroutine(GetServerMasterData());
		} else {
			masterData.IsSetData = true;
		}
	}
	
	public IEnumerator GetServerUserData()
	{
		int connectID = instance.gameAPI.GetServerUserData();
		while(instance.gameAPI.IsLoading){
			yield return 0;
		}
		
		// サーバーエラーなら再度通信
		if (instance.gameAPI.PopResultCode(connectID) != GameAPIResult.ResultCode.SUCCESS) {
			ErrorDialogBox dialog = new ErrorDialogBox();
			dialog.Open(GameAPIResult.ResultCode.USER_DATA_RETRY_MESSAGE, ErrorDialogBox.Type.OK);
			
			// ダイアログのコールバックを待つ
			while (!dialog.IsClose) {
				yield return 0;
			}
			
			// Same pattern as the master data retry: the flag stays unset until a later attempt
			// succeeds.
			StartCoroutine(GetServerUserData());
		}else{
			userData.IsInitialized = true;
		}
	}

	//----------------------------
	// モーダルオブジェクト関係
	//----------------------------
	public void OpenMaintenanceModal()
	{
		// The null and active checks make opening and closing idempotent. Repeat calls and an
		// absent modal are ignored.
		if(maintenanceModal == null) return;
		if(maintenanceModal.activeInHierarchy) return;
		
		maintenanceModal.SetActive(true);
	}
	
	public void CloseMaintenanceModal()
	{
		if(maintenanceModal == null) return;
		if(!maintenanceModal.activeInHierarchy) return;
		
		maintenanceModal.SetActive(false);
		
	}
	
	public void OpenVersionUpModal()
	{
		if(appUpdateModal == null) return;
		if(appUpdateModal.activeInHierarchy) return;
		appUpdateModal.SetActive(true);

	}
	
	public void CloseVersionUpModal()
	{
		if(appUpdateModal == null) return;
		if(!appUpdateModal.activeInHierarchy) return;
		appUpdateModal.SetActive(false);
		
	}

	public void ToOfficialSite()
	{
		Debug.Log("official site");
		string url = "https://member.gamesite.example/";
		// Opens the URL outside the app through Unity's OpenURL.
		Application.OpenURL(url);
	}

	public void ToDL()
	{
		Debug.Log("download page");
		string url = "https://play.google.com/store/apps/details?id=jp.zalrotec.obaoke";
		Application.OpenURL(url);
	}

	//----------------------------
	// シーン間共有
	//----------------------------
	public void setShared(string key, object data)
	{
		// Inserts a new key or overwrites an existing one. Values persist across scenes for as
		// long as this object lives.
		if(sharedStorage.ContainsKey(key)){
			sharedStorage[key] = data;
		}else{
			sharedStorage.Add(key, data);
		}
	}
	
	public void removeShared(string key)
	{
		if(sharedStorage.ContainsKey(key)){
			sharedStorage.Remove(key);
		}
	}
	
	/// <summary>
	/// A value of the requested type is returned as is. Otherwise Convert.ChangeType converts it,
	/// so a stored int 5 read as string gives "5". A missing key returns defaultValue, and so does
	/// a null stored for a value type, because that throws InvalidCastException, which is caught.
	/// Other conversion errors, such as the FormatException from reading "abc" as int, are not
	/// caught.
	/// </summary>
	public TYPE getShared<TYPE>(string key, TYPE defaultValue = default(TYPE))
	{
		if(sharedStorage.ContainsKey(key)){
			object ret = sharedStorage[key];
			try{
				if(ret is TYPE){
					return (TYPE)ret;
				}
				return (TYPE)System.Convert.ChangeType(ret, typeof(TYPE));
			}catch(System.InvalidCastException e){
				Debug.LogWarning("getShared invalid cast. <key=" + key + ",type=" + (ret == null ? "null" : ret.GetType().ToString()) + ">\n" + e.ToString());
				return defaultValue;	
			}
		}
		return defaultValue;
	}
	
	public bool isSharedKey(string key)
	{
		return sharedStorage.ContainsKey (key);
	}
	
	//--------------
	// Push通知
	//--------------
	public void OnPublishGCMToken (string token)
	{
		// Forwards the push token to the server, and the returned connect id is not kept.
		gameAPI.CreateUserPushNotification(token);
	}
	
}
