/*
 * Ice obstacle with 1 to 4 HP. LevelUp raises HP with an effect, Damage lowers it, and the sprite
 * follows the HP through TileManager. At zero HP it marks itself destroyed, counts toward both ice
 * missions, posts DecreaseClearConditionValue and returns to the pool.
 */
using UnityEngine;
using System.Collections;

public class IceTile : Tile
{
  private const int MAX_HP = 4;

  private int hp;
  public int HP {
    get { return hp; }
  }

  public IceTile() {}


  public override void Awake ()
  {
    // Every ice tile starts at 1 HP.
    hp = 1;
    IsDestroyed = false;
    
    spriteRenderer = GetComponent<SpriteRenderer>();
  }

  // Use this for initialization
  public override void Start () {
    
  }
  
  // Update is called once per frame
  public override void Update () {
    
  }
  
  public void LevelUp() {
    SetHP( hp + 1 );
    
    StartCoroutine( CoLevelUp() );
  }

  public bool IsMaxHP() {
    return hp == MAX_HP;
  }

  /// <summary>
  /// Values above MAX_HP clamp to 4 and return early, keeping the current sprite. Values 1 to 4
  /// pick sprite hp - 1, so HP 3 shows sprite 2. Zero or less leaves the sprite unchanged.
  /// </summary>
  public void SetHP( int hp ) {
    this.hp = hp;
    if( this.hp > MAX_HP ) {
      this.hp = MAX_HP;
      return;
    }
    
    if( hp > 0 && hp <= MAX_HP ) {
      spriteRenderer.sprite = SingletonMonoBehaviour<TileManager>.Instance.GetIceSprite( this.hp - 1 );
    }
  }
  
  private IEnumerator CoLevelUp()
  {
    // Effect
    var eff = Utility.InstantiateResources( "Effects/cult_EFFBOSSFIRE001" );
    eff.transform.localPosition = transform.localPosition + new Vector3(0,0,-0.1f);
    SoundManager.Instance.PlaySE( SoundManager.SEType.BOSS_FIRE, false, 1 );
    
    yield return new WaitForSeconds(1);
    
    Destroy( eff );
  }

  public void Damage( int damage )
  {
    // IsDestroyed turns later hits into no-ops, so the missions and the clear notification count
    // each tile once.
    if( IsDestroyed ) return;
    
    Debug.Log ("Ice tile damage");
    
    // Example: a tile with 3 HP taking 2 damage is left with 1 HP, shows sprite 0 and plays only
    // the hit effect.
    hp -= damage;
    SetHP(hp);
    
    if( hp <= 0 ) {
      IsDestroyed = true;
      
      StartCoroutine( CoDestroy() );
      
      SingletonMonoBehaviour<StageBingo>.Instance.UpdateMission( StageBingo.MissionType.ICE_TILE, 1, 0 );
      
      SingletonMonoBehaviour<StageBingo>.Instance.UpdateMission( StageBingo.MissionType.EVENT_ICE_TILE, 1, 0 );
      
      NotificationCenter.DefaultCenter.PostNotification(this, "DecreaseClearConditionValue");
      
    } else {

      // 小突いただけ
      var pos = new Vector3( transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 0.2f );
      SingletonMonoBehaviour<StageEffect>.Instance.InvokeIceTile( pos );
    }
  }

  private IEnumerator CoDestroy()
  {
    var pos = new Vector3( transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 0.2f );
    SingletonMonoBehaviour<StageEffect>.Instance.InvokeIceTile( pos );
    
    yield return new WaitForSeconds(0.3f);
    
    ObjectPool.Destroy(gameObject);
  }
}
