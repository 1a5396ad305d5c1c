using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

// xunit runs the in-process tests one at a time: the engine stand-in is one static world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the player as a user would: a process fed commands on standard input.</summary>
public static class Player
{
	public static readonly string Root = FindRoot();

	static string FindRoot()
	{
		var dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.csproj"))) dir = Path.GetDirectoryName(dir);
		return dir;
	}

	public static string NewSave()
	{
		var dir = Path.Combine(Path.GetTempPath(), "bubble-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>A new save folder holding these PlayerPrefs.</summary>
	public static string NewSave(IDictionary<string, object> prefs)
	{
		string save = NewSave();
		File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), JsonSerializer.Serialize(prefs));
		return save;
	}

	/// <summary>A saved PlayerPrefs value, as its JSON text.</summary>
	public static string Pref(string save, string key) =>
		JsonDocument.Parse(File.ReadAllText(Path.Combine(save, "PlayerPrefs.json"))).RootElement.GetProperty(key).ToString();

	/// <summary>The player's output for the commands, one a line; a new save folder unless one is given; the device's
	/// language and region from lang (e.g. de_DE.UTF-8).</summary>
	public static string Play(string commands, string save = null, int seed = 1, string workDir = null, string lang = null)
	{
		var info = new ProcessStartInfo("dotnet", $"\"{typeof(Program).Assembly.Location}\" --seed {seed} --save \"{save ?? NewSave()}\"")
		{
			WorkingDirectory = workDir ?? Root,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		if (lang != null) info.Environment["LC_ALL"] = lang;
		using var p = Process.Start(info);
		p.StandardInput.Write(commands.Replace("; ", "\n").Replace(";", "\n") + "\nquit\n");
		p.StandardInput.Close();
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		Assert.DoesNotContain("[exception]", output);
		return output;
	}

	/// <summary>The same in this process, in workDir (the engine stand-in is one static world, so the game's
	/// objects stay for a look afterwards); asserts no exception was reported.</summary>
	public static string PlayHere(string commands, string save, string workDir = null, int seed = 1)
	{
		var output = new StringWriter();
		string cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(workDir ?? Root);
		Engine.Seed = seed; Engine.SaveDir = save; Engine.Output = output;
		try { Program.Run(new StringReader(commands.Replace("; ", "\n"))); }
		finally { Engine.Output = Console.Out; Directory.SetCurrentDirectory(cwd); }
		Assert.Empty(Engine.Errors);
		return output.ToString();
	}
}
