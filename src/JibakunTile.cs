/*
 * Countdown tile that destroys a BP left standing on it. Each turn end with a BP at its index
 * steps a five-digit counter, and reaching zero removes and recycles that BP and puts a normal
 * tile in its cell. The counter resets when the cell has no BP or an OnSelfDestruct notification
 * arrives.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class JibakunTile : Tile
{
  private int count;
  private GameObject[] counts;
  private StageScene scene;

  public JibakunTile() {}


  public override void Awake ()
  {
    count = 0;
    counts = new GameObject[5];
    for( int i = 0; i < 5; i++ ) {
      // Requires child objects count1 to count5; counts[k] shows the digit k + 1.
      counts[i] = transform.FindChild( "count" + (i + 1) ).gameObject;
      counts[i].SetActive(false);
    }
    
    scene = GameObject.Find ("Scene").GetComponent<StageScene> ();
  }
  
  // Use this for initialization
  public override void Start () {
    NotificationCenter.DefaultCenter.AddObserver(this, "TurnEnd");
    NotificationCenter.DefaultCenter.AddObserver(this, "OnSelfDestruct");
  }
  
  // Update is called once per frame
  public override void Update () {
  
  }
  
  public void OnDestroy()
  {
    for( int i = 0; i < 5; i++ ) {
      Destroy( counts[i] );
    }
  }
  
  public void Counter()
  {
    count--;
    
    // From rest, the first occupied turn wraps -1 to 5 and shows count5. Later turns step through
    // 4, 3, 2 and 1 by swapping the visible digit, and the sixth consecutive occupied turn reaches
    // 0 and explodes.
    if( count == -1 ) {
      count = 5;
      counts[4].SetActive(true);
    } else if( count == 0 ) {
      ResetCounter();
      StartCoroutine( CoSelfDestruct() );
      
      // First throws if no BP shares this index; TurnEnd only calls Counter after confirming one
      // exists.
      var se = scene.StageEntityList.Where( n => n.Index == Index && n.IsBP() == true ).First();
      scene.StageEntityList.Remove( se );
      se.Recycle();
      // The freed cell gets a normal tile through TileManager.
      SingletonMonoBehaviour<TileManager>.Instance.AddNormalTile( scene.StageEntityList, Index );
    } else {
      counts[count].SetActive(false);
      counts[count-1].SetActive(true);
    }
  }
  
  IEnumerator CoSelfDestruct()
  {
    SoundManager.Instance.PlaySE( SoundManager.SEType.JIBAKUN, false, 1 );
    var eff = ObjectPool.InstantiateResources( "Effects/cult_EFFJIBAKU001" );
    eff.transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 0.2f );
    
    yield return new WaitForSeconds(1f);
    ObjectPool.Destroy(eff);
  }
 
  public void ResetCounter()
  {
    count = 0;
    for( int i = 0; i < 5; i++ ) {
      counts[i].SetActive(false);
    }
  }
  
  public void TurnEnd( NotificationCenter.Notification param )
  {
    var exist = scene.StageEntityList.Where( n => n.Index == Index && n.IsBP() == true ).Count() > 0;
    if( exist ) {
      Counter();
    } else {
      ResetCounter();
    }
  }

  public void OnSelfDestruct( NotificationCenter.Notification param )
  {
    ResetCounter();
  }
}
