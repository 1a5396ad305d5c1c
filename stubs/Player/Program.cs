// Stand-in for the host (the Unity player): creates what the boot scene holds, runs frames and reads one
// command a line from standard input; the README lists the commands.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Engine.Seed = 0;
		Engine.SaveDir = "save";
		bool cheat = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--seed") Engine.Seed = int.Parse(args[++i]);
			else if (args[i] == "--save") Engine.SaveDir = args[++i];
			else if (args[i] == "--cheat") cheat = true;
		}
		Run(Console.In, cheat);
		return 0;
	}

	/// <summary>Boots the game (a development build with cheat) and runs the commands; returns at `quit` or the end of input.</summary>
	public static void Run(TextReader input, bool cheat = false)
	{
		Engine.Reset();
		PriveLio.Profile.IsEnableCheat = cheat;
		SceneBuilder.Build("Director", SceneBuilder.FindType("Director"), SceneBuilder.FindType("TextMeshEx"));
		Engine.Run(1f);
		Engine.Log("started: " + State());
		string line;
		// Unlike the Unity player, which runs frames on its own, time advances here only inside
		// commands: wait runs the given seconds, press, move, release and key each run one frame,
		// and nothing runs while a line is awaited.
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
		{
			var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			try { Engine.Log(Command(words)); }
			catch (ArgumentException ex) { Engine.Log("error: " + ex.Message); }
			catch (Exception ex) { Engine.Report(ex is TargetInvocationException t ? t.InnerException : ex); }
		}
		Quit();
	}

	static string Command(string[] w)
	{
		string Arg(int i) => i < w.Length ? w[i] : null;
		switch (w[0])
		{
			case "wait":
				float s = Arg(1) == null ? 1f : Float(Arg(1));
				Engine.Run(s);
				return "waited " + s + " s: " + State();
			case "click":
				return Click(Arg(1), Arg(2));
			case "press":
				Input.Press(Float(Arg(1)), Float(Arg(2)), Arg(3) == "right" ? 1 : 0);
				Engine.Frame();
				return "pressed " + Arg(1) + " " + Arg(2);
			case "move":
				Input.Move(Float(Arg(1)), Float(Arg(2)));
				Engine.Frame();
				return "moved " + Arg(1) + " " + Arg(2);
			case "release":
				Input.Release();
				Engine.Frame();
				return "released";
			case "key":
				if (Arg(1) == "Escape") Scene.Escape();
				else Input.Key((KeyCode)Enum.Parse(typeof(KeyCode), Arg(1)));
				Engine.Frame();
				return "key " + Arg(1) + ": " + State();
			case "call":
				return Call(Find(Arg(1)), Arg(2), w.Skip(3).ToArray());
			case "set":
				return Set(Find(Arg(1)), Arg(2), string.Join(" ", w.Skip(3)));
			case "scene":
				Scene.ChangeTo(Arg(1));
				Engine.Run(Scene.SceneChangeTime + 2 * Engine.FrameTime);
				return "scene " + Arg(1) + ": " + State();
			case "answer":
				PriveLio.Platform.Answer(Arg(1) == "yes");
				Engine.Frame();
				return "answered " + Arg(1) + ": " + State();
			case "pause":
				SendAll("OnApplicationPause", Arg(1) == "on");
				Engine.Frame();
				return "pause " + Arg(1) + ": " + State();
			case "net":
				Engine.Online = Arg(1) == "on";
				return "net " + Arg(1);
			case "show":
				return Show(Arg(1));
			case "quit":
				Engine.QuitRequested = true;
				return "quitting";
		}
		return "unknown command " + w[0];
	}

	static void Quit()
	{
		SendAll("OnApplicationQuit");
		PlayerPrefs.Save();
		Engine.Log("quit");
	}

	/// <summary>What the phone sends every live script when the app goes to the background or quits.</summary>
	static void SendAll(string method, params object[] args)
	{
		foreach (var b in Engine.AllObjects().SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
			Engine.Message(b, method, args);
	}

	static string State() => "scene " + (Scene.CurrentScene ?? "-") + ", popups [" + string.Join(", ", Scene.OpenPopups)
		+ "], overlay " + (Scene.CurrentOverlay ?? "-") + (Scene.IsLocked ? ", locked" : "");

	static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>The object at a path of names from a root object, e.g. PlayScene/puzzleCtrl/grid.</summary>
	static GameObject Find(string path)
	{
		var parts = path.Split('/', 2);
		var root = Engine.Roots().LastOrDefault(g => g.name == parts[0] && g.activeInHierarchy)
			?? throw new ArgumentException("no object " + parts[0]);
		var t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
		return t != null ? t.gameObject : throw new ArgumentException("no object " + path);
	}

	static MethodInfo Method(object target, string name) =>
		target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(m => m.Name == name);

	/// <summary>A scene button: METHOD on the top popup (else the overlay, else the scene) or on the object at PATH.</summary>
	static string Click(string method, string path)
	{
		// Unlike Unity, where a tap reaches a button through its collider, a click here invokes
		// the named method directly: on the first of Scene.Handlers alone while a popup is open,
		// else on the first handler that has it, or on a script of the object at PATH; with one
		// parameter and a PATH, that object's matching component is passed in.
		if (Scene.IsLocked) return "locked: " + method + " refused";
		var handlers = Scene.Handlers().ToList();
		var target = handlers.Take(Scene.OpenPopups.Any() ? 1 : handlers.Count).FirstOrDefault(h => Method(h, method) != null);
		object[] args = new object[0];
		var m = target != null ? Method(target, method) : null;
		if (m != null && m.GetParameters().Length == 1 && path != null)
			args = new object[] { Find(path).GetComponent(m.GetParameters()[0].ParameterType) };
		else if (path != null)
		{
			// an open popup covers the buttons of the scene and overlay
			if (Scene.OpenPopups.Any() && path.Split('/')[0] != Scene.OpenPopups.Last()) return "covered by a popup: " + method + " refused";
			target = Find(path).GetComponents<MonoBehaviour>().FirstOrDefault(c => Method(c, method) != null);
			m = target != null ? Method(target, method) : null;
		}
		if (m == null) return "no button " + method;
		Engine.Message(target, method, args);
		Engine.Frame();
		return "clicked " + method + " on " + target.name + ": " + State();
	}

	static object Convert(string value, Type type)
	{
		if (type.IsArray)
		{
			var parts = value.Split(',', StringSplitOptions.RemoveEmptyEntries);
			var arr = Array.CreateInstance(type.GetElementType(), parts.Length);
			for (int i = 0; i < parts.Length; i++) arr.SetValue(Convert(parts[i].Trim(), type.GetElementType()), i);
			return arr;
		}
		if (type.IsEnum) return Enum.Parse(type, value);
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	static string Call(GameObject go, string method, string[] values)
	{
		var target = go.GetComponents<MonoBehaviour>().FirstOrDefault(c => Method(c, method) != null)
			?? throw new ArgumentException("no method " + method);
		var m = Method(target, method);
		var ps = m.GetParameters();
		var args = ps.Select((p, i) => i < values.Length ? Convert(values[i], p.ParameterType) : p.DefaultValue).ToArray();
		object result = m.Invoke(target, args);
		if (result is IEnumerator e) target.StartCoroutine(e);
		Engine.Frame();
		return "called " + method + (result != null && !(result is IEnumerator) ? " = " + result : "") + ": " + State();
	}

	static string Set(GameObject go, string field, string value)
	{
		foreach (var c in go.GetComponents<Component>())
		{
			var f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			var p = f == null ? c.GetType().GetProperty(field) : null;
			if (f != null) f.SetValue(c, Convert(value, f.FieldType));
			else if (p != null) p.SetValue(c, Convert(value, p.PropertyType));
			else continue;
			Engine.Frame();
			return "set " + field + " = " + value;
		}
		throw new ArgumentException("no field " + field);
	}

	/// <summary>The renderer's stand-in: what is open, then the active objects with their texts and sprites.</summary>
	static string Show(string path)
	{
		var lines = new System.Collections.Generic.List<string> { State() };
		if (path != null)
		{
			var go = Find(path);
			List(go, path, lines, true);
			// what Unity's inspector shows of the object's scripts: their plain public fields
			foreach (var c in go.GetComponents<MonoBehaviour>())
				foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string) || f.FieldType.IsArray && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType()))
						lines.Add("  " + f.Name + " = " + (f.GetValue(c) is Array a ? string.Join(",", a.Cast<object>()) : f.GetValue(c)));
		}
		else
		{
			foreach (var name in new[] { Scene.CurrentScene, Scene.CurrentOverlay }.Concat(Scene.OpenPopups).Where(n => n != null))
				List(Find(name), name, lines, false);
			foreach (var a in PriveLio.Alarm.Registered)
				lines.Add("alarm " + a);
		}
		return string.Join(Environment.NewLine, lines);
	}

	static void List(GameObject go, string path, System.Collections.Generic.List<string> lines, bool all)
	{
		if (!go.activeInHierarchy) return;
		string text = go.GetComponent<TMPro.TextMeshPro>()?.text;
		string sprite = go.GetComponent<tk2dBaseSprite>()?.spriteName;
		if (all || text != null || sprite != null)
		{
			Vector3 w = go.transform.position;
			// Positions assume a camera centred on the origin at 100 pixels per unit, not Unity's
			// projection through the camera: a world x of 1 on a 640-wide screen prints 420.
			lines.Add("  " + path + (text != null ? " \"" + text.Replace("\n", "\\n") + "\"" : "") + (sprite != null ? " [" + sprite + "]" : "")
				+ FormattableString.Invariant($" @{w.x * 100 + Screen.width / 2:0},{w.y * 100 + Screen.height / 2:0}"));
		}
		foreach (Transform child in go.transform)
			List(child.gameObject, path + "/" + child.name, lines, all);
	}
}
