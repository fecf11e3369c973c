/*
 * Rail piece whose orientation both picks its sprite and tells trains how to turn. updateTrack
 * probes the four neighbouring cells with connectedOnDir and may promote a straight piece to a
 * crossroad. It then redraws through updateSprite, which adds an offset to the base sprite id for
 * corners with joined neighbours. An optional overlay sprite mirrors the track image and is
 * removed after a countdown through decrementOverlayCount.
 */
using UnityEngine;
using System.Collections.Generic;

public class Track : GridPiece {
	/// <summary>
	/// Number of decrementOverlayCount calls an overlay lasts before it is destroyed.
	/// </summary>
	protected const int MAX_OVERLAYS = 8;

	public GameObject overlayPrefab;

	protected bool _connectedUp;
	protected bool _connectedRight;
	protected bool _connectedDown;
	protected bool _connectedLeft;

	protected tk2dSprite _overlay;
	protected int _overlayCounter;

	public TrackDirection _orientation;

	/// <summary>
	/// Creates the overlay only if none exists and reports whether it did, so a repeat call leaves
	/// the running counter untouched.
	/// </summary>
	public bool activateOverlay() {
		if (_overlay == null) {
			GameObject overlayObj = (GameObject)Instantiate(overlayPrefab);
			overlayObj.transform.parent = transform;
            overlayObj.transform.localPosition = new Vector3(0, 0, -3);
			overlayObj.transform.localScale = Vector3.one;
			_overlay = overlayObj.GetComponent<tk2dSprite>();
			_overlay.spriteId = _sprite.spriteId;
			
			_overlayCounter = MAX_OVERLAYS;
			return true;
		}
		return false;
	}

	public void decrementOverlayCount(){
		if (_overlayCounter > 0) {
			_overlayCounter--;
			if (_overlayCounter == 0 && _overlay != null){
				Destroy(_overlay.gameObject);
				_overlay = null;
			}
		}
	}

	public TrackDirection orientation {
		get { return _orientation; }
		set { _orientation = value; }
	}
	
	public override void init() {
		_type = TRACK_TYPE;

		base.init();

		transform.localScale = Vector3.one;

		_overlay = null;

		// The orientation enum value serves directly as the tk2d sprite id.
		_sprite.spriteId = (int)_orientation;
	}

	public override void Update() {
		updateSprite();
		
		base.Update();
	}

	/// <summary>
	/// Offsets are relative to the orientation's own id: 13 when both sides checked for that corner
	/// connect, 5 or 9 when only one does. For example, NORTHEAST with a track below but none to
	/// the left gets id NORTHEAST + 5.
	/// </summary>
	protected void updateSprite() {
		_sprite.spriteId = (int)_orientation;

		// if no cases are matched, i leave the initial track orientation

		if (_orientation == TrackDirection.NORTHEAST){
			if (_connectedLeft && _connectedDown){
				_sprite.spriteId += 13;
			} else if (_connectedDown){
				_sprite.spriteId += 5;
			} else if (_connectedLeft){
				_sprite.spriteId += 9;
			}

		} else if (_orientation == TrackDirection.NORTHWEST){
			if (_connectedRight && _connectedDown){
				_sprite.spriteId += 13;
			} else if (_connectedRight){
				_sprite.spriteId += 5;
			} else if (_connectedDown){
				_sprite.spriteId += 9;
			}

		} else if (_orientation == TrackDirection.SOUTHEAST){
			if (_connectedUp && _connectedLeft){
				_sprite.spriteId += 13;
			} else if (_connectedLeft){
				_sprite.spriteId += 5;
			} else if (_connectedUp){
				_sprite.spriteId += 9;
			}

		} else if (_orientation == TrackDirection.SOUTHWEST){
			if (_connectedUp && _connectedRight){
				_sprite.spriteId += 13;
			} else if (_connectedUp){
				_sprite.spriteId += 5;
			} else if (_connectedRight){
				_sprite.spriteId += 9;
			}
		} 
		
		// The overlay copies the final id so it always matches the base sprite.
		if (_overlay != null) {
			_overlay.spriteId = _sprite.spriteId;
		}
    }

	public void updateTrack() {
		_connectedUp = connectedOnDir(this, NORTH);
		_connectedRight = connectedOnDir(this, EAST);
		_connectedDown = connectedOnDir(this, DOWN);
		_connectedLeft = connectedOnDir(this, WEST);

		// A horizontal piece with tracks joining above and below becomes a crossroad only if it
		// also has a side neighbour; vertical pieces mirror this rule.
		if (_orientation == TrackDirection.HORIZONTAL && _connectedUp && _connectedDown) {
			if (_connectedLeft || _connectedRight) {
				_orientation = TrackDirection.CROSSROAD;
			}
		} else if (_orientation == TrackDirection.VERTICAL && _connectedLeft && _connectedRight) {
			if (_connectedUp || _connectedDown) {
				_orientation = TrackDirection.CROSSROAD;
			}
		}

		updateSprite();
	}

	/// <summary>
	/// True when the cell in direction dir holds a track whose shape reaches back toward this one,
	/// and always for a crossroad. Probing NORTH accepts VERTICAL, SOUTHEAST or SOUTHWEST, the
	/// shapes that trains can leave heading DOWN. Pieces equal to excludeTrack are ignored.
	/// </summary>
	private bool connectedOnDir (Track track, uint dir, Track excludeTrack = null) {
		Vector2 testPoint = pointFromDir(track.gridPos, dir);

		List<GridPiece> currentInhabitants = PlayState.instance.currentGridInhabitants(testPoint);
		foreach (GridPiece gp in currentInhabitants) {
			if (gp != excludeTrack && gp.hasType(TRACK_TYPE)) {
				TrackDirection tdir = (gp as Track).orientation;
				if (tdir == TrackDirection.CROSSROAD) {
					return true;
				}
				else if (dir == NORTH) {
					if (tdir == TrackDirection.VERTICAL || tdir == TrackDirection.SOUTHEAST || tdir == TrackDirection.SOUTHWEST) {
						return true;
					}
				}
				else if (dir == EAST) {
					if (tdir == TrackDirection.HORIZONTAL || tdir == TrackDirection.NORTHWEST || tdir == TrackDirection.SOUTHWEST) {
						return true;
					}
				}
				else if (dir == SOUTH) {
					if (tdir == TrackDirection.VERTICAL || tdir == TrackDirection.NORTHEAST || tdir == TrackDirection.NORTHWEST) {
						return true;
					}
				}
				else if (dir == WEST) {
					if (tdir == TrackDirection.HORIZONTAL || tdir == TrackDirection.NORTHEAST || tdir == TrackDirection.SOUTHEAST) {
						return true;
					}
				}
			}
		}

		return false;
	}
}
