using UnityEngine;

/// <summary>
/// 天国ルーレット (RouletteAkasa) を開くボタンの共通部分．押すと持ち主の画面を退かして (rise) ルーレットの窓を出し (Spawn)，
/// ルーレットを閉じると持ち主の画面を戻す (Liberate)．フレンドポイントでもクリスタルでも払えない時は開かずに
/// クリスタルの購入へ案内し，ボタンを戻す (handleError)．
/// </summary>
public abstract class RouletteAkasaTriggerBase : MonoBehaviour {
	// 1 回の値段 (インスペクタ)
	public int FriendPointPrice = 300;
	public int CrystalPrice = 5;

	private StatusControllerNGUI status;

	protected void Awake() {
		status = FindObjectOfType<StatusControllerNGUI>();
	}

	protected void OnClick() {
		if (Common.userData.FriendPoint < FriendPointPrice && Common.userData.Crystal < CrystalPrice) {
			handleError();
			status.EnterCrystalPurchase();
			return;
		}
		rise();
	}

	/// <summary>
	/// 持ち主の画面を退かしてルーレットを出す．
	/// </summary>
	protected virtual void rise() {
		Spawn();
	}

	protected virtual void handleError() {}

	/// <summary>
	/// ルーレットが閉じた: 持ち主の画面を戻す．
	/// </summary>
	public virtual void Liberate() {}

	/// <summary>
	/// 払い方を選ぶ窓を出す (1 回回した後もここへ戻る)．
	/// </summary>
	public void Spawn() {
		RouletteAkasa.Inst().Show(this, FriendPointPrice, CrystalPrice);
	}
}
