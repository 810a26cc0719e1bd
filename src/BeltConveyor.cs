/*
 * At each turn end, moves every entity standing on a conveyor cell one cell in that tile's
 * direction. This runs only while the game state is active, a conveyor exists and time stop is
 * off. ProcFlow updates each moved entity's Index at once and starts its flow animation.
 * CoPlaceStageEntity then waits 0.4 s and places the moved BP entities through StageScene_Game.
 * The two coroutines share isDoing, placeCoroutine and movedStageEntityList. If a turn ends while
 * placement is still pending, that coroutine is stopped and its entities are snapped to their new
 * cells and placed first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class BeltConveyor : MonoBehaviour
{
	private StageScene scene;
	/// <summary>
	/// True from the start of CoPlaceStageEntity until its placing loop ends; ProcFlow reads it to
	/// see whether a placement is still pending.
	/// </summary>
	private bool isDoing;
	private IList<StageEntity> movedStageEntityList;
	private ItemManager itemManager;
	private Coroutine placeCoroutine;
	
	private void Awake ()
	{
		this.isDoing = false;
		this.movedStageEntityList = new List<StageEntity> ();
		
		this.scene = GameObject.Find ("Scene").GetComponent<StageScene> ();
		this.itemManager = GameObject.Find ("ItemManager").GetComponent<ItemManager> ();
	}
	
	private void Start ()
	{
		NotificationCenter.DefaultCenter.AddObserver (this, "TurnEnd");
	}

	private void Update ()
	{
	}

	public void TurnEnd (NotificationCenter.Notification param)
	{
		if (!scene.FSM.IsInState (Singleton.Instance <StageScene_Game> ())) return;
		if (!this.scene.ExistBeltConveyor || this.itemManager.IsTimeStop) {
			return;
		}
		StartCoroutine (ProcFlow ());
	}
	
	private IEnumerator ProcFlow ()
	{
		// The board is 5 cells wide and Index is y * 5 + x, so index 13 is x 3, y 2.
		var col = 5;
		var xs = StageConfig.CELL_XS;
		var ys = StageConfig.CELL_YS;
		if (this.isDoing) {
			this.StopCoroutine (this.placeCoroutine);
			foreach (StageEntity se in this.movedStageEntityList) {
				// Entities other than EnemyBP sit BP_OFFSET_Y higher in their cell, both here and
				// in the flow below.
				var offset = se.Kind == StageEntity.Kinds.EnemyBP ? 0.0f : StageConfig.BP_OFFSET_Y;
				var index = se.Index;
				var x = index % col;
				var y = index / col;
				if (index < 0) {
					continue;
				}
				var dst = new Vector3 (xs [x], ys [y] + offset, -2f);
				// Index already holds the target set by the previous ProcFlow, so the entity jumps
				// to the place its unfinished flow was heading for.
				se.Skip (dst);
				if (se.IsBP ()) {
					Singleton.Instance <StageScene_Game> ().PlaceStageEntity (se);
				}
			}
			this.isDoing = false;
		}

		// The query is deferred, so the conveyor indices are read again at each Contains call
		// below.
		var list = this.scene.BgStageEntityList.Where (n => n.Kind == StageEntity.Kinds.BeltConveyorTile).Select ((arg1, arg2) => arg1.Index);
		// Cleared only now because the skip loop above still needed the previous turn's entities.
		this.movedStageEntityList.Clear ();
		foreach (StageEntity se in this.scene.StageEntityList) {
			if (list.Contains (se.Index)) {
				var index = se.Index;
				var tile = (this.scene.BgStageEntityList.Where (n => n.Index == index).First ()) as BeltConveyorTile;
				var x = index % col;
				var y = index / col;
				var offset = se.Kind == StageEntity.Kinds.EnemyBP ? 0.0f : StageConfig.BP_OFFSET_Y;
				var src = new Vector3 (xs [x], ys [y] + offset, -2f);
				// Up subtracts a whole row: index 12 (x 2, y 2) moves to index 7. Each entity is
				// visited once, so it moves at most one cell per turn even if it lands on another
				// conveyor.
				if (tile.Dir == BeltConveyorTile.Direct.Up) {
					var dst = new Vector3 (xs [x], ys [y - 1] + offset, -2f);
					se.Flow (src, dst);
					se.Index = (index - col);
				} else if (tile.Dir == BeltConveyorTile.Direct.Down) {
					var dst = new Vector3 (xs [x], ys [y + 1] + offset, -2f);
					se.Flow (src, dst);
					se.Index = (index + col);
				} else if (tile.Dir == BeltConveyorTile.Direct.Left) {
					var dst = new Vector3 (xs [x - 1], ys [y] + offset, -2f);
					se.Flow (src, dst);
					se.Index = (index - 1);
				} else if (tile.Dir == BeltConveyorTile.Direct.Right) {
					var dst = new Vector3 (xs [x + 1], ys [y] + offset, -2f);
					se.Flow (src, dst);
					se.Index = (index + 1);
				} else {
					Debug.LogError ("Unexpected Direct");
				}
				
				this.movedStageEntityList.Add (se);
			}
		}

		// Placement starts only when something moved; otherwise isDoing stays false.
		if (this.movedStageEntityList.Count > 0) {
			this.placeCoroutine = StartCoroutine (CoPlaceStageEntity ());
		}
		
		yield break;
	}
	
	private IEnumerator CoPlaceStageEntity ()
	{
		this.isDoing = true;
		SoundManager.Instance.PlaySE(47); // 動く床が動く
		yield return new WaitForSeconds (0.4f);
		// Only BP entities are placed again; other moved entities just keep their new Index.
		foreach (StageEntity se in this.movedStageEntityList) {
			if (se.IsBP ()) {
				Singleton.Instance <StageScene_Game> ().PlaceStageEntity (se);
			}
		}
		this.isDoing = false;
	}
}
