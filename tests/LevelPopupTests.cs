/*
 * Drives the game's player with command scripts on generated level packs and checks the popups
 * that follow a clear, a fail, a purchase or a pause. EasyLevels writes one level directory on
 * first use, shared by the class, with sets A and B of 40 identical three-bubble levels. Save
 * builds a new prefs save per case, and Run hands both, with the commands, to Player.PlayHere.
 * Assertions read the player's text output, saved prefs through Player.Pref, or the handlers and
 * wallet still live after the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PriveLio;
using UnityEngine;
using Xunit;

// The popups of a level: clear, continue, fail, more moves, item store, pause, review prompt.
// Most tests play a set of easy levels (three red bubbles, one colour, 12 moves), written as the editor
// writes them: one shot at the group pops it and clears the level, a shot at the right wall misses.
public class LevelPopupTests
{
	/// <summary>
	/// The wait of 12 gives the pop, the clear and the clear popup time to finish before the next
	/// command; a miss only needs 3.
	/// </summary>
	const string Pop = "press 267 900; release; wait 12";
	const string Miss = "press 550 900; release; wait 3";
	/// <summary>
	/// Twelve misses spend all 12 moves of an easy level, which is how the fail tests reach the
	/// continue popup.
	/// </summary>
	static readonly string Misses = string.Join("; ", Enumerable.Repeat(Miss, 12));

	/// <summary>
	/// Built once on first use and reused by every test; Player.NewSave only supplies a fresh
	/// folder, and Run passes it where the game's root would go.
	/// </summary>
	static readonly Lazy<string> EasyLevels = new Lazy<string>(() =>
	{
		string dir = Player.NewSave();
		// moveCount 12 matches Misses, color [0] makes every bubble and shooter red, and starScore
		// holds the 1, 2 and 3 star thresholds; cells 3, 4 and 5 of row 0 form the one group that
		// Pop hits.
		var level = "{\"bubbles\":[{\"x\":3,\"y\":0},{\"x\":4,\"y\":0},{\"x\":5,\"y\":0}],"
			+ "\"boardCondition\":{\"moveCount\":12,\"color\":[0],\"startColor\":[0],\"starScore\":[60,110,160]}}";
		// Both sets get the same levels, so a save can pick either through BMTool_UniqueIndex2 and
		// see the same board.
		foreach (var set in new[] { "A", "B" })
		{
			Directory.CreateDirectory(Path.Combine(dir, "Assets/Data/text", set));
			// Two episode files per set make 40 levels: index i of file p is level (p - 1) * 20 +
			// i + 1, so level 40 is the last one.
			for (int p = 1; p <= 2; p++)
				File.WriteAllText(Path.Combine(dir, "Assets/Data/text", set, "Episode" + p + "_package.txt"),
					"[" + string.Join(",", Enumerable.Range(0, 20).Select(i => level.Replace("{\"bubbles", "{\"num\":" + i + ",\"bubbles"))) + "]");
		}
		return dir;
	});

	// Opens level n from the map and closes up to two tutorials.
	static string Play(int n) => "click OnClick LevelScene/scroll/contentContainer/Level" + n + "; wait 1; click OnClickPlay; wait 3; click Close; wait 1; click Close; wait 1";

	/// <summary>
	/// The closing brace is left off so callers can append more userdata fields, as the review test
	/// does with isOpendReview.
	/// </summary>
	const string OffersSeen = "{\"isOpendSpecialOffer\":true,\"specialOfferImpressionTime\":\"2000/01/01\",\"isOpendHolidayPack\":true";

	// A save of data set `set` with the first `cleared` levels cleared and the next open; the daily reward,
	// lucky spin and offers already seen, so only the level's popups open.
	static string Save(string set, int cleared, params (string key, object value)[] prefs)
	{
		// BMTool_UniqueIndex2 picks set A as 0 and B as 1; REWARD_TIME now and SPIN_REWARD_TIME
		// five hours ahead mean neither reward is due, and HOLLYDAY_YEAR this year plus OffersSeen
		// keeps the offers shut.
		var d = new Dictionary<string, object> { ["BMTool_UniqueIndex2"] = set == "A" ? 0 : 1, [set + ".Episode1"] = "{\"locked\":false}",
			["REWARD_TIME"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), ["SPIN_REWARD_TIME"] = DateTime.Now.AddHours(5).ToString("yyyy/MM/dd HH:mm:ss"),
			["HOLLYDAY_YEAR"] = DateTime.Today.Year, ["userdata"] = OffersSeen + "}" };
		// Runs to cleared inclusive: index i is level i + 1, cleared when i < cleared and left
		// open at i == cleared. For example, cleared 19 writes Episode1.0 to .18 as cleared and
		// Episode1.19 as open.
		for (int i = 0; i <= cleared; i++)
		{
			// The second episode is unlocked only when the loop reaches its first level, so saves
			// with fewer than 20 cleared leave it locked.
			if (i == 20) d[set + ".Episode2"] = "{\"locked\":false}";
			d[set + ".Episode" + (i / 20 + 1) + "." + (i % 20)] = "{\"locked\":false,\"isClear\":" + (i < cleared ? "true" : "false") + "}";
		}
		// Extra prefs are written last and override the defaults, for example a userdata that
		// already holds isOpendReview.
		foreach (var p in prefs) d[p.key] = p.value;
		return Player.NewSave(d);
	}


	/// <summary>
	/// Counts lines that contain part, not occurrences, so two hits on one line count once.
	/// </summary>
	static int Lines(string output, string part) => output.Split('\n').Count(l => l.Contains(part));

	// The player's own start in-process on the easy levels (or the game's own), then the commands; its objects stay for a look.
	static string Run(string save, string commands, bool gameLevels = false) =>
		Player.PlayHere(commands, save, gameLevels ? Player.Root : EasyLevels.Value);

	/// <summary>
	/// Takes the first live handler of type T left in the scene after a run; First throws if no
	/// such popup or scene is open.
	/// </summary>
	static T Handler<T>() => Scene.Handlers().OfType<T>().First();

	[Fact]
	public void ClearPopupShowsStarsScoreAndBestThenNextPlaysTheNextLevel()
	{
		// the game's level 1 on a first start: the shooters come red, then blue
		string save = Save("A", 0);
		// The game's level 1 needs two shots, one for each shooter colour; show runs while
		// Clear2Popup is open, so the popup's fields appear in the output.
		string output = Run(save, "wait 2; click Close; wait 1; press 267 900; release; wait 3; press 426 900; release; wait 10; show; click OnClickNext; wait 3", true);
		Assert.Contains("popups [Clear2Popup]", output);
		Assert.Contains("Clear2Popup/levelNumber \"Level 1\"", output);
		// The in-play score is read from the first scoreText line, between its first pair of
		// quotes, so the popup is checked against it rather than against a fixed number.
		string score = output.Split('\n').First(l => l.Contains("PlayScene/puzzleCtrl/scoreText")).Split('"')[1];
		Assert.Contains("Clear2Popup/score \"" + score + "\"", output);
		Assert.Contains("Clear2Popup/best ", output);
		Assert.Contains("[analytics] endStage clear 3", output);
		// One line per star shown, so three lines mean a three-star clear.
		Assert.Equal(3, Lines(output, "Clear2Popup/stars["));
		Assert.Contains("[analytics] startStage Level_2", output);
		Assert.Contains("clicked OnClickNext on Clear2Popup: scene PlayScene", output);
		// Next saved the second level, index 1, as unlocked.
		Assert.Contains("\"locked\":false", Player.Pref(save, "A.Episode1.1"));
	}

	[Fact]
	public void RewardBoxFillsEveryFourClearsThenEveryEightAndGives25CoinsWhenFull()
	{
		// Each case clears level cleared + 1. Level 3 leaves the box at 3 of 4 (75%), level 4
		// fills it and pays 25, and level 5 starts the next box of eight at 1 of 8 (12.5%).
		foreach (var (cleared, percent, coins) in new[] { (2, 75f, 0), (3, 0f, 25), (4, 12.5f, 0) })
		{
			string save = Save("A", cleared);
			string output = Run(save, Play(cleared + 1) + "; " + Pop + "; show");
			Assert.Equal(percent, Handler<Clear2PopupHandler>().progress.Percent);  // a full box is shown emptied
			Assert.Equal(coins, Wallet.GetItemCount("coin"));
			// The +25 text appears only on the clear that fills the box.
			Assert.Equal(coins > 0, output.Contains("Clear2Popup/rewardCoinText \"+25\""));
		}
		// a replay is no first clear: no box
		string replay = Save("A", 3);
		// Level 4 fills the box and pays 25; after Claim and Replay, the second clear of the same
		// level must pay nothing, so the wallet stays at 25 and the level stores isGainReward.
		Run(replay, Play(4) + "; " + Pop + "; click OnClickClaim; wait 4; click OnClickReplay; wait 4; " + Pop);
		Assert.Equal(25, Wallet.GetItemCount("coin"));
		Assert.Contains("\"isGainReward\":true", Player.Pref(replay, "A.Episode1.3"));
	}

	[Fact]
	public void ClearVideoButtonsGiveTheirExtraCoins()
	{
		// level 20 fills the box: the double reward adds 25; Next goes on to the next pack's first level, unlocked
		string save = Save("B", 19);
		// Set B uses ClearPopup where set A uses Clear2Popup. Level 20 is the 20th first clear,
		// and the box is full at clears 4, 12 and 20; the double reward turns the box's 25 into
		// +50.
		string output = Run(save, Play(20) + "; " + Pop + "; click OnClickDoubleReward; wait 4; show; click OnClickNext; wait 3");
		Assert.Contains("ClearPopup/rewardCoinText \"+50\"", output);
		Assert.Contains("ClearPopup/coinText \"50\"", output);
		Assert.Contains("[analytics] startStage Level_21", output);
		Assert.Contains("\"locked\":false", Player.Pref(save, "B.Episode2"));
		Assert.Equal(50, Wallet.GetItemCount("coin"));
		// level 13 cleared the first time: the reward button's video gives 25 and goes on
		output = Run(Save("A", 12), Play(13) + "; " + Pop + "; click OnClickReward; wait 4");
		Assert.Contains("[ads] video rvzone watched", output);
		Assert.Contains("[analytics] startStage Level_14", output);
		Assert.Equal(25, Wallet.GetItemCount("coin"));
	}

	[Fact]
	public void ClearReplayPlaysAgainAndNextAfterTheLastLevelOpensTheMap()
	{
		// Level 40 is the last easy level: Replay logs a second startStage Level_40, and Next
		// after the second clear has no level to open.
		string output = Run(Save("A", 39), Play(40) + "; " + Pop + "; click OnClickReplay; wait 3; " + Pop + "; click OnClickNext; wait 2");
		Assert.Equal(2, Lines(output, "startStage Level_40"));
		// Only the output after the Next click is searched, so earlier map listings don't count.
		Assert.Contains("scene LevelScene", output.Split("clicked OnClickNext")[1]);
	}

	[Fact]
	public void ContinueByVideoOnceThenForCoinsElseTheStore()
	{
		// 160 coins pay for one continue of 150 and leave 10, too few for a second one.
		string save = Save("A", 4, ("Wallet_coin", 160));
		// Twelve misses open ContinuePopup. The video adds 3 moves and three misses spend them. OK
		// pays coins for 5 moves and a beam shooter. Five more misses fail again, and OK with 10
		// coins opens the store. Closing the store brings FreeCoinsPopup. With the network off,
		// the video gives an alert.
		string output = Run(save, Play(5) + "; " + Misses + "; show ContinuePopup; click OnClickWatchAndPlay; wait 1; show PlayScene/remainCount; "
			+ string.Join("; ", Enumerable.Repeat(Miss, 3)) + "; show ContinuePopup; click OnClickOK; wait 2; show PlayScene/puzzleCtrl/shooterBoard; show PlayScene/remainCount; "
			+ string.Join("; ", Enumerable.Repeat(Miss, 5)) + "; click OnClickOK; click OnClickClose; click OnClickNo; "
			+ "net off; click OnClickWatchAndPlay; click OnClickOk; click OnClickNo");
		Assert.Equal(2, Lines(output, "  ContinuePopup/coinCount"));
		Assert.Equal(1, Lines(output, "  ContinuePopup/watchAndPlay"));   // the video on the first fail only
		Assert.Contains("PlayScene/remainCount \"3\"", output);
		Assert.Contains("PlayScene/remainCount \"5\"", output);
		Assert.Contains("shooter/sprite [icon_beam]", output);
		Assert.Contains("clicked OnClickOK on ContinuePopup: scene PlayScene, popups [ContinuePopup, StorePopup]", output);
		Assert.Contains("clicked OnClickClose on StorePopup: scene PlayScene, popups [ContinuePopup, FreeCoinsPopup]", output);
		Assert.Contains("clicked OnClickWatchAndPlay on ContinuePopup: scene PlayScene, popups [ContinuePopup, AlertPopup]", output);
		Assert.Contains("clicked OnClickNo on ContinuePopup: scene PlayScene, popups [Fail2Popup]", output);
		// 160 less one continue at 150.
		Assert.Equal("10", Player.Pref(save, "Wallet_coin"));
	}

	[Fact]
	public void FailPopupRetriesPlainOrWithABeamByVideoOrLeavesForTheMap()
	{
		string save = Save("A", 7);
		// Escape on ContinuePopup acts like No and opens Fail2Popup. Retry restarts with all 12
		// moves, and Retry2 restarts with a beam loaded. After the last fail, No and then Escape
		// on Fail2Popup leave for the map.
		string output = Run(save, Play(8) + "; " + Misses + "; key Escape; show Fail2Popup; click OnClickRetry; wait 3; show PlayScene/remainCount; "
			+ Misses + "; click OnClickNo; click OnClickRetry2; wait 3; show PlayScene/puzzleCtrl/shooterBoard; " + Misses + "; click OnClickNo; key Escape; wait 2");
		Assert.Contains("key Escape: scene PlayScene, popups [Fail2Popup]", output);
		Assert.Contains("Fail2Popup/btnRetry2", output);                   // level 8: the video retry is offered
		Assert.Contains("PlayScene/remainCount \"12\"", output);
		// Three starts: the first play and the two retries.
		Assert.Equal(3, Lines(output, "startStage Level_8"));
		Assert.Contains("shooterBoard/shooter/sprite [icon_beam]", output);
		Assert.Contains("scene LevelScene", output.Split("key Escape").Last());
		Assert.DoesNotContain("\"Wallet_beam\":-1", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));  // the video's beam is free
	}

	[Fact]
	public void DataSetBTakesTheFirstClearAndFailPopups()
	{
		// Set B fails into FailPopup instead of Fail2Popup and clears into ClearPopup, whose Close
		// returns to the map.
		string output = Run(Save("B", 4), Play(5) + "; " + Misses + "; click OnClickNo; click OnClickRetry; wait 3; " + Pop + "; click OnClickClose; wait 2");
		Assert.Contains("clicked OnClickNo on ContinuePopup: scene PlayScene, popups [FailPopup]", output);
		Assert.Contains("scene PlayScene, popups [ClearPopup]", output);
		Assert.Contains("clicked OnClickClose on ClearPopup", output);
		Assert.Contains("scene LevelScene", output.Split("OnClickClose on ClearPopup")[1]);
	}

	[Fact]
	public void MoreMovesShowAt10AndGive10For150CoinsElseTheStore()
	{
		string save = Save("A", 4, ("Wallet_coin", 160));
		// One miss leaves 11 and addMove stays hidden; the second leaves 10 and shows it. A buy
		// turns 10 moves into 20 and takes 150 of the 160 coins, so the second buy, with 10 coins,
		// opens the store.
		string output = Run(save, Play(5) + "; " + Miss + "; show PlayScene/addMove; " + Miss + "; show PlayScene/addMove; click OnClickAddMove; click OnClickItem; wait 1; "
			+ "show PlayScene/remainCount; click OnClickAddMove; click OnClickItem; click OnClickClose");
		Assert.Equal(1, Lines(output, "  PlayScene/addMove"));             // at 10 moves left, not at 11
		Assert.Contains("PlayScene/remainCount \"20\"", output);
		Assert.Contains("clicked OnClickItem on MoreBubblesPopup: scene PlayScene, popups [MoreBubblesPopup, StorePopup]", output);
		Assert.Contains("clicked OnClickClose on StorePopup: scene PlayScene, popups [MoreBubblesPopup, FreeCoinsPopup]", output);
		Assert.Equal(10, Wallet.GetItemCount("coin"));
	}

	[Fact]
	public void ItemStoreSellsThreeForItsPriceAndLoadsTheItemElseTheStore()
	{
		string save = Save("A", 19, ("Wallet_coin", 160));
		// Escape closes each ItemStorePopup before the next button. The beam at 200 is beyond 160
		// coins and opens the store; the fire at 150 is bought, leaving 10 coins, 3 fires and a
		// bomb on the shooter.
		string output = Run(save, Play(20) + "; click OnClickRainbow; show ItemStorePopup; key Escape; click OnClickLightning; show ItemStorePopup; key Escape; click OnClickBeam; show ItemStorePopup; click OnClickItem; "
			+ "click OnClickClose; key Escape; click OnClickFire; show ItemStorePopup; click OnClickItem; wait 1; show PlayScene/puzzleCtrl/shooterBoard");
		Assert.Contains("ItemStorePopup/price \"100\"", output);
		Assert.Contains("ItemStorePopup/itemName \"Lightning\"", output);
		Assert.Contains("clicked OnClickItem on ItemStorePopup: scene PlayScene, popups [ItemStorePopup, StorePopup]", output);  // the beam, 200
		Assert.Contains("clicked OnClickClose on StorePopup: scene PlayScene, popups [ItemStorePopup]", output);  // 160 coins: no free coins
		Assert.Contains("ItemStorePopup/itemName \"Bomb\"", output);
		Assert.Contains("shooter/sprite [booster_bomb]", output);
		Assert.Equal(10, Wallet.GetItemCount("coin"));
		Assert.Equal(3, Wallet.GetItemCount("fire"));
		Assert.Equal(new[] { "100", "150", "200", "150" }, output.Split('\n').Where(l => l.Contains("ItemStorePopup/price")).Select(l => l.Split('"')[1]));  // rainbow, lightning, beam, fire
	}

	[Fact]
	public void PauseRetriesLeavesOrPlaysOnAndTogglesTheSound()
	{
		string save = Save("A", 4);
		// Pause opens SettingPopup titled Pause, and both toggles turn sound off. One miss leaves
		// 11. Escape reopens the pause popup, Retry restarts the level with a second startStage,
		// and Escape then Back leaves for the map.
		string output = Run(save, Play(5) + "; click OnClickPause; click OnClickSettingBgm; click OnClickSettingSfx; show SettingPopup; click OnClickClose; " + Miss
			+ "; show PlayScene/remainCount; key Escape; click OnClickRetry; wait 3; show PlayScene/remainCount; key Escape; click OnClickBack; wait 2");
		Assert.Contains("SettingPopup/title \"Pause\"", output);
		Assert.Contains("SettingPopup/bgmIcon [icon_bgm_off]", output);
		Assert.Contains("SettingPopup/sfxIcon [icon_sfx_off]", output);
		Assert.Contains("PlayScene/remainCount \"11\"", output);
		Assert.Contains("key Escape: scene PlayScene, popups [SettingPopup]", output);
		Assert.Equal(2, Lines(output, "startStage Level_5"));
		Assert.Contains("scene LevelScene", output.Split("OnClickBack")[1]);
		// The BGM toggle is saved as 0 in BMSound_BGM.
		Assert.Equal("0", Player.Pref(save, "BMSound_BGM"));
	}

	[Fact]
	public void ReviewPromptAfterTheBoxOnLevels12And28UntilReviewed()
	{
		string save = Save("A", 11);
		// Level 12 is the 12th first clear, so the box fills; after Claim, HavingFunPopup opens
		// over Clear2Popup. Review leads to RatePopup, whose Ok opens the store page and saves
		// isOpendReview.
		string output = Run(save, Play(12) + "; " + Pop + "; click OnClickClaim; wait 4; click OnClickReview; click OnClickOk; show; click OnClickClose");
		Assert.Contains("popups [Clear2Popup, HavingFunPopup]", output);
		Assert.Contains("[billing] app store page opened", output);
		Assert.Contains("clicked OnClickOk on RatePopup: scene PlayScene, popups [Clear2Popup, HavingFunCompletePopup]", output);
		Assert.Contains("\"isOpendReview\":true", Player.Pref(save, "userdata"));
		// Level 28 also fills a box (clears 4, 12, 20, 28); the first Mail leads to FeedBackPopup
		// and the second opens the mail.
		output = Run(Save("A", 27), Play(28) + "; " + Pop + "; click OnClickClaim; wait 4; click OnClickMail; click OnClickMail");
		Assert.Contains("[share] feedback mail opened", output);
		Assert.Contains("clicked OnClickMail on FeedBackPopup: scene PlayScene, popups [Clear2Popup, HavingFunCompletePopup]", output);
		// A userdata that already holds isOpendReview stops the prompt after the same claim.
		output = Run(Save("A", 11, ("userdata", OffersSeen + ",\"isOpendReview\":true}")), Play(12) + "; " + Pop + "; click OnClickClaim; wait 4");
		Assert.Contains("clicked OnClickClaim on Clear2Popup", output);
		Assert.DoesNotContain("HavingFunPopup", output);
	}
}
