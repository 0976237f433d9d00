// Stand-in for the Unity engine: the player loop. The host (example/Host) registers scene builders,
// feeds input and runs frames; everything Unity would call on scripts is called from here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Object> destroyQueue = new List<Object>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly List<string> sceneOrder = new List<string>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();
		internal static readonly List<string> drawn = new List<string>();
		internal static string pendingLevel;
		internal static string pressedGui;
		private static bool building;

		/// <summary>Every line the game printed (Debug.Log and friends), in order.</summary>
		public static readonly List<string> Output = new List<string>();

		/// <summary>Whether printed lines also go to the console.</summary>
		public static bool Echo = true;

		public static bool QuitRequested { get; internal set; }

		public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-persistent");

		/// <summary>The buttons ([label]) and labels the GUI drew in the last frame.</summary>
		public static IReadOnlyList<string> LastScreen { get; private set; } = new List<string>();

		public static void RegisterScene(string name, Action builder)
		{
			scenes[name] = builder;
			if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
		}

		/// <summary>Destroys everything and forgets input, time, prefs and output: a fresh engine.</summary>
		public static void Reset(int seed = 0)
		{
			foreach (GameObject go in objects) go.destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			Output.Clear();
			PlayerPrefs.values.Clear();
			Input.held.Clear();
			Input.pressed.Clear();
			Input.heldThisFrameOnly.Clear();
			Input.mouseDown = false;
			Input.mousePosition = Vector3.zero;
			Input.acceleration = Vector3.zero;
			Time.timeScale = 1;
			Time.time = Time.timeSinceLevelLoad = Time.deltaTime = 0;
			Time.frameCount = 0;
			LastScreen = new List<string>();
			pendingLevel = pressedGui = null;
			QuitRequested = false;
			Application.loadedLevelName = "";
			Random.Seed(seed);
		}

		/// <summary>Loads a scene now: drops every object not kept across loads and runs the scene's builder.</summary>
		public static void LoadLevelNow(string name)
		{
			if (!scenes.TryGetValue(name, out Action builder))
			{
				Print("Error: no scene named " + name);
				return;
			}
			foreach (GameObject root in objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList()) DestroyNow(root);
			int firstNew = components.Count;
			building = true;
			try { builder(); }
			finally { building = false; }
			Application.loadedLevelName = name;
			Time.timeSinceLevelLoad = 0;
			foreach (Component c in components.Skip(firstNew).ToList())
			{
				if (c.gameObject.activeInHierarchy) Wake(c);
			}
			if (Time.frameCount == 0) return;
			foreach (Component c in LiveComponents().Where(c => c.gameObject.activeInHierarchy).ToList())
			{
				Send(c, "OnLevelWasLoaded", sceneOrder.IndexOf(name));
			}
		}

		/// <summary>One frame of dt seconds (scaled by Time.timeScale).</summary>
		public static void Frame(float dt)
		{
			Time.frameCount++;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;

			foreach (Behaviour b in Live<Behaviour>())
			{
				if (!IsRunning(b) || b.started) continue;
				b.started = true;
				Send(b, "Start");
			}
			// FixedUpdate runs exactly once per frame with that frame's scaled deltaTime, whereas
			// Unity steps it at a fixed interval, zero or several times in a frame.
			Broadcast("FixedUpdate");
			foreach (Rigidbody body in LiveComponents().OfType<Rigidbody>().Where(r => r.gameObject.activeInHierarchy).ToList())
			{
				// Bodies only move along their velocity: gravity, collisions and angularVelocity
				// are never applied here, unlike Unity's physics.
				body.transform.position += body.velocity * Time.deltaTime;
			}
			Broadcast("Update");
			RunCoroutines();
			Broadcast("LateUpdate");
			drawn.Clear();
			Broadcast("OnGUI");
			LastScreen = drawn.ToList();

			foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
			destroyQueue.Clear();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(level);
			}

			Input.pressed.Clear();
			foreach (KeyCode key in Input.heldThisFrameOnly) Input.held.Remove(key);
			Input.heldThisFrameOnly.Clear();
			pressedGui = null;
		}

		public static void Run(float seconds, float dt = 1f / 30f)
		{
			for (int i = 0, n = (int)Math.Round(seconds / dt); i < n && !QuitRequested; i++) Frame(dt);
		}

		// ---- input, set by the host ----

		public static void PressKey(KeyCode key)
		{
			if (!Input.held.Contains(key)) Input.heldThisFrameOnly.Add(key);
			HoldKey(key);
		}

		public static void HoldKey(KeyCode key)
		{
			if (Input.held.Add(key)) Input.pressed.Add(key);
		}

		public static void ReleaseKey(KeyCode key)
		{
			Input.held.Remove(key);
		}

		public static void SetMouse(float x, float y, bool? down = null)
		{
			Input.mousePosition = new Vector3(x, y, 0);
			if (down.HasValue) Input.mouseDown = down.Value;
		}

		public static void SetTilt(Vector3 acceleration)
		{
			Input.acceleration = acceleration;
		}

		/// <summary>The next GUI.Button with this label returns true (during the next frame).</summary>
		public static void PressGui(string label)
		{
			pressedGui = label;
		}

		/// <summary>A touch on the object, as Unity's mouse messages.</summary>
		public static void Click(GameObject go)
		{
			go.SendMessage("OnMouseDown");
			go.SendMessage("OnMouseUpAsButton");
			go.SendMessage("OnMouseUp");
		}

		/// <summary>Finds an object by "Root/Child/..." path, or by name alone; inactive ones too unless activeOnly.</summary>
		public static GameObject FindPath(string path, bool activeOnly = false)
		{
			string[] parts = path.Trim('/').Split('/');
			GameObject inactiveMatch = null;
			foreach (GameObject go in objects)
			{
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.gameObject.name == parts[i])
				{
					t = t.parent;
					i--;
				}
				if (i >= 0 || (t != null && path.StartsWith("/"))) continue;
				if (go.activeInHierarchy) return go;
				inactiveMatch = inactiveMatch ?? go;
			}
			return activeOnly ? null : inactiveMatch;
		}

		// ---- engine internals ----

		internal static void Print(string line)
		{
			Output.Add(line);
			if (Echo) Console.WriteLine(line);
		}

		internal static IEnumerable<Component> LiveComponents()
		{
			return components.Where(c => !c.destroyed);
		}

		private static List<T> Live<T>() where T : Component
		{
			return LiveComponents().OfType<T>().ToList();
		}

		private static bool IsRunning(Behaviour b)
		{
			return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
		}

		private static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in Live<MonoBehaviour>())
			{
				if (IsRunning(b) && b.started) Send(b, message);
			}
		}

		/// <summary>Awake, then OnEnable, for a component whose object is active (deferred while a scene is built).</summary>
		internal static void Wake(Component c)
		{
			if (building || !(c is Behaviour b) || b.destroyed) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
			if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
		}

		internal static void WakeHierarchy(GameObject root)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
			{
				if (c.gameObject.activeInHierarchy) Wake(c);
			}
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			foreach (Behaviour b in Affected(go).ToList())
			{
				if (nowActive) Wake(b);
				else if (b.awoken && b.enabled)
				{
					StopCoroutines(b);
					Send(b, "OnDisable");
				}
			}
		}

		// The behaviours whose activeInHierarchy follows go's: its own and those of active-self descendants.
		private static IEnumerable<Behaviour> Affected(GameObject go)
		{
			foreach (Behaviour b in go.components.OfType<Behaviour>()) yield return b;
			for (int i = 0; i < go.transform.childCount; i++)
			{
				GameObject child = go.transform.GetChild(i).gameObject;
				if (!child.activeSelf) continue;
				foreach (Behaviour b in Affected(child)) yield return b;
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				for (int i = go.transform.childCount - 1; i >= 0; i--) DestroyNow(go.transform.GetChild(i).gameObject);
				foreach (Component c in go.components.ToList()) DestroyNow(c);
				go.destroyed = true;
				go.transform.SetParentRaw(null);
				objects.Remove(go);
				return;
			}
			var component = (Component)obj;
			if (component is Behaviour b && b.awoken)
			{
				StopCoroutines(b);
				if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnDisable");
				Send(b, "OnDestroy");
			}
			component.destroyed = true;
			component.gameObject.components.Remove(component);
			components.Remove(component);
		}

		/// <summary>Calls a message method by name (private or public, most derived first) if the class has one.</summary>
		internal static void Send(Component target, string name, params object[] args)
		{
			if (!(target is MonoBehaviour)) return;
			MethodInfo method = FindMessage(target.GetType(), name, args.Length);
			if (method == null) return;
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException ex)
			{
				Print("Error: " + ex.InnerException);
			}
		}

		private static MethodInfo FindMessage(Type type, string name, int argc)
		{
			if (messageCache.TryGetValue((type, name, argc), out MethodInfo cached)) return cached;
			MethodInfo found = null;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
			}
			return messageCache[(type, name, argc)] = found;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			if (!owner.gameObject.activeInHierarchy)
			{
				Print("Error: Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Step(co);
			return co;
		}

		private static void Step(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext())
				{
					End(co);
					return;
				}
			}
			catch (Exception ex)
			{
				Print("Error: " + ex);
				End(co);
				return;
			}
			co.waitingOn = co.routine.Current;
			co.yieldFrame = Time.frameCount;
			if (co.waitingOn is WaitForSeconds wait) co.resumeTime = Time.time + wait.seconds;
		}

		internal static void End(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done) continue;
				bool ready = co.waitingOn is WaitForSeconds ? Time.time >= co.resumeTime - 1e-4f
					: co.waitingOn is Coroutine child ? child.done
					: Time.frameCount > co.yieldFrame;
				if (ready) Step(co);
			}
		}

		private static void StopCoroutines(Behaviour owner)
		{
			foreach (Coroutine co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList()) End(co);
		}
	}
}
