// Stand-in for UnityEngine.Application, PlayerPrefs, SystemInfo and platform glue (Handheld, AndroidJavaObject).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback s_log;
		public static string dataPath => Engine.dataPath;
		public static string persistentDataPath => Engine.persistentDataPath;
		public static string streamingAssetsPath => Engine.streamingAssetsPath;
		public static bool isEditor { get; set; }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; }
		/// <summary>
		/// Only sets Engine.quit for the host to see; Unity closes the player.
		/// </summary>
		public static void Quit() => Engine.quit = true;
		/// <summary>
		/// Only logs the address; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
		public static void RegisterLogCallback(LogCallback handler) => s_log = handler;
		// The level loads at the end of the frame: the scene's objects not kept by DontDestroyOnLoad are destroyed.
		public static void LoadLevel(string name) => Engine.s_endOfFrame.Add(() => Engine.LoadLevel(name));
		/// <summary>
		/// Progress is set to 0.9 at once rather than rising as Unity's does while loading, and the
		/// level loads at the end of the current frame.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation { m_progress = 0.9f };
			Engine.s_endOfFrame.Add(() => { Engine.LoadLevel(name); op.m_done = true; });
			return op;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16, WP8Player = 20 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	// In memory; Save writes them to PlayerPrefs.txt under persistentDataPath (one "key<TAB>type<TAB>value" a line), read at first use.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string FilePath => Path.Combine(Engine.persistentDataPath, "PlayerPrefs.txt");
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values != null) return s_values;
				s_values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length < 3) continue;
						string v = Uri.UnescapeDataString(p[2]);
						s_values[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? int.Parse(v) : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return s_values;
			}
		}
		static T Get<T>(string key, T def) => Values.TryGetValue(key, out object v) && v is T t ? t : def;
		public static void SetInt(string key, int value) => Values[key] = value;
		public static void SetFloat(string key, float value) => Values[key] = value;
		public static void SetString(string key, string value) => Values[key] = value;
		public static int GetInt(string key) => Get(key, 0);
		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public static float GetFloat(string key) => Get(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
		public static string GetString(string key) => Get(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) => Values.Remove(key);
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (var kv in Values)
				lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
			Directory.CreateDirectory(Engine.persistentDataPath);
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => Environment.MachineName;
		public static string operatingSystem => Environment.OSVersion.ToString();
		/// <summary>
		/// Always 0, where Unity reports the graphics card's id.
		/// </summary>
		public static int graphicsDeviceID => 0;
	}

	public static class Handheld
	{
		/// <summary>
		/// Plays nothing and returns true at once; Unity plays the movie full screen on handheld
		/// devices.
		/// </summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) => true;
	}
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	// No Java here: calls do nothing (the game's activity never reports a purchase paid) and return default values; a static
	// object field is a blank object.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default;
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
