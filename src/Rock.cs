/*
 * Passive piece whose type makes trains explode and crushes money.
 */
using UnityEngine;

public class Rock : GridPiece
{
	public override void init () {
		base.init();

		_type = ROCK_TYPE;
	}
}
