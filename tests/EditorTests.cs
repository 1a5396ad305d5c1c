using System;
using System.IO;
using System.Linq;
using Data;
using JsonFx.Json;
using UnityEngine;
using Xunit;

// The level editor: EditScene opened as the Unity editor does, its inspector's `set` and `call`,
// in a working folder with a copy of Assets/ (the editor writes there) and a save of set A.
public class EditorTests
{
	const string Cond = "EditScene/conditions";
	readonly string dir = Player.NewSave();
	readonly string save;

	public EditorTests()
	{
		foreach (var f in Directory.GetFiles(Path.Combine(Player.Root, "Assets"), "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(dir, Path.GetRelativePath(Player.Root, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		save = Directory.CreateDirectory(Path.Combine(dir, "save")).FullName;
		File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{\"BMTool_UniqueIndex2\":0}");
	}

	// The player in-process in the working folder, EditScene open on its scene's level (Episode1's level 1); its objects stay for a look.
	string Run(string commands) => Player.PlayHere("scene EditScene; " + commands, save, dir);

	string Text(string set = "A", string pack = "Episode1") => File.ReadAllText(Path.Combine(dir, "Assets/Data/text", set, pack + "_package.txt"));
	Level[] Levels(string set = "A", string pack = "Episode1") => JsonReader.Deserialize<Level[]>(Text(set, pack));
	static EditLevelConditions Conditions => Scene.Handlers().OfType<EditSceneHandler>().First().conditions;

	// The screen point of a board cell: the board at the camera's centre, 11 cells across, rows 0.866 of a cell apart.
	static string Cell(int x, int y) => FormattableString.Invariant($"{320 + (x - 5 + y % 2 * 0.5f) * 640 / 11f:0} {568 - y * 0.866f * 640 / 11f:0}");

	// The bubbles on the board in each `show` of the output.
	static int[] Boards(string output, string board = "editCtrl/board/") => output.Split("\nscene ").Skip(1)
		.Where(b => !b.Split(' ')[0].EndsWith(":"))
		.Select(b => b.Split('\n').Skip(1).TakeWhile(l => l.StartsWith("  "))
			.Count(l => l.Contains(board + "bubble/sprite [", StringComparison.OrdinalIgnoreCase))).ToArray();

	[Fact]
	public void LoadShowsTheLevelAndItsConditionsAndIgnoresAnIndexPastTheEnd()
	{
		var level = Levels()[0];
		string output = Run("show; call " + Cond + " LoadLevel 21; show");
		Assert.Equal(new[] { level.bubbles.Length, level.bubbles.Length }, Boards(output));
		var c = Conditions;
		Assert.Equal(level.boardCondition.moveCount, c.move);
		Assert.Equal(level.boardCondition.color, c.color.Select(x => (int)x));
		Assert.Equal(level.boardCondition.startColor, c.fixedBubble.Select(x => (int)x));
		Assert.Equal(level.boardCondition.starScore, c.starCount);
		Assert.Equal(1, c.levelIndex);
	}

	[Fact]
	public void PaintPlacesTwoColoursAndTypesErasesAndClearsAndTheGameReadsTheSavedLevel()
	{
		// level 1: red at 3-5, blue at 6-8 of row 0; green on red makes 10, green on blue 21, a third colour nothing
		string output = Run("click OnClickGreen; press " + Cell(3, 0) + "; release; press " + Cell(6, 0)
			+ "; release; click OnClickOrange; press " + Cell(3, 0) + "; release; click OnClickIce; press " + Cell(0, 1)
			+ "; release; click OnClickWood2; press " + Cell(1, 2) + "; release; press " + Cell(8, 0) + " right; release; set "
			+ Cond + " color Red,Green,Blue; call " + Cond + " SaveLevel 0; click OnClickClear; show");
		var level = Levels()[0];
		Assert.Equal(new[] { "3 0 10 0", "4 0 0 0", "5 0 0 0", "6 0 21 0", "7 0 2 0", "0 1 0 2", "1 2 1 10" },
			level.bubbles.Select(b => $"{b.x} {b.y} {b.c} {b.t}"));
		Assert.Equal(new[] { 0, 1, 2 }, level.boardCondition.color);
		Assert.Equal(new[] { 0 }, Boards(output));
		Assert.Equal(new[] { 7 }, Boards(Player.Play("wait 3; show PlayScene/puzzleCtrl/grid", save, 1, dir), "grid/"));
	}

	[Fact]
	public void ListChangesRenumberAndShowTheLevelAtTheirIndex()
	{
		var b = Levels().Select(l => l.bubbles.Length).ToArray();
		string output = Run(string.Join("; ", new[] { "LoadLevel 2", "Add 1", "StarCheck", "New 0", "ChangeLevel 0 2", "CopyLevel 3 0", "DeleteLevel 21" }
			.Select(op => "call " + Cond + " " + op + "; show")));
		Assert.Equal(new[] { b[1], 0, 0, 0, b[1], b[1], b[19] }, Boards(output));
		Assert.Contains("NotValid Level : 2, ", output);
		Assert.Equal(21, Conditions.levelIndex);
		var levels = Levels();
		Assert.Equal(Enumerable.Range(0, 21), levels.Select(l => l.num));
		Assert.Equal(new[] { b[1], 0, b[0], b[1], b[3] }, levels.Take(5).Select(l => l.bubbles.Length));
		Assert.Equal(b[19], levels[20].bubbles.Length);

		// a new pack: the first save appends; deleting its only level leaves an empty pack and board
		output = Run("set " + Cond + " packageName Episode9; call " + Cond + " LoadLevel 1; click OnClickClear; click OnClickBlue; press " + Cell(5, 0)
			+ "; release; call " + Cond + " SaveLevel 0; show; call " + Cond + " DeleteLevel 0; show");
		Assert.Equal(new[] { 1, 0 }, Boards(output));
		Assert.Empty(Levels("A", "Episode9"));
	}

	[Fact]
	public void SaveRefusesAnEmptyBoardOrAColourOutsideTheLevelsAndRecomputesStarOne()
	{
		string before = Text();
		string output = Run("click OnClickClear; call " + Cond + " SaveLevel 0; call " + Cond
			+ " LoadLevel 1; set " + Cond + " color Red; call " + Cond + " SaveLevel 0");
		Assert.Contains("[alert] 보드: 보드에 버블이 존재하지 않음.", output);
		Assert.Contains("[alert] 존재하지 않음: 보드에 Blue 컬러가 존재.", output);
		Assert.Equal(before, Text());

		Run("set " + Cond + " starCount 5,6,7; call " + Cond + " SaveLevel 0");
		Assert.Equal(new[] { 60, 6, 7 }, Levels()[0].boardCondition.starScore);
	}

	[Fact]
	public void PlayTestsTheShownLevelAndReturnsToTheEditor()
	{
		var level = Levels()[2];
		string output = Run("call " + Cond + " LoadLevel 3; click OnClickPlay; wait 3; show PlayScene/puzzleCtrl/grid; key Escape; click OnClickBack; wait 2");
		Assert.Equal(new[] { level.bubbles.Length }, Boards(output, "grid/"));
		Assert.Contains("waited 2 s: scene EditScene", output);
	}

	[Fact]
	public void DataSetSwitchEditsSetBAndEscapeOpensTheMap()
	{
		string a = Text();
		string output = Run("click OnClickDataSet; show; set " + Cond + " move 44; call " + Cond
			+ " SaveLevel 0; key Escape; answer yes; wait 2");
		Assert.Contains("EditScene/dataSet \"DataSet : B\"", output);
		Assert.Equal(44, Levels("B")[0].boardCondition.moveCount);
		Assert.Equal(a, Text());
		Assert.Contains("[alert] 경고: 정말로 나가겠습니까?", output);
		Assert.Contains("waited 2 s: scene LevelScene", output);
	}
}
