using UnityEngine;

/// <summary>
/// Undo step that puts a track back to the orientation it had before a drag rotated it.
/// </summary>
public class TrackOrientUndoEvent : UndoEvent
{
	private Track _track;
	private TrackDirection _oldOrientation;
	
	public TrackOrientUndoEvent(Track track, TrackDirection orientation) {
		_track = track;
		_oldOrientation = orientation;
	}

	public override void performUndo () {
		_track.orientation = _oldOrientation;
	}
}
