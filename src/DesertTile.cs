/*
 * A desert cell that is removed by its first Damage call. The IsDestroyed flag makes every later
 * call return at once, and the game object goes back to the object pool.
 */
using UnityEngine;
using System.Collections;

public class DesertTile : Tile
{	
	public override void Awake ()
	{
		IsDestroyed = false;
	}
	
	public override void Start ()
	{
	}
	
	public override void Update ()
	{
	}
	
	public void Damage ()
	{
		if (IsDestroyed)
			return;
		Debug.Log ("Desert tile damage");
		
		IsDestroyed = true;
		StartCoroutine (CoDestroy ());
	}
	
	private IEnumerator CoDestroy ()
	{
		ObjectPool.Destroy (this.gameObject);
		yield break;
	}
}
