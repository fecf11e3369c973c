using System;
using UnityEngine;
using System.Collections.Generic;

public class Damsel : GridPiece {
	protected GameObject _ropesSprite;											// a little extra graphic when this damsel is following
	protected bool _moving;													// whether this damsel is following a carriage or whether it has been left behind
	protected float _angleOffset = 15.0f;										// the amount the sprite tilts back and forth
	protected const float ANGLE_OFFSET_TIME = .1f;								// how often the sprite tilts
	protected float _angleOffsetCount;											// keeping track of the time since the last angle change
	
	protected string[] _damselSprites = {
		"damsel-female-blond-blue",
		"damsel-female-brunette-blue",
		"damsel-female-blond-green",
		"damsel-female-brunette-green",
		"damsel-male",
		"damsel-male-red",
		"damsel-prospector",
		"damsel-prospector-blue"		
	};
	
	protected string[] _damselAristocratSprites = {
		"damsel-female-blond-blue",
		"damsel-female-brunette-blue",
		"damsel-female-blond-green",
		"damsel-female-brunette-green",
		"damsel-male",
		"damsel-male-red",
		"damsel-prospector",
		"damsel-prospector-blue",
		"damsel-female-aristocrat-blond",
		"damsel-female-aristocrat-brunette",
		"damsel-male-aristocrat-blond",
		"damsel-male-aristocrat-brunette"
	};
	
	protected static AudioSource femaleScreamSound;
	protected static AudioSource maleScreamSound = null;
	public AudioSource screamSound;
	
	public GameObject skullPrefab;
	
	public bool moving {
		get { return _moving; }
		set { _moving = value; }
	}
	
	//**************************************************
	// init
	//**************************************************
	public override void init ()
	{
		_type = TYPES.PASSENGER;
		
		base.init ();
		_ropesSprite = transform.FindChild ("ropes").gameObject;
		
		string randSpriteName;
		
		if(PlayState.instance.aristocratDamsels){
			randSpriteName = Globals.getRandom<string>(_damselAristocratSprites);
		} else {
			randSpriteName = Globals.getRandom<string>(_damselSprites);
		}
		
		// get a random sprite out of the possible damsel sprites
		_sprite.spriteId = _sprite.GetSpriteIdByName(randSpriteName);
		
		// change the rope sprite based on whether the damsel is moving or not
		_ropesSprite.SetActive(_moving);
		
		transform.localScale = Vector3.one;
		
		if(femaleScreamSound == null){
			femaleScreamSound = GameObject.Find ("screamsound").GetComponent<AudioSource>();
		}
		if(maleScreamSound == null){
			maleScreamSound = GameObject.Find ("malescreamsound").GetComponent<AudioSource>();
		}
		
		if(randSpriteName.Contains ("female")){
			screamSound = femaleScreamSound;
		} else {
			screamSound = maleScreamSound;
		}
	}
	
	//**************************************************
	// update - rotate if this damsel is being dragged along by a steam locomotive
	//**************************************************
	public override void Update ()
	{
		base.Update ();
		
		if (_moving && _ropesSprite.activeInHierarchy) {
			_ropesSprite.SetActive(false);
		} else if(!_moving && !_ropesSprite.activeInHierarchy) {
			_ropesSprite.SetActive(true);
		}
		
		if (_nextPoint != _gridPos) {
			// cause it to tilt back and forth a little while its moving
			if(!GridPiece.paused){
				_angleOffsetCount += Time.deltaTime;
				if (_angleOffsetCount >= ANGLE_OFFSET_TIME) {
					_angleOffset *= -1;
					_angleOffsetCount = 0;
				}
			}
			transform.rotation = Quaternion.Euler (new Vector3(0,0,_angleOffset));
		} else {
			transform.rotation = Quaternion.Euler (Vector3.zero);
		}
	}
	
	//**************************************************
	// die - spawns a skull particle effect when a train overlaps this
	//**************************************************
	public override void die ()
	{
		if (_alive) {
			if(PlayState.procMode){
				PlayState.instance.damselsDefeated++;
			}
			
			if(!screamSound.isPlaying){
				screamSound.Play ();
			}
			
			Vector2 actualCoords = PlayState.instance.toActualCoordinates (_gridPos);
			GameObject sk = Instantiate (skullPrefab) as GameObject;
			sk.transform.parent = PlayState.instance.transform;
			
			// keep the skull from poking out of the top of the play area
			float yPos = actualCoords.y + 22f;
			if(_gridPos.y == PlayState.instance.gridHeight-1){
				yPos = actualCoords.y;
			}
			
			sk.transform.localPosition = new Vector3 (actualCoords.x, yPos, sk.transform.localPosition.z);
			sk.transform.localScale = Vector3.one;
		}
		
		base.die ();
	}
	
	//**************************************************
	// performTurn - try to get away from incoming dangers
	//**************************************************
	public override void performTurn (List<GridPiece>[][] claimedGrid)
	{
		// check to see if the damsel should die
		List<GridPiece> inhabitants = PlayState.instance.currentGridInhabitants(_gridPos);
		
		foreach (GridPiece g in inhabitants) {
			if(g.hasType (TYPES.DANGER)){
				die ();
			}
		}
		
		// first, lets see if anything is next to it
		bool somethingClose = false;
		
		if(moving){
			Vector2 gpd = pointFromDir (_gridPos, UP);
			Vector2 gpr_t = new Vector2(_gridPos.x + 1, _gridPos.y + 1);	// top right
			Vector2 gpr = pointFromDir (_gridPos, RIGHT);
			Vector2 gpb_r = new Vector2(_gridPos.x + 1, _gridPos.y - 1);
			Vector2 gpb = pointFromDir (_gridPos, DOWN);
			Vector2 gpl_b = new Vector2(_gridPos.x - 1, _gridPos.y - 1);
			Vector2 gpl = pointFromDir (_gridPos, LEFT);
			Vector2 gpl_t = new Vector2(_gridPos.x - 1, _gridPos.y + 1);
			
			foreach (Vector2 v in new Vector2[] { gpd, gpr_t, gpr, gpb_r, gpb, gpl_b, gpl, gpl_t }) {
				foreach (GridPiece g in PlayState.instance.currentGridInhabitants (v)) {
					
					// process the turns of all grid pieces around this
					if(!g.turnPerformed){
						PlayState.instance.performPieceTurn (g, claimedGrid);
					}
					
					if(g.hasType (TYPES.DANGER) && g.nextPoint == _gridPos){
						// this is an incoming danger, so this needs to act quickly
						somethingClose = true;
					}
				}
			}
		}
		
		if (_moving && somethingClose) {
			for (int x = (int)(_gridPos.x) - 2; x <= _gridPos.x + 2; x++) {
				for (int y = (int)(_gridPos.y) - 2; y <= _gridPos.y + 2; y++) {
					Vector2 v = new Vector2 (x, y);
					
					if(!PlayState.instance.inGrid (v)){
						continue;
					}
					
					foreach (GridPiece g in PlayState.instance.currentGridInhabitants (v)) {
						// pre-process this turn, so that it knows all people are where they are going
						if(!g.turnPerformed){
							PlayState.instance.performPieceTurn (g, claimedGrid);
						}
					}
				}
			}
			
			List<Vector2> noTrackDirections = new List<Vector2>();
			List<Vector2> trackDirections = new List<Vector2>();
			
			Vector2 p1_up = pointFromDir(_gridPos, UP);
			Vector2 p2_right = pointFromDir (_gridPos, RIGHT);
			Vector2 p3_down = pointFromDir(_gridPos, DOWN);
			Vector2 p4_left = pointFromDir(_gridPos, LEFT);
			
			if(canEnterPoint(p1_up, claimedGrid)){
				if(containsTrack (p1_up)){
					trackDirections.Add (p1_up);
				} else {
					noTrackDirections.Add (p1_up);
				}
			}
			if(canEnterPoint (p2_right, claimedGrid)){
				if(containsTrack (p2_right)){
					trackDirections.Add (p2_right);
				} else {
					noTrackDirections.Add (p2_right);
				}
			}
			if(canEnterPoint (p3_down, claimedGrid)){
				if(containsTrack (p3_down)){
					trackDirections.Add (p3_down);
				} else {
					noTrackDirections.Add (p3_down);
				}
			}
			if(canEnterPoint (p4_left, claimedGrid)){
				if(containsTrack (p4_left)){
					trackDirections.Add (p4_left);
				} else {
					noTrackDirections.Add (p4_left);
				}
			}
			
			// first attempt: move to directions without track
			if(noTrackDirections.Count > 0){
				_nextPoint = noTrackDirections[0];
			} else if(trackDirections.Count > 0){
				_nextPoint = trackDirections[0];
			}
		}
	}
	
	//**************************************************
	// canEnterPoint - whether the point has any pieces about to move into it,
	// or if its claimed or has non-overlapping pieces in it
	//**************************************************
	protected bool canEnterPoint(Vector2 point, List<GridPiece>[][] claimedGrid)
	{
		if(!PlayState.instance.inGrid (point)){
			return false;
		}
		
		List<GridPiece> inhabitants = PlayState.instance.currentGridInhabitants (point);
		List<GridPiece> cGridP = claimedGrid[(int)(point.x)][(int)(point.y)];
		
		foreach (GridPiece g in inhabitants) {
			if(!g.turnPerformed){
				PlayState.instance.performPieceTurn (g, claimedGrid);
			}
			
			// only check for overlapping people if the object cannot overlap
			if(! canOverlapWithClaimer (g)){
				if (g.nextPoint == point || g.nextPoint == _gridPos) {
					// this spot isn't open
					return false;
				}
			}
		}
		
		foreach (GridPiece g in cGridP) {
			// only check for overlapping people if the object cannot overlap
			if(! canOverlapWithClaimer (g)){
				return false;
			}
		}
		
		return true;
	}
	
	//**************************************************
	// containsTrack - returns whether the point has track in it
	//**************************************************
	private bool containsTrack(Vector2 point)
	{
		if(!PlayState.instance.inGrid (point)){
			return false;
		}
		
		foreach(GridPiece g in PlayState.instance.currentGridInhabitants (point)){
			if(g.hasType (TYPES.TRACK)){
				return true;
			}
		}
		
		return false;
	}
	
	protected virtual bool canOverlapWithClaimer(GridPiece claimer){
		if(claimer == this){
			return true;
		}
		
		if(claimer.hasType(TYPES.DANGER | TYPES.ANIMAL | TYPES.PASSENGER | TYPES.DYNAMITE)){
			return false;
		}
		
		return true;
	}
}
