/// <summary>
/// Undoes one use of a limited-quantity item: removes the spawned piece when one was recorded, then
/// restores the menu item's quantity to its earlier value.
/// </summary>
public class ItemQuantityUndoEvent : UndoEvent {
	private GridPiece _item;
	private TouchMenuItem _menuItem;
	private int _oldQuantity;
	
	public ItemQuantityUndoEvent(GridPiece item, TouchMenuItem menuItem, int oldQuantity) {
		_item = item;
		_menuItem = menuItem;
		_oldQuantity = oldQuantity;
	}
	
	public override void performUndo () {
		if(_item != null) {
			PlayState.instance.removeFromGame(_item);
		}
		
		_menuItem.quantity = _oldQuantity;			
	}	
}
