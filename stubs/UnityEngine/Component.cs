// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: life cycle, coroutines, Invoke, messages.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject.transform;
		public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
		public Renderer renderer => m_gameObject.renderer;
		public Collider collider => m_gameObject.collider;
		public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_gameObject.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName) => m_gameObject.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object value) => m_gameObject.BroadcastMessage(methodName, value);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => m_gameObject.BroadcastMessage(methodName, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.BroadcastMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set { if (m_enabled == value) return; m_enabled = value; (this as MonoBehaviour)?.Refresh(); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_onEnabled, m_started;

		// Awake when first active, OnEnable/OnDisable as the live state changes; coroutines stop when the object goes inactive.
		internal void Refresh()
		{
			if (m_destroyed || m_gameObject == null) return;
			bool act = m_gameObject.activeInHierarchy;
			if (act && !m_awoken) { m_awoken = true; Engine.Call(this, "Awake"); act = !m_destroyed && m_gameObject.activeInHierarchy; }
			bool live = act && m_enabled && m_awoken;
			if (live && !m_onEnabled) { m_onEnabled = true; Engine.Call(this, "OnEnable"); }
			else if (!live && m_onEnabled) { m_onEnabled = false; Engine.Call(this, "OnDisable"); }
			if (!act) StopAllCoroutines();
		}

		/// <summary>
		/// Starts even on an inactive object; Unity logs an error and starts nothing when the game
		/// object is inactive.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = value == null ? Engine.Call(this, methodName) : Engine.Call(this, methodName, value);
			return r is IEnumerator e ? Engine.Start(this, e, methodName) : null;
		}
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in Engine.s_coroutines) if (ReferenceEquals(c.m_owner, this) && c.m_root == routine) c.m_done = true; }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_done = true; }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in Engine.s_coroutines) if (ReferenceEquals(c.m_owner, this) && c.m_name == methodName) c.m_done = true; }
		public void StopAllCoroutines() { foreach (Coroutine c in Engine.s_coroutines) if (ReferenceEquals(c.m_owner, this)) c.m_done = true; }

		public void Invoke(string methodName, float time) => Engine.s_invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, rate = -1f });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.s_invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, rate = repeatRate });
		public void CancelInvoke() => Engine.s_invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
		public void CancelInvoke(string methodName) => Engine.s_invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
	}
}
