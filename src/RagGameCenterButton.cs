/*
 * Opens the leaderboard screen when this object is clicked or tapped.
 */
using UnityEngine;

public class RagGameCenterButton : MonoBehaviour {
	private void OnMouseUp(){
		RagGameCenter.showLeaderboardUI();
	}
}
