/*
 * Menu item that places a switch, only on cells free of danger, track, passenger and animal
 * pieces, with a default price of 25.
 */
using UnityEngine;

public class SwitchMenuItem : BasicPlacementMenuItem {
	public override void Start() {
		base.Start();
		
		_cantSpawnOn = GridPiece.TYPES.DANGER | GridPiece.TYPES.TRACK | GridPiece.TYPES.PASSENGER | GridPiece.TYPES.ANIMAL;
		if(_price == 0) {
			_price = 25;	
		}						
	}
	
	protected override GridPiece itemToSpawn (float x, float y)
	{
		GameObject go = Instantiate(PlayState.instance.switchPrefab) as GameObject;
		go.transform.parent = PlayState.instance.transform;
		Switch newSwitch = go.GetComponent<Switch>();
		newSwitch.x = x;
		newSwitch.y = y;
		newSwitch.init();
		return newSwitch;
	}
}
