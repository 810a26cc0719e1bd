/*
 * Drives the settings screen as a set of windows built from named children in Awake, where each
 * button is wired to a handler that hides one window and shows another. Network steps (name check
 * and update, takeover code, item code redemption) run as coroutines that poll gameAPI.IsLoading
 * each frame, then pop their result by connection ID. usernameInputOkCommu,
 * deviceChangeWarningNextCommu and verifyItemCode stop on a non-success code, leaving the current
 * window up. Event-layer masks pushed onto eventLayerStackIdStack when a screen opens are popped
 * when it closes. pageOpenedFromOutside and nameInputCalledFromOutside decide whether closing
 * returns to main or userInfo, or only releases the mask.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class Settings : WindowCluster {
	
	/// <summary>
	/// The static constructor records this type's prefab path in UniversalConstants.PrefabIndex
	/// before the class is first used.
	/// </summary>
	static Settings() {
		UniversalConstants.PrefabIndex[typeof(Settings)] = "Prefabs/UI/Settings";
	}
	
	public static Settings Inst() {
		return Get<Settings>();
	}
	
	//セレクト、ユーザーネーム入力から直接遷移した
	public bool UnderTutorialProcessUsername { get { return nameInputCalledFromOutside; } }
	
	// Prefab
	const string menuItemPrefabPath = "Prefabs/MyPage/MenuItem";
	/// <summary>
	/// Resource path of the placeholder texture shown in the success window while the campaign
	/// image downloads.
	/// </summary>
	const string transferingIcon = "Sprites/Transfering";
	private GameObject menuItemPrefab;
	
	/// <summary>
	/// Each Window wraps one child of this object found by name in Awake; moving through the screen
	/// means hiding one of them and showing another.
	/// </summary>
	private Window main;
	private Window browser;
	private Window deviceChangeWarning;
	private Window deviceChange;
	private Window userInfo;
	private Window usernameInput;
	private Window usernameConfirm;
	private Window usernameError;
	private Window itemCode;
	private Window itemCodeInput;
	private Window itemCodeSuccess;
	
	// 以下押すとWebViewが開くボタン
	private Dictionary<UIButton, Action> webLinks = new Dictionary<UIButton, Action>();
	
	private UIInput uiInput;				// ユーザーネーム入力フィールド
	/// <summary>
	/// Username text after the previous change event; UsernameInputValueChange compares lengths
	/// against it to tell whether a character was just added.
	/// </summary>
	private string inputSnapshot = string.Empty;
	private WebViewController wvc;
	private bool pageOpenedFromOutside;		// browser opened without returning to main
	private bool nameInputCalledFromOutside;	// OpenUsernameInput() called from outside
	
	/// <summary>
	/// Maps each spawned item-code row button to its itemCodeId; cleared and refilled on every
	/// ItemCode call.
	/// </summary>
	private Dictionary<UIButton, int> itemLinks = new Dictionary<UIButton, int>();
	/// <summary>
	/// Rows spawned by the last ItemCode call, destroyed before the next set is spawned.
	/// </summary>
	private GameObject[] menuItems;
	/// <summary>
	/// itemCodeId chosen in MenuItemClicked and sent by verifyItemCode; -1 until a row is picked.
	/// </summary>
	private int selectedEvent = -1;
	
	/// <summary>
	/// Image download started by verifyItemCode, kept in a field so OnDestroy can dispose it if it
	/// is still running.
	/// </summary>
	private WWW fetchImage;
	/// <summary>
	/// Frame height removed by the last ItemCode layout pass, or 0 when none; the next pass adds it
	/// back before shrinking again.
	/// </summary>
	private int formerDelta;
	
	/// <summary>
	/// Maps each text input to the OK button that InputValueChange enables only while that input is
	/// non-empty.
	/// </summary>
	private Dictionary<UIInput, UIButton> restrict = new Dictionary<UIInput, UIButton>();
	/// <summary>
	/// Enabled state last applied by InputValueChange; one flag serves both inputs, so it is reset
	/// to false whenever either input window opens with a cleared field.
	/// </summary>
	private bool inputSubmitButtonEnabled;
	
	/// <summary>
	/// Builds the windows and wires the buttons. Child paths are fixed names, so a renamed prefab
	/// child makes Find return null and the following GetComponent throw. A WebViewController must
	/// exist in the scene, because its methods are bound into webLinks here.
	/// </summary>
	void Awake() {
		menuItemPrefab = Resources.Load<GameObject>(menuItemPrefabPath);
		wvc = FindObjectOfType<WebViewController>();
		
		Transform trf = transform;
		main = new Window(this, trf.Find("Main"));
		browser = new Window(this, trf.Find("Browser"));
		deviceChangeWarning = new Window(this, trf.Find("InheritWarning"));
		deviceChange = new Window(this, trf.Find("Inherit"));
		userInfo = new Window(this, trf.Find("UserInfo"));
		usernameInput = new Window(this, trf.Find("UsernameInput"));
		usernameConfirm = new Window(this, trf.Find("UsernameConfirm"));
		usernameError = new Window(this, trf.Find("UsernameError"));
		itemCode = new Window(this, trf.Find("ItemCode"));
		itemCodeInput = new Window(this, trf.Find("ItemCodeInput"));
		itemCodeSuccess = new Window(this, trf.Find("ItemCodeSuccess"));
		
		// MAIN
		// Sprite*とButton_Xxxはクリッピングパネルの子、それ以外はmainの子
		trf = main.Transform.Find("ClippingPanel");
		UIButton closeButton = main.Transform.Find("Button_Close").GetComponent<UIButton>();
		UIButton informationButton = trf.Find("Button_Notification").GetComponent<UIButton>();
		UIButton itemCodeButton = trf.Find("Button_Itemcode").GetComponent<UIButton>();
		UIButton helpButton = trf.Find("Button_Help").GetComponent<UIButton>();
		UIButton authorButton = trf.Find("Button_OHP").GetComponent<UIButton>();
		UIButton twitterButton = trf.Find("Button_Twitter").GetComponent<UIButton>();
		UIButton privacyButton = trf.Find("Button_Privacy").GetComponent<UIButton>();
		UIButton aosButton = trf.Find("Button_Aos").GetComponent<UIButton>();
		UIButton aosctButton = trf.Find("Button_Aosct").GetComponent<UIButton>();
		UIButton titleButton = trf.Find("Button_Title").GetComponent<UIButton>();
		UIButton userInfoButton = trf.Find("Button_UserInfo").GetComponent<UIButton>();
		
		closeButton.onClick.Add(new EventDelegate(MainClose));
		helpButton.onClick.Add(new EventDelegate(() => {
			Application.OpenURL("https://member.example/?cat=4");
		}));
		authorButton.onClick.Add(new EventDelegate(() => {
			Application.OpenURL("http://member.example/");
		}));
		twitterButton.onClick.Add(new EventDelegate(() => {
			Application.OpenURL("https://twitter.com/example_studio");
		}));
		userInfoButton.onClick.Add(new EventDelegate(() => {
			main.Hide();
			userInfo.Show();
			
			FlyingMessage.Push(Localization.Get("FlyingMsgUserInfo"));
		}));
		
		// WebViewを開くボタンのマップ
		webLinks.Add(informationButton, wvc.OpenWebView_Information);
		webLinks.Add(privacyButton, wvc.OpenWebView_PrivacyPolicy);
		webLinks.Add(aosButton, wvc.OpenWebView_Tokutei);
		webLinks.Add(aosctButton, wvc.OpenWebView_ShikinKessai);
		
		// All four web-link buttons share one delegate; OpenWebPage tells them apart through
		// UIButton.current and the webLinks map.
		EventDelegate dlg = new EventDelegate(OpenWebPage);
		informationButton.onClick.Add(dlg);
		privacyButton.onClick.Add(dlg);
		aosButton.onClick.Add(dlg);
		aosctButton.onClick.Add(dlg);
		
		itemCodeButton.onClick.Add(new EventDelegate(ItemCode));
		titleButton.onClick.Add(new EventDelegate(Title));
		
		// Browser
		trf = browser.Transform;
		UIButton okButton = trf.Find("Button_OK").GetComponent<UIButton>();
		
		okButton.onClick.Add(new EventDelegate(CloseWebPage));
		
		// UserInfo
		trf = userInfo.Transform;
		UIButton infoCloseButton = trf.Find("Button_Close").GetComponent<UIButton>();
		UIButton usernameInputButton = trf.Find("Button_Username").GetComponent<UIButton>();
		UIButton ageInputButton = trf.Find("Button_Age").GetComponent<UIButton>();
		UIButton deviceChangeButton = trf.Find("Button_Inherit").GetComponent<UIButton>();
		
		usernameInputButton.onClick.Add(new EventDelegate(UserInfoName));
		ageInputButton.onClick.Add(new EventDelegate(UserInfoAge));
		deviceChangeButton.onClick.Add(new EventDelegate(UserInfoDevice));
		
		infoCloseButton.onClick.Add(new EventDelegate(() => {
			userInfo.Hide();
			main.Show();
			FlyingMessage.Retrieve();
		}));
		
		// UsernameInput
		trf = usernameInput.Transform;
		uiInput = trf.Find("Input_Username").GetComponent<UIInput>();
		// Username edits go through UsernameInputValueChange, which strips a typed newline before
		// the shared OK-button check runs.
		uiInput.onChange.Add(new EventDelegate(UsernameInputValueChange));
		
		UIButton inputCloseButton = trf.Find("Button_Close").GetComponent<UIButton>();
		UIButton inputOkButton = trf.Find("Button_OK").GetComponent<UIButton>();
		
		inputOkButton.onClick.Add(new EventDelegate(UsernameInputOK));
		inputCloseButton.onClick.Add(new EventDelegate(() => {
			usernameInput.Hide();
			userInfo.Show();
			FlyingMessage.Retrieve();
		}));
		
		// The OK button starts disabled and is turned on by InputValueChange once the field holds
		// text.
		restrict[uiInput] = inputOkButton;
		inputOkButton.isEnabled = false;
		
		// UsernameConfirm
		trf = usernameConfirm.Transform;
		UIButton confirmYesButton = trf.Find("Button_Yes").GetComponent<UIButton>();
		UIButton confirmNoButton = trf.Find("Button_No").GetComponent<UIButton>();
		
		confirmYesButton.onClick.Add(new EventDelegate(UsernameConfirmYes));
		addWindowTransfer(confirmNoButton, usernameConfirm, usernameInput);
		
		// UsernameError
		trf = usernameError.Transform;
		UIButton errorOkButton = trf.Find("Button_OK").GetComponent<UIButton>();
		addWindowTransfer(errorOkButton, usernameError, usernameInput);
		
		// DeviceChangeWarning
		trf = deviceChangeWarning.Transform;
		UIButton manualButton = trf.Find("Button_Manual").GetComponent<UIButton>();
		UIButton nextButton = trf.Find("Button_Next").GetComponent<UIButton>();
		UIButton warningOkButton = trf.Find("Button_Close").GetComponent<UIButton>();
		
		manualButton.onClick.Add(new EventDelegate(DeviceChangeManual));
		nextButton.onClick.Add(new EventDelegate(DeviceChangeWarningNext));
		addWindowTransfer(warningOkButton, deviceChangeWarning, userInfo);
		
		// DeviceChange
		trf = deviceChange.Transform;
		UIButton changeOkButton = trf.Find("Button_OK").GetComponent<UIButton>();
		addWindowTransfer(changeOkButton, deviceChange, userInfo);
		
		// ItemCode
		trf = itemCode.Transform;
		UIButton itemCodeCloseButton = trf.Find("Button_Close").GetComponent<UIButton>();
		addWindowTransfer(itemCodeCloseButton, itemCode, main);
		
		// ItemCodeInput
		trf = itemCodeInput.Transform;
		UIInput itemCodeInputCode = trf.Find("Input_Code").GetComponent<UIInput>();
		itemCodeInputCode.onChange.Add(new EventDelegate(InputValueChange));
		
		UIButton itemCodeInputOkButton = trf.Find("Button_OK").GetComponent<UIButton>();
		UIButton itemCodeInputCloseButton = trf.Find("Button_Close").GetComponent<UIButton>();
		
		itemCodeInputOkButton.onClick.Add(new EventDelegate(VerifyItemCode));
		addWindowTransfer(itemCodeInputCloseButton, itemCodeInput, itemCode);
		
		restrict[itemCodeInputCode] = itemCodeInputOkButton;
		itemCodeInputOkButton.isEnabled = false;
		
		// ItemCodeSuccess
		trf = itemCodeSuccess.Transform;
		UIButton itemCodeSuccessClose = trf.Find("Button_Close").GetComponent<UIButton>();
		UIButton itemCodeSuccessOK = trf.Find("Button_OK").GetComponent<UIButton>();
		
		// Both buttons of the success window lead back to the item-code list.
		addWindowTransfer(itemCodeSuccessClose, itemCodeSuccess, itemCode);
		addWindowTransfer(itemCodeSuccessOK, itemCodeSuccess, itemCode);
	}
	
	/// <summary>
	/// Disposes a download still running when this object is destroyed; a finished one is left
	/// alone.
	/// </summary>
	void OnDestroy() {
		if (fetchImage != null && !fetchImage.isDone) fetchImage.Dispose();
	}
	
	/// <summary>
	/// Pushes an event mask limited to main, which MainClose pops; the scroll view is reset so the
	/// menu opens at its top.
	/// </summary>
	public void Show() {
		eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(main.GameObject));
		main.Show();
		UIScrollView sv = main.Transform.Find("ClippingPanel").GetComponent<UIScrollView>();
		sv.ResetPosition();
		FlyingMessage.Push(Localization.Get("FlyingMsgSettings"));
	}
	
	public void MainClose() {
		GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());
		main.Hide();
		FlyingMessage.Retrieve();
	}
	
	/// <summary>
	/// Runs as a click handler, because UIButton.current must be one of the four keys in webLinks.
	/// The title sprite is shown only for the notification button, and the mask pushed here is
	/// popped in CloseWebPage.
	/// </summary>
	public void OpenWebPage() {
		main.Hide();
		eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(browser.GameObject));
		browser.Show();
		browser.Transform.Find("Sprite_Title").gameObject.SetActive(UIButton.current.name == "Button_Notification");
		webLinks[UIButton.current]();
	}
	
	/// <summary>
	/// When the browser was opened from outside main (OpenNotification, DeviceChangeManual), main
	/// stays hidden. The flag is then cleared so the next ordinary open returns to main.
	/// </summary>
	public void CloseWebPage() {
		wvc.CloseWebView();
		browser.Hide();
		if (!pageOpenedFromOutside) main.Show();
		GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());
		pageOpenedFromOutside = false;
	}
	
	/// <summary>
	/// Opens the information page directly, without hiding or showing main; the flag makes
	/// CloseWebPage release only the mask.
	/// </summary>
	public void OpenNotification() {
		pageOpenedFromOutside = true;
		UIButton b = main.Transform.Find ("ClippingPanel/Button_Notification").GetComponent<UIButton>();
		eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(browser.GameObject));
		browser.Show();
		wvc.OpenWebView_Information();
	}
	
	/// <summary>
	/// Calls Dump on the mask manager before switching to the Title scene, rather than popping the
	/// masks pushed on this screen.
	/// </summary>
	public void Title() {
		GuiCameraLayerMaskManager.Dump();
		Common.instance.sceneChanger.start("Title", true);
	}
	
	/// <summary>
	/// Shared onChange handler: UIInput.current selects the input and restrict gives its OK button.
	/// Example: the first typed character turns false into true and enables the button. Further
	/// characters leave it true and return early. Deleting the last character disables the button
	/// again.
	/// </summary>
	public void InputValueChange() {
		UIInput inputField = UIInput.current;
		
		bool submitButtonEnabled = inputField.value.Length > 0;
		//OKボタンの有効条件が変わったら反映する
		if (submitButtonEnabled == inputSubmitButtonEnabled) return;
		
		UIButton submitButton = restrict[inputField];
		submitButton.isEnabled = submitButtonEnabled;
		// Every UIButton on the button object gets its visual state set, and the parent panel is
		// marked dirty so the change is redrawn.
		UIButton[] buttons = submitButton.gameObject.GetComponents<UIButton>();
		foreach (UIButton button in buttons) {
			button.SetState(submitButtonEnabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		}
		
		NGUITools.FindInParents<UIPanel>(submitButton.gameObject).SetDirty();
		inputSubmitButtonEnabled = submitButtonEnabled;
	}
	
	/* 新しい方のユーザー情報画面 ここから */
	public void UserInfoName() {
		// Clears the field and the shared flag so the first character typed enables OK.
		userInfo.Hide();
		uiInput.value = string.Empty;
		inputSubmitButtonEnabled = false;
		usernameInput.Show();
		FlyingMessage.Push(Localization.Get("FlyingMsgUsername"));
	}
	
	public void UserInfoAge() {
		StatusControllerNGUI SCN = FindObjectOfType<StatusControllerNGUI>();
		SCN.OpenAgeSet();
	}
	
	/// <summary>
	/// A code that is non-empty and still within its limit is shown at once. Otherwise the warning
	/// window comes first, and its Next button leads to a code.
	/// </summary>
	public void UserInfoDevice() {
		bool validCode = !string.IsNullOrEmpty(Common.userData.DeviceChangeCode) && TimeZone.IsValidTill(Common.userData.DeviceChangeCodeLimitAt);
		userInfo.Hide();
		if (validCode) {
			updateDeviceChangeCodeDisplay();
		} else {
			deviceChangeWarning.Show();
		}
	}
	
	/// <summary>
	/// Entry point from outside settings. It pushes a mask on the input window and hides its close
	/// button so a name must be submitted. It also swaps the frame sprite and centers the title at
	/// x 0. usernameConfirmYesCommu undoes each of these while nameInputCalledFromOutside is set.
	/// </summary>
	public void OpenUsernameInput() {
		// ユーザーネーム入力パネルにマスクする
		eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(usernameInput.GameObject));
		
		nameInputCalledFromOutside = true;
		
		Transform trf = usernameInput.Transform;
		trf.Find("Sprite_Frame").GetComponent<UISprite>().spriteName = "cult_windowtype4";
		trf.Find("Button_Close").gameObject.SetActive(false);
		Transform trfTitle = trf.Find("Sprite_Title");
		Vector3 pos = trfTitle.localPosition;
		pos.x = 0;
		trfTitle.localPosition = pos;
		
		usernameInput.Show();
		
		FlyingMessage.Push(Localization.Get("FlyingMsgUsername"));
	}
	
	/// <summary>
	/// Only a value that grew is checked, and only its last character. Example: with snapshot "ab",
	/// typing a newline gives "ab" plus the newline. The newline is removed, "ab" is written back
	/// to the field and it becomes the new snapshot.
	/// </summary>
	public void UsernameInputValueChange() {
		string val = uiInput.value;
		if (val.Length > inputSnapshot.Length) {
			int idx = val.Length - 1;
			char lastchar = val[idx];
			if (illegalCharacter(lastchar)) {
				val = val.Remove(idx, 1);
				uiInput.value = val;
			}
		}
		inputSnapshot = val;
		
		InputValueChange();
	}
	
	private bool illegalCharacter(char c) {
		return (c == '\n');
	}
	
	public void UsernameInputOK() {
		StartCoroutine(usernameInputOkCommu());
	}
	
	/// <summary>
	/// Asks the server to check the name. On a non-success code it stops with the input window
	/// still shown; otherwise it shows the confirm window with the entered name.
	/// </summary>
	private IEnumerator usernameInputOkCommu() {
		int checkUsernameConnectID = Common.instance.gameAPI.CheckUserName(uiInput.value);
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		
		GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode(checkUsernameConnectID);
		if (rc != GameAPIResult.ResultCode.SUCCESS) yield break;
		
		usernameInput.Hide();
		
		UILabel label = usernameConfirm.Transform.Find ("Label_Username").GetComponent<UILabel>();
		label.text = uiInput.value;
		usernameConfirm.Show();
	}
	
	public void UsernameConfirmYes() {
		StartCoroutine(usernameConfirmYesCommu());
	}
	
	/// <summary>
	/// Sends the update and hides the confirm window whatever the result. On success it also stores
	/// the name in userData and refreshes a MyPageInit in the scene if one exists. Any other code
	/// that is not the NG-word case skips saving but still takes the return path below.
	/// </summary>
	private IEnumerator usernameConfirmYesCommu() {
		int updateUsernameConnectID = Common.instance.gameAPI.UpdateUserName(uiInput.value);
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		
		usernameConfirm.Hide();
		GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode(updateUsernameConnectID);
		// An NG-word result shows the error panel, whose OK returns to input. The rest of this
		// method is skipped, so the name can be entered again.
		if (rc == GameAPIResult.ResultCode.USER_NAME_NG_WORD) {
			usernameError.Show();
			yield break;
		} else if (rc == GameAPIResult.ResultCode.SUCCESS) {
			Common.userData.Name = uiInput.value;
			MyPageInit mp = FindObjectOfType<MyPageInit>();
			if (mp) mp.ShowName();
		}
		
		//タイトルフローから押された場合と設定から押された場合の両方に対応
		if (nameInputCalledFromOutside) {
			// Pops the mask pushed by OpenUsernameInput and restores the frame sprite, the close
			// button and the title x of -22 that it changed. Clearing the flag sends later saves
			// from userInfo through the else branch.
			GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());
			
			Transform trf = usernameInput.Transform;
			trf.Find("Sprite_Frame").GetComponent<UISprite>().spriteName = "cult_windowtype1";
			trf.Find("Button_Close").gameObject.SetActive(true);
			Transform trfTitle = trf.Find("Sprite_Title");
			Vector3 pos = trfTitle.localPosition;
			pos.x = -22;
			trfTitle.localPosition = pos;
			
			nameInputCalledFromOutside = false;
			
			FlyingMessage.RetrieveTill(0);
		} else {
			userInfo.Show();
			FlyingMessage.Retrieve();
		}
	}
	
	/// <summary>
	/// Opens the takeover manual with pageOpenedFromOutside set, so CloseWebPage, added to the OK
	/// button in Awake, pops the mask without reshowing main. The one-shot ManualTail added here
	/// then reopens the warning and removes itself, so later OK presses are unaffected.
	/// </summary>
	public void DeviceChangeManual() {
		deviceChangeWarning.Hide();
		
		eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(browser.GameObject));
		browser.Show();
		wvc.OpenWebView_Hikitsugi();
		Transform trf = browser.Transform;
		UIButton okButton = trf.Find("Button_OK").GetComponent<UIButton>();
		
		pageOpenedFromOutside = true;
		
		EventDelegate dlg = new EventDelegate(ManualTail);
		dlg.oneShot = true;
		okButton.onClick.Add(dlg);
	}
	
	public void ManualTail() {
		UIButton okButton = UIButton.current;
		
		pageOpenedFromOutside = false;
		deviceChangeWarning.Show();
	}
	
	public void DeviceChangeWarningNext() {
		// reuse code if it's still alive
		bool reuseCode = !string.IsNullOrEmpty(Common.userData.DeviceChangeCode) && TimeZone.IsValidTill(Common.userData.DeviceChangeCodeLimitAt);
		
		if (reuseCode) {
			updateDeviceChangeCodeDisplay();
		} else {
			StartCoroutine(deviceChangeWarningNextCommu());
		}
	}
	
	/// <summary>
	/// Publishes a new code; on failure the warning stays up. updateDeviceChangeCodeDisplay then
	/// reads Common.userData.DeviceChangeCode for display.
	/// </summary>
	private IEnumerator deviceChangeWarningNextCommu() {
		int connectID = Common.instance.gameAPI.PublishTakeoverCode();
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		
		if (Common.instance.gameAPI.PopResultCode(connectID) != GameAPIResult.ResultCode.SUCCESS) yield break;
		
		updateDeviceChangeCodeDisplay();
	}
	
	/// <summary>
	/// Hides the warning only when it is up, because UserInfoDevice reaches here without showing
	/// it.
	/// </summary>
	private void updateDeviceChangeCodeDisplay() {
		if (deviceChangeWarning.Active) deviceChangeWarning.Hide();
		
		Transform trf = deviceChange.Transform;
		UILabel label = trf.Find("Label_Code").GetComponent<UILabel>();
		// Splits the code into groups of four joined by spaces, then drops the trailing space.
		// Example: ABCDEFGHIJKL becomes ABCD EFGH IJKL. Substring takes four characters per step,
		// so the code length must be a multiple of four.
		StringBuilder sb = new StringBuilder();
		string code = Common.userData.DeviceChangeCode;
		for (int i = 0; i < code.Length; i += 4) {
			sb.Append(code.Substring(i, 4));
			sb.Append(' ');
		}
		sb.Length--;
		label.text = sb.ToString();
		deviceChange.Show();
	}
	
	/// <summary>
	/// Rebuilds the item-code list each time it opens. Only codes whose start-end window contains
	/// the current time are listed. Old rows are destroyed and itemLinks is cleared before new rows
	/// are bound.
	/// </summary>
	public void ItemCode() {
		// Filter出現期間外のデータを除く
		List<DataItemCode> validItemCodeList = new List<DataItemCode>();
		foreach (DataItemCode dic in Common.masterData.ItemCodeList) {
			if (TimeZone.IsValidBetween(dic.startAt, dic.endAt)) validItemCodeList.Add(dic);
		}
		
		//メニュー項目を生成
		if (menuItems != null) {
			foreach (GameObject go in menuItems) {
				Destroy(go);
			}
		}
		
		itemLinks.Clear();
		Transform trf = itemCode.Transform.Find("ClippingPanel");
		UIScrollView sv = trf.GetComponent<UIScrollView>();
		LinearSpawner spawner = trf.GetComponent<LinearSpawner>();
		// Rows are paired with validItemCodeList by index, so the spawner must return exactly
		// Count objects.
		menuItems = spawner.Spawn(menuItemPrefab, validItemCodeList.Count);
		
		EventDelegate dlg = new EventDelegate(MenuItemClicked);
		for (int i = 0; i <menuItems.Length; i++) {
			DataItemCode dic = validItemCodeList[i];
			
			trf = menuItems[i].transform;
			var button = trf.Find("Button").GetComponent<UIButton>();
			var label  = trf.Find("Label").GetComponent<UILabel>();
			
			button.onClick.Add(dlg);
			label.text = dic.campaignName;
			itemLinks.Add(button, dic.itemCodeId);
			
			// Pointing the row's drag handler at the list lets a drag that starts on a button
			// scroll the list.
			button.gameObject.GetComponent<UIDragScrollView>().scrollView = sv;
		}
		
		Vector3 v3 = Vector3.zero;
		
		// 大きさが変わった場合、リセット処理
		trf = itemCode.Transform.Find("ClippingPanel");
		UIPanel panel = trf.GetComponent<UIPanel>();
		trf = trf.parent;
		UISprite frame = trf.Find("Sprite_Frame").GetComponent<UISprite>();
		string[] disps = new string[] {"ClippingPanel", "Button_Close", "Label_Message", "Sprite_Title"};
		
		// Undoes the previous shrink before applying a new one: the frame regains formerDelta in
		// height and the listed children move up by half of it. Example: after a three-row pass
		// formerDelta is 324, so the height grows by 324 and each child rises 162.
		if (formerDelta != 0) {
			// 戻す
			int resetY = formerDelta / 2;
			frame = trf.Find("Sprite_Frame").GetComponent<UISprite>();
			frame.height += formerDelta;
			
			foreach (string s in disps) {
				Transform t = trf.Find(s);
				v3 = t.localPosition;
				v3.y += resetY;
				t.localPosition = v3;
			}
			
			formerDelta = 0;
		}
		
		// With five rows or fewer the frame shrinks. Example: three rows leave 6 - 3 = 3 empty
		// slots and padding 3 * 54 = 162. The frame loses 324 in height, the listed children move
		// down 162, and 324 is saved in formerDelta. Six or more rows keep the full size.
		if (menuItems.Length <= 5) {
			int emptyMenuItemCount = 6 - menuItems.Length;
			int padding = emptyMenuItemCount * 54;
			
			// 下に隙間を入れる
			emptyMenuItemCount = padding * 2;
			frame = trf.Find("Sprite_Frame").GetComponent<UISprite>();
			frame.height -= emptyMenuItemCount;
			
			foreach (string s in disps) {
				Transform t = trf.Find(s);
				v3 = t.localPosition;
				v3.y -= padding;
				t.localPosition = v3;
			}
			
			formerDelta = emptyMenuItemCount;
		}
		
		main.Hide();
		itemCode.GameObject.SetActive(true);
		sv.ResetPosition();
		itemCode.Show();
	}
	
	/// <summary>
	/// Reads the selected itemCodeId from itemLinks and the campaign name from the row's sibling
	/// Label, then fills the message. The code field and the shared flag are cleared so OK starts
	/// disabled.
	/// </summary>
	public void MenuItemClicked() {
		selectedEvent = itemLinks[UIButton.current];
		string eventName = UIButton.current.transform.parent.Find("Label").GetComponent<UILabel>().text;
		
		Transform trf = itemCodeInput.Transform;
		UILabel label = trf.Find("Label_Message").GetComponent<UILabel>();
		label.text = string.Format(Localization.Get("ItemCodeMessage"), eventName);
		
		UIInput input = trf.Find("Input_Code").GetComponent<UIInput>();
		input.value = string.Empty;
		inputSubmitButtonEnabled = false;
		
		itemCode.Hide();
		itemCodeInput.Show();
	}
	
	public void VerifyItemCode() {
		StartCoroutine(verifyItemCode());
	}
	
	/// <summary>
	/// Redeems the typed code for selectedEvent; on failure it returns with the input window still
	/// open. On success each bonus in master data with the same itemCodeId is granted and its
	/// effect shown.
	/// </summary>
	private IEnumerator verifyItemCode() {
		UIInput input = itemCodeInput.Transform.Find("Input_Code").GetComponent<UIInput>();
		int sendItemCodeBonusConnectID = Common.instance.gameAPI.SendItemCodeBonus(selectedEvent, input.value);
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		
		GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode(sendItemCodeBonusConnectID);
		if (rc != GameAPIResult.ResultCode.SUCCESS) yield break;
		
		// 一致するものが見つかった
		List<DataItemCodeBonus> bonusList = Common.masterData.ItemCodeBonusList.FindAll(s => s.itemCodeId == selectedEvent);
		foreach (DataItemCodeBonus dicb in bonusList) {
			Bonus b = Bonus.New(dicb.bonusType, dicb.bonus, dicb.bonusNum);
			b.Assign();
			b.ShowEffect();
		}
		
		// 一致するDataItemCodeを引いてきて
		DataItemCode dic = Common.masterData.ItemCodeList.Find(s => s.itemCodeId == selectedEvent);
		
		// The success window opens with the placeholder texture, and the campaign image is fetched
		// afterwards.
		Transform trf = itemCodeSuccess.Transform;
		UILabel name = trf.Find("Label_Name").GetComponent<UILabel>();
		UILabel content = trf.Find("Label_Content").GetComponent<UILabel>();
		UITexture txt = trf.Find("Texture_Content").GetComponent<UITexture>();
		name.text = dic.campaignName;
		content.text = dic.itemName;
		txt.mainTexture = Resources.Load<Texture>(transferingIcon);
		
		itemCodeInput.Hide();
		itemCodeSuccess.Show();
		
		// img_urlの画像をDLしtxtにはる
		fetchImage = new WWW("http://res.example/img/" + dic.imgUrl);
		yield return fetchImage;
		
		// A failed download, or a success window closed while waiting, disposes the request and
		// keeps the placeholder.
		if (!string.IsNullOrEmpty(fetchImage.error) || !trf.gameObject.activeInHierarchy) {
			fetchImage.Dispose();
			yield break;
		}
		
		// The texture is created at the UITexture's width and height; LoadImageIntoTexture then
		// fills it from the downloaded data.
		Texture2D texture = new Texture2D(txt.width, txt.height);
		fetchImage.LoadImageIntoTexture(texture);
		txt.mainTexture = texture;
	}
	
	/* 新しい方のユーザー情報画面 ここまで */
}
