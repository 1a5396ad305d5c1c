// Stand-in for the studio framework's scene manager: scenes, the popup stack and queue, the overlay,
// the input lock, messages to handlers and the back button.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scene
{
	class Popup { public string name; public object param; public GameObject go; public Action<object> close; }

	public static string TransitionName;
	public static float SceneChangeTime;
	public static bool EnableAndroidEscapeEvent;

	static GameObject scene, overlay;
	static readonly List<Popup> popups = new List<Popup>();
	static readonly Queue<Popup> queue = new Queue<Popup>();
	static readonly List<(float at, Action action)> timers = new List<(float, Action)>();
	public static bool IsLocked { get; private set; }

	public static string CurrentScene => scene ? scene.name : null;
	public static string CurrentOverlay => overlay ? overlay.name : null;
	public static IEnumerable<string> OpenPopups => popups.Select(p => p.name);

	static Scene()
	{
		Engine.OnFrame += Tick;
		Engine.OnReset += () =>
		{
			scene = overlay = null; popups.Clear(); queue.Clear(); timers.Clear(); IsLocked = false;
			TransitionName = null; SceneChangeTime = 0; EnableAndroidEscapeEvent = false;
		};
	}

	static void Tick()
	{
		foreach (var t in timers.Where(t => t.at <= Time.time).ToList())
		{
			timers.Remove(t);
			try { t.action(); }
			catch (Exception ex) { Engine.Report(ex); }
		}
	}

	static void After(float seconds, Action action)
	{
		timers.Add((Time.time + seconds, action));
	}

	/// <summary>The live handler of the object, found by the interface it implements.</summary>
	public static T Handler<T>(GameObject go) where T : class => go ? go.GetComponent<T>() : null;

	public static void ChangeTo(string sceneName, object param = null)
	{
		After(SceneChangeTime, () =>
		{
			if (scene)
			{
				Handler<IGameScene>(scene)?.OnLeaveScene();
				UnityEngine.Object.DestroyImmediate(scene);
			}
			// the old scene's popups go with it
			popups.ForEach(p => UnityEngine.Object.DestroyImmediate(p.go));
			popups.Clear(); queue.Clear();
			scene = SceneBuilder.Build(sceneName, SceneBuilder.FindType(sceneName + "Handler"));
			var h = Handler<IGameScene>(scene);
			h.OnEnterScene(param);
			h.DoDataExchange();
		});
	}

	public static void ClearHistory() { }

	public static void ShowPopup(string popupName, object param = null, Action<object> closeParam = null) =>
		Open(new Popup { name = popupName, param = param, close = closeParam });

	public static void QueuePopup(string popupName, object param = null, Action<object> closeParam = null)
	{
		var p = new Popup { name = popupName, param = param, close = closeParam };
		if (popups.Count == 0) Open(p);
		else queue.Enqueue(p);
	}

	static void Open(Popup p)
	{
		p.go = SceneBuilder.Build(p.name, SceneBuilder.FindType(p.name + "Handler"));
		popups.Add(p);
		var h = Handler<IPopupWnd>(p.go);
		h.OnEnterPopup(p.param);
		h.DoDataExchange();
		After(0.3f, () => { if (p.go) Engine.Message(p.go.GetComponent<IPopupWnd>() as MonoBehaviour, "OnDidEnterPopup"); });
	}

	public static void ClosePopup(string popupName, object result = null)
	{
		var p = popups.LastOrDefault(x => x.name == popupName);
		if (p == null) return;
		popups.Remove(p);
		Handler<IPopupWnd>(p.go)?.OnLeavePopup();
		UnityEngine.Object.DestroyImmediate(p.go);
		p.close?.Invoke(result);
		if (popups.Count == 0 && queue.Count > 0)
			Open(queue.Dequeue());
	}

	public static bool IsPopupOpen(string popupName) => popups.Any(p => p.name == popupName);

	public static void ShowOverlay(string overlayName, object param)
	{
		overlay = SceneBuilder.Build(overlayName, SceneBuilder.FindType(overlayName + "Handler"));
		var h = Handler<IUIOverlay>(overlay);
		h.OnEnterUIOveray(param);
		h.DoDataExchange();
	}

	public static void CloseOverlay(string overlayName)
	{
		if (!overlay || overlay.name != overlayName) return;
		Handler<IUIOverlay>(overlay)?.OnLeaveUIOveray();
		UnityEngine.Object.DestroyImmediate(overlay);
		overlay = null;
	}

	public static void Lock(string lockName = null) => IsLocked = true;
	public static void Unlock() => IsLocked = false;

	/// <summary>Sends method (with param, if given) to the live handler of type T.</summary>
	public static void SendMessage<T>(string methodName, object param = null) where T : MonoBehaviour
	{
		var target = Handlers().OfType<T>().FirstOrDefault();
		if (target == null) return;
		if (param == null) Engine.Message(target, methodName);
		else Engine.Message(target, methodName, param);
	}

	/// <summary>The live handlers, top first: popups, then the overlay, then the scene.</summary>
	public static IEnumerable<MonoBehaviour> Handlers()
	{
		foreach (var p in Enumerable.Reverse(popups))
			if (p.go) yield return p.go.GetComponent<IPopupWnd>() as MonoBehaviour;
		if (overlay) yield return overlay.GetComponent<IUIOverlay>() as MonoBehaviour;
		if (scene) yield return scene.GetComponent<IGameScene>() as MonoBehaviour;
	}

	/// <summary>The phone's back button: OnEscape on the top popup, else on the scene.</summary>
	public static void Escape()
	{
		if (!EnableAndroidEscapeEvent || IsLocked) return;
		var top = popups.Count > 0 ? popups[popups.Count - 1].go.GetComponent<IPopupWnd>() as MonoBehaviour
			: scene ? scene.GetComponent<IGameScene>() as MonoBehaviour : null;
		if (top != null) Engine.Message(top, "OnEscape");
	}
}
