// Stand-in for Unity's scene and prefab files: builds a named object with its component and fills the
// fields the scene would fill with new child objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class SceneBuilder
{
	/// <summary>
	/// Every array and List field gets exactly seven new children, where a Unity scene gives each
	/// the length it was saved with.
	/// </summary>
	const int ArrayLength = 7;

	/// <summary>The type named `name` (or `name`Handler), case aside; null if none.</summary>
	public static Type FindType(string name) =>
		typeof(SceneBuilder).Assembly.GetTypes().FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase)
			&& typeof(Component).IsAssignableFrom(t));

	/// <summary>A GameObject `name` carrying the types, fields filled, then activated (Awake runs).</summary>
	public static GameObject Build(string name, params Type[] types)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		foreach (var t in types)
			if (t != null) go.AddComponent(t);
		foreach (var c in go.GetComponents<Component>())
			if (!(c is Transform)) Fill(c, new HashSet<Type>());
		go.SetActive(true);
		return go;
	}

	public static void Fill(Component c, HashSet<Type> path)
	{
		var type = c.GetType();
		if (!path.Add(type)) return;
		foreach (var f in SerializedFields(type))
		{
			if (f.GetValue(c) is UnityEngine.Object existing && existing) continue;
			var ft = f.FieldType;
			if (ft.IsArray && Buildable(ft.GetElementType()))
			{
				var arr = Array.CreateInstance(ft.GetElementType(), ArrayLength);
				for (int i = 0; i < ArrayLength; i++) arr.SetValue(Child(c, f.Name + "[" + i + "]", ft.GetElementType(), path), i);
				f.SetValue(c, arr);
			}
			else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Buildable(ft.GetGenericArguments()[0]))
			{
				var list = (IList)Activator.CreateInstance(ft);
				for (int i = 0; i < ArrayLength; i++) list.Add(Child(c, f.Name + "[" + i + "]", ft.GetGenericArguments()[0], path));
				f.SetValue(c, list);
			}
			else if (Buildable(ft))
				f.SetValue(c, Child(c, f.Name, ft, path));
		}
		SceneValues.Apply(c);
		path.Remove(type);
	}

	static IEnumerable<FieldInfo> SerializedFields(Type type)
	{
		// Fields marked HideInInspector are left unfilled here, though Unity still serializes and
		// restores them.
		for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly
					&& !f.IsDefined(typeof(HideInInspector)) && !f.IsDefined(typeof(NonSerializedAttribute)))
					yield return f;
	}

	static bool Buildable(Type t) => t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);

	static object Child(Component owner, string name, Type t, HashSet<Type> path)
	{
		var go = new GameObject(name);
		go.transform.SetParent(owner.transform, false);
		if (t == typeof(GameObject)) return go;
		if (t == typeof(Transform)) return go.transform;
		var c = go.AddComponent(t);
		Fill(c, path);
		return c;
	}
}
