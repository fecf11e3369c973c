/*
 * Lays track by dragging across the grid: each time the pointer enters a new cell, the cell it
 * just left gets a track, either a new one bought at the item's price or an existing one that is
 * reused. The cells entered are kept as a short history of the last and second-last positions, and
 * the track's orientation is worked out from them as straight or a corner. At the start of a drag,
 * with no second-last cell yet, the track is instead bent toward the new cell while keeping ends
 * that already meet neighbouring tracks. Each step's purchase and rotation are pushed as one
 * compound undo event, and releasing the pointer clears the history.
 */
using UnityEngine;
using System.Collections.Generic;

public class DelayedTrackMenuItem : TouchMenuItem {
	/// <summary>
	/// Aliases of the GridPiece direction values, used by connectedOnDir both as the neighbour
	/// direction and as its switch case labels.
	/// </summary>
	private const uint DIR_NORTH = GridPiece.NORTH;
	private const uint DIR_EAST = GridPiece.EAST;
	private const uint DIR_SOUTH = GridPiece.SOUTH;
	private const uint DIR_WEST = GridPiece.WEST;
	
	/// <summary>
	/// Track laid or reused for the cell being left; reset to null on each new cell.
	/// </summary>
	private Track _lastTrack = null;
	private Vector2 _lastPoint = new Vector2();
	/// <summary>
	/// False until the first frame of a drag has recorded its start cell; no track is laid on that
	/// frame.
	/// </summary>
	private bool _shouldSpawnTrack = false;
	/// <summary>
	/// Cell most recently entered, which is the cell the pointer leaves next and so where the next
	/// track goes.
	/// </summary>
	private Vector2 _lastMouseGridPos;
	/// <summary>
	/// Cell entered before _lastMouseGridPos; only meaningful while _haveSecondLastPos is true.
	/// </summary>
	private Vector2 _secondLastGridPos;
	private bool _haveSecondLastPos;
	
	protected AudioSource _hammerSound;
	protected AudioSource _nopeSound;
	
	public override void init() {
		// Zero means no price was configured, so 50 is used; it is set before base.init so the
		// price label written there shows it.
		if(_price == 0) {
			_price = 50;
		}
		
		_hammerSound = GetComponent<AudioSource>();
		// Requires a scene object named nopesound that has an AudioSource.
		_nopeSound = GameObject.Find ("nopesound").GetComponent<AudioSource>();
		
		base.init();
	}
	
	protected void displayErrorText(Vector2 mouseGridPos) {
		// Shows the price in red at the cursor cell; the sound only starts if it is not already
		// playing, so repeated refusals don't restart it.
		PlayState.instance.addText(string.Format("${0}", _price),mouseGridPos, 0.5f, Color.red);
		if (!_nopeSound.isPlaying)
			_nopeSound.Play();
	}
	
	public override void Update() {
		base.Update();
		//set the track sprites
		if(_selected && RagInput.GetMouse && RagInput.MouseOnGrid) {
			PlayState.instance.updateTracks();
			//get the mouse pos
			Vector2 mouseRawPos = RagInput.mouseGridActualPos;
			Vector2 mouseGridPos = PlayState.instance.toGridCoordinates(mouseRawPos.x, mouseRawPos.y);
			
			// First frame of a drag: remember the start cell and wait for the pointer to reach
			// another cell.
			if(!_shouldSpawnTrack) {
				_lastMouseGridPos = mouseGridPos;
				_shouldSpawnTrack = true;
				return;
			}
			
			// Still inside the same cell, so there is nothing to lay yet.
			if(mouseGridPos == _lastMouseGridPos) {
				return;
			}
			
			//get the overlay state according to the direction moved
			if(mouseGridPos.x == _lastMouseGridPos.x) { //if we've moved vertically
				_overlayArt.spriteId = _overlayArt.GetSpriteIdByName("tracks/1");
			} else { //if we've moved horizontally
				_overlayArt.spriteId = _overlayArt.GetSpriteIdByName("tracks/0");
			}
			
			//now figure out if we're over a track/clear area and put the track down accordingly
			//first see if we're over an area with a track
			_lastTrack = null;
			bool spawnNewTrack = true;
			if(!PlayState.instance.inGrid(_lastMouseGridPos)) {
				spawnNewTrack = false;	
			} else {
				List<GridPiece> lastPoints = PlayState.instance.currentGridInhabitants(_lastMouseGridPos);
				foreach(GridPiece piece in lastPoints) {
					// An obstacle blocks laying unless it also has PlaceOverWithTracks; a track
					// already in the cell is reused instead of buying a new one.
					if(piece.hasType((uint) PieceType.Obstacle) && !piece.hasType((uint) PieceType.PlaceOverWithTracks)) {
						spawnNewTrack = false;
					}
					if(piece.hasType((uint) PieceType.Track)) {
						_lastTrack = piece as Track;
					}
				}
			}		
			
			// Money is checked only when a new track would be bought; reusing an existing track
			// costs nothing.
			if(_lastTrack == null && spawnNewTrack && PlayState.instance.money < _price) {
				displayErrorText(mouseGridPos);
				spawnNewTrack = false;
			}
			
			// Blocked: the history still advances, so the next cell's orientation is worked out
			// relative to this one even though it holds no track.
			if(!spawnNewTrack) {
				_secondLastGridPos = _lastMouseGridPos;
				_haveSecondLastPos = true;
				_lastMouseGridPos = mouseGridPos;
				return;
			}
			
			// Collects the purchase and the rotation of this step so one undo reverses both.
			List<UndoEvent> undoEvents = new List<UndoEvent>();
			
			//if so, spawn the new point on the track
			if(_lastTrack == null) {
				// Position is set before init, and the track is parented under the play state.
				Vector2 actualMouseGridPos = PlayState.instance.toActualCoordinates(_lastMouseGridPos);
				GameObject trackGo = Instantiate(PlayState.instance.trackPrefab) as GameObject;
				trackGo.transform.parent = PlayState.instance.transform;
				_lastTrack = trackGo.GetComponent<Track>();
				_lastTrack.x = actualMouseGridPos.x;
				_lastTrack.y = actualMouseGridPos.y;
				_lastTrack.init();
				
				if (!_hammerSound.isPlaying)
					_hammerSound.Play();
				
				// The charged price is recorded so ItemPlaceUndoEvent can remove the track and
				// refund it.
				PlayState.instance.addText(string.Format("-${0}", _price), mouseGridPos);
				PlayState.instance.money  -= _price;
				undoEvents.Add(new ItemPlaceUndoEvent(_lastTrack, _price));
			}
			
			//now detect what sort of joint we have
			TrackDirection oldOrient = _lastTrack.orientation;
			// With three cells (second-last, last, current), the track in the last cell joins the
			// other two. Example: second-last (2,3), last (3,3), current (3,2): y differs, x
			// differs, x is unchanged from last, y fell, and current x 3 is not below 2, so
			// SOUTHWEST, joining the west cell it came from and the lower-y cell it went to.
			if(_haveSecondLastPos) {
				//work out direction by comparing the two pts
				if(mouseGridPos.y == _secondLastGridPos.y) { //horizontal
					_lastTrack.orientation = TrackDirection.HORIZONTAL;
				} else if(mouseGridPos.x == _secondLastGridPos.x) { //vertical
					_lastTrack.orientation = TrackDirection.VERTICAL;
				} else if(mouseGridPos.x > _lastMouseGridPos.x) {
					if(mouseGridPos.y < _secondLastGridPos.y) {
						_lastTrack.orientation = TrackDirection.NORTHEAST;
					} else {
						_lastTrack.orientation = TrackDirection.SOUTHEAST;
					}
				} else if(mouseGridPos.x < _lastMouseGridPos.x) {
					if(mouseGridPos.y < _secondLastGridPos.y) {
						_lastTrack.orientation = TrackDirection.NORTHWEST;
					} else {
						_lastTrack.orientation = TrackDirection.SOUTHWEST;
					}
				} else if(mouseGridPos.y > _lastMouseGridPos.y) {
					if(mouseGridPos.x < _secondLastGridPos.x) {
						_lastTrack.orientation = TrackDirection.NORTHEAST;
					} else {
						_lastTrack.orientation = TrackDirection.NORTHWEST;
					}
				} else if(mouseGridPos.y < _lastMouseGridPos.y) {
					if(mouseGridPos.x < _secondLastGridPos.x) {
						_lastTrack.orientation = TrackDirection.SOUTHEAST;
					} else {
						_lastTrack.orientation = TrackDirection.SOUTHWEST;
					}
				}
			} else {
				// Start of a drag: the four connection flags are read once, before any rotation
				// below, from the neighbours' current orientations.
				bool northConnected = connectedOnDir(_lastTrack, DIR_NORTH, null);
				bool eastConnected = connectedOnDir(_lastTrack, DIR_EAST, null);
				bool southConnected = connectedOnDir(_lastTrack, DIR_SOUTH, null);
				bool westConnected = connectedOnDir(_lastTrack, DIR_WEST, null);
				// Each block turns the track so one end points at the new cell while keeping an
				// end that already meets a connected neighbour; e.g. a HORIZONTAL track with only
				// its west neighbour connected and the new cell beneath becomes SOUTHWEST. The
				// four checks are not exclusive: after a diagonal jump two of them run, the second
				// seeing the orientation the first set.
				if(mouseGridPos.y < _lastTrack.gridPos.y) { //new pt is beneath
					if(_lastTrack.orientation == TrackDirection.HORIZONTAL) {
						if(!westConnected && !eastConnected) {
							_lastTrack.orientation = TrackDirection.VERTICAL;
						} else if(westConnected && !eastConnected) {
							_lastTrack.orientation = TrackDirection.SOUTHWEST;
						} else if(!westConnected && eastConnected) {
							_lastTrack.orientation = TrackDirection.SOUTHEAST;
						} else {
							//probably shouldn't be here
							_lastTrack.orientation = TrackDirection.SOUTHWEST; //better than the intersection anyway
						}
					} else if(_lastTrack.orientation == TrackDirection.NORTHWEST) {
						if(!westConnected && !northConnected) {
							_lastTrack.orientation = TrackDirection.VERTICAL;
						} else if(westConnected && !northConnected) {
							_lastTrack.orientation = TrackDirection.SOUTHWEST;
						} else if(!westConnected && northConnected) {
							_lastTrack.orientation = TrackDirection.VERTICAL;
						} else {
							//probably shouldn't be here
							_lastTrack.orientation = TrackDirection.VERTICAL; //better than the intersection anyway
						}			
					} else if(_lastTrack.orientation == TrackDirection.NORTHEAST) {
						if(!eastConnected && !northConnected) {
							_lastTrack.orientation = TrackDirection.VERTICAL;
						} else if(eastConnected && !northConnected) {
							_lastTrack.orientation = TrackDirection.SOUTHEAST;
						} else if(!eastConnected && northConnected) {
							_lastTrack.orientation = TrackDirection.VERTICAL;
						} else {
							//probably shouldn't be here
							_lastTrack.orientation = TrackDirection.VERTICAL; //better than the intersection anyway
						}	
						
					}
					//vertical and crossroad both can't be rotated any further
				}
				
				if(mouseGridPos.x > _lastTrack.gridPos.x) { //new pt is to the right
					if(_lastTrack.orientation == TrackDirection.VERTICAL) {
						if(!northConnected && !southConnected) {
							_lastTrack.orientation = TrackDirection.HORIZONTAL;
						} else if(northConnected && !southConnected) {
							_lastTrack.orientation = TrackDirection.NORTHEAST;
						} else if(!northConnected && southConnected) {
							_lastTrack.orientation = TrackDirection.SOUTHEAST;
						} else {
							//probably shouldn't be here
							_lastTrack.orientation = TrackDirection.NORTHEAST; //better than the intersection anyway
						}
					} else if(_lastTrack.orientation == TrackDirection.NORTHWEST) {
						if(!northConnected && !westConnected) {
							_lastTrack.orientation = TrackDirection.HORIZONTAL;
						} else if(northConnected && !westConnected) {
							_lastTrack.orientation = TrackDirection.NORTHEAST;
						} else if(!northConnected && westConnected) {
							_lastTrack.orientation = TrackDirection.HORIZONTAL;
						} else {
							//probably shouldn't be here
							_lastTrack.orientation = TrackDirection.HORIZONTAL; //better than the intersection anyway
						}	
					} else if(_lastTrack.orientation == TrackDirection.SOUTHWEST) {
						if(!southConnected && !westConnected) {
							_lastTrack.orientation = TrackDirection.HORIZONTAL;
						} else if(southConnected && !westConnected) {
							_lastTrack.orientation = TrackDirection.SOUTHEAST;
						} else if(!southConnected && westConnected) {
							_lastTrack.orientation = TrackDirection.HORIZONTAL;
						} else {
							//probably shouldn't be here
							_lastTrack.orientation = TrackDirection.HORIZONTAL; //better than the intersection anyway
						}		
					}
					//horiz and crossroads cant be turned further
				}
				
				if(mouseGridPos.y > _lastTrack.gridPos.y) { //new pt is above
					if(_lastTrack.orientation == TrackDirection.HORIZONTAL) {
						if(!westConnected && !eastConnected) {
							_lastTrack.orientation = TrackDirection.VERTICAL;
						} else if(westConnected && !eastConnected) {
							_lastTrack.orientation = TrackDirection.NORTHWEST;
						} else if(!westConnected && eastConnected) {
							_lastTrack.orientation = TrackDirection.NORTHEAST;
						} else {
							//probably shouldn't be here
							_lastTrack.orientation = TrackDirection.NORTHWEST; //better than the intersection anyway
						}
					} else if(_lastTrack.orientation == TrackDirection.SOUTHWEST) {
						if(!westConnected && !southConnected) {
							 _lastTrack.orientation = TrackDirection.VERTICAL;
						} else if(westConnected && !southConnected) {
							_lastTrack.orientation = TrackDirection.NORTHWEST;
						} else if(!westConnected && southConnected) {
							_lastTrack.orientation = TrackDirection.VERTICAL;
						} else {
							//probably shouldn't be here
							 _lastTrack.orientation = TrackDirection.VERTICAL; //better than the intersection anyway
						}			
					} else if(_lastTrack.orientation == TrackDirection.SOUTHEAST) {
						if(!eastConnected && !southConnected) {
							 _lastTrack.orientation = TrackDirection.VERTICAL;
						} else if(eastConnected && !southConnected) {
							_lastTrack.orientation = TrackDirection.NORTHEAST;
						} else if(!eastConnected && southConnected) {
							 _lastTrack.orientation = TrackDirection.VERTICAL;
						} else {
							//probably shouldn't be here
							 _lastTrack.orientation = TrackDirection.VERTICAL; //better than the intersection anyway
						}			
					}
					//vertical and crossroad can't be rotated further
				}
				
				if(mouseGridPos.x < _lastTrack.gridPos.x) { //new pt is to the left
					if(_lastTrack.orientation == TrackDirection.VERTICAL) {
						if(!northConnected && !southConnected) {
							_lastTrack.orientation = TrackDirection.HORIZONTAL;
						} else if(northConnected && !southConnected) {
							_lastTrack.orientation = TrackDirection.NORTHWEST;
						} else if(!northConnected && southConnected) {
							_lastTrack.orientation = TrackDirection.SOUTHWEST;
						} else {
							//probably shouldn't be here
							_lastTrack.orientation = TrackDirection.NORTHWEST; //better than the intersection anyway
						}
					} else if(_lastTrack.orientation == TrackDirection.NORTHEAST) {
						if(!northConnected && !eastConnected) {
							_lastTrack.orientation = TrackDirection.HORIZONTAL;
						} else if(northConnected && !eastConnected) {
							_lastTrack.orientation = TrackDirection.NORTHWEST;
						} else if(!northConnected && eastConnected) {
							_lastTrack.orientation = TrackDirection.HORIZONTAL;
						} else {
							//probably shouldn't be here
							_lastTrack.orientation = TrackDirection.HORIZONTAL; //better than the intersection anyway
						}	
					} else if(_lastTrack.orientation == TrackDirection.SOUTHEAST) {
						if(!southConnected && !eastConnected) {
							_lastTrack.orientation = TrackDirection.HORIZONTAL;
						} else if(southConnected && !eastConnected) {
							_lastTrack.orientation = TrackDirection.SOUTHWEST;
						} else if(!southConnected && eastConnected) {
							_lastTrack.orientation = TrackDirection.HORIZONTAL;
						} else {
							//probably shouldn't be here
							_lastTrack.orientation = TrackDirection.HORIZONTAL; //better than the intersection anyway
						}	
					}
					//horiz and crossroads cant be turned further
				}
			}
			
			// A rotation step is recorded, with the old orientation, only when the orientation
			// actually changed.
			if(oldOrient != _lastTrack.orientation) {
				undoEvents.Add(new TrackOrientUndoEvent(_lastTrack, oldOrient));
			}
			
			// Reusing a track without rotating it leaves the list empty, and then nothing is
			// pushed.
			if(undoEvents.Count > 0) {
				PlayState.instance.addUndoEvent(new CompoundUndoEvent(undoEvents));
			}
			
			if(_lastTrack.activateOverlay()) {
				foreach(Track track in PlayState.instance.tracks) {
					if(track != _lastTrack) {
						track.decrementOverlayCount();
					}
				}
			}
			
			// Shift the history: the left cell becomes second-last and the entered cell becomes
			// the next one to lay.
			_secondLastGridPos = _lastMouseGridPos;
			_haveSecondLastPos = true;
			_lastMouseGridPos = mouseGridPos;
		} else {
			// Pointer released, off the grid or item deselected: the next press starts a fresh
			// drag with no history.
			_shouldSpawnTrack = false;
			_haveSecondLastPos = false;
		}
	}
	
	/// <summary>
	/// True when any piece in the cell other than excludeTrack has the Track type.
	/// </summary>
	private bool containsTrack(Vector2 point, Track excludeTrack) {
		List<GridPiece> inhabitants = PlayState.instance.currentGridInhabitants(point);
		foreach(GridPiece piece in inhabitants) {
			if(piece != excludeTrack && piece.hasType((uint) PieceType.Track)) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// If there is a track to the direction specified, returns true if there is a track facing in
	/// the current track's direction.
	/// </summary>
	private bool connectedOnDir(Track track, uint dir, Track excludeTrack) {
		// Looks only at the one neighbouring cell in dir; the given track's position is used, not
		// its orientation.
		Vector2 pt = GridPiece.pointFromDir(track.gridPos, dir);
		
		List<GridPiece> inhabitants = PlayState.instance.currentGridInhabitants(pt);
		foreach(GridPiece piece in inhabitants) {
			if(piece != excludeTrack && piece.hasType((uint) PieceType.Track)) {
				TrackDirection pieceDir = (piece as Track).orientation;
				// A crossroad has ends on all four sides, so it connects from any direction.
				if(pieceDir == TrackDirection.CROSSROAD) {
					return true;
				}
				// A neighbour connects when it has an end facing back toward this cell; e.g. the
				// northern neighbour needs a south end, so VERTICAL, SOUTHEAST or SOUTHWEST.
				switch(dir) {
					case DIR_NORTH:
						if(pieceDir == TrackDirection.VERTICAL || pieceDir == TrackDirection.SOUTHEAST || pieceDir == TrackDirection.SOUTHWEST)
							return true;
						break;
					case DIR_EAST:
						if(pieceDir == TrackDirection.HORIZONTAL || pieceDir == TrackDirection.NORTHWEST || pieceDir == TrackDirection.SOUTHWEST)
							return true;
						break;
					case DIR_SOUTH:
						if(pieceDir == TrackDirection.VERTICAL || pieceDir == TrackDirection.NORTHEAST || pieceDir == TrackDirection.NORTHWEST)
							return true;
						break;
					case DIR_WEST:
						if(pieceDir == TrackDirection.HORIZONTAL || pieceDir == TrackDirection.NORTHEAST || pieceDir == TrackDirection.SOUTHEAST)
							return true;
						break;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// True only for points exactly one unit apart, so side-by-side cells; diagonal neighbours are
	/// about 1.41 apart.
	/// </summary>
	private bool areAdjacent(Vector2 point1, Vector2 point2) {
		return (Vector2.Distance(point1, point2) == 1);
	}
}
