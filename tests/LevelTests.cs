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
			Assert.Contains("text leveltext: Level " + (PlayState.currentLevelIndex + 1), game.Show());
			game.Do(GameRun.Data("solutions/" + level + ".txt"));
			string screen = game.Show();
			Assert.True(screen.Contains("text endbuttontext: Next Level"), level + "\n" + screen);
			Assert.Matches("text wintext: (Dastardly|Villanous|Wretched)", screen);
			game.Do("click endbutton");
		}
		Assert.Contains("scene: FinalScene", game.Show());
		Assert.Contains("text poemtext: " + Poems.getPoem("Final").Split('\n')[0], game.Show());
	}
}
