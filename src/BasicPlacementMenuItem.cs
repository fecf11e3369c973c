/*
 * Lets the player place one kind of grid piece by releasing the mouse over an allowed cell. Each
 * placement costs either one unit of stock or money. Update checks overEmptySpot and canUse every
 * frame. On release it either calls spawnItem, which gets the piece from the virtual itemToSpawn
 * and records an undo event, or it shows red error text. Subclasses supply the piece, and they may
 * change _cantSpawnOn or override overEmptySpot to narrow the allowed cells.
 */
using UnityEngine;
using System.Collections.Generic;

public class BasicPlacementMenuItem : TouchMenuItem
{
    /// <summary>
    /// Set once in init from the starting quantity and not changed here, so an item that starts
    /// with stock stays stock-based after it runs out instead of switching to money.
    /// </summary>
    protected bool _quantifiable;
    /// <summary>
    /// Piece types that block placement; each inhabitant of the cursor cell is tested against this
    /// combined mask with hasType.
    /// </summary>
    protected uint _cantSpawnOn = GridPiece.TYPES.OBSTACLE | GridPiece.TYPES.PASSENGER;

    public BasicPlacementMenuItem() { }

    /// <summary>
    /// Records the starting stock and picks the payment mode before base init runs. For example,
    /// _quantity 2 gives stock mode, and _quantity 0 gives money mode using _price.
    /// </summary>
    public override void init()
    {
        _startingQuantity = _quantity;
        _quantifiable = _quantity > 0;

        base.init();
    }

    /// <summary>
    /// In stock mode the item is usable while any stock is left. In money mode it is usable when
    /// money covers the price, so money 120 against a price of 150 gives false.
    /// </summary>
    protected virtual bool canUse()
    {
        if (_quantifiable)
        {
            return _quantity > 0;
        }
        else
        {
            return (PlayState.instance.money >= _price);
        }
    }

    /// <summary>
    /// True only while the item is selected and the cursor cell is inside the grid, with no current
    /// or claimed inhabitant matching _cantSpawnOn. Subclass overrides call this first and then add
    /// their own checks.
    /// </summary>
    protected virtual bool overEmptySpot()
    {
        if (!_selected)
        {
            return false;
        }

        Vector2 mouseActualPos = RagInput.mouseGridActualPos;
        Vector2 mouseGridPos = PlayState.instance.toGridCoordinates(mouseActualPos.x, mouseActualPos.y);

        if (!PlayState.instance.inGrid(mouseGridPos))
        {
            return false;
        }

        List<GridPiece> inhabitants = PlayState.instance.currentGridInhabitants(mouseGridPos);

        foreach (GridPiece inhabitant in inhabitants)
        {
            if (inhabitant.hasType(_cantSpawnOn))
            {
                return false;
            }
        }

        // Claimed inhabitants are tested with the same mask as current ones, so either kind can
        // block the cell.
        List<GridPiece> claimedInhabitants = PlayState.instance.claimedGridInhabitants(mouseGridPos);

        foreach (GridPiece claimedInhab in claimedInhabitants)
        {
            if (claimedInhab.hasType(_cantSpawnOn))
            {
                return false;
            }
        }

        return true;
    }

    public override void Update ()
    {
        base.Update();

        // A mouse release over an allowed grid cell places the item when it is usable; the same
        // release when it is not usable shows the error instead.
        if (overEmptySpot() && RagInput.MouseOnGrid && RagInput.GetMouseUp && canUse())
        {
            Vector2 actualMousePos = RagInput.mouseGridActualPos;
            Vector2 mouseGridPos = PlayState.instance.toGridCoordinates(actualMousePos.x, actualMousePos.y);
            spawnItem(mouseGridPos);
        }
        else if (overEmptySpot() && _selected && RagInput.MouseOnGrid && RagInput.GetMouseUp && !canUse())
        {
            Vector2 actualMousePos = RagInput.mouseGridActualPos;
            Vector2 mouseGridPos = PlayState.instance.toGridCoordinates(actualMousePos.x, actualMousePos.y);
            displayErrorText(mouseGridPos);
        }
    }

    /// <summary>
    /// Shows "x0" in stock mode or the price in money mode, in red at the cursor cell, and plays
    /// the refusal sound at this item's position.
    /// </summary>
    protected virtual void displayErrorText(Vector2 mouseGridPos)
    {
        string text = string.Empty;

        if (_quantifiable)
        {
            text = "x0";
        }
        else
        {
            text = string.Format("${0}", _price);
        }

        PlayState.instance.addText(text, mouseGridPos, 0.5f, Color.red);
        AudioSource.PlayClipAtPoint(PlayState.instance.nopeSound, transform.position);
    }

    /// <summary>
    /// The placement preview shows only over a cell where the item could go; anywhere else the
    /// overlay art is hidden.
    /// </summary>
    protected override void drawOverlay ()
    {
        if (overEmptySpot())
        {
            base.drawOverlay();
        }
        else
        {
            _overlayArt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// In stock mode the label shows the remaining count, for example "x3" in white or "x0" in red;
    /// money mode leaves the label to the base class.
    /// </summary>
    protected override void drawText()
    {
        if (_quantifiable)
        {
            if (_quantity > 0)
            {
                _priceText.color = new Color(1, 1, 1);
            }
            else
            {
                _priceText.color = new Color(1, 0, 0);
            }

            _priceText.text = "x" + _quantity.ToString();
            _priceText.Commit();
        }
        else
        {
            base.drawText();
        }
    }

    /// <summary>
    /// The default creates nothing; each placeable subclass overrides this to build its piece at
    /// the given world position.
    /// </summary>
    protected virtual GridPiece itemToSpawn(float x, float y)
    {
        return null;
    }

    /// <summary>
    /// Converts the grid cell back to world coordinates for the new piece. Stock mode stores the
    /// count from before the decrement in its undo event. Money mode deducts the price and stores
    /// that price in its undo event.
    /// </summary>
    protected override void spawnItem(Vector2 mouseGridPos)
    {
        Vector2 mouseActualPos = PlayState.instance.toActualCoordinates(mouseGridPos);
        GridPiece itemSpawned = itemToSpawn(mouseActualPos.x, mouseActualPos.y);

        if (_quantifiable)
        {
            PlayState.instance.addUndoEvent(new ItemQuantityUndoEvent(itemSpawned, this, _quantity));
            PlayState.instance.addText("-1", mouseGridPos);
            _quantity--;
        }
        else
        {
            PlayState.instance.money -= _price;
            PlayState.instance.addText("-$" + _price.ToString(), mouseGridPos);
            PlayState.instance.addUndoEvent(new ItemPlaceUndoEvent(itemSpawned, _price));
        }
		
		AudioSource.PlayClipAtPoint(PlayState.instance.placeSound, Vector3.zero);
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
    /// Checks whether a track in the neighbouring cell in direction dir has an orientation counted
    /// as joining back; a CROSSROAD always counts and excludeTrack is skipped. For Direction.TOP,
    /// the neighbour must be VERTICAL, SOUTHEAST or SOUTHWEST.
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
    /// Only points exactly one unit apart count as adjacent, so diagonal cells at about 1.414 do
    /// not.
    /// </summary>
    bool areAdjacent(Vector2 point1, Vector2 point2)
    {
        return (Vector2.Distance(point1, point2) == 1);
    }
}
