// Stand-in for UnityEngine's Time, Debug, Input and Screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
	public sealed class Time
	{
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			frameCount++;
		}
	}

	public sealed class Debug
	{
		static void Write(LogType type, object message, string stack = "")
		{
			Engine.log?.WriteLine("[" + type + "] " + message);
			Application.s_log?.Invoke(message?.ToString(), stack, type);
		}
		public static void Log(object message) => Write(LogType.Log, message);
		/// <summary>
		/// This stub ignores the context. In Unity, the Editor uses it to highlight that object
		/// when the message is selected.
		/// </summary>
		public static void Log(object message, Object context) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogError(object message, Object context) => Write(LogType.Error, message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception, exception?.StackTrace);
	}

	// Fed by the host: set the statics, or press keys and buttons for the next frame.
	// Fed by the host: set the statics, or press keys and mouse buttons for the next frame.
	public static class Input
	{
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>(), s_next = new HashSet<KeyCode>(), s_nextUp = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
		public static void Press(KeyCode key) => s_next.Add(key);
		public static void Release(KeyCode key) => s_nextUp.Add(key);
		internal static void BeginFrame()
		{
			s_down.Clear(); s_up.Clear();
			s_down.UnionWith(s_next); s_up.UnionWith(s_nextUp);
			s_next.Clear(); s_nextUp.Clear();
		}
		public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => s_up.Contains(KeyCode.Mouse0 + button);
	}
	public enum KeyCode { None = 0, Escape = 27, Mouse0 = 323, Mouse1, Mouse2 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public static class Screen
	{
		/// <summary>
		/// These are fixed values the host may set. In Unity, width and height report the real
		/// window size.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; }
	}
	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
}
