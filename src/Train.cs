/*
 * Moving piece that takes its direction from the track in its cell and queues the next cell as
 * _nextPoint each turn. performTurn destroys it on sharing a cell with another train or rock. It
 * also dies after OFF_RAIL_LENGTH turns off rail, on heading out of the grid, or on a head-on
 * swap. An adjacent red light holds it in place. die spawns an Explosion at its cell, and Update
 * handles facing, the off-rail wobble, sound and animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class Train : GridPiece
{
	protected const int OFF_RAIL_LENGTH = 2;
	protected const float ANGLE_OFFSET_TIME = 0.1f;

	protected bool _isOffRail;
	protected int _offRailCount;

	protected float _angleOffset = 15.0f;
	protected float _angleOffsetCount;

	protected tk2dAnimatedSprite _animSprite;

	/// <summary>
	/// Last horizontal direction; it mirrors the sprite and sets the rotation sign for vertical
	/// travel.
	/// </summary>
	protected uint _facing;
	protected uint _dir;

	protected GridPiece _follower;

    protected static AudioSource trainSound = null;

    public uint facing {
        get { return _facing; }
    }

	public uint dir{
		get { return _dir; }
		set { _dir = value; }
	}
 
	public GridPiece follower {
		get { return _follower; }
		set { _follower = value; }
	}
	
	public override void init() {
        base.init();

        _type = TRAIN_TYPE;
		
		_animSprite = GetComponent<tk2dAnimatedSprite>();

		transform.localScale = Vector3.one;

		if (_dir == 0) {
			_dir = NORTH;
		}

        if(trainSound == null)
        {
            trainSound = GameObject.Find("trainsound").GetComponent<AudioSource>();
        }
    }

    public override void Update() {
		// update sprite orientation
		if (_dir == EAST) {
			_facing = EAST;
			transform.rotation = Quaternion.Euler(Vector3.zero);
		} else if (_dir == WEST) {
			_facing = WEST;
			transform.rotation = Quaternion.Euler(Vector3.zero);
		} else if (_dir == NORTH) {
			// Moving north, an east-facing sprite turns +90 degrees and a mirrored west-facing one
			// turns -90, so the nose points up either way.
			if (_facing == EAST) {
				transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
			} else {
				transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
			}
		} else if (_dir == SOUTH) {
			if (_facing == EAST) {
				transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
			} else {
				transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
			}
		}

		if (_facing == EAST) {
            _sprite.scale = new Vector3(Mathf.Abs(_sprite.scale.x), _sprite.scale.y, _sprite.scale.z);
		} else {
            _sprite.scale = new Vector3(-Mathf.Abs(_sprite.scale.x), _sprite.scale.y, _sprite.scale.z);
		}

		// adjust sprite from what it should normally be for potential spin effect
		if (_isOffRail) {
			if (!paused) {
				_angleOffsetCount += Time.deltaTime;
				if (_angleOffsetCount >= ANGLE_OFFSET_TIME){
					_angleOffset *= -1.0f;
					_angleOffsetCount = 0.0f;
				}
			}
			// The offset is added after the base rotation is set, so the wobble swings 15 degrees
			// either side of the travel angle and flips every ANGLE_OFFSET_TIME seconds of
			// unpaused time.
			float oldAngle = transform.rotation.eulerAngles.z;
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, oldAngle + _angleOffset));
		}

        // The sound starts only for a live train with a different next cell, and pausing stops it.
        if (!paused && _alive && _nextPoint != _gridPos && !trainSound.isPlaying)
        {
            trainSound.Play();
        } else if (paused)
        {
            trainSound.Stop();
        }

        if (_animSprite != null) {
			if (paused || !_canMove || _nextPoint == _gridPos) {
				_animSprite.Pause();
			} else {
				_animSprite.Resume();
			}
        }
		
		base.Update();
    }
	
	public override void preStart() {
		base.preStart();
		
		List<GridPiece> currentInhabitants = PlayState.instance.currentGridInhabitants(_gridPos);
		foreach (GridPiece gp in currentInhabitants) {
			if (gp.hasType(TRACK_TYPE)) {
				startDirByTrack(gp as Track);
			}
		}
	}
	
	public override void performTurn(List<GridPiece>[][] claimedGrid) {
        bool hasTrack = false;

		List<GridPiece> currentInhabitants = PlayState.instance.currentGridInhabitants(_gridPos);
		foreach (GridPiece gp in currentInhabitants) {
			if (gp.hasType(TRACK_TYPE)) {
				// A train moving east or west ignores a vertical piece, and a train moving north
				// or south ignores a horizontal one, so the crossing axis neither turns it nor
				// counts as rail.
				if ((_dir == EAST || _dir == WEST) && (gp as Track).orientation == TrackDirection.VERTICAL) {
					continue;
				}
				if ((_dir == NORTH || _dir == DOWN) && (gp as Track).orientation == TrackDirection.HORIZONTAL) {
					continue;
				}

				changeDirByTrack(gp as Track);
				hasTrack = true;
			}
			// Any other train or rock in the same cell destroys this train at once and ends its
			// turn.
			if (gp != this && gp.hasType(TRAIN_TYPE | ROCK_TYPE)) {
				die();
				return;
			}
		}
        
		_isOffRail = !hasTrack;

        bool noRedLight = true;
        _canMove = true;

		// check stoplights
		Vector2[] lights = new Vector2[]{pointFromDir(_gridPos, NORTH), pointFromDir(_gridPos, EAST), pointFromDir(_gridPos, DOWN), pointFromDir(_gridPos, WEST)};
		// A red stoplight in any neighbouring cell clears noRedLight. That stops the train for this
		// turn and clears its off-rail flag, so it neither moves nor counts toward derailing.
		foreach (Vector2 lightPos in lights) {
			List<GridPiece> lightCheck = PlayState.instance.currentGridInhabitants(lightPos);
			foreach (GridPiece gp in lightCheck){
				if (gp.hasType(LIGHT_TYPE) && (gp as Stoplight).redLight){
					noRedLight = false;
				}
			}
		}
        if (!noRedLight)
        {
            _canMove = false;
			_isOffRail = false;
            return;
        }
        
		Vector2 nextPoint = pointFromDir(_gridPos, _dir);
		// Example: one turn off rail gives a count of 1, and a second consecutive turn reaches 2
		// and kills the train; any turn on track resets the count.
		if (_isOffRail) {
			_offRailCount++;

			if (_offRailCount >= OFF_RAIL_LENGTH) {
				die();
			}
		} else {
			_offRailCount = 0;
		}

		// Leaving the grid is fatal. Otherwise the next cell is claimed, and the train also dies
		// if a train or boulder there is heading into this cell.
		if (PlayState.instance.inGrid(nextPoint)) {
			_nextPoint = nextPoint;
            
			List<GridPiece> nextPointInhabitants = PlayState.instance.currentGridInhabitants(_nextPoint);
			foreach (GridPiece gp in nextPointInhabitants) {
				if (gp.hasType(TRAIN_TYPE | TYPES.BOULDER) && gp.nextPoint == _gridPos) {
					die();
				}
			}
        } else {
			die();
		}
		
    }

    /// <summary>
    /// The _alive check lets only the first die call spawn an explosion, while the base die call
    /// runs every time.
    /// </summary>
    public override void die() {
		if (_alive) {
			Vector2 pos = PlayState.instance.toActualCoordinates(_gridPos);
			GameObject explosionObj = (GameObject)Instantiate(PlayState.instance.explosionPrefab);
			explosionObj.transform.parent = PlayState.instance.transform;
			Explosion explosion = explosionObj.GetComponent<Explosion>();
			explosion.x = pos.x;
			explosion.y = pos.y;
			explosion.init();
		}

        base.die();
    }

    /// <summary>
    /// Only straight pieces restrict direction: HORIZONTAL allows WEST or EAST, and VERTICAL allows
    /// NORTH or DOWN. A disallowed _dir takes the first entry, so a NORTH train on HORIZONTAL track
    /// becomes WEST.
    /// </summary>
    protected void startDirByTrack(Track track) {
        if (track == null) {
            return;
        }

		List<uint> possibleDirs = new List<uint>{_dir};
		switch (track.orientation) {
			case TrackDirection.HORIZONTAL:
				possibleDirs = new List<uint>{WEST, EAST};
				break;
			case TrackDirection.VERTICAL:
				possibleDirs = new List<uint>{NORTH, DOWN};
				break;
		}

        if (possibleDirs.Contains(_dir)) {
			return;
        }

        if (possibleDirs.Count > 0) {
			_dir = possibleDirs[0];
        }
    }

    /// <summary>
    /// A crossroad keeps the direction. A train entering a straight piece across its axis picks one
    /// of the axis directions at random. A corner turns a train arriving from its open side: EAST
    /// onto NORTHWEST becomes NORTH, and DOWN becomes WEST. Directions already along the corner are
    /// kept.
    /// </summary>
    protected void changeDirByTrack(Track track) {
        if (track == null) {
            return;
        }

        switch (track.orientation) {
			case TrackDirection.CROSSROAD:
				return;
			case TrackDirection.HORIZONTAL:
				if (_dir == WEST || _dir == EAST) {
					return;
				}
				List<uint> possibleDirs = new List<uint>{EAST, WEST};
				_dir = possibleDirs[Mathf.FloorToInt (Random.value * possibleDirs.Count)];
				return;
			case TrackDirection.VERTICAL:
				if (_dir == NORTH || _dir == DOWN) {
					return;
				}
				possibleDirs = new List<uint>{NORTH, DOWN};
				_dir = possibleDirs[Mathf.FloorToInt (Random.value * possibleDirs.Count)];
				return;
			case TrackDirection.NORTHWEST:
				if (_dir == NORTH || _dir == WEST) {
					return;
				} else if (_dir == EAST) {
					_dir = NORTH;
					return;
				} else if (_dir == DOWN) {
					_dir = WEST;
					return;
				}
				break;
			case TrackDirection.NORTHEAST:
				if (_dir == NORTH || _dir == EAST) {
					return;
				} else if (_dir == WEST) {
					_dir = NORTH;
					return;
				} else if (_dir == DOWN) {
					_dir = EAST;
					return;
				}
				break;
			case TrackDirection.SOUTHEAST:
				if (_dir == DOWN || _dir == EAST) {
					return;
				} else if (_dir == WEST) {
					_dir = DOWN;
					return;
				} else if (_dir == NORTH) {
					_dir = EAST;
					return;
				}
				break;
			case TrackDirection.SOUTHWEST:
				if (_dir == DOWN || _dir == WEST) {
					return;
				} else if (_dir == EAST) {
					_dir = DOWN;
					return;
				} else if (_dir == NORTH) {
					_dir = WEST;
					return;
				}
				break;
		}
    }
}
