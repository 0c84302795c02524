// Stand-in for the Unity player loop (no engine runs here): frames, the life cycle by reflection, messages,
// coroutines, Invoke, scene loading through registered builders, Instantiate, and the host's typed commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Something a coroutine can yield that ends its wait by itself (WWW, AsyncOperation).</summary>
	internal interface IAwaitable
	{
		bool Ready { get; }
	}

	public static class Engine
	{
		class Invocation
		{
			public MonoBehaviour Target;
			public string Method;
			public float At;
			public float Rate;
		}

		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<Invocation> _invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		static readonly List<string> _sceneNames = new List<string>();
		static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
		static List<Component> _built;
		static string _pendingLevel;

		/// <summary>A level load asked for this frame, done at its end.</summary>
		internal static bool LevelPending { get { return _pendingLevel != null; } }
		static bool _pendingAdditive;
		static bool _inFrame;

		/// <summary>Seconds of game time one frame lasts (before Time.timeScale).</summary>
		public const float FrameTime = 1f / 30f;

		/// <summary>When set (the host does), frames are paced to the wall clock so that servers and timeouts see real time.</summary>
		public static bool Paced;

		public static bool Running { get; internal set; } = true;

		internal static bool Building { get { return _built != null; } }

		internal static string LoadedLevelName = string.Empty;
		internal static int LoadedLevel = -1;

		static DateTime _paceStart;
		static long _pacedFrames;

		public static void AddScene(string name, Action build)
		{
			if (!_scenes.ContainsKey(name))
				_sceneNames.Add(name);
			_scenes[name] = build;
		}

		internal static string SceneName(int index) { return _sceneNames[index]; }

		/// <summary>Drops every object, coroutine, timer and setting so a test starts as a fresh run would.</summary>
		public static void Reset()
		{
			foreach (GameObject go in _objects.ToArray())
				if (go.transform.parent == null)
					DestroyNow(go);
			_objects.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_destroyQueue.Clear();
			_pendingLevel = null;
			_inFrame = false;
			_built = null;
			LoadedLevelName = string.Empty;
			LoadedLevel = -1;
			Running = true;
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			PlayerPrefs.Reload();
			Application.Reset();
			PhotonNetwork.Reset();
		}

		internal static IEnumerable<GameObject> AllObjects() { return _objects.ToArray().Where(o => !o._destroyed); }

		internal static void Register(GameObject go) { _objects.Add(go); }

		// ---- life cycle ----

		/// <summary>Game and kit components, and the Renderer and Collider every sprite, model and touch area of a scene carries.</summary>
		internal static bool MadeOnUse(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && (type.Namespace != "UnityEngine" || type == typeof(Renderer) || type == typeof(Collider));
		}

		internal static void ComponentAdded(Component c)
		{
			if (Building)
			{
				_built.Add(c);
				return;
			}
			if (c.gameObject._lenient && c.gameObject._components.Count > 0 && !c.gameObject._asset)
				Fill(c);
			if (c is MonoBehaviour mb && !c.gameObject._asset && c.gameObject.activeInHierarchy)
				Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb._awoken)
			{
				mb._awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb._enabled && !mb._destroyed && mb.gameObject.activeInHierarchy)
				Call(mb, "OnEnable", null);
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			if (go._asset || Building || go.activeInHierarchy == wasActive)
				return;
			bool now = go.activeInHierarchy;
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (!mb.gameObject.activeInHierarchy && now)
					continue;
				if (now)
					Wake(mb);
				else if (mb._awoken && mb._enabled)
				{
					Call(mb, "OnDisable", null);
					StopCoroutines(mb, null);
				}
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			if (_methods.TryGetValue(key, out MethodInfo found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
					{
						found = m;
						break;
					}
			_methods[key] = found;
			return found;
		}

		/// <summary>Calls a method by name as Unity sends a message; a coroutine method is started. False when there is no such method.</summary>
		internal static bool Call(object target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null)
				return false;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object result = m.Invoke(target, ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
				if (result is IEnumerator routine && target is MonoBehaviour mb)
					StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in _objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go._components)
						if (c is MonoBehaviour mb && mb._enabled && mb._awoken)
							list.Add(mb);
			return list;
		}

		static bool Live(MonoBehaviour mb) { return mb && mb._enabled && mb.gameObject.activeInHierarchy; }

		/// <summary>Runs one frame: Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, destroys, then a pending level load.</summary>
		public static void Frame()
		{
			_inFrame = true;
			// Game time moves by the fixed FrameTime of 1/30 s each frame, where Unity measures
			// how long the frame really took. Paced only sleeps the thread to keep to that rate.
			Time.Advance(FrameTime);
			PhotonNetwork.Pump();
			List<MonoBehaviour> behaviours = LiveBehaviours();
			foreach (MonoBehaviour mb in behaviours)
				if (Live(mb) && !mb._started)
				{
					mb._started = true;
					Call(mb, "Start", null);
				}
			foreach (MonoBehaviour mb in behaviours)
				if (Live(mb) && mb._started)
					Call(mb, "Update", null);
			RunInvokes();
			RunCoroutines(false);
			foreach (MonoBehaviour mb in behaviours)
				if (Live(mb) && mb._started)
					Call(mb, "LateUpdate", null);
			RunCoroutines(true);
			RunDestroys(false);
			Input.EndFrame();
			_inFrame = false;
			if (_pendingLevel != null)
			{
				string level = _pendingLevel;
				_pendingLevel = null;
				DoLoad(level, _pendingAdditive);
			}
			if (Paced)
			{
				if (_pacedFrames++ == 0)
					_paceStart = DateTime.UtcNow;
				TimeSpan ahead = _paceStart.AddSeconds(_pacedFrames * FrameTime) - DateTime.UtcNow;
				if (ahead > TimeSpan.Zero)
					System.Threading.Thread.Sleep(ahead);
			}
		}

		/// <summary>Runs Start now for the live behaviours under the object that have not started yet.</summary>
		internal static void StartNow(GameObject root)
		{
			foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>())
				if (Live(mb) && mb._awoken && !mb._started)
				{
					mb._started = true;
					Call(mb, "Start", null);
				}
		}

		/// <summary>Runs frames until the given seconds of unscaled time have passed.</summary>
		public static void Wait(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
			for (int i = 0; i < frames && Running; i++)
				Frame();
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine(owner, routine);
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (co._stack.Count > 0)
			{
				IEnumerator top = co._stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					break;
				}
				if (!more)
				{
					co._stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					co._stack.Push(nested);
					continue;
				}
				co._wait = current;
				co._frame = Time.frameCount;
				if (current is WaitForSeconds w)
					co._until = Time.time + w._seconds;
				return;
			}
			co._stack.Clear();
			co._done = true;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co._wait;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || co._frame >= Time.frameCount)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= co._until;
			if (w is Coroutine other)
				return other._done;
			if (w is IAwaitable a)
				return a.Ready;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._done)
					continue;
				if (!co._owner || !co._owner.gameObject.activeInHierarchy)
				{
					co._done = true;
					continue;
				}
				if (Ready(co, endOfFrame))
					Step(co);
			}
			_coroutines.RemoveAll(c => c._done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in _coroutines)
				if (co._owner == owner && (methodName == null || co._methodName == methodName))
					co._done = true;
		}

		internal static void StopCoroutine(MonoBehaviour owner, object routine)
		{
			foreach (Coroutine co in _coroutines)
				if (co._owner == owner && (co == routine || co._routine == routine))
					co._done = true;
		}

		internal static void Invoke(MonoBehaviour target, string method, float delay, float rate)
		{
			_invokes.Add(new Invocation { Target = target, Method = method, At = Time.time + delay, Rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			_invokes.RemoveAll(i => i.Target == target && (method == null || i.Method == method));
		}

		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return _invokes.Exists(i => i.Target == target && i.Method == method);
		}

		static void RunInvokes()
		{
			foreach (Invocation i in _invokes.ToArray())
			{
				if (!i.Target)
				{
					_invokes.Remove(i);
					continue;
				}
				if (Time.time < i.At || !_invokes.Contains(i))
					continue;
				if (i.Rate > 0f)
					i.At += i.Rate;
				else
					_invokes.Remove(i);
				Call(i.Target, i.Method, null);
			}
		}

		// ---- destroying ----

		internal static void Destroy(Object obj, float delay)
		{
			if (obj)
				_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys(bool all)
		{
			foreach (KeyValuePair<Object, float> entry in _destroyQueue.ToArray())
				if (all || Time.time >= entry.Value)
				{
					_destroyQueue.Remove(entry);
					DestroyNow(entry.Key);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform)
					DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (Component c in go._components.ToArray())
					DestroyComponent(c, active);
				go.transform.parent = null;
				go._destroyed = true;
				_objects.Remove(go);
			}
			else if (obj is Component c && !(obj is Transform))
			{
				c.gameObject._components.Remove(c);
				DestroyComponent(c, c.gameObject.activeInHierarchy);
			}
			else
				obj._destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c is MonoBehaviour mb && mb._awoken)
			{
				if (active && mb._enabled)
					Call(mb, "OnDisable", null);
				Call(mb, "OnDestroy", null);
				StopCoroutines(mb, null);
				CancelInvoke(mb, null);
			}
			c._destroyed = true;
		}

		// ---- scenes ----

		internal static void LoadLevel(string name, bool additive)
		{
			if (!_scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (_inFrame)
			{
				_pendingLevel = name;
				_pendingAdditive = additive;
			}
			else
				DoLoad(name, additive);
		}

		static void DoLoad(string name, bool additive)
		{
			if (!additive)
			{
				RunDestroys(true);
				foreach (GameObject go in _objects.ToArray())
					if (go.transform.parent == null && !go._dontDestroy)
						DestroyNow(go);
				LoadedLevelName = name;
				LoadedLevel = _sceneNames.IndexOf(name);
			}
			List<Component> built = _built = new List<Component>();
			try
			{
				_scenes[name]();
				for (int i = 0; i < built.Count; i++)
					Fill(built[i]);
			}
			finally
			{
				_built = null;
			}
			foreach (Component c in built)
				if (c is MonoBehaviour mb && mb && mb.gameObject.activeInHierarchy)
					Wake(mb);
			if (!additive)
				foreach (MonoBehaviour mb in LiveBehaviours())
					Call(mb, "OnLevelWasLoaded", LoadedLevel);
		}

		internal static GameObject MakeChild(GameObject parent, string name)
		{
			GameObject child = new GameObject(name, parent._asset);
			child._lenient = true;
			child.transform.parent = parent.transform;
			return child;
		}

		/// <summary>
		/// Gives a game component what its scene or prefab would have held: each serialized field still null gets a
		/// child named after the field with that component (or the one on the object or above it, as a back-reference), a blank child for a GameObject, Resources/TypeName.json for a ScriptableObject, and empty arrays, lists and strings.
		/// </summary>
		static void Fill(Component c)
		{
			Type stubs = typeof(Engine).Assembly == c.GetType().Assembly ? null : typeof(Engine);
			if (stubs == null)
				return;
			for (Type t = c.GetType(); t != null && t.Assembly != stubs.Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f))
						continue;
					Type ft = f.FieldType;
					object value = f.GetValue(c);
					if (value is Object o ? o : value != null)
						continue;
					if (ft == typeof(GameObject))
						f.SetValue(c, MakeChild(c.gameObject, f.Name));
					else if (ft == typeof(Transform))
						f.SetValue(c, MakeChild(c.gameObject, f.Name).transform);
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
						f.SetValue(c, Holder(c.gameObject, ft) ?? MakeChild(c.gameObject, f.Name).AddComponent(ft));
					else if (typeof(ScriptableObject).IsAssignableFrom(ft))
						f.SetValue(c, Resources.Load(ft.Name, ft));
					else
						f.SetValue(c, Resources.Default(ft, 0));
				}
		}

		/// <summary>The component of that type on the object or one above it: what a back-reference in a prefab points at.</summary>
		static Component Holder(GameObject go, Type type)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				foreach (Component c in t.gameObject._components)
					if (c.GetType() == type)
						return c;
			return null;
		}

		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
				return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		// ---- Instantiate ----

		internal static GameObject Clone(GameObject source)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (Object o in map.Values.ToArray())
				if (o is Component c && !(c is Transform))
					Remap(c, map);
			if (copy.activeInHierarchy)
				foreach (MonoBehaviour mb in copy.GetComponentsInChildren<MonoBehaviour>())
					Wake(mb);
			return copy;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy._lenient = source._lenient;
			copy._active = source._active;
			copy.tag = source.tag;
			copy.layer = source.layer;
			Transform st = source.transform, ct = copy.transform;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			map[source] = copy;
			map[st] = ct;
			foreach (Component c in source._components)
			{
				if (c is Transform)
					continue;
				Component clone = (Component)c.CloneShallow();
				clone._gameObject = copy;
				if (clone is MonoBehaviour mb)
					mb._awoken = mb._started = false;
				copy._components.Add(clone);
				map[c] = clone;
			}
			foreach (Transform child in st)
				CloneTree(child.gameObject, map).transform.parent = ct;
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.DeclaringType == typeof(Component))
						continue;
					object value = f.GetValue(c);
					if (value is Object o)
					{
						if (map.TryGetValue(o, out Object mapped))
							f.SetValue(c, mapped);
					}
					else if (value is Array array && !(value is string))
					{
						Array copy = (Array)array.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m))
								copy.SetValue(m, i);
							else if (Plain(copy.GetValue(i)))
								copy.SetValue(CopyPlain(copy.GetValue(i), map), i);
						f.SetValue(c, copy);
					}
					else if (Plain(value))
						f.SetValue(c, CopyPlain(value, map));
					else if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
					{
						IList copy = (IList)Activator.CreateInstance(value.GetType());
						foreach (object e in list)
							copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
						f.SetValue(c, copy);
					}
				}
		}

		/// <summary>An object of one of the game's serializable classes: the copy gets its own, as Unity's Instantiate gives it.</summary>
		static bool Plain(object value)
		{
			return value != null && !(value is Object) && value.GetType().IsClass && value.GetType().IsSerializable && value.GetType().Assembly != typeof(object).Assembly;
		}

		/// <summary>A copy of a serializable object whose references into the copied tree point at the copies.</summary>
		static object CopyPlain(object value, Dictionary<Object, Object> map)
		{
			object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
			foreach (FieldInfo f in copy.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.GetValue(copy) is Object o && map.TryGetValue(o, out Object m))
					f.SetValue(copy, m);
			return copy;
		}

		// ---- the host's commands ----

		/// <summary>Reads commands a line at a time until `quit`, the end of input, or Application.Quit.</summary>
		public static void Run(TextReader input, bool echo)
		{
			string line;
			while (Running && (line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				if (echo)
					Console.WriteLine("> " + line);
				try
				{
					Execute(line);
				}
				catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
				{
					Console.WriteLine("error: " + e.Message);
				}
			}
		}

		public static void Execute(string line)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string[] args = words.Skip(1).ToArray();
			switch (words[0])
			{
				case "show":
					Show(args.Length > 0 ? args[0] : null);
					break;
				case "wait":
					Wait(float.Parse(args[0], CultureInfo.InvariantCulture));
					break;
				case "frames":
					for (int i = int.Parse(args[0]); i > 0 && Running; i--)
						Frame();
					break;
				case "tap":
					UIKit.Tap(string.Join(" ", args));
					break;
				case "quit":
					Application.Quit();
					break;
				case "key":
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), args[0], true);
					Input.SetKey(key, true);
					Frame();
					Input.SetKey(key, false);
					Frame();
					break;
				case "button":
					Input.SetButton(args[0], args[1] == "down");
					Frame();
					break;
				case "axis":
					Input.SetAxis(args[0], float.Parse(args[1], CultureInfo.InvariantCulture));
					Frame();
					break;
				case "touch":
					Input.SetTouch(int.Parse(args[0]), (TouchPhase)Enum.Parse(typeof(TouchPhase), args[1], true),
						new Vector2(float.Parse(args[2], CultureInfo.InvariantCulture), float.Parse(args[3], CultureInfo.InvariantCulture)));
					Frame();
					break;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
		}

		/// <summary>Prints the scene: each visible control of the UI kit (under the named object, if given).</summary>
		public static void Show(string path)
		{
			Console.WriteLine("[scene " + LoadedLevelName + "]");
			foreach (GameObject go in _objects.ToArray())
				if (go.transform.parent == null)
					ShowTree(go, path, path == null);
		}

		static void ShowTree(GameObject go, string path, bool printing)
		{
			if (!go.activeInHierarchy)
				return;
			string p = go.transform.Path();
			printing |= go.name == path || p == path || p.EndsWith("/" + path, StringComparison.Ordinal);
			string[] texts = go._components.Select(UIKit.Describe).Where(t => t != null).ToArray();
			if (printing && texts.Length > 0)
				Console.WriteLine(p + "  " + string.Join("  ", texts));
			foreach (Transform t in go.transform)
				ShowTree(t.gameObject, path, printing);
		}

		internal static string PathOf(GameObject go) { return go.transform.Path(); }
	}
}
