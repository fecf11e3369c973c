/*
 * A one-shot piece: on its first turn it spawns an explosion on its own cell, then dies.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dynamite : GridPiece {

	public override void init ()
	{
		base.init ();
		
		// The OR keeps whatever type bits _type already holds and adds the passenger flag.
		_type |= TYPES.PASSENGER;
		
		transform.localScale = Vector3.one;
	}
	
	//**************************************************
	// performTurn
	// 		create an explosion
	//		delete itself
	//**************************************************
	public override void performTurn (List<GridPiece>[][] claimedGrid)
	{
		Vector2 actualCoords = PlayState.instance.toActualCoordinates (_gridPos);
		GameObject obj = Instantiate (PlayState.instance.explosionPrefab) as GameObject;
		obj.transform.parent = PlayState.instance.transform;
		Explosion e = obj.GetComponent<Explosion> ();
		e.x = actualCoords.x;
		e.y = actualCoords.y;
		// init runs only after x and y are set, so the explosion starts at this cell's position.
		e.init ();
		
		die ();
	}
}
