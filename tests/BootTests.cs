/*
 * Boot tests of the game. Three tests run the player on a fresh save folder, some seeded with a
 * PlayerPrefs.json first, and check both the printed output and the prefs file the run writes
 * back. The other two call Director directly: one after pointing the engine at a new save and
 * resetting it, one for pure version parsing.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
	static string Prefs(string save) => File.ReadAllText(Path.Combine(save, "PlayerPrefs.json"));

	static void WritePrefs(string save, string json) => File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), json);

	[Fact]
	public void FirstStartOpensLevelOneAndSavesTheRecords()
	{
		string save = Player.NewSave();
		string output = Player.Play("show", save);
		Assert.Contains("started: scene PlayScene, popups [ReadyRibbonPopup]", output);
		Assert.Contains("[ads] banner 273 shown", output);
		string prefs = Prefs(save);
		Assert.Contains("first_run_time", prefs);
		// The record key may belong to data set A or B, and its value is itself JSON stored as a
		// string inside the prefs JSON, hence the escaped quotes and doubled backslashes.
		Assert.Matches("\"[AB]\\.Episode1\\.0\":\"\\{\\\\\"locked\\\\\":false", prefs);
		Assert.Contains("isFirstPlay\\\":true", prefs);
	}

	[Fact]
	public void StartAfterLevelOneIsClearedOpensTheMap()
	{
		string save = Player.NewSave();
		WritePrefs(save, "{\"BMTool_UniqueIndex2\":0,\"BMPlatform_HasRun\":1,\"A.Episode1.0\":\"{\\\"locked\\\":false,\\\"isClear\\\":true}\"}");
		string output = Player.Play("", save);
		Assert.Contains("started: scene LevelScene, popups [], overlay SettingOverlay", output);
		// With level 1 of set A already cleared in the seeded prefs, the run is expected to leave
		// no first_run_time record behind.
		Assert.DoesNotContain("first_run_time", Prefs(save));
	}

	[Fact]
	public void MigrationClearsPackThreesLevels17And18MultipliesOldCoinsOnceAndResetsTheHolidayFlagsEachYear()
	{
		string save = Player.NewSave();
		WritePrefs(save, "{\"Profile_InstallVersion\":\"1.0.2\",\"Wallet_coin\":10,\"HOLLYDAY_YEAR\":2000,\"BMTool_UniqueIndex2\":0,"
			+ "\"A.Episode1.0\":\"{\\\"locked\\\":false,\\\"isClear\\\":true}\",\"A.Episode3\":\"{\\\"locked\\\":false}\",\"A.Episode3.18\":\"{\\\"locked\\\":false}\","
			+ "\"userdata\":\"{\\\"isBuyHolidayPack\\\":true,\\\"isOpendHolidayPack\\\":true}\"}");
		string output = Player.Play("show", save);
		foreach (var level in new[] { "Level56/star [star_0]", "Level57/star [star_3]", "Level58/star [star_3]" })
			Assert.Contains(level, output);
		// The second start must not migrate again: the coin count goes from 10 to 100 across both
		// runs, which shows the multiplier is applied once.
		Player.Play("", save);
		string prefs = Prefs(save);
		Assert.Contains("\"Wallet_coin\":100,", prefs);
		// The seeded year 2000 is replaced by the current year, and the holiday purchase flag
		// seeded as true must come back false.
		Assert.Contains("\"HOLLYDAY_YEAR\":" + DateTime.Today.Year, prefs);
		Assert.Contains("isBuyHolidayPack\\\":false", prefs);
	}

	[Fact]
	public void LevelsAreNumberedAcrossPacksAndTheLastUnlockedIsFound()
	{
		Directory.SetCurrentDirectory(Player.Root);
		Engine.SaveDir = Player.NewSave();
		Engine.Reset();
		DataContainer<Data.Root>.SetPostfix("A");
		var packages = DataContainer<Data.Root>.Data.packages;
		// Every level number is first set to -1, so these asserts only pass if InitLevelNumber
		// assigns all of them; pack 1 starting at 20 means numbering runs on from pack 0's levels.
		foreach (var p in packages) foreach (var l in p.levels) l.levelNumber = -1;
		Director.InitLevelNumber();
		Assert.Equal(0, packages[0].levels[0].levelNumber);
		Assert.Equal(20, packages[1].levels[0].levelNumber);
		Assert.Equal(1, packages[1].index);

		packages[0].record.locked = false;
		packages[0].levels[0].record.locked = false;
		packages[0].levels[4].record.locked = false;
		Assert.Equal(5, Director.GetLastLevelNumber());
		packages[1].record.locked = false;
		// Unlocking pack 1 while its levels stay locked changes the expected answer from 5 to 0.
		Assert.Equal(0, Director.GetLastLevelNumber());
	}

	[Fact]
	public void VersionScoreReadsThreeNumbers()
	{
		// Each part of the version takes two decimal places: 1.0.8 gives 1*10000 + 0*100 + 8 =
		// 10008. Two parts, or a part that is not a number, gives -1.
		Assert.Equal(10008, Director.GetVersionScore("1.0.8"));
		Assert.Equal(20103, Director.GetVersionScore("2.1.3"));
		Assert.Equal(-1, Director.GetVersionScore("1.0"));
		Assert.Equal(-1, Director.GetVersionScore("1.x.0"));
	}
}
