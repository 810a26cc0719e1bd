/*
 * Offers, after a clear, to send a friend request to the user in UserHelp, using two windows:
 * Apply asks and Done confirms. Show claims the layer and either opens Apply or skips straight to
 * Next. Yes runs the request coroutine and swaps to Done on success. No, Close and OK each hide
 * their window and call Next, which releases the layer and re-enables the result screen buttons.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// クリア後に表示されるフレンド申請ダイアログです。
/// </summary>
public class PassbyAssistant : WindowCluster
{
	#region メンバ変数
	private Window main;
	private Window done;
	#endregion

	static PassbyAssistant()
	{
		// Registers this type's prefab path in the shared index before any instance is requested.
		UniversalConstants.PrefabIndex[typeof(PassbyAssistant)] = "Prefabs/Stage/UI/Assistant";
	}
	
	#region インスタンスメソッド

	/// <summary>
	/// このダイアログのシングルトンインスタンスを返します。
	/// </summary>
	/// <returns></returns>
	public static PassbyAssistant Inst()
	{
		return Get<PassbyAssistant>();
	}

	/// <summary>
	/// ウィンドウの作成とボタンのイベントの設定を行います。
	/// </summary>
	private void Awake()
	{
		//インスタンス状態の作成
		Transform t = transform;
		main = new Window(this, t.Find("Apply"));
		done = new Window(this, t.Find("Done"));

		//ボタンへのイベントの設定
		t = main.Transform;
		UIButton yesButton = t.Find("Button_Yes").GetComponent<UIButton>();
		UIButton noButton = t.Find("Button_No").GetComponent<UIButton>();
		yesButton.onClick.Add(new EventDelegate(ApplyYes));
		noButton.onClick.Add(new EventDelegate(() => {
			main.Hide();
			Next();
		}));

		t = done.Transform;
		UIButton closeButton = t.Find("Button_Close").GetComponent<UIButton>();
		UIButton okButton = t.Find("Button_OK").GetComponent<UIButton>();
		EventDelegate GoNext = new EventDelegate(() => {
			done.Hide();
			Next();
		});
		closeButton.onClick.Add(GoNext);
		okButton.onClick.Add(GoNext);
	}

	/// <summary>
	/// UserHelpのデータでラベル等を初期化する
	/// </summary>
	private void init()
	{
		UserHelp help = Common.userData.UserHelp;
		Transform t = main.Transform;

		UILabel nameLabel = t.Find("Label_Name").GetComponent<UILabel>();
		UILabel levelLabel = t.Find("Label_Level").GetComponent<UILabel>();
		UILabel progressLabel = t.Find("Label_Progress").GetComponent<UILabel>();

		nameLabel.text = help.name;
		levelLabel.text = help.level.ToString();
		// The shown progress is one past the stored last stage id; for example, 9 displays as 10.
		progressLabel.text = (help.lastStageId + 1).ToString();

		Avatar.FillAvatar(t, help.bpSetId);	// アバター
	}

	/// <summary>
	/// 外部から表示メソッド自体を呼び出すためのメソッドです。
	/// </summary>
	public void Show()
	{
		clenchLayer(main);
		if (Common.userData.UserHelp.isFriendApply) {
			main.Show();
			init();
		} else {
			// 申請しようがない
			Next();
		}
	}
	#endregion
	#region イベント処理
	/// <summary>
	/// 承認が押された時の動作です。実際のフレンド申請はここから呼び出す。
	/// </summary>
	public void ApplyYes()
	{
		StartCoroutine(applyYesCommu());
	}

	private IEnumerator applyYesCommu()
	{
		//通信起動
		int applyFriendConnectID = Common.instance.gameAPI.ApplyFriend(Common.userData.UserHelp.userId);
		// Polls the shared loading flag each frame rather than the request id, then pops the
		// result by that id.
		while (Common.instance.gameAPI.IsLoading) {
			yield return null;
		}
		
		GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode(applyFriendConnectID);
		// On any code other than SUCCESS the Apply window stays open, so the user can press Yes
		// again or press No.
		if (rc != GameAPIResult.ResultCode.SUCCESS) {
			// 申請の結果が異常終了
			yield break;
		}
		
		//ダイアログ表示変更
		main.Hide();
		done.Show();
	}

	/// <summary>
	/// 結果画面のボタンを有効にする。
	/// </summary>
	public void Next()
	{
		releaseLayer();
		ResultInfo ri = FindObjectOfType<ResultInfo>();
		ri.EnableButtons(true);
	}
	#endregion
}
