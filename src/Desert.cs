/*
 * Spreads desert across the board every defaultCount turn ends, which is 4 plus the GodOfForest
 * skill total. ProcDesert visits desert tiles in random order and checks each tile's four
 * neighbors in random order. It turns one neighbor into a new desert tile, choosing an empty
 * EnemyBP cell first, else the first BP entity found, unless a skill flag protects its kind.
 * LockObject is held for the whole pass and released on every exit. If nothing spreads,
 * OnCheckNoMore is posted. If a new tile leaves no empty cell, the scene's ProcNoMore coroutine is
 * started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cult;

public class Desert : MonoBehaviour
{
	private StageScene scene;
	private int count;
	private int defaultCount;
	/// <summary>
	/// Set when GodOfForest is held; besides delaying the spread, it keeps entities of kind BP from
	/// being taken.
	/// </summary>
	private bool isUsedSkill = false;
	private bool isUsedHelperSkill = false;
	
	private void Awake ()
	{
		this.count = 0;
		isUsedSkill = isUsedHelperSkill = false;
		this.scene = GameObject.Find ("Scene").GetComponent<StageScene> ();
	}
	
	private void Start ()
	{
		defaultCount = 4;
		if (BPSkill.HasSkill(BPSkill.Kinds.GodOfForest)) {
			defaultCount += BPSkill.GetTotalParam(BPSkill.Kinds.GodOfForest);
			isUsedSkill = true;
		}

		NotificationCenter.DefaultCenter.AddObserver (this, "TurnEnd");
	}
	
	private void Update ()
	{
	}
	
	public void TurnEnd (NotificationCenter.Notification param)
	{
		if (!scene.FSM.IsInState (Singleton.Instance <StageScene_Game> ())) return;
		if (!this.scene.ExistDesert) {
			return;
		}

		this.count++;
		// With defaultCount 4 the desert acts on the 4th, 8th, and every later fourth turn end,
		// and count goes back to 0 after each pass.
		if (this.count >= this.defaultCount) {
			StartCoroutine (this.ProcDesert ());
			this.count = 0;
		}
	}
	
	private IEnumerator ProcDesert ()
	{
		LockObject.Instance.Lock ();
		IList<StageEntity> list = this.scene.StageEntityList.Where (n => n.Kind == StageEntity.Kinds.DesertTile).ToList ();
		if (list.Count == 0) {
			LockObject.Instance.Unlock ();
			yield break;
		}
		list = Algorithm.Shuffle <StageEntity> (list);
		var col = 5;
		var row = 5;
		foreach (DesertTile dt in list) {
			var index = dt.Index;
			var x = index % col;
			// col and row are both 5, so this gives the row of the index.
			var y = index / row;
			var dirs = new int[]{ 0, 1, 2, 3 };
			dirs = Algorithm.Shuffle <int> (dirs, 5);
			List <StageEntity> targetList = new List<StageEntity> ();
			// Direction 0 is up, 1 is right, 2 is down and 3 is left. Edge checks keep neighbors
			// on the board, and cells over conveyor, mole or Jibakun background tiles are skipped.
			foreach (var i in dirs) {
				if (i == 0 &&
				    y - 1 >= 0) {
					if (!IsIgnoreSpecialTile (index - col)) {
						// Needs an entity in StageEntityList for every board index that passes the
						// checks, otherwise First throws.
						targetList.Add (this.scene.StageEntityList.Where (n => n.Index == (index - col))
					               .First ());
					}
				} else if (i == 1 &&
						   x + 1 < col) {
					if (!IsIgnoreSpecialTile (index + 1)) {
						targetList.Add (this.scene.StageEntityList.Where (n => n.Index == (index + 1))
					               .First ());
					}
				} else if (i == 2 &&
						   y + 1 < row) {
					if (!IsIgnoreSpecialTile (index + col)) {
						targetList.Add (this.scene.StageEntityList.Where (n => n.Index == (index + col))
					               .First ());
					}
				} else if (i == 3 &&
						   x - 1 >= 0) {
					if (!IsIgnoreSpecialTile (index - 1)) {
						targetList.Add (this.scene.StageEntityList.Where (n => n.Index == (index - 1))
					               .First ());
					}
				}
			}
			// An empty EnemyBP cell wins over any BP, and only one cell spreads per pass because
			// the coroutine ends right after the first conversion.
			var l = targetList.Where (n => n.Kind == StageEntity.Kinds.EnemyBP && n.IsEmpty == true);
			if (l.Count () > 0) {
				var se = l.First ();
				this.scene.StageEntityList.Remove (se);
				AddDesertTile (se.Index);
				se.Recycle ();
				LockObject.Instance.Unlock ();
				yield break;
			}
			l = targetList.Where (n => n.IsBP () == true);
			if (l.Count () > 0) {
				var se = l.First ();
				// A protected BP ends this desert tile's turn through continue, so the next desert
				// tile gets a chance rather than another neighbor of this one.
				if (isUsedSkill && se.Kind == StageEntity.Kinds.BP) {
					continue;
				}
				if (isUsedHelperSkill && se.Kind == StageEntity.Kinds.HelperBP) {
					continue;
				}
				// The entity is removed before the new tile is added at the same index, which
				// keeps one entity per index.
				this.scene.StageEntityList.Remove (se);
				AddDesertTile (se.Index);
				se.Recycle ();
				LockObject.Instance.Unlock ();
				yield break;
			}
		}
		// Reached only when no desert tile converted a neighbor in this pass.
		NotificationCenter.DefaultCenter.PostNotification (this, "OnCheckNoMore");
		LockObject.Instance.Unlock ();
	}

	private bool IsIgnoreSpecialTile(int index) {
		IList<StageEntity> bgList = this.scene.BgStageEntityList;
		if (bgList.Any (n => n.Index == index && n.Kind == StageEntity.Kinds.BeltConveyorTile) ||
		    bgList.Any (n => n.Index == index && n.Kind == StageEntity.Kinds.MoleTile) ||
		    bgList.Any (n => n.Index == index && n.Kind == StageEntity.Kinds.JibakunTile)){
			return true;
		}
		return false;
	}
	
	public void AddDesertTile (int index)
	{
		StartCoroutine (CoAddDesertTile (index));
	}
	
	private IEnumerator CoAddDesertTile (int index)
	{
		// Turns the index into a cell position on the 5-wide board, at z -1.
		var x = index % 5;
		var y = index / 5;
		var xs = StageConfig.CELL_XS;
		var ys = StageConfig.CELL_YS;
		var pos = new Vector3 (xs [x], ys [y], -1f);
		var eff = ObjectPool.InstantiateResources ("Effects/cult_EFFDESERT001");
		eff.transform.localPosition = pos;
		SoundManager.Instance.PlaySE(50); // 砂漠の発生
		
		var prefabName = "Prefabs/Stage/BGParts/cult_BGPANEL471";
		var entity = Utility.InstantiateResourcesComponent<StageEntity> (prefabName);
		entity.Kind = StageEntity.Kinds.DesertTile;
		entity.transform.localPosition = pos;
		entity.Index = index;
		entity.Lv = 0;
		entity.IsEmpty = false;
		this.scene.StageEntityList.Add (entity);
		
		// 置けない場所がないか？
		bool isStalemate =
			this.scene
			.StageEntityList
			.Where (n => n.IsEmpty == true)
			.Count () == 0;
		
		// The new tile is added as not empty before this count, so a board that is now full is
		// caught at once.
		if (isStalemate) {
			Debug.Log ("Stalemate (by Desert)");
			this.scene.StartCoroutine ("ProcNoMore");
		}
		
		// The new tile fades in from transparent after 0.5 s over 0.3 s, and the spawn effect is
		// removed after 1.5 s.
		iTween.FadeFrom (entity.gameObject, iTween.Hash ("delay", (float) 0.5, "time", (float) 0.3, "a", (float)0));
		yield return new WaitForSeconds (1.5f);
		ObjectPool.Destroy (eff);
		yield break;
	}
}
