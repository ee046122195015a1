// Stand-in for the engine's services (UnityEngine): frame time, screen, input, saved settings, log,
// application and screenshots. The host sets the frame's time, screen and input; what the engine
// would do on the device (open an address, quit, save a picture) is printed instead.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime, time;
	}

	public static class Screen
	{
		public static int width, height;
	}

	public enum TouchPhase { Began, Moved, Stationary }

	public enum KeyCode { S }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	}

	/// <summary>Kept in memory for the run: they outlive a level load.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue) => ints.GetValueOrDefault(key, defaultValue);
		public static void SetInt(string key, int value) => ints[key] = value;
		public static void Save() { }
		public static void DeleteAll() => ints.Clear();
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Application
	{
		/// <summary>The scene builder of each level, registered by the host.</summary>
		public static Dictionary<int, Action> levels = new Dictionary<int, Action>();
		public static int loadedLevel;
		internal static int? levelToLoad;
		/// <summary>Set by Quit, for the host to stop.</summary>
		public static bool hasQuit;

		/// <summary>The scene is rebuilt at the end of the frame.</summary>
		public static void LoadLevel(int level) => levelToLoad = level;

		public static void OpenURL(string url) => Debug.Log("open " + url);

		public static void Quit()
		{
			Debug.Log("quit");
			hasQuit = true;
		}
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename, int superSize) => Debug.Log($"screenshot {filename} {Screen.width * superSize}x{Screen.height * superSize}");
	}
}
