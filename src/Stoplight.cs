/*
 * Light whose public redLight flag picks the red or green sprite on every Update; trains read it
 * from neighbouring cells.
 */
using UnityEngine;

public class Stoplight : GridPiece
{
	protected bool _redLight;
	
	public bool redLight {
		get { return _redLight; }
		set { _redLight = value; }
	}

	public override void init () {
		_type = LIGHT_TYPE | ROCK_TYPE;

		base.init();

		transform.localScale = Vector3.one;
	}

	public override void Update () {
		base.Update();
		
		if (_redLight)
		{
			_sprite.spriteId = _sprite.GetSpriteIdByName("red-light-big");
		}
		else
		{
			_sprite.spriteId = _sprite.GetSpriteIdByName("green-light-big");
		}
	}
}
