using UnityEngine;
using System.Collections.Generic;

public class Boulder : GridPiece {
	private tk2dAnimatedSprite _animSprite;
	protected static AudioSource boulderSound = null;
	
	private bool _lastPause;
	private bool _shouldResume;
	
	//**************************************************
	// init - sets the type of this GridPiece, grabs the sprite
	//**************************************************
	public override void init ()
	{
		base.init ();
		
		// get the AnimatedSprite component
		_animSprite = _sprite as tk2dAnimatedSprite;
		
		// initial state is not moving, so don't animate
		_animSprite.Pause();
		
		_type = TYPES.OBSTACLE | TYPES.BOULDER;
		
		_lastPause = GridPiece.paused;
		_shouldResume = false;
		
		if(boulderSound == null){
			boulderSound = GameObject.Find("bouldersound").GetComponent<AudioSource>();
		}
	}
	
	//**************************************************
	// Update
	//**************************************************
	public override void Update ()
	{
		base.Update ();
		
		if(GridPiece.paused && !_lastPause){
			_shouldResume = !_animSprite.Paused;
			_animSprite.Pause();
		} else if(!GridPiece.paused && _lastPause){
			if(_shouldResume){
				_animSprite.Resume();
			}
		}
		
		_lastPause = GridPiece.paused;
	}
	
	//**************************************************
	// performTurn - the boulder will always attempt to move down, and then when that is blocked
	// it will be a little more cunning
	//**************************************************
	public override void performTurn (List<GridPiece>[][] claimedGrid)
	{
		// try to move down
		Vector2 pt = pointFromDir(_gridPos, DOWN);
		bool canMoveTowards = true;
		
		if(PlayState.instance.inGrid(pt)){
			
			// process turns of all obstacles this the boulder is trying to pass through
			foreach(GridPiece g in PlayState.instance.currentGridInhabitants (pt)) {
				if(!g.turnPerformed && g.hasType(TYPES.OBSTACLE)){
					PlayState.instance.performPieceTurn(g, claimedGrid);
				}
				
				if ((g.nextPoint != pt && g.nextPoint != _gridPos)){
					
				} else if(g.hasType (TYPES.OBSTACLE)){
					canMoveTowards = false;
				}
			}
			// check to see if another grid piece has claimed this spot
			foreach(GridPiece g in claimedGrid[(int)(pt.x)][(int)(pt.y)]) {
				if(g.hasType (TYPES.OBSTACLE)){
					canMoveTowards = false;
				}
			}
		} else {
			// if it isn't in the grid, it can't move towards it
			canMoveTowards = false;
		}
		
		// as soon as we know it can move towards it, mark it, and we're done
		if(canMoveTowards){
			_nextPoint = pt;
			
			// when this obstacle is moving, its animation should be playing its walk cycle
			_animSprite.Resume();
			
			if(!boulderSound.isPlaying){
				boulderSound.Play ();
			}
		
		} else {
			// if the boulder can't move down, try to move in the next two directions
			List<Vector2> possibleDirections = new List<Vector2>();
			
			// check the left downward direction
			canMoveTowards = true;
			pt = new Vector2(_gridPos.x - 1, _gridPos.y - 1);
			Vector2 adjPt = pointFromDir(_gridPos, LEFT);
			if(PlayState.instance.inGrid(pt)){
				
				// process turns of all obstacles this the boulder is trying to pass through
				foreach(GridPiece g in PlayState.instance.currentGridInhabitants (pt)) {
					if(!g.turnPerformed && g.hasType(TYPES.OBSTACLE)){
						PlayState.instance.performPieceTurn(g, claimedGrid);
					}
					
					if ((g.nextPoint != pt && g.nextPoint != _gridPos)){
						
					} else if(g.hasType (TYPES.OBSTACLE)){
						canMoveTowards = false;
					}
				}
				
				// process the turn of the object in the cell next to the boulder
				foreach(GridPiece g in PlayState.instance.currentGridInhabitants (adjPt)) {
					if(!g.turnPerformed && g.hasType(TYPES.OBSTACLE)){
						PlayState.instance.performPieceTurn(g, claimedGrid);
					}
					
					if ((g.nextPoint != adjPt && g.nextPoint != _gridPos)){
						
					} else if(g.hasType (TYPES.OBSTACLE)){
						canMoveTowards = false;
					}
				}
				
				// check to see if another grid piece has claimed this spot
				foreach(GridPiece g in claimedGrid[(int)(pt.x)][(int)(pt.y)]) {
					if(g.hasType (TYPES.OBSTACLE)){
						canMoveTowards = false;
					}
				}
			} else {
				// if it isn't in the grid, it can't move towards it
				canMoveTowards = false;
			}

			if(canMoveTowards){
				possibleDirections.Add (pt);
			}
			
			// check the right downward direction
			canMoveTowards = true;
			pt = new Vector2(_gridPos.x + 1, _gridPos.y - 1);
			adjPt = pointFromDir(_gridPos, RIGHT);
			if(PlayState.instance.inGrid(pt)){
				
				// process turns of all obstacles this the boulder is trying to pass through
				foreach(GridPiece g in PlayState.instance.currentGridInhabitants (pt)) {
					if(!g.turnPerformed && g.hasType(TYPES.OBSTACLE)){
						PlayState.instance.performPieceTurn(g, claimedGrid);
					}
					
					if ((g.nextPoint != pt && g.nextPoint != _gridPos)){
						
					} else if(g.hasType (TYPES.OBSTACLE)){
						canMoveTowards = false;
					}
				}
				
				// process the turn of the object in the cell next to the boulder
				foreach(GridPiece g in PlayState.instance.currentGridInhabitants (adjPt)) {
					if(!g.turnPerformed && g.hasType(TYPES.OBSTACLE)){
						PlayState.instance.performPieceTurn(g, claimedGrid);
					}
					
					if ((g.nextPoint != adjPt && g.nextPoint != _gridPos)){
						
					} else if(g.hasType (TYPES.OBSTACLE)){
						canMoveTowards = false;
					}
				}
				
				// check to see if another grid piece has claimed this spot
				foreach(GridPiece g in claimedGrid[(int)(pt.x)][(int)(pt.y)]) {
					if(g.hasType (TYPES.OBSTACLE)){
						canMoveTowards = false;
					}
				}
			} else {
				// if it isn't in the grid, it can't move towards it
				canMoveTowards = false;
			}
			
			// as soon as we know it can move towards it, mark it, and we're done
			if(canMoveTowards){
				possibleDirections.Add (pt);
			
			}
			
			// move in the first valid direction if there are any, if not, don't move at all
			if(possibleDirections.Count > 0){
				_nextPoint = possibleDirections[0];
				
				// when this obstacle is moving, its animation should be playing its walk cycle
				_animSprite.Resume();
				
				if(!boulderSound.isPlaying){
					boulderSound.Play ();
				}
				
			} else {
				
				// when this obstacle is stationary, its animation should be paused
				_animSprite.Pause();
			}
		}
	}
}
