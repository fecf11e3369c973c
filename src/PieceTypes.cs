/*
 * The kinds that the game's files and menu items name: PieceType for a level's cells and the
 * masks that menu items test, GridPieceType for the type bits, TrackDirection for a track's shape
 * (also its sprite id) and Direction for the track tool's neighbour probes.
 */
public enum PieceType {
	EMPTY_TYPE = 0,
	Track = (int)GridPiece.TRACK_TYPE,
	Obstacle = (int)GridPiece.ROCK_TYPE,
	Damsel = (int)GridPiece.DAMSEL,
	PlaceOverWithTracks = (int)GridPiece.TYPES.BOULDER,
	TRAIN_TYPE = 1000,
	RIGHT_TRAIN_TYPE,
	DOWN_TRAIN_TYPE,
	LEFT_TRAIN_TYPE,
	UP_TRAIN_TYPE,
	CARRIAGE_TYPE,
	TNT_CARRIAGE_TYPE,
	EMPTY_CARRIAGE_TYPE,
	BOULDER_CARRIAGE_TYPE,
	HORIZONTAL_TRACK_TYPE,
	VERTICAL_TRACK_TYPE,
	NORTHWEST_TRACK_TYPE,
	NORTHEAST_TRACK_TYPE,
	SOUTHEAST_TRACK_TYPE,
	SOUTHWEST_TRACK_TYPE,
	ROCK_TYPE,
	MONEY_TYPE,
	BIG_DYNAMITE_TYPE,
	BOULDER_TYPE,
	RED_LIGHT_TYPE,
	GREEN_LIGHT_TYPE,
	SWITCH_TYPE,
	CACTUS_TYPE,
	DAMSEL_TYPE,
	TIED_DAMSEL_TYPE,
	VILLAIN_TYPE,
}

public static class GridPieceType {
	public const uint TRACK = GridPiece.TRACK_TYPE;
}

public enum TrackDirection {
	HORIZONTAL = 0,
	VERTICAL = 1,
	NORTHWEST = 2,
	NORTHEAST = 3,
	SOUTHEAST = 4,
	SOUTHWEST = 5,
	CROSSROAD = 6,
}

public enum Direction : uint {
	RIGHT = GridPiece.WEST,
	LEFT = GridPiece.EAST,
	TOP = GridPiece.NORTH,
	BOTTOM = GridPiece.SOUTH,
}

public static class Globals {
	public static T getRandom<T>(T[] items) {
		return items[UnityEngine.Random.Range(0, items.Length)];
	}
}
