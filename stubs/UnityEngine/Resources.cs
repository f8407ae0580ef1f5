// Stand-in for Resources, AssetBundle (a folder, or a zip in memory), TextAsset and ScriptableObject; builds blank and text prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes = new byte[0];
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
		public byte[] bytes => m_bytes;
		public string text => Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF');
	}

	public class ScriptableObject : Object { }

	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		public static Object Load(string path) => Load(path, typeof(Object));
		// A file under the resources folder; else a blank prefab of the MonoBehaviour class so named; else a blank asset of an explicit type.
		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type.Name;
			if (s_cache.TryGetValue(key, out Object o) && o != null) return o;
			string full = Path.Combine(Engine.resourcesPath, path);
			string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			string[] found = Directory.Exists(dir) ? Directory.GetFiles(dir, file + ".*") : new string[0];
			if (found.Length > 0) o = Asset.FromFile(found[0], File.ReadAllBytes(found[0]), type);
			else
			{
				Type mb = Engine.FindType(file);
				if (mb != null && typeof(MonoBehaviour).IsAssignableFrom(mb) && (type == typeof(Object) || type == typeof(GameObject))) o = Asset.BuildPrefab(file, mb, null);
				else if (type != typeof(Object) && type != typeof(TextAsset)) o = Asset.Blank(file, type);
			}
			if (o != null) s_cache[key] = o;
			return o;
		}
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_done = true };
	}

	public sealed class AssetBundle : Object
	{
		readonly SortedDictionary<string, byte[]> m_files = new SortedDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();
		static readonly List<AssetBundle> s_open = new List<AssetBundle>();
		AssetBundle() { s_open.Add(this); }

		// A level is a text prefab of its name in an open (scene) bundle.
		internal static GameObject Level(string name)
		{
			foreach (AssetBundle b in s_open)
				if (b.Find(name)?.EndsWith(".prefab.txt", StringComparison.OrdinalIgnoreCase) == true) return (GameObject)b.Load(name, typeof(GameObject));
			return null;
		}

		internal static AssetBundle FromFolder(string dir)
		{
			AssetBundle b = new AssetBundle { name = Path.GetFileName(dir) };
			foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories)) b.m_files[Path.GetRelativePath(dir, f).Replace('\\', '/')] = File.ReadAllBytes(f);
			return b;
		}
		// The bytes of a bundle in memory are a zip archive of its files.
		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			AssetBundle b = new AssetBundle { name = "memory" };
			using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
				foreach (ZipArchiveEntry e in zip.Entries)
				{
					if (e.FullName.EndsWith("/")) continue;
					MemoryStream ms = new MemoryStream();
					using (Stream s = e.Open()) s.CopyTo(ms);
					b.m_files[e.FullName] = ms.ToArray();
				}
			return b;
		}

		public Object mainAsset { get { Object[] all = LoadAll(); return all.Length > 0 ? all[0] : null; } }
		public Object Load(string name) => Load(name, typeof(Object));
		public Object Load(string name, Type type)
		{
			string file = Find(name);
			if (file == null) return null;
			string key = file + "|" + type.Name;
			if (!m_loaded.TryGetValue(key, out Object o) || o == null) m_loaded[key] = o = Asset.FromFile(file, m_files[file], type);
			return o;
		}
		public Object[] LoadAll() => LoadAll(typeof(Object));
		public Object[] LoadAll(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (string f in m_files.Keys)
			{
				if (type == typeof(GameObject) && !f.EndsWith(".prefab.txt", StringComparison.OrdinalIgnoreCase)) continue;
				Object o = Load(Asset.NameOf(f), type);
				if (o != null && type.IsInstanceOfType(o)) list.Add(o);
			}
			return list.ToArray();
		}
		public AssetBundleRequest LoadAsync(string name, Type type) => new AssetBundleRequest { m_asset = Load(name, type), m_done = true };
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in m_loaded.Values) Engine.DestroyNow(o);
			m_destroyed = true;
			s_open.Remove(this);
		}
		// A name matches a file by its path or its file name, without extension.
		string Find(string name)
		{
			foreach (string f in m_files.Keys)
				if (string.Equals(Asset.NameOf(f), name, StringComparison.OrdinalIgnoreCase) || string.Equals(StripExt(f), name, StringComparison.OrdinalIgnoreCase) || string.Equals(f, name, StringComparison.OrdinalIgnoreCase)) return f;
			return null;
		}
		static string StripExt(string f) { string n = Asset.NameOf(f); int slash = f.LastIndexOf('/'); return slash < 0 ? n : f.Substring(0, slash + 1) + n; }
	}

	static class Asset
	{
		internal static string NameOf(string file) { string n = Path.GetFileName(file); int dot = n.IndexOf('.'); return dot > 0 ? n.Substring(0, dot) : n; }

		internal static Object FromFile(string file, byte[] bytes, Type type)
		{
			string name = NameOf(file);
			if (file.EndsWith(".prefab.txt", StringComparison.OrdinalIgnoreCase) && (type == typeof(Object) || type == typeof(GameObject)))
				return BuildPrefab(name, Engine.FindType(name), Encoding.UTF8.GetString(bytes));
			if (type == typeof(Object) || type == typeof(TextAsset)) return new TextAsset(name, bytes);
			return Blank(name, type);
		}

		// Missing art and other engine assets: a blank object of the asked type.
		internal static Object Blank(string name, Type type)
		{
			if (type == typeof(GameObject)) return BuildPrefab(name, null, null);
			if (type.IsAbstract) return null;
			Object o = type == typeof(Material) ? new Material((Shader)null) : (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		// Text prefab: "path/to/child: Type[,Type]" makes a child with components ("." is the root);
		// "[path.]localPosition = x,y,z" places the node; "[path.]field = ..." sets a field of the root's (or the child's) component, "field[i].member = ..." a member of the i-th
		// plain object of a List field: to the object(s) at the path(s) or, after the blanks are filled, to a value.
		// Every public Component or GameObject field (or array of them) still empty gets a blank child named after it.
		internal static GameObject BuildPrefab(string name, Type root, string text)
		{
			bool was = Engine.s_assetMode;
			Engine.s_assetMode = true;
			try
			{
				GameObject go = new GameObject(name);
				if (root != null && typeof(Component).IsAssignableFrom(root)) go.AddComponent(root);
				List<(string field, string value)> binds = new List<(string, string)>();
				foreach (string raw in (text ?? "").Split('\n'))
				{
					string line = raw.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					int eq = line.IndexOf('='), colon = line.IndexOf(':');
					if (eq > 0 && (colon < 0 || eq < colon)) { binds.Add((line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim())); continue; }
					if (colon < 0) continue;
					GameObject node = Child(go, line.Substring(0, colon).Trim());
					foreach (string t in line.Substring(colon + 1).Split(','))
					{
						Type ct = t.Trim().Length > 0 ? Engine.FindType(t.Trim()) : null;
						if (ct != null && node.GetComponent(ct) == null) node.AddComponent(ct);
						else if (ct == null && t.Trim().Length > 0) Debug.LogWarning("prefab " + name + ": no component type " + t.Trim());
					}
				}
				foreach ((string field, string value) in binds) Bind(go, field, value, true);
				foreach (Component c in go.GetComponentsInChildren<MonoBehaviour>(true)) FillBlanks(c, 0);
				foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) Defaults(mb, 0);
				foreach ((string field, string value) in binds) Bind(go, field, value, false);
				return go;
			}
			finally { Engine.s_assetMode = was; }
		}

		static GameObject Child(GameObject go, string path)
		{
			Transform t = go.transform;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0 || part == ".") continue;
				Transform next = t.Find(part);
				if (next == null) { next = new GameObject(part).transform; next.SetParent(t, false); }
				t = next;
			}
			return t.gameObject;
		}

		// Objects pass: a Component/GameObject field (or array/List of them) gets the one(s) at the paths. Values pass: a
		// List<EventDelegate> gets the method so named of the nearest component up from the node (the root's at the latest), another field the value
		// (an array the values split at commas).
		static void Bind(GameObject go, string field, string value, bool objects)
		{
			Match m = Regex.Match(field, @"^(?:([^\[]*)\.)?(\w+)(?:\[(\d+)\]\.(\w+))?$");
			GameObject node = m.Groups[1].Success ? Child(go, m.Groups[1].Value) : go;
			if (m.Groups[2].Value == "localPosition")
			{
				float[] v = Array.ConvertAll(value.Split(','), x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture));
				if (!objects) node.transform.localPosition = new Vector3(v[0], v[1], v[2]);
				return;
			}
			foreach (Component c in node.GetComponents<MonoBehaviour>())
			{
				object target = c;
				FieldInfo f = c.GetType().GetField(m.Groups[2].Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f == null) continue;
				if (m.Groups[3].Success)
				{
					IList items = (IList)(f.GetValue(c) ?? Object.New(f.FieldType));
					f.SetValue(c, items);
					Type it = f.FieldType.GetGenericArguments()[0];
					while (items.Count <= int.Parse(m.Groups[3].Value)) items.Add(Object.New(it));
					target = items[int.Parse(m.Groups[3].Value)];
					f = it.GetField(m.Groups[4].Value);
				}
				Type ft = f.FieldType, et = ElementType(ft);
				if ((et != null) != objects) return;
				if (et != null)
				{
					string[] paths = value.Split(',');
					Array a = Array.CreateInstance(et, paths.Length);
					for (int i = 0; i < paths.Length; i++)
					{
						GameObject at = Child(go, paths[i].Trim());
						a.SetValue(et == typeof(GameObject) ? at : at.GetComponent(et) ?? at.AddComponent(et), i);
					}
					f.SetValue(target, Wrap(a, ft, et));
				}
				else if (f.GetValue(target) is IList list && ft.IsGenericType && ft.GetGenericArguments()[0].Name == "EventDelegate")
				{
					Component method = Array.Find(node.GetComponentsInParent<MonoBehaviour>(true), r => r.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);
					if (method == null) Debug.LogWarning("prefab " + go.name + ": no method " + value);
					else list.Add(Activator.CreateInstance(ft.GetGenericArguments()[0], method, value));
				}
				else if (ft.IsArray)
				{
					string[] vs = value.Split(',');
					Array a = Array.CreateInstance(ft.GetElementType(), vs.Length);
					for (int i = 0; i < vs.Length; i++) a.SetValue(Convert.ChangeType(vs[i].Trim(), ft.GetElementType(), System.Globalization.CultureInfo.InvariantCulture), i);
					f.SetValue(target, a);
				}
				else f.SetValue(target, ft.IsEnum ? Enum.Parse(ft, value) : Convert.ChangeType(value, ft, System.Globalization.CultureInfo.InvariantCulture));
				return;
			}
			if (!objects) Debug.LogWarning("prefab " + go.name + ": no field " + field);
		}

		// The Component or GameObject type a field holds (itself, or the element of an array or List), else null.
		static Type ElementType(Type t)
		{
			Type e = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : t;
			return e == typeof(GameObject) || typeof(Component).IsAssignableFrom(e) ? e : null;
		}

		static object Wrap(Array a, Type ft, Type et)
		{
			if (ft.IsArray) return a;
			if (ft == et) return a.GetValue(0);
			IList l = (IList)Activator.CreateInstance(ft);
			foreach (object v in a) l.Add(v);
			return l;
		}

		// As Unity deserializes an asset: serializable public fields are not null ("", empty arrays and lists, new objects).
		static void Defaults(object o, int depth)
		{
			for (Type t = o.GetType(); t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (f.IsInitOnly || ft.IsValueType || typeof(Object).IsAssignableFrom(ft) || f.GetValue(o) != null || !Object.Serializable(ft)) continue;
					object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Object.New(ft);
					f.SetValue(o, v);
					if (depth < 3 && !(v is string) && !(v is IList)) Defaults(v, depth + 1);
				}
		}

		static void FillBlanks(Component c, int depth)
		{
			if (depth > 2) return;
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t.Assembly.GetName().Name != "Plugins"; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type et = ElementType(f.FieldType);
					// a callback receiver is set by code, not a part of the prefab; so are a List's rows (the code adds them, dynamicCreate)
					if (et == null || et.IsAbstract || et == typeof(GameObject) && f.Name.IndexOf("callback", StringComparison.OrdinalIgnoreCase) >= 0 || f.FieldType.IsGenericType) continue;
					object cur = f.GetValue(c);
					if (cur is Object u && u != null || cur is ICollection col && col.Count > 0) continue;
					GameObject node = Child(c.gameObject, f.Name);
					Array a = Array.CreateInstance(et, 1);
					a.SetValue(et == typeof(GameObject) ? node : node.GetComponent(et) ?? node.AddComponent(et), 0);
					f.SetValue(c, Wrap(a, f.FieldType, et));
					if (a.GetValue(0) is MonoBehaviour mb) FillBlanks(mb, depth + 1);
				}
		}
	}
}
