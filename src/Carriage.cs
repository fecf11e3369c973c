using UnityEngine;
using System.Collections.Generic;

public class Carriage : Train {
	protected bool _attached;													// whether or not this carriage is attached to another object
	protected Train _attachedObject;											// the thing this carriage is attached to
	protected bool _playAttachNoise;
	
	protected static AudioSource attachSound = null;
	
	
	public bool attached {
		get { return _attached; }
	}
	
	public bool playAttachNoise {
		get { return _playAttachNoise; }
		set { _playAttachNoise = value; }
	}
	
	//**************************************************
	// init
	//**************************************************
	public override void init ()
	{
		base.init ();
		
		_type = TYPES.TRAIN | TYPES.CARRIAGE;
		
		// initialized to unattached
		_attached = false;
		_attachedObject = null;
		
		if(attachSound == null){
			attachSound = GameObject.Find ("attachsound").GetComponent<AudioSource>();
		}
	}
	
	//**************************************************
	// preTurn - called before any object takes its turn, check to see if it is already attached, and if its
	// attached to someone, see if they are still around
	//**************************************************
	public override void preTurn ()
	{
		base.preTurn ();
		
		if (_attached) {
			// if the thing this is attached to is now null or no longer alive, this has been detached
			if (_attachedObject == null || !_attachedObject.alive){
				detach ();
			}
		}
		
		tryToAttach ();
	}
	
	//**************************************************
	// preStart - called before playstate starts, this nails the grid position down a little better before
	// it is added to the grid
	//**************************************************
	public override void preStart ()	
	{
		base.preStart ();
		
		_gridPos = PlayState.instance.toGridCoordinates (x, y);
		tryToAttach ();
		
		PlayState.instance.addToCurrentGrid (this);
	}
	
	//**************************************************
	// detach - removes the reference this has to the other object, this stops the train
	//**************************************************
	protected void detach ()
	{
		_attached = false;
		
		// notify the thing that was previously attached to this that it isn't anymore
		if (_attachedObject != null && _attachedObject.follower == this) {
			_attachedObject.follower = null;
		}
		
		_attachedObject = null;
		
		if (_follower != null) {
			(_follower as Carriage).detach ();
		}
	}
	
	//**************************************************
	// performTurn
	//**************************************************
	public override void performTurn (List<GridPiece>[][] claimedGrid)
	{
		checkForDeath ();
		
		// if this is attached to something, try to move towards it
		if (_attached) {
			// process the turn of the thing this is attached to if it hasn't been done yet
			if (!_attachedObject.turnPerformed){
				PlayState.instance.performPieceTurn (_attachedObject, claimedGrid);
			}
			
			// if the thing it is attached to is still around
			if (_attachedObject.alive && _attachedObject.gridPos != _attachedObject.nextPoint
				&& _attachedObject.nextPoint != _gridPos) {
				_nextPoint = _attachedObject.gridPos;
				
				// if it is currently travelling to the thing it is attached to, make sure it travels directly towards it
				if (_nextPoint.x > _gridPos.x) {
					_dir = RIGHT;
				} else if (_nextPoint.y < _gridPos.y) {
					_dir = DOWN;
				} else if (_nextPoint.x < _gridPos.x) {
					_dir = LEFT;
				} else if (_nextPoint.y > _gridPos.y) {
					_dir = UP;
				}
				
			}
		}
	}

	//**************************************************
	// postTurn - allow attaching noise to play this turn
	//**************************************************
	public override void postTurn ()
	{
		base.postTurn ();
		
		_playAttachNoise = true;
	}
	
	//**************************************************
	// checkForDeath
	//**************************************************
	protected virtual void checkForDeath ()
	{
		List<GridPiece> inhabitants = PlayState.instance.currentGridInhabitants(_gridPos);
		
		foreach (GridPiece g in inhabitants) {
			if(g != this && g.hasType (TYPES.DANGER)){
				die ();
				return;
			}
		}
	}
	
	//**************************************************
	// tryToAttach
	//**************************************************
	public void tryToAttach ()
	{
		if (_attached) {
			return; // don't do anything if it already attached to something
		}
		
		List<Carriage> confirmedCarriageChildren = new List<Carriage>();
		
		// other carriages that could be attached to but haven't been confirmed
		
		// check every gridPiece around it, in the order of top, right, bottom, and left
		Vector2 gpd = pointFromDir (_gridPos, UP);
		Vector2 gpr = pointFromDir (_gridPos, RIGHT);
		Vector2 gpb = pointFromDir (_gridPos, DOWN);
		Vector2 gpl = pointFromDir (_gridPos, LEFT);
		
		foreach (Vector2 v in new Vector2[] { gpd, gpr, gpb, gpl }) {
			List<GridPiece> gp = PlayState.instance.currentGridInhabitants (v);
			
			foreach (GridPiece g in gp) {
				
				// ignore any piece that is not a train
				if (!g.hasType (TYPES.TRAIN)) {
					continue;
				}
				
				if (g.hasType (TYPES.CARRIAGE) && !(g as Carriage).attached){
					// if this is a carriage, add it to the list of unchecked carriage references
					confirmedCarriageChildren.Add (g as Carriage);
					
				} else if (_attached == false && (g as Train).follower == null && g.alive){
					if(_playAttachNoise && !attachSound.isPlaying){
						attachSound.Play();
					}
					
					// otherwise, this thing will attach to whatever it is
					_attachedObject = g as Train;
					_attachedObject.follower = this;
					
					orientTowardAttachedObject ();
					
					// in case it is attaching while they are moving, calculate the extra bit of space it
					// should add to bring it directly inline with the train it is following
					if (_attachedObject.isMoving && _attachedObject.nextPoint != v && _attachedObject.nextPoint != _gridPos) {
						float distMoved = Vector2.Distance(
							new Vector2(_attachedObject.x, _attachedObject.y),
							PlayState.instance.toActualCoordinates (_attachedObject.gridPos));
						
						if(v == gpd){
							y += distMoved;
						} else if(v == gpr){
							x += distMoved;
						} else if(v == gpb){
							y -= distMoved;
						} else if(v == gpl){
							x -= distMoved;
						}
						
						// in this case, the train it is following will pass through us, so make this think it is
						// moving to the spot the train is in, so its next turn is fine
						_nextPoint = _attachedObject.gridPos;
						
						// move to the train if needed, so that there isn't a visible jump
						moveToPoint(PlayState.instance.toActualCoordinates(_attachedObject.gridPos), _attachedObject.moveSpeed);
					}
					
					_attached = true;
				}
			}
		}
		
		// if it has attached to something, this checks to see if additional carriages are attached too
		if (_attached) {
			foreach (Carriage c in confirmedCarriageChildren) {
				c.tryToAttach ();
			}
		}
	}
	
	//**************************************************
	// orientTowardAttachedObject - This makes the sprite flip to look the correct way, and points
	// the carriage towards the thing it is attached to
	//**************************************************
	protected void orientTowardAttachedObject ()
	{
		// make it point to the position of the thing its attached to
		_facing = _attachedObject.facing;
		
		// set the direction so that it is pointing to the thing its attached to
		if (_attachedObject.gridPos.x > _gridPos.x) {
			_dir = RIGHT;
		} else if (_attachedObject.gridPos.y < _gridPos.y) {
			_dir = DOWN;
		} else if (_attachedObject.gridPos.x < _gridPos.x) {
			_dir = LEFT;
		} else if (_attachedObject.gridPos.y > _gridPos.y) {
			_dir = UP;
		}
	}
	
	public override void die ()
	{
		if(_attached && _attachedObject.follower == this){
			_attachedObject.follower = null;
		}
		
		base.die ();
	}
}
