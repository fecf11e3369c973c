/*
 * Menu item that places a stoplight set to green, only on cells free of danger, track, passenger
 * and animal pieces, with a default price of 50.
 */
using UnityEngine;

public class GreenLightMenuItem : BasicPlacementMenuItem {
	public override void Start() {
		base.Start();
		
		_cantSpawnOn = GridPiece.TYPES.DANGER | GridPiece.TYPES.TRACK | GridPiece.TYPES.PASSENGER | GridPiece.TYPES.ANIMAL;
		if(_price == 0) {
			_price = 50;	
		}						
	}
	
	protected override GridPiece itemToSpawn(float x, float y) {
		GameObject go = Instantiate(PlayState.instance.lightPrefab) as GameObject;
		go.transform.parent = PlayState.instance.transform;
		Stoplight newLight = go.GetComponent<Stoplight>();
		newLight.x = x;
		newLight.y = y;
		newLight.redLight = false;
		newLight.init();
		return newLight;
	}
}
