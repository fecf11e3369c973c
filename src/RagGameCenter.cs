/*
 * Links the game to the Game Center leaderboard "Endless". It does nothing except on an iPhone
 * player outside the editor. A successful sign-in calls RagSaveData.postAllScores, which sends
 * each queued score through postScore. Each report carries a callback from processPostScore that
 * removes that score from the queue only when the post succeeds, so failed posts stay queued for
 * the next sign-in.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter; 

public class RagGameCenter{
	
	private static Action<bool> aa;
	
	public static void authenticateUser(){
		// skip on android or X
		if (Application.platform != RuntimePlatform.IPhonePlayer || Application.isEditor){
			return;
		}
		
		Social.localUser.Authenticate(processAuthentication);
	}

	public static void showLeaderboardUI(){
		// skip on android or X
		if (Application.platform != RuntimePlatform.IPhonePlayer || Application.isEditor){
			return;
		}
		
		// When the player is not signed in yet, the board opens only after a successful sign-in.
		if (!Social.localUser.authenticated){
			Social.localUser.Authenticate(delegate(bool success) {
				if (success == true){
					GameCenterPlatform.ShowLeaderboardUI("Endless", TimeScope.AllTime);
				}
			});
		} else {
			GameCenterPlatform.ShowLeaderboardUI("Endless", TimeScope.AllTime);
		}
	}
	
	public static void processAuthentication(bool success) {
		if (success == true){
			RagSaveData.postAllScores();
		}
	}
	
	public static void postScore(int score){
		if (Application.platform != RuntimePlatform.IPhonePlayer || Application.isEditor){
			return;
		}
		
		if (Social.localUser.authenticated){
			Social.ReportScore(score, "Endless", processPostScore(score));
		}
	} 
	
	public static Action<bool> processPostScore(int score) {
		return delegate(bool success) {
			if (success == true){
				RagSaveData.scorePosted(score);
			}
		};
	}
	
}
