// Stand-in for Unity's player loop: objects, messages, coroutines, deferred Destroy, frames of 1/60 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
		static bool endOfFrame;

		public static int frameCount;
		public static float time;
		public static string SaveDir = "save";
		public static int Seed;
		public static bool Online = true;
		public static bool QuitRequested;
		public static TextWriter Output = Console.Out;
		public static readonly List<string> Errors = new List<string>();
		/// <summary>Runs once a frame after Update and coroutines (tweens step here).</summary>
		public static event Action OnFrame;
		/// <summary>Runs on Reset, so stand-ins forget their state.</summary>
		public static event Action OnReset;

		public static void Log(string line) => Output.WriteLine(line);

		public static void Reset()
		{
			foreach (var g in objects.ToArray()) g.destroyed = true;
			objects.Clear(); coroutines.Clear(); toDestroy.Clear(); Errors.Clear();
			frameCount = 0; time = 0; QuitRequested = false; Online = true;
			Random.Init(Seed);
			PlayerPrefs.Load();
			Input.Clear();
			OnReset?.Invoke();
		}

		internal static void Register(GameObject g) => objects.Add(g);
		public static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed).ToList();
		public static IEnumerable<GameObject> Roots() => AllObjects().Where(g => g.transform.parent == null);

		public static void Run(float seconds)
		{
			int n = Mathf.RoundToInt(seconds / FrameTime);
			for (int i = 0; i < n && !QuitRequested; i++) Frame();
		}

		public static void Frame()
		{
			frameCount++;
			// Game time advances a fixed 1/60 s per frame, so frame 120 is at exactly 2 s, where
			// Unity's frames vary in length; Frame itself sends only Start and Update, and no
			// FixedUpdate, LateUpdate or OnGUI, which Unity calls each frame.
			time = frameCount * FrameTime;
			var live = objects.Where(g => !g.destroyed && g.activeInHierarchy)
				.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
			foreach (var b in live)
				if (!b.started && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Message(b, "Start"); }
			foreach (var b in live)
				if (b.isActiveAndEnabled && !b.destroyed) Message(b, "Update");
			StepCoroutines();
			OnFrame?.Invoke();
			endOfFrame = true;
			StepCoroutines();
			endOfFrame = false;
			foreach (var d in toDestroy.Where(d => d.at <= time).ToList())
			{
				toDestroy.Remove(d);
				DestroyNow(d.obj);
			}
			Input.EndFrame();
		}

		// ---- messages and activation ----
		static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

		public static object Message(Object target, string method, params object[] args)
		{
			var key = (target.GetType(), method, args.Length);
			if (!messages.TryGetValue(key, out MethodInfo m))
				for (var t = key.Item1; t != null && m == null; t = t.BaseType)
					messages[key] = m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
			if (m == null) return null;
			try
			{
				var result = m.Invoke(target, args);
				if (result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, null);
				return result;
			}
			catch (TargetInvocationException ex) { Report(ex.InnerException); return null; }
		}

		public static void Report(Exception ex)
		{
			string line = "[exception] " + ex.GetType().Name + ": " + ex.Message + " " +
				ex.StackTrace?.Split('\n').Select(s => s.Trim()).FirstOrDefault(s => s.Contains(".cs:"));
			Errors.Add(line);
			Log(line);
		}

		internal static void Awaken(Behaviour b)
		{
			if (b.awoken) return;
			b.awoken = true;
			Message(b, "Awake");
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Message(b, "OnEnable");
		}

		internal static void ActiveChanged(GameObject g, bool nowActive)
		{
			foreach (var c in g.components.OfType<Behaviour>().ToList())
			{
				if (nowActive) { if (!c.awoken) Awaken(c); else if (c.enabled) Message(c, "OnEnable"); }
				else
				{
					if (c.awoken && c.enabled) Message(c, "OnDisable");
					if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
				}
			}
			foreach (var child in g.transform.children.ToList())
				if (child.gameObject.selfActive) ActiveChanged(child.gameObject, nowActive);
		}

		// ---- destroy and clone ----
		internal static void ScheduleDestroy(Object obj, float at) => toDestroy.Add((obj, at));

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject g)
			{
				foreach (var child in g.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (var c in g.components.ToList()) DestroyComponent(c, g.activeInHierarchy);
				g.transform.SetParent(null, false);
				g.destroyed = true;
				objects.Remove(g);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				c.gameObject.components.Remove(c);
				DestroyComponent(c, c.gameObject.activeInHierarchy);
			}
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c is Behaviour b && b.awoken)
			{
				if (active && b.enabled) Message(b, "OnDisable");
				Message(b, "OnDestroy");
			}
			if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
			c.destroyed = true;
		}

		internal static GameObject Clone(GameObject original, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			var copy = CloneTree(original, map);
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
				CopyFields(pair.Key, pair.Value, map);
			copy.name = original.name + "(Clone)";
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = original.transform.localPosition;
			if (original.selfActive) copy.SetActive(true);
			return copy;
		}

		static GameObject CloneTree(GameObject o, Dictionary<Object, Object> map)
		{
			var g = new GameObject(o.name) { tag = o.tag, layer = o.layer };
			g.selfActive = false;
			map[o] = g; map[o.transform] = g.transform;
			g.transform.localPosition = o.transform.localPosition;
			g.transform.localScale = o.transform.localScale;
			g.transform.localEulerAngles = o.transform.localEulerAngles;
			foreach (var c in o.components.Where(c => !(c is Transform)))
			{
				var n = (Component)Activator.CreateInstance(c.GetType());
				g.Attach(n);
				map[c] = n;
			}
			foreach (var child in o.transform.children)
			{
				var cg = CloneTree(child.gameObject, map);
				cg.selfActive = child.gameObject.selfActive;
				cg.transform.SetParent(g.transform, false);
			}
			return g;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
			// The walk stops at UnityEngine types, so built-in component state such as a
			// BoxCollider's size or a Camera's orthographicSize stays at its defaults in the copy,
			// while all fields of other classes are copied, serialized or not; Unity's Instantiate
			// copies the serialized state of both.
			for (var t = from.GetType(); t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(from);
					if (v is Object u && map.TryGetValue(u, out var mapped)) v = mapped;
					f.SetValue(to, v);
				}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, routine = routine, methodName = name };
			if (routine == null || !owner.gameObject.activeInHierarchy)
			{
				Log("[error] Coroutine couldn't be started because " + owner.name + " is inactive");
				c.done = true;
				return c;
			}
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var c in coroutines.Where(c => c.owner == (object)owner && match(c)).ToList())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		static void StepCoroutines()
		{
			foreach (var c in coroutines.ToList())
				if (!c.done && (c.waiting == null || c.waiting())) Step(c);
		}

		static void Step(Coroutine c)
		{
			c.waiting = null;
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Report(ex); more = false; c.stack.Clear(); }
				if (c.done) return;
				if (!more)
				{
					if (c.stack.Count > 0) c.stack.Pop();
					if (c.stack.Count == 0) { c.done = true; coroutines.Remove(c); return; }
					continue;
				}
				object y = top.Current;
				int f = frameCount;
				switch (y)
				{
					case IEnumerator nested: c.stack.Push(nested); continue;
					case WaitForSeconds w: float until = time + w.seconds; c.waiting = () => time >= until - 1e-4f && frameCount > f; return;
					case WaitForEndOfFrame _: c.waiting = () => endOfFrame || frameCount > f; return;
					case Coroutine other: c.waiting = () => other.done; return;
					default: c.waiting = () => frameCount > f; return;
				}
			}
		}
	}

	public static class Time
	{
		public static float deltaTime => Engine.FrameTime;
		public static float time => Engine.time;
		/// <summary>
		/// Real time equals game time here, so it stands still between frames; in Unity
		/// realtimeSinceStartup follows the wall clock.
		/// </summary>
		public static float realtimeSinceStartup => Engine.time;
		public static int frameCount => Engine.frameCount;
	}

	public static class Random
	{
		static System.Random rng = new System.Random(0);
		/// <summary>
		/// Reset reseeds from Engine.Seed, so each run draws the same numbers, where Unity seeds
		/// its generator differently at each launch.
		/// </summary>
		internal static void Init(int seed) => rng = new System.Random(seed);
		public static int Range(int min, int max) => max > min ? min + rng.Next(max - min) : min;
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static float value => (float)rng.NextDouble();
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Log("[log] " + message);
		public static void LogWarning(object message) => Engine.Log("[warning] " + message);
		public static void LogError(object message) => Engine.Log("[error] " + message);
	}
}
