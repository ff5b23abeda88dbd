// Stand-in for Unity's static services: Time, Input and KeyCode, Application, Debug, PlayerPrefs (a file
// in the data folder), Resources (assets the host registered), Screen, Cursor, AsyncOperation and the
// inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Every frame advances by this fixed step, so deltaTime and the clocks follow frame
		/// counts, not the wall clock as in Unity; at a timeScale of 2, deltaTime is 0.1.
		/// </summary>
		public const float Step = 0.05f;
		static float s_TimeScale = 1f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get { return Step * s_TimeScale; } }
		public static float unscaledDeltaTime { get { return Step; } }
		/// <summary>
		/// The setter ignores its value, unlike Unity, where it changes the physics step.
		/// </summary>
		public static float fixedDeltaTime { get { return Step; } set { } }
		/// <summary>
		/// Unlike Unity's real clock, this is the sum of unscaled steps: 20 frames give 1 second.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Mathf.Max(0f, value); } }
		internal static void Advance() { frameCount++; time += deltaTime; unscaledTime += Step; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>Keyboard state set by the host: keys held, pressed this frame and released this frame.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();

		/// <summary>The host presses or releases a key; GetKeyDown/GetKeyUp see it during the next frame.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) { if (s_Held.Add(key)) s_Down.Add(key); }
			else if (s_Held.Remove(key)) s_Up.Add(key);
		}
		internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }

		static KeyCode Parse(string name)
		{
			if (string.IsNullOrEmpty(name)) return KeyCode.None;
			switch (name.ToLowerInvariant())
			{
				case "space": return KeyCode.Space;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "escape": return KeyCode.Escape;
				case "return": case "enter": return KeyCode.Return;
			}
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			return Enum.TryParse(name, true, out KeyCode k) ? k : throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
		/// <summary>The virtual axes of Unity's default input settings, from the keys held.</summary>
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
				default: return 0f;
			}
		}
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static int touchCount { get { return 0; } }
	}

	public static class Application
	{
		static string s_DataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
		/// <summary>The data folder; the host sets it (--data DIR), tests use a temporary one.</summary>
		public static string persistentDataPath
		{
			// Unlike Unity, where this property is read-only, it can be set here, and the getter
			// creates the folder.
			get { Directory.CreateDirectory(s_DataPath); return s_DataPath; }
			set { s_DataPath = Path.GetFullPath(value); PlayerPrefs.Reload(); }
		}
		public static bool isPlaying { get { return true; } }
		/// <summary>The last address the game asked to open; a desktop stand-in opens nothing.</summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static bool QuitRequested { get; private set; }
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
		public static void LoadLevelAdditive(string name) { SceneManagement.SceneManager.LoadScene(name, SceneManagement.LoadSceneMode.Additive); }
		public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name, SceneManagement.LoadSceneMode.Additive); }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Debug
	{
		/// <summary>When set (the host's --log), Debug.Log lines are printed; warnings and errors always go to standard error.</summary>
		public static bool Verbose;
		/// <summary>
		/// Always false here, unlike Unity, where development builds report true.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		/// <summary>
		/// Unlike Unity, Log and LogWarning print only when Verbose is set.
		/// </summary>
		public static void Log(object message) { if (Verbose) Console.Error.WriteLine("[log] " + message); }
		public static void LogWarning(object message) { if (Verbose) Console.Error.WriteLine("[warning] " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("[error] " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("[exception] " + exception); }
		/// <summary>
		/// The draw calls do nothing here, unlike Unity, which draws them in the scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
	}

	/// <summary>PlayerPrefs kept in the file PlayerPrefs.txt of the data folder, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		internal static void Reload() { s_Values = null; }
		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) s_Values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return s_Values;
			}
		}
		static void Set(string key, string value) { Values[key] = value; Save(); }
		public static void Save() { File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value))); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
	}

	/// <summary>Assets the host registered at Resources paths.</summary>
	public static class Resources
	{
		static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();
		static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		/// <summary>The host registers an asset (a ScriptableObject, a prefab GameObject, a sprite...) at a path; it takes the last part as its name when it has none.</summary>
		public static T Register<T>(string path, T asset) where T : Object
		{
			path = Norm(path);
			if (string.IsNullOrEmpty(asset.name)) asset.name = path.Substring(path.LastIndexOf('/') + 1);
			if (asset is GameObject go) go.MarkAsAsset();
			s_Assets.Add(new KeyValuePair<string, Object>(path, asset));
			return asset;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			return s_Assets.Where(p => p.Key == path && Object.IsAlive(p.Value) && systemTypeInstance.IsInstanceOfType(p.Value)).Select(p => p.Value).FirstOrDefault();
		}
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			return s_Assets.Where(p => (path.Length == 0 || p.Key.StartsWith(path + "/")) && Object.IsAlive(p.Value) && systemTypeInstance.IsInstanceOfType(p.Value)).Select(p => p.Value).ToArray();
		}
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		internal static void Clear() { s_Assets.Clear(); }
		/// <summary>
		/// Nothing is unloaded and the operation comes back already done, unlike Unity, which frees
		/// unused assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, Landscape = 3 }
	public sealed class SleepTimeout { public const int NeverSleep = -1; }
	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1920 by 1080, unlike Unity, which reports the real display.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; }
	}

	public enum CursorMode { Auto }
	public static class Cursor
	{
		/// <summary>
		/// Does nothing, unlike Unity, which changes the cursor image.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	// ---- inspector attributes: kept for the serialization rules, shown nowhere ----
	public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// These attributes drop their arguments, unlike Unity's, which keep them in fields such as
	/// header, tooltip, min and max.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	/// <summary>Scenes are built by the builders the host registered under their names.</summary>
	public static class SceneManager
	{
		static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		static readonly List<string> s_Loaded = new List<string>();
		static readonly List<KeyValuePair<string, LoadSceneMode>> s_Pending = new List<KeyValuePair<string, LoadSceneMode>>();
		static readonly List<AsyncOperation> s_Ops = new List<AsyncOperation>();
		internal static string CurrentSceneName = "";

		/// <summary>The host registers the code that builds a scene; LoadScene runs it.</summary>
		public static void Register(string name, Action builder) { s_Builders[name] = builder; }
		internal static void Clear() { s_Builders.Clear(); s_Loaded.Clear(); s_Pending.Clear(); s_Ops.Clear(); CurrentSceneName = ""; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (!s_Builders.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return; }
			s_Pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
			// Outside a frame the scene is built at once, unlike Unity, which loads it later in
			// the frame; inside a frame it waits for RunPending.
			if (!Engine.InFrame) RunPending();
		}
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation();
			s_Ops.Add(op);
			LoadScene(sceneName, mode);
			return op;
		}
		internal static void RunPending()
		{
			while (s_Pending.Count > 0)
			{
				var p = s_Pending[0];
				s_Pending.RemoveAt(0);
				if (p.Value == LoadSceneMode.Single)
				{
					Engine.UnloadScenes();
					s_Loaded.Clear();
				}
				s_Loaded.Add(p.Key);
				string previous = CurrentSceneName;
				CurrentSceneName = p.Key;
				using (Engine.Building()) s_Builders[p.Key]();
				if (p.Value == LoadSceneMode.Additive) CurrentSceneName = previous;
			}
			// Every waiting async operation completes together when the queue empties, with none
			// of Unity's gradual progress.
			foreach (var op in s_Ops) op.isDone = true;
			s_Ops.Clear();
		}
	}
}
