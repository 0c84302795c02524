// Stand-in for Unity's built-in components and drawing (nothing is drawn here): Camera, Renderer, Material,
// Animation, ParticleSystem, Rigidbody, Display, GUI/GUILayout, Social.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float depth;
		public float orthographicSize = 1f;
		public bool orthographic;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Color backgroundColor = Color.black;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
					if (go.camera != null)
						return go.camera;
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>(); } }

		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }

		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

		public Vector3 WorldToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }

		public Vector3 ViewportToWorldPoint(Vector3 position) { return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z); }

		public float aspect = (float)Screen.width / Screen.height;

		public Rect pixelRect = new Rect(0f, 0f, Screen.width, Screen.height);

		public float pixelHeight { get { return pixelRect.height; } }

		public void ResetAspect() { aspect = (float)Screen.width / Screen.height; }

		public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
	}

	/// <summary>A display's buffer: nothing is drawn into it.</summary>
	public struct RenderBuffer { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;

		public Material() { }
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture { }

	public class Renderer : Component
	{
		Material _material;

		public bool enabled = true;

		public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }

		public Material sharedMaterial { get { return material; } set { material = value; } }

		public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
	}

	public class AnimationClip : Object
	{
		public float length;
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
		public float time;
		public float length;
	}

	public enum PlayMode { StopSameLayer, StopAll }

	/// <summary>Plays nothing: a named clip counts as playing until Stop.</summary>
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		string _playing;

		public AnimationClip clip;
		public bool playAutomatically = true;

		public AnimationState this[string name]
		{
			get
			{
				if (!_states.TryGetValue(name, out AnimationState s))
					_states[name] = s = new AnimationState { name = name };
				return s;
			}
		}

		public bool isPlaying { get { return _playing != null; } }

		public bool Play() { return Play(clip != null ? clip.name : "default"); }

		public bool Play(string name) { _playing = name; return true; }

		public bool Play(string name, PlayMode mode) { return Play(name); }

		public void CrossFade(string name) { Play(name); }

		public bool IsPlaying(string name) { return _playing == name; }

		public void Stop() { _playing = null; }

		public void Stop(string name) { if (_playing == name) _playing = null; }

		public void AddClip(AnimationClip c, string name) { this[name].length = c != null ? c.length : 0f; }

		public AnimationClip GetClip(string name) { return _states.ContainsKey(name) ? new AnimationClip { name = name } : null; }
	}

	public class ParticleSystem : Component
	{
		bool _playing;

		public bool isPlaying { get { return _playing; } }

		public void Play() { _playing = true; }

		public void Stop() { _playing = false; }

		public void Clear() { }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;

		public void AddForce(Vector3 force) { velocity += force / mass; }

		public void AddForce(Vector3 force, ForceMode mode) { velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Impulse ? force : force / mass; }
	}

	/// <summary>The device's screen only: no second display is ever attached here.</summary>
	public class Display
	{
		public static Display main = new Display();
		public static Display[] displays = { main };

		public int renderingWidth { get { return Screen.width; } }
		public int renderingHeight { get { return Screen.height; } }
		public int systemWidth { get { return Screen.width; } }
		public int systemHeight { get { return Screen.height; } }

		public void Activate() { }

		public RenderBuffer colorBuffer { get { return new RenderBuffer(); } }

		public RenderBuffer depthBuffer { get { return new RenderBuffer(); } }

		public void SetRenderingResolution(int width, int height) { }
	}

	public class GUIStyle
	{
		public int fontSize;
		public RectOffset padding = new RectOffset();
		public RectOffset margin = new RectOffset();
		public bool wordWrap;
		public RectOffset border = new RectOffset();
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUILayoutOption { }

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle();
	}

	/// <summary>OnGUI is never drawn here; these answer as if nothing were pressed.</summary>
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;
		public static bool enabled = true;

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static void Box(Rect position, string text) { }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
	}

	/// <summary>Scores and achievement progress reported to the platform are kept here, by board and achievement.</summary>
	public static class Social
	{
		public static readonly Dictionary<string, long> ReportedScores = new Dictionary<string, long>();
		public static readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			ReportedProgress[achievementID] = progress;
			callback?.Invoke(true);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			ReportedScores[board] = score;
			callback?.Invoke(true);
		}
	}
}
