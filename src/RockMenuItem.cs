/*
 * Menu item that places a rock at the chosen cell for a default price of 100, leaving spawn
 * restrictions as the base class sets them.
 */
using UnityEngine;

public class RockMenuItem : BasicPlacementMenuItem {
	public override void Start() {
		base.Start();
		
		if(_price == 0) {
			_price = 100;	
		}						
	}
	
	protected override GridPiece itemToSpawn(float x, float y) {
		GameObject go = Instantiate(PlayState.instance.rockPrefab) as GameObject;
		go.transform.parent = PlayState.instance.transform;
		Rock newRock = go.GetComponent<Rock>();
		newRock.x = x;
		newRock.y = y;
		newRock.init();
		return newRock;
	}
}
