/*
 * Drives the game headlessly from text commands. It fixes the culture, creates a persistent-data
 * folder under the temp directory, registers the code-built scenes and loads Boot. Then it reads
 * standard input one line at a time and splits each line on spaces. Blank lines and lines starting
 * with '#' are skipped, and the rest go to Execute, which turns each into EngineHost calls. The
 * loop ends at end of input, on "quit", or once EngineHost.QuitRequested is set.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The start: does Unity's part. Boots the game, then reads commands from standard input, one a line.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			// Invariant culture lets float.Parse read "1.5" the same on any machine locale, and
			// keeps printed numbers stable.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "renvirel-host");
			Directory.CreateDirectory(EngineHost.PersistentDataPath);
			// Registering first gives LoadLevelNow a builder to find for "Boot".
			Scenes.Register();
			EngineHost.LoadLevelNow("Boot");

			string line;
			while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
			{
				string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0].StartsWith("#"))
				{
					continue;
				}
				// Echoing only when input is redirected makes a piped script's output show each
				// command next to its results.
				if (Console.IsInputRedirected)
				{
					Console.WriteLine("> " + line.Trim());
				}
				if (words[0] == "quit")
				{
					break;
				}
				try
				{
					// Only format, index and argument errors are caught, so a bad line prints "?"
					// and the loop goes on. A missing word, such as "run" with no seconds,
					// surfaces as IndexOutOfRangeException.
					Execute(words, line.Trim());
				}
				catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
				{
					Console.WriteLine("? " + ex.Message + " (commands: load run key hold release mouse tilt click send gui place show screen quit)");
				}
			}
		}

		/// <summary>
		/// One frame at 30 fps, about 0.0333 s. This is the step for every single-frame advance and
		/// for run.
		/// </summary>
		private const float frame = 1f / 30f;

		private static void Execute(string[] w, string line)
		{
			switch (w[0])
			{
				case "load":
					// load, key and gui advance one frame so the effect shows before the next
					// command. hold, release, mouse and tilt do not advance time.
					Application.LoadLevel(w[1]);
					EngineHost.Frame(frame);
					break;
				case "run":
					EngineHost.Run(float.Parse(w[1]), frame);
					break;
				case "key":
					EngineHost.PressKey(Enum.Parse<KeyCode>(w[1], true));
					EngineHost.Frame(frame);
					break;
				case "hold":
					EngineHost.HoldKey(Enum.Parse<KeyCode>(w[1], true));
					break;
				case "release":
					EngineHost.ReleaseKey(Enum.Parse<KeyCode>(w[1], true));
					break;
				case "mouse":
					// The fourth word is optional: "down" gives true, any other word gives false,
					// and no word passes null.
					EngineHost.SetMouse(float.Parse(w[1]), float.Parse(w[2]), w.Length > 3 ? w[3] == "down" : (bool?)null);
					break;
				case "tilt":
					EngineHost.SetTilt(new Vector3(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3])));
					break;
				case "click":
					GameObject target = Find(w[1]);
					if (target == null || !target.activeInHierarchy)
					{
						Console.WriteLine("? " + w[1] + " is not an active object");
						break;
					}
					EngineHost.Click(target);
					break;
				case "send":
					// A missing object just prints Find's message, and no message is sent.
					Find(w[1])?.SendMessage(w[2]);
					break;
				case "gui":
					// Substring(4) drops "gui " from the trimmed line, so a label with spaces
					// stays whole: "gui Start Game" becomes "Start Game".
					EngineHost.PressGui(line.Substring(4).Trim());
					EngineHost.Frame(frame);
					break;
				case "place":
					Transform t = Find(w[1])?.transform;
					if (t == null) break;
					// Every word after the name is parsed. Fewer than three numbers throws
					// IndexOutOfRange, and six or more also set the rotation in Euler degrees, as
					// in "place Car 0 1 2 0 90 0".
					float[] v = w.Skip(2).Select(float.Parse).ToArray();
					t.position = new Vector3(v[0], v[1], v[2]);
					if (v.Length >= 6)
					{
						t.rotation = Quaternion.Euler(v[3], v[4], v[5]);
					}
					break;
				case "show":
					GameObject go = Find(w[1]);
					if (go != null)
					{
						Console.WriteLine(Describe(go));
					}
					break;
				case "screen":
					foreach (string drawn in EngineHost.LastScreen)
					{
						Console.WriteLine("  " + drawn);
					}
					break;
				default:
					throw new ArgumentException("unknown command " + w[0]);
			}
		}

		/// <summary>
		/// Find reports the miss itself, so callers only need to skip on null.
		/// </summary>
		private static GameObject Find(string path)
		{
			GameObject go = EngineHost.FindPath(path);
			if (go == null)
			{
				Console.WriteLine("? no object " + path);
			}
			return go;
		}

		/// <summary>
		/// Active state, position, and the text, sprite or camera state an object has.
		/// </summary>
		public static string Describe(GameObject go)
		{
			string s = go.name + ": " + (go.activeInHierarchy ? "active" : "inactive") + " at " + go.transform.position;
			TextMesh text = go.GetComponent<TextMesh>();
			if (text != null)
			{
				s += ", text \"" + text.text + "\"";
			}
			SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
			if (sprite != null)
			{
				s += ", sprite " + (sprite.sprite != null ? sprite.sprite.name : "none");
			}
			Camera camera = go.GetComponent<Camera>();
			if (camera != null)
			{
				s += ", camera " + (camera.enabled ? "on" : "off");
			}
			return s;
		}
	}
}
