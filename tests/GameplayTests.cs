/*
 * Drives the game end to end through GameRun: each test starts a run with fresh static state and
 * its own saved progress, feeds text commands (click, tap, drag, wait, key) to the host, then
 * checks the screen text, the grid rows, the output log or the saved preferences. Tap and drag
 * coordinates count rows from the bottom, while Grid() lists them top first, so in a four-row
 * level y maps to Grid()[3 - y]. Every run rewrites the same static fields, which is why the
 * assembly turns off parallel tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	/// <summary>
	/// Opens level 1, then dismisses its poem and its tutorial card, as the end of the level-load
	/// test shows.
	/// </summary>
	static string Level1 = "click puzzlebutton\nclick level1\nclick poemdonebutton\ntap 0 0";

	[Fact]
	public void StartLocksEndlessModeUntilTwentyPuzzlesAreDone()
	{
		// With no saved progress, endless mode is locked and there is no delete button.
		string fresh = new GameRun().Show();
		Assert.Contains("text endlessbuttontext: (Complete 20 puzzles to /  unlock endless mode)", fresh);
		Assert.Contains("endlessbutton(locked)", fresh);
		Assert.DoesNotContain("deletebutton", fresh);

		// Completed(20) saves levels 0 through 19, which opens endless mode, and the best score
		// shows the saved highScore.
		string open = new GameRun(GameRun.Completed(20), "highScore=7").Show();
		Assert.Contains("text endlessbuttontext: Endless Mode / (Best Score: 7)", open);
		Assert.Contains("deletebutton", open);
	}

	[Fact]
	public void TheMusicNoteTogglesTheSavedSetting()
	{
		// The first click saves "1" and strikes the note; a second click saves "0".
		GameRun game = new GameRun().Do("click musicalnote");
		Assert.Equal("1", game.Pref("musicActive"));
		Assert.Contains("musicalnote: musicalnote-strike", game.Show());
		Assert.Equal("0", game.Do("click musicalnote").Pref("musicActive"));
	}

	[Fact]
	public void DeleteSavesClearsProgressOnYesAndKeepsItOnNo()
	{
		// No keeps "0,1,2". Yes removes the key, so Pref falls back to null, and the delete button
		// goes once no progress is left.
		GameRun game = new GameRun(GameRun.Completed(3)).Do("click deletebutton\nclick nobutton");
		Assert.Equal("0,1,2", game.Pref("completedLevels"));
		game.Do("click deletebutton\nclick yesbutton");
		Assert.Null(game.Pref("completedLevels"));
		Assert.DoesNotContain("deletebutton", game.Show());
	}

	[Fact]
	public void LevelSelectOpensLevelsFromProgress()
	{
		// With levels 0 and 5 completed, the open buttons are level1(done), level2, level6(done),
		// level7 and level8, while level3 stays locked.
		GameRun game = new GameRun("completedLevels=0,5").Do("click puzzlebutton");
		string[] buttons = game.Buttons();
		Assert.Equal(new string[] { "level1(done)", "level2", "level6(done)", "level7", "level8" },
			buttons.Where(b => b.StartsWith("level") && !b.Contains("locked")));
		Assert.DoesNotContain("finalbutton", buttons);
		// A locked level plays the locked sound and leaves the player on level select.
		game.Do("click level3");
		Assert.Equal("sound: locked", game.output.Last());
		Assert.Contains("scene: LevelSelectScene", game.Show());
		Assert.Contains("scene: MainMenuScene", game.Do("click backbutton").Show());
		// Fifty completed levels add the final button.
		Assert.Contains("finalbutton", new GameRun(GameRun.Completed(50)).Do("click puzzlebutton").Buttons());
	}

	[Fact]
	public void ALevelLoadsWithItsPoemAndTutorialCard()
	{
		GameRun game = new GameRun().Do("click puzzlebutton\nclick level1");
		string screen = game.Show();
		Assert.Contains("text acttext: Act I", screen);
		Assert.Contains("text poemtext: " + Poems.getPoem("Act I").Split('\n')[0], screen);
		Assert.Contains("tutorialcard: tutorial-track", screen);
		// Level 1 starts with $500 and a turn count of 30; the track tile beside T is part of the
		// level.
		Assert.Contains("text moneytext: $500\ntext timetext: 30\ntext leveltext: Level 1", screen);
		Assert.Equal(new string[] { "........", "........", "T-....d.", "........", "........" }, game.Grid());
		Assert.Contains("items: *track $50", screen);
		screen = game.Do("click poemdonebutton\ntap 0 0").Show();
		Assert.DoesNotContain("acttext", screen);
		Assert.DoesNotContain("tutorialcard", screen);
	}

	[Fact]
	public void DraggingLaysTrackRoundCornersForFiftyATile()
	{
		// The drag lays (2,2), (3,2), the corner (4,2), (4,3) and (4,4). Column 1 already held
		// track, so that is five tiles, or $250 from $500.
		GameRun game = new GameRun().Do(Level1 + "\nclick track\ndrag 2 2 4 2 4 4");
		Assert.Equal(new string[] { "....|...", "....|...", "T---J.d.", "........", "........" }, game.Grid());
		Assert.Contains("text moneytext: $250", game.Show());
		// Eight tiles cost $400, but only $250 is left: five are laid, money reaches $0, and the
		// sixth shows a "$50" popup with the nope sound.
		game.Do("drag 0 0 7 0");
		Assert.Equal("-----...", game.Grid()[4]);
		Assert.Contains("text moneytext: $0", game.Show());
		Assert.Contains("text popuptext: $50", game.Show());
		Assert.Contains("sound: nopesound", game.output);

		// A track's overlay lasts past the next frame while the train runs.
		Track track = Engine.Objects().Select(o => o.GetComponent<Track>()).First(t => t != null);
		game.Do("click playbutton");
		// The overlay is still on just after play and off after one more wait.
		Assert.True(track.activateOverlay());
		game.Do("wait 1");
		Assert.False(track.activateOverlay());
	}

	[Fact]
	public void MenuItemsPlaceTheirPiecesWhereTheyMayStand()
	{
		// Level() swaps in a single test level. Each entry is "item x y char": click the item, tap
		// the cell, and expect that char at the cell.
		GameRun game = new GameRun().Level("t-items");
		foreach (string place in new string[] { "rock 1 3 #", "bigdynamite 2 3 X", "boulder 3 3 O", "redlight 4 3 r",
				"greenlight 5 3 g", "switch 6 3 s", "cactus 7 3 Y", "dynamite 8 3 x", "carriage 0 2 C",
				"tntcarriage 2 2 K", "emptycarriage 4 2 E", "bouldercarriage 6 2 Q", "rope 2 0 d" }) {
			string[] p = place.Split(' ');
			game.Do("click " + p[0] + "\ntap " + p[1] + " " + p[2]);
			Assert.Equal(p[3][0], game.Grid()[3 - int.Parse(p[2])][int.Parse(p[1])]);
		}
		string screen = game.Do("wait 1").Show();
		Assert.Contains("text moneytext: $4000", screen);
		Assert.Contains("items: track $50 dynamite x0 bigdynamite $150 *rope x0", screen);

		// Carriages stand only on track, rope only on a free damsel, nothing on a rock.
		game.Do("click carriage\ntap 1 1\nclick rope\ntap 3 0\nclick rock\ntap 1 3");
		Assert.Equal(new string[] { ".#XOrgsYx.", "C-K-E-Q---", ".......D..", "..d......." }, game.Grid());
		// Rejected taps leave the money unchanged.
		Assert.Contains("text moneytext: $4000", game.Show());

		// Rope is down to x0, so roping the free damsel at (7,1) fails with the "x0" popup.
		game.Do("click rope\ntap 7 1");
		Assert.Contains("text popuptext: x0", game.Show());
		Assert.Equal("sound: nope", game.output.Last());
	}

	[Fact]
	public void UndoTakesBackTheLastPlacementWhilePaused()
	{
		// The drag adds two tiles ($100) and the tap adds one ($50), leaving $350.
		GameRun game = new GameRun().Do(Level1 + "\ndrag 2 2 3 2\ntap 3 0");
		// One undo takes back the last tap, giving $400.
		game.Do("click undobutton");
		Assert.Equal(new string[] { "........", "........", "T---..d.", "........", "........" }, game.Grid());
		Assert.Contains("text moneytext: $400", game.Show());
		// The two dragged tiles come off one undo each, back to $500, and with nothing left to
		// undo the button goes.
		game.Do("click undobutton\nclick undobutton");
		Assert.Contains("text moneytext: $500", game.Show());
		Assert.DoesNotContain("undobutton", game.Buttons());
		game.Do("drag 2 2 3 2\nclick playbutton");
		// Once the train runs, the undo button stays hidden even after new track.
		Assert.DoesNotContain("undobutton", game.Buttons());
	}

	static void Won(GameRun game)
	{
		Assert.Matches("text wintext: (Dastardly|Villanous|Wretched)!", game.Show());
	}

	/// <summary>
	/// Presses play, then records the joined grid rows after each wait of 11; grids[i] is the state
	/// after i + 1 waits.
	/// </summary>
	static string[] Turns(GameRun game, int turns)
	{
		game.Do("click playbutton");
		string[] grids = new string[turns];
		for (int i = 0; i < turns; i++) grids[i] = string.Join("\n", game.Do("wait 11").Grid());
		return grids;
	}

	[Fact]
	public void TrainsFollowTrackTakeMoneyAndCrash()
	{
		GameRun game = new GameRun().Level("t-run");
		string[] turns = Turns(game, 5);
		// By the fourth snapshot the train has moved up past the junction and the money has risen
		// from the level's start.
		Assert.Equal("....T..\n--.-J..\n....d..\n--..F7.", turns[3]);
		Assert.Contains("text moneytext: $600", game.Show());
		Assert.Contains("--.*F7.", turns[2]);
		// The crash shows as a '*' where the train stood.
		Assert.Equal("....*..\n--.-J..\n....d..\n--..F7.", turns[4]);
	}

	[Fact]
	public void RedLightsHoldTrainsAndSwitchesTurnThem()
	{
		GameRun game = new GameRun().Level("t-light");
		// The red light holds the train short of the damsel until the run ends bankrupt.
		Assert.Equal("...r...\n---T--d\n.......", Turns(game, 6)[5]);
		Assert.Contains("text wintext: Bankrupt!", game.Show());

		game = new GameRun().Level("t-switch");
		// By the second snapshot the light on the top row reads 'g'.
		Assert.Equal("...g...", Turns(game, 2)[1].Split('\n')[0]);
		Won(game.Do("wait 60"));
	}

	[Fact]
	public void BouldersFallAndCarriagesHookOn()
	{
		GameRun game = new GameRun().Level("t-boulder");
		// The boulder has dropped to the second row after one snapshot.
		Assert.Equal("...O...", Turns(game, 1)[0].Split('\n')[1]);
		Won(game.Do("wait 30"));

		game = new GameRun().Level("t-carriage");
		// The carriage 'C' is hooked on directly behind the train.
		Assert.Equal("........\n----CT--\n.......d", Turns(game, 3)[2]);
	}

	[Fact]
	public void DynamiteSetsTheCactusOnFire()
	{
		// Dynamite goes at (3,2): the cactus beside it burns on the second snapshot and is gone on
		// the third.
		GameRun game = new GameRun().Level("t-fire").Do("click dynamite\ntap 3 2");
		string[] turns = Turns(game, 3);
		Assert.Equal("..Y....", turns[0].Split('\n')[1]);
		Assert.Equal("..*....", turns[1].Split('\n')[1]);
		Assert.Equal(".......", turns[2].Split('\n')[1]);
	}

	[Fact]
	public void DamselsFleeTheTrainAndTheVillainTakesMoney()
	{
		GameRun game = new GameRun().Level("t-flee");
		// The damsel has stepped off the track above the train.
		Assert.Equal("........\n....D...\n----T---", Turns(game, 3)[2]);

		game = new GameRun().Level("t-villain");
		Assert.Equal("........\n....V...\n----T---", Turns(game, 4)[2]);
		Assert.Contains("sound: laughsound", game.output);
	}

	[Fact]
	public void WinningSavesTheLevelAndNextLevelOpensTheNext()
	{
		// Split with a count of 3 keeps everything after the second newline as one piece, so the
		// solution file's first two lines are dropped and the rest runs after Level1.
		GameRun game = new GameRun().Do(Level1 + "\n" + GameRun.Data("solutions/tutoriallevel-small.txt").Split('\n', 3)[2]);
		// A win saves level index 0 as completed.
		Assert.Equal("0", game.Pref("completedLevels"));
		Assert.Contains("text endbuttontext: Next Level", game.Show());
		Assert.Contains("text leveltext: Level 2", game.Do("click endbutton").Show());

		// A win on the last turn stands.
		game = new GameRun().Do(Level1 + "\ndrag 2 2 6 2");
		// turnsLeft is set directly on the running level after the track is laid and before play.
		PlayState.instance.turnsLeft = 8;
		Won(game.Do("click playbutton\nwait 80"));
	}

	[Fact]
	public void LosingByMoneyOrTimeThenResetAndMenu()
	{
		// Two tiles cost $100, and the run ends bankrupt.
		GameRun game = new GameRun().Do(Level1 + "\ndrag 2 2 3 2\nclick playbutton\nwait 60");
		Assert.Contains("text wintext: Bankrupt!", game.Show());
		Assert.Contains("text endbuttontext: Reset Level", game.Show());
		// The end button resets the level to its starting money and track.
		game.Do("click endbutton");
		Assert.Contains("text moneytext: $500", game.Show());
		Assert.Equal("T-....d.", game.Grid()[2]);

		// The reset button does the same mid-level.
		game.Do("drag 2 2 3 2\nclick resetbutton");
		Assert.Contains("text moneytext: $500", game.Show());
		Assert.Equal("T-....d.", game.Grid()[2]);
		Assert.Contains("scene: LevelSelectScene", game.Do("click menubutton").Show());

		// A looping track never reaches an end, so the turns run out.
		game = new GameRun().Level("t-loops").Do("click playbutton\nwait 200");
		Assert.Contains("text wintext: Time Out!", game.Show());
	}

	[Fact]
	public void EndlessRunSkipsQuitsSavesAndResumes()
	{
		// Without 20 completed levels, the endless button only plays the locked sound.
		GameRun game = new GameRun().Do("click endlessbutton");
		Assert.Equal("sound: locked", game.output.Last());

		game = new GameRun(GameRun.Completed(20)).Do("click endlessbutton");
		string start = game.Show();
		// An endless run starts with $3000 and a turn count of 40; a skip costs $700.
		Assert.Contains("text moneytext: $3000\ntext timetext: 40\ntext leveltext: Endless\ntext resetbuttontext: Skip / ($700)", start);
		game.Do("click resetbutton");
		Assert.Contains("text confirmationtext: Really Skip Level? / (-$700)", game.Show());
		game.Do("click nobutton");
		Assert.DoesNotContain("confirmationtext", game.Show());
		// Skipping takes the $700, so $3000 becomes $2300, and loads a new grid that is kept for
		// the resume check.
		game.Do("click resetbutton\nclick yesbutton");
		Assert.Contains("text moneytext: $2300", game.Show());
		string[] skipped = game.Grid();
		game.Do("click menubutton");
		Assert.Contains("text confirmationtext: Really Quit to Menu?", game.Show());
		game.Do("click nobutton\nkey escape");
		Assert.True(Engine.quit);

		// Restart rebuilds all static state but keeps the same prefs file, so the same money and
		// grid come back from saved progress alone.
		game.Restart();
		Assert.Contains("text moneytext: $2300", game.Show());
		Assert.Equal(skipped, game.Grid());
		game.Do("click menubutton\nclick yesbutton");
		Assert.Contains("scene: MainMenuScene", game.Show());
		// Quitting with yes marks the run as no longer in progress.
		Assert.Equal("0", game.Pref("procGameInProgress"));

		// A villain counts four more than a damsel; a lost run saves the best score and queues it for the leaderboard.
		game = new GameRun(() => PlayState._procLevelList = new string[][] { new string[] { "t-procscore" }, new string[] { "t-proclose" } },
			GameRun.Completed(20), "procGameInProgress=1", "currentMoney=500", "currentScore=2", "currentSeed=5");
		game.Do("click playbutton\nwait 60");
		Assert.Contains("text scoretext: Current Score: 7 / Best Score: 0", game.Show());
		game.Do("click endbutton\nwait 2\nclick playbutton\nwait 60");
		// Losing the second level ends the run: 7 becomes both the final and best score and is
		// queued unposted.
		Assert.Contains("text scoretext: Final Score: 7 / Best Score: 7", game.Show());
		Assert.Contains("text endbuttontext: Back to Menu", game.Show());
		Assert.Equal("7", game.Pref("unpostedScores"));
		Assert.Contains("Best Score: 7", game.Do("click endbutton").Show());
	}

	[Fact]
	public void TheFinalSceneShowsTheFinalPoemAndReturns()
	{
		GameRun game = new GameRun(GameRun.Completed(50)).Do("click puzzlebutton\nclick finalbutton");
		Assert.Contains("text poemtext: " + Poems.getPoem("Final").Split('\n')[0], game.Show());
		Assert.Contains("scene: LevelSelectScene", game.Do("click returnbutton").Show());
	}

	[Fact]
	public void TheLeaderboardQueueKeepsUnpostedScores()
	{
		GameRun game = new GameRun();
		// Each finished run appends its score to the queue, giving "12,3".
		RagSaveData.finishedProcGame(12);
		RagSaveData.finishedProcGame(3);
		Assert.Equal("12,3", game.Pref("unpostedScores"));
		// processPostScore returns a callback: false leaves 12 queued, true removes 3.
		RagGameCenter.processPostScore(12)(false);
		RagGameCenter.processPostScore(3)(true);
		Assert.Equal("12", game.Pref("unpostedScores"));
		// After 21 more scores (20 through 40), then 1 and 50, the queue holds 20 through 40 and
		// 50, with 12 and 1 left out.
		for (int i = 0; i < 21; i++) RagSaveData.maybePostScore(20 + i);
		RagSaveData.maybePostScore(1);
		RagSaveData.maybePostScore(50);
		Assert.Equal(Enumerable.Range(20, 21).Append(50), game.Pref("unpostedScores").Split(',').Select(int.Parse));
	}

	[Fact]
	public void EscapeQuits()
	{
		// Escape quits from the main menu. A new run resets the quit flag, and escape inside a
		// level also quits.
		new GameRun().Do("key escape");
		Assert.True(Engine.quit);
		GameRun game = new GameRun().Do(Level1);
		Assert.False(Engine.quit);
		game.Do("key escape");
		Assert.True(Engine.quit);
	}
}
