using UnityEngine;
using System.Collections.Generic;

public class Cactus : GridPiece {
	
	// the amount of time the cactus stays in its "about to explode" state
	protected const float LIT_TIME = 0.3f;
	// how much time has passed since the cactus has ignited
	protected float _timeSinceLit;
	// whether or not this cactus has already been ignited
	protected bool _lit;
	protected static AudioSource fireSound = null;

	//**************************************************
	// init
	//**************************************************
	public override void init ()
	{
		base.init ();
		
		_timeSinceLit = 0;
		_type = TYPES.OBSTACLE;
		
		transform.localScale = Vector3.one;
		
		if(fireSound == null){
			fireSound = GameObject.Find ("firesound").GetComponent<AudioSource>();
		}
	}
	
	//**************************************************
	// Update - cactus sprite changes to the lit version if it is lit
	//**************************************************
	public override void Update ()
	{
		base.Update ();
		
		if (_lit) {
			_sprite.spriteId = _sprite.GetSpriteIdByName("cactus-lit");
			if(!GridPiece.paused){
				_timeSinceLit += Time.deltaTime;
			}
		} else {
			_sprite.spriteId = _sprite.GetSpriteIdByName("cactus");
		}
	}


	public override bool isTurnReady ()
	{
		return (!_lit || _timeSinceLit >= LIT_TIME);
	}

	//**************************************************
	// performTurn - ignites if touched by fire or burns up once it has been lit long enough
	//**************************************************
	public override void performTurn (List<GridPiece>[][] claimedGrid)
	{
		// when the fuse hits its time, this must die
		if (_lit && _timeSinceLit >= LIT_TIME) {
			die ();
		}
		
		// loop over each adjacent cell and this one
		if (!_lit) {
			for (int x = (int)(_gridPos.x) - 1; x <= _gridPos.x + 1; x++) {
				for (int y = (int)(_gridPos.y) - 1; y <= _gridPos.y + 1; y++) {
					Vector2 v = new Vector2 (x, y);
					List<GridPiece> gp = PlayState.instance.currentGridInhabitants (v);
					// loop over each object in the cell
					foreach (GridPiece g in gp) {
						
						// if there is a fire object in the cell, this cactus will ignite
						if (g.hasType (TYPES.FIRE)) {
							_lit = true;
							if(!fireSound.isPlaying){
								fireSound.Play ();
							}
						}
					}
				}
			}
		}
	}
	
	//**************************************************
	// die - this creates explosion particles
	//**************************************************
	public override void die ()
	{
		if(_alive){
			Vector2 actualCoords = PlayState.instance.toActualCoordinates (_gridPos);
			GameObject obj = Instantiate (PlayState.instance.explosionPrefab) as GameObject;
			obj.transform.parent = PlayState.instance.transform;
			Explosion e = obj.GetComponent<Explosion> ();
			e.x = actualCoords.x;
			e.y = actualCoords.y;
			e.init ();
		}
		
		base.die ();
	}
}
