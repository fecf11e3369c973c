/*
 * Tests that load named test levels into a GameRun, feed it scripted commands such as clicks,
 * waits and drags, and compare the resulting character grid or displayed text with expected
 * values. The distribution-rule tests construct a GameRun only for setup and then apply rules
 * directly to small 3 by 3 cell grids. The save tests seed preference strings and read them back
 * through RagSaveData and the run's preferences.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class RuleTests
{
	[Fact]
	public void LevelFilesNameEveryKindOfTile()
	{
		Assert.Equal(new string[] { "TTTTTCKEQ.", "-|JLF7....", "#$XOrgsYDd", "V........." },
			new GameRun().Level("t-kinds").Grid());
	}

	[Fact]
	public void TrainsTurnOnEveryCornerShapeBothWays()
	{
		GameRun game = new GameRun().Level("t-loops").Do("click playbutton");
		HashSet<string> clockwise = new HashSet<string>(), anticlockwise = new HashSet<string>();
		// Forty-four steps of three frames each give 132 frames in all, enough for each train to
		// visit every track cell of its loop.
		for (int frame = 0; frame < 130; frame += 3) {
			string[] rows = game.Do("wait 3").Grid();
			for (int r = 0; r < 3; r++) {
				for (int x = 0; x < 9; x++) {
					// Columns 0 to 3 belong to the clockwise loop and columns 4 to 8 to the
					// anticlockwise one, so each set gathers the distinct cells its train has
					// occupied.
					if (rows[r][x] == 'T') (x < 4 ? clockwise : anticlockwise).Add(x + "," + r);
				}
			}
		}
		Assert.Equal(10, clockwise.Count);
		Assert.Equal(10, anticlockwise.Count);
		// Exactly two trains must still be on the grid at the end.
		Assert.Equal(2, game.Grid().Sum(row => row.Count(c => c == 'T')));
	}

	[Fact]
	public void TrackBecomesACrossroadOnlyWithBothAxesJoinedAndCornersShowTheirJoins()
	{
		GameRun game = new GameRun().Level("t-crossing");
		Assert.Equal(new string[] { ".|..|.d", "-+-.-..", ".|..|..", "....-L." }, game.Grid());
		Track corner = Engine.Objects().Select(o => o.GetComponent<Track>()).First(t => t != null && t.gridPos == new Vector2(5, 0));
		// The corner's sprite id is its direction value offset by 9.
		Assert.Equal((int)TrackDirection.NORTHEAST + 9, corner.GetComponent<tk2dSprite>().spriteId);
	}

	[Fact]
	public void TheTrackToolTurnsAPieceTowardsTheTrackAboveIt()
	{
		GameRun game = new GameRun().Level("t-join").Do("drag 3 0 4 0");
		Assert.Equal(new string[] { ".....d", "...7..", "...L-." }, game.Grid());
	}

	static List<PieceType>[,] Cells()
	{
		List<PieceType>[,] cells = new List<PieceType>[3, 3];
		for (int x = 0; x < 3; x++) for (int y = 0; y < 3; y++) cells[x, y] = new List<PieceType>();
		return cells;
	}

	[Fact]
	public void DistributionRulesChangeCellsAroundTheirSource()
	{
		new GameRun();
		DistributionRule treasure = new DistributionRule("dists/treasure");
		Assert.Equal("track", treasure.itemName);

		// Removal takes only what is there; changes off the grid are skipped.
		List<PieceType>[,] cells = Cells();
		cells[2, 0].AddRange(new PieceType[] { PieceType.ROCK_TYPE, PieceType.ROCK_TYPE });
		// With two rocks at the source (2,0), the rule leaves one rock and adds money there.
		treasure.applyDistributionRule(3, 3, cells, new Vector2(2, 0));
		Assert.Equal(new PieceType[] { PieceType.ROCK_TYPE, PieceType.MONEY_TYPE }, cells[2, 0]);
		treasure.applyDistributionRule(3, 3, cells, new Vector2(0, 1));
		Assert.Equal(new PieceType[] { PieceType.MONEY_TYPE }, cells[0, 1]);
		Assert.Equal(new PieceType[] { PieceType.MONEY_TYPE }, cells[1, 0]);
		// The four pieces are two at (2,0), one at (0,1) and one at (1,0).
		Assert.Equal(4, cells.Cast<List<PieceType>>().Sum(c => c.Count));

		// The counting form adds the signed quantities, below zero too.
		Dictionary<PieceType, int>[,] counts = new Dictionary<PieceType, int>[3, 3];
		for (int x = 0; x < 3; x++) for (int y = 0; y < 3; y++) counts[x, y] = new Dictionary<PieceType, int>();
		treasure.applyDistributionRule(3, 3, counts, new Vector2(0, 1));
		// The counting form records -1 rock at (1,0) even though that cell held no rock.
		Assert.Equal(-1, counts[1, 0][PieceType.ROCK_TYPE]);
		Assert.Equal(1, counts[1, 0][PieceType.MONEY_TYPE]);
	}

	static DistributionRule Parse(string xml)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		return DistributionRule.parseDistributionRule(doc.DocumentElement);
	}

	[Fact]
	public void AndRulesApplyEveryRuleAndOrRulesOne()
	{
		new GameRun();
		// An element that is not a rule kind parses to null.
		Assert.Null(Parse("<rock/>"));
		List<PieceType>[,] cells = Cells();
		// The unknown child is skipped, and both named rules add their pieces to the source cell
		// in order.
		Parse("<andDistRule><distRule name='treasure'/> <unknown/><distRule name='tied'/></andDistRule>").applyDistributionRule(3, 3, cells, new Vector2(0, 1));
		Assert.Equal(new PieceType[] { PieceType.MONEY_TYPE, PieceType.TIED_DAMSEL_TYPE }, cells[0, 1]);

		// Repeating ten times checks that every run of the or-rule adds exactly one piece.
		for (int i = 0; i < 10; i++) {
			cells = Cells();
			Parse("<orDistRule><distRule name='treasure'/><distRule name='tied'/></orDistRule>").applyDistributionRule(3, 3, cells, new Vector2(0, 1));
			Assert.Single(cells[0, 1]);
		}
	}

	[Fact]
	public void EndlessMenusOfferTheThreeCarriagesAsOneItem()
	{
		GameRun game = new GameRun(() => PlayState._procLevelList = new string[][] { new string[] { "t-proccarriage" } },
			GameRun.Completed(20));
		Assert.Contains("items: *track $50 emptycarriage $50 dynamite $200", game.Do("click endlessbutton\nwait 1").Show());
	}

	[Fact]
	public void SavedProgressSkipsWhatDoesNotParse()
	{
		// The entries "x" and "y" do not parse and are dropped.
		GameRun game = new GameRun("completedLevels=1,x,3", "unpostedScores=5,y,9");
		Assert.Equal(new int[] { 1, 3 }, RagSaveData.getCompletedLevels().OrderBy(i => i));
		RagSaveData.unlockLevels(2);
		// Unlocking 2 adds level 0, while level 1 is kept once.
		Assert.Equal(new int[] { 0, 1, 3 }, RagSaveData.getCompletedLevels().OrderBy(i => i));
		RagSaveData.scorePosted(5);
		// Posting score 5 removes it and leaves only "9".
		Assert.Equal("9", game.Pref("unpostedScores"));
	}
}
