// Stand-in for the Unity engine: logging, application, saved prefs, input, screen, time, immediate-mode GUI.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message, Object context = null) { EngineHost.Print(message?.ToString()); }
		public static void LogWarning(object message, Object context = null) { EngineHost.Print("Warning: " + message); }
		public static void LogError(object message, Object context = null) { EngineHost.Print("Error: " + message); }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";

		public static string persistentDataPath
		{
			get { return EngineHost.PersistentDataPath; }
		}

		/// <summary>Loads the scene at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			EngineHost.pendingLevel = name;
		}

		public static void OpenURL(string url)
		{
			EngineHost.Print("OpenURL: " + url);
		}

		public static void Quit()
		{
			EngineHost.Print("Application.Quit");
			EngineHost.QuitRequested = true;
		}
	}

	/// <summary>Kept in memory for the life of the process.</summary>
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
	}

	public enum KeyCode
	{
		None,
		Space,
		Escape,
		L,
		UpArrow,
		DownArrow,
		LeftArrow,
		RightArrow
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> heldThisFrameOnly = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }
		public static Vector3 acceleration { get; internal set; }
		internal static bool mouseDown;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		/// <summary>
		/// Only the left button (0) is tracked in this stub, while Unity also reports the right and
		/// middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is always 800 by 600 here, while Unity reports the real display or window
		/// size, so drag ranges that are scaled to the screen use these numbers.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1;
		internal static int frameCount;
	}

	public static class GUI
	{
		public static bool Button(Rect position, string text)
		{
			EngineHost.drawn.Add("[" + text + "]");
			if (EngineHost.pressedGui != text) return false;
			EngineHost.pressedGui = null;
			return true;
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			EngineHost.drawn.Add(text);
		}
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUIStyleState
	{
		public Color textColor = Color.white;
	}

	public static class Resources
	{
		/// <summary>Nothing is loaded, so nothing is unloaded.</summary>
		public static void UnloadUnusedAssets()
		{
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; }

		public static TextAsset FromFile(string path)
		{
			return new TextAsset(File.ReadAllText(path)) { name = Path.GetFileNameWithoutExtension(path) };
		}
	}
}
