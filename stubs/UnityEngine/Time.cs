// Stand-in for UnityEngine.Time, Input, Screen, Application, SystemInfo and Debug: a frame clock and host-set input.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// No smoothing is done, unlike Unity, which averages recent frame times.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup => unscaledTime;
		public static float timeSinceLevelLoad => time - levelLoadTime;
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		internal static float levelLoadTime;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			// deltaTime is not capped by maximumDeltaTime, unlike Unity, which clamps long frames
			// to that value.
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
		}

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = unscaledTime = fixedTime = levelLoadTime = 0;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public int tapCount { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

	// マウス (= 1 本指のタッチ): ホストが EngineHost.SetMouse で決め, フレームの頭で反映する
	public static class Input
	{
		internal static Vector3 nextPos;
		internal static bool nextDown;
		static Vector3 pos, prevPos;
		static bool down, prevDown;

		internal static void BeginFrame()
		{
			prevDown = down;
			prevPos = pos;
			down = nextDown;
			pos = nextPos;
		}
		internal static void Reset() { nextPos = pos = prevPos = Vector3.zero; nextDown = down = prevDown = false; }

		public static Vector3 mousePosition => pos;
		public static bool GetMouseButton(int button) => button == 0 && down;
		public static bool GetMouseButtonDown(int button) => button == 0 && down && !prevDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && !down && prevDown;
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool touchSupported => true;
		public static bool mousePresent => false;
		public static int touchCount => down || prevDown ? 1 : 0;
		public static Touch[] touches => touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) };
		public static Touch GetTouch(int index)
		{
			if (index >= touchCount) throw new ArgumentException("Index out of bounds.");
			var phase = !prevDown ? TouchPhase.Began : !down ? TouchPhase.Ended : pos != prevPos ? TouchPhase.Moved : TouchPhase.Stationary;
			return new Touch { position = pos, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : (Vector2)(pos - prevPos), deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = phase };
		}
		public static bool anyKey => down;
		public static bool anyKeyDown => GetMouseButtonDown(0);
		public static bool GetKey(KeyCode key) => key == KeyCode.Mouse0 && down;
		public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 && GetMouseButtonDown(0);
		public static bool GetKeyUp(KeyCode key) => key == KeyCode.Mouse0 && GetMouseButtonUp(0);
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed here, unlike Unity, which reports the real display or window
		/// size.
		/// </summary>
		public static int width => 640;
		public static int height => 1136;
		public static float dpi => 320f;
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static int levelCount => Engine.sceneOrder.Count;
		public static bool isLoadingLevel => Engine.pendingLevel != null;
		public static void LoadLevel(string name) => Engine.LoadLevel(name);
		public static void LoadLevel(int index) => Engine.LoadLevel(index >= 0 && index < Engine.sceneOrder.Count ? Engine.sceneOrder[index] : null);
		public static void LoadLevelAdditive(string name) => Engine.Build(name);
		public static void OpenURL(string url) { EngineHost.LastOpenedUrl = url; Debug.Log("OpenURL: " + url); }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => true;
		public static string persistentDataPath
		{
			get { var p = Path.Combine(Path.GetTempPath(), "game-host", "persistent"); Directory.CreateDirectory(p); return p; }
		}
		public static string temporaryCachePath
		{
			get { var p = Path.Combine(Path.GetTempPath(), "game-host", "cache"); Directory.CreateDirectory(p); return p; }
		}
		public static void Quit() => EngineHost.Quit();
	}

	public static class SystemInfo
	{
		/// <summary>
		/// These device values are fixed, unlike Unity, which reads them from the device it runs
		/// on.
		/// </summary>
		public static string operatingSystem => "Android OS 4.4";
		public static string deviceModel => "HostDevice";
		public static string deviceName => "HostDevice";
		// PlayerPrefs ファイルごとに固定の値
		public static string deviceUniqueIdentifier
		{
			get
			{
				var h = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(EngineHost.PlayerPrefsFile ?? ""));
				return Convert.ToHexString(h).ToLowerInvariant();
			}
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild => false;
		static void Write(string line)
		{
			EngineHost.log.Add(line);
			Console.Out.WriteLine(line);
		}
		static string Text(object m) => m == null ? "Null" : m.ToString();
		public static void Log(object message) => Write(Text(message));
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Write("WARNING: " + Text(message));
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Write("ERROR: " + Text(message));
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception e)
		{
			var at = e.StackTrace?.Split('\n')[0].Trim();
			Write("ERROR: " + e.GetType().Name + ": " + e.Message + (at != null ? " (" + at + ")" : ""));
		}
		public static void LogException(Exception e, Object context) => LogException(e);
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
		public static void Break() { }
	}
}
