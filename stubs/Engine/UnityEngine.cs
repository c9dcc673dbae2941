// Stand-in for the Unity engine: a plain replacement, not a rebuild. It holds Unity's names and
// signatures for what the game's scripts call, and nothing is drawn or heard. The frame loop and the
// hooks that the start and the tests use are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXDashboardPlayer, IPhonePlayer, Android, LinuxPlayer }
	public enum SystemLanguage { Arabic, Chinese, English, French, German, Hindi, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown }
	public enum KeyCode { None, Space, Escape, LeftShift, RightShift }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum Space { World, Self }
	public enum TextAnchor { UpperLeft, UpperCenter }

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
	}

	/// <summary>Rotations are not kept: turning an object does not move its children.</summary>
	public struct Quaternion
	{
		public static Quaternion identity => default;
		public static Quaternion AngleAxis (float angle, Vector3 axis) => default;
	}

	/// <summary>Only translation and scale, all that GUI.matrix needs.</summary>
	public struct Matrix4x4
	{
		internal Vector3 position, scale;
		public static Matrix4x4 identity => TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, 1));
		public static Matrix4x4 TRS (Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4 { position = pos, scale = s };
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains (Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		public override string ToString () => string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#}, {2:0.#}, {3:0.#})", x, y, width, height);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
		public static Color Lerp (Color a, Color b, float t)
		{
			t = Math.Clamp(t, 0f, 1f);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		// As in the engine, colours closer than a tiny distance count as equal.
		public static bool operator == (Color c, Color d) => (c.r - d.r) * (c.r - d.r) + (c.g - d.g) * (c.g - d.g) + (c.b - d.b) * (c.b - d.b) + (c.a - d.a) * (c.a - d.a) < 1e-10f;
		public static bool operator != (Color c, Color d) => !(c == d);
		public override bool Equals (object o) => o is Color c && c == this;
		public override int GetHashCode () => 0;
	}

	public static class Mathf
	{
		public static float Abs (float f) => Math.Abs(f);
		public static int RoundToInt (float f) => (int)Math.Round(f);
		public static int Min (int a, int b) => Math.Min(a, b);
		public static int Max (int a, int b) => Math.Max(a, b);
	}

	public static class Random
	{
		internal static System.Random rng = new System.Random(1);
		/// <summary>
		/// The float Range here never returns max, because NextDouble stays below 1, unlike Unity,
		/// whose float Range can return max.
		/// </summary>
		public static float Range (float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static int Range (int min, int max) => rng.Next(min, max);
	}

	public static class Time
	{
		public static float deltaTime => 0.02f;
		public static float time => Engine.frame * deltaTime;
		/// <summary>
		/// Setting timeScale changes nothing in this stub, where time and deltaTime stay at 0.02 s
		/// a frame, unlike Unity, where a timeScale of 0 stops both.
		/// </summary>
		public static float timeScale { get; set; } = 1;
	}

	public static class Debug
	{
		public static void Log (object message) => Console.WriteLine(message);
	}

	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Gives the machine name, unlike Unity, which returns an identifier derived from the
		/// device.
		/// </summary>
		public static string deviceUniqueIdentifier => Environment.MachineName;
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; set; } = Enum.TryParse(CultureInfo.CurrentUICulture.Parent.EnglishName, out SystemLanguage l) ? l : SystemLanguage.Unknown;
		public static string persistentDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
		public static string dataPath => AppContext.BaseDirectory;
		public static void OpenURL (string url) => Debug.Log("OpenURL " + url);
		public static void LoadLevel (string name) => Engine.pendingLevel = name;
	}

	/// <summary>Kept in one file under the user's home.</summary>
	public static class PlayerPrefs
	{
		static string file => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".playerprefs.json");
		static Dictionary<string, string> Load () => File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
		static string Get (string key) => Load().TryGetValue(key, out string value) ? value : null;
		/// <summary>
		/// Each Set rereads and rewrites the whole file at once, unlike Unity, which keeps changes
		/// in memory until Save or quit.
		/// </summary>
		static void Set (string key, string value)
		{
			Dictionary<string, string> prefs = Load();
			prefs[key] = value;
			File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		}
		public static int GetInt (string key, int defaultValue) => int.TryParse(Get(key), out int v) ? v : defaultValue;
		public static float GetFloat (string key, float defaultValue) => float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
		public static string GetString (string key, string defaultValue) => Get(key) ?? defaultValue;
		public static void SetInt (string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat (string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
		public static void SetString (string key, string value) => Set(key, value);
	}

	public class Object
	{
		internal bool destroyed;
		public string name { get; set; }
		public static implicit operator bool (Object o) => o is not null && !(o is Component c ? c.gameObject : o).destroyed;
		/// <summary>
		/// Only a GameObject can be copied here, and a component throws InvalidCastException,
		/// unlike Unity, which copies the component's object and returns the copied component; the
		/// rotation is ignored.
		/// </summary>
		public static Object Instantiate (Object original) => Engine.Copy((GameObject)original, ((GameObject)original).transform.position);
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) => Engine.Copy((GameObject)original, position);
		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy (Object obj)
		{
			// Destroying a component does nothing in this stub, unlike Unity, which removes that
			// component.
			if (obj is GameObject g) Engine.destroying.Add(g);
		}
		public static Object FindObjectOfType (Type type) => Engine.objects.SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
		internal Object Clone () => (Object)MemberwiseClone();
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public Transform transform { get; }
		public string tag { get; set; } = "Untagged";
		public GameObject (string name) : this(name, true) { }
		internal GameObject (string name, bool inScene)
		{
			this.name = name;
			transform = Add(new Transform());
			if (inScene) Engine.objects.Add(this);
		}
		internal T Add<T> (T component) where T : Component
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}
		public T AddComponent<T> () where T : Component, new() => Add(new T());
		public T GetComponent<T> () where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponent (Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		/// <summary>
		/// A tag that no object has gives an empty array here, unlike Unity, which throws for a tag
		/// that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag) => Engine.objects.Where(g => g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T>();
		public Component GetComponent (Type type) => gameObject.GetComponent(type);
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition { get; set; }
		public Vector3 eulerAngles { get; set; }
		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}
		public Transform parent { get => parentTransform; set => SetParent(value, true); }
		public void SetParent (Transform newParent, bool worldPositionStays)
		{
			Vector3 world = position;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays) position = world;
		}
		public void Translate (Vector3 translation) => position += translation;
		/// <summary>
		/// relativeTo is ignored and both overloads move along world axes, unlike Unity, where
		/// Space.Self, the default, moves along the object's rotated axes.
		/// </summary>
		public void Translate (float x, float y, float z, Space relativeTo) => position += new Vector3(x, y, z);
		public void Rotate (Vector3 eulers, Space relativeTo) => eulerAngles += eulers;
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public Coroutine StartCoroutine (IEnumerator routine) => Engine.StartCoroutine(this, routine);
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal float until;
		internal int lastFrame;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	/// <summary>Plays nothing: a clip counts as playing for its length, or until Stop, or for ever when it loops.</summary>
	public class AudioSource : Behaviour
	{
		float end;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool isPlaying => Time.time < end;
		public void Play () => end = clip == null ? 0 : loop ? float.MaxValue : Time.time + clip.length;
		public void Stop () => end = 0;
	}

	public class Material : Object
	{
		public Color color { get; set; }
	}

	public class MeshRenderer : Component
	{
		public Material[] materials { get; set; }
	}

	public class TextAsset : Object
	{
		public TextAsset (string text) { this.text = text; }
		public string text { get; }
		public byte[] bytes => Encoding.UTF8.GetBytes(text);
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
	}

	public class GUISkin : Object
	{
		public GUIStyle label { get; set; } = new GUIStyle();
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Reads what the host holds in this frame (Engine.Hold): keys by KeyCode name, buttons and axes by name.</summary>
	public static class Input
	{
		internal static Dictionary<string, float> now = new Dictionary<string, float>(), before = new Dictionary<string, float>();
		internal static Touch[] touches = new Touch[0];
		internal static string[] joysticks = new string[0];
		static bool Held (Dictionary<string, float> inputs, string name) => name != null && inputs.ContainsKey(name);
		public static float GetAxis (string axisName) => axisName != null && now.TryGetValue(axisName, out float v) ? v : 0;
		/// <summary>
		/// A button name that is not held simply reads false here, unlike Unity, which throws
		/// ArgumentException for a button that is not set up in the input settings.
		/// </summary>
		public static bool GetButton (string buttonName) => Held(now, buttonName);
		public static bool GetButtonDown (string buttonName) => Held(now, buttonName) && !Held(before, buttonName);
		public static bool GetButtonUp (string buttonName) => !Held(now, buttonName) && Held(before, buttonName);
		public static bool GetKey (KeyCode key) => GetButton(key.ToString());
		public static bool GetKeyDown (KeyCode key) => GetButtonDown(key.ToString());
		public static bool GetKeyUp (KeyCode key) => GetButtonUp(key.ToString());
		public static string[] GetJoystickNames () => joysticks;
		public static int touchCount => touches.Length;
		public static Touch GetTouch (int index) => touches[index];
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField (string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
	}

	/// <summary>Fetches at once, so a run repeats exactly: http:// through HttpClient, which honours
	/// http_proxy, and file:// from disk. A failure or an error status sets error.</summary>
	public class WWW
	{
		public byte[] bytes { get; } = new byte[0];
		public string error { get; }
		public string text => Encoding.UTF8.GetString(bytes);
		public WWW (string url) : this(url, null) { }
		public WWW (string url, WWWForm form)
		{
			try
			{
				if (url.StartsWith("file://")) bytes = File.ReadAllBytes(url.Substring(7));
				else
				{
					using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
					HttpResponseMessage response = (form == null ? client.GetAsync(url) : client.PostAsync(url, new FormUrlEncodedContent(form.fields))).Result;
					response.EnsureSuccessStatusCode();
					bytes = response.Content.ReadAsByteArrayAsync().Result;
				}
			}
			catch (Exception e)
			{
				error = (e.InnerException ?? e).Message;
			}
		}
	}

	/// <summary>Immediate-mode GUI that draws nothing: each control is recorded in Engine.drawn with
	/// its rect on the screen, and a click from the host hits the control whose rect holds it.</summary>
	public static class GUI
	{
		static GUISkin current = new GUISkin();
		public static GUISkin skin { get => current; set => current = value ?? new GUISkin(); }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		static bool Draw (string kind, Rect r, string text, out Vector2 at)
		{
			Rect onScreen = new Rect(matrix.position.x + r.x * matrix.scale.x, matrix.position.y + r.y * matrix.scale.y, r.width * matrix.scale.x, r.height * matrix.scale.y);
			Engine.drawn.Add((kind, text, onScreen));
			at = default;
			if (kind == "Label" || Engine.click == null || !onScreen.Contains(Engine.click.Value)) return false;
			at = new Vector2((Engine.click.Value.x - onScreen.x) / onScreen.width, (Engine.click.Value.y - onScreen.y) / onScreen.height);
			Engine.click = null;
			return true;
		}

		public static void Label (Rect position, string text) => Draw("Label", position, text, out _);
		public static bool Button (Rect position, string text) => Draw("Button", position, text, out _);
		public static bool Toggle (Rect position, bool value, string text) => Draw("Toggle", position, text + (value ? " [x]" : " [ ]"), out _) ? !value : value;
		public static float HorizontalSlider (Rect position, float value, float leftValue, float rightValue)
			=> Draw("Slider", position, value.ToString("0.##", CultureInfo.InvariantCulture), out Vector2 at) ? leftValue + at.x * (rightValue - leftValue) : value;
		public static int SelectionGrid (Rect position, int selected, string[] texts, int xCount)
		{
			if (!Draw("SelectionGrid", position, "selected " + selected, out Vector2 at)) return selected;
			int rows = (texts.Length + xCount - 1) / xCount;
			return Math.Min(texts.Length - 1, (int)(at.x * xCount) + (int)(at.y * rows) * xCount);
		}
	}
}
