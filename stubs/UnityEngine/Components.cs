// Stand-in for the Unity engine, which cannot run here: rendering, sound, UI, resources, time, input and log.
// Nothing is drawn or heard: renderers and sources only keep what the game sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
	}

	public class Sprite : Object
	{
		public Rect rect;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public Material material;

		/// <summary>
		/// Both do nothing in this stub, while Unity's LineRenderer keeps the points and widths it
		/// draws with.
		/// </summary>
		public void SetPosition(int index, Vector3 position) { }
		public void SetWidth(float start, float end) { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here, while Unity's Shader.Find gives null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { name = shader.name; }
		public void SetColor(string propertyName, Color color) { }
	}

	public class Animator : Behaviour { }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// isPlaying stays true until Stop, while in Unity it turns false once the clip has
		/// finished.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { Host.GizmoLines.Add((from, to, color)); }
	}

	// Resources/<path>.png in the output folder; a sheet's frames are squares as high as the sheet
	public static class Resources
	{
		static string Folder(string path) { return Path.Combine(AppContext.BaseDirectory, "Resources", path); }

		static (int width, int height) Size(string file)
		{
			byte[] header = new byte[24];
			using (FileStream stream = File.OpenRead(file)) stream.ReadExactly(header);
			return (header[16] << 24 | header[17] << 16 | header[18] << 8 | header[19],
				header[20] << 24 | header[21] << 16 | header[22] << 8 | header[23]);
		}

		public static T Load<T>(string path) where T : Object
		{
			string file = Folder(path + ".png");
			if (!File.Exists(file)) return null;
			var size = Size(file);
			return new Sprite { name = Path.GetFileName(path), rect = new Rect(0, 0, size.width, size.height) } as T;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var sprites = new List<T>();
			if (Directory.Exists(Folder(path)))
				foreach (string file in Directory.GetFiles(Folder(path), "*.png").OrderBy(f => f, StringComparer.Ordinal))
				{
					var size = Size(file);
					for (int i = 0; i < size.width / size.height; i++)
						sprites.Add(new Sprite
						{
							name = Path.GetFileNameWithoutExtension(file) + "_" + i,
							rect = new Rect(i * size.height, 0, size.height, size.height)
						} as T);
				}
			return sprites.ToArray();
		}
	}

	public static class Time
	{
		public static float time { get { return (float)Host.now; } }
		public static float deltaTime { get; internal set; }
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		public static void InitState(int seed) { random = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		/// <summary>
		/// max is never returned here, as NextDouble is below 1, unlike Unity, whose float Range
		/// includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public enum KeyCode { Alpha1, Alpha2, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }

	// what the host holds this frame; Down and Up are the change since the last frame
	public static class Input
	{
		internal static HashSet<string> held = new HashSet<string>(), last = new HashSet<string>(), next = new HashSet<string>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>(), nextAxes = new Dictionary<string, float>();

		internal static void NextFrame()
		{
			last = held;
			held = new HashSet<string>(next);
			axes = new Dictionary<string, float>(nextAxes);
		}

		public static bool GetKeyDown(KeyCode key) { return GetButtonDown(key.ToString()); }
		public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return held.Contains(buttonName) && !last.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return !held.Contains(buttonName) && last.Contains(buttonName); }
		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
	}
}
