/*
 * Base of every piece on the play grid. x and y are the piece's position inside the PlayState;
 * gridPos is its cell and nextPoint the cell it heads for this turn. PlayState calls the turn
 * hooks and then moveToPoint, and Update carries the piece there while the game is not paused.
 * The type is a set of bits tested with hasType; several names stand for the same bit.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridPiece : MonoBehaviour {
	public const uint TRAIN_TYPE = 1u;
	public const uint TRACK_TYPE = 2u;
	public const uint ROCK_TYPE = 4u;
	public const uint EXPLOSION_TYPE = 8u;
	public const uint MONEY_TYPE = 16u;
	public const uint VILLAIN_TYPE = 64u;
	public const uint LIGHT_TYPE = 512u;
	public const uint TRAIN_DYING_TYPE = 2048u;

	public const uint ROCKET = TRAIN_TYPE;
	public const uint TRACK = TRACK_TYPE;
	public const uint MONEY = MONEY_TYPE;
	public const uint DAMSEL = TYPES.PASSENGER;
	public const uint VILLAIN = VILLAIN_TYPE;
	public const uint LIGHT = LIGHT_TYPE;
	public const uint NO_TRACK = TYPES.DYNAMITE;
	public const uint PERMANENT = 4096u;

	public static class TYPES {
		public const uint TRAIN = TRAIN_TYPE;
		public const uint TRACK = TRACK_TYPE;
		public const uint OBSTACLE = ROCK_TYPE;
		public const uint DANGER = TRAIN | OBSTACLE;
		public const uint FIRE = EXPLOSION_TYPE;
		public const uint PASSENGER = 32u;
		public const uint ANIMAL = VILLAIN_TYPE;
		public const uint CARRIAGE = 128u;
		public const uint BOULDER = 256u;
		public const uint DYNAMITE = 1024u;
	}

	public const uint WEST = 1u;
	public const uint EAST = 16u;
	public const uint NORTH = 256u;
	public const uint SOUTH = 4096u;
	public const uint LEFT = WEST;
	public const uint RIGHT = EAST;
	public const uint UP = NORTH;
	public const uint DOWN = SOUTH;

	public static bool paused = true;

	// Public so that a prefab can give a piece its type (Dynamite's comes from its prefab).
	public uint _type;
	protected tk2dSprite _sprite;
	protected bool _alive;
	protected bool _canMove = true;
	protected Vector2 _gridPos;
	protected Vector2 _nextPoint;
	protected bool _turnPerformed;
	protected bool _isMoving;
	protected float _moveSpeed;
	protected Vector2 _moveTarget;

	public float x {
		get { return transform.localPosition.x; }
		set { transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z); }
	}

	public float y {
		get { return transform.localPosition.y; }
		set { transform.localPosition = new Vector3(transform.localPosition.x, value, transform.localPosition.z); }
	}

	public bool alive { get { return _alive; } }
	public Vector2 gridPos { get { return _gridPos; } }
	public Vector2 nextPoint { get { return _nextPoint; } }
	public bool isMoving { get { return _isMoving; } }
	public float moveSpeed { get { return _moveSpeed; } }

	public bool turnPerformed {
		get { return _turnPerformed; }
		set { _turnPerformed = value; }
	}

	public virtual void init() {
		_sprite = GetComponent<tk2dSprite>();
		_alive = true;
		_isMoving = false;
		_gridPos = PlayState.instance.toGridCoordinates(x, y);
		_nextPoint = _gridPos;
		PlayState.instance.addPiece(this);
	}

	public bool hasType(uint type) {
		return (_type & type) != 0;
	}

	public virtual void preStart() {
	}

	public virtual void preTurn() {
	}

	public virtual void performTurn(List<GridPiece>[][] claimedGrid) {
	}

	public virtual void postTurn() {
	}

	public virtual bool isTurnReady() {
		return !_isMoving;
	}

	public virtual void die() {
		_alive = false;
		PlayState.instance.removeFromGame(this);
	}

	public void moveToPoint(Vector2 point, float speed) {
		_moveTarget = point;
		_moveSpeed = speed;
		_isMoving = true;
	}

	public virtual void Update() {
		if (!_isMoving || paused) {
			return;
		}
		Vector2 position = new Vector2(x, y);
		float distance = Vector2.Distance(position, _moveTarget);
		float step = _moveSpeed * Time.deltaTime;
		if (step >= distance) {
			x = _moveTarget.x;
			y = _moveTarget.y;
			_isMoving = false;
			_gridPos = _nextPoint;
		} else {
			x += (_moveTarget.x - position.x) / distance * step;
			y += (_moveTarget.y - position.y) / distance * step;
		}
	}

	public static Vector2 pointFromDir(Vector2 point, uint dir) {
		switch (dir) {
			case WEST:
				return new Vector2(point.x - 1, point.y);
			case EAST:
				return new Vector2(point.x + 1, point.y);
			case NORTH:
				return new Vector2(point.x, point.y + 1);
			case SOUTH:
				return new Vector2(point.x, point.y - 1);
		}
		return point;
	}
}
