// Stand-in for UnityEngine.Object: names, fake-null after Destroy, Instantiate as a deep copy of a GameObject tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		internal bool m_destroyed;
		internal string m_name = "";
		int m_id = ++s_nextId;

		public string name
		{
			get => this is Component c ? c.gameObject.m_name : m_name;
			set { if (this is Component c) c.gameObject.m_name = value; else m_name = value; }
		}
		public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object u ? this == u : o == null && m_destroyed;
		public override int GetHashCode() => m_id;

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.m_destroyed, bn = (object)b == null || b.m_destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (obj != null) Engine.s_destroyQueue.Add((obj, Time.time + t)); }
		public static void DestroyObject(Object obj) => Destroy(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Here any object marks the root of its hierarchy to keep. Unity's DontDestroyOnLoad
			// works only on root objects or their components and warns otherwise.
			if (go != null) go.transform.root.gameObject.m_keep = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in Engine.s_objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		public static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.m_id = ++s_nextId;
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> comps = new List<Component>();
			GameObject clone = CloneTree(src, null, map, comps);
			clone.m_name = src.m_name + "(Clone)";
			clone.transform.position = src.transform.position;
			clone.transform.rotation = src.transform.rotation;
			foreach (Component c in comps) CopyFields(c, (Component)map[c], map);
			foreach (Component c in clone.GetComponentsInChildren<Component>(true))
				if (c is MonoBehaviour mb) mb.Refresh();
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> comps)
		{
			GameObject go = new GameObject(src.m_name);
			go.m_activeSelf = src.m_activeSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			Transform st = src.transform, t = go.transform;
			map[src] = go;
			map[st] = t;
			if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = go;
				if (n is Behaviour b) b.m_enabled = ((Behaviour)c).m_enabled;
				go.m_components.Add(n);
				if (n is MonoBehaviour mb) Engine.s_behaviours.Add(mb);
				map[c] = n;
				comps.Add(c);
			}
			foreach (Transform child in st.m_children) CloneTree(child.gameObject, t, map, comps);
			return go;
		}

		// Unity copies the serialized (public) fields of scripts; engine components copy all their state.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			bool script = src is MonoBehaviour || !(src is Object);
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// This stub always skips private fields. Unity also copies private fields
					// marked with SerializeField.
					if (script && ((f.Attributes & FieldAttributes.NotSerialized) != 0 || !f.IsPublic || !Serializable(f.FieldType))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
		}

		internal static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Here every kind of array passes, including jagged and multidimensional ones. Unity
			// serializes neither.
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			if (t.IsValueType) return t.Namespace == "UnityEngine" || Marked(t);
			return Marked(t) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
		}

		static bool Marked(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0;

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object c) ? c : o;
				case string _: return v;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
					return na;
				case IList l when v.GetType().IsGenericType:
					IList nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in l) nl.Add(CopyValue(e, map));
					return nl;
			}
			Type t = v.GetType();
			if (t.IsValueType || !Marked(t) || t.Namespace?.StartsWith("System") == true) return v;
			object n = New(t);
			CopyFields(v, n, map);
			return n;
		}

		internal static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
}
