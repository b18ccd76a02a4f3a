// Stand-in for Unity's runtime services (Time, Input, Application, PlayerPrefs, Debug, Screen,
// KeyCode) and the host side of the player (Host): the host registers scenes and layers, sets the
// input, and runs the game one frame of 1/60 s at a time. Player prefs are kept in memory and
// written to a plain text file by Save when the host names one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 1f / 60f;
		static float fixedTime;

		/// <summary>Every line the game prints: scene loads, texts, sprites, spawns, logs.</summary>
		public static event Action<string> Output;

		internal static void Print(string line) => Output?.Invoke(line);

		/// <summary>Seconds of real time since the start, one frame being 1/60 s.</summary>
		public static float Clock => Engine.frame * FrameTime;

		public static void RegisterScene(string name, Action build) => Application.scenes.Add((name, build));

		public static void RegisterLayer(string name, int layer) => LayerMask.layers[name] = layer;

		/// <summary>Empties the world, the prefs and the input, and reseeds Random.</summary>
		public static void Reset()
		{
			Output = null;
			foreach (GameObject go in Engine.objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) Engine.Destroy(go);
			Engine.Purge();
			Engine.frame = 0;
			fixedTime = 0;
			Application.scenes.Clear();
			Application.pending = -1;
			Application.loadedLevel = -1;
			Application.loadedLevelName = "";
			Application.quit = false;
			PlayerPrefs.values.Clear();
			PlayerPrefs.file = null;
			Time.timeScale = 1;
			Time.now = 0;
			Input.Clear();
			AudioListener.volume = 1;
			LayerMask.layers.Clear();
			Physics.ignored.Clear();
			Physics.contacts.Clear();
			GUILayout.drag = null;
			IAP.PayForTests(false);
			Random.Seed(1);
		}

		/// <summary>Reads the prefs file if there is one; Save writes it back.</summary>
		public static void UsePrefsFile(string path)
		{
			PlayerPrefs.file = path;
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				int eq = line.LastIndexOf('=');
				if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) PlayerPrefs.values[line.Substring(0, eq)] = v;
			}
		}

		public static IEnumerable<KeyValuePair<string, int>> Prefs => PlayerPrefs.values.OrderBy(p => p.Key, StringComparer.Ordinal);

		public static bool QuitRequested => Application.quit;

		/// <summary>The live object of that name, an active one first.</summary>
		public static GameObject Find(string name) =>
			Engine.objects.Where(o => !o.destroyed && o.name == name).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault();

		// ---- input, as the host's user gives it ----

		public static void KeyDown(KeyCode key)
		{
			Input.keys.Add(key);
			Input.pressedKeys.Add(key);
		}

		public static void KeyUp(KeyCode key) => Input.keys.Remove(key);

		public static void ButtonDown(string button) => Input.pressedButtons.Add(button);

		public static void SetAxis(string axis, float value) => Input.axes[axis] = value;

		public static void SetJoysticks(int count) => Input.joysticks = count;

		/// <summary>The value the user drags the next GUI slider to.</summary>
		public static void DragSlider(float value) => GUILayout.drag = value;

		/// <summary>
		/// One frame: a pending scene load, this frame's input, Start, the fixed steps with physics,
		/// Update, coroutines, OnGUI.
		/// </summary>
		public static void Frame()
		{
			Engine.frame++;
			if (Application.pending >= 0)
			{
				int index = Application.pending;
				Application.pending = -1;
				Engine.LoadScene(index);
			}
			Input.BeginFrame();
			Time.frameDelta = FrameTime * Time.timeScale;
			Time.now += Time.frameDelta;
			Engine.RunStarts();
			fixedTime += Time.frameDelta;
			while (fixedTime >= Physics.Step - 1e-6f)
			{
				fixedTime -= Physics.Step;
				Time.inFixed = true;
				Engine.CallAll("FixedUpdate");
				Physics.Simulate();
				Time.inFixed = false;
			}
			Engine.CallAll("Update");
			Engine.RunCoroutines();
			Engine.CallAll("OnGUI");
			Input.EndFrame();
			Engine.Purge();
		}
	}

	public static class Time
	{
		internal static float frameDelta, now;
		internal static bool inFixed;

		public static float deltaTime => inFixed ? Physics.Step : frameDelta;
		public static float time => now;
		public static float timeScale { get; set; } = 1;
	}

	public enum KeyCode
	{
		None, Space, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, L, P, Alpha1, Alpha2, Alpha3
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), pressedKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<string> pressedButtons = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static int joysticks = 1;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<string> buttonsDown = new HashSet<string>();

		internal static void BeginFrame()
		{
			keysDown.UnionWith(pressedKeys);
			pressedKeys.Clear();
			buttonsDown.UnionWith(pressedButtons);
			pressedButtons.Clear();
		}

		internal static void EndFrame()
		{
			keysDown.Clear();
			buttonsDown.Clear();
		}

		internal static void Clear()
		{
			keys.Clear();
			pressedKeys.Clear();
			pressedButtons.Clear();
			axes.Clear();
			EndFrame();
			joysticks = 1;
		}

		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
		public static float GetAxis(string axisName) => GetAxisRaw(axisName);
		public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;

		public static string[] GetJoystickNames() =>
			Enumerable.Range(1, joysticks).Select(i => "Joystick " + i).ToArray();
	}

	public static class Application
	{
		internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static int pending = -1;
		internal static bool quit;

		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>Takes effect at the start of the next frame.</summary>
		public static void LoadLevel(int index)
		{
			if (index < 0 || index >= scenes.Count)
				Host.Print($"Level '{index}' couldn't be loaded because it has not been added to the build settings.");
			else
				pending = index;
		}

		public static void LoadLevel(string name)
		{
			int index = scenes.FindIndex(s => s.name == name);
			if (index < 0)
				Host.Print($"Level '{name}' (-1) couldn't be loaded because it has not been added to the build settings.");
			else
				pending = index;
		}

		public static void Quit()
		{
			quit = true;
			Host.Print("quit");
		}

		/// <summary>Only records the address; nothing is opened.</summary>
		public static void OpenURL(string url) => Host.Print("url " + url);
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();
		internal static string file;

		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => values[key] = value;
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) => values.Remove(key);
		public static void DeleteAll() => values.Clear();

		public static void Save()
		{
			if (file != null) File.WriteAllLines(file, Host.Prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Host.Print(message?.ToString() ?? "Null");
	}

	public static class Screen
	{
		public static int width => 1280;
		public static int height => 720;
	}
}
