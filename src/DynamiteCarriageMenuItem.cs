/*
 * Menu item that places a dynamite carriage, allowed only where the base emptiness check passes
 * and the hovered cell also holds a track; danger and passenger pieces block it, and the default
 * price is 200.
 */
using UnityEngine;

public class DynamiteCarriageMenuItem : BasicPlacementMenuItem {
	public override void Start() {
		base.Start();
		
		_cantSpawnOn = GridPiece.TYPES.DANGER | GridPiece.TYPES.PASSENGER;
		if(_price == 0) {
			_price = 200;	
		}
	}
	
	protected override bool overEmptySpot () {
		if(!base.overEmptySpot()) return false;
		
		bool isAllowed = false;
		Vector2 mouseRawPos = RagInput.mouseGridActualPos;
		Vector2 mouseGridPos = PlayState.instance.toGridCoordinates(mouseRawPos.x, mouseRawPos.y);
		// Any track among the cell's pieces allows placement; without one the result stays false.
		foreach(GridPiece piece in PlayState.instance.currentGridInhabitants(mouseGridPos)) {
			if(piece.hasType((uint) PieceType.Track)) {
				isAllowed = true;	
			}
		}
		
		return isAllowed;
	}
	
	protected override GridPiece itemToSpawn(float x, float y) {
		GameObject go = Instantiate(PlayState.instance.dynamiteCarriagePrefab) as GameObject;
		go.transform.parent = PlayState.instance.transform;
		DynamiteCarriage newDCarriage = go.GetComponent<DynamiteCarriage>();
		newDCarriage.x = x;
		newDCarriage.y = y;
		newDCarriage.init();
		// Position is set before init, then preStart runs, before the carriage is returned.
		newDCarriage.preStart();
		return newDCarriage;
	}
}
