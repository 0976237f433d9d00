using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Phoenix;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Each test starts from a fresh engine, fresh static state of the game and the plugins, and a temp
	/// persistentDataPath; scenes are the host's own builders.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		private static readonly string defaultSettings = Scenes.SettingsFile;
		private static readonly List<(FieldInfo Field, object Value)> initialStatics = new List<(FieldInfo, object)>();
		private readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		static GameTest()
		{
			foreach (Type type in typeof(PhoenixCore).Assembly.GetTypes().Concat(typeof(FuseSDK).Assembly.GetTypes()))
			{
				if (type.ContainsGenericParameters) continue;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!field.IsLiteral && !field.IsInitOnly) initialStatics.Add((field, Copy(field.GetValue(null))));
				}
			}
		}

		private static object Copy(object value)
		{
			return value is ICollection && value.GetType().IsGenericType ? Activator.CreateInstance(value.GetType(), value) : value;
		}

		protected GameTest()
		{
			Fresh();
		}

		/// <summary>Forgets everything: engine, statics of the game and the plugins, prefs.</summary>
		protected void Fresh()
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			foreach (var (field, value) in initialStatics)
			{
				field.SetValue(null, Copy(value));
			}
			EngineHost.Reset();
			EngineHost.Echo = false;
			Directory.CreateDirectory(dataPath);
			EngineHost.PersistentDataPath = dataPath;
			Scenes.SettingsFile = defaultSettings;
			Scenes.Register();
		}

		public void Dispose()
		{
			Directory.Delete(dataPath, true);
		}

		/// <summary>Starts the game as the host does and waits for the main menu.</summary>
		protected static void Boot()
		{
			EngineHost.LoadLevelNow("Boot");
			Run(2);
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		/// <summary>Boots and presses Play on the main menu.</summary>
		protected static void StartDarts()
		{
			Boot();
			EngineHost.Click(Find("MainMenu/Play"));
			Run(0.2f);
			Assert.Equal("Darts", Application.loadedLevelName);
		}

		/// <summary>Boots with these settings in place of the shipped file.</summary>
		protected void BootWith(string props)
		{
			Scenes.SettingsFile = Path.Combine(dataPath, "settings.xml");
			File.WriteAllText(Scenes.SettingsFile, "<Phoenix><Configuration>" + props + "</Configuration></Phoenix>");
			EngineHost.LoadLevelNow("Boot");
			Run(12);
		}

		protected static string Prop(string name, string value)
		{
			return "<prop name=\"" + name + "\" value=\"" + value + "\"/>";
		}

		protected static void Load(string scene)
		{
			Application.LoadLevel(scene);
			Run(2f / 30f);
		}

		protected static void Run(float seconds)
		{
			EngineHost.Run(seconds);
		}

		protected static GameObject Find(string path)
		{
			return EngineHost.FindPath(path);
		}

		protected static T Get<T>(string path)
		{
			return Find(path).GetComponent<T>();
		}

		protected static void Click(string path)
		{
			EngineHost.Click(Find(path));
		}

		protected static string Text(string path)
		{
			return Get<TextMesh>(path).text;
		}

		protected static bool Active(string path)
		{
			return Find(path).activeInHierarchy;
		}

		/// <summary>Whether a printed line contains this text, counting from line 'from'.</summary>
		protected static bool Logged(string text, int from = 0)
		{
			return EngineHost.Output.Skip(from).Any(line => line.Contains(text));
		}

		protected static int Mark()
		{
			return EngineHost.Output.Count;
		}

		protected static void NoErrors()
		{
			Assert.DoesNotContain(EngineHost.Output, line => line.StartsWith("Error:"));
		}
	}
}
