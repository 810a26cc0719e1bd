/*
 * Builds and plays the drop part of the result screen. Setup clears old children and spawns either
 * one nothing card with a line of last words or one card per entry of UserStageDropBpList, then
 * sets set. Popup activates the object and, once set is true, starts perform. perform walks the
 * cards in the same order as that list: smoke, face reveal, then either a growth gauge with a
 * bonus effect or a gold count-up for auto-sold drops. It ends by refreshing each kept set and
 * calling the result screen's Tail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ドロップ情報のプレハブを作成し、ドロップ結果の表示をアニメーションを制御する。
/// </summary>
public class ResultDropController : MonoBehaviour
{
	private const string dropPrefabPath = "Prefabs/Stage/UI/Result_Drop";
	private const string nothingPrefabPath = "Prefabs/Stage/UI/Result_Nothing";
	private const string starPrefabPath = "Prefabs/Stage/UI/Result_DropStar";
	private const string smokePrefabPath = "Effects/evolution_smoke3";
	private const string goldPrefabPath = "Effects/cult_EFFGOLD002";
	private const int startDepth = 35;
	private GameObject dropPrefab;
	private GameObject[] acqs;
	private UITexture[] txts;
	private UISprite[] gauges;
	private bool set;
	private bool pause;
	/// <summary>
	/// dropped is false only in the nothing case, in which perform calls Tail right away.
	/// </summary>
	private bool dropped = true;
	private string[] lines = { "AlienLastWords1", "AlienLastWords2", "AlienLastWords3" };

	private float speed = 3;

	public void Popup()
	{
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		if (set) {
			StartCoroutine(perform());
		}
	}

	/// <summary>
	/// ドロップの表示を準備する。
	/// </summary>
	public void Setup()
	{
		List<UserStageDropBp> add = Common.userData.UserStageDropBpList as List<UserStageDropBp>;

		set = false;
		dropped = true;

		// 子どもオブジェクトを全部潰す
		List<Transform> li = new List<Transform>();
		foreach (Transform c in transform) {
			li.Add(c);
		}
		foreach (Transform c in li) {
			Destroy(c.gameObject);
		}

		//ステージクリアボーナスに含まれるドロップの個数
		int count = Common.userData.UserStageDropBpList.Count;
		//アクキの生成
		LinearSpawner spwn = gameObject.GetComponent<LinearSpawner>();
		if (count == 0) {
			GameObject go = spwn.Spawn(Resources.Load<GameObject>(nothingPrefabPath), Vector3.zero);
			UILabel msg = go.transform.FindChild("Label_LastWords").GetComponent<UILabel>();
			// The line is picked by the current millisecond modulo the line count; for example,
			// 742 % 3 = 1 gives the second key.
			int randomNumber = DateTime.Now.Millisecond;
			randomNumber %= lines.Length;
			msg.text = Localization.Get(lines[randomNumber]);
			dropped = false;
			set = true;
			return;
		}

		dropPrefab = Resources.Load<GameObject>(dropPrefabPath);
		acqs = spwn.Spawn(dropPrefab, count);

		txts = new UITexture[count];
		// 重なり順調整、新しく引いた札は隣の札よりも上にくるようにする
		int initialDepth = startDepth;

		for (int i = 0; i < acqs.Length; ++i) {
			int setId = add[i].bpSetId;
			Transform acq = acqs[i].transform;
			GameObject lockObj = acq.FindChild("Lock").gameObject;
			UISprite lockFG = lockObj.transform.FindChild("Sprite_LockForeground").GetComponent<UISprite>();
			UITexture txt = acq.FindChild("Texture_BP").GetComponent<UITexture>();
			txts[i] = txt;

			//テクスチャのパスを得る
			string path = UniversalConstants.GetBpTexturePath(setId);
			Texture tex = Resources.Load<Texture>(path);
			txt.mainTexture = tex;

			// Depth rises by one per card from 35, so three cards get 35, 36 and 37 and each later
			// card draws over the one before.
			txt.depth = initialDepth++;
		}
		set = true;
	}

	private IEnumerator perform()
	{
		ResultInfo info = NGUITools.FindInParents<ResultInfo>(gameObject);

		if (!dropped) {
			info.Tail();
			yield break;
		}

		IList<UserStageDropBp> list = Common.userData.UserStageDropBpList;
		Dictionary<int, int> appeared = new Dictionary<int, int>();	// 紋札ID -> Index

		for (int i = 0; i < acqs.Length; ++i) {
			UserStageDropBp drop = list[i];
			Transform t = acqs[i].transform;

			Performer.AddInstantly(t.gameObject, smokePrefabPath, Performer.Type.Effect, 0, -1, 0, 0);
			yield return new WaitForSeconds(0.25f);

			//煙の裏でテクスチャのUVを切り替える
			Vector2 uv = UniversalConstants.BpTextureUV[0];
			txts[i].uvRect = new Rect(uv.x, uv.y, 0.25f, 0.25f);

			yield return new WaitForSeconds(0.25f);

			if (!drop.isAutoSell) {

				//ランクアップ前後の情報
				UserBp ubBefore = (Common.userData.UserBpList as List<UserBp>).Find((UserBp s) => s.bpSetId == drop.bpSetId);
				// The after-state starts from the owned card or, for a set not owned yet, from its
				// set id. It is counted up by 2 on a successful drop and by 1 otherwise.
				UserBp ubAfter = (ubBefore != null) ? ubBefore.Clone() : UserBp.FromSetId(drop.bpSetId);
				ubAfter.CountUp(drop.successFlag ? 2 : 1);

				//ランクを読み取る
				int rankBefore = (ubBefore == null) ? 0 : ubBefore.rank;
				int rankAfter = ubAfter.rank;
				//最大ランクにいるとき上がるのはスキルレベルのみ
				bool skillUpOnly = (rankBefore == rankAfter && rankAfter == ubAfter.data.maxLevel);
				//成長カウントを読み取る
				int unlockCountBefore = (ubBefore == null) ? 0 : ubBefore.count - ubBefore.data.AccumulatedUnlockCount[ubBefore.rank];
				// Growth count is progress within the current rank: the total count minus the
				// accumulated count needed to reach that rank.
				int unlockCountAfter = ubAfter.count - ubAfter.data.AccumulatedUnlockCount[ubAfter.rank];

				//成長カウントの読み取り方を整える。
				if (unlockCountAfter == 0) {
					// A count of zero means the drop just reached a new rank, so the gauge is
					// shown as the previous rank filled to its full requirement.
					rankAfter--;
					unlockCountAfter = ubAfter.data.CountNeededToLockNext[rankAfter];
				}

				//ランク０の読み取り方を整える
				if (rankBefore == 0) {
					// A set not owned before starts its gauge one count below the after-state,
					// within the same rank.
					rankBefore = rankAfter;
					unlockCountBefore = unlockCountAfter - 1;
				}

				// ドロップ報酬を発生させる。
				BpBonus bonus = (BpBonus)Bonus.New(5, drop.bpSetId, drop.successFlag ? 2 : 1);
				bonus.AutoFetch = false;
				bonus.Assign();

				// When this set already appeared earlier in the list, the older card's lock is
				// hidden so only the newest card shows the gauge.
				if (appeared.ContainsKey(drop.bpSetId)) {
					int ex = appeared[drop.bpSetId];
					GameObject ex_lock = acqs[ex].transform.Find("Lock").gameObject;
					ex_lock.SetActive(false);
				}
				appeared[drop.bpSetId] = i;	// 新しく引いた方に上書きします。

				GameObject unlock = t.Find("Lock").gameObject;
				unlock.SetActive(!skillUpOnly);
				GameObject plusOne = t.Find("Label_PlusOne").gameObject;
				plusOne.SetActive(!skillUpOnly);
				if (drop.successFlag) {
					UILabel plus = plusOne.GetComponent<UILabel>();
					string text = plus.text;
					// Keeps the first character of the label and replaces the rest with 2.
					plus.text = text[0] + "2";
					t.Find("Label_Rush").gameObject.SetActive(true);
				}

				//ランクごとにゲージを伸ばす
				GameObject lockForeground = unlock.transform.Find("Sprite_LockForeground").gameObject;
				// Fills the gauge rank by rank, each pass running from its start fraction to its
				// end fraction in (to - from) * speed seconds. For example, 0.5 to 1 takes 1.5 s,
				// and each pass waits at least 0.5 s.
				for (int j = rankBefore; j <= rankAfter; ++j) {
					float from = 0;
					float to = 1;
					float total = ubAfter.data.CountNeededToLockNext[j];
					if (total != 0) {
						from = (j == rankBefore ? unlockCountBefore : 0) / total;
						to = (j == rankAfter ? unlockCountAfter : ubAfter.data.CountNeededToLockNext[j]) / total;
					}
					if (to > 1) {
						to = 1;
					}
					float time = (to - from) * speed;
					lockForeground.transform.localScale = new Vector3(from, 1);
					TweenScale.Begin(lockForeground, time, new Vector3(to, 1));
					yield return new WaitForSeconds(time > 0.5f ? time : 0.5f);
				}

				bonus.ShowEffect();
				while (bonus.Busy) {
					yield return null;
				}

			} else {

				//自動売却された紋札の金銭報酬取得制御
				UILabel label_Gold = transform.parent.FindChild("Label_Gold").GetComponent<UILabel>();

				int deltaGold = drop.price;
				Common.userData.Gold += deltaGold;

				// The gold label must hold a plain integer for this conversion to succeed.
				int goldBefore = Convert.ToInt32(label_Gold.text);
				NumberCounter nc = label_Gold.gameObject.AddComponent<NumberCounter>();
				nc.Begin(label_Gold.text, (goldBefore + deltaGold).ToString(), 2.0f);

				//演出が終わるまで待つ
				bool wait = true;
				Performer p = Performer.AddInstantly(t.gameObject, goldPrefabPath, Performer.Type.Effect, 0f, -1f, 0f, 0f);
				// The wait loop below ends only when the effect invokes this callback.
				p.Act = (() => {
					wait = false;
				});

				while (wait) {
					yield return null;
				}
			}

		}

		//紋札の各更新を行う。 
		foreach (int id in appeared.Keys) {
			// Refreshes each distinct set that got a gauge, once each; auto-sold drops are never
			// added to appeared.
			Common.instance.gameAPI.GetUserBp(id, true);
		}

		info.Tail();
	}

	public void Resume()
	{
		pause = false;
	}

}
