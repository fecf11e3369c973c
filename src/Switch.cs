/*
 * Toggles all stoplights through PlayState when a live train stands in one of the four
 * neighbouring cells. _lastSwitcher remembers the train that last triggered it. That train is
 * skipped on later turns, so a train lingering beside the switch toggles the lights once rather
 * than every turn.
 */
using UnityEngine;
using System.Collections.Generic;

public class Switch : GridPiece
{
	protected GridPiece _lastSwitcher;
	protected static AudioSource switchSound = null;

	public override void init () {
		base.init();
		
		_type = ROCK_TYPE;

		transform.localScale = Vector3.one;

        if(switchSound == null)
        {
            switchSound = GameObject.Find("placesound").GetComponent<AudioSource>();
        }
	}

    public override void performTurn(List<GridPiece>[][] claimedGrid)
    {
		// The sprite resets to the left image each turn and shows the right image only on a turn
		// that toggles.
		_sprite.spriteId = _sprite.GetSpriteIdByName("left-switch-big");

		bool hasTrain = false;
		bool hasLastSwitcher = false;
		GridPiece trainHere = null;
		Vector2[] neighbours = new Vector2[] { pointFromDir(_gridPos, NORTH), pointFromDir(_gridPos, EAST), pointFromDir(_gridPos, DOWN), pointFromDir(_gridPos, WEST)};
		foreach (Vector2 neighbour in neighbours){
			List<GridPiece> inhabitants = PlayState.instance.currentGridInhabitants(neighbour);
			foreach(GridPiece gp in inhabitants){
				if (gp == _lastSwitcher){
					hasLastSwitcher = true;
				} else if (gp.hasType(TRAIN_TYPE) && !gp.hasType(TRAIN_DYING_TYPE)){
					hasTrain = true;
					trainHere = gp;
				}
			}
		}

        if (hasTrain) {
			_sprite.spriteId = _sprite.GetSpriteIdByName("right-switch-big");
            if (!switchSound.isPlaying)
            {
                switchSound.Play();
            }
			_lastSwitcher = trainHere;
			PlayState.instance.switchLights();
		} else if (!hasLastSwitcher) {
			_lastSwitcher = null;
		}
    }
}
