/*
 * Shows the experience gained by up to three items after a stage. Open builds one BpExp per slot
 * and starts its LevelUp coroutine, which animates the slot from the old item state to the grown
 * one. Every slot ends in quit, which marks it Done and calls CheckDone. When every slot is done,
 * finish enables OK, sometimes only after a level-up dialog. Taps reaching OnClick skip the
 * animations. OK runs FreshUp, which releases the event mask, calls ResultInfo.SequentialPopup and
 * closes.
 */
using UnityEngine;
using System.Collections;
using System;

public class BpExpWindow : WindowSingular {
	public static BpExpWindow Open() {
		return SubjectiveSpawn.Open<BpExpWindow>();
	}
	
	static BpExpWindow() {
		UniversalConstants.PrefabIndex[typeof(BpExpWindow)] = "Prefabs/Stage/UI/Result_BpExp";
	}
	
	const int SLOT_COUNT = 3;
	
	UIButton btnOk = null;
	BpExp[] expItems;
	bool skip;
	int skipTapCount;
	int originalLevelMaxCount;
	bool finished;
	
	public BpExpWindow() {
		btnOk = null;
		expItems = new BpExp[SLOT_COUNT];
		skip = false;
		skipTapCount = 0;
		// Captured at construction so finish can tell whether the animations raised
		// UserBp.LevelMaxCount.
		originalLevelMaxCount = UserBp.LevelMaxCount;
		finished = false;
	}
	
	void Awake() {
		setWindow();
		btnOk = transform.Find("Button_OK").GetComponent<UIButton>();
		btnOk.onClick.Add(new EventDelegate(this.FreshUp));
	}
	
	protected override void Start(){
	}
	
	public void Open(UserBp[] origins, UserBp[] growns) {
		main.Show();
		// FreshUp releases this stack id. NGUI's fallThrough sends otherwise unhandled clicks to
		// this object, which is how taps reach OnClick.
		eventLayerStackId = GuiCameraLayerMaskManager.SetEventLayerMask(gameObject);
		UICamera.fallThrough = gameObject;
		btnOk.isEnabled = false;
		var lu = transform.Find("LineUp");
		int count = origins.Length;
		if (count > BpExpWindow.SLOT_COUNT)
			count = BpExpWindow.SLOT_COUNT;
		// All three slots are built even when there are fewer origins. An empty slot gets null
		// data, hides its figures and quits at once. growns is read at every index, so it needs at
		// least three entries.
		for (int i = 0 ; i < BpExpWindow.SLOT_COUNT ; ++i) {
			var t = lu.Find(i.ToString());
			var ex = i < count ? origins[i] : null;
			expItems[i] = new BpExp(t, ex, this);
			StartCoroutine(expItems[i].LevelUp(growns[i]));
		}
	}

	public void OnClick() {
		++skipTapCount;
		// The first and second taps stop every slot through Break; only the first does any work.
		// From the third tap on, finish runs if it has not run yet.
		if (skipTapCount < BpExpWindow.SLOT_COUNT) {
			if (!skip)
				foreach (var e in expItems)
					e.Break();
			skip = true;
		} else if (!finished) {
			finish();
		}
	}
	
	public void CheckDone() {
		// An empty slot quits synchronously inside StartCoroutine while Open is still filling
		// expItems, so a null entry counts as not done.
		foreach (var e in expItems)
			if (e == null || !e.Done)
				return;
		if (!finished)
			finish();
	}
	
	void finish() {
		// The dialog appears only if the cap count rose and the old count was below
		// DataSpBase.MaxLevel - 1. With MaxLevel 5, an old count of 4 shows no dialog. In that
		// case OK is enabled from the dialog's Act.
		if (UserBp.LevelMaxCount > originalLevelMaxCount
		 && originalLevelMaxCount < DataSpBase.MaxLevel - 1) {
			var slu = SpBaseLevelUpDialog.Open();
			slu.Act = () => {
				btnOk.isEnabled = true;
			};
		} else {
			btnOk.isEnabled = true;
		}
		finished = true;
	}
	
	public void FreshUp() {
		SoundManager.Instance.PlaySE_YES();
		GuiCameraLayerMaskManager.DrawOut(eventLayerStackId);
		var ri = GameObject.FindObjectOfType<ResultInfo>();
		ri.SequentialPopup();
		close();
	}

	class BpExp {
		const int EXP_BAR_MIN = 40;
		const int EXP_BAR_MAX = 200;
		const float EXP_BAR_MAX_DURATION = 2f;
		const float START_DELAY = 0.3f;
		const string rankAttackPrefabPath = "Prefabs/Stage/UI/Result_BpExp_RankAttack";
		const string metamorphosisPrefabPath = "Prefabs/Stage/UI/Result_BpExp_Hint";
		const string metamorphosisNum = "MetamorphosisNum";
		const string metamorphosisType = "MetamorphosisType";
		static GameObject rankAttackPrefab = null;
		static GameObject metamorphosisPrefab = null;
		
		static AnimationCurve barCurveOrdinary = new AnimationCurve(
			new Keyframe(0, 0),
			new Keyframe(1, 1)
			);
		
		static AnimationCurve barCurve = new AnimationCurve(
			new Keyframe(0, 0, 3.307056f, 3.307056f),
			new Keyframe(0.3910353f, 0.7593569f, 1.002386f, 1.002386f),
			new Keyframe(1f, 1f, 0.08061947f, 0.08061947f)
			);
		
		/// <summary>
		/// Maps the fraction of a level gained to a fraction of EXP_BAR_MAX_DURATION. It starts at
		/// 0.2, so a tiny gain still takes about 0.4 s and a full level takes 2 s.
		/// </summary>
		static AnimationCurve durationCurve = new AnimationCurve(
			new Keyframe(0, 0.2f, 1.608838f, 1.608838f),
			new Keyframe(0.4726722f, 0.7669716f, 0.820703f, 0.820703f),
			new Keyframe(1f, 1f, 0.07475633f, 0.07475633f)
			);
		
		UILabel labelExp;
		UILabel labelLevel;
		UILabel labelLevelText;
		UILabel labelName;
		UI2DSprite img;
		UISprite spriteExp;
		UISprite spriteLevel;
		GameObject root;
		UserBp data;
		UserBp grown;
		RankAttack[] ranks;
		/// <summary>
		/// Set by Break. Every wait loop in LevelUp checks it each frame and jumps to finalize.
		/// </summary>
		bool forceSkip = false;
		BpExpWindow bew;
		public bool Done { get; private set; }
		
		public BpExp(Transform t, UserBp data, BpExpWindow bew) {
			Done = false;
			this.bew = bew;
			linkComponents(t);
			
			// With data, one rank widget is spawned per maxRank and the starting state is shown.
			// Without data, the exp and level widgets are hidden and ranks is empty, so later
			// loops do nothing.
			if (data != null) {
				ranks = new RankAttack[data.maxRank];
				if (rankAttackPrefab == null)
					rankAttackPrefab = Resources.Load<GameObject>(rankAttackPrefabPath);
				
				var bs = t.Find("Data").GetComponent<BilinearSpawner>();
				var os = bs.ConsistentSpawn(rankAttackPrefab, data.maxRank, 3, 0);
				for (int i = 0 ; i < os.Length ; ++i) {
					ranks[i] = new RankAttack(os[i].transform, data, i + 1);
				}
				labelName.text = data.data.name;
				img.sprite2D = Array.Find(
					Resources.LoadAll<Sprite>(UniversalConstants.GetBpTexturePath(data.bpSetId)),
					s => s.name == "01");
				stabilize(data);
			} else {
				ranks = new RankAttack[0];
				UILabel[] toBeHide = new UILabel[] { labelExp, labelLevel, labelLevelText };
				UISprite[] toBeHide2 = new UISprite[] { spriteExp, spriteLevel };
				foreach (var l in toBeHide)
					l.gameObject.SetActive(false);
				foreach (var s in toBeHide2)
					s.gameObject.SetActive(false);
			}
			
			this.data = data;
		}
		
		public void Break() {
			forceSkip = true;
		}
		
		/// <summary>
		/// Animates one slot from data to grown; every exit goes through quit or finalize so
		/// CheckDone is reached.
		/// </summary>
		public IEnumerator LevelUp(UserBp grown) {
			if (data == null) {
				quit();
				yield break;
			}
			
			this.grown = grown;
			// No gain skips the animation. grown is already stored, so quit still registers it.
			var exp = grown.exp - data.exp;
			if (exp <= 0) {
				quit();
				yield break;
			}
			
			int current = data.expOnCurrentLevel;
			int total = data.ExpTable[data.level];
			var time = DateTime.Now;
			while (true) {
				if (forceSkip) {
					finalize();
					yield break;
				}
				var t = DateTime.Now;
				var ts = t.Subtract(time);
				if (ts.TotalSeconds >= START_DELAY)
					break;
				yield return null;
			}
			
			bool wait;
			// Each pass animates up to one level. The remaining gain goes to AbsorbExp and its
			// result becomes the new remainder, so the loop repeats while that remainder is
			// positive. If expOnCurrentLevel comes back as 0, the pass counts as a level-up and
			// the bar runs to full width with the eased curve.
			do {
				exp = data.AbsorbExp(exp);
				int to = data.expOnCurrentLevel;
				var levelUp = (to == 0);
				if (levelUp)
					to = total;
				// The label shows the exp still needed for the level. The counter runs from that
				// to what is left after this pass, or to 0 on a level-up.
				labelExp.text = (total - current).ToString();
				updateExpBar(current, total);
				var duration = durationCurve.Evaluate((float)(to - current) / total) * EXP_BAR_MAX_DURATION;
				var numberAnim = labelExp.gameObject.AddComponent<NumberCounter>();
				numberAnim.Begin(
					labelExp.text,
					(data.expOnCurrentLevel == 0 ? 0 : total - data.expOnCurrentLevel).ToString(),
					duration);
				var tw = TweenWidth.Begin(spriteExp, duration, calcWidth(to, total));
				tw.animationCurve = levelUp ? barCurve : barCurveOrdinary;
				
				wait = true;
				tw.onFinished.Clear();
				tw.onFinished.Add(new EventDelegate(() => {
					wait = false;
				}));
				while (wait) {
					// The counter and tween are removed at once so they stop writing before
					// finalize sets the final values.
					if (forceSkip) {
						// 強制終了
						GameObject.DestroyImmediate(numberAnim);
						GameObject.DestroyImmediate(tw);
						finalize();
						yield break;
					}
					yield return null;
				}
				if (levelUp) {
					labelLevel.text = data.level.ToString();
					wait = true;
					SoundManager.Instance.PlaySE(41, false, 1);
					var perf = Performer.AddInstantly(
						root,
						"Effects/cult_EFFBPLEVELUP",
						Performer.Type.Effect,
						0f, 1.5f);
					perf.Act = () => {
						wait = false;
					};
					while (wait) {
						if (forceSkip) {
							// スキップ
							perf.End();
							finalize();
							yield break;
						}
						yield return null;
					}
				}
				current = data.expOnCurrentLevel;
				total = data.ExpTable[data.level];
			} while (exp > 0);
			// After the last pass, a maxed item shows '-' and the max plate. A pass that ended
			// exactly on a level boundary resets the bar to empty and shows the full requirement.
			if (data.level >= data.data.maxLevel) {
				labelExp.text = "-";
				spriteLevel.spriteName = "levelplateL_max";
			} else if (current == 0) {
				labelExp.text = total.ToString();
				updateExpBar(0, total);
			}
			
			// ランク開放表示
			var len = ranks.Length;
			// Each rank counts toward its grown attack. Indices from the old rank up to, but not
			// including, the new rank are unlocked; going from rank 1 to 3 unlocks indices 1 and
			// 2.
			for (int i = 0 ; i < len ; ++i) {
				var r = ranks[i];
				r.UpdateInfoProgressively(grown.dataBps[i]);
				if (i >= data.rank && i < this.grown.rank) {
					r.Unlock();
				}
			}
			
			time = DateTime.Now;
			// Waits for the rank counters to run for UPDATE_PROCEDURE_LENGTH. A skip here snaps
			// every rank to its final value and colour.
			while (true) {
				if (forceSkip) {
					// スキップ
					for (int i = 0 ; i < len ; ++i) {
						var r = ranks[i];
						r.StopUpdateProgress();
						r.UpdateInfo(grown.dataBps[i]);
						if (i >= data.rank && i < this.grown.rank)
							r.Unlock();
					}
					finalize();
					yield break;
				}
				var t = DateTime.Now;
				var ts = t.Subtract(time);
				if (ts.TotalSeconds >= RankAttack.UPDATE_PROCEDURE_LENGTH)
					break;
				yield return null;
			}
			
			// ヒントパネルの設置（あれば）
			len = grown.dataBps.Length;
			string metamorphosis = string.Empty;
			// 1. ダメージバリエーションが変わっていたら
			for (int i = len - 1 ; i >= 0 ; --i) {
				var g = grown.dataBps[i];
				var d = data.dataBps[i];
				if (g.ammoType != d.ammoType) {
					string template = Localization.Get(metamorphosisType);
					string newType = Enum.GetName(typeof(DataBp.AmmoType), grown.dataBps[i].ammoType);
					newType = Localization.Get(metamorphosisType + newType);
					metamorphosis = string.Format(template, i + 1, newType);
				}
			}
			// 2. ダメージ値が上昇していたら
			if (string.IsNullOrEmpty(metamorphosis))
				for (int i = len - 1 ; i >= 0 ; --i) {
					if (grown.dataBps[i].ammo > data.dataBps[i].ammo) {
						string template = Localization.Get(metamorphosisNum);
						metamorphosis = string.Format(template, i + 1, grown.dataBps[i].ammo);
					}
				}
			if (!string.IsNullOrEmpty(metamorphosis)) {
				if (metamorphosisPrefab == null)
					metamorphosisPrefab = Resources.Load<GameObject>(metamorphosisPrefabPath);
				var mObj = NGUITools.AddChild(root, metamorphosisPrefab);
				mObj.transform.Find("Label_Message").GetComponent<UILabel>().text = metamorphosis;
				// The first loaded tween is cast to TweenPosition. Its end releases the wait, and
				// a skip snaps the panel to that tween's end position.
				var tp = TweenLoader.Load(mObj, "UITweens/popwindowanimtween")[0] as TweenPosition;
				tp.onFinished.Add(new EventDelegate(() => {
					wait = false;
				}));
				wait = true;
				while (wait) {
					if (forceSkip) {
						// 強制終了
						mObj.transform.localPosition = tp.to;
						GameObject.DestroyImmediate(tp);
						finalize();
						yield break;
					}
					yield return null;
				}
			}
			quit();
		}
		
		void linkComponents(Transform t) {
			root = t.gameObject;
			labelExp = t.Find("Label_Exp").GetComponent<UILabel>();
			labelLevel = t.Find("Label_Level").GetComponent<UILabel>();
			labelLevelText = t.Find("Label_LevelText").GetComponent<UILabel>();
			labelName = t.Find("Label_Name").GetComponent<UILabel>();
			img = t.Find("Sprite2D_BP").GetComponent<UI2DSprite>();
			spriteExp = t.Find("Sprite_Exp").GetComponent<UISprite>();
			spriteLevel = t.Find("Sprite_Level").GetComponent<UISprite>();
		}
		
		void updateExpBar(int current, int total) {
			var width = calcWidth(current, total);
			spriteExp.width = width;
		}
		
		/// <summary>
		/// Maps progress linearly from EXP_BAR_MIN to EXP_BAR_MAX and truncates: 50 of 100 gives
		/// 0.5*200 + 0.5*40 = 120. A total of 0 gives full width, which stabilize passes for a
		/// maxed item.
		/// </summary>
		int calcWidth(int current, int total) {
			if (total == 0)
				return EXP_BAR_MAX;
			var ratio = (float)current / total;
			float width = ratio * EXP_BAR_MAX + (1 - ratio) * EXP_BAR_MIN;
			return (int)width;
		}
		
		/// <summary>
		/// Shows a state with no animation: '-' at max level, otherwise nextExp minus exp.
		/// </summary>
		void stabilize(UserBp ub) {
			bool max = (ub.level >= ub.data.maxLevel);
			labelExp.text = (max ? "-" : (ub.dataExp.nextExp - ub.exp).ToString());
			labelLevel.text = ub.level.ToString();
			spriteLevel.spriteName = (ub.level >= ub.data.maxLevel ? "levelplateL_max" : "levelplateL_normal");
			updateExpBar(ub.expOnCurrentLevel, max ? 0 : ub.ExpTable[ub.level]);
		}
		
		void finalize() {
			var rc = ranks.Length;
			for (int i = 0 ; i < rc ; ++i) {
				var r = ranks[i];
				r.UpdateInfo(grown.dataBps[i]);
				if (i >= data.rank && i < grown.rank) {
					r.Unlock();
				}
			}
			stabilize(grown);
			quit();
		}

		/// <summary>
		/// Every path of LevelUp ends here. grown is registered only when it was set, which never
		/// happens for an empty slot.
		/// </summary>
		void quit() {
			if (grown != null) {
				grown.AddToList();
				grown.TakePosition();
			}
			Done = true;
			bew.CheckDone();
		}
		
		class RankAttack {
			public const float UPDATE_PROCEDURE_LENGTH = 0.2f;
			
			UILabel labelAttack;
			GameObject spriteRock;
			GameObject spriteLock;
			DataBp data;
			int rank;
			int attack;
			static Color cPlus = new Color(1f / 255 * 45, 1f / 255 * 220, 1f / 255 * 255, 1f / 255 * 255);
			static Color cMinus = new Color(1f / 255 * 255, 4.7222223f, 1f / 255 * 255, 1f / 255 * 255);
			
			public RankAttack(Transform t, UserBp data, int rank) {
				var lr = t.Find("Label_Rank").GetComponent<UILabel>();
				lr.text = lr.text + rank;
				labelAttack = t.Find("Label_Attack").GetComponent<UILabel>();
				spriteRock = t.Find("Sprite_Rock").gameObject;
				spriteLock = t.Find("Sprite_Lock").gameObject;
				
				// rank arrives 1-based for the label and is zero-based from here on. A rank beyond
				// dataBps shows '-' and the rock only, with no lock.
				--rank;
				if (rank >= data.dataBps.Length) {
					this.data = null;
					labelAttack.text = "-";
					attack = 0;
				} else {
					this.data = data.dataBps[rank];
					labelAttack.text = this.data.attack.ToString();
					attack = this.data.attack;
				}
				
				this.rank = rank;
				
				var active = (rank < data.rank);
				labelAttack.gameObject.SetActive(this.data == null ? false : active);
				spriteRock.SetActive(!active);
				spriteLock.SetActive(this.data == null ? false : !active);
			}
			
			public void UpdateInfo(DataBp newData) {
				labelAttack.text = newData.attack.ToString();
				labelAttack.color = newData.attack > attack ? cPlus : newData.attack < attack ?
					cMinus : Color.white;
				attack = newData.attack;
			}
			
			public void UpdateInfoProgressively(DataBp newData) {
				var nc = labelAttack.gameObject.AddComponent<NumberCounter>();
				nc.Begin(labelAttack.text, newData.attack.ToString(), UPDATE_PROCEDURE_LENGTH);
				
				var spColor = newData.attack > attack ? cPlus : newData.attack < attack ?
					cMinus : Color.white;
				var color = TweenColor.Begin(labelAttack.gameObject, UPDATE_PROCEDURE_LENGTH, spColor);
				// attack changes only when the colour tween ends. If StopUpdateProgress destroys
				// the tween first, UpdateInfo still colours the value against the old attack.
				color.onFinished.Add(new EventDelegate(() => {
					attack = newData.attack;
				}));
			}
			
			public void StopUpdateProgress() {
				var i = labelAttack.gameObject.GetComponent<NumberCounter>();
				if (i != null && labelAttack.gameObject.activeSelf)
					i.End();
				var c = labelAttack.GetComponent<TweenColor>();
				if (c != null) {
					labelAttack.color = c.to;
					GameObject.DestroyImmediate(c);
				}
			}
			
			public void Unlock() {
				labelAttack.gameObject.SetActive(true);
				spriteRock.gameObject.SetActive(false);
				spriteLock.gameObject.SetActive(false);
			}
		}
	}
}
