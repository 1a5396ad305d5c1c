/*
 * Checks level play in two ways: command scripts through Player.Play on the shipped levels, and
 * rule tests that write a board pack, play it in-process and then inspect PuzzleCtrl. Board writes
 * the pack and a save holding one fire, lightning and beam, runs the commands once the tutorial is
 * shut, and fails on any [assert] line. Shot wraps Board for one upward shot and compares Grid and
 * the moves left. Some rules then set PuzzleCtrl counters or step Input and Engine frames
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PriveLio;
using UnityEngine;
using Xunit;

// Playing a level. The jobs run the player on the shipped levels; the rules run the player's own
// start in-process on a one-level pack written for the rule, shooting red straight up into cell (5, 0).
public class PlayTests
{
	/// <summary>
	/// Moving upward before the release sets the aim; wait 4 lets the shot land and resolve.
	/// </summary>
	const string Up = "press 320 900; move 320 960; release; wait 4";

	/// <summary>
	/// Like Up, but at column x and with a shorter wait.
	/// </summary>
	static string Aim(int x) => $"press {x} 900; move {x} 960; release; wait 3";

	// A save on data set A with level 1 cleared (the map opens), offers seen, and the given prefs.
	static string Save(params (string key, object value)[] prefs)
	{
		// Writes only level 1's entry and no reward times; later levels are reached by tapping
		// them on the map.
		var d = new Dictionary<string, object> { ["BMTool_UniqueIndex2"] = 0, ["A.Episode1.0"] = "{\"locked\":false,\"isClear\":true}",
			["HOLLYDAY_YEAR"] = DateTime.Today.Year, ["userdata"] = "{\"isOpendSpecialOffer\":true,\"isOpendHolidayPack\":true}" };
		foreach (var p in prefs) d[p.key] = p.value;
		return Player.NewSave(d);
	}

	/// <summary>
	/// Opens level n from the map and presses Play; the trailing space lets more commands follow
	/// directly.
	/// </summary>
	static string Level(int n) => $"wait 2; click OnClick LevelScene/scroll/contentContainer/Level{n}; wait 1; click OnClickPlay; wait 4; ";


	[Fact]
	public void FirstStartPlaysLevelOneToItsClear()
	{
		string save = Player.NewSave();
		// A prefs file with only the data set index is a first start, which goes straight to level
		// 1.
		File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{\"BMTool_UniqueIndex2\":0}");
		string output = Player.Play("wait 2; click Close; wait 1; press 267 900; move 267 960; show PlayScene/puzzleCtrl; release; wait 3; show; "
			+ "press 426 900; move 426 960; release; wait 8; show; show PlayScene/addMove", save);
		Assert.Contains("started: scene PlayScene, popups [ReadyRibbonPopup]", output);
		Assert.Contains("STATE CHANGED : PENDING => PLAY", output);
		Assert.Contains("directions[0] [obj_guideline_red]", output);
		Assert.Contains("PlayScene/puzzleCtrl/scoreText \"40\"", output);
		Assert.Contains("PlayScene/remainCount \"9\"", output);
		Assert.Contains("popups [Clear2Popup]", output);
		Assert.DoesNotContain("PlayScene/addMove @", output.Substring(output.LastIndexOf("Clear2Popup"))); // hidden at the clear's start
		// A first clear with no reward taken is stored with 3 stars and isGainReward false.
		Assert.Contains("\"isClear\":true,\"isGainReward\":false,\"starCount\":3", Player.Pref(save, "A.Episode1.0"));
		Assert.Contains("\"locked\":false", Player.Pref(save, "A.Episode1.1"));
	}

	[Fact]
	public void RunningOutOfMovesOnLevelTwoOpensContinuePopup()
	{
		// Fifteen upward shots are more than level 2's moves, so the count reaches 0 and
		// ContinuePopup opens.
		string output = Player.Play(Level(2) + string.Join("; ", Enumerable.Repeat(Aim(320), 15)) + "; show PlayScene/remainCount", Save());
		Assert.Contains("Game Over !!!", output);
		Assert.Contains("popups [ContinuePopup]", output);
		Assert.Contains("PlayScene/remainCount \"0\"", output);
	}

	[Fact]
	public void BallChangeSwapsCurrentAndNextBubble()
	{
		// The current shooter sits at 320,339: blue before the swap, red after it.
		string output = Player.Play(Level(2) + "show PlayScene/puzzleCtrl/shooterBoard; click OnClickBallChange; wait 1; show PlayScene/puzzleCtrl/shooterBoard", Save());
		int swap = output.IndexOf("clicked OnClickBallChange");
		Assert.Contains("shooter/sprite [bbl_blue] @320,339", output.Substring(0, swap));
		Assert.Contains("shooter/sprite [bbl_red] @320,339", output.Substring(swap));
	}

	[Fact]
	public void ItemsComeFromTheWalletGoBackOnCancelAndAreBoughtWhenNoneAreLeft()
	{
		// One fire in the wallet: loading it shows the bomb and its guide area, cancel returns it,
		// the shot uses it, and a third press with none left opens ItemStorePopup.
		string save = Save(("Wallet_fire", 1));
		string output = Player.Play(Level(2) + "click OnClickFire; wait 1; show PlayScene/puzzleCtrl/shooterBoard; click OnClickItemCancel; wait 1; "
			+ "click OnClickFire; wait 1; press 300 900; move 320 960; show PlayScene/puzzleCtrl/grid; release; wait 3; click OnClickFire; wait 1", save);
		Assert.Contains("shooter/sprite [booster_bomb]", output);
		Assert.Contains("GuideArea/guideArea", output);
		Assert.Equal(1, output.Split('\n').Count(l => l.Contains("Use_Item Fire")));
		Assert.Equal("0", Player.Pref(save, "Wallet_fire"));
		Assert.Contains("clicked OnClickFire on PlayScene: scene PlayScene, popups [ItemStorePopup]", output);
	}

	[Fact]
	public void Levels12And19GiveTheirItemFree()
	{
		string save = Save();
		// Each of levels 12 and 19 gives its item through two tutorials; the shot uses a free one,
		// so the wallet keeps both.
		string rainbow = Player.Play(Level(12) + "click Close; wait 1; click Close; wait 1; " + Up, save);
		Assert.Contains("Use_Item Rainbow Level_12", rainbow);
		Assert.Equal("2", Player.Pref(save, "Wallet_rainbow")); // the tutorial's two, none used
		save = Save();
		string lightning = Player.Play(Level(19) + "click Close; wait 1; click Close; wait 1; " + Up + "; click OnClickLightning; wait 1; show PlayScene/puzzleCtrl/shooterBoard", save);
		Assert.Contains("Use_Item Lightning Level_19", lightning);
		Assert.Contains("shooter/sprite [icon_lightning]", lightning.Substring(lightning.LastIndexOf("clicked OnClickLightning")));
		Assert.Equal("2", Player.Pref(save, "Wallet_lightning"));
	}

	[Fact]
	public void TutorialsShowOnTheirLevelsAndCloseBackToPlay()
	{
		// For level 7, Pause and Back return to the map in place of Level(7)'s opening wait.
		string output = Player.Play(Level(3) + "show; click Close; wait 1; " + Level(7).Replace("wait 2; ", "click OnClickPause; wait 1; click OnClickBack; wait 2; ") + "show; click Close; wait 1", Save());
		Assert.Contains("[sound] bubble_switch", output); // the switch tutorial swaps on close
		Assert.Contains("TutorialPopup/fullMessage \"Metal Bubbles can't be popped.\\nTry to drop it!\"", output);
		Assert.Contains("clicked Close on TutorialPopup: scene PlayScene, popups []", output);
	}

	// ---- rules, in-process on a level written for the rule ----

	static PuzzleCtrl PC => Scene.Handlers().OfType<PlaySceneHandler>().First().puzzleCtrl;

	/// <summary>
	/// Lists the remaining bubbles as x,y:type:colour, sorted by row then column, so a whole board
	/// compares as one string.
	/// </summary>
	static string Grid() => string.Join(" ", PC.grid.GetRemainBubbles().Select(b => b.bubbleInfo)
		.OrderBy(b => b.y).ThenBy(b => b.x).Select(b => $"{b.x},{b.y}:{b.t}:{b.c}"));

	// Plays level 1 of a pack of this board (x, y, t, c; a red anchor at 0,0 keeps it from clearing), shooters from
	// `start`, then the commands after its tutorial is closed.
	static string Board(string commands, int moves, int[] colors, int[] start, params int[][] bubbles)
	{
		// dir is only a fresh folder for the level data, passed to PlayHere as the root; save
		// holds the prefs.
		string dir = Player.NewSave(), save = Player.NewSave();
		Directory.CreateDirectory(Path.Combine(dir, "Assets/Data/text/A"));
		// All 20 levels get this board, so level 1 is played whatever the popups load next.
		var levels = Enumerable.Range(0, 20).Select(n => new { num = n, bubbles = bubbles.Select(b => new { x = b[0], y = b[1], t = b[2], c = b[3] }),
			boardCondition = new { moveCount = moves, color = colors, startColor = start, starScore = new[] { 60, 110, 160 } } });
		File.WriteAllText(Path.Combine(dir, "Assets/Data/text/A/Episode1_package.txt"), JsonSerializer.Serialize(levels)); // 20, as the popups expect
		// Data set A, with one each of fire, lightning and beam in the wallet.
		File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{\"BMTool_UniqueIndex2\":0,\"Wallet_fire\":1,\"Wallet_lightning\":1,\"Wallet_beam\":1}");
		string output = Player.PlayHere("wait 2; click Close; wait 1; " + commands, save, dir);
		Assert.DoesNotContain("[assert]", output);
		return output;
	}

	/// <summary>
	/// A red normal bubble at 0,0 (type 0, colour 0), kept away from every match so the board never
	/// empties.
	/// </summary>
	static readonly int[] Anchor = { 0, 0, 0, 0 };

	/// <summary>
	/// Ten moves and level colour 1, but a red first shooter; after one shot the board and the
	/// moves left are compared, for example 9 when the shot just parks.
	/// </summary>
	static void Shot(string expectedGrid, int expectedMoves, params int[][] bubbles)
	{
		Board(Up, 10, new[] { 1 }, new[] { 0 }, bubbles.Append(Anchor).ToArray());
		Assert.Equal(expectedGrid, Grid());
		Assert.Equal(expectedMoves, PC.RemainCount);
	}

	[Fact]
	public void ThreeJoinedOfAColourPopAndTwoColourBubblesMatchEitherColour()
	{
		// a random duo (t 11) of colours 0 and 1 becomes the two-colour 10 and matches red
		Board(Up, 10, new[] { 0, 1 }, new[] { 0 }, new[] { 4, 0, 0, 0 }, new[] { 6, 0, 11, 99 }, new[] { 8, 0, 0, 0 }, Anchor);
		// Red at 4, the duo at 6 and the red shot at 5 pop together; 8,0 doesn't touch them and
		// stays.
		Assert.Equal("0,0:0:0 8,0:0:0", Grid());
		// two joined do not pop: the shot parks
		Shot("0,0:0:0 4,0:0:0 5,0:0:0", 9, new[] { 4, 0, 0, 0 });
	}

	[Fact]
	public void BubblesNoLongerJoinedToTheTopDrop()
	{
		// In the first board, 6,1 stays hanging from 7,0 after 4, 5 and 6 in row 0 pop. In the
		// second, 6,1 and 6,2 hang only from 6,0 and drop with it.
		Shot("0,0:0:0 7,0:0:2 6,1:0:2", 9, new[] { 4, 0, 0, 0 }, new[] { 6, 0, 0, 0 }, new[] { 6, 1, 0, 2 }, new[] { 7, 0, 0, 2 });
		Shot("0,0:0:0", 9, new[] { 4, 0, 0, 0 }, new[] { 6, 0, 0, 0 }, new[] { 6, 1, 0, 2 }, new[] { 6, 2, 0, 2 });
	}

	[Theory]
	[InlineData("metal stays", "0,0:0:0 3,0:1:0", 9, 3, 0, 1, 0)]
	[InlineData("ice next to a match thaws to the match's colour", "0,0:0:0 7,0:0:0", 9, 7, 0, 2, 2)]
	[InlineData("chain in a match unchains", "0,0:0:0 7,0:0:0", 9, 7, 0, 13, 0)]
	[InlineData("plus in a match gives 2 moves", "0,0:0:0", 11, 7, 0, 60, 0)]
	[InlineData("minus in a match takes 2 moves", "0,0:0:0", 7, 7, 0, 61, 0)]
	public void SpecialBubblesBesideAColourMatch(string rule, string grid, int moves, int x, int y, int t, int c)
	{
		// rule only names the case; asserting on it keeps the parameter used.
		Assert.NotNull(rule);
		// Red at 4 and 6 and the shot at 5 make the match, and the special bubble sits beside it
		// at x,y; plus and minus move the usual 9 to 11 and 7.
		Shot(grid, moves, new[] { 4, 0, 0, 0 }, new[] { 6, 0, 0, 0 }, new[] { x, y, t, c });
	}

	[Theory]
	[InlineData("a black hole swallows an unmatched shot", "0,0:0:0 4,0:3:0", 4, 0, 3, 0)]
	[InlineData("an on switch black hole swallows it and turns off", "0,0:0:0 4,0:31:0", 4, 0, 30, 0)]
	[InlineData("an off switch black hole lets it park and turns on", "0,0:0:0 4,0:30:0 5,0:0:0", 4, 0, 31, 0)]
	[InlineData("wood is hit once and swallows the shot", "0,0:0:0 4,0:10:1", 4, 0, 10, 2)]
	[InlineData("wood with no hits left breaks", "0,0:0:0", 4, 0, 10, 0)]
	[InlineData("a cloud touched pops", "0,0:0:0 5,0:0:0", 4, 0, 9, 0)]
	[InlineData("a morph bubble takes a level colour each move", "0,0:0:0 5,0:0:0 9,0:4:1", 9, 0, 4, 3)]
	[InlineData("ghosts turn off", "0,0:0:0 5,0:0:0 9,0:21:2", 9, 0, 20, 2)]
	[InlineData("and on", "0,0:0:0 5,0:0:0 9,0:20:2", 9, 0, 21, 2)]
	public void SpecialBubblesOnAnUnmatchedShot(string rule, string grid, int x, int y, int t, int c)
	{
		Assert.NotNull(rule);
		// No red pair is on the board, so the shot at 5 matches nothing and spends one move,
		// leaving 9.
		Shot(grid, 9, new[] { x, y, t, c });
	}

	[Fact]
	public void PaintInAMatchRecoloursItsNormalNeighbours()
	{
		// The paint bubble (62) pops with red 4 and the shot, and its neighbour 7,0 goes from
		// colour 2 to colour 0.
		Board(Up, 10, new[] { 1, 2 }, new[] { 0 }, new[] { 4, 0, 0, 0 }, new[] { 6, 0, 62, 0 }, new[] { 7, 0, 0, 2 }, Anchor);
		Assert.Equal("0,0:0:0 7,0:0:0", Grid()); // the colours left: red and this blue, less its own
	}

	[Theory]
	[InlineData("Lightning", "its landing row (row 2)", "0,0:0:1 1,0:0:2 2,0:0:1 3,0:0:2 4,0:0:1 5,0:0:2 6,0:0:1 7,0:0:2 8,0:0:1 9,0:0:2 10,0:0:1 0,1:0:1 1,1:0:2 2,1:0:1 3,1:0:2 4,1:0:1 5,1:0:2 6,1:0:1 7,1:0:2 8,1:0:1 9,1:0:2")]
	[InlineData("Fire", "radius 2 around (5, 2)", "0,0:0:1 1,0:0:2 2,0:0:1 3,0:0:2 7,0:0:2 8,0:0:1 9,0:0:2 10,0:0:1 0,1:0:1 1,1:0:2 2,1:0:1 7,1:0:2 8,1:0:1 9,1:0:2 0,2:0:1")]
	[InlineData("Beam", "the line of the shot", "0,0:0:1 1,0:0:2 2,0:0:1 3,0:0:2 7,0:0:2 8,0:0:1 9,0:0:2 10,0:0:1 0,1:0:1 1,1:0:2 2,1:0:1 3,1:0:2 6,1:0:1 7,1:0:2 8,1:0:1 9,1:0:2 0,2:0:1")]
	public void ItemsFromTheWalletClearTheirArea(string item, string area, string grid)
	{
		Assert.NotNull(area);
		// Row 0 holds 11 bubbles and row 1 ten, alternating colours 1 and 2, plus one at 0,2; none
		// is red, so only the item clears anything.
		var board = Enumerable.Range(0, 11).Select(x => new[] { x, 0, 0, x % 2 + 1 })
			.Concat(Enumerable.Range(0, 10).Select(x => new[] { x, 1, 0, x % 2 + 1 })).Append(new[] { 0, 2, 0, 1 }).ToArray();
		// The set command unlocks the item first; the shot uses the wallet's one, leaving 0.
		Board($"set PlayScene/puzzleCtrl isUnlock{item} true; click OnClick{item}; wait 1; " + Up, 10, new[] { 1, 2 }, new[] { 0 }, board);
		Assert.Equal(grid, Grid());
		Assert.Equal(0, Wallet.GetItemCount(item.ToLower()));
	}

	static void Shoot(float x = 320)
	{
		// One frame pressed, one after the release, then 4 of running so the shot can land.
		Input.Press(x, 900, 0); Engine.Frame(); Input.Release(); Engine.Frame(); Engine.Run(4);
	}

	[Fact]
	public void AReleaseOffThePlayAreaHidesTheAimAndShootsNothing()
	{
		// Releasing at y 100 is off the play area: the aim line appears only in the first show,
		// nothing is shot, and 10 moves stay.
		string output = Board("press 320 900; move 320 960; show PlayScene/puzzleCtrl; move 320 100; release; wait 3; show PlayScene/puzzleCtrl", 10, new[] { 0 }, new[] { 0 }, new[] { 4, 0, 0, 0 }, new[] { 6, 0, 0, 0 }, Anchor);
		Assert.Equal(1, output.Split('\n').Count(l => l.Contains("directions[0]")));
		Assert.Equal(10, PC.RemainCount);
		Assert.Equal("0,0:0:0 4,0:0:0 6,0:0:0", Grid());
	}

	[Fact]
	public void ScoreCountsPopsDropsAndTheirCombos()
	{
		// 3 pops of 10, 2 drops of 20, and the drop combo of the first dropping shot (x1)
		Board(Up, 10, new[] { 0 }, new[] { 0 }, new[] { 4, 0, 0, 0 }, new[] { 6, 0, 0, 0 }, new[] { 6, 1, 0, 2 }, new[] { 6, 2, 0, 2 }, Anchor);
		// 30 for pops + 40 for drops + 40 for the drop combo = 110.
		Assert.Equal(30 + 40 + 40, PC.scoreInfo.score);
		// the second popping shot in a row adds its pop score again (x1), the third twice (x2)
		PC.scoreInfo.popScore = 30;
		PC.SetPopCombo(); Engine.Run(1);
		PC.SetPopCombo(); Engine.Run(1);
		Assert.Equal(110 + 30 + 60, PC.scoreInfo.score);
		Assert.Equal("200", PC.scoreText.text);
	}

	[Fact]
	public void StarsFollowTheLevelsThresholds()
	{
		Board("wait 1", 10, new[] { 0 }, new[] { 0 }, Anchor);
		var score = new ScoreInfo();
		// Thresholds 60, 110 and 160 come from Board: 59 earns none, each threshold itself earns
		// its star, and scores past 160 stay at 3.
		foreach (var (points, stars) in new[] { (59, 0), (60, 1), (109, 1), (110, 2), (160, 3), (999, 3) })
		{
			score.score = points;
			PC.scoreProgress.SetProgress(score);
			Assert.Equal(stars, score.star);
		}
	}

	[Fact]
	public void AClearOnTheLastMoveIsAClearNotAFail()
	{
		// One move and no anchor: the one shot empties the board on the last move.
		string output = Board(Up + "; wait 8", 1, new[] { 0 }, new[] { 0 }, new[] { 4, 0, 0, 0 }, new[] { 6, 0, 0, 0 });
		Assert.Contains("popups [Clear2Popup]", output);
		Assert.DoesNotContain("ContinuePopup", output);
		Assert.Contains("\"isClear\":true", PlayerPrefs.GetString("A.Episode1.0"));
	}

	[Fact]
	public void ChargedBoostersComeAfter20DropsAnd7PoppingShotsInARow()
	{
		Board("wait 1", 10, new[] { 0 }, new[] { 0, 0 }, new[] { 4, 0, 0, 0 }, new[] { 6, 0, 0, 0 }, new[] { 6, 1, 0, 2 }, new[] { 6, 2, 0, 2 }, Anchor, new[] { 10, 0, 0, 0 });
		PC.isUnlockFire = PC.isUnlockBeam = true;
		PC.scoreInfo.dropCount = 18;      // 2 drops to go
		PC.scoreInfo.boosterPopCombo = 5; // the 7th popping shot
		// This shot pops three and drops two, reaching 20 drops and the 7th popping shot, which
		// charges both boosters.
		Shoot();
		Assert.True(PC.hasFireBubble);
		Assert.True(PC.hasBeamBubble);
		var play = Scene.Handlers().OfType<PlaySceneHandler>().First();
		Engine.Message(play, "OnClickBeam"); Engine.Run(1);
		Assert.Equal((int)BubbleType.Beam, PC.CurrentItemType());
		Shoot(330);
		Engine.Message(play, "OnClickFire"); Engine.Run(1);
		Assert.Equal((int)BubbleType.Fire, PC.CurrentItemType());
		Shoot(300);
		Assert.False(PC.hasFireBubble || PC.hasBeamBubble);
		// 1 * 1: both wallet counts are still 1.
		Assert.Equal(1, Wallet.GetItemCount("fire") * Wallet.GetItemCount("beam")); // none taken from the wallet
	}

	[Fact]
	public void TheTenMovesWarningHidesWhenItsClipEnds()
	{
		Board("press 320 900; move 320 960; release", 11, new[] { 0 }, new[] { 0 }, Anchor);
		var warning = Scene.Handlers().OfType<PlaySceneHandler>().First().moveLeftAnimator;
		// Shortens the warning clip so its end can be timed.
		warning.length = 0.5f;
		while (PC.RemainCount > 10) Engine.Frame();
		// At 0.4 of the 0.5 clip the warning still shows; by 0.6 the clip has ended and hidden it.
		Engine.Run(0.4f);
		Assert.True(warning.gameObject.activeSelf);
		Engine.Run(0.2f);
		Assert.False(warning.gameObject.activeSelf);
	}
}
