// Stand-in for Unity's Time, Input, Screen, Cursor, Application, Debug, Resources and Gizmos. The
// host sets keys, axes, joystick names, mouse and touches; Resources reads text files under the
// game's Resources/ folder and assets the host registers. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float fixedDeltaTime = 0.02f;
		public static float time { get { return Engine.time; } }
		public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : Engine.frameDelta; } }
	}

	public enum KeyCode
	{
		None, Space, Escape, LeftControl, RightControl, UpArrow, DownArrow, LeftArrow, RightArrow, F8,
		A, B, C, D, E, F, G, S, W, X, Z
	}

	public struct Touch
	{
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public int fingerId { get; internal set; }
	}

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), prev = new HashSet<KeyCode>();
		internal static HashSet<int> mouse = new HashSet<int>(), prevMouse = new HashSet<int>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static string[] joysticks = new string[0];

		public static Vector3 mousePosition { get; internal set; }
		public static Touch[] touches { get; internal set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return held.Contains(k) && !prev.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return !held.Contains(k) && prev.Contains(k); }
		public static bool GetMouseButtonDown(int button) { return mouse.Contains(button) && !prevMouse.Contains(button); }
		public static string[] GetJoystickNames() { return joysticks; }

		/// <summary>
		/// Horizontal and Vertical jump straight to -1, 0 or 1 from the arrow and WASD keys,
		/// without Unity's input smoothing; any other axis the host has not set gives 0 in this
		/// stub, where Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			if (axisName == "Horizontal") return Keys(KeyCode.RightArrow, KeyCode.D) - Keys(KeyCode.LeftArrow, KeyCode.A);
			if (axisName == "Vertical") return Keys(KeyCode.UpArrow, KeyCode.W) - Keys(KeyCode.DownArrow, KeyCode.S);
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0;
		}
		static float Keys(KeyCode a, KeyCode b) { return held.Contains(a) || held.Contains(b) ? 1 : 0; }

		internal static void EndFrame()
		{
			prev = new HashSet<KeyCode>(held);
			prevMouse = new HashSet<int>(mouse);
		}
		internal static void Reset()
		{
			held.Clear(); prev.Clear(); mouse.Clear(); prevMouse.Clear(); axes.Clear();
			joysticks = new string[0]; touches = new Touch[0]; mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
	}

	public static class Cursor
	{
		public static bool visible = true;
	}

	public static class Application
	{
		static string data;
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Unlike Unity's read-only dataPath, this one can be set. By default it is a folder under
		/// the system temp path, and the folder is created on every read.
		/// </summary>
		public static string dataPath
		{
			get
			{
				if (data == null) data = Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(data);
				return data;
			}
			set { data = value; }
		}
		public static void Quit() { StandIn.Host.Quit = true; }
		public static void OpenURL(string url)
		{
			StandIn.Host.OpenedUrls.Add(url);
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			StandIn.Host.Log.Add(message + "");
			Console.WriteLine(message);
		}
		public static void LogError(object message)
		{
			StandIn.Host.Log.Add(message + "");
			StandIn.Host.Errors.Add(message + "");
			Console.WriteLine("Error: " + message);
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			Object o;
			if (StandIn.Host.resources.TryGetValue(path, out o)) return o;
			string dir = Path.Combine(StandIn.Host.GameRoot, "Resources", Path.GetDirectoryName(path) ?? "");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
		}

		public static T Load<T>(string path) where T : Object { return As<T>(Load(path)); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return StandIn.Host.resources.Where(p => p.Key.StartsWith(path)).Select(p => As<T>(p.Value)).Where(o => o != null).ToArray();
		}

		static T As<T>(Object o) where T : Object
		{
			if (o is T) return (T)o;
			GameObject g = o as GameObject;
			return g == null ? null : (T)(object)g.GetComponent(typeof(T));
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// These draw calls draw nothing in this stub.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
