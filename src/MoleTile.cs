/*
 * Mole cell that alternates between a hole and a visible mole while its cell is empty. Each turn
 * end counts down the current phase and switches state at zero, swapping the mode0 and mode1
 * children and reporting the state to TileManager. A BP skill adds extra turns to the hidden
 * phase. When the cell is occupied, the mole is forced back into the hole.
 */
using UnityEngine;
using System.Collections;

public class MoleTile : Tile
{
  public bool UsedSkill { get; set; }
 
  /// <summary>
  /// The field defaults to On until Start calls SetOff.
  /// </summary>
  private State state;
  private GameObject mode0, mode1;
  private int innerCount, appearCount, disappearCount, random;
  private int skillParam; // 技追加ターン数

  public MoleTile() {}


  public override void Awake ()
  {
    mode0 = transform.FindChild("mode0").gameObject;
    mode1 = transform.FindChild("mode1").gameObject;
  }
  
  // Use this for initialization
  public override void Start () {
    
    skillParam = 0;
     
    // skillParam stays 0 unless the skill is present.
    UsedSkill = BPSkill.HasSkill( BPSkill.Kinds.Neigh );
    if( UsedSkill )
      skillParam = BPSkill.GetTotalParam( BPSkill.Kinds.Neigh );
      
    ResetAppearCount();

    ResetDisappearCount();
    
    SetOff();
    
    NotificationCenter.DefaultCenter.AddObserver(this, "TurnEnd");
  }
  
  // Update is called once per frame
  public override void Update () {
    
  }
  
  public bool IsEnable()
  {
    // Only a hidden mole counts as enabled.
    return state == State.Off;
  }
  
  public void SetOn()
  {
    state = State.On;
    mode0.SetActive(false);
    mode1.SetActive(true);
    
    StartCoroutine( CoAppearEffect() );
    
    SingletonMonoBehaviour<TileManager>.Instance.SetMole(true, Index);
    
    // Appearing changes the board, so a no-more check is requested.
    NotificationCenter.DefaultCenter.PostNotification(this, "OnCheckNoMore");
  }
  
  public void SetOff()
  {
    state = State.Off;
    mode0.SetActive(true);
    mode1.SetActive(false);

    SingletonMonoBehaviour<TileManager>.Instance.SetMole(false, Index);
  }
  
  private IEnumerator CoAppearEffect()
  {
    var eff = ObjectPool.InstantiateResources( "Effects/cult_EFFMOGURA001"  );
    eff.transform.localPosition = transform.localPosition + new Vector3(0, -0.1f, -1f);
    SoundManager.Instance.PlaySE( SoundManager.SEType.MOGURA, false, 1 );
    
    yield return new WaitForSeconds( 1f );
    
    ObjectPool.Destroy(eff);
  }

  public void TurnEnd( NotificationCenter.Notification param )
  {
    if( IsEmpty ) {
      if( state == State.On ) { // 出現中
        appearCount--;
        if( appearCount <= 0 ) {
          ResetAppearCount();
          SetOff();
        }
      } else { // 穴中
        disappearCount--;
        if( disappearCount <= 0 ) {
          SetOn();
          ResetDisappearCount();
        }
      }
    } else {
      if( state != State.Off ) {
        SetOff();  
      }
    }
  }
  
  private void ResetDisappearCount() {
    // Random.Range with ints excludes the upper bound, giving 1 to 5 hidden turns plus skillParam.
    // A roll of 2 with skillParam 3 gives 5 empty turn ends before the mole appears.
    disappearCount = Random.Range( 1, 6 );
    
    if( UsedSkill )
      disappearCount += skillParam;
  }
  
  private void ResetAppearCount() {
    // The mole stays visible for 1 to 3 empty turn ends.
    appearCount = Random.Range( 1, 4 );
  }

  private enum State {
    On,
    Off
  }
}
