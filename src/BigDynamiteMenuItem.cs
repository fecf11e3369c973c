/*
 * Places a big dynamite piece, defaulting its price to 150 when unset. Its mask also refuses cells
 * that hold an animal, on top of obstacles and passengers.
 */
using UnityEngine;

public class BigDynamiteMenuItem : BasicPlacementMenuItem
{
    public BigDynamiteMenuItem() { }

    public override void Start()
    {
        base.Start();

        _cantSpawnOn = GridPiece.TYPES.OBSTACLE | GridPiece.TYPES.PASSENGER | GridPiece.TYPES.ANIMAL;

        if (_price == 0)
        {
            _price = 150;
        }
    }

    /// <summary>
    /// The new piece is parented under PlayState and given its position before its init runs.
    /// </summary>
    protected override GridPiece itemToSpawn(float x, float y)
    {
        GameObject bigDynamiteObj = Instantiate(PlayState.instance.bigDynamitePrefab) as GameObject;
        bigDynamiteObj.transform.parent = PlayState.instance.transform;

        BigDynamite bigDynamite = bigDynamiteObj.GetComponent<BigDynamite>();
        bigDynamite.x = x;
        bigDynamite.y = y;
        bigDynamite.init();

        return bigDynamite;
    }
}
