// Stand-in for the Unity engine's static services: Time, Input (set by the host for each frame),
// Application, PlayerPrefs (kept in the file Engine.PrefsPath names), Random, Debug, Resources,
// Gizmos and the inspector attribute.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount;
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 deltaPosition;
	}

	/// <summary>The host sets axes, held buttons and touches; a key press lasts one frame.</summary>
	public static class Input
	{
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		private static readonly HashSet<int> mouseButtons = new HashSet<int>();
		private static Touch[] touches = new Touch[0];

		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return mouseButtons.Contains(button); }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		public static void SetMouseButton(int button, bool held)
		{
			if (held)
				mouseButtons.Add(button);
			else
				mouseButtons.Remove(button);
		}

		public static void SetTouches(params Touch[] current) { touches = current; }

		internal static void EndFrame() { keysDown.Clear(); }

		internal static void Clear()
		{
			axes.Clear();
			keysDown.Clear();
			mouseButtons.Clear();
			touches = new Touch[0];
		}
	}

	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		/// <summary>Set by the host; a desktop platform unless it says otherwise.</summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string loadedLevelName = string.Empty;

		/// <summary>The scene is replaced at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			// The name changes at once here, while Unity changes loadedLevelName only after the
			// new scene has loaded.
			loadedLevelName = name;
			Engine.levelToLoad = name;
		}
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values = new Dictionary<string, string>();

		internal static void Load()
		{
			values = new Dictionary<string, string>();
			if (Engine.PrefsPath != null && File.Exists(Engine.PrefsPath))
			{
				foreach (string line in File.ReadAllLines(Engine.PrefsPath))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0)
						values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
				}
			}
		}

		public static string GetString(string key)
		{
			string v;
			return values.TryGetValue(key, out v) ? v : string.Empty;
		}

		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }

		public static void Save()
		{
			if (Engine.PrefsPath == null)
				return;
			var lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
				lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
			File.WriteAllLines(Engine.PrefsPath, lines);
		}
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		/// <summary>Seeds the generator.</summary>
		public static int seed
		{
			set { generator = new System.Random(value); }
		}

		/// <summary>min inclusive, max exclusive.</summary>
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

		/// <summary>
		/// This never returns max, whereas Unity's float Range can return it.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Resources
	{
		/// <summary>
		/// Does nothing here; Unity unloads the assets nothing references.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
