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
		public static string temporaryCachePath => Path.Combine(Engine.persistentDataPath, "cache");
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => false;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static string version => "1.0";
		public static string unityVersion => "4.6.0";
		public static SystemLanguage systemLanguage => SystemLanguage.Chinese;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; }
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel => 0;
		public static bool isLoadingLevel { get; private set; }
		public static bool quitRequested { get; private set; }
		public static void Quit() { quitRequested = true; }
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
		public static void RegisterLogCallback(LogCallback handler) => s_log = handler;
		// The level loads at the end of the frame: the scene's objects not kept by DontDestroyOnLoad are destroyed.
		public static void LoadLevel(string name) => Engine.s_endOfFrame.Add(() => Engine.LoadLevel(name));
		public static void LoadLevel(int index) => LoadLevel(index.ToString());
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation { m_progress = 0.9f };
			isLoadingLevel = true;
			Action load = null;
			load = () => { if (!op.allowSceneActivation) { Engine.s_endOfFrame.Add(load); return; } Engine.LoadLevel(name); isLoadingLevel = false; op.m_done = true; };
			Engine.s_endOfFrame.Add(load);
			return op;
		}
		public static AsyncOperation LoadLevelAsync(int index) => LoadLevelAsync(index.ToString());
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WP8Player = 20 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum SystemLanguage { Chinese = 6, English = 10, Unknown = 42 }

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
		public static void DeleteAll() => Values.Clear();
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
		public static string deviceModel => "PC";
		public static string deviceName => Environment.MachineName;
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static int graphicsDeviceID => 0;
		public static string graphicsDeviceName => "none";
		public static int systemMemorySize => 4096;
		public static int processorCount => Environment.ProcessorCount;
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) => true;
	}
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	// No Java here: calls do nothing and return default values.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => default;
		public T GetStatic<T>(string fieldName) => default;
		public T CallStatic<T>(string methodName, params object[] args) => default;
		public void CallStatic(string methodName, params object[] args) { }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
