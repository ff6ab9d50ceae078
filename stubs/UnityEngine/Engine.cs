// A stand-in for the Unity engine: the frame loop, time, input, prefs and quitting, with the host calls
// that the start and the tests use to drive them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// The host's side of the engine: one frame step and a reset.
	/// </summary>
	public static class Engine {
		internal static List<Component> components = new List<Component>();
		internal static List<GameObject> doomed = new List<GameObject>();
		static List<Routine> routines = new List<Routine>();
		static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static int frame;

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public int frame;
			public float until;
		}

		/// <summary>
		/// Runs one frame: time, physics, Start, Update, coroutines, LateUpdate, then the frame's
		/// destroys. Behaviours created during the frame wait for the next.
		/// </summary>
		public static void Step(float seconds) {
			frame++;
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			int n = components.Count;
			for (int i = 0; i < n; i++) {
				(components[i] as Rigidbody2D)?.Simulate();
			}
			for (int i = 0; i < n; i++) {
				if (components[i] is MonoBehaviour b && !b.started && Runs(b)) {
					b.started = true;
					Send(b, "Start");
				}
			}
			Send(n, "Update");
			foreach (var r in routines.ToList()) {
				if (r.owner.destroyed) {
					routines.Remove(r);
				}
				else if (r.frame < frame && Time.time >= r.until) {
					Advance(r);
				}
			}
			Send(n, "LateUpdate");
			foreach (var g in doomed) {
				Kill(g);
				g.transform.Link(null);
			}
			doomed.Clear();
			components.RemoveAll(c => c.destroyed);
			Input.EndFrame();
		}

		/// <summary>
		/// Empties the scene and sets time to 0 and timeScale to 1.
		/// </summary>
		public static void Reset() {
			components.Clear();
			doomed.Clear();
			routines.Clear();
			Time.time = 0;
			Time.timeScale = 1;
			Camera.mainCamera = null;
			Input.Reset();
			Application.isQuitting = false;
			AudioSource.played.Clear();
		}

		static bool Runs(MonoBehaviour b) {
			return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
		}

		static void Send(int n, string message) {
			for (int i = 0; i < n; i++) {
				if (components[i] is MonoBehaviour b && b.started && Runs(b)) {
					Send(b, message);
				}
			}
		}

		/// <summary>
		/// Messages are found by name on the class or a base class, private ones included.
		/// </summary>
		static void Send(MonoBehaviour b, string message) {
			var key = (b.GetType(), message);
			if (!messages.TryGetValue(key, out var method)) {
				for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					method = t.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				messages[key] = method;
			}
			method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		internal static void Enable(MonoBehaviour b, bool on) {
			if (on && !b.awoken) {
				b.awoken = true;
				Send(b, "Awake");
			}
			if (b.awoken && b.enabled) {
				Send(b, on ? "OnEnable" : "OnDisable");
			}
		}

		/// <summary>
		/// Called when the object's activeInHierarchy changes.
		/// </summary>
		internal static void Activate(GameObject g, bool on) {
			foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) {
				Enable(b, on);
			}
			foreach (Transform child in g.transform) {
				if (child.gameObject.activeSelf) {
					Activate(child.gameObject, on);
				}
			}
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) {
			var r = new Routine { owner = owner, body = body };
			routines.Add(r);
			Advance(r);
		}

		static void Advance(Routine r) {
			r.frame = frame;
			if (!r.body.MoveNext()) {
				routines.Remove(r);
				return;
			}
			r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
		}

		static void Kill(GameObject g) {
			g.destroyed = true;
			foreach (var c in g.components) {
				c.destroyed = true;
			}
			foreach (var child in g.transform.children) {
				Kill(child.gameObject);
			}
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public enum KeyCode {
		A,
		D,
		S,
		W,
		Escape
	}

	/// <summary>
	/// The host presses and releases keys and buttons: Down and Up hold for the frame of the change
	/// only, a scroll for one frame.
	/// </summary>
	public static class Input {
		static HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
		static float scroll;

		public static Vector3 mousePosition { get; set; }

		public static float GetAxis(string axisName) {
			return axisName == "Mouse ScrollWheel" ? scroll : 0;
		}

		public static bool GetKey(KeyCode key) {
			return held.Contains((int)key);
		}

		public static bool GetKeyDown(KeyCode key) {
			return down.Contains((int)key);
		}

		public static bool GetKeyUp(KeyCode key) {
			return up.Contains((int)key);
		}

		public static bool GetMouseButton(int button) {
			return held.Contains(-1 - button);
		}

		public static bool GetMouseButtonDown(int button) {
			return down.Contains(-1 - button);
		}

		public static void SetKey(KeyCode key, bool pressed) {
			Set((int)key, pressed);
		}

		public static void SetMouseButton(int button, bool pressed) {
			Set(-1 - button, pressed);
		}

		public static void Scroll(float amount) {
			scroll = amount;
		}

		static void Set(int code, bool pressed) {
			if (pressed ? held.Add(code) : held.Remove(code)) {
				(pressed ? down : up).Add(code);
			}
		}

		internal static void EndFrame() {
			down.Clear();
			up.Clear();
			scroll = 0;
		}

		internal static void Reset() {
			EndFrame();
			held.Clear();
			mousePosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Kept in a plain text file of key=value lines; path is where it lies.
	/// </summary>
	public static class PlayerPrefs {
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "prefs.txt");
		static string loadedPath;
		static Dictionary<string, float> values = new Dictionary<string, float>();

		public static float GetFloat(string key) {
			Load();
			return values.TryGetValue(key, out var value) ? value : 0;
		}

		public static void SetFloat(string key, float value) {
			Load();
			values[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
		}

		static void Load() {
			if (loadedPath == path) {
				return;
			}
			loadedPath = path;
			values.Clear();
			if (File.Exists(path)) {
				foreach (var line in File.ReadAllLines(path)) {
					int i = line.LastIndexOf('=');
					values[line.Substring(0, i)] = float.Parse(line.Substring(i + 1), CultureInfo.InvariantCulture);
				}
			}
		}
	}

	public static class Application {
		/// <summary>
		/// Set by Quit; the host reads it to stop.
		/// </summary>
		public static bool isQuitting { get; internal set; }

		public static void Quit() {
			isQuitting = true;
		}
	}

	public static class Screen {
		public static int width {
			get { return 1280; }
		}

		public static int height {
			get { return 720; }
		}
	}
}
