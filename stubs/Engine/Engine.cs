// Stand-in for the Unity engine's player loop, with the hooks that the start and the tests use:
// register and load a scene by name, make prefabs, step frames, set inputs, click, hover, and read
// what OnGUI drew. Time advances by a fixed step and Random has a fixed seed, so a run repeats.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, float> held = new Dictionary<string, float>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> destroying = new List<GameObject>();
		internal static string pendingLevel;
		internal static Vector2? click;
		static string hover;
		static GameObject hovered;

		public static string scene { get; private set; }
		public static int frame { get; private set; }
		public static IReadOnlyList<GameObject> sceneObjects => objects;
		/// <summary>What OnGUI drew in the last frame, with each rect on the screen.</summary>
		public static List<(string kind, string text, Rect rect)> drawn = new List<(string, string, Rect)>();

		/// <summary>The scene's build makes its objects with new GameObject, as a scene file would.</summary>
		public static void Register (string name, Action build) => scenes[name] = build;
		/// <summary>An object outside the scene, for Instantiate to copy.</summary>
		public static GameObject Prefab (string name) => new GameObject(name, false);

		/// <summary>Starts a run afresh: time 0, the fixed seed, nothing held, then the scene.</summary>
		public static void Boot (string name)
		{
			// The engine's runtime gave the home folder as Personal; .NET gives ~/Documents, and an
			// empty path while that is missing. Making it keeps the scripts' folders in the home.
			Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
			frame = 0;
			Random.rng = new System.Random(1);
			held.Clear();
			Input.now.Clear();
			Input.before.Clear();
			hover = null;
			hovered = null;
			Load(name);
		}

		public static void Hold (string input, float value = 1) => held[input] = value;
		public static void Release () => held.Clear();
		/// <summary>Touches, a click and joystick names are read from the next frame on; the touches and the click for that frame only.</summary>
		public static void Touch (params Touch[] touches) => Input.touches = touches;
		public static void Click (float x, float y) => click = new Vector2(x, y);
		public static void Joysticks (params string[] names) => Input.joysticks = names;
		/// <summary>The pointer is over the scene object of that name from the next frame; null or unknown: over nothing.</summary>
		public static void Hover (string name) => hover = name;

		public static void Step (int frames)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void Wait (float seconds) => Step((int)Math.Ceiling(seconds / Time.deltaTime));

		static void Frame ()
		{
			frame++;
			Input.before = Input.now;
			Input.now = new Dictionary<string, float>(held);
			GameObject over = objects.FirstOrDefault(g => g.name == hover);
			if (over != hovered)
			{
				if (hovered) Send(hovered, "OnMouseExit");
				if (over) Send(over, "OnMouseEnter");
				hovered = over;
			}
			foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled && !b.started).ToList())
			{
				b.started = true;
				if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
			}
			foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled && b.started).ToList()) Call(b, "Update");
			foreach (Coroutine c in coroutines.ToList())
				if (!c.done && c.owner && c.lastFrame < frame && Ready(c)) Resume(c);
			coroutines.RemoveAll(c => c.done || !c.owner);
			drawn.Clear();
			foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled && b.started).ToList())
			{
				GUI.matrix = Matrix4x4.identity;
				Call(b, "OnGUI");
			}
			click = null;
			Input.touches = new Touch[0];
			foreach (GameObject g in destroying) Remove(g);
			destroying.Clear();
			if (pendingLevel != null)
			{
				string name = pendingLevel;
				pendingLevel = null;
				Load(name);
			}
		}

		static void Load (string name)
		{
			foreach (GameObject g in objects) g.destroyed = true;
			objects.Clear();
			coroutines.Clear();
			destroying.Clear();
			scene = name;
			scenes[name]();
			foreach (MonoBehaviour b in Behaviours().ToList()) Call(b, "Awake");
		}

		static void Remove (GameObject g)
		{
			foreach (Transform child in g.transform.children.ToList()) Remove(child.gameObject);
			g.destroyed = true;
			objects.Remove(g);
		}

		static IEnumerable<MonoBehaviour> Behaviours () => objects.SelectMany(g => g.components).OfType<MonoBehaviour>();

		static void Send (GameObject g, string message)
		{
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>()) Call(b, message);
		}

		/// <summary>An exception in a script's message is logged and the frame goes on, as in the engine.</summary>
		static object Call (MonoBehaviour b, string message)
		{
			MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			try
			{
				return method?.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				Log(e.InnerException, b, message);
				return null;
			}
		}

		static void Log (Exception e, MonoBehaviour b, string where) => Debug.Log(e.GetType().Name + ": " + e.Message + " (" + b.GetType().Name + "." + where + ")");

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		static bool Ready (Coroutine c) => c.routine.Current switch
		{
			// The tolerance takes up float rounding, so a wait of five steps ends after five frames.
			WaitForSeconds => Time.time >= c.until - 1e-4f,
			Coroutine inner => inner.done || !inner.owner,
			_ => true,
		};

		static void Resume (Coroutine c)
		{
			c.lastFrame = frame;
			try
			{
				c.done = !c.routine.MoveNext();
			}
			catch (Exception e)
			{
				c.done = true;
				Log(e, c.owner, "coroutine");
			}
			if (!c.done && c.routine.Current is WaitForSeconds wait) c.until = Time.time + wait.seconds;
		}

		/// <summary>Copies the object with its children and components, points references inside the
		/// copy at the copy's own parts, and calls Awake on the copy.</summary>
		internal static GameObject Copy (GameObject original, Vector3 position)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Clone(original, map);
			copy.transform.position = position;
			foreach (Component c in map.Values.OfType<Component>())
				for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object own)) f.SetValue(c, own);
			foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>().ToList()) Call(b, "Awake");
			return copy;
		}

		static GameObject Clone (GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.eulerAngles = original.transform.eulerAngles;
			foreach (Component c in original.components.Where(c => c is not Transform))
			{
				Component own = (Component)c.Clone();
				if (own is MonoBehaviour b) b.started = false;
				map[c] = copy.Add(own);
			}
			foreach (Transform child in original.transform.children) Clone(child.gameObject, map).transform.SetParent(copy.transform, false);
			return copy;
		}
	}
}
