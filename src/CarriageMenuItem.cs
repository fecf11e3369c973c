/*
 * Places a carriage, allowed only on a cell that already holds a track and none of the danger,
 * passenger or animal types. The mask and a default price of 50 are set after the base init. The
 * overEmptySpot override adds the track check once the base checks pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarriageMenuItem : BasicPlacementMenuItem
{
    public CarriageMenuItem() { }

    public override void init()
    {
        base.init();

        _cantSpawnOn = GridPiece.TYPES.DANGER | GridPiece.TYPES.PASSENGER | GridPiece.TYPES.ANIMAL;

        if (_price == 0)
        {
            _price = 50;
        }
    }

    /// <summary>
    /// Stays false unless some inhabitant of the cursor cell is a track, even when the base checks
    /// succeed.
    /// </summary>
    protected override bool overEmptySpot()
    {
        if (!base.overEmptySpot())
        {
            return false;
        }

        bool spawnOn = false;

        Vector2 mouseActualPos = RagInput.mouseGridActualPos;
        Vector2 mouseGridPos = PlayState.instance.toGridCoordinates(mouseActualPos.x, mouseActualPos.y);

        List<GridPiece> inhabitants = PlayState.instance.currentGridInhabitants(mouseGridPos);

        foreach (GridPiece inhabitant in inhabitants)
        {
            if (inhabitant.hasType(GridPieceType.TRACK))
            {
                spawnOn = true;
            }
        }

        return spawnOn;
    }

    protected override GridPiece itemToSpawn(float x, float y)
    {
        GameObject carriageObj = Instantiate(PlayState.instance.carriagePrefab) as GameObject;
        carriageObj.transform.parent = PlayState.instance.transform;

        Carriage carriage = carriageObj.GetComponent<Carriage>();
        carriage.x = x;
        carriage.y = y;
        // preStart is called after init, in the same order the boulder carriage uses.
        carriage.init();
        carriage.preStart();
        return carriage;
    }
}
