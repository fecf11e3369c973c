/*
 * Plays every puzzle level in order in one run, using each level's saved solution, checks each win
 * and the end button, and finally checks the final scene's poem.
 */
using System.Linq;
using Xunit;

public class LevelTests
{
	[Fact]
	public void EveryLevelIsWonWithItsMovesAndTheLastOpensTheFinalPoem()
	{
		GameRun game = new GameRun();
		game.Do("click puzzlebutton\nclick level1");
		foreach (string level in PlayState._levelList) {
			// currentLevelIndex counts from zero, so the label shows index + 1.
			Assert.Contains("text leveltext: Level " + (PlayState.currentLevelIndex + 1), game.Show());
			game.Do(GameRun.Data("solutions/" + level + ".txt"));
			string screen = game.Show();
			Assert.True(screen.Contains("text endbuttontext: Next Level"), level + "\n" + screen);
			// The win that unlocks endless mode says so in place of the win text.
			Assert.Matches("text (wintext: (Dastardly|Villanous|Wretched)|endlessunlockedmsg: Endless Mode Unlocked!)", screen);
			game.Do("click endbutton");
		}
		Assert.Contains("scene: FinalScene", game.Show());
		Assert.Contains("text poemtext: " + Poems.getPoem("Final").Split('\n')[0], game.Show());
	}
}
