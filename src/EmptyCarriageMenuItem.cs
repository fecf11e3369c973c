/*
 * Menu item that places an empty boulder carriage, only on a cell that passes the base emptiness
 * check and holds a track; danger, passenger and animal pieces block it.
 */
using UnityEngine;

public class EmptyCarriageMenuItem : BasicPlacementMenuItem {
	
	public override void init () {
		base.init ();
		
		_cantSpawnOn = GridPiece.TYPES.DANGER | GridPiece.TYPES.PASSENGER | GridPiece.TYPES.ANIMAL;
		// Set after base.init, so the label written in init may show the old price until drawText
		// rewrites it in Update.
		if(_price == 0) {
			_price = 50;	
		}		
	}
	
	protected override bool overEmptySpot() {
		if(!base.overEmptySpot()) return false;
		
		bool isAllowed = false;
		Vector2 mouseRawPos = RagInput.mouseGridActualPos;
		Vector2 mouseGridPos = PlayState.instance.toGridCoordinates(mouseRawPos.x, mouseRawPos.y);
		foreach(GridPiece piece in PlayState.instance.currentGridInhabitants(mouseGridPos)) {
			if(piece.hasType((uint) PieceType.Track)) {
				isAllowed = true;	
			}
		}
		
		return isAllowed;
	}
	
	protected override GridPiece itemToSpawn(float x, float y) {
		GameObject go = Instantiate(PlayState.instance.emptyCarriagePrefab) as GameObject;
		go.transform.parent = PlayState.instance.transform;
		BoulderCarriage newBoulderCarriage = go.GetComponent<BoulderCarriage>();
		newBoulderCarriage.x = x;
		newBoulderCarriage.y = y;
		// Reuses the boulder carriage component from emptyCarriagePrefab, marked empty before init
		// runs.
		newBoulderCarriage.empty = true;
		newBoulderCarriage.init();
		newBoulderCarriage.preStart();
		return newBoulderCarriage;
	}
}
