/*
 * Base for the tool buttons: one item at a time is selected through a static property, the button
 * frame swaps between pressed and normal sprites, the price label is coloured by affordability,
 * and a preview overlay follows the hovered grid cell. init must run before Update, since it looks
 * up the child sprites and label that Update and drawOverlay use.
 */
using UnityEngine;

public class TouchMenuItem : MonoBehaviour {
	protected int _startingQuantity;
	protected int _quantity;	
	protected bool _selected;
	protected int _price;
	
	static private TouchMenuItem _selectedItem = null;
	/// <summary>
	/// Setting a different item clears the old one's flag first; setting null only deselects the
	/// current item.
	/// </summary>
	static public TouchMenuItem selectedItem {
		get { return _selectedItem; }
		set {
			if(_selectedItem != null && _selectedItem != value) {
				_selectedItem.selected = false;
			}
			
			_selectedItem = value;
			
			if(_selectedItem != null) {
				_selectedItem.selected = true;	
			}
		}
	}
	
	public int quantity {
		set { _quantity = value; }
	}
	
	public bool selected {
		set { _selected = value; }
	}
	
	public int price {
		set { _price = value; }	
	}
	
	protected tk2dSprite _frame;
	protected tk2dSprite _overlayArt;
	protected tk2dSprite _innerFrameArt;
	protected tk2dTextMesh _priceText;
	
	protected string _upSprite;
	protected string _downSprite;
	
	public virtual void init () {
		_frame = transform.GetComponent<tk2dSprite>();
		_overlayArt = transform.FindChild("overlay").GetComponent<tk2dSprite>();
		_innerFrameArt = transform.FindChild("innerframe").GetComponent<tk2dSprite>();
		_priceText = transform.FindChild("pricetext").GetComponent<tk2dTextMesh>();
		_priceText.text = "$" + _price.ToString();
		
		//hide the overlay and move it out of the button
		_overlayArt.gameObject.SetActive(false);
		// The overlay is hidden and moved under the play state so it can sit over grid cells; its
		// scale is reset so it draws at unit scale rather than keeping the button's.
		_overlayArt.transform.parent = PlayState.instance.transform;
		_overlayArt.transform.localScale = Vector3.one;
		
		// Small screens use the 144 variants of the button sprites and re-anchor the price label.
		if(PlayState.instance.smallScreen) {
			_downSprite = "orange-button-pressed144";
			_upSprite = "orange-button-normal144";
			
			_priceText.anchor = TextAnchor.MiddleLeft;
			_priceText.transform.localPosition = new Vector3(76f, 0f, _priceText.transform.localPosition.z);
			_priceText.Commit();
		} else {
			_downSprite = "orange-button-pressed";
			_upSprite = "orange-button-normal";	
		}
		
		// The first item to run init becomes the selected one.
		if(selectedItem == null) {
			selectedItem = this;	
		}
		
		if(_selected) {
			_frame.spriteId = _frame.GetSpriteIdByName(_downSprite);
		} else {
			_frame.spriteId = _frame.GetSpriteIdByName(_upSprite);
		}
		
		drawText();
	}
	
	public virtual void Start() {
	}
	
	/// <summary>
	/// The overlay is no longer a child of this object, so it has to be destroyed explicitly.
	/// </summary>
	public virtual void OnDestroy() {
		if(_overlayArt != null)
			Destroy(_overlayArt.gameObject);
	}
	
	public virtual void Update () {
		if(_selected) {
			_frame.spriteId = _frame.GetSpriteIdByName(_downSprite);
		} else {
			_frame.spriteId = _frame.GetSpriteIdByName(_upSprite);
		}
		
		drawText();
		drawOverlay();
	}
	
	public virtual void resetItem() {
	}
	
	//spawns the corresponding item in the specified position
	protected virtual void spawnItem(Vector2 mouseGridPos) {
	}
	
	public virtual bool canStillWin() {
		return false;
	}
	
	protected virtual void drawOverlay() {
		if(_selected) {
			Vector2 mouseRawPos = RagInput.mouseGridActualPos;
			Vector2 mouseGridPos = PlayState.instance.toGridCoordinates(mouseRawPos.x, mouseRawPos.y);
			if(RagInput.MouseOnGrid && PlayState.instance.inGrid(mouseGridPos)) {
				Vector2 convertedPos = PlayState.instance.toActualCoordinates(mouseGridPos);
				// Placed at the hovered cell's actual coordinates, at z -4.
				_overlayArt.transform.localPosition = new Vector3(convertedPos.x, convertedPos.y, -4);
				_overlayArt.gameObject.SetActive(true);
			} else {
				_overlayArt.gameObject.SetActive(false);	
			}
		} else {
			_overlayArt.gameObject.SetActive(false);
		}
	}
	
	protected virtual void drawText() {
		// White when the player can afford the price, red otherwise.
		if(PlayState.instance.money >= _price) {
			_priceText.color = new Color(1f, 1f, 1f);
		} else {
			_priceText.color = new Color(1.0f, 0.0f, 0.0f);
		}
		
		_priceText.text = "$" + _price.ToString();
		_priceText.Commit();
	}
	
	public void OnMouseDown() {
		if(enabled) {
			// The click sound plays only when the selection actually changes.
			if(selectedItem != this) {
				AudioSource.PlayClipAtPoint(PlayState.instance.clickSound, Vector3.zero);
			}
			selectedItem = this;
		}
	}
}
