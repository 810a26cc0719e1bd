/*
 * Shows a bingo bonus popup and claims that bonus from the server. Show stores the popup and Bingo
 * references, fills the title, message and count from master data, opens itself through
 * Bingo.ShowChild under its GameObject name, and then starts UpdateUserOwn. UpdateUserOwn sends
 * the claim and, on success, assigns the reward, fades in its image and plays its effect.
 * OnOkClick undoes these display changes and hands control back to the popup view.
 */
using UnityEngine;
using System.Collections;

public class BingoBonusView : MonoBehaviour
{
	// ===== ===== ===== ===== =====
	// Private fields
	// ===== ===== ===== ===== =====

	private BingoPopupView bingoPopupView;
	private Bingo bingoView;
	private UserBingoBonus userBingoBonus;
	private DataBingoBonus bingoBonus;
	private Transform tBonus;
	private GameObject title;
	private UIButton btn_Ok;

	// ===== ===== ===== ===== =====
	// MonoBehaviour functions
	// ===== ===== ===== ===== =====

	private void Awake()
	{
		btn_Ok = this.transform.Find("Button_Ok").GetComponent<UIButton>();
		btn_Ok.onClick.Add(new EventDelegate(OnOkClick));
	}

	// ===== ===== ===== ===== =====
	// Public functions
	// ===== ===== ===== ===== =====

	public void Show(BingoPopupView bingoPopup, UserBingoBonus userBonus, Bingo bingoView)
	{
		this.bingoView = bingoView;
		bingoPopupView = bingoPopup;
		userBingoBonus = userBonus;
		generateContent();
		this.bingoView.ShowChild(name);
		// Started by name, so the string must match the UpdateUserOwn method.
		StartCoroutine("UpdateUserOwn");
	}

	// ===== ===== ===== ===== =====
	// Private functions
	// ===== ===== ===== ===== =====

	private IEnumerator UpdateUserOwn()
	{
		int connectId = Common.instance.gameAPI.SendBingoBonus(userBingoBonus.bonusId);

		while (Common.instance.gameAPI.IsLoading) {
			yield return 0;
		}
		// On a failed claim nothing is assigned and no image is shown.
		if ((int)Common.instance.gameAPI.PopResultCode(connectId) != 0) {
			yield break;
		}

		var bonus = Bonus.New(bingoBonus.bonusType, bingoBonus.relatedId, bingoBonus.count);
		bonus.Assign();
		tBonus = this.transform.Find("Sprite2D_Bonus");
		var sprite2d = tBonus.GetComponent<UI2DSprite>();
		if (bonus is BpBonus) {
			(bonus as BpBonus).FillImage(sprite2d, false, "00");
		} else {
			bonus.FillImage(sprite2d, true);
		}
		tBonus.gameObject.SetActive(true);

		// The added tween starts at alpha 0, then Begin fades the image to full over one second;
		// the effect follows 0.3 seconds in.
		var bonusAlpha = tBonus.gameObject.AddComponent<TweenAlpha>();
		bonusAlpha.value = 0;
		TweenAlpha.Begin(tBonus.gameObject, 1f, 1f);

		yield return new WaitForSeconds(0.3f);
		bonus.ShowEffect();

		// For BP bonuses the OK button stays disabled until their Busy flag clears.
		if (bonus is BpBonus) {
			BpBonus bb = bonus as BpBonus;
			btn_Ok.isEnabled = false;
			while (bb.Busy) { yield return null; }
			btn_Ok.isEnabled = true;
		}
	}

	// generates the bonus content
	private void generateContent()
	{
		bingoBonus = Common.masterData.BingoBonusList.Find(s => s.bonusId == userBingoBonus.bonusId);
		// Title2 is used for a completed sheet and Title1 otherwise; the chosen one is kept so
		// that OnOkClick can hide it.
		if (bingoPopupView.isComplete())
		{
			title = transform.Find("Sprite_Title2").gameObject;
		}
		else
		{
			title = transform.Find("Sprite_Title1").gameObject;
		}
		title.SetActive(true);
		var content = this.transform.Find("Label_Content").GetComponent<UILabel>();
		content.text = bingoBonus.message;
		var count = this.transform.Find("Label_Count").GetComponent<UILabel>();
		count.text = "x" + bingoBonus.count;
		// Bonus type 3 shows no count; OnOkClick turns the label back on for the next popup.
		count.gameObject.SetActive(bingoBonus.bonusType != 3);
	}

	/// <summary>
	/// Requires an earlier Show, which sets bingoView, title and bingoPopupView.
	/// </summary>
	public void OnOkClick()
	{
		bingoView.CloseChild(name);
		// tBonus is only set after a successful claim.
		if (tBonus != null) {
			tBonus.gameObject.SetActive(false);
		}
		title.SetActive(false);
		bingoPopupView.bingoBonusPopupClose();
		transform.Find("Label_Count").gameObject.SetActive(true);
	}
}
