/*
 * Base class for board tiles built on StageEntity. It has empty per-frame hooks, an IsDestroyed
 * flag that subclasses use to ignore further hits, and an Ids enum of named numeric tile ids.
 */
using UnityEngine;

public class Tile : StageEntity
{
  public Tile() {}

  /**
   * Hit判定を行わないようにするオブジェクト
   */
  public bool IsDestroyed { get; set; }
    
  public override void Start()
  {
  }
  
  public override void Update()
  {
  }
  
  /// <summary>
  /// Stageの解体時に再利用しないような非活性化
  /// </summary>
  public override void Recycle ()
  {
    // Re-enables the 2D collider before base recycling.
    if( collider2D != null ) {
      collider2D.enabled = true;
    }
    
    base.Recycle ();
  }
  
  public enum Ids
  {
    Impossible = 0,
    Normal = 1,
    BonusX2 = 17,
    Ice1 = 289,
    Ice2 = 305,
    Ice3 = 321,
    PrisonLv3 = 529,
    PrisonLv4 = 545,
    Treasure1 = 785,
    Treasure2 = 801,
    BeltConveyor0 = 1025,
    BeltConveyor1 = 1041,
    BeltConveyor2 = 1057,
    BeltConveyor3 = 1073,
    Jibakun = 1089,
    Mole = 1105,
    Crack = 1121,
    Desert = 1137,
  }
}
