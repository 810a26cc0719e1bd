/*
 * Shows each pending campaign in the user's campaign list as a popup, one at a time, then destroys
 * itself when the list is empty. The show coroutine takes the first entry and drops it if it is
 * outside its date range or if choosing its prefab throws. Otherwise it builds a Window from the
 * category's prefab, has generalSetup fill it and hook up OK, plays the stamps and applies the
 * bonuses. It then waits until Close has destroyed the window and cleared the window field before
 * taking the next entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

public class Campaign: WindowCluster
{
	private Window  window;
	private UserCampaign uc;
	private int mask;

	static Campaign ()
	{
		// 静的フィールド初期化
		UniversalConstants.PrefabIndex[typeof(Campaign)] = "Prefabs/Campaign/Campaign";
	}
	public static Campaign Inst ()
	{
		return Get<Campaign>();
	}

	public void Show ()
	{
		this.StartCoroutine(this.show());
	}

	private IEnumerator show ()
	{
		int stackId = GuiCameraLayerMaskManager.SetEventLayerMask(this.gameObject);

		while (Common.userData.UserCampaignList.Count > 0) {

			this.uc = Common.userData.UserCampaignList[0];
			// Turns the category into one bit so later tests can match several categories at once:
			// category 1 gives 1, 2 gives 2, 3 gives 4, 4 gives 8, 6 gives 32.
			this.mask = 1 << (this.uc.categoryId - 1);

			if (!TimeZone.IsValidBetween(this.uc.startAt, this.uc.endAt)) {
				Common.userData.UserCampaignList.Remove(this.uc);
				this.uc = null;
				continue;
			}

			// 流用、型を調べてプレハブを決める
			string idAsName = this.uc.campaignId.ToString("D4");
			GameObject prefab = null;
			// names is indexed directly by categoryId, so a category outside 0–6 throws here and
			// the catch drops that campaign instead of ending the coroutine.
			try {
				string[] names = { string.Empty, "Stamp", "Stamp", "Login", "Accum", string.Empty, "Sixth" };
				string prefabPath = "Prefabs/Campaign/Type" + names[this.uc.categoryId];
				prefab = Resources.Load<GameObject>(prefabPath);
			} catch (Exception) {
				Common.userData.UserCampaignList.Remove(this.uc);
				this.uc = null;
				continue;
			}

			// プレハブをインスタンシエートする
			GameObject windowObject = Instantiate(prefab) as GameObject;

			// 対象Prefab内の各要素取り出し
			this.window = new Window(this, windowObject.transform);
			
			// 親を変更しローカル座標を初期化
			Transform t = this.window.Transform;
			t.parent = this.transform;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;

			// バナーのセットアップ
			UITexture tex = t.Find("Texture_Banner").GetComponent<UITexture>();
			// campaignId is zero-padded to four digits, e.g. 12 becomes "0012".
			string uri = this.getImgUri(idAsName);
			WebImage.SBegin(tex, this.gameObject, new string[] { uri });

			// ウインドウのセットアップ
			this.generalSetup();

			// 画面上中央に表示
			this.window.GameObject.SetActive(false);
			this.window.Show();
			while (this.window.Tweening) yield return null;

			this.window.GameObject.AddComponent<ArtDirectorCampaignWindowVerticalCentering>();

			// スタンプの指定がある場合。
			if ((this.mask & 3) != 0) {
				// スタンプを実行
				StampZone sz = t.Find("StampZone").GetComponent<StampZone>();
				// Stamps (categories 1 and 2) play only once the window is fully shown, and
				// bonuses are applied after they finish.
				yield return sz.StartCoroutine(sz.Play());
			}

			// ユーザーBPボーナス、ハート、チケット、パズル効果追加
			List<UserCampaignBonus> bList = Common.userData.UserCampaignBonusList.FindAll((s) => s.campaignId == this.uc.campaignId);
			// FindAll returned a separate list, so removing from the shared bonus list inside this
			// loop is allowed; a BpBonus holds the loop until it is no longer Busy.
			foreach (UserCampaignBonus ucb in bList) {
				Bonus bonus = Bonus.New(ucb);
				bonus.Assign();
				Common.userData.UserCampaignBonusList.Remove(ucb);
				bonus.ShowEffect();
				if (bonus is BpBonus) {
					BpBonus bb = bonus as BpBonus;
					while (bb.Busy) yield return null;
				}
			}

			// 終わったらリストから消す
			Common.userData.UserCampaignList.Remove(this.uc);
			// The loop now waits until the OK button's Close sets window to null.
			this.uc = null;
			
			// windowのlifeCycleがある内は終わらない。
			while (this.window != null) yield return null;
		}

		// 自らのGameObjectを終了。
		GuiCameraLayerMaskManager.DrawOut(stackId);
		Destroy(this.gameObject);
	}

	public void Close ()
	{
		this.StartCoroutine(this.waitForTweenAndDestroy());
	}

	private IEnumerator waitForTweenAndDestroy ()
	{
		// Hides first and destroys only after the tween ends; clearing the field releases the wait
		// in show.
		this.window.Hide();
		while (this.window.Tweening) yield return null;
		Destroy(this.window.GameObject);
		this.window = null;
	}

	public void generalSetup ()
	{
		Transform t = this.window.Transform;
		
		// イベントハンドラを設定
		UIButton uiOK = t.Find("Button_OK").GetComponent<UIButton>();
		uiOK.onClick.Add(new EventDelegate(this.Close));

		// 報酬表記
		BonusDetailZone bonusZone = t.Find("BonusZone").GetComponent<BonusDetailZone>();
		List<UserCampaignBonus> bList = Common.userData.UserCampaignBonusList.FindAll((s) => s.campaignId == this.uc.campaignId);
		// The combo image name comes from the first matching bonus, so at least one bonus for this
		// campaign must exist.
		bonusZone.Setup(bList, this.uc.bonusName, "combo" + bList[0].imageId);

		// 開始期日と終了期日
		if ((this.mask & (3 + 4)) != 0) {
			UILabel lbStart = t.Find("Label_Start").GetComponent<UILabel>();
			UILabel lbEnd = t.Find("Label_End").GetComponent<UILabel>();
			lbStart.text = DateTime.Parse(this.uc.startAt).ToString("yyyy/M/d");
			lbEnd.text = DateTime.Parse(this.uc.endAt).ToString("yyyy/M/d");
		}

		// スタンプ処理
		if ((this.mask & 3) != 0) {
			StampZone sz = t.Find("StampZone").GetComponent<StampZone>();
			sz.Dock(bonusZone, WidgetZone.DockFrom.Bottom, 4);
			sz.Setup(Common.masterData.CampaignBonusList.FindAll((s) => s.campaignId == this.uc.campaignId),
			         this.uc.day);
		}

		// 次回報酬
		if ((this.mask & (1 + 2 + 8 + 32)) != 0) {
			UILabel lbNext = t.Find("Label_Next").GetComponent<UILabel>();
			lbNext.text = this.uc.nextBonus;
		}

		// タイトル表記
		if ((this.mask & 40) != 0) {
			UILabel lbTitle = t.Find("Label_Title").GetComponent<UILabel>();
			lbTitle.text = this.uc.title;
		}
	}

	/// <summary>
	/// Appends "campaign", the padded id and, for categories 2 and 3 (+ binds tighter than &amp;,
	/// so this is mask &amp; 6), "_" and the four-digit day; id 12, category 2, day 3 gives
	/// "campaign0012_0003.png".
	/// </summary>
	private string getImgUri (string name)
	{
		var sb = new StringBuilder();
		sb.Append("http://res.campaign-images.example/img/");
		sb.Append("campaign");
		sb.Append(name);
		if ((this.mask & 2+4) != 0) {
			sb.Append("_");
			sb.Append(this.uc.day.ToString("D4"));
		}
		sb.Append(".png");
		return sb.ToString();
	}
}
