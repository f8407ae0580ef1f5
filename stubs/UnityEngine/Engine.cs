// Stand-in for Unity's player loop: the one entry the host uses to set paths and run frames (not a Unity API name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static string dataPath = ".", persistentDataPath = ".", streamingAssetsPath = ".", resourcesPath = "Resources";
		public static float frameStep = 1f / 30f;
		public static TextWriter log = Console.Error;
		public static event Action<string> levelLoaded;
		public static bool quit;
		public static GameObject[] roots => s_objects.FindAll(g => g.transform.parent == null).ToArray();

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_invokes = new List<Invocation>();
		internal static readonly List<(Object obj, float at)> s_destroyQueue = new List<(Object, float)>();
		internal static readonly List<Action> s_endOfFrame = new List<Action>();
		internal static bool s_assetMode;
		internal class Invocation { public MonoBehaviour owner; public string method; public float at, rate; }

		// One frame: Start, trigger events, Update, navigation agents, Invoke, coroutines, LateUpdate, end-of-frame coroutines, then pending destroys and level loads.
		public static void RunFrame()
		{
			// Each frame advances by the fixed frameStep, and no FixedUpdate or physics step runs,
			// unlike Unity's loop.
			Time.Advance(frameStep);
			Input.BeginFrame();
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
					if (!mb.m_started && mb.m_onEnabled && !mb.m_destroyed)
					{
						mb.m_started = any = true;
						if (Call(mb, "Start") is IEnumerator e) Start(mb, e, "Start");
					}
			}
			Triggers.Step();
			Each("Update");
			NavMeshAgent.Step();
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (i.owner.m_destroyed) { s_invokes.Remove(i); continue; }
				if (Time.time < i.at || !i.owner.gameObject.activeInHierarchy) continue;
				if (i.rate < 0f) s_invokes.Remove(i); else i.at += Mathf.Max(i.rate, 0.001f);
				Call(i.owner, i.method);
			}
			StepCoroutines(false);
			Each("LateUpdate");
			StepCoroutines(true);
			List<(Object obj, float at)> due = s_destroyQueue.FindAll(d => d.at <= Time.time);
			s_destroyQueue.RemoveAll(d => d.at <= Time.time);
			foreach ((Object obj, float at) d in due) DestroyNow(d.obj);
			Action[] end = s_endOfFrame.ToArray();
			s_endOfFrame.Clear();
			foreach (Action a in end) a();
		}

		static void Each(string method)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb.m_onEnabled && !mb.m_destroyed) Call(mb, method);
		}

		// The scene's objects go (except those kept); the level's objects come from its scene bundle.
		internal static void LoadLevel(string name)
		{
			foreach (GameObject go in roots) if (!go.m_keep) DestroyNow(go);
			GameObject level = AssetBundle.Level(name);
			if (level != null)
			{
				Transform copy = ((GameObject)Object.Instantiate(level)).transform;
				foreach (Transform t in copy.m_children.ToArray()) t.SetParent(null, true);
				DestroyNow(copy.gameObject);
			}
			// Only this event is raised; no OnLevelWasLoaded message goes to the scene's objects
			// as it does in Unity.
			levelLoaded?.Invoke(name);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.GetComponentsInChildren(typeof(MonoBehaviour), true)) ((MonoBehaviour)c).Refresh();
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				Transform t = go.transform;
				if (t.m_parent != null) t.m_parent.m_children.Remove(t);
				Component[] all = go.GetComponentsInChildren(typeof(Component), true);
				foreach (Component c in all) if (c is MonoBehaviour mb) Kill(mb);
				foreach (Component c in all) { c.m_destroyed = true; if (c is Transform) { s_objects.Remove(c.gameObject); c.gameObject.m_destroyed = true; } }
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb) Kill(mb);
				c.m_destroyed = true;
				c.gameObject.m_components.Remove(c);
			}
			else obj.m_destroyed = !(obj is Transform);
		}

		static void Kill(MonoBehaviour mb)
		{
			if (mb.m_onEnabled) { mb.m_onEnabled = false; Call(mb, "OnDisable"); }
			if (mb.m_awoken) Call(mb, "OnDestroy");
			mb.StopAllCoroutines();
			mb.CancelInvoke();
			s_behaviours.Remove(mb);
		}

		// Calls a method by name (private or inherited) with the arguments it takes; logs exceptions as Unity does.
		internal static object Call(object target, string name, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); return null; }
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			if (s_methods.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && (m.GetParameters().Length == argCount || m.GetParameters().Length == 0 && found == null))
					{
						found = m;
						if (m.GetParameters().Length == argCount) break;
					}
			return s_methods[(type, name, argCount)] = found;
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && FindMethod(c.GetType(), name, 1) != null)
				{
					any = true;
					if (Call(mb, name, value) is IEnumerator e) Start(mb, e, name);
				}
			return any;
		}

		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (s_types.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type t in SafeTypes(a))
					if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) found = t;
			if (found != null) s_types[name] = found;
			return found;
		}
		internal static Type[] SafeTypes(Assembly a)
		{
			try { return a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine co = new Coroutine { m_owner = owner, m_root = routine, m_name = name };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_owner.m_destroyed) { co.m_done = true; s_coroutines.Remove(co); continue; }
				object w = co.m_wait;
				// WaitForFixedUpdate has no case of its own: like null or any other value it
				// resumes on a later frame, as no fixed step runs here.
				bool ready = w is WaitForEndOfFrame ? endOfFrame
					: endOfFrame || co.m_frame >= Time.frameCount ? false
					: w is WaitForSeconds ? Time.time >= co.m_until
					: w is Coroutine c ? c.m_done
					: w is WWW www ? www.isDone
					: w is AsyncOperation op ? op.isDone
					: true;
				if (ready) Step(co);
			}
		}

		static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				if (co.m_stack.Count == 0) { co.m_done = true; break; }
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.m_done = true; break; }
				if (!more) { co.m_stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
				co.m_wait = y;
				co.m_frame = Time.frameCount;
				if (y is WaitForSeconds ws) co.m_until = Time.time + ws.m_seconds;
				break;
			}
			if (co.m_done) s_coroutines.Remove(co);
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_name;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal int m_frame;
		internal float m_until;
		internal bool m_done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
}
