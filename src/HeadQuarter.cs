/*
 * Shared logic for the base-upgrade window, built from three child windows: Main, Shortage and
 * Success. Show redraws the window, pushes an input layer and opens Main. Close releases the
 * layer. Upgrade checks gold locally. When gold is short it switches to Shortage. Otherwise it
 * runs the level-up request, waits for it and then moves to Success.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 本部 (ベースレベル) 強化ウインドウの共通部分．ゴールド (DataUserBase.nextGold) を払って次のレベルへ上げる．
/// レベルが上がると敵を倒した時の加点 (addPoint) とフィーバー時間 (addFeverTime) が増える．
/// ゴールドが足りなければ通信せずに不足の窓を出し，そこからゴールドを買える．
/// </summary>
public abstract class HeadQuarter : WindowCluster {
	protected Window main;
	private Window shortage;	// ゴールド不足
	private Window success;		// 強化できた
	private StatusControllerNGUI status;

	protected virtual void Awake() {
		status = FindObjectOfType<StatusControllerNGUI>();

		Transform t = transform;
		main = new Window(this, t.Find("Main"));
		shortage = new Window(this, t.Find("Shortage"));
		success = new Window(this, t.Find("Success"));

		t = main.Transform;
		t.Find("Button_Close").GetComponent<UIButton>().onClick.Add(new EventDelegate(Close));
		t.Find("Button_Upgrade").GetComponent<UIButton>().onClick.Add(new EventDelegate(Upgrade));

		t = shortage.Transform;
		addWindowTransfer(t.Find("Button_Close").GetComponent<UIButton>(), shortage, main);
		// ゴールドを買い終えると StatusControllerNGUI が Refresh を呼ぶ
		t.Find("Button_Buy").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate() {
			shortage.Hide();
			main.Show();
			status.GoldPurchaseClicked();
		}));

		t = success.Transform;
		addWindowTransfer(t.Find("Button_OK").GetComponent<UIButton>(), success, main);
	}

	public void Show() {
		Refresh();
		// The pushed ID is kept so that Close can undo it through releaseLayer.
		eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(gameObject));
		main.Show();
	}

	public void Close() {
		releaseLayer();
		main.Hide();
	}

	/// <summary>
	/// 今のレベルと次のレベルの効果，値段，持っているゴールドを表示し直す．
	/// </summary>
	public void Refresh() {
		DataUserBase now = Common.masterData.GetDataUserBase(Common.userData.BaseLevel);
		// 最高レベルは次の値段が 0
		bool top = now.nextGold <= 0;

		Transform t = main.Transform;
		t.Find("Label_Level").GetComponent<UILabel>().text = now.level.ToString();
		t.Find("Label_Point").GetComponent<UILabel>().text = now.addPoint.ToString();
		// The stored value is in tenths. For example, 25 shows "2.5" and 30 shows "3".
		t.Find("Label_Fever").GetComponent<UILabel>().text = (now.addFeverTime / 10f).ToString("0.#");
		t.Find("Label_Gold").GetComponent<UILabel>().text = Common.userData.Gold.ToString("N0");
		t.Find("Label_Price").GetComponent<UILabel>().text = top ? "-" : now.nextGold.ToString("N0");
		t.Find("Sprite_Max").gameObject.SetActive(top);
		t.Find("Button_Upgrade").GetComponent<UIButton>().isEnabled = !top;

		Transform next = t.Find("Next");
		next.gameObject.SetActive(!top);
		if (!top) {
			// Level + 1 is only looked up below the top level.
			DataUserBase nb = Common.masterData.GetDataUserBase(now.level + 1);
			next.Find("Label_Level").GetComponent<UILabel>().text = nb.level.ToString();
			next.Find("Label_Point").GetComponent<UILabel>().text = nb.addPoint.ToString();
			next.Find("Label_Fever").GetComponent<UILabel>().text = (nb.addFeverTime / 10f).ToString("0.#");
		}
	}

	public void Upgrade() {
		DataUserBase now = Common.masterData.GetDataUserBase(Common.userData.BaseLevel);
		// Equal gold is enough. Gold 500 against a nextGold of 500 goes on to the request.
		if (Common.userData.Gold < now.nextGold) {
			main.Hide();
			shortage.Show();
			return;
		}
		StartCoroutine(upgradeCommu());
	}

	private IEnumerator upgradeCommu() {
		int levelUpBaseConnectID = Common.instance.gameAPI.LevelUpBase();
		// Waits while the API reports any loading, not only this request.
		while (Common.instance.gameAPI.IsLoading) {
			yield return 0;
		}
		// On failure the window stays on Main unchanged.
		if (Common.instance.gameAPI.PopResultCode(levelUpBaseConnectID) != GameAPIResult.ResultCode.SUCCESS) {
			yield break;
		}

		SoundManager.Instance.PlaySE_LEVELUP();
		if (status != null) {
			status.UpdateGoldWithEffect();
		}
		// Redraws Main from Common.userData before switching, so the window is current when the
		// player returns with OK.
		Refresh();
		success.Transform.Find("Label_Level").GetComponent<UILabel>().text = Common.userData.BaseLevel.ToString();
		main.Hide();
		success.Show();
	}
}
