// Stand-in for Unity's runtime services: Time, Screen, Application, Debug, PlayerPrefs (one JSON file) and Resources (JSON data files).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime = Engine.FrameTime;
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}

	public static class Screen
	{
		public static int width = 960;
		public static int height = 640;
		public static float dpi = 160f;
		public static bool autorotateToPortrait;
		public static int sleepTimeout;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public enum SystemLanguage { English, Chinese, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown }

	public class AsyncOperation : YieldInstruction, IAwaitable
	{
		/// <summary>
		/// Always done here, because the level load finished before this object was returned;
		/// Unity's operation completes over later frames.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		bool IAwaitable.Ready { get { return true; } }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback _logCallback;

		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static bool isEditor;
		public static bool isPlaying = true;
		public static bool runInBackground;
		public static int targetFrameRate = 30;

		public static string persistentDataPath { get { return PlayerPrefs.Folder; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static int loadedLevel { get { return Engine.LoadedLevel; } }
		public static string loadedLevelName { get { return Engine.LoadedLevelName; } }
		/// <summary>
		/// Always false in this stub; Unity reports true while a level load is under way.
		/// </summary>
		public static bool isLoadingLevel { get { return false; } }

		public static void LoadLevel(string name) { Engine.LoadLevel(name, false); }
		public static void LoadLevel(int index) { Engine.LoadLevel(Engine.SceneName(index), false); }
		public static void LoadLevelAdditive(string name) { Engine.LoadLevel(name, true); }
		public static void LoadLevelAdditive(int index) { Engine.LoadLevel(Engine.SceneName(index), true); }
		public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { LoadLevelAdditive(name); return new AsyncOperation(); }

		public static void RegisterLogCallback(LogCallback handler) { _logCallback = handler; }

		/// <summary>
		/// Only writes the address to the log; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		/// <summary>Ends the frame loop after telling every behaviour, as the player does on quit.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
				Engine.Call(mb, "OnApplicationQuit", null);
			Engine.Running = false;
		}

		internal static void Reset()
		{
			_logCallback = null;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Always false in this stub, while Unity gives true in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Write(message, LogType.Log); }
		public static void Log(object message, Object context) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogError(object message, Object context) { Write(message, LogType.Error); }
		public static void LogException(Exception exception) { Write(exception, LogType.Exception); }
		/// <summary>
		/// Draws nothing; Unity draws the line in the editor's scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Exception)
				Console.Error.WriteLine("Exception: " + text);
			else
				Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			// The stack trace passed to the callback is always empty, where Unity passes the call
			// stack.
			Application._logCallback?.Invoke(text, string.Empty, type);
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public struct LayerMask
	{
		static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		/// <summary>The built-in layers, and user layers numbered from 8 in the order they are first named.</summary>
		public static int NameToLayer(string name)
		{
			int i = _names.IndexOf(name);
			// An unknown name is added as a new layer in this stub, where Unity's NameToLayer
			// returns -1.
			if (i < 0)
			{
				_names.Add(name);
				i = _names.Count - 1;
			}
			return i;
		}
	}

	/// <summary>Settings kept in PlayerPrefs.json in the folder named by GAME_DATA_DIR (else the working folder), written on each change.</summary>
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, double> floats = new Dictionary<string, double>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static Store _store;

		internal static string Folder { get { return Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Directory.GetCurrentDirectory(); } }

		static string FilePath { get { return Path.Combine(Folder, "PlayerPrefs.json"); } }

		static Store Data
		{
			get
			{
				if (_store == null)
					_store = File.Exists(FilePath) ? JsonMapper.ToObject<Store>(File.ReadAllText(FilePath)) : new Store();
				return _store;
			}
		}

		internal static void Reload() { _store = null; }

		public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }

		public static float GetFloat(string key, float defaultValue = 0f) { return Data.floats.TryGetValue(key, out double v) ? (float)v : defaultValue; }

		public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

		public static void SetInt(string key, int value) { DeleteKey(key, false); Data.ints[key] = value; Save(); }

		public static void SetFloat(string key, float value) { DeleteKey(key, false); Data.floats[key] = value; Save(); }

		public static void SetString(string key, string value) { DeleteKey(key, false); Data.strings[key] = value; Save(); }

		public static void DeleteKey(string key) { DeleteKey(key, true); }

		static void DeleteKey(string key, bool save)
		{
			Data.ints.Remove(key);
			Data.floats.Remove(key);
			Data.strings.Remove(key);
			if (save)
				Save();
		}

		public static void DeleteAll() { _store = new Store(); Save(); }

		public static void Save()
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllText(FilePath, JsonMapper.ToJson(Data));
		}
	}

	/// <summary>Unity's Resources folder: Resources/&lt;path&gt;.json beside the program is a data asset read with LitJson; any other name is a blank prefab (missing art).</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

		internal static void Reset() { _cache.Clear(); }

		public static Object Load(string path) { return Load(path, null); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type;
			if (_cache.TryGetValue(key, out Object cached))
				return cached;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			Object result;
			if (File.Exists(file) && type == typeof(TextAsset))
				result = new TextAsset { text = File.ReadAllText(file) };
			else if (File.Exists(file) && (type == null || !typeof(GameObject).IsAssignableFrom(type)))
			{
				type = type ?? FindType(Path.GetFileName(path));
				result = (Object)JsonMapper.ToObject(File.ReadAllText(file), type);
				Normalize(result, 0);
			}
			else if (type == null || type == typeof(Object) || type == typeof(GameObject))
				result = new GameObject(Path.GetFileName(path), true);
			else
				result = null;
			if (result != null)
				result.name = Path.GetFileName(path);
			_cache[key] = result;
			return result;
		}

		public static Object[] LoadAll(string path, Type type)
		{
			List<Object> found = new List<Object>();
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir, "*.json"))
					found.Add(Load(Path.Combine(path, Path.GetFileNameWithoutExtension(file)), type));
			return found.ToArray();
		}

		static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null && typeof(Object).IsAssignableFrom(t))
					return t;
			}
			throw new ArgumentException("no data type named " + name);
		}

		/// <summary>What Unity's serializer gives a field the data leaves out: empty strings, arrays and lists, and new serializable objects.</summary>
		internal static object Default(Type type, int depth)
		{
			if (type == typeof(string))
				return string.Empty;
			if (type.IsArray && type.GetArrayRank() == 1)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (depth < 5 && type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object o = Activator.CreateInstance(type);
				Normalize(o, depth + 1);
				return o;
			}
			return null;
		}

		static void Normalize(object o, int depth)
		{
			if (o == null || depth > 5)
				return;
			for (Type t = o.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Engine.Serialized(f) || typeof(Object).IsAssignableFrom(f.FieldType))
						continue;
					object value = f.GetValue(o);
					if (value == null)
						f.SetValue(o, Default(f.FieldType, depth));
					else if (value is IList list)
					{
						foreach (object e in list)
							if (e != null && !e.GetType().IsPrimitive && !(e is string))
								Normalize(e, depth + 1);
					}
					else if (!(value is string) && value.GetType().IsClass && value.GetType().IsSerializable)
						Normalize(value, depth + 1);
				}
		}
	}
}
