/*
 * Places a boulder piece, defaulting its price to 150 when unset; all placement rules come from
 * the base item.
 */
using UnityEngine;

public class BoulderMenuItem : BasicPlacementMenuItem
{
    public BoulderMenuItem() { }

    public override void Start()
    {
        base.Start();

        if (_price == 0)
        {
            _price = 150;
        }
    }

    protected override GridPiece itemToSpawn(float x, float y)
    {
        GameObject boulderObj = Instantiate(PlayState.instance.boulderPrefab) as GameObject;
        boulderObj.transform.parent = PlayState.instance.transform;

        Boulder boulder = boulderObj.GetComponent<Boulder>();
        boulder.x = x;
        boulder.y = y;
        boulder.init();

        return boulder;
    }

    /// <summary>
    /// Reports whether another boulder can still be placed, using the same stock-or-money test as
    /// placement.
    /// </summary>
    public override bool canStillWin ()
    {
        return canUse();
    }
}
