/*
 * Menu item that ties up a moving damsel instead of spawning a piece: a cell counts as usable only
 * while this item is selected and a moving damsel is in the hovered cell. spawnItem stops every
 * moving damsel in that cell and plays its scream if it is not already playing. It then charges
 * either one unit of quantity or the price, and all of this is pushed as a single compound undo
 * event.
 */
using UnityEngine;
using System.Collections.Generic;

public class RopeMenuItem : BasicPlacementMenuItem {
	
	protected AudioSource screamSound;
	
	public override void Start () {
		base.Start();
		
		if(_price == 0) {
			_price = 100;	
		}
		
		screamSound = GetComponent<AudioSource>();
	}
	
	protected override bool overEmptySpot() {
		return mouseOverDamsel();
	}
	
	protected override bool canUse() {
		return base.canUse() && mouseOverDamsel();
	}
	
	protected bool mouseOverDamsel() {
		// Never reports a damsel while unselected, so canUse is false then too.
		if(!_selected) return false;
		
		Vector2 mouseRawPos = RagInput.mouseGridActualPos;
		Vector2 mouseGridPos = PlayState.instance.toGridCoordinates(mouseRawPos.x, mouseRawPos.y);
		
		bool overDamsel = false;
		foreach(GridPiece piece in PlayState.instance.currentGridInhabitants(mouseGridPos)) {
			if(piece.hasType((uint) PieceType.Damsel) && (piece as Damsel).moving) {
				overDamsel = true;
			}
		} 
		return overDamsel;
	}
	
	protected override void spawnItem(Vector2 mouseGridPos) {
		List<UndoEvent> undoEvents = new List<UndoEvent>();
		foreach(GridPiece piece in PlayState.instance.currentGridInhabitants(mouseGridPos)) {
			if(piece.hasType((uint) PieceType.Damsel) && (piece as Damsel).moving) {
				(piece as Damsel).moving = false;
				undoEvents.Add(new DamselTieUndoEvent(piece as Damsel));
				
				if (!(piece as Damsel).screamSound.isPlaying)
					(piece as Damsel).screamSound.Play();
			}
		}
		
		if(_quantifiable) {
			// The quantity before the decrement is recorded so undo restores it; the item is null
			// because nothing is spawned.
			undoEvents.Add(new ItemQuantityUndoEvent(null, this, _quantity));
			--_quantity;
			PlayState.instance.addText("-1", mouseGridPos);
		} else {
			// Null item, so undoing this part only refunds the price.
			undoEvents.Add(new ItemPlaceUndoEvent(null, _price));
			PlayState.instance.money  -= _price;
			PlayState.instance.addText("-$" + _price.ToString(), mouseGridPos);
		}
		PlayState.instance.addUndoEvent(new CompoundUndoEvent(undoEvents));
	}
}
