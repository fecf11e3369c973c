using UnityEngine;
using System.Collections.Generic;

public class BoulderCarriage : Carriage {
	protected bool _empty;
	protected static AudioSource boulderSound;
	protected static AudioSource boulderAttachSound = null;
	
	//**************************************************
	// empty getter/setter
	//**************************************************
	public bool empty {
		get { return _empty; }
		set { _empty = value; }
	}
	
	//**************************************************
	// init
	//**************************************************
	public override void init ()
	{
		base.init();
		
		if(boulderAttachSound == null){
			boulderAttachSound = GameObject.Find ("boulderattachsound").GetComponent<AudioSource>();
		}
		if(boulderSound == null){
			boulderSound = GameObject.Find ("bouldersound").GetComponent<AudioSource>();
		}
	}
	
	//**************************************************
	// Update - change sprite to show whether it is empty or has a boulder in it
	//**************************************************
	public override void Update ()
	{
		base.Update ();
		
		if(_animSprite == null){
			if (_empty) {
				_sprite.spriteId = _sprite.GetSpriteIdByName ("big-empty-carriage");
			} else {
				_sprite.spriteId = _sprite.GetSpriteIdByName ("big-boulder-carriage");
			}
		}
		
		_sprite.scale = new Vector3(Mathf.Abs (_sprite.scale.x), _sprite.scale.y, _sprite.scale.z);
	}
	
	//**************************************************
	// checkForDeath - carriages with boulders will collect boulders when they overlap with them
	//**************************************************
	protected override void checkForDeath ()
	{
		List<GridPiece> inhabitants = PlayState.instance.currentGridInhabitants(_gridPos);
		
		foreach (GridPiece g in inhabitants) {
			if(g != this && g.hasType (TYPES.DANGER)){
				if(g.hasType (TYPES.BOULDER) && _empty) {
					if(_animSprite != null){
						bool wasPaused = _animSprite.Paused;
						_animSprite.Play ("BoulderCarriageMove");
						if(wasPaused){
							_animSprite.Pause();
						}
					}
					// now it is full
					if(!boulderAttachSound.isPlaying){
						boulderAttachSound.Play ();
						boulderSound.Stop();
					}
					
					_empty = false;
					g.die();
				} else {
					die ();
					return;
				}
			}
		}
	}
	
	//**************************************************
	// die - when this dies, it calls the superclass's die statement, but if it is not empty it also
	// creates a boulder prefab in its place
	//**************************************************
	public override void die ()
	{
		if(_alive && !_empty){
			Vector2 actualCoords = PlayState.instance.toActualCoordinates(_gridPos);
			GameObject b = Instantiate (PlayState.instance.boulderPrefab) as GameObject;
			b.transform.parent = PlayState.instance.transform;
			Boulder boulder = b.GetComponent<Boulder>();
			boulder.x = actualCoords.x;
			boulder.y = actualCoords.y;
			boulder.init ();
		}
		
		base.die ();
	}
}
