/*
 * Short-lived piece that a dying train spawns in its cell. On its first turn it kills every other
 * piece sharing that cell. It then removes itself once EXPLOSION_TIME seconds of unpaused time
 * have passed. isTurnReady is true only at those two moments, and Update adds to the timer only
 * while the game is not paused.
 */
using UnityEngine;
using System.Collections.Generic;

public class Explosion : GridPiece
{
	protected const float EXPLOSION_TIME = 0.3f;

	protected float _timeSinceSpawn;
	protected bool _justSpawned;

	protected static AudioSource explosionSound = null;

	public override void init() {
		_timeSinceSpawn = 0.0f;
		_justSpawned = true;

		_type = EXPLOSION_TYPE;

		base.init();

        if (explosionSound == null)
        {
            explosionSound = GameObject.Find("explosionsound").GetComponent<AudioSource>();
        }
        if (!explosionSound.isPlaying)
        {
            explosionSound.Play();
        }
	}

	public override void performTurn (List<GridPiece>[][] claimedGrid) {
		// The kill pass runs once, guarded by _justSpawned; later turns only compare the timer, so
		// at 0.3 s elapsed the piece dies.
		if (_justSpawned) {
			_justSpawned = false;

			List<GridPiece> currentInhabitants = PlayState.instance.currentGridInhabitants(_gridPos);
			foreach (GridPiece gp in currentInhabitants) {
				if (gp != this) {
					gp.die();

                }
			}
		}

		if (_timeSinceSpawn >= EXPLOSION_TIME) {
			die();
		}
	}

	public override bool isTurnReady() {
		return _justSpawned || _timeSinceSpawn >= EXPLOSION_TIME;
	}

	public override void Update () {
		base.Update();

		if (!paused) {
			_timeSinceSpawn += Time.deltaTime;
		}
	}
}
