/*
 * Builds the reward list for one bingo sheet. Its bonuses are sorted by bingoType, and every one
 * except the last becomes a spawned row with an icon, a name, an amount and a rotated line
 * thumbnail. The last one fills the header as a BP set reward. PassiveInit must run first, because
 * it loads the prefabs and finds the parent Bingo view that Show and the close button rely on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BingoListView : MonoBehaviour
{
	private const string rewardItemPrefabPath = "Prefabs/MyPage/BingoRewardItem";
	
	private const string starPrefabPath = "Prefabs/BPSelect/RarityStarDetail";

	GameObject rewardItemPrefab;
	
	GameObject starPrefab;

	GameObject[] items;

	GameObject[] stars;

	Bingo bingoView;

	public void PassiveInit()
	{
		rewardItemPrefab = Resources.Load<GameObject>(rewardItemPrefabPath);
		starPrefab = Resources.Load<GameObject>(starPrefabPath);

		bingoView = NGUITools.FindInParents<Bingo>(gameObject);

		UIButton close = transform.Find("Button_Close").GetComponent<UIButton>();

		close.onClick.Add(new EventDelegate(
		delegate {
			bingoView.CloseChild(name);
		}));
	}

	public void Show(int sheetId)
	{
		generateContent(
			Common.masterData.BingoBonusList.FindAll(s => s.sheetId == sheetId)
		);

		bingoView.ShowChild(name);
	}

	private void generateContent<T>(IList<T> originalList) where T : DataBingoBonus
	{
		//NOTE: 内存释放
		if (items != null)
		{
			foreach(GameObject go in items)
				UnityEngine.Object.Destroy(go);

			items = null;
		}

		// Sorting a copy leaves the master data order untouched; ascending bingoType puts the
		// highest type last, and that entry is the one shown in the header.
		List<T> list = new List<T>();
		list.AddRange(originalList);
		list.Sort((b1, b2) => b1.bingoType - b2.bingoType);

		int count = list.Count;

		// With no bonuses nothing is spawned or filled, and the old rows are already destroyed;
		// Show still calls ShowChild afterwards.
		if (count <= 0)
			return;

		//NOTE: 用于计算各个 BINGO 阵列的阶
		int n = Common.masterData.BingoMissionList.FindAll(s => s.sheetId == list[0].sheetId).Count;
		// d is the side length of the sheet, rounded from the square root of its mission count: 9
		// missions give d = 3, and 25 give d = 5.
		int d = Convert.ToInt16(Math.Sqrt(n));

		StringBuilder sbi = new StringBuilder();

		Transform panel = transform.Find("ClippingPanel");
		UIScrollView scroll = panel.GetComponent<UIScrollView>();

		// The view stays active while it is built and is deactivated at the end of this method;
		// Show then leaves visibility to ShowChild.
		gameObject.SetActive(true);
		scroll.ResetPosition();
		
		LinearSpawner spawner = panel.GetComponent<LinearSpawner>();

		// Only count - 1 rows are spawned because the last sorted bonus goes to the header, so a
		// sheet with 9 bonuses gets 8 rows.
		items = spawner.Spawn(rewardItemPrefab, count - 1);

		for (int i = 0; i < count - 1; i++)
		{
			GameObject item = items[i];
			DataBingoBonus b = list[i];
			Bonus bonus = Bonus.New(b.bonusType, b.relatedId, b.count);

			// Clearing the builder per row keeps each sprite name from carrying the previous row's
			// text.
			sbi.Length = 0;

			Transform t = item.transform;
			
			//NOTE: 奖励图片
			UI2DSprite icon = t.Find("Sprite2D_Icon").GetComponent<UI2DSprite>();
			bonus.FillImage(icon);

			UILabel label_name = t.Find("Label_Name").GetComponent<UILabel>();
			UILabel label_num = t.Find("Label_Num").GetComponent<UILabel>();

			if (bonus is GoldBonus)
			{
				label_name.text = b.message;

				label_num.gameObject.SetActive(false);
				t.Find("Label_Multiplication").gameObject.SetActive(false);
			}
			else
			{
				label_name.text = bonus.ToString();
				label_num.text = bonus.Num.ToString();
			}


			int spriteId = 0;
			int rot = 0;
			// spriteId and rot are reset to 0 for each row because induceBingoPosition_3 adjusts
			// rot relative to its incoming value on some paths.
			induceBingoPosition_3(n, b.bingoType, ref spriteId, ref rot, d);

			UISprite thumbnail = t.Find("Sprite_Thumbnail").GetComponent<UISprite>();
			// For example, n = 9 and spriteId = 3 give the sprite "seat9_3"; rot is applied in
			// quarter turns, so rot = -1 turns the thumbnail by -90 degrees.
			thumbnail.spriteName = sbi.Append("seat").Append(n).Append("_").Append(spriteId).ToString();
			thumbnail.transform.localRotation = Quaternion.Euler(0, 0, 90 * rot);

			UIDragScrollView dsv = item.GetComponent<UIDragScrollView>();
			dsv.scrollView = scroll;
		}

		scroll.ResetPosition();

		DataBingoBonus comp = list[count - 1];
		DataBpSet dbs = Common.masterData.BpSetList.Find(s => s.bpSetId == comp.relatedId);

		Bonus bonus2 = Bonus.New(comp.bonusType, comp.relatedId, comp.count);

		Transform view = transform;
		
		//NOTE: BP 名
		UILabel bpName = view.Find("Label_Name").GetComponent<UILabel>();
		bpName.text = dbs.name;
		
		//NOTE: 技能名
		DataBpSkill dbsk = Common.masterData.BpSkillList.Find(s => s.skillId == dbs.skillId);

		UILabel skill = view.Find("Label_SkillName").GetComponent<UILabel>();
		// A set whose skillId matches no skill shows the localized NoSkill text.
		skill.text = dbsk == null ? Localization.Get("NoSkill") : dbsk.name;

		//NOTE: Attack & Ammo
		UISprite tmpAmmo = view.Find("Sprite_Ammo").GetComponent<UISprite>();
		UISprite tmpAttack = view.Find("Sprite_Attack").GetComponent<UISprite>();
				
		tmpAmmo.spriteName = "AttackRank_" + UniversalConstants.RankToSprite[dbs.numRank];
		tmpAttack.spriteName = "AttackRank_" + UniversalConstants.RankToSprite[dbs.atkRank];

		//NOTE: 稀有度
		UI2DSprite r = view.Find("Sprite2D_Rarity").GetComponent<UI2DSprite>();
		RaritySprites.Fill(r, dbs.grade);

		//NOTE: 等级图
		LinearSpawner spawner2 = view.Find("Stars").GetComponent<LinearSpawner>();
		stars = spawner2.Spawn(starPrefab, dbs.grade);

		foreach(GameObject star in stars)
			star.GetComponent<UISprite>().depth = 7;

		//NOTE: BP 图

		UI2DSprite bp = view.Find("Sprite2D_BP").GetComponent<UI2DSprite>();
		bonus2.FillImage(bp, false);

		gameObject.SetActive(false);
	}

	//NOTE: 这个阵列只有方和长方形
	private void induceBingoPosition_3(int n, int id, ref int sprt, ref int rot, int d)
	{
		// h is half the side, rounded up: d = 3 gives h = 2. Types 1 to d start rot at -1, and
		// types d+1 to 2d keep rot 0. In both ranges, ids past h are mirrored to d+1-id and rot is
		// raised by 2. For example, with d = 3, type 3 becomes sprite 1 with rot 1, and type 6
		// becomes sprite 1 with rot 2.
		int h = (d + 1) >> 1;

		// Types above 2d take sprite h+1; with d = 3, type 7 gives rot 1 and type 8 gives rot 0.
		if (id > (d << 1))
		{
			id -= d << 1;

			if (id == 0)
			{
				sprt = h + 2;
				rot = 0;
			}
			else
			{
				sprt = h + 1;
				rot = (id == 1) ? 1 : 0;
			}
		}
		else
		{
			if (id > d)
				id -= d;
			else
				rot = -1;

			if (id > h)
			{
				rot += 2;
				id = d + 1 - id;
			}

			sprt = id;
		}
	}

	/// <summary>
	/// Splits id into its four low bits a, b, c and d. From them it builds a three-bit sprite index
	/// and a two-bit rotation, using boolean formulas chosen by n; 9 has its own formulas, and
	/// every other n, 25 included, uses the second set.
	/// </summary>
	private void induceBingoPosition_4(int n, int id, out int sprt, out int rot)
	{
		byte a = (byte)((id & 8) >> 3);
		byte b = (byte)((id & 4) >> 2);
		byte c = (byte)((id & 2) >> 1);
		byte d = (byte)(id & 1);

		byte sprt0 = 0;
		byte rot0 = 0;

		switch (n)
		{
			case 9:
			{
				// Applying ~ to a byte promotes it to an int with all high bits set, so each
				// expression is masked with & 1 to keep a single bit.
				byte sprt1 = (byte)(((~c & ~d) | (~a & ~b & d) | (b & c)) & 1);
				byte sprt2 = (byte)(((b & d) | (~b & ~d)) & 1);
				byte sprt3 = (byte)((a & d) & 1);

				sprt = sprt1 | (sprt2 << 1) | (sprt3 << 2);
				sprt0 = (byte)(((~a & ~b) | (c & d)) & 1);
				rot0 = (byte)(((~a & ~b & ~c) | (c & ~d)) & 1);
				break;
			}
			case 25:
			default:
			{
				int sprt1 = (byte)(((a & ~b & ~d) | (~a & ~b & d) | (b & ~c & d) | (b & c & ~d)) & 1);
				int sprt2 = (byte)(((~a & ~c & ~d) | (a & ~b & ~c) | (b & c & d) | (~a & ~b & c)) & 1);
				int sprt3 = (byte)(((a & b & ~c) | (a & c & d)) & 1);

				sprt = sprt1 | (sprt2 << 1) | (sprt3 << 2);
				sprt0 = (byte)(((~a & ~b) | (~a & b & ~c) | (a & c & d)) & 1);
				rot0 = (byte)(((~b & ~c & d) | (~a & ~b & c) | (a & c & ~d)) & 1);
				break;
			}
		}

		rot = sprt0 | (rot0 << 1);
	}
}
