/*
 * A tile type whose Start and Update overrides are empty.
 */
using UnityEngine;

public class BonusTile : Tile {
	public override void Start ()
	{
	}
	
	public override void Update ()
	{
	}
}
