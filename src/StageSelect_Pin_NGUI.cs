/*
 * Drives one stage-map pin. The IsActive setter switches the collider and the sprite colour
 * together, and Update alternates the colour while blinking is on. OnClick here only plays a
 * sound, and openStagePopup loads this pin's id into a popup and shows it. Awake caches the sprite
 * and collider, so it must run before IsActive is set, because the setter touches both.
 */
using UnityEngine;

/// <summary>
/// ステージ選択マップのピン (NGUI) の基底．ID はそのピンのステージ ID．
/// 解放されたピン (IsActive) だけが押せて，最新のピン (IsLatest) は点滅して次に遊ぶステージを示す．
/// 押すとステージのポップアップ (StageSelect_Popup) を開く．
/// </summary>
public class StageSelect_Pin_NGUI : MonoBehaviour {
	// 点滅は 1 秒周期: 前半が暗い色，後半が元の色
	private const float BLINK_PERIOD = 1.0f;
	private static Color lockedColor = new Color(0.5f, 0.5f, 0.5f);
	private static Color blinkColor = new Color(0.6f, 0.6f, 0.6f);

	protected int id;
	protected bool latest = false;

	private bool isActive = false;
	private bool blinking = false;
	private float timer = 0f;
	private UISprite sprite;
	private BoxCollider box;

	public int ID {
		get { return id; }
		set { id = value; }
	}

	/// <summary>
	/// 解放されたピン．閉じたピンは灰色で，コライダーが切れていて押せない．
	/// </summary>
	public bool IsActive {
		get { return isActive; }
		set {
			isActive = value;
			box.enabled = value;
			sprite.color = value ? Color.white : lockedColor;
		}
	}

	public bool IsLatest {
		get { return latest; }
		set { latest = value; }
	}

	protected void Awake() {
		sprite = GetComponent<UISprite>();
		box = GetComponent<BoxCollider>();
		IsActive = false;
	}

	protected void Update() {
		if (!blinking) {
			return;
		}
		timer += Time.deltaTime;
		// Example: at timer 1.3, 1.3 % 1.0 = 0.3 is under 0.5, so the darker blinkColor shows; at
		// 1.7 the sprite is white.
		sprite.color = (timer % BLINK_PERIOD) < BLINK_PERIOD / 2 ? blinkColor : Color.white;
	}

	/// <summary>
	/// 点滅を始める (false で止める)．
	/// </summary>
	public void Blink(bool on = true) {
		blinking = on;
		timer = 0f;
		if (!on) {
			// Stopping restores the colour IsActive would give, since Update may have left the
			// blink colour on the sprite.
			sprite.color = isActive ? Color.white : lockedColor;
		}
	}

	public void StopBlinking() {
		Blink(false);
	}

	protected virtual void OnClick() {
		SoundManager.Instance.PlaySE_INC();
	}

	/// <summary>
	/// タップと同じことをプログラムから行う (「次へ」で戻った時の自動選択など)．
	/// </summary>
	public virtual void DoClick() {
		OnClick();
	}

	protected void openStagePopup(StageSelect_Popup popup) {
		popup.SetupStage(id);
		popup.IsActive = true;
	}
}
