/*
 * Keeps progress in PlayerPrefs. Completed level indices and queued leaderboard scores are stored
 * as comma-separated integers and parsed into static collections on first use. The high score,
 * music flag and an in-progress endless run use integer keys. Every write calls PlayerPrefs.Save
 * at once. The score queue is shared with RagGameCenter's callbacks, so the methods that add,
 * remove, send or clear queued scores take _unpostedScoreLock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RagSaveData {
	private static HashSet<int> _completedLevels = null;
	/// <summary>
	/// The queue holds at most this many scores; once it is full, maybePostScore keeps only the
	/// highest ones.
	/// </summary>
	private const int MAX_UNPOSTED_SCORES = 22;
	private static List<int> _unpostedScores = null;
	private static System.Object _unpostedScoreLock = new System.Object();
	
	public static HashSet<int> getCompletedLevels(){
		if (_completedLevels == null){
			// hasn't been parsed yet
			string completedLevels = PlayerPrefs.GetString("completedLevels", string.Empty);
			if (completedLevels == null || completedLevels == string.Empty){
				_completedLevels = new HashSet<int>();
			} else {
				_completedLevels = new HashSet<int>();
				string[] levels = completedLevels.Split(',');
				foreach (string levelStr in levels){
					int levelIndex;
					// Entries that do not parse as an int are skipped.
					if (int.TryParse(levelStr, out levelIndex)){
						_completedLevels.Add(levelIndex);
					}
				}
			}
		}
		
		return _completedLevels;
	}
	
	public static void loadUnpostedScores(){
		if (_unpostedScores == null){
			// hasn't been parsed yet
			string unpostedScores = PlayerPrefs.GetString("unpostedScores", string.Empty);
			if (unpostedScores == null || unpostedScores == string.Empty){
				_unpostedScores = new List<int>();
			} else {
				_unpostedScores = new List<int>();
				string[] scores = unpostedScores.Split(',');
				foreach (string scoreStr in scores){
					int score;
					if (int.TryParse(scoreStr, out score)){
						_unpostedScores.Add(score);
					}
				}
			}
		}
	}
	
	public static void commitUnpostedScores(){
		// Ensures the list exists. An empty queue is written as an empty string, which loads back
		// as an empty list.
		loadUnpostedScores();
		
		string[] unpostedScoresArray = new string[_unpostedScores.Count];
		int i = 0;
		foreach (int score in _unpostedScores){
			unpostedScoresArray[i] = score.ToString();
			i += 1;
		}
		string unpostedScoresStr = String.Join(",", unpostedScoresArray);
		PlayerPrefs.SetString("unpostedScores", unpostedScoresStr);
		PlayerPrefs.Save();
	}
	
	public static void addCompletedLevel(int levelIndex){
		if (_completedLevels == null){
			_completedLevels = getCompletedLevels();
		}
		
		if (_completedLevels.Contains(levelIndex)){
			return; // level already unlocked
		}
		
		_completedLevels.Add(levelIndex);
		// Rewrites the whole set for each new level; HashSet order is not fixed, so the stored
		// order may vary.
		string[] completedLevelsArray = new string[_completedLevels.Count];
		int i = 0;
		foreach (int levelInd in _completedLevels){
			completedLevelsArray[i] = levelInd.ToString();
			i += 1;
		}
		string completedLevelsStr = String.Join(",", completedLevelsArray);
		
		PlayerPrefs.SetString("completedLevels", completedLevelsStr);
		PlayerPrefs.Save();
	}
	
	public static bool procGameInProgress(){
		int procGameInProgress = PlayerPrefs.GetInt("procGameInProgress", 0);
		return procGameInProgress != 0;
	}
	
	/// <summary>
	/// Order: clear the in-progress flag, queue the score, raise the high score if it is beaten,
	/// save, then try to send every queued score.
	/// </summary>
	public static void finishedProcGame(int score){
		PlayerPrefs.SetInt("procGameInProgress", 0);
		maybePostScore(score);
		if (score > getHighScore()){
			_highScore = score;
			PlayerPrefs.SetInt("highScore", score);
		}
		PlayerPrefs.Save();
		
		postAllScores();
	}
	
	public static void maybePostScore(int score){
		lock(_unpostedScoreLock) {
			loadUnpostedScores();
			if (_unpostedScores.Count < MAX_UNPOSTED_SCORES){
				_unpostedScores.Add(score);
				commitUnpostedScores();
				return;
			} else {
				// The queue is full, so find its lowest score. For example, with a lowest of 50, a
				// new 40 is dropped and a new 60 replaces the 50.
				int lowest = _unpostedScores[0];
				foreach(int testScore in _unpostedScores){
					if (testScore < lowest){
						lowest = testScore;
					}
				}
				if (score > lowest){
					// List.Remove takes out only the first copy of a duplicated lowest score.
					_unpostedScores.Remove(lowest);
					_unpostedScores.Add(score);
					commitUnpostedScores();
				}
			}
		}
	}
	
	/// <summary>
	/// Records the running endless game so reloadProcGame can restore it later.
	/// </summary>
	public static void updateProcGame(int currentMoney, int currentScore, int currentLevelIndex, int currentSeed){
		PlayerPrefs.SetInt("procGameInProgress", 1);
		PlayerPrefs.SetInt("currentMoney", currentMoney);
		PlayerPrefs.SetInt("currentScore", currentScore);
		PlayerPrefs.SetInt("currentLevelIndex", currentLevelIndex);
		PlayerPrefs.SetInt("currentSeed", currentSeed);
		PlayerPrefs.Save();
	}
	
	public static void reloadProcGame(){
		PlayState.procMode = true;
		PlayState.resumingProcMode = true;
		// Missing keys read as 0.
		PlayState.procModeLevelIndex = PlayerPrefs.GetInt("currentLevelIndex");
		PlayState.procModeMoney = PlayerPrefs.GetInt("currentMoney");
		PlayState.procModeScore = PlayerPrefs.GetInt("currentScore");
		PlayState.procModeSeed = PlayerPrefs.GetInt("currentSeed");
		Application.LoadLevel("PlayScene");
	}
	
	private static int _highScore = 0;
	private static bool _loadedHighScore = false;
	/// <summary>
	/// Reads the stored value only once; finishedProcGame and deleteSaveData update or reset this
	/// cache.
	/// </summary>
	public static int getHighScore(){
		if (!_loadedHighScore){
			_highScore = PlayerPrefs.GetInt("highScore", 0);
			_loadedHighScore = true;
		}
		return _highScore;
	}
	
	public static bool isMusicActive(){
		// Stored inverted: 0 means on, so a missing key leaves music on.
		return (PlayerPrefs.GetInt("musicActive", 0) == 0);
	}
	
	public static void setMusicActive(bool val){
		if (val){
			PlayerPrefs.SetInt("musicActive", 0);
		} else {
			PlayerPrefs.SetInt("musicActive", 1);
		}
		PlayerPrefs.Save();
	}
	
	public static void deleteUnlockedLevels(){
		_completedLevels = new HashSet<int>();
		PlayerPrefs.SetString("completedLevels", string.Empty);
		PlayerPrefs.Save();
	}
	
	public static void unlockLevels(int maxLevel){
		// Marks indices 0 through maxLevel-1. For example, 3 adds 0, 1 and 2, saving after each
		// new one.
		for (int i = 0; i < maxLevel; i++){
			addCompletedLevel(i);
		}
	}
	
	public static bool isSaveData(){
		return (PlayerPrefs.HasKey("completedLevels"));
	}
	
	/// <summary>
	/// Removes progress, high score and queue but keeps musicActive and the saved run values.
	/// Clearing the caches makes the next read reparse.
	/// </summary>
	public static void deleteSaveData(){
		PlayerPrefs.DeleteKey("completedLevels");
		PlayerPrefs.DeleteKey("procGameInProgress");
		PlayerPrefs.DeleteKey("highScore");
		PlayerPrefs.DeleteKey("unpostedScores");
		_loadedHighScore = false;
		_completedLevels = null;
		lock(_unpostedScoreLock) {
			_unpostedScores = null;
		}
		PlayerPrefs.Save();
	}
	
	public static bool isEndlessUnlocked(){
		return getCompletedLevels().Count >= MainMenuState.ENDLESS_UNLOCK_LEVELS;
	}

	public static void postAllScores(){
		lock(_unpostedScoreLock) {
			loadUnpostedScores();
			foreach (int score in _unpostedScores){
				RagGameCenter.postScore(score);
			}
		}
	}
	
	public static void scorePosted(int score){
		lock(_unpostedScoreLock) {
			loadUnpostedScores();
			// Removes one copy, so a score queued twice keeps the other copy for a later post.
			_unpostedScores.Remove(score);
			commitUnpostedScores();
		}
	}
	
}
