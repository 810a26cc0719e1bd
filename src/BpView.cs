/*
 * Shows a detail window for one UserBp: a profile with avatar, stars, rarity, level and an
 * experience bar, one piece per rank with either a lock counter or an ammo icon layout, and the
 * skill's texts. Show fills and opens the window and pushes the bp's comment as a flying message.
 * Close reverses that, destroys the clones kept in spawnedStars and spawnedSkills, and notifies
 * Friend or BpSelect. In friend mode the navigation controls and the exp section are hidden.
 * Otherwise the Prev and Next buttons call traverse, which asks BpSelect for the neighbouring bp
 * and rebuilds the content through clear and setup.
 */
using UnityEngine;
using System;
using System.Text;

public class BpView : WindowCluster
{
	/// <summary>
	/// Prefab paths loaded once in Awake: one star clone per grade point, one skill piece per rank,
	/// and a lock overlay added to each locked rank.
	/// </summary>
	private const string prefab_Star = "Prefabs/BPSelect/RarityStarDetail";
	private const string prefab_Skill = "Prefabs/BPSelect/SkillPiece";
	private const string prefab_Lock = "Prefabs/BPSelect/SkillPiece_Lock";

	/// <summary>
	/// Sprite names in the title atlas used for ammo icons; setup picks one by whether the rank
	/// pierces, homes or neither.
	/// </summary>
	private const string tHoming = "icon_homing";
	private const string tPierce = "icon_penetration";
	private const string tPlain = "icon_way";
	private const string tLock = "icon_lock";

	/// <summary>
	/// Width range of the experience bar: no progress still draws 10, full progress draws 170.
	/// </summary>
	private const int EXP_BAR_MIN = 10;
	private const int EXP_BAR_MAX = 170;

	/// <summary>
	/// First widget depth for the ammo icons inside one skill piece; each icon takes the next
	/// depth, and every piece starts again from this value.
	/// </summary>
	private const int SKILL_ICON_START_DEPTH = 21;

	/// <summary>
	/// Registers this window's prefab path under its type before any instance is requested.
	/// </summary>
	static BpView()
	{
		// index itself
		UniversalConstants.PrefabIndex[typeof(BpView)] = "Prefabs/UI/BpView";
	}

	public static BpView Inst()
	{
		return Get<BpView>();
	}

	/// <summary>
	/// data keeps the bp currently shown, so traverse can ask BpSelect for its neighbour.
	/// </summary>
	private BpSelect bpSelect = null;
	private Window main = null;
	private UserBp data = null;
	// prefabs
	private GameObject obj_Star = null;
	private GameObject obj_Skill = null;
	private GameObject obj_Lock = null;
	// dynamics
	private GameObject[] spawnedStars = null;
	private GameObject[] spawnedSkills = null;
	private UIAtlas atlas = null;
	// global context switch
	private bool isFriend = false;

	private void Awake()
	{
		obj_Star = Resources.Load<GameObject>(prefab_Star);
		obj_Skill = Resources.Load<GameObject>(prefab_Skill);
		obj_Lock = Resources.Load<GameObject>(prefab_Lock);

		bpSelect = FindObjectOfType<BpSelect>();

		main = new Window(this, transform.Find("Main"));

		// cache button locations: mind friend use
		var trans = main.Transform;
		// Prev and Next step through BpSelect's list via traverse; Show hides them in friend mode.
		var buPrev = trans.Find("Button_Prev").GetComponent<UIButton>();
		var buNext = trans.Find("Button_Next").GetComponent<UIButton>();
		buPrev.onClick.Add(new EventDelegate(delegate()
		{
			traverse(false);
		}));
		buNext.onClick.Add(new EventDelegate(delegate()
		{
			traverse(true);
		}));

		var buClose = trans.Find("Button_Close").GetComponent<UIButton>();
		buClose.onClick.Add(new EventDelegate(Close));

		// The title sprite's atlas is reused for the ammo icons created in setup.
		atlas = trans.Find("Sprite_Title").GetComponent<UISprite>().atlas;
	}

	public void ShowExt(UserBp ub)
	{
		Show(ub, true);
	}

	/// <summary>
	/// Content and flying message are built first, then the friend-mode controls are toggled, then
	/// the window is shown and its layer claimed; Close releases that layer.
	/// </summary>
	public void Show(UserBp ub, bool isFriend = false)
	{
		this.isFriend = isFriend;

		pushFlyingMessage(ub);
		setup(ub, isFriend);

		var trans = main.Transform;
		string[] toggles = { "Button_Prev", "Button_Next", "Label_Prev", "Label_Next", "Sprite_Prev", "Sprite_Next" };
		foreach (var toggled in toggles)
			trans.Find(toggled).gameObject.SetActive(!isFriend);
		var spFrame = trans.Find("Sprite_Frame").GetComponent<UISprite>();
		spFrame.height = isFriend ? 870 : 943;

		main.Show();
		clenchLayer(main);
	}

	/// <summary>
	/// Undoes Show: hides the window, releases the layer, withdraws the flying message and destroys
	/// the clones, then tells the opener (Friend in friend mode, BpSelect otherwise).
	/// </summary>
	public void Close()
	{
		main.Hide();
		releaseLayer();
		FlyingMessage.Retrieve();
		clear();
		if (isFriend)
		{
			var f = FindObjectOfType<Friend>();
			if (f != null)
				f.BpDisplayClose();
		}
		else if (bpSelect != null)
		{
			bpSelect.OnDetailsClose();
		}
	}

	private void pushFlyingMessage(UserBp ub)
	{
		var c = ub.data.comment;
		// Only the empty string is skipped; the two-character sequence backslash-n is removed
		// here, not turned into a line break as it is for skill intros.
		if (c != string.Empty)
		{
			c = c.Replace("\\n", string.Empty);
			FlyingMessage.Push(c);
		}
	}

	private void setup(UserBp ub, bool isFriend)
	{
		// sync backup pointer
		data = ub;

		var trans = main.Transform.Find("Profile");
		Avatar.FillAvatar(trans, ub.bpSetId);

		var labelName = trans.Find("Label_Name").GetComponent<UILabel>();
		labelName.text = ub.data.name;
		var objStars = trans.Find("Stars");
		// One star clone per grade point.
		spawnedStars = objStars.GetComponent<LinearSpawner>().Spawn(obj_Star, ub.data.grade);

		var sp2dRarity = trans.Find("Sprite2D_Rarity").GetComponent<UI2DSprite>();
		RaritySprites.Fill(sp2dRarity, ub.data.grade);

		// Reaching or passing maxLevel switches the plate sprite, shows a dash instead of
		// remaining exp and fills the bar.
		bool isMaxLevel = ub.level >= ub.data.maxLevel;
		var labelLevel = trans.Find("Label_Level").GetComponent<UILabel>();
		var spLevel = trans.Find("Sprite_Level").GetComponent<UISprite>();
		labelLevel.text = ub.level.ToString();
		spLevel.spriteName = (isMaxLevel) ? "levelplate_max" : "levelplate_normal";

		var sprName = trans.Find("Sprite_Name").GetComponent<UISprite>();
		sprName.width = isFriend ? 436 : 245;

		trans = trans.Find("Exp");
		trans.gameObject.SetActive(!isFriend);
		var labelExp = trans.Find("Label_Exp").GetComponent<UILabel>();
		var spExp = trans.Find("Sprite_Exp").GetComponent<UISprite>();
		labelExp.text = (isMaxLevel) ? "-" : (ub.dataExp.nextExp - ub.exp).ToString();
		if (isMaxLevel)
			spExp.width = EXP_BAR_MAX;
		else
		{
			var expNeeded = ub.ExpTable[ub.level];
			// A zero ExpTable entry would divide by zero, so the bar is drawn full instead.
			if (expNeeded == 0)
				spExp.width = EXP_BAR_MAX;
			else
			{
				// Linear blend between the bar limits; e.g. 50 of 200 gives factor 0.25, width
				// 0.25*170 + 0.75*10 = 50. The int cast truncates fractions.
				var expFactor = (float)(ub.expOnCurrentLevel) / expNeeded;
				var expWidth = expFactor * EXP_BAR_MAX + (1.0f - expFactor) * EXP_BAR_MIN;
				spExp.width = (int)expWidth;
			}
		}

		trans = main.Transform.Find("SkillPieces");
		// Sprites of the bp's set keyed by name; Dictionary.Add throws if two sprites share a
		// name.
		var spIdx = new System.Collections.Generic.Dictionary<string, Sprite>();
		var BpSprites = Resources.LoadAll<Sprite>(UniversalConstants.GetBpTexturePath(ub.bpSetId));
		foreach (var sp in BpSprites)
			spIdx.Add(sp.name, sp);
		var sb = new StringBuilder();

		// At most five ranks are shown; piece i reads ub.dataBps[i], so dataBps needs at least
		// that many entries.
		int rankCount = ub.maxRank;
		if (rankCount > 5)
			rankCount = 5;	// there simply IS no wild bp...
		var lineAlign = trans.GetComponent<LinearSpawner>();
		spawnedSkills = lineAlign.Spawn(obj_Skill, rankCount);
		for (int i = 0; i < rankCount; ++i)
		{
			var tRank = spawnedSkills[i].transform;
			var dataBp = ub.dataBps[i];
			var labelRank = tRank.Find("Label_Rank").GetComponent<UILabel>();
			var labelAtk = tRank.Find("Label_Attack").GetComponent<UILabel>();

			// += appends the rank number to the text the prefab's label already holds.
			labelRank.text += (i + 1).ToString();
			labelAtk.text = dataBp.attack.ToString();

			// Rank i uses the sprite named by i+1, "1" to "5"; a missing name throws
			// KeyNotFoundException.
			sb.Length = 0;
			sb.Append(i + 1);
			var bpTex = tRank.Find("Sprite2D_BP").GetComponent<UI2DSprite>();
			bpTex.sprite2D = spIdx[sb.ToString()];
			var icons = tRank.Find("Icons").gameObject;
			if (i >= ub.rank)	// marked locked
			{
				bpTex.color = Color.black;
				var lockIcon = NGUITools.AddChild(icons, obj_Lock);
				lockIcon.transform.localPosition = new Vector3(0.0f, 62.00f);
				// The lock label shows how many more are needed: accumulated unlock count plus the
				// count for the next lock, minus ub.count.
				lockIcon.transform.Find("Label_Lock").GetComponent<UILabel>().text = (ub.data.AccumulatedUnlockCount[i] + ub.data.CountNeededToLockNext[i] - ub.count).ToString();
			}
			else
			{
				int type;
				Vector3[][] chart;
				// Pierce wins over homing when both are set; type selects the icon sprite and
				// chart the layout table.
				if (dataBp.pierce > 0)
				{
					type = 1;
					chart = skillIconChartP;
				}
				else if (dataBp.homing > 0)
				{
					type = 0;
					chart = skillIconChartH;
				}
				else
				{
					type = 2;
					chart = skillIconChartW;
				}

				int depth = SKILL_ICON_START_DEPTH;
				// The layout row is chosen by ammo, so ammo must be 1 to 6 for the six-row charts;
				// e.g. piercing with ammo 3 places three icons at (0,105), (-25,25) and (25,25) at
				// scale 0.75.
				var subchart = chart[dataBp.ammo - 1];
				for (int j = 0; j < subchart.Length; ++j)
				{
					var spr = NGUITools.AddChild<UISprite>(icons);
					spr.atlas = atlas;
					var flip = false;
					if (type == 0)
					{
						spr.spriteName = tHoming;
						// Homing icons alternate direction: odd-indexed ones are mirrored.
						if ((j & 1) > 0)
							flip = true;
					}
					else if (type == 1)
					{
						spr.spriteName = tPierce;
					}
					else
					{
						spr.spriteName = tPlain;
					}
					spr.MakePixelPerfect();
					spr.depth = depth++;
					if (flip)
						spr.flip = UIBasicSprite.Flip.Horizontally;

					// The chart entry's x and y place the icon; z is its uniform scale.
					spr.transform.localPosition = new Vector3(subchart[j].x, subchart[j].y);
					spr.transform.localScale = Vector3.one * subchart[j].z;
				}
			}
		}

		trans = main.Transform.Find("Skill");
		var dataSkill = ub.dataSkill;
		var labelSkillLevel = trans.Find("Label_SkillLevel").GetComponent<UILabel>();
		var labelSkillMaxLevel = trans.Find("Label_SkillMaxLevel").GetComponent<UILabel>();
		var labelSkillName = trans.Find("Label_SkillName").GetComponent<UILabel>();
		var labelSkillIntro = trans.Find("Label_SkillIntro").GetComponent<UILabel>();
		// A missing skill or skillId zero shows dashes, the localized NoSkill text and an empty
		// intro.
		if (dataSkill == null || dataSkill.skillId == 0)
		{
			labelSkillLevel.text = "-";
			labelSkillMaxLevel.text = "-";
			labelSkillName.text = Localization.Get("NoSkill");
			labelSkillIntro.text = string.Empty;
		}
		else
		{
			labelSkillLevel.text = ub.skillLevel.ToString();
			labelSkillMaxLevel.text = ub.dataSkill.maxLevel.ToString();
			labelSkillName.text = dataSkill.name;
			// Here the literal backslash-n sequence becomes a real line break.
			labelSkillIntro.text = dataSkill.comment.Replace("\\n", "\n");
		}
	}

	// cleanup needed to prevent memory leak
	private void clear()
	{
		// Lock and ammo icons are children of the skill pieces, so destroying each piece removes
		// them too; nulling the fields makes a second call do nothing.
		if (spawnedStars != null)
		{
			foreach (var s in spawnedStars)
				Destroy(s);
			spawnedStars = null;
		}
		if (spawnedSkills != null)
		{
			foreach (var s in spawnedSkills)
				Destroy(s);
			spawnedSkills = null;
		}
	}

	/// <summary>
	/// Rebuilds in place without touching the window or layer. The old flying message is withdrawn
	/// before the new one is pushed, and clear runs before setup so clones don't pile up.
	/// Non-friend mode is passed because Show hides the buttons that call this in friend mode.
	/// </summary>
	private void traverse(bool forward)
	{
		var next = bpSelect.Traverse(data, forward);
		FlyingMessage.Retrieve();
		pushFlyingMessage(next);
		clear();
		setup(next, false);
	}

	/// <summary>
	/// Icon layouts for homing ranks: row n-1 holds the n icons for ammo n, each as x, y and scale.
	/// </summary>
	static private Vector3[][] skillIconChartH = {
		new Vector3[] {
			new Vector3(0f, 67.00f, 1.00f)
		},
		new Vector3[] {
			new Vector3(-17.00f, 104.00f, 0.75f),
			new Vector3(17.00f, 55.00f, 0.75f)
		},
		new Vector3[] {
			new Vector3(-17.00f, 120.00f, 0.65f),
			new Vector3(17.00f, 67.00f, 0.65f),
			new Vector3(0.00f, 13.00f, 0.65f)
		},
		new Vector3[] {
			new Vector3(-21.00f, 128.00f, 0.6f),
			new Vector3(21.00f, 100.00f, 0.6f),
			new Vector3(-21.00f, 30.00f, 0.6f),
			new Vector3(21.00f, 9.00f, 0.6f)
		},
		new Vector3[] {
			new Vector3(-21.00f, 128.00f, 0.6f),
			new Vector3(21.00f, 100.00f, 0.6f),
			new Vector3(-21.00f, 68.00f, 0.6f),
			new Vector3(21.00f, 34.00f, 0.6f),
			new Vector3(-21.00f, 8.00f, 0.6f)
		},
		new Vector3[] {
			new Vector3(-21.00f, 131.00f, 0.6f),
			new Vector3(21.00f, 115.00f, 0.6f),
			new Vector3(-21.00f, 80.00f, 0.6f),
			new Vector3(21.00f, 62.00f, 0.6f),
			new Vector3(-21.00f, 18.00f, 0.6f),
			new Vector3(21.00f, 2.00f, 0.6f)
		}
	};

	/// <summary>
	/// Same layout scheme for piercing ranks.
	/// </summary>
	static private Vector3[][] skillIconChartP = {
		new Vector3[]
		{
			new Vector3(0, 67, 1)
		},
		new Vector3[]
		{
			new Vector3(-23, 67, 0.9f),
			new Vector3(23, 67, 0.9f)
		},
		new Vector3[]
		{
			new Vector3(0, 105, 0.75f),
			new Vector3(-25, 25, 0.75f),
			new Vector3(25, 25, 0.75f)
		},
		new Vector3[]
		{
			new Vector3(-16, 111, 0.73f),
			new Vector3(16, 111, 0.73f),
			new Vector3(-33, 25, 0.73f),
			new Vector3(33, 25, 0.73f)
		},
		new Vector3[]
		{
			new Vector3(0, 124, 0.6f),
			new Vector3(-22, 75, 0.6f),
			new Vector3(22, 75, 0.6f),
			new Vector3(-36, 6, 0.6f),
			new Vector3(36, 6, 0.6f)
		},
		new Vector3[]
		{
			new Vector3(-33, 106, 0.70f),
			new Vector3(0, 124, 0.7f),
			new Vector3(33, 106, 0.7f),
			new Vector3(-29, 13, 0.7f),
			new Vector3(3, 21, 0.7f),
			new Vector3(29, 13, 0.7f),
		}
	};

	/// <summary>
	/// Same layout scheme for ranks that neither pierce nor home.
	/// </summary>
	static private Vector3[][] skillIconChartW = {
		new Vector3[]
		{
			new Vector3(0, 67, 1)
		},
		new Vector3[]
		{
			new Vector3(-20, 67, 0.9f),
			new Vector3(20, 67, 0.9f)
		},
		new Vector3[]
		{
			new Vector3(0, 105, 0.8f),
			new Vector3(-27, 27, 0.8f),
			new Vector3(27, 27, 0.8f)
		},
		new Vector3[]
		{
			new Vector3(-15, 111, 0.7f),
			new Vector3(15, 111, 0.7f),
			new Vector3(-33, 21, 0.7f),
			new Vector3(33, 21, 0.7f)
		},
		new Vector3[]
		{
			new Vector3(0, 123, 0.65f),
			new Vector3(-19, 65, 0.65f),
			new Vector3(19, 65, 0.65f),
			new Vector3(-37, 9, 0.65f),
			new Vector3(37, 9, 0.65f)
		},
		new Vector3[]
		{
			new Vector3(-30, 108, 0.65f),
			new Vector3(0, 126, 0.65f),
			new Vector3(30, 108, 0.65f),
			new Vector3(-26, 2, 0.65f),
			new Vector3(0, 25, 0.65f),
			new Vector3(26, 2, 0.65f),
		}
	};
}
