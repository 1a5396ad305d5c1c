// Stand-in for Unity's device and scene services: input, prefs, screen, camera, physics, animation timing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum KeyCode { None, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0, Mouse1 }

	public static class Input
	{
		static readonly bool[] held = new bool[2], down = new bool[2], up = new bool[2];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static bool multiTouchEnabled;

		/// <summary>
		/// Only buttons 0 and 1 exist here: button 2 throws IndexOutOfRangeException, where Unity
		/// reads it as the middle button.
		/// </summary>
		public static bool GetMouseButton(int b) => held[b];
		public static bool GetMouseButtonDown(int b) => down[b];
		public static bool GetMouseButtonUp(int b) => up[b];
		public static bool GetKey(KeyCode k) => keys.Contains(k) || (k == KeyCode.Mouse0 && held[0]) || (k == KeyCode.Mouse1 && held[1]);

		// the player's finger: press, move, release, and keys held for one frame
		public static void Press(float x, float y, int button) { mousePosition = new Vector3(x, y, 0); held[button] = down[button] = true; }
		public static void Move(float x, float y) => mousePosition = new Vector3(x, y, 0);
		public static void Release() { for (int b = 0; b < 2; b++) if (held[b]) { held[b] = false; up[b] = true; } }
		public static void Key(KeyCode k) => keys.Add(k);
		internal static void EndFrame() { Array.Clear(down); Array.Clear(up); keys.Clear(); }
		internal static void Clear() { EndFrame(); Array.Clear(held); mousePosition = Vector3.zero; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string File => Path.Combine(Engine.SaveDir, "PlayerPrefs.json");
		static Dictionary<string, JsonElement> Values { get { if (values == null) Load(); return values; } }

		internal static void Load()
		{
			values = System.IO.File.Exists(File)
				? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File))
				: new Dictionary<string, JsonElement>();
		}
		public static void Save()
		{
			Directory.CreateDirectory(Engine.SaveDir);
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values,
				new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
		}
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void SetInt(string key, int value) => Values[key] = JsonSerializer.SerializeToElement(value);
		public static void SetString(string key, string value) => Values[key] = JsonSerializer.SerializeToElement(value);
		public static int GetInt(string key, int defaultValue = 0) =>
			Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") =>
			Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 640 by 1136 whatever the window; Unity reports the real
		/// resolution.
		/// </summary>
		public static int width => 640;
		public static int height => 1136;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5.68f;
		public float nearClipPlane = 0.3f;
		public float aspect => (float)Screen.width / Screen.height;
		/// <summary>
		/// The first Camera found counts as main, tagged or not; Unity's Camera.main is the first
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main => Object.FindObjectOfType<Camera>();
		float Unit => 2 * orthographicSize / Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// The mapping treats the camera as orthographic and unrotated: with size 5.68, one
			// pixel is 2 × 5.68 / 1136 = 0.01 units, so pixel (420, 568) lands 1 unit right of the
			// camera; Unity also applies the camera's rotation and, for perspective cameras, the
			// projection.
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * Unit, c.y + (p.y - Screen.height / 2f) * Unit, c.z + p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
	}

	public class Collider : Behaviour
	{
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
	}

	public static class Physics
	{
		/// <summary>The active enabled box colliders whose world box holds the ray's x and y, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray) => Engine.AllObjects().Where(g => g.activeInHierarchy)
			.SelectMany(g => g.components.OfType<BoxCollider>()).Where(c => c.enabled)
			.Where(c => { var b = c.bounds; return ray.origin.x >= b.min.x && ray.origin.x <= b.max.x && ray.origin.y >= b.min.y && ray.origin.y <= b.max.y; })
			.Select(c => new RaycastHit { collider = c, distance = Math.Abs(c.bounds.center.z - ray.origin.z) })
			.OrderBy(h => h.distance).ToArray();
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime;
	}

	/// <summary>Plays a named state of its clip's length; normalizedTime grows with game time.</summary>
	public class Animator : Behaviour
	{
		public float length = 1f; // the clip's length in seconds, as its scene file would give it
		float start;
		public void Play(string stateName) { start = Time.time; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			new AnimatorStateInfo { normalizedTime = (Time.time - start) / length };
	}

	/// <summary>Lives for its duration after Play.</summary>
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		float end = -1;
		public void Play() => end = Time.time + duration;
		public void Stop() => end = -1;
		public bool isPlaying => Time.time < end;
		public bool IsAlive() => isPlaying;
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English, Korean, Unknown }

	public static class Application
	{
		public static NetworkReachability internetReachability =>
			Engine.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		// the phone's language setting: the process's culture (LANG)
		public static SystemLanguage systemLanguage => System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName switch
		{
			"ko" => SystemLanguage.Korean, "en" => SystemLanguage.English, _ => SystemLanguage.Unknown
		};
		public static int targetFrameRate;
		public static void Quit() { Engine.Log("[app] quit"); Engine.QuitRequested = true; }
	}

	public static class Handheld
	{
		public static void StopActivityIndicator() { }
	}
}
namespace UnityEngine.SceneManagement { }
