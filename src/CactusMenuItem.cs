/*
 * Places a cactus piece, defaulting its price to 100 when unset; every placement rule comes from
 * the base item.
 */
using UnityEngine;

public class CactusMenuItem : BasicPlacementMenuItem
{
    public CactusMenuItem() { }

    public override void Start()
    {
        base.Start();

        if (_price == 0)
        {
            _price = 100;
        }
    }

    /// <summary>
    /// Parented under PlayState and positioned before its init runs.
    /// </summary>
    protected override GridPiece itemToSpawn(float x, float y)
    {
        GameObject cactusObj = Instantiate(PlayState.instance.cactusPrefab) as GameObject;
        cactusObj.transform.parent = PlayState.instance.transform;

        Cactus cactus = cactusObj.GetComponent<Cactus>();
        cactus.x = x;
        cactus.y = y;
        cactus.init();

        return cactus;
    }
}
