/*
 * Background tile that, on Awake, attaches a pooled visual effect just in front of itself; it has
 * no other behaviour.
 */
using UnityEngine;
using System.Collections;

public class Freezer2Tile : Tile
{
	private GameObject eff;

	public Freezer2Tile() {}


	public override void Awake ()
	{
		eff = null;

		StartCoroutine( SpawnEffect() );
	}

	// Use this for initialization
	public override void Start () {
	
	}
	
	// Update is called once per frame
	public override void Update () {
	
	}
	
  private IEnumerator SpawnEffect()
  {
    eff = ObjectPool.InstantiateResources( "Effects/cult_EFFBGPANEL481"  );
    eff.transform.localPosition =
      new Vector3( transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 0.2f );
    
    // Parenting to the tile keeps the effect with it. The coroutine ends after one second without
    // removing the effect.
    eff.transform.parent = transform;
    yield return new WaitForSeconds(1f);
  }
}
