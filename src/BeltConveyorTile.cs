/*
 * Stores the direction, in Dir, that BeltConveyor uses to push entities on this cell.
 */
using UnityEngine;

public class BeltConveyorTile : Tile
{
	public enum Direct
	{
		Up = 0,
		Down,
		Left,
		Right,
	}

	public Direct Dir;

	public override void Awake ()
	{
	}
	
	public override void Start ()
	{
	}
	
	public override void Update ()
	{
	}
}
