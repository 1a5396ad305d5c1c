// Replacement for the studio framework's JSON file access: reads "<name>.txt" of the current data set.
using System.IO;

public static class JsonFileSystem
{
	static ResourceFileSystem fileSystem;

	public static bool HasVaileFileSystem()
	{
		return fileSystem != null;
	}

	public static void SetFileSystem(object value)
	{
		fileSystem = (ResourceFileSystem)value;
	}

	public static string Read(string name)
	{
		return fileSystem.Read(name);
	}
}

// The level files of the set, in the folder EditSceneHandler writes.
public class ResourceFileSystem
{
	public static string PathOf(string name)
	{
		string postfix = DataContainer<Data.Root>.GetPostfix();
		return "Assets/Data/text/" + (string.IsNullOrEmpty(postfix) ? string.Empty : postfix + "/") + name + ".txt";
	}

	public string Read(string name)
	{
		return File.ReadAllText(PathOf(name));
	}
}
