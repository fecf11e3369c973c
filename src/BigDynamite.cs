using UnityEngine;
using System.Collections.Generic;

public class BigDynamite : GridPiece {

	// the amount of time dynamite stays in its "about to explode" state
	protected const float LIT_TIME = 0.3f;
	// how much time has passed since the fuse of the dynamite has ignited
	protected float _timeSinceLit;
	// whether or not this dynamite has already been ignited
	protected bool _lit;
	//**************************************************
	// init
	//**************************************************
	public override void init ()
	{
		_timeSinceLit = 0;
		_type = TYPES.DYNAMITE;
		
		base.init ();
	}
	
	//**************************************************
	// Update - dynamite sprite changes to the lit version if it is lit
	//**************************************************
	public override void Update ()
	{
		base.Update ();
		
		if (_lit) {
			_sprite.spriteId = _sprite.GetSpriteIdByName("placeholder-big-tnt-lit");
			if(!GridPiece.paused){
				_timeSinceLit += Time.deltaTime;
			}
		} else {
			_sprite.spriteId = _sprite.GetSpriteIdByName("placeholder-big-tnt");
		}
	}


	public override bool isTurnReady ()
	{
		return (!_lit || _timeSinceLit >= LIT_TIME);
	}

	//**************************************************
	// performTurn - ignites if the fuse finishes or explodes if touched by fire
	//**************************************************
	public override void performTurn (List<GridPiece>[][] claimedGrid)
	{
		// when the dynamite explodes, the bomb dies
		if (_lit && _timeSinceLit >= LIT_TIME) {
			die ();
		}
		
		// loop over each adjacent cell and this one
		if (!_lit) {
			
			foreach (GridPiece g in PlayState.instance.currentGridInhabitants(_gridPos)) {
				if (g.hasType (TYPES.DANGER)) {
					die ();
					return;
				}
			}
			
			for (int x = (int)(_gridPos.x) - 1; x <= _gridPos.x + 1; x++) {
				for (int y = (int)(_gridPos.y) - 1; y <= _gridPos.y + 1; y++) {
					Vector2 v = new Vector2 (x, y);
					List<GridPiece> gp = PlayState.instance.currentGridInhabitants (v);
					// loop over each object in the cell
					foreach (GridPiece g in gp) {
						
						// if there is a fire object in the cell, this dynamite will ignite
						if (g.hasType (TYPES.FIRE)) {
							_lit = true;
						}
					}
				}
			}
		}
	}

	//**************************************************
	// die - this creates explosions around the dynamite
	//**************************************************
	public override void die ()
	{
		if(_alive){
			for (int x = (int)(_gridPos.x) - 1; x <= _gridPos.x + 1; x++) {
				for (int y = (int)(_gridPos.y) - 1; y <= _gridPos.y + 1; y++) {
					Vector2 v = new Vector2 (x, y);
					
					if(PlayState.instance.inGrid(v)){
						// ignore this if another dynamite explosion is already there
						bool explodedInCellBefore = false;
						foreach(GridPiece g in PlayState.instance.currentGridInhabitants (v)) {
							if(g != this && g.hasType (TYPES.DYNAMITE)) {
								explodedInCellBefore = true;
							}
						}
						
						// if there was no explosion in this cell before, create one
						if(!explodedInCellBefore){
							Vector2 actualCoords = PlayState.instance.toActualCoordinates (v);
							GameObject obj = Instantiate (PlayState.instance.explosionPrefab) as GameObject;
							obj.transform.parent = PlayState.instance.transform;
							Explosion e = obj.GetComponent<Explosion> ();
							e.x = actualCoords.x;
							e.y = actualCoords.y;
							e.init ();
						}
					}
				}
			}
		}
		
		base.die ();
	}
}
