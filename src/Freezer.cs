/*
 * Every few turns during gameplay, this spreads ice on a 5x5 board. TurnEnd counts turns for each
 * freezer kind present in the scene and starts ProcFreezer when that kind's period is reached.
 * ProcFreezer locks input and shuffles the existing ice and freezer cells. For each of these cells
 * it tries ProcRandomFreezer on the cell's unblocked orthogonal neighbours, and stops at the first
 * freeze that succeeds. Freezing an empty cell or a BP goes through AddIceTile, whose coroutine
 * creates the ice entity, adds it to the scene list and starts the scene's no-more check when no
 * empty entity is left.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Freezer : MonoBehaviour
{
  private StageScene scene;
  /// <summary>
  /// Turns counted since the last freeze for each freezer kind, and the turn count that triggers a
  /// freeze.
  /// </summary>
  private int freezerCount, freezer2Count, freezerDefaultCount, freezer2DefaultCount;

  public Freezer() {}


  private void Awake()
  {
    freezerCount = freezer2Count = 0;

    scene = GameObject.Find ("Scene").GetComponent<StageScene> ();
  }

  // Use this for initialization
  private void Start ()
  {
    freezerDefaultCount = 5;
    freezer2DefaultCount = 4;

    NotificationCenter.DefaultCenter.AddObserver(this, "TurnEnd");
  }
    
  // Update is called once per frame
  private void Update () {
  }


  public void TurnEnd(NotificationCenter.Notification param)
  {
    // Turn ends while the scene's state machine is not in StageScene_Game are ignored and leave
    // the counters unchanged.
    if( !scene.FSM.IsInState( Singleton.Instance<StageScene_Game>() ) )
      return;
    
    if( scene.ExistFreezer ) {
      freezerCount++;
      // With a period of 5, the fifth counted turn starts a freeze and resets the counter. The
      // second kind uses its own period of 4, so both can fire in the same turn and run two
      // ProcFreezer coroutines.
      if( freezerCount >= freezerDefaultCount ) {
        StartCoroutine( ProcFreezer() );
        freezerCount = 0;
      }
    }
    
    if( scene.ExistFreezer2 ) {
      freezer2Count++;
      if( freezer2Count >= freezer2DefaultCount ) {
        StartCoroutine( ProcFreezer() );
        freezer2Count = 0;
      }
    }
  }
  
  private IEnumerator ProcFreezer()
  {
    // Input stays locked until one freeze succeeds or every source cell has been tried; both exit
    // paths below unlock.
    SingletonMonoBehaviour<LockObject>.Instance.Lock();
    
    // Sources are foreground ice tiles of both kinds plus background freezer tiles of both kinds,
    // so ice already on the board spreads as well.
    IList<StageEntity> list = scene.StageEntityList.Where( n => n.Kind == StageEntity.Kinds.IceTile || n.Kind == StageEntity.Kinds.BPIceTile ).Concat( scene.BgStageEntityList.Where( n => n.Kind == StageEntity.Kinds.FreezerTile || n.Kind == StageEntity.Kinds.Freezer2Tile ) ).ToList();
    
    // Shuffling picks a random source order. The first source with a successful action ends the
    // pass, so at most one cell changes per call.
    list = Cult.Algorithm.Shuffle( list );
    
    int col = 5,row = 5,i;
    foreach( Tile tile in list ) {
      i = tile.Index;
      // Cell index i maps to column i % 5 and row i / 5. For i = 7 that gives x = 2 and y = 1,
      // with neighbours 2 above, 8 to the right, 12 below and 6 to the left.
      int x = i % col;
      int y = i / row;
      
      int[] dirs = new[] { 0,1,2,3 };
      dirs = Cult.Algorithm.Shuffle( dirs, 5 );
      var targetList = new List<StageEntity>();
      foreach( var dir in dirs ) {
        // The bounds checks keep edge cells from wrapping. First throws if no foreground entity
        // has the neighbour's index, so every unblocked in-board cell is expected to hold one.
        if( dir == 0 && y - 1 >= 0 ) {
          if( !IsIgnoreSpecialTile(i - col) )
            targetList.Add( scene.StageEntityList.First( n => n.Index == i - col ) );

        } else if( dir == 1 && x + 1 < col ) {
          if( !IsIgnoreSpecialTile(i + 1) )
            targetList.Add( scene.StageEntityList.First( n => n.Index == i + 1 ) );

        } else if( dir == 2 && y + 1 < row ) {
          if( !IsIgnoreSpecialTile(i + col) )
            targetList.Add( scene.StageEntityList.First( n => n.Index == i + col ) );

        } else if( dir == 3 && x - 1 >= 0 ) {
          if( !IsIgnoreSpecialTile(i - 1) )
            targetList.Add( scene.StageEntityList.First( n => n.Index == i - 1 ) );
        }
      }
      
      // Success returns early without posting OnCheckNoMore; only the ice-creation path runs its
      // own stalemate check.
      if( ProcRandomFreezer(targetList) ) {
        SingletonMonoBehaviour<LockObject>.Instance.Unlock(false);
        yield break;
      }
    }
    // Reached only when no source could act.
    NotificationCenter.DefaultCenter.PostNotification(this, "OnCheckNoMore");
    SingletonMonoBehaviour<LockObject>.Instance.Unlock(false);
  }
  
  /// <summary>
  /// Tries three actions in random order, each on the first matching neighbour, and returns true on
  /// the first that succeeds: freeze a BP into a BP ice tile, raise an ice tile's level, or turn an
  /// empty normal tile into ice.
  /// </summary>
  private bool ProcRandomFreezer(List<StageEntity> targetList)
  {
    Func<bool>[] flist = { () =>
      {
        var list = targetList.Where( n => n.IsBP() == true );
        if( list.Any() ) {
          var se = list.First();
          // AddIceTile runs its coroutine up to the first yield before returning, so the BP ice
          // tile is already listed when the BP is removed.
          AddIceTile(se.Index, se );
          scene.StageEntityList.Remove(se);
          return true;
        }else return false;
      },
      () =>
      {
        var list = targetList.Where( n => n.Kind == StageEntity.Kinds.BPIceTile || n.Kind == StageEntity.Kinds.IceTile );
        if( list.Any() ) {
          var se = list.First();
          // Only the first ice neighbour is tried. If it is at max HP, this action fails even when
          // another ice neighbour could still level up.
          if( se is IceTile ) {
            if( (se as IceTile).IsMaxHP() )
              return false;
            (se as IceTile).LevelUp();
          } else if( se is BPIceTile ) {
            if( (se as BPIceTile).IsMaxHP() )
              return false;
            (se as BPIceTile).LevelUp();
          }
	      return true;
        }else return false;
      },
      () =>
      {
        var list = targetList.Where( n => n.Kind == StageEntity.Kinds.NormalTile && n.IsEmpty == true );
        if( list.Any() ) {
          var se = list.First();
          // The empty tile is removed before the ice is added, so the stalemate check in
          // CoAddIceTile no longer counts it as empty.
          scene.StageEntityList.Remove(se);
          AddIceTile(se.Index);
          se.Recycle();
          return true;
        }else return false;
      } };
    
    var ii = new[] { 0,1,2 };
    ii = Cult.Algorithm.Shuffle( ii, 10 );
    foreach( var q in ii ) {
      if( flist[q]() )
        return true;
    }
	
	return false;
  }

  /// <summary>
  /// True when the background at index holds a belt conveyor, mole, treasure, jibakun or crack
  /// tile; such cells are never frozen or levelled.
  /// </summary>
  private bool IsIgnoreSpecialTile(int index)
  {
    var list = scene.BgStageEntityList;
    if( list.Any( n => n.Index == index && n.Kind == StageEntity.Kinds.BeltConveyorTile ) ||
       list.Any( n => n.Index == index && n.Kind == StageEntity.Kinds.MoleTile ) ||
       list.Any( n => n.Index == index && n.Kind == StageEntity.Kinds.TreasureTile_1 ) ||
       list.Any( n => n.Index == index && n.Kind == StageEntity.Kinds.TreasureTile_2 ) ||
       list.Any( n => n.Index == index && n.Kind == StageEntity.Kinds.JibakunTile ) ||
       list.Any( n => n.Index == index && n.Kind == StageEntity.Kinds.CrackTile ) ) {
      return true;
    }
    return false;
  }
  
  /// <summary>
  /// A non-null se marks a BP freeze, and the new tile becomes a BP ice tile holding se.
  /// </summary>
  public void AddIceTile( int index, StageEntity se = null )
  {
    StartCoroutine( CoAddIceTile(index, se) );
  }
  
  private IEnumerator CoAddIceTile( int index, StageEntity se )
  {
    bool isBP = (se != null);
    
    int x = index % 5;
    int y = index / 5;

    var xs = StageConfig.CELL_XS;
    var ys = StageConfig.CELL_YS;
    // Board position comes from the per-column and per-row cell coordinate arrays, using the same
    // index % 5 and index / 5 mapping.
    var pos = new Vector3( xs[x], ys[y], -2.1f );
    
    // Effect
    var eff = Utility.InstantiateResources( "Effects/cult_EFFBOSSFIRE001" );
    eff.transform.localPosition = pos;
    SoundManager.Instance.PlaySE( SoundManager.SEType.BOSS_FIRE, false, 1 );
    
    var prefabName = isBP ? "Prefabs/Stage/BGParts/cult_BGPANEL511" : "Prefabs/Stage/BGParts/cult_BGPANEL111";
    var entity = Utility.InstantiateResourcesComponent<StageEntity>( prefabName, false );
    entity.Kind = isBP ? StageEntity.Kinds.BPIceTile : StageEntity.Kinds.IceTile;
    entity.transform.localPosition = pos;
    entity.Index = index;
    // New ice starts at level 0 and is not empty.
    entity.Lv = 0;
    entity.IsEmpty = false;
    
    if( isBP ) {
      var ice = entity as BPIceTile;
      ice.SetFreezeBP( se );
    }
    
    scene.StageEntityList.Add( entity );
    
    // No More Check
    var isStalemate = !scene.StageEntityList.Any( n => n.IsEmpty == true );
    
    // When no entity in the list is empty after the ice is added, the scene's ProcNoMore coroutine
    // is started by name.
    if ( isStalemate ) {
      Debug.Log ("Stalemate (by Ice)");
      
      scene.StartCoroutine("ProcNoMore");
    }
    
    // The tile fades in from transparent after 0.5 s, over 0.3 s, and the effect is released after
    // 1.5 s.
    iTween.FadeFrom( entity.gameObject, iTween.Hash ( "delay", 0.5f, "time", 0.3f, "a", 0f ) );
    yield return new WaitForSeconds( 1.5f );
    
    ObjectPool.Destroy( eff );
    yield break;
  }
}
