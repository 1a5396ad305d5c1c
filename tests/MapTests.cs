/*
 * Starts the player on saves where at least level 1 is cleared, so it opens on the map, and checks
 * the map, its overlay and the popups that open there: ready, daily reward, lucky spin, store,
 * offers, settings, alarms and exit. Save writes set A progress plus extra prefs. Most tests run a
 * command script through Player.Play and read its output and saved prefs, while Start and the
 * data-set test drive the engine in-process. Time-dependent prefs come from the clock, either when
 * the class loads or inside the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

// The level map and its overlay and popups: a save with level 1 cleared starts on the map.
public class MapTests
{
	/// <summary>
	/// Path prefix of the level icons: level n is Map + "Level" + n.
	/// </summary>
	const string Map = "LevelScene/scroll/contentContainer/";
	/// <summary>
	/// Read once when the class loads, in the format the saved times use.
	/// </summary>
	static readonly string Now = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
	/// <summary>
	/// True from 5 to 26 December, the days the holiday pack's overlay timer is expected to be
	/// non-empty.
	/// </summary>
	static readonly bool Holidays = DateTime.Today.Month == 12 && DateTime.Today.Day >= 5 && DateTime.Today.Day <= 26;
	// the special offer seen and over, the holiday pack seen this year: no offer opens by itself
	static readonly (string, object)[] OffersSeen = { ("HOLLYDAY_YEAR", DateTime.Today.Year),
		("userdata", "{\"isOpendSpecialOffer\":true,\"specialOfferImpressionTime\":\"2000/01/01\",\"isOpendHolidayPack\":true}") };

	// A save of set A with the first `cleared` levels cleared (level 1 with 2 stars, the others 3) and the next open.
	static string Save(int cleared, params (string key, object value)[] prefs)
	{
		// No reward time, spin time or offer keys are written, so tests add them through prefs
		// either to keep those popups shut or to let them open.
		var d = new Dictionary<string, object> { ["BMTool_UniqueIndex2"] = 0, ["A.Episode1"] = "{\"locked\":false}" };
		// Writes cleared + 1 entries; level 1 gets 2 stars and the others 3, so Save(1) totals 2
		// stars, which the overlay shows.
		for (int i = 0; i <= cleared; i++)
			d["A.Episode1." + i] = i < cleared ? "{\"locked\":false,\"isClear\":true,\"starCount\":" + (i == 0 ? 2 : 3) + "}" : "{\"locked\":false}";
		foreach (var p in prefs) d[p.key] = p.value;
		return Player.NewSave(d);
	}


	// The player's own start in-process; its objects stay for a look.
	static void Start(string save)
	{
		// Runs from the game root with the save as SaveDir; an empty reader starts the game with
		// no commands.
		Directory.SetCurrentDirectory(Player.Root);
		Engine.SaveDir = save;
		Program.Run(new StringReader(""));
		// Any engine error during the start fails the test before the scene is used.
		Assert.Empty(Engine.Errors);
	}

	static T Handler<T>() => Scene.Handlers().OfType<T>().First();

	// Whether the level's icon is on the screen's height in this `show`'s listing.
	static bool InView(string show, string level)
	{
		// Takes the y of the level's number label from its "@x,y" position; if the level isn't
		// listed, the group is empty and int.Parse throws.
		var m = System.Text.RegularExpressions.Regex.Match(show, "/" + level + "/number \"\\d+\" @-?\\d+,(-?\\d+)");
		int y = int.Parse(m.Groups[1].Value);
		// A label counts as in view when its y lies between 0 and Screen.height, inclusive.
		return y >= 0 && y <= Screen.height;
	}

	[Fact]
	public void MapShowsTheLevelsAndOverlayWithTheCurrentLevelInViewAndScrolls()
	{
		// Three listings: at start, after picking level 36 and escaping back to the map, and after
		// setting the scroll value to 0.1.
		string output = Player.Play("show; click OnClick " + Map + "Level36; key Escape; scene LevelScene; show; wait 1; set LevelScene/scroll Value 0.1; show", Save(1));
		// Splits at each listing's header line and drops the text before the first one, so
		// shows[0] to shows[2] are the three listings.
		var shows = output.Split("\nscene LevelScene, popups [").Skip(1).ToArray();
		Assert.Contains(Map + "Level1/number \"1\"", shows[0]);
		Assert.Contains(Map + "Level1/star [star_2]", shows[0]);
		Assert.Contains(Map + "Level40/number \"40\"", shows[0]);
		// With one level cleared, level 2 is open and level 3 is locked.
		Assert.Contains(Map + "Level3/lockIcon", shows[0]);
		Assert.DoesNotContain(Map + "Level2/lockIcon", shows[0]);
		Assert.Contains("SettingOverlay/coincount \"0\"", shows[0]);
		Assert.Contains("SettingOverlay/starcount \"2\"", shows[0]);
		// The current level, 2, is scrolled into view at start.
		Assert.True(InView(shows[0], "Level2"));
		// level 36 (the second pack) picked: back on the map it is in view; scrolling down brings the first pack
		Assert.True(InView(shows[1], "Level36"));
		Assert.True(InView(shows[2], "Level7"));
		Assert.False(InView(shows[2], "Level36"));
	}

	[Fact]
	public void PickALevelShowsItsReadyPopupAndPlaysIt()
	{
		string save = Save(1);
		// Level 1's ReadyPopup is listed and closed with Escape; tapping locked level 3 also opens
		// a ReadyPopup, closed with Close; level 2 is then played.
		string output = Player.Play("click OnClick " + Map + "Level1; show ReadyPopup; key Escape; click OnClick " + Map + "Level3; wait 1;"
			+ " click OnClickClose; click OnClick " + Map + "Level2; wait 1; click OnClickPlay; wait 1", save);
		Assert.Contains("ReadyPopup/levelNumber \"Level 1\"", output);
		// This level 1 is the shipped one, with 10 moves; it has 2 stars, so stars[1] is listed
		// and stars[2] isn't.
		Assert.Contains("ReadyPopup/mission \"Pop all bubbles\\nin 10 moves!\"", output);
		Assert.Contains("ReadyPopup/stars[1]", output);
		Assert.DoesNotContain("ReadyPopup/stars[2]", output);
		Assert.Contains("key Escape: scene LevelScene, popups []", output);
		Assert.Contains("clicked OnClickClose on ReadyPopup: scene LevelScene, popups []", output);
		Assert.Contains("scene PlayScene", output);
		Assert.Contains("\"locked\":false", Player.Pref(save, "A.Episode1.2"));  // the tapped locked level opened
	}

	[Fact]
	public void DailyRewardIsGivenOnceADay()
	{
		string save = Save(5);
		// Save(5) holds no REWARD_TIME, so DailyPopup opens at start and the claim gives 20 coins;
		// the second start on the same save finds the saved claim time and opens nothing.
		string output = Player.Play("click OnClickClaim; wait 3; show", save);
		Assert.Contains("started: scene LevelScene, popups [DailyPopup]", output);
		Assert.Contains("SettingOverlay/coincount \"20\"", output);
		output = Player.Play("show", save);
		Assert.Contains("started: scene LevelScene, popups []", output);
		Assert.Contains("SettingOverlay/coincount \"20\"", output);
	}

	[Fact]
	public void DailyRewardTakesTheFirstUnclaimedDayUntilAllSevenAreClaimed()
	{
		// REWARD marks each of the seven days with 1 once claimed, and an old REWARD_TIME makes a
		// claim due; the first 0, day 3, is claimed and pays 40 coins and a beam.
		string save = Save(5, ("REWARD", "1,1,0,0,0,0,0"), ("REWARD_TIME", "2000/01/01 10:00:00"));
		Player.Play("click OnClickClaim; wait 3", save);
		Assert.Equal("1,1,1,0,0,0,0", Player.Pref(save, "REWARD"));
		Assert.Equal("40", Player.Pref(save, "Wallet_coin"));
		Assert.Equal("1", Player.Pref(save, "Wallet_beam"));
		// With all seven days marked, no DailyPopup opens.
		string output = Player.Play("", Save(5, ("REWARD", "1,1,1,1,1,1,1")));
		Assert.Contains("started: scene LevelScene, popups []", output);
	}

	[Fact]
	public void LuckySpinGivesItsRewardThenWaitsTwelveHoursAndAVideoCutsFour()
	{
		// REWARD_TIME now keeps the daily reward shut, and with no spin time the lucky spin opens
		// at start.
		string save = Save(19, OffersSeen.Append(("REWARD_TIME", Now)).ToArray());
		string output = Player.Play("click OnClickStop; wait 6; show LuckySpinPopup; click OnClickClaim; wait 4; show; click OnClickWatch; show", save);
		Assert.Contains("started: scene LevelScene, popups [LuckySpinPopup]", output);
		Assert.Contains("LuckySpinPopup/itemCount \"100\"", output);  // the first spin ever: slot 0
		Assert.Contains("SettingOverlay/coincount \"100\"", output);
		// After the claim the wait starts at twelve hours (11:59), and the video takes four off
		// (07:59).
		Assert.Contains("LuckySpinPopup/timerText \"11:59:", output);
		Assert.Contains("LuckySpinPopup/timerText \"07:59:", output);
		Assert.DoesNotContain("[assert]", output);
	}

	[Fact]
	public void LuckySpinDrawsASlotWhoseVideoMultipliesAndWaitsForItsTime()
	{
		var prefs = OffersSeen.Append(("REWARD_TIME", Now));
		// A spin time in the past makes the spin due, so it opens at start.
		string output = Player.Play("click OnClickStop; wait 6; show LuckySpinPopup; click OnClickClaim; wait 4; show",
			Save(19, prefs.Append(("SPIN_REWARD_TIME", "2000/01/01 00:00:00")).ToArray()));
		Assert.Contains("LuckySpinPopup/claimText \"x 2\"", output);  // seed 1 draws slot 2: 25 coins
		Assert.Contains("[ads] video rvzone watched", output);
		// The video on the claim doubles the slot's 25 coins to 50.
		Assert.Contains("SettingOverlay/coincount \"50\"", output);
		// before its time the popup shows the wait; the video brings three hours down to none
		string later = DateTime.Now.AddHours(3).ToString("yyyy/MM/dd HH:mm:ss");
		// A spin time three hours ahead keeps the popup shut at start; opened by its button it
		// shows 02:59, and after the video it offers the stop button.
		output = Player.Play("click OnClickLuckySpin; show LuckySpinPopup; click OnClickWatch; show LuckySpinPopup",
			Save(19, prefs.Append(("SPIN_REWARD_TIME", later)).ToArray()));
		Assert.Contains("started: scene LevelScene, popups []", output);
		Assert.Contains("LuckySpinPopup/timerText \"02:59:", output);
		Assert.Contains("LuckySpinPopup/stopBtn", output);
	}

	[Fact]
	public void StoreDeclinesPurchasesAndFreeCoinsFollowWithAVideo()
	{
		// Each purchase is declined here and the coins stay 0. Closing the store opens
		// FreeCoinsPopup; with the network off its video gives an alert, and with it on the video
		// pays 25.
		string output = Player.Play("click OnClickStore; click OnClickCoin StorePopup/coin90/button; click OnClickRemoveads; click OnClickRestore;"
			+ " show StorePopup; click OnClickClose; net off; click OnClickOK; click OnClickOk; net on; click OnClickOK; wait 3; show", Save(1));
		Assert.Contains("[billing] coin90 $4.99 declined", output);
		Assert.Contains("[billing] adfree $2.99 declined", output);
		Assert.Contains("[billing] restore: no purchases found", output);
		Assert.Contains("StorePopup/coincount \"0\"", output);
		Assert.Contains("popups [FreeCoinsPopup, AlertPopup]", output);
		Assert.Contains("SettingOverlay/coincount \"25\"", output);
	}

	[Fact]
	public void SpecialOfferAndHolidayPackShowOnceWithTheirTimers()
	{
		// With no offer keys the special offer opens at start with 72 hours left (71:59); on the
		// second start it has been seen, so only the overlay shows the timer.
		string save = Save(16, ("REWARD_TIME", Now));
		string output = Player.Play("show; click OnClickItem; click OnClickClose", save);
		Assert.Contains("started: scene LevelScene, popups [SpecialOfferPopup]", output);
		Assert.Contains("SpecialOfferPopup/timerText \"71:59:", output);
		Assert.Contains("[billing] specialoffer1 $1.99 declined", output);
		output = Player.Play("show", save);
		Assert.Contains("started: scene LevelScene, popups []", output);
		Assert.Contains("SettingOverlay/specialOfferText \"71:59:", output);
		// Passing only the userdata leaves HOLLYDAY_YEAR unset, so the holiday pack opens once.
		output = Player.Play("show; click OnClickItem; click OnClickClose; show", Save(1, OffersSeen[1]));
		Assert.Contains("started: scene LevelScene, popups [HolidayPackPopup]", output);
		Assert.Contains("[billing] holidaypack $4.99 declined", output);
		// Outside the holiday days the overlay's timer text is missing or empty.
		Assert.Equal(Holidays, output.Contains("SettingOverlay/holidayPackText \"") && !output.Contains("SettingOverlay/holidayPackText \"\""));
	}

	[Fact]
	public void SpecialOfferOpensForAPoorPlayerAndEndsWithItsTime()
	{
		// A userdata with isFirstCoinPoor false and no impression time opens the offer at start.
		string output = Player.Play("", Save(1, ("userdata", "{\"isFirstCoinPoor\":false}")));
		Assert.Contains("started: scene LevelScene, popups [SpecialOfferPopup]", output);
		output = Player.Play("show", Save(16, OffersSeen.Append(("REWARD_TIME", Now)).ToArray()));  // its 3 days are over
		Assert.Contains("started: scene LevelScene, popups []", output);
		Assert.Contains("SettingOverlay/specialOfferText \"\"", output);
	}

	[Fact]
	public void SettingsAreKeptAcrossStartsAndNoticesRegisterTheAlarms()
	{
		string save = Save(1);
		// BGM, sound effects and notices are turned off and saved, and Rate and FeedBack log their
		// pages.
		string output = Player.Play("click OnClickSetting; click OnClickSettingBgm; click OnClickSettingSfx; click OnClickSettingNotice; show;"
			+ " click OnClickRate; click OnClickFeedBack; click OnClickClose", save);
		Assert.Contains("SettingPopup/bgmIcon [icon_bgm_off]", output);
		Assert.Contains("SettingPopup/sfxIcon [icon_sfx_off]", output);
		Assert.Contains("SettingPopup/noticeIcon [icon_noti_off]", output);
		Assert.DoesNotContain("SettingPopup/privacypolicy", output);
		Assert.Contains("[billing] app store page opened", output);
		Assert.Contains("[share] feedback mail opened", output);
		// On the second start the sound setting is kept, so nothing plays; the notice stays off
		// until clicked, and turning it on registers the alarms, DailyAlarm30 among them.
		output = Player.Play("click OnClickSetting; show; click OnClickSettingNotice", save);
		Assert.DoesNotContain("[sound]", output);
		Assert.Contains("SettingPopup/noticeIcon [icon_noti_off]", output);
		Assert.Contains("[alarm] DailyAlarm30 at", output);
	}

	[Fact]
	public void PrivacyNoticeIsOfferedInTheEU()
	{
		foreach (var (lang, eu) in new[] { ("de_DE.UTF-8", true), ("en_US.UTF-8", false) })
		{
			// Runs once under each locale: de_DE counts as EU and shows the privacy row, en_US
			// doesn't; the privacy button logs the policy in both.
			string output = Player.Play("click OnClickSetting; show SettingPopup; click OnClickPrivacyPolice", Save(1, OffersSeen), lang: lang);
			Assert.Equal(eu, output.Contains("SettingPopup/privacypolicy @"));
			Assert.Contains("[share] privacy policy shown", output);
		}
	}

	[Fact]
	public void APaidCoinPackIsGrantedOnceAndTheFirstPurchaseIsLoggedOnce()
	{
		StoreService.TestPaid = true;  // the billing stand-in's switch, for this test only
		// The finally resets the switch even when an assertion fails, so later tests see purchases
		// declined again.
		try
		{
			string buy = "click OnClickStore; click OnClickCoin StorePopup/coin15/button; wait 2; click OnClickClose; ";
			// Two buys of coin15 in one run; 300 coins means each paid purchase granted 150 once,
			// and FirstBuyIAP must match exactly once.
			string output = Player.PlayHere(buy + buy, Save(1, OffersSeen));
			Assert.Equal(300, PriveLio.Wallet.GetItemCount("coin"));
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "logEvent FirstBuyIAP"));
			Assert.DoesNotContain("[assert]", output);
		}
		finally { StoreService.TestPaid = false; }
	}

	[Fact]
	public void AlarmsFollowTheNoticeSetting()
	{
		// Every timer lies ahead: the daily reward was claimed now, and the spin and the offer
		// impression are two days out.
		string later = DateTime.Now.AddDays(2).ToString("yyyy/MM/dd HH:mm:ss");
		var prefs = new (string, object)[] { ("REWARD_TIME", Now), ("SPIN_REWARD_TIME", later), ("HOLLYDAY_YEAR", DateTime.Today.Year) };
		string user = "\"isOpendSpecialOffer\":true,\"specialOfferImpressionTime\":\"" + later + "\",\"isOpendHolidayPack\":true";
		string output = Player.Play("pause on", Save(1, prefs.Append(("userdata", "{" + user + "}")).ToArray()));
		output = output.Remove(output.IndexOf("\npause on:"));  // what the pause registered, before the quit does it again
		foreach (var alarm in new[] { "DailyAlarm0", "DailyAlarm30", "DailyRewardAlarm", "SpinAlarm", "SpecialOfferAlarm1", "SpecialOfferAlarm2" })
			Assert.Contains("[alarm] " + alarm + " at", output);
		// HolidayPackAlarm1 is expected only before 25 December of the current year.
		Assert.Equal(DateTime.Today < new DateTime(DateTime.Today.Year, 12, 25), output.Contains("[alarm] HolidayPackAlarm1 at"));
		output = Player.Play("pause on", Save(1, prefs.Append(("userdata", "{" + user + ",\"notice\":false}")).ToArray()));
		// With notice false, no alarm time follows "[alarm] all removed".
		Assert.DoesNotContain(" at ", output.Substring(output.IndexOf("[alarm] all removed")));
	}

	[Fact]
	public void EscapeOnTheMapAsksToExitAndOkQuits()
	{
		// Escape opens ExitPopup, a second Escape closes it, a third reopens it, Close shuts it, a
		// fourth reopens it, and Ok quits.
		string output = Player.Play("key Escape; key Escape; key Escape; click OnClickClose; key Escape; click OnClickOk; show", Save(1));
		Assert.Contains("key Escape: scene LevelScene, popups [ExitPopup]", output);
		Assert.Contains("key Escape: scene LevelScene, popups []", output);
		Assert.Contains("clicked OnClickClose on ExitPopup: scene LevelScene, popups []", output);
		Assert.Contains("[app] quit", output);
		Assert.DoesNotContain("\nscene LevelScene", output);  // the show after OK never ran
	}

	[Fact]
	public void DataSetSwitchSwapsTheSetsAndReloadsTheMap()
	{
		Start(Save(1));
		// Cheats are turned on before LevelScene reloads, so the overlay shows the data set label;
		// one frame lets the map build.
		Profile.IsEnableCheat = true;
		Scene.ChangeTo("LevelScene");
		Engine.Run(1);
		var overlay = Handler<SettingOverlayHandler>();
		Assert.Equal("DataSet : A", overlay.dataSet.text);
		Assert.True(overlay.dataSet.gameObject.activeSelf);
		// Sends OnClickDataSet to the overlay by name; one more frame reloads the map for set B.
		Engine.Message(overlay, "OnClickDataSet");
		Engine.Run(1);
		Assert.Empty(Engine.Errors);
		Assert.Equal("DataSet : B", overlay.dataSet.text);
		Assert.True(GameObject.Find("Level1").GetComponent<LevelHandler>().lockIcon.gameObject.activeSelf);  // set B not played yet
	}
}
