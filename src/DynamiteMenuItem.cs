/*
 * Menu item that places dynamite, blocked by dynamite, passenger and animal pieces, with a default
 * price of 200.
 */
using UnityEngine;

public class DynamiteMenuItem : BasicPlacementMenuItem {
	public override void Start() {
		base.Start();
		
		_cantSpawnOn = GridPiece.TYPES.DYNAMITE | GridPiece.TYPES.PASSENGER | GridPiece.TYPES.ANIMAL;
		if(_price == 0) {
			_price = 200;	
		}
	}
	
	/// <summary>
	/// The level counts as still winnable with this item exactly when canUse allows it now.
	/// </summary>
	public override bool canStillWin() {
		return canUse();	
	}
	
	protected override GridPiece itemToSpawn (float x, float y)
	{
		GameObject go = Instantiate(PlayState.instance.dynamitePrefab) as GameObject;
		go.transform.parent = PlayState.instance.transform;
		Dynamite newDynamite = go.GetComponent<Dynamite>();
		newDynamite.x = x;
		newDynamite.y = y;
		newDynamite.init();
		return newDynamite;
	}
}
