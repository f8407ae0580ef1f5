// The start: does Unity's part for the boot scene (paths and hosts of this machine, Main with its UI root and camera, the scene camera),
// runs frames at 30 per second and carries out terminal commands through NGUI's own events.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;
using SOLVATOR;
using UnityEngine;

public static class Boot
{
	static readonly Stopwatch s_clock = Stopwatch.StartNew();
	static double s_nextFrame;

	// Frames run without the sleep that keeps 30 a second (tests).
	public static bool fast;

	// Paths point at res/ and a settings folder (default a temp folder), the update host at res/ packed there as it serves
	// bundles (read through file://), the servers at 127.0.0.1:port.
	public static void start(string resPath, int port, string persistentPath = null)
	{
		string res = Path.GetFullPath(resPath);
		Engine.persistentDataPath = persistentPath ?? Path.Combine(Path.GetTempPath(), "solvator");
		string served = Path.Combine(Engine.persistentDataPath, "served");
		pack(res, served, "Data_editor");
		Engine.dataPath = served;
		Engine.streamingAssetsPath = Path.Combine(served, "StreamingAssets");
		Engine.resourcesPath = Path.Combine(res, "Resources");
		// as in the editor: no SDK platform, the update host is the one set here
		Application.isEditor = true;
		Application.platform = RuntimePlatform.LinuxEditor;

		GameObject go = new GameObject("Main");
		GameObject root = new GameObject("UI Root", typeof(UIRoot));
		root.transform.parent = go.transform;
		GameObject cam = new GameObject("Camera", typeof(Camera), typeof(UICamera));
		cam.transform.parent = root.transform;
		// the scene's camera: SceneCamera follows the role with it, under the object its shakes move
		GameObject shaker = new GameObject("Camera Shaker");
		GameObject sceneCam = new GameObject("Main Camera", typeof(Camera));
		sceneCam.transform.parent = shaker.transform;
		sceneCam.AddComponent<SceneCamera>().m_shakerObj = shaker;
		Main main = go.AddComponent<Main>();
		main.m_uiRoot = root.GetComponent<UIRoot>();
		main.m_uiCamera = cam.GetComponent<UICamera>();
		WWWResourceMng resMng = go.AddComponent<WWWResourceMng>();
		resMng.m_webUpdateHostLocal = "127.0.0.1";
		resMng.m_webUpdateHostRemotes = new string[] { "127.0.0.1" };
		resMng.m_webUpdateHostUrl = new Uri(Path.Combine(served, "update")).AbsoluteUri + "/";
		// the remote config may name another account server: each scene starts with this machine's (its web side on the same port)
		Engine.levelLoaded += name =>
		{
			MonoSingleton<NetMng>.Instance.m_strAccountServerHost = "127.0.0.1";
			MonoSingleton<NetMng>.Instance.m_nAccountServerPort = port;
			MonoSingleton<NetMng>.Instance.m_nAccountCodePort = port;
		};
	}

	// A bundle as the update host serves it: a folder of one file, the bundle folder's files zipped and scrambled the way
	// ConfigUtility.CloneBundle unscrambles them. Folders of folders and the data folder are copied with their files as they are.
	static void pack(string from, string to, string dataFolder)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
		foreach (string dir in Directory.GetDirectories(from))
		{
			string name = Path.GetFileName(dir), into = Path.Combine(to, name);
			if (Directory.GetDirectories(dir).Length > 0 || name == dataFolder) { pack(dir, into, dataFolder); continue; }
			MemoryStream zip = new MemoryStream();
			ZipFile.CreateFromDirectory(dir, zip);
			Directory.CreateDirectory(into);
			File.WriteAllBytes(Path.Combine(into, "bundle.bytes"), ConfigUtility.A(zip.ToArray(), ConfigUtility.bpq));
		}
	}

	static readonly FieldInfo s_heartSent = typeof(TCPSession).GetField("m_lastSendHeartMsgTime", BindingFlags.Instance | BindingFlags.NonPublic);
	static readonly FieldInfo s_heartGot = typeof(TCPSession).GetField("m_lastRecvHeartMsgTime", BindingFlags.Instance | BindingFlags.NonPublic);

	// One frame, then a sleep to keep 30 frames a second. Fast: no sleep, but as the game's clock then runs far ahead of
	// the machine's, a frame waits (up to 10 s) for the answer to a heartbeat that the game would soon take for lost.
	public static void frame()
	{
		for (Stopwatch wall = Stopwatch.StartNew(); fast && heartbeatLate() && wall.Elapsed.TotalSeconds < 10;) Thread.Sleep(1);
		Engine.RunFrame();
		if (fast) return;
		s_nextFrame = Math.Max(s_nextFrame + Engine.frameStep, s_clock.Elapsed.TotalSeconds - 0.1);
		double wait = s_nextFrame - s_clock.Elapsed.TotalSeconds;
		if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
	}

	static bool heartbeatLate()
	{
		if (!MonoSingleton<NetMng>.HasInstance) return false;
		foreach (TCPSession s in new[] { MonoSingleton<NetMng>.Instance.m_mainTcpSession, MonoSingleton<NetMng>.Instance.m_chatTcpSession })
			if (s != null && s.IsConnected && (float)s_heartSent.GetValue(s) > (float)s_heartGot.GetValue(s) && ConfigUtility.time - (float)s_heartSent.GetValue(s) > 5f) return true;
		return false;
	}

	// show | click PATH [X Y] | type PATH TEXT | toggle PATH | drag PATH ONTO | stick PATH X Y SECONDS | wait SECONDS | quit; returns what it prints.
	public static string runCommand(string line)
	{
		string[] p = line.Trim().Split(new[] { ' ' }, 3);
		UIRoot root = MonoSingleton<Main>.Instance.m_uiRoot;
		try
		{
			switch (p[0])
			{
				case "": return "";
				case "show": return show(root.transform);
				case "wait":
					for (float end = Time.time + float.Parse(p[1], CultureInfo.InvariantCulture); Time.time < end - 0.001f;) frame();
					return "";
				case "quit": MonoSingleton<Main>.Instance.quit(); return "";
				case "click": case "toggle": case "type": case "drag": case "stick": break;
				default: return "unknown command: " + p[0] + "\n";
			}
			GameObject go = p.Length > 1 ? find(root.transform, p[1]) : null;
			if (go == null) return "not shown: " + (p.Length > 1 ? p[1] : "") + "\n";
			if (p[0] == "type")
			{
				UIInput input = go.GetComponent<UIInput>();
				if (input == null) return "no input: " + p[1] + "\n";
				input.value = "";
				input.Insert(p.Length > 2 ? p[2] : "");
				return "";
			}
			if (p[0] == "drag")
			{
				// as NGUI delivers it: pressed and dragged, released over the other (it gets the drop), the button up
				GameObject onto = p.Length > 2 ? find(root.transform, p[2]) : null;
				if (onto == null) return "not shown: " + (p.Length > 2 ? p[2] : "") + "\n";
				UICamera.currentTouch = new UICamera.MouseOrTouch();
				UICamera.Notify(go, "OnPress", true);
				UICamera.Notify(go, "OnDrag", Vector2.zero);
				UICamera.Notify(onto, "OnDrop", go);
				UICamera.Notify(go, "OnPress", false);
				UICamera.currentTouch = null;
				Input.Release(KeyCode.Mouse0);
				return "";
			}
			if (p[0] == "stick")
			{
				// a thumb pressed on it and dragged by X Y screen pixels, held there for the seconds (frames run), then lifted
				string[] a = p[2].Split(' ');
				Vector2 at = UICamera.mainCamera.WorldToScreenPoint(go.transform.position);
				UICamera.currentTouch = new UICamera.MouseOrTouch { pos = at };
				UICamera.Notify(go, "OnPress", true);
				UICamera.currentTouch.pos = at + new Vector2(float.Parse(a[0], CultureInfo.InvariantCulture), float.Parse(a[1], CultureInfo.InvariantCulture));
				for (float end = Time.time + float.Parse(a[2], CultureInfo.InvariantCulture); Time.time < end - 0.001f; frame())
					UICamera.Notify(go, "OnDrag", Vector2.zero);
				UICamera.Notify(go, "OnPress", false);
				UICamera.currentTouch = null;
				return "";
			}
			// a click as NGUI delivers it: press, release, click (UIToggle flips on click), at the screen point X Y if given
			UICamera.currentTouch = new UICamera.MouseOrTouch();
			if (p[0] == "click" && p.Length > 2)
			{
				string[] xy = p[2].Split(' ');
				UICamera.currentTouch.pos = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
				UICamera.Raycast(UICamera.currentTouch.pos);
			}
			UICamera.Notify(go, "OnPress", true);
			UICamera.Notify(go, "OnPress", false);
			UICamera.Notify(go, "OnClick", null);
			UICamera.currentTouch = null;
			return "";
		}
		catch (Exception e)
		{
			return "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e) + "\n";
		}
	}

	// The screens shown (active IBaseUI objects) with their labels, inputs, toggles, buttons and drag icons by path.
	static string show(Transform root)
	{
		StringBuilder sb = new StringBuilder();
		foreach (IBaseUIAction ui in root.GetComponentsInChildren<IBaseUIAction>())
		{
			sb.Append("screen ").Append(path(root, ui.transform)).Append('\n');
			foreach (Transform t in ui.GetComponentsInChildren<Transform>())
			{
				string at = path(root, t);
				UILabel label = t.GetComponent<UILabel>();
				UIInput input = t.GetComponent<UIInput>();
				UIToggle toggle = t.GetComponent<UIToggle>();
				if (input != null) sb.Append("  input  ").Append(at).Append(" = ").Append(input.value).Append('\n');
				else if (toggle != null) sb.Append("  toggle ").Append(at).Append(toggle.value ? " = on\n" : " = off\n");
				else if (clickable(t.gameObject)) sb.Append("  button ").Append(at).Append('\n');
				else if (t.GetComponent<ItemDragDrop>() != null) sb.Append("  drag   ").Append(at).Append('\n');
				if (label != null && !string.IsNullOrEmpty(label.text)) sb.Append("  label  ").Append(at).Append(": ").Append(label.text.Replace("\n", "\\n")).Append('\n');
			}
		}
		return sb.ToString();
	}

	// An object whose components take NGUI's OnClick.
	static bool clickable(GameObject go)
	{
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				if (t.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null) return true;
		return false;
	}

	// Names from the UI root; the n-th of active siblings with one name is "name[n]" (n from 1).
	public static string path(Transform root, Transform t)
	{
		string s = "";
		for (; t != root; t = t.parent)
		{
			int n = 0;
			foreach (Transform c in t.parent)
			{
				if (c == t) break;
				if (c.name == t.name && c.gameObject.activeSelf) n++;
			}
			s = t.name + (n > 0 ? "[" + n + "]" : "") + (s.Length > 0 ? "/" + s : "");
		}
		return s;
	}

	static GameObject find(Transform root, string at)
	{
		foreach (string part in at.Split('/'))
		{
			int i = part.EndsWith("]") ? part.LastIndexOf('[') : -1;
			string name = i > 0 ? part.Substring(0, i) : part;
			int n = i > 0 ? int.Parse(part.Substring(i + 1, part.Length - i - 2)) : 0;
			Transform next = null;
			foreach (Transform c in root)
				if (c.name == name && c.gameObject.activeSelf && n-- == 0) { next = c; break; }
			if (next == null) return null;
			root = next;
		}
		return root.gameObject;
	}

	// dotnet run --project host [port] [resDir]: port default env GAME_SERVER_PORT, else 7001; resDir default res.
	public static void Main(string[] args)
	{
		string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		start(args.Length > 1 ? args[1] : "res", string.IsNullOrEmpty(port) ? 7001 : int.Parse(port));
		ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
			commands.Enqueue("quit");
		}) { IsBackground = true }.Start();
		while (!Engine.quit)
		{
			if (commands.TryDequeue(out string cmd))
			{
				Console.WriteLine("> " + cmd);
				Console.Write(runCommand(cmd));
			}
			else frame();
		}
	}
}
