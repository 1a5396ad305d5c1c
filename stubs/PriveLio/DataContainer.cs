// Replacement for the studio framework's data container: loads the level packs of the chosen set
// (A/B) and keeps the records that SaveContext() stores in PlayerPrefs.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class DataContainer<T> where T : class, new()
{
	static string postfix = string.Empty;
	static T data;
	// PlayerPrefs key of each record of the loaded data
	static Dictionary<object, string> keys = new Dictionary<object, string>();

	public static T Data
	{
		get
		{
			if (data == null)
				data = LoadRoot() as T ?? new T();
			return data;
		}
	}

	public static void SetPostfix(string value)
	{
		postfix = value;
		data = null;
	}

	public static string GetPostfix()
	{
		return postfix;
	}

	public static void Reload()
	{
		data = null;
	}

	// Keys: "<set>.<pack file>" for a pack, "<set>.<pack file>.<index in file>" for a level,
	// "userdata" for the user data (shared by both sets).
	static global::Data.Root LoadRoot()
	{
		keys.Clear();
		var root = new global::Data.Root();
		var packages = new List<global::Data.Package>();
		int levelCount = 0;
		for (int n = 1; File.Exists(ResourceFileSystem.PathOf("Episode" + n + "_package")); n++)
		{
			string name = "Episode" + n;
			var package = new global::Data.Package();
			package.index = packages.Count;
			package.levels = JsonConvert.DeserializeObject<global::Data.Level[]>(new ResourceFileSystem().Read(name + "_package"));
			Restore(package.record, postfix + "." + name);
			for (int i = 0; i < package.levels.Length; i++)
			{
				// numbered as Director.InitLevelNumber does, which is not called again after a Reload
				package.levels[i].levelNumber = levelCount++;
				Restore(package.levels[i].record, postfix + "." + name + "." + i);
			}
			packages.Add(package);
		}
		root.packages = packages.ToArray();
		Restore(root.userdata.record, "userdata");
		return root;
	}

	static void Restore(object record, string key)
	{
		keys[record] = key;
		string json = PlayerPrefs.GetString(key, string.Empty);
		if (json.Length > 0)
			JsonConvert.PopulateObject(json, record);
	}

	// Saves a record of the loaded data; records of other data (the editor's pack) are not kept.
	public static void SaveContext(object record)
	{
		string key;
		if (!keys.TryGetValue(record, out key))
			return;
		PlayerPrefs.SetString(key, JsonConvert.SerializeObject(record));
		PlayerPrefs.Save();
	}
}
