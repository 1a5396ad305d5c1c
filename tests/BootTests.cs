using System;
using System.IO;
using Xunit;

public class BootTests
{
	[Fact]
	public void FirstStartOpensLevelOneAndSavesTheRecords()
	{
		string save = Player.NewSave();
		string output = Player.Play("show", save);
		Assert.Contains("started: scene PlayScene", output);
		string prefs = File.ReadAllText(Path.Combine(save, "PlayerPrefs.json"));
		Assert.Contains("first_run_time", prefs);
		Assert.Contains("Episode1.0", prefs);
	}
}
