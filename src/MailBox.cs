/*
 * Runs the inbox: a scrolling list of received mails plus four popup windows for reading and
 * answering them. Awake wraps the child windows and wires their buttons. Show and RefreshInbox
 * fetch the inbox from the server, and generateMails rebuilds up to ten list items, switching to a
 * recycling LoopList when there are more. A click maps the pressed button to a receiveBoxId
 * through mailIndex and picks a window by mail type. It pushes an event-layer id that each closing
 * path pops. Answers go to the server and are followed by a full refresh or a local mark-as-read
 * or delete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// メールBOX関係クラス。
/// 当人に送信されたメールのリストウインドウ系と
/// 個々のメールウインドウ達をコントロールする。
/// </summary>
public class MailBox : WindowCluster
{
	/* Private Definitions -------------------------------------------------- */
	
	// メールの内容を示す定数
	private enum MailType
	{
		/// <summary>
		/// Values are taken by casting UserReceiveBox.incentiveType. A number outside 1–6 raises no
		/// error: it reaches the selection window with the Yes label left as it was.
		/// </summary>
		UNKNOWN = 0,	// 未定義
		HEART_FAVOR = 1,	// ハート送信のお礼
		FRIEND_REQUEST = 2,	// 友達申請
		NOTIF_FROM_OP = 3,	// 運営からのお知らせ
		UNLOCK_REQUEST = 4,	// ロック解除のお礼
		HEART_REQUEST = 5,	// ハートのお願い
		UNLOCK_FAVOR = 6,	// ロック解除のお願い
	}



	/* Private Constants ---------------------------------------------------- */

	private const string mailItemPrefabPath = "Prefabs/Friend/MailItemUnited";
	/// <summary>
	/// Loaded in Awake and used as the fixed avatar for NOTIF_FROM_OP mails.
	/// </summary>
	private const string zalrotecIconPath = "Sprites/Avatar_ZalroTec";



	/* Private Members ------------------------------------------------------ */

	// リソース類
	private static Color cRead;	// 既読メールの表示色。
	/// <summary>
	/// Loaded once in Awake and spawned for every list rebuild.
	/// </summary>
	private GameObject mailItemPrefab;

	// ウインドウ
	private Window main;
	private Window mail;	// 通常メール
	private Window mailFriend;	// 友達申請のメール
	private Window mailThree;	// YESかNOか選択させるメール
	private Window gateSent;	// ロック解除のお願いを送りましたよー

	/// <summary>
	/// The spawned list items, never more than ten. With a LoopList, an item's index here is not
	/// its index in UserReceiveBoxList.
	/// </summary>
	private GameObject[] mails;

	// ウインドウ内NGUI構造操作用辞書
	private Dictionary<UIButton, int> mailIndex = new Dictionary<UIButton, int>();
	private Sprite zalrotecIcon = null;

	// 個々のメールのメール内容操作系メンバ変数
	private int selectedMail = -1;	// 選択したメールのID。
	/// <summary>
	/// Set when a mail is opened. MailThreeNo and MailThreeYes read it later to choose between
	/// marking read, sending a heart or sending an unlock.
	/// </summary>
	private MailType selectedMailType = MailType.UNKNOWN;	// 選んだメールの種別

	// メール描画用スクロールビュー
	private LoopList mailList;

	// 呼び方フラグ
	private bool inboxCalledFromOutside;



	/* Accessors ------------------------------------------------------------ */
	
	public static MailBox Inst ()
	{
		return Get<MailBox>();
	}



	/* MonoBehaviour Messages ----------------------------------------------- */
	
	static MailBox ()
	{
		UniversalConstants.PrefabIndex[typeof(MailBox)] = "Prefabs/UI/MailBox";

		// 静的フィールド初期化
		cRead = new Color(0.5f, 0.5f, 0.5f);	//50%グレーで既読扱いで表示。
	}


	/// <summary>
	/// Each Window wraps a child of this prefab. Every button handler below ends by hiding its
	/// window and popping one id from eventLayerStackIdStack.
	/// </summary>
	private void Awake ()
	{
		mailItemPrefab = Resources.Load<GameObject>(mailItemPrefabPath);
		zalrotecIcon = Resources.Load<Sprite>(zalrotecIconPath);
		
		Transform t = this.transform;

		// 対象Prefab内の各要素取り出し
		this.main = new Window(this, t.Find("Inbox"));
		this.mail = new Window(this, t.Find("Mail"));
		this.mailFriend = new Window(this, t.Find("MailFriend"));
		this.mailThree = new Window(this, t.Find("MailThree"));
		this.gateSent = new Window(this, t.Find("GateSent"));

		// 主系イベントのセットアップ
		// main
		t = this.main.Transform;
		UIButton uiCloseMain = t.Find("Button_Close").GetComponent<UIButton>();
		UIButton uiDeleteAllMain = t.Find("Button_DeleteAll").GetComponent<UIButton>();
		UIButton uiAcquireAllMain = t.Find("Button_AcquireAll").GetComponent<UIButton>();
		uiCloseMain.onClick.Add(new EventDelegate(this.InboxClose));
		uiDeleteAllMain.onClick.Add(new EventDelegate(this.InboxDeleteAll));
		uiAcquireAllMain.onClick.Add(new EventDelegate(this.InboxAcquireAll));

		//mail
		t = this.mail.Transform;
		UIButton uiDelete_mail = t.Find("Button_Delete").GetComponent<UIButton>();
		UIButton uiOK_mail = t.Find("Button_OK").GetComponent<UIButton>();
		UIButton uiClose_mail = t.Find("Button_Close").GetComponent<UIButton>();
		// OK and Close share one delegate, so closing a plain mail either way marks it read.
		EventDelegate okDelegateMail = new EventDelegate(this.MailOK);	// 解りやすさのためだけに作った
		uiDelete_mail.onClick.Add(new EventDelegate(this.MailDelete));
		uiOK_mail.onClick.Add(okDelegateMail);	// 解りやすさのためだけに作った
		uiClose_mail.onClick.Add(okDelegateMail);	// 解りやすさのためだけに作った

		// mailThree
		t = this.mailThree.Transform;
		UIButton uiClose_mailThree = t.Find("Button_Close").GetComponent<UIButton>();
		UIButton uiDelete_mailThree = t.Find("Button_Delete").GetComponent<UIButton>();
		UIButton uiYes_mailThree = t.Find("Button_Yes").GetComponent<UIButton>();
		uiClose_mailThree.onClick.Add(new EventDelegate(this.MailThreeNo));
		uiDelete_mailThree.onClick.Add(new EventDelegate(this.MailThreeDelete));
		uiYes_mailThree.onClick.Add(new EventDelegate(this.MailThreeYes));

		// mailFriend
		t = this.mailFriend.Transform;
		UIButton uiDecline_mailFriend = t.Find("Button_Decline").GetComponent<UIButton>();
		UIButton uiAdmit_mailFriend = t.Find("Button_Admit").GetComponent<UIButton>();
		UIButton uiClose_mailFriend = t.Find("Button_Close").GetComponent<UIButton>();
		uiDecline_mailFriend.onClick.Add(new EventDelegate(this.MailFriendDecline));
		uiAdmit_mailFriend.onClick.Add(new EventDelegate(this.MailFriendAdmit));
		// Closing a friend request only hides it; no server call is made and the mail stays in the
		// list.
		uiClose_mailFriend.onClick.Add(new EventDelegate(delegate () {
			GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackIdStack.Pop());
			this.mailFriend.Hide();
		}));
		// 閉じる処理

		// gateSent
		t = this.gateSent.Transform;
		// Both buttons share this delegate, which refreshes the inbox from the server after
		// closing.
		EventDelegate backDelegateGateSent = new EventDelegate(delegate () {
			this.gateSent.Hide();
			GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackIdStack.Pop());
			this.RefreshInbox();	// 即座にRefresh
		});
		UIButton uiClose_gateSent = t.Find("Button_Close").GetComponent<UIButton>();
		UIButton uiOK_gateSent = t.Find("Button_OK").GetComponent<UIButton>();
		uiClose_gateSent.onClick.Add(backDelegateGateSent);
		uiOK_gateSent.onClick.Add(backDelegateGateSent);
	}




	/* Public Methods ------------------------------------------------------- */

	/// <summary>
	/// 受信ボックス開く係。
	/// つまり本メソッドはMailboxを表示するまで。
	/// メールをポンポン閉じては押しポンポン閉じては押しできる、ユーザーに委ねた進行でユーザー誘導を行う。
	/// </summary>
	public void Show(bool inboxCalledFromFriend = false)	// フレンドからの呼び方フラグをboolで取る
	{
		// The flag is the inverse of the argument. When opened from the friend screen,
		// generateMails closes the Friend window and InboxClose shows it again.
		inboxCalledFromOutside = !inboxCalledFromFriend;
		StartCoroutine(this.mainInboxCommu(false));
	}
	public void RefreshInbox ()
	{
		StartCoroutine(this.mainInboxCommu(true));
	}

	/// <summary>
	/// Waits while the API reports IsLoading, then pops the result for this connection id. On any
	/// failure the coroutine just stops and the list keeps its old contents. A refresh rebuilds the
	/// list without showing the window or pushing a layer again.
	/// </summary>
	private IEnumerator mainInboxCommu (bool refresh)
	{
		int getAllUserReceiveBoxConnectID = Common.instance.gameAPI.GetAllUserReceiveBox();
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		if (Common.instance.gameAPI.PopResultCode(getAllUserReceiveBoxConnectID)
			!= GameAPIResult.ResultCode.SUCCESS) yield break;

		this.generateMails();
		if (!refresh) {
			this.main.Show();
			this.clenchLayer(this.main);
			FlyingMessage.Push(Localization.Get("FlyingMsgInbox"));
		}
	}

	private void generateMails ()
	{
		// Mailboxコネクトから流用。

		// ※メール番号とプレイヤーの持つ受信箱に詰まったレコードの番号はシームレスに繋がってる保証ないし※

		// 友達一覧召喚して、強行で閉じたので
		// いったん一覧召喚して閉じたので、冗長ではあるが、改めて一覧召喚を行わなければならない

		if (!inboxCalledFromOutside) {
			Friend.Inst ().Close ();
		}

		// オブジェ削除
		if (this.mails != null) {
			foreach (GameObject mail in this.mails) {
				Destroy(mail);
			}
			this.mails = null;
		}

		// カウント取得、最大値確定
		int MailCount = Common.userData.UserReceiveBoxList.Count;
		// Only ten objects are made for a long inbox. For example, 25 mails give 10 items, and the
		// LoopList below scrolls them over all 25 records.
		bool hasLoopList = (MailCount > 10);
		if (hasLoopList) {
			MailCount = 10;
		}

		// 辞書クリア
		this.mailIndex.Clear();

		// 対象Prefab内の各要素取り出し
		Transform uiScroll = main.Transform.Find("ClippingPanel");

		// ループリスト削除
		if (this.mailList != null) {
			this.mailList.Suicide();
			this.mailList = null;
		}

		// メールリスト生成
		UIScrollView uiScrollView = uiScroll.GetComponent<UIScrollView>();
		LinearSpawner linearSpawner = uiScroll.GetComponent<LinearSpawner>();
		// The spawn origin's x is 0 for up to four items and -3 beyond that.
		linearSpawner.ori.x = MailCount <= 4 ? 0 : -3;

		EventDelegate mailItemClickedDelegate = new EventDelegate(this.MailItemClicked);
		this.mails = linearSpawner.Spawn(this.mailItemPrefab, MailCount);
		for (int i = 0; i < MailCount; ++i) {
			UserReceiveBox mail = Common.userData.UserReceiveBoxList[i];
			GameObject mailObj = this.mails[i];
			Transform t = mailObj.transform;
			UIButton uiMailButton = t.GetComponent<UIButton>();
			UIButton uiOpenButton = t.Find("Button_Open").GetComponent<UIButton>();
			uiMailButton.onClick.Add(mailItemClickedDelegate);
			uiOpenButton.onClick.Add(mailItemClickedDelegate);
			// Both the row and its Open button map to the same id. Dictionary.Add throws on an
			// existing key, so the Clear above must run before this loop.
			this.mailIndex.Add(uiMailButton, mail.receiveBoxId);
			this.mailIndex.Add (uiOpenButton, mail.receiveBoxId);
			this.fillMail(mail, t);
		}

		// ループリストの場合
		this.main.GameObject.SetActive(true);
		uiScrollView.ResetPosition();
		if (hasLoopList) {
			// Called with a recycled item and a list index. It refills the item and overwrites the
			// item's two mailIndex entries by indexer, because the keys already exist.
			this.mailList = uiScrollView.gameObject.AddComponent<LoopList>();
			this.mailList.Setup(this.mails, Common.userData.UserReceiveBoxList.Count,
			               uiScrollView, uiScrollView.verticalScrollBar as UIScrollBar,
			               delegate(Transform t, int idx) {
				UserReceiveBox mail = Common.userData.UserReceiveBoxList[idx];
				this.fillMail(mail, t);
				UIButton uiMailButton = t.GetComponent<UIButton>();
				UIButton uiOpenButton = t.Find("Button_Open").GetComponent<UIButton>();
				this.mailIndex[uiMailButton] = mail.receiveBoxId;
				this.mailIndex[uiOpenButton] = mail.receiveBoxId;
			});
			// The scroll bar is detached from the scroll view once the LoopList has taken it.
			uiScrollView.verticalScrollBar = null;	// LoopListがScrollBarを操作するので分捕る
		}
	}

	// メールの内容をセットアップ
	private void fillMail (UserReceiveBox mail, Transform t)
	{
		// 送り手の種別で表示する部分を変える
		GameObject mailAppended = t.Find("Appended").gameObject;
		GameObject mailOrdinary = t.Find("Ordinary").gameObject;
		MailType mailType = (MailType)mail.incentiveType;
		// Only HEART_FAVOR mails use the Appended layout; every other type shows Ordinary.
		bool requested = mailType == MailType.HEART_FAVOR;
		mailAppended.SetActive(requested);
		mailOrdinary.SetActive(!requested);

		// ラベルを確保
		UILabel senderLabel = t.Find("Label_Sender").GetComponent<UILabel>();
		UILabel timeLabel = t.Find("Label_Time").GetComponent<UILabel>();
		UILabel titleLabel = t.Find("Label_Title").GetComponent<UILabel>();

		// ラベルをセットアップ
		senderLabel.text = mail.sender;
		timeLabel.text = mail.passAt;
		titleLabel.text = mail.title;

		// 開封済み？
		Color col = mail.readFlag ? cRead : Color.white;
		// Read mails get 50% grey labels, unread ones white.
		senderLabel.color = col;
		timeLabel.color = col;
		titleLabel.color = col;
		
		// 運営からのお知らせの場合固定のアバターを使用
		if (mailType != MailType.NOTIF_FROM_OP) {
			Avatar.FillAvatar(t, mail.bpSetId);
		}
		else {
			UI2DSprite uiAvatar = t.Find("Sprite2D_Avatar").GetComponent<UI2DSprite>();
			uiAvatar.sprite2D = zalrotecIcon;
			// The fixed icon is forced to 97 by 97.
			uiAvatar.width = uiAvatar.height = 97;
		}
	}

	// ウインドウ処理
	public void InboxClose ()	// Main
	{
		// Pops the top event-layer id. The flag is cleared only after the Friend window may have
		// been reopened.
		this.main.Hide();
		InboxUpdater.Inst.FireEvent();
		FlyingMessage.Retrieve();
		
		Debug.Log ("inboxCalledFromOutside: " + inboxCalledFromOutside);
		GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackIdStack.Pop());
		FlyingMessage.Retrieve();
		if (!inboxCalledFromOutside) {
			Friend.Inst ().Show ();
		}
		inboxCalledFromOutside = false;
	}

	public void InboxDeleteAll () // Main
	{
		StartCoroutine(inboxDeleteAllCommu());
	}

	private IEnumerator inboxDeleteAllCommu ()
	{
		// On success the whole list is fetched again instead of being edited locally.
		int deleteAlreadyReadConnectID = Common.instance.gameAPI.DeleteAllredyRead();
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		if (Common.instance.gameAPI.PopResultCode(deleteAlreadyReadConnectID)
				!= GameAPIResult.ResultCode.SUCCESS) yield break;
		
		this.RefreshInbox();	// 即座に
	}

	public void InboxAcquireAll ()	// Main
	{
		StartCoroutine(inboxAcquireAllCommu());
	}

	private IEnumerator inboxAcquireAllCommu ()
	{
		// After collecting hearts, the life display is animated. CheckHeartRecovered runs only
		// after the animation stops being Busy, and the list is refreshed last.
		int getAllHeartConnectID = Common.instance.gameAPI.GetAllHeart();
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		if (Common.instance.gameAPI.PopResultCode(getAllHeartConnectID)
				!= GameAPIResult.ResultCode.SUCCESS) yield break;

		var status = FindObjectOfType<StatusControllerNGUI>();
		if (status != null) {
			status.UpdateLifeWithEffect();
			while (status.Busy) yield return 0;
			status.CheckHeartRecovered();
		}

		this.RefreshInbox();
	}

	// メールを開けて内容を表示。
	public void MailItemClicked ()
	{
		StartCoroutine(mailItemClickedCommu());
	}

	/// <summary>
	/// UIButton.current is the button whose click is being handled, so it is read before the first
	/// yield. A Dictionary lookup throws if the button was never registered in mailIndex.
	/// </summary>
	public IEnumerator mailItemClickedCommu ()
	{
		// this.mailIndexはこのスライドドラムのメールが入っている辞書。
		// UIButton.currentは押されたボタンなので、そこからメールのIDを引く。
		int receiveBoxId = this.mailIndex[UIButton.current];
		
		// メールの内容を見る前にユーザー情報を最新にしてした方が良いので
		// ユーザー情報を新しくする。しかし、クリスタルの流動を確認すれば、既読処理が走ったかどうか確認待つでよろしい。
		int before = Common.userData.Crystal;
		int getUserReceiveBoxConnectID = Common.instance.gameAPI.GetUserReceiveBox(receiveBoxId);
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		if (Common.instance.gameAPI.PopResultCode(getUserReceiveBoxConnectID)
				!= GameAPIResult.ResultCode.SUCCESS) yield break;
		// The crystal count taken before the fetch shows whether opening the mail changed it. Only
		// then is the crystal effect played.
		if (Common.userData.Crystal != before) {
			FindObjectOfType<StatusControllerNGUI>().UpdateCrystalWithEffect();
		}

		// IDを格納し
		this.selectedMail = receiveBoxId;

		// 対象のメールのメタデータを入手
		UserReceiveBox mail =
				Common.userData.UserReceiveBoxList.Find((m) => m.receiveBoxId == this.selectedMail);
		this.selectedMailType = (MailType)mail.incentiveType;

		// これらを初期化する、初期化しないと、閉じられない、ってなる。
		Window w = null;
		UILabel message = null;
		// Stays false except for plain mails, whose message label sits in a scrolling
		// ClippingPanel.
		bool reset = false;				// 通常型メールの場合のみスクロール位置を初期化

		// メール全体の処理
		MailType thisMailType = (MailType)mail.incentiveType;
		if (thisMailType == MailType.FRIEND_REQUEST) {
			// 友達申請のメール
			int searchFriendConnectID = Common.instance.gameAPI.SearchFriend(mail.noticeUserId);
			while (Common.instance.gameAPI.IsLoading) yield return 0;
			// On failure, except for TIME_OUT, UNKNOWN, MAINTENANCE and VERSION_UP, a user friend
			// entry is popped so none is left pending. Either way no window opens.
			GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode(searchFriendConnectID);
			if (rc != GameAPIResult.ResultCode.SUCCESS) {
				if (rc != GameAPIResult.ResultCode.TIME_OUT &&
					rc != GameAPIResult.ResultCode.UNKNOWN &&
					rc != GameAPIResult.ResultCode.MAINTENANCE && rc != GameAPIResult.ResultCode.VERSION_UP) {
					Common.userData.PopUserFriend();
				}
				yield break;
			}
			// メールの内容をUI構築ロジックに渡して構築、この時点でUIを構築させる。
			UserFriend uf = Common.userData.PopUserFriend();
			// The friend entry returned by the successful search fills the friend-request window.
			w = this.mailFriend;
			uf.FillForm(w.Transform);
		} else if (thisMailType == MailType.NOTIF_FROM_OP ||
			(thisMailType == MailType.UNLOCK_FAVOR && mail.readFlag)) {
			// ロック解除のゲート通行要望送信後処理はとりあえずUNLOCK_FAVORで判定するぜ
			w = this.mail;
			reset = true;
		} else {
			// それ以外のメールは選択系
			w = this.mailThree;
			// Thanks-type mails and request-type mails get different Yes wording; spacingX 3 is
			// used for the request wording.
			UILabel positive = w.Transform.Find("Label_Yes").GetComponent<UILabel>();
			switch (thisMailType) {
			case MailType.HEART_FAVOR:
			case MailType.UNLOCK_REQUEST:	// 感謝
				positive.text = Localization.Get("GratitudePositive");
				positive.spacingX = 0;
				break;
			case MailType.HEART_REQUEST:	// 欲求
			case MailType.UNLOCK_FAVOR:
				positive.text = Localization.Get("FavorPositive");
				positive.spacingX = 3;	// 一行全角8文字で調整
				break;
			}
			// ハート贈答後はハートが一つ増えている筈を反映し増やすよ。
			if (thisMailType == MailType.HEART_FAVOR) {
				// The life display updates only when a HEART_FAVOR mail is opened, because the
				// heart is added by this fetch.
				var status = FindObjectOfType<StatusControllerNGUI>();
				if (status != null) {
					status.UpdateLifeWithEffect();
					status.CheckHeartRecovered();
					while (status.Busy) yield return 0;
				}
			}	// This is right, heart has not increased until this moment. Now it's later than it.
		}
		
		// メールの内容をセットアップ
		Transform t = w.Transform;
		UILabel title = t.Find("Label_Title").GetComponent<UILabel>();
		message = t.Find(reset ? "ClippingPanel/Label_Message" : "Label_Message").GetComponent<UILabel>();
		title.text = mail.sender;
		// Turns the two characters backslash and n in the server text into real line breaks.
		message.text = mail.message.Replace("\\n", "\n");

		// スクロール位置とコライダーを初期化
		if (reset) {
			// The window is activated first so the scroll reset and collider resize see active
			// widgets.
			w.GameObject.SetActive(true);
			t.Find("ClippingPanel").GetComponent<UIScrollView>().ResetPosition();
			message.ResizeCollider();
		}

		// 表示
		w.Show();
		// One id is pushed per opened mail. Every closing path pops exactly one, which keeps this
		// stack matched to the open windows.
		this.eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(w.GameObject));
	}

	// 「UiMail」の削除ボタンイベント
	public void MailDelete ()
	{
		StartCoroutine(mailDeleteCommu());
	}

	private IEnumerator mailDeleteCommu ()
	{
		// Uses the id stored when the mail was opened. After success the mail is removed locally
		// by delete instead of by a server refresh.
		int deleteReceiveBoxConnectID = Common.instance.gameAPI.DeleteReceiveBox(this.selectedMail);
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		if (Common.instance.gameAPI.PopResultCode(deleteReceiveBoxConnectID)
				!= GameAPIResult.ResultCode.SUCCESS) yield break;

		this.mail.Hide();
		GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackIdStack.Pop());
		this.delete();
	}

	// メールを見てOK押した時
	public void MailOK ()
	{
		// Marks read locally only; the list is not fetched again.
		this.mail.Hide();
		GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackIdStack.Pop());
		this.markAsRead();
	}

	/// <summary>
	/// 友達リンクの申請を拒否。
	/// </summary>
	public void MailFriendDecline ()
	{
		StartCoroutine(mailFriendDeclineCommu());
	}
	public IEnumerator mailFriendDeclineCommu ()
	{
		UserReceiveBox mail =
			Common.userData.UserReceiveBoxList.Find((m) => m.receiveBoxId == this.selectedMail);
		// The mail is found again by selectedMail to get the sender's id for the server call.
		int disapproveFriendConnectID = Common.instance.gameAPI.DisapproveFriend(mail.noticeUserId);
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		if (Common.instance.gameAPI.PopResultCode(disapproveFriendConnectID)
				!= GameAPIResult.ResultCode.SUCCESS) yield break;
		
		this.mailFriend.Hide();
		GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackIdStack.Pop());
		this.RefreshInbox();	// 即座に
	}

	/// <summary>
	/// 友達リンクの申請を承認。
	/// </summary>
	public void MailFriendAdmit ()
	{
		StartCoroutine(mailFriendAdmitCommu());
	}
	private IEnumerator mailFriendAdmitCommu ()
	{
		UserReceiveBox mail =
			Common.userData.UserReceiveBoxList.Find((m) => m.receiveBoxId == this.selectedMail);
		int approveFriendConnectID = Common.instance.gameAPI.ApproveFriend(mail.noticeUserId);
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		// The same error rule as the search: a friend entry is popped on failure except for the
		// four listed codes.
		GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode(approveFriendConnectID);
		if (rc != GameAPIResult.ResultCode.SUCCESS) {
			if (rc != GameAPIResult.ResultCode.TIME_OUT && rc != GameAPIResult.ResultCode.UNKNOWN &&
			    rc != GameAPIResult.ResultCode.MAINTENANCE && rc != GameAPIResult.ResultCode.VERSION_UP) {
				Common.userData.PopUserFriend();
			}
			yield break;
		}
		
		this.mailFriend.Hide();
		GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackIdStack.Pop());
		this.RefreshInbox();	// 即座に
	}

	/// <summary>
	/// メールスリー、"mailThree"が削除ボタンを押された。
	/// </summary>
	public void MailThreeDelete ()
	{
		StartCoroutine(mailThreeDeleteCommu());
	}

	private IEnumerator mailThreeDeleteCommu ()
	{
		int deleteReceiveBoxConnectID = Common.instance.gameAPI.DeleteReceiveBox(this.selectedMail);
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		if (Common.instance.gameAPI.PopResultCode(deleteReceiveBoxConnectID)
				!= GameAPIResult.ResultCode.SUCCESS) yield break;
		
		this.mailThree.Hide();
		GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackIdStack.Pop());
		this.delete();
	}

	/// <summary>
	/// MailThree, "mailThree"がNo　ボタンを押された。
	/// </summary>
	public void MailThreeNo ()
	{
		this.mailThree.Hide();
		GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackIdStack.Pop());
		// Only HEART_FAVOR, HEART_REQUEST and UNLOCK_REQUEST are marked read. An unread
		// UNLOCK_FAVOR keeps its unread colour.
		if (this.selectedMailType == MailType.HEART_FAVOR ||
			this.selectedMailType == MailType.HEART_REQUEST ||
			this.selectedMailType == MailType.UNLOCK_REQUEST)
			this.markAsRead();
	}

	/// <summary>
	/// MailThree, "mailThree"がYESボタンを押された。
	/// </summary>
	public void MailThreeYes ()
	{
		StartCoroutine(mailThreeYesCommu());
	}

	private IEnumerator mailThreeYesCommu ()
	{
		// メールの送り主に対しハートを送る
		UserReceiveBox urb =
			Common.userData.UserReceiveBoxList.Find((m) => m.receiveBoxId == this.selectedMail);
		int connectID = 0;
		// UNLOCK_FAVOR sends an unlock with the mail's id; every other type sends a heart to the
		// sender.
		if (selectedMailType != MailType.UNLOCK_FAVOR) {
			connectID = Common.instance.gameAPI.SendHeart(urb.noticeUserId);
		} else {
			connectID = Common.instance.gameAPI.SendUnlock(urb.noticeUserId, urb.receiveBoxId);
		}
		while (Common.instance.gameAPI.IsLoading) yield return 0;
		if (Common.instance.gameAPI.PopResultCode(connectID)
				!= GameAPIResult.ResultCode.SUCCESS) {
			// On failure MailThreeNo hides the window and pops its layer id, so returning here
			// leaves the stack balanced.
			this.MailThreeNo();
			yield break;
		}

		StatusControllerNGUI status = FindObjectOfType<StatusControllerNGUI>();
		if (status != null) {
			status.UpdateFriendPointWithEffect();
		}

		
		this.mailThree.Hide();
		GuiCameraLayerMaskManager.DrawOut(this.eventLayerStackIdStack.Pop());
		this.RefreshInbox();
	}



	/* Private Methods ------------------------------------------------------ */

	private void markAsRead ()
	{
		// Finds which item shows the selected mail. Without a LoopList, the list index is the item
		// index. With one, CursorUp is subtracted to get the visible slot, and the items are
		// sorted top to bottom by y to map that slot to an object. For example, list index 12 with
		// CursorUp 10 is slot 2, the third-highest item.
		int total = Common.userData.UserReceiveBoxList.FindIndex((s) => s.receiveBoxId == this.selectedMail);
		if (this.mailList != null) {	// LoopList
			total -= this.mailList.CursorUp; // 枠のCursorUp
			Vector2[] sortHelper = new Vector2[this.mails.Length];
			for (int i = 0; i < this.mails.Length; ++i) {
				sortHelper[i] = new Vector2(i, this.mails[i].transform.localPosition.y);
			}
			System.Array.Sort(sortHelper,
			                  delegate (Vector2 v1, Vector2 v2) {
				return (int)(v2.y - v1.y);
			});
			total = (int)sortHelper[total].x;
		}

		Transform t = this.mails[total].transform;
		UILabel senderLabel = t.Find("Label_Sender").GetComponent<UILabel>();
		UILabel timeLabel = t.Find("Label_Time").GetComponent<UILabel>();
		UILabel titleLabel = t.Find("Label_Title").GetComponent<UILabel>();
		senderLabel.color = cRead;
		timeLabel.color = cRead;
		titleLabel.color = cRead;
	}

	private void delete ()
	{
		// 選択したメールのメタデータを捜して
		UserReceiveBox mail =
				Common.userData.UserReceiveBoxList.Find((m) => m.receiveBoxId == this.selectedMail);
		// A mail already gone from the list leaves everything unchanged.
		if (mail == null) return;
		// リストから抹消する
		Common.userData.UserReceiveBoxList.Remove(mail);

		// スクロールバーのマジックナンバー事変である程度は抑えようぜ
		GameObject uiScroll = this.main.Transform.Find("ClippingPanel").gameObject;
		UIScrollView uiScrollView = uiScroll.GetComponent<UIScrollView>();
		bool isLoopList = this.mailList != null;
		// The scroll position is saved before the rebuild and restored afterwards.
		float nowVPos = isLoopList ? this.mailList.Value : uiScrollView.verticalScrollBar.value;

		// メールボックスのリフレッシュ
		this.generateMails();

		// スクロールバーのセットアップ
		if (this.mailList != null) {
			this.mailList.Value = nowVPos;
		} else if (!isLoopList) {
			// With fewer than five items left, the scroll bar goes back to the top.
			uiScrollView.verticalScrollBar.value = this.mails.Length < 5 ? 0 : nowVPos;
		}
	}

	/// <summary>
	/// Shortens a string to a Shift_JIS byte budget. Text within the limit is returned as is.
	/// Otherwise bytes are reserved for the ellipsis and characters are added while they fit. For
	/// example, six full-width kana take 12 bytes; with limit 10 the ellipsis leaves 8, so four
	/// kana are kept and the ellipsis is appended.
	/// </summary>
	private string trimStringJIS (string origin, int limit)
	{
		var sjis = Encoding.GetEncoding("Shift_JIS");
		int bc = sjis.GetByteCount(origin);
		if (bc <= limit) return origin;

		string s = string.Empty;
		int c = 0;	// byte count
		const string _dot3 = "…";
		int _dot3len = sjis.GetByteCount(_dot3);
		limit -= _dot3len;
		foreach(char cs in origin) {
			int cn = sjis.GetByteCount(new char[] {cs});
			if (c + cn > limit) {
				break;
			}
			c += cn;
			s += cs;
		}
		s += _dot3;
		return s;
	}
}
