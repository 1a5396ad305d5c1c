// Stand-in for the studio framework's object pool: prefabs by name, built as SceneBuilder builds a scene.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BMPool
{
	static readonly Dictionary<string, Stack<GameObject>> free = new Dictionary<string, Stack<GameObject>>();
	static readonly Dictionary<GameObject, string> names = new Dictionary<GameObject, string>();
	// prefabs whose script the caller does not name (BubbleHandler.cs:362 reads the beam's Animator)
	static readonly Dictionary<string, Type> prefabs = new Dictionary<string, Type> { { "BubbleBeam", typeof(Animator) } };

	static BMPool() => Engine.OnReset += () => { free.Clear(); names.Clear(); };

	public static GameObject GetItem(string itemName, Transform parent = null) => Take(itemName, null, parent);

	public static T GetItem<T>(string itemName, Transform parent = null) where T : Component =>
		Take(itemName, typeof(T), parent).GetComponent<T>();

	static GameObject Take(string itemName, Type type, Transform parent)
	{
		GameObject go = null;
		if (free.TryGetValue(itemName, out var stack))
			while (stack.Count > 0 && !go) go = stack.Pop();
		if (!go) go = Make(itemName, type);
		go.transform.SetParent(parent, false);
		go.SetActive(true);
		return go;
	}

	static GameObject Make(string itemName, Type type)
	{
		type = type ?? SceneBuilder.FindType(itemName + "Handler") ?? SceneBuilder.FindType(itemName);
		if (type == null) prefabs.TryGetValue(itemName, out type);
		var go = SceneBuilder.Build(itemName, type);
		names[go] = itemName;
		return go;
	}

	public static void Abandon(GameObject obj)
	{
		if (!obj) return;
		if (!names.TryGetValue(obj, out var itemName)) { UnityEngine.Object.Destroy(obj); return; }
		obj.SetActive(false);
		obj.transform.SetParent(null, false);
		if (!free.TryGetValue(itemName, out var stack)) free[itemName] = stack = new Stack<GameObject>();
		if (!stack.Contains(obj)) stack.Push(obj);
	}

	public static void WarmUpItem(string itemName, int count)
	{
		free.TryGetValue(itemName, out var stack);
		for (int n = stack?.Count ?? 0; n < count; n++)
			Abandon(Make(itemName, null));
	}
}
