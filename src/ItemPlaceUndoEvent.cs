/*
 * Undoes a paid placement by removing the placed piece, if one was recorded, and refunding the
 * charged price.
 */
using UnityEngine;

public class ItemPlaceUndoEvent : UndoEvent
{
	private GridPiece _item;
	private int _price;
	
	public ItemPlaceUndoEvent(GridPiece item, int price) {
		_item = item;
		_price = price;
	}
	
	public override void performUndo () {
		if(_item != null) {
			PlayState.instance.removeFromGame(_item);
		}
		
		PlayState.instance.money += _price;
	}
}
