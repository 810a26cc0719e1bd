/*
 * Awake wires the Yes and No buttons of the Top window. Show claims the layer, fills Label_Price
 * and starts a ContinueTutorial object. Yes pays through coContinue when the local Crystal count
 * covers Price, and only a SUCCESS result closes the dialog with a continue; No closes it at once.
 * close restarts the game, sets the StageScene phase and removes the modal once its window closes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ゲームオーバー後のコンティニュー確認ダイアログです（StageScene が GameOver から 2.5 秒後に出す）。
/// はい：クリスタルを払って（GameAPI.ContinueStage）続ける（StageScene_Game.GameRestart(true)）。はじめての一回は無料。
/// いいえ：ステージを最初からやり直す（GameRestart(false) の後、StageScene が Cleanup で組み直す）。
/// 閉じると自分を消すので、次のゲームオーバーでまた作られる。
/// </summary>
public class ContinueModal : WindowCluster
{
	/// <summary>
	/// 二回目からのコンティニューの値段（クリスタル）
	/// </summary>
	public const int PRICE = 5;

	private Window main;

	static ContinueModal()
	{
		// Maps this type to its prefab path in UniversalConstants.PrefabIndex before the type is
		// first used.
		UniversalConstants.PrefabIndex[typeof(ContinueModal)] = "Prefabs/Stage/UI/ContinueModal";
	}

	public static ContinueModal Inst()
	{
		return Get<ContinueModal>();
	}

	/// <summary>
	/// はじめてのコンティニュー（ContinueTutorial が「無料」の吹き出しを出す回）はただ
	/// </summary>
	public static int Price
	{
		get { return Common.userData.ContinueCount == 0 ? 0 : PRICE; }
	}

	private void Awake()
	{
		main = new Window(this, transform.Find("Top"));
		Transform t = main.Transform;
		t.Find("Button_Yes").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnYes));
		t.Find("Button_No").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnNo));
	}

	public void Show()
	{
		clenchLayer(main);
		main.Show();
		main.Transform.Find("Label_Price").GetComponent<UILabel>().text = Price.ToString();

		// はじめての一回の手順（窓が閉じて消えた後も残って自分の絵を片付ける）
		GameObject go = new GameObject("ContinueTutorial");
		go.AddComponent<ContinueTutorial>();
	}

	private void OnYes()
	{
		int price = Price;
		// This local check spares a server call, but the server can still refuse in coContinue.
		if (Common.userData.Crystal < price) {
			// 足りなければクリスタルを買う画面へ（買ってから改めて「はい」）
			FindObjectOfType<StatusControllerNGUI>().EnterCrystalPurchase();
			return;
		}
		SoundManager.Instance.PlaySE_YES();
		StartCoroutine(coContinue());
	}

	// サーバーでクリスタルを払う（Crystal と ContinueCount が入る）。足りなければエラーの窓の後でクリスタルを買う画面へ
	private IEnumerator coContinue()
	{
		int id = Common.instance.gameAPI.ContinueStage(Common.gameConfig.StageId);
		while (Common.instance.gameAPI.IsLoading) {
			yield return 0;
		}
		// Any code other than SUCCESS sends the player to the purchase screen, not only a crystal
		// shortage. The dialog stays open for another Yes.
		if (Common.instance.gameAPI.PopResultCode(id) != GameAPIResult.ResultCode.SUCCESS) {
			FindObjectOfType<StatusControllerNGUI>().EnterCrystalPurchase();
			yield break;
		}
		close(true);
	}

	private void OnNo()
	{
		close(false);
	}

	private void close(bool isContinue)
	{
		releaseLayer();
		StageScene scene = GameObject.Find("Scene").GetComponent<StageScene>();
		Singleton.Instance<StageScene_Game>().GameRestart(isContinue);
		// 続けるならその場から、やめるならステージを組み直して「Ready」から
		scene.phase = isContinue ? StageScene.Phase.Game : StageScene.Phase.Cleanup;
		destroyOnWindowClose(main);
	}
}
