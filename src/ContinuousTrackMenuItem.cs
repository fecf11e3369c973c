/*
 * Lays track along a mouse drag: while the item is selected and the left button is held, each new
 * grid cell the cursor enters either gets a new track, paid with _price, or has its existing track
 * re-oriented. The last two tracks of the drag are remembered so each step can bend the previous
 * piece into a straight or corner joining its neighbours. When only one piece is known,
 * connectedOnDir is used to keep links to track already laid. Every change made in one step goes
 * into a single CompoundUndoEvent. Releasing the button, deselecting, a blocked cell or a jump to
 * a non-adjacent cell resets the chain.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContinuousTrackMenuItem : TouchMenuItem
{
	/// <summary>
	/// Track built or reused at the previous step of the drag; null at the start of a drag.
	/// </summary>
	private Track _lastTrack = null;
    /// <summary>
    /// Track from the step before _lastTrack; together with _lastTrack it decides how _lastTrack
    /// should bend.
    /// </summary>
    private Track _secondLastTrack = null;
    /// <summary>
    /// Cursor cell from the previous held frame, used so the money error shows once per cell
    /// instead of every frame.
    /// </summary>
    private Vector2 _lastMouseGridPos;
    protected AudioSource hammerSound;
	protected AudioSource nopeSound;
    
    public ContinuousTrackMenuItem() { }

	/// <summary>
	/// Defaults the price to 50 before base init runs. This needs an AudioSource on this object and
	/// a scene object named "nopesound" that carries one. GameObject.Find returns null when no such
	/// object exists, and the GetComponent call then throws.
	/// </summary>
	public override void init ()
	{
		if (_price == 0)
		{
			_price = 50;
		}
        
        hammerSound = GetComponent<AudioSource>();
		nopeSound = GameObject.Find("nopesound").GetComponent<AudioSource>();
		
		base.init();
	}

    /// <summary>
    /// Hides the preview overlay while the left button is held, so it shows only between drags.
    /// </summary>
    protected override void drawOverlay()
    {
        if (!Input.GetMouseButton(0))
        {
            base.drawOverlay();
        }
        else
        {
            _overlayArt.gameObject.SetActive(false);
        }
    }
	
	/// <summary>
	/// Shows the price in red at the cell; the refusal sound starts only when it is not already
	/// playing, so repeated errors during a drag do not restart it.
	/// </summary>
	protected void displayErrorText(Vector2 mouseGridPos)
	{
        PlayState.instance.addText(string.Format("${0}", _price), mouseGridPos, 0.5f, Color.red);
        if (!nopeSound.isPlaying)
        {
	       nopeSound.Play();
        }
	}
	
	/// <summary>
	/// Runs one drag step per frame while the item is selected and the left button is held. The
	/// order matters: the cell checks and early returns come before the undo list is built, and the
	/// previous track is re-oriented before the cursor cell is built on. The chain advances only
	/// after a successful build.
	/// </summary>
	public override void Update()
    {
        base.Update();

        if (_selected && Input.GetMouseButton(0))
        {
            // Called on every held frame before the cursor cell's inhabitants are read.
            PlayState.instance.updateTracks();

            Vector2 actualMousePos = RagInput.mouseGridActualPos;
            Vector2 mouseGridPos = PlayState.instance.toGridCoordinates(actualMousePos.x, actualMousePos.y);

            // Outside the grid nothing is built and the chain is kept, so the drag can carry on
            // when the cursor comes back; only the cell is remembered.
            if (!PlayState.instance.inGrid(mouseGridPos))
            {
                _lastMouseGridPos = mouseGridPos;
                return;
            }

            List<GridPiece> inhabitants = PlayState.instance.currentGridInhabitants(mouseGridPos);
            Track currentTrack = null;
            bool canBuildHere = true;

            // An obstacle blocks building unless it is also marked PlaceOverWithTracks. A track
            // already in the cell becomes currentTrack, which is reused instead of buying another;
            // if several are listed, the last one wins.
            foreach (GridPiece inhabitant in inhabitants)
            {
                if (inhabitant.hasType((uint) PieceType.Obstacle) && !inhabitant.hasType((uint) PieceType.PlaceOverWithTracks))
                {
                    canBuildHere = false;
                }

                if (inhabitant.hasType(GridPieceType.TRACK))
                {
                    currentTrack = inhabitant as Track;
                }
            }

            // Reusing an existing track is free, so the money check applies only to cells without
            // track.
            if ((currentTrack == null) && (PlayState.instance.money < _price))
            {
                // The error appears on the frame the button goes down or when the cursor enters a
                // different cell. For example, holding still over one unaffordable cell for 30
                // frames shows it only once.
                if (Input.GetMouseButtonDown(0) || (mouseGridPos != _lastMouseGridPos))
                {
                    displayErrorText(mouseGridPos);
                }
                
                canBuildHere = false;
            }

            // Updated after the error check so that the comparison above sees the previous frame's
            // cell.
            _lastMouseGridPos = mouseGridPos;

            // The cursor is still on the cell handled last, so nothing more happens this frame;
            // each cell is processed once per visit.
            if ((_lastTrack != null) && (_lastTrack.gridPos == mouseGridPos))
            {
                return;
            }

            // Stepping back onto the previous cell builds nothing and adds no undo entry; swapping
            // the pair makes that cell the head again, so the next step bends from it. For a drag
            // A, B, C and then back to B, _lastTrack becomes B and _secondLastTrack becomes C.
            if ((_secondLastTrack != null) && (_secondLastTrack.gridPos == mouseGridPos))
            {
                Track temp = _lastTrack;
                _lastTrack = _secondLastTrack;
                _secondLastTrack = temp;
                return;
            }

            // Collects every change of this step so they can be undone together.
            List<UndoEvent> undoEvents = new List<UndoEvent>();

            // A jump to a cell that is not adjacent, such as a fast drag that skips a cell or a
            // diagonal move, starts a new chain at the cursor cell.
            if ((_lastTrack != null) && (!areAdjacent(_lastTrack.gridPos, mouseGridPos)))
            {
                _lastTrack = null;
                _secondLastTrack = null;
            }

            // Orientation to give the cursor cell's track. HORIZONTAL is only the fallback, and
            // the value is used only when canBuildHere is true.
            TrackDirection IntendedDirection = TrackDirection.HORIZONTAL;
            // With no previous piece, an existing track keeps its orientation and a new one starts
            // horizontal.
            if (_lastTrack == null)
            {
                if (canBuildHere)
                {
                    if (currentTrack != null)
                    {
                        IntendedDirection = currentTrack.orientation;
                    }
                    else
                    {
                        IntendedDirection = TrackDirection.HORIZONTAL;
                    }
                }
            }
            else
            {
                if (canBuildHere)
                {
                    // A new track points along the step: the same x as the previous piece means
                    // VERTICAL, otherwise HORIZONTAL.
                    if (currentTrack == null)
                    {
                        if (mouseGridPos.x == _lastTrack.gridPos.x)
                        {
                            IntendedDirection = TrackDirection.VERTICAL;
                        }
                        else
                        {
                            IntendedDirection = TrackDirection.HORIZONTAL;
                        }
                    }
                    else
                    {
                        // For a step along a row or column, only one of these four position tests
                        // holds. An existing track is kept if its orientation is one that
                        // connectedOnDir accepts for the matching side, or CROSSROAD; otherwise it
                        // is turned into such an orientation. For greater y, the kept set equals
                        // the Direction.TOP set, HORIZONTAL becomes SOUTHEAST, and NORTHEAST and
                        // NORTHWEST become VERTICAL.
                        if (mouseGridPos.y > _lastTrack.gridPos.y)
                        {
                            if ((currentTrack.orientation == TrackDirection.VERTICAL) || 
                                (currentTrack.orientation == TrackDirection.SOUTHEAST) ||
                                (currentTrack.orientation == TrackDirection.SOUTHWEST) ||
                                (currentTrack.orientation == TrackDirection.CROSSROAD))
                            {
                                IntendedDirection = currentTrack.orientation;
                            }
                            else if (currentTrack.orientation == TrackDirection.HORIZONTAL)
                            {
                                IntendedDirection = TrackDirection.SOUTHEAST;
                            }
                            else if (currentTrack.orientation == TrackDirection.NORTHEAST)
                            {
                                IntendedDirection = TrackDirection.VERTICAL;
                            }
                            else if (currentTrack.orientation == TrackDirection.NORTHWEST)
                            {
                                IntendedDirection = TrackDirection.VERTICAL;
                            }
                        }

                        // For greater x, the kept set equals the Direction.LEFT set plus
                        // CROSSROAD. VERTICAL becomes SOUTHWEST, and NORTHEAST and SOUTHEAST
                        // become HORIZONTAL.
                        if (mouseGridPos.x > _lastTrack.gridPos.x)
                        {
                            if ((currentTrack.orientation == TrackDirection.HORIZONTAL) ||
                                (currentTrack.orientation == TrackDirection.NORTHWEST) ||
                                (currentTrack.orientation == TrackDirection.SOUTHWEST) ||
                                (currentTrack.orientation == TrackDirection.CROSSROAD))
                            {
                                IntendedDirection = currentTrack.orientation;
                            }
                            else if (currentTrack.orientation == TrackDirection.VERTICAL)
                            {
                                IntendedDirection = TrackDirection.SOUTHWEST;
                            }
                            else if (currentTrack.orientation == TrackDirection.NORTHEAST)
                            {
                                IntendedDirection = TrackDirection.HORIZONTAL;
                            }
                            else if (currentTrack.orientation == TrackDirection.SOUTHEAST)
                            {
                                IntendedDirection = TrackDirection.HORIZONTAL;
                            }
                        }

                        // For smaller y, the kept set equals the Direction.BOTTOM set plus
                        // CROSSROAD. HORIZONTAL becomes NORTHEAST, and SOUTHEAST and SOUTHWEST
                        // become VERTICAL.
                        if (mouseGridPos.y < _lastTrack.gridPos.y)
                        {
                            if ((currentTrack.orientation == TrackDirection.VERTICAL) ||
                                (currentTrack.orientation == TrackDirection.NORTHEAST) ||
                                (currentTrack.orientation == TrackDirection.NORTHWEST) ||
                                (currentTrack.orientation == TrackDirection.CROSSROAD))
                            {
                                IntendedDirection = currentTrack.orientation;
                            }
                            else if (currentTrack.orientation == TrackDirection.HORIZONTAL)
                            {
                                IntendedDirection = TrackDirection.NORTHEAST;
                            }
                            else if (currentTrack.orientation == TrackDirection.SOUTHEAST)
                            {
                                IntendedDirection = TrackDirection.VERTICAL;
                            }
                            else if (currentTrack.orientation == TrackDirection.SOUTHWEST)
                            {
                                IntendedDirection = TrackDirection.VERTICAL;
                            }
                        }

                        // For smaller x, the kept set equals the Direction.RIGHT set plus
                        // CROSSROAD. VERTICAL becomes NORTHEAST, and NORTHWEST and SOUTHWEST
                        // become HORIZONTAL.
                        if (mouseGridPos.x < _lastTrack.gridPos.x)
                        {
                            if ((currentTrack.orientation == TrackDirection.HORIZONTAL) ||
                                (currentTrack.orientation == TrackDirection.NORTHEAST) ||
                                (currentTrack.orientation == TrackDirection.SOUTHEAST) ||
                                (currentTrack.orientation == TrackDirection.CROSSROAD))
                            {
                                IntendedDirection = currentTrack.orientation;
                            }
                            else if (currentTrack.orientation == TrackDirection.VERTICAL)
                            {
                                IntendedDirection = TrackDirection.NORTHEAST;
                            }
                            else if (currentTrack.orientation == TrackDirection.NORTHWEST)
                            {
                                IntendedDirection = TrackDirection.HORIZONTAL;
                            }
                            else if (currentTrack.orientation == TrackDirection.SOUTHWEST)
                            {
                                IntendedDirection = TrackDirection.HORIZONTAL;
                            }
                        }
                    }
                }
            }

            // With two known pieces, _lastTrack sits between _secondLastTrack and the cursor cell
            // and is reshaped to join them. Sharing a row with _secondLastTrack gives HORIZONTAL
            // and sharing a column gives VERTICAL; otherwise a corner is picked from where the
            // cursor lies relative to both.
            if ((_lastTrack != null) && (_secondLastTrack != null))
            {
                TrackDirection oldOrientation = _lastTrack.orientation;

                if (mouseGridPos.y == _secondLastTrack.gridPos.y)
                {
                    _lastTrack.orientation = TrackDirection.HORIZONTAL;
                }
                else if (mouseGridPos.x == _secondLastTrack.gridPos.x)
                {
                    _lastTrack.orientation = TrackDirection.VERTICAL;
                }
                else if (mouseGridPos.x > _lastTrack.gridPos.x)
                {
                    if (mouseGridPos.y < _secondLastTrack.gridPos.y)
                    {
                        _lastTrack.orientation = TrackDirection.NORTHEAST;
                    }
                    else
                    {
                        _lastTrack.orientation = TrackDirection.SOUTHEAST;
                    }
                }
                else if (mouseGridPos.x < _lastTrack.gridPos.x)
                {
                    if (mouseGridPos.y < _secondLastTrack.gridPos.y)
                    {
                        _lastTrack.orientation = TrackDirection.NORTHWEST;
                    }
                    else
                    {
                        _lastTrack.orientation = TrackDirection.SOUTHWEST;
                    }
                }
                else if (mouseGridPos.y > _lastTrack.gridPos.y)
                {
                    // For example, take _secondLastTrack at (2,5), _lastTrack at (3,5) and the
                    // cursor at (3,6). Neither row nor column matches (2,5), and x equals that of
                    // _lastTrack. Because y is greater and 3 is not less than 2, the result is
                    // NORTHWEST.
                    if (mouseGridPos.x < _secondLastTrack.gridPos.x)
                    {
                        _lastTrack.orientation = TrackDirection.NORTHEAST;
                    }
                    else
                    {
                        _lastTrack.orientation = TrackDirection.NORTHWEST;
                    }
                }
                else if (mouseGridPos.y < _lastTrack.gridPos.y)
                {
                    if (mouseGridPos.x < _secondLastTrack.gridPos.x)
                    {
                        _lastTrack.orientation = TrackDirection.SOUTHEAST;
                    }
                    else
                    {
                        _lastTrack.orientation = TrackDirection.SOUTHWEST;
                    }
                }

                // A changed orientation is recorded with its old value so undo can restore it; an
                // unchanged piece adds nothing.
                if (oldOrientation != _lastTrack.orientation)
                {
                    undoEvents.Add(new TrackOrientUndoEvent(_lastTrack, oldOrientation));
                }
            }
            else if (_lastTrack != null)
            {
                // With only _lastTrack known, its new shape depends on which of its four
                // neighbours already join it. The cursor cell's track is excluded because it is
                // about to be redrawn and should not count as an existing link. Each block below
                // compares the cursor with _lastTrack's position, which does not change here.
                TrackDirection oldOrientation = _lastTrack.orientation;

                bool topConnected = connectedOnDir(_lastTrack, (uint) Direction.TOP, currentTrack);
                bool leftConnected = connectedOnDir(_lastTrack, (uint) Direction.LEFT, currentTrack);
                bool bottomConnected = connectedOnDir(_lastTrack, (uint) Direction.BOTTOM, currentTrack);
                bool rightConnected = connectedOnDir(_lastTrack, (uint) Direction.RIGHT, currentTrack);

                // For smaller y, only HORIZONTAL, NORTHWEST and NORTHEAST pieces change, and other
                // orientations are left as they are. For example, HORIZONTAL with only the right
                // side connected becomes SOUTHWEST, and with neither side connected it becomes
                // VERTICAL.
                if (mouseGridPos.y < _lastTrack.gridPos.y)
                {
                    if (_lastTrack.orientation == TrackDirection.HORIZONTAL)
                    {
                        if (!rightConnected && !leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                        else if (rightConnected && !leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.SOUTHWEST;
                        }
                        else if (!rightConnected && leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.SOUTHEAST;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.SOUTHWEST;
                        }
                    }
                    else if (_lastTrack.orientation == TrackDirection.NORTHWEST)
                    {
                        if (!rightConnected && !topConnected)
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                        else if (rightConnected && !topConnected)
                        {
                            _lastTrack.orientation = TrackDirection.SOUTHWEST;
                        }
                        else if (!rightConnected && topConnected)
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                    }
                    else if (_lastTrack.orientation == TrackDirection.NORTHEAST)
                    {
                        if (!leftConnected && !topConnected)
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                        else if (leftConnected && !topConnected)
                        {
                            _lastTrack.orientation = TrackDirection.SOUTHEAST;
                        }
                        else if (!leftConnected && topConnected)
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                    }
                }
                // For greater x, only VERTICAL, NORTHWEST and SOUTHWEST pieces change. For
                // example, VERTICAL with only the bottom connected becomes SOUTHEAST, and with
                // both top and bottom connected it becomes NORTHEAST.
                if (mouseGridPos.x > _lastTrack.gridPos.x)
                {
                    if (_lastTrack.orientation == TrackDirection.VERTICAL)
                    {
                        if (!topConnected && !bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                        else if (!topConnected && bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.SOUTHEAST;
                        }
                        else if (topConnected && !bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.NORTHEAST;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.NORTHEAST;
                        }
                    }
                    else if (_lastTrack.orientation == TrackDirection.NORTHWEST)
                    {
                        if (!topConnected && !rightConnected)
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                        else if (topConnected && !rightConnected)
                        {
                            _lastTrack.orientation = TrackDirection.NORTHEAST;
                        }
                        else if (!topConnected && rightConnected)
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                    }
                    else if (_lastTrack.orientation == TrackDirection.SOUTHWEST)
                    {
                        if (!bottomConnected && !rightConnected)
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                        else if (bottomConnected && !rightConnected)
                        {
                            _lastTrack.orientation = TrackDirection.SOUTHEAST;
                        }
                        else if (!bottomConnected && rightConnected)
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                    }
                }
                // For greater y, only HORIZONTAL, SOUTHWEST and SOUTHEAST pieces change. For
                // example, HORIZONTAL with only the left side connected becomes NORTHEAST, and
                // with both sides connected it becomes NORTHWEST.
                if (mouseGridPos.y > _lastTrack.gridPos.y)
                {
                    if (_lastTrack.orientation == TrackDirection.HORIZONTAL)
                    {
                        if (!rightConnected && !leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                        else if (rightConnected && !leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.NORTHWEST;
                        }
                        else if (!rightConnected && leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.NORTHEAST;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.NORTHWEST;
                        }
                    }
                    else if (_lastTrack.orientation == TrackDirection.SOUTHWEST)
                    {
                        if (!rightConnected && !bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                        else if (rightConnected && !bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.NORTHWEST;
                        }
                        else if (!rightConnected && bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                    }
                    else if (_lastTrack.orientation == TrackDirection.SOUTHEAST)
                    {
                        if (!leftConnected && !bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                        else if (leftConnected && !bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.NORTHEAST;
                        }
                        else if (!leftConnected && bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.VERTICAL;
                        }
                    }
                }
                // For smaller x, only VERTICAL, NORTHEAST and SOUTHEAST pieces change. For
                // example, VERTICAL with only the top connected becomes NORTHWEST, and with
                // neither connected it becomes HORIZONTAL.
                if (mouseGridPos.x < _lastTrack.gridPos.x)
                {
                    if (_lastTrack.orientation == TrackDirection.VERTICAL)
                    {
                        if (!topConnected && !bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                        else if (topConnected && !bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.NORTHWEST;
                        }
                        else if (!topConnected && bottomConnected)
                        {
                            _lastTrack.orientation = TrackDirection.SOUTHWEST;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.NORTHWEST;
                        }
                    }
                    else if (_lastTrack.orientation == TrackDirection.NORTHEAST)
                    {
                        if (!topConnected && !leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                        else if (topConnected && !leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.NORTHWEST;
                        }
                        else if (!topConnected && leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                    }
                    else if (_lastTrack.orientation == TrackDirection.SOUTHEAST)
                    {
                        if (!bottomConnected && !leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                        else if (bottomConnected && !leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.SOUTHWEST;
                        }
                        else if (!bottomConnected && leftConnected)
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                        else
                        {
                            _lastTrack.orientation = TrackDirection.HORIZONTAL;
                        }
                    }
                }

                if (oldOrientation != _lastTrack.orientation)
                {
                    undoEvents.Add(new TrackOrientUndoEvent(_lastTrack, oldOrientation));
                }
            }

            // Builds on or reuses the cursor cell and then advances the chain; if building is
            // blocked, the chain is dropped so the next cell starts fresh.
            if (canBuildHere)
            {    
                Track justDrawnTrack;

                // Reusing an existing track costs nothing; only an orientation change goes into
                // the undo list.
                if (currentTrack != null)
                {
                    TrackDirection oldOrientation = currentTrack.orientation;

                    justDrawnTrack = currentTrack;
                    justDrawnTrack.orientation = IntendedDirection;

                    if (oldOrientation != IntendedDirection)
                    {
                        undoEvents.Add(new TrackOrientUndoEvent(currentTrack, oldOrientation));
                    }
                }
                else
                {
                    // A new track is positioned in world coordinates and oriented before its init
                    // runs; after that, the price is shown and deducted.
                    Vector2 mouseActualPosition = PlayState.instance.toActualCoordinates(mouseGridPos);

                    GameObject trackObj = Instantiate(PlayState.instance.trackPrefab) as GameObject;
                    trackObj.transform.parent = PlayState.instance.transform;

                    justDrawnTrack = trackObj.GetComponent<Track>();
                    justDrawnTrack.x = mouseActualPosition.x;
                    justDrawnTrack.y = mouseActualPosition.y;
                    justDrawnTrack.orientation = IntendedDirection;
                    justDrawnTrack.init();
                    
                    // The hammer sound is not restarted while it is already playing, since a fast
                    // drag can build on many frames in a row.
                    if (!hammerSound.isPlaying )
                    {
                        hammerSound.Play();
                    }

                    PlayState.instance.addText("-$" + _price.ToString(), mouseGridPos);
                    PlayState.instance.money -= _price;

                    // Stores the new piece and its price for this step's undo.
                    undoEvents.Add(new ItemPlaceUndoEvent(justDrawnTrack, _price));
                }

                // The old head becomes the second piece, so the next step can bend it between its
                // two neighbours.
                _secondLastTrack = _lastTrack;
                _lastTrack = justDrawnTrack;
            }
            else
            {
                _lastTrack = null;
                _secondLastTrack = null;
            }

            // Frames that changed nothing add no undo entry; otherwise the build and every
            // re-orientation of this step become a single undo.
            if (undoEvents.Count > 0)
            {
                PlayState.instance.addUndoEvent(new CompoundUndoEvent(undoEvents));
            }
        }
        else
        {
            // Releasing the button or deselecting the item ends the drag, so the next press starts
            // a new chain.
            _lastTrack = null;
            _secondLastTrack = null;
        }
    }

    /// <summary>
    /// True when the cell holds any track other than excludeTrack.
    /// </summary>
    bool containsTrack(Vector2 point, Track excludeTrack)
    {
        List<GridPiece> _inhabitants = PlayState.instance.currentGridInhabitants(point);

        foreach (GridPiece _inhabitant in _inhabitants)
        {
            if ((_inhabitant != excludeTrack) && _inhabitant.hasType(GridPieceType.TRACK))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Used by Update to see which sides of _lastTrack are already joined. A neighbour counts when
    /// it is a CROSSROAD or matches the side: for TOP, VERTICAL, SOUTHEAST or SOUTHWEST; for LEFT,
    /// HORIZONTAL, NORTHWEST or SOUTHWEST; for BOTTOM, VERTICAL, NORTHEAST or NORTHWEST; for RIGHT,
    /// HORIZONTAL, NORTHEAST or SOUTHEAST. excludeTrack is ignored.
    /// </summary>
    bool connectedOnDir(Track track, uint dir, Track excludeTrack)
    {
        Vector2 _evalPoint = GridPiece.pointFromDir(track.gridPos, dir);

        List<GridPiece> _inhabitants = PlayState.instance.currentGridInhabitants(_evalPoint);

        foreach (GridPiece _inhabitant in _inhabitants)
        {
            if ((_inhabitant != excludeTrack) && _inhabitant.hasType(GridPieceType.TRACK))
            {
                Track _track = _inhabitant as Track;
                TrackDirection _direction = _track.orientation;

                if (_direction == TrackDirection.CROSSROAD)
                {
                    return true;
                }

                // A matching orientation returns at once; a track that does not match lets the
                // loop go on to other inhabitants of the same cell.
                switch (dir)
                {
                case (uint) Direction.TOP:
                    if ((_direction == TrackDirection.VERTICAL) ||
                        (_direction == TrackDirection.SOUTHEAST) ||
                        (_direction == TrackDirection.SOUTHWEST))
                    {
                        return true;
                    }
                    break;
                case (uint) Direction.LEFT:
                    if ((_direction == TrackDirection.HORIZONTAL) ||
                        (_direction == TrackDirection.NORTHWEST) ||
                        (_direction == TrackDirection.SOUTHWEST))
                    {
                        return true;
                    }
                    break;
                case (uint) Direction.BOTTOM:
                    if ((_direction == TrackDirection.VERTICAL) ||
                        (_direction == TrackDirection.NORTHEAST) ||
                        (_direction == TrackDirection.NORTHWEST))
                    {
                        return true;
                    }
                    break;
                case (uint) Direction.RIGHT:
                    if ((_direction == TrackDirection.HORIZONTAL) ||
                        (_direction == TrackDirection.NORTHEAST) ||
                        (_direction == TrackDirection.SOUTHEAST))
                    {
                        return true;
                    }
                    break;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Only points exactly one unit apart count as adjacent, so a diagonal neighbour at about 1.414
    /// does not.
    /// </summary>
    bool areAdjacent(Vector2 point1, Vector2 point2)
    {
        return (Vector2.Distance(point1, point2) == 1);
    }
}
