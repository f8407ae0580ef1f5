// Stand-in for Unity's physics, animation, navigation, particle and audio types: they hold their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !bounds.IntersectRay(ray, out float d) || d > distance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this };
			return true;
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
	}
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2f * transform.lossyScale.x);
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
	}
	public class MeshCollider : Collider { public Mesh sharedMesh { get; set; } }
	public class Collider2D : Behaviour { public bool isTrigger { get; set; } }
	public class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; }
	public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; public Vector2 center { get; set; } }

	public sealed class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public bool detectCollisions { get; set; } = true;
		public float mass { get; set; } = 1f;
		public Vector3 velocity { get; set; }
		public void MovePosition(Vector3 position) => transform.position = position;
		public void AddForce(Vector3 force) { }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider?.transform;
		public Rigidbody rigidbody => collider?.attachedRigidbody;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5, AllLayers = -1, IgnoreRaycastLayer = 4;
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) => Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, float distance, int layerMask) => false;
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) => false;
		public static RaycastHit[] RaycastAll(Ray ray) => new RaycastHit[0];
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) => new RaycastHit[0];
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) => new RaycastHit[0];
		public static Collider[] OverlapSphere(Vector3 position, float radius) => new Collider[0];
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) => new Collider[0];
	}

	public struct LayerMask
	{
		static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		public int value { get; set; }
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		public static string LayerToName(int layer) => layer >= 0 && layer < s_names.Count ? s_names[layer] : "";
		// Layers beyond Unity's built-in ones are numbered in the order they are first named.
		public static int NameToLayer(string name)
		{
			int i = s_names.IndexOf(name);
			if (i < 0 && !string.IsNullOrEmpty(name) && s_names.Count < 32) { s_names.Add(name); i = s_names.Count - 1; }
			return i;
		}
		public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		int m_state;
		float m_playTime;
		public static int StringToHash(string name) { uint h = 2166136261; foreach (char c in name) h = (h ^ c) * 16777619; return (int)h; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
		public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
		public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
		public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
		public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, 0f);
		public void Play(int stateNameHash, int layer, float normalizedTime) { m_state = stateNameHash; m_playTime = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime); }
		public void CrossFade(string stateName, float transitionDuration) => Play(stateName);
		public void CrossFade(int stateNameHash, float transitionDuration) => Play(stateNameHash);
		// The played state runs for one second (times speed) from Play: the stand-in has no clips.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { nameHash = m_state, normalizedTime = (Time.time - m_playTime) * speed, length = 1f };
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => new AnimatorTransitionInfo();
		public bool IsInTransition(int layerIndex) => false;
		T Get<T>(int id) => m_params.TryGetValue(id, out object v) && v is T t ? t : default;
		public void SetInteger(string name, int value) => m_params[StringToHash(name)] = value;
		public void SetInteger(int id, int value) => m_params[id] = value;
		public int GetInteger(string name) => Get<int>(StringToHash(name));
		public int GetInteger(int id) => Get<int>(id);
		public void SetFloat(string name, float value) => m_params[StringToHash(name)] = value;
		public void SetFloat(int id, float value) => m_params[id] = value;
		public float GetFloat(string name) => Get<float>(StringToHash(name));
		public float GetFloat(int id) => Get<float>(id);
		public void SetBool(string name, bool value) => m_params[StringToHash(name)] = value;
		public void SetBool(int id, bool value) => m_params[id] = value;
		public bool GetBool(string name) => Get<bool>(StringToHash(name));
		public bool GetBool(int id) => Get<bool>(id);
		public void SetTrigger(string name) => m_params[StringToHash(name)] = true;
		public void SetTrigger(int id) => m_params[id] = true;
		public void ResetTrigger(string name) => m_params[StringToHash(name)] = false;
		public void ResetTrigger(int id) => m_params[id] = false;
	}
	public class RuntimeAnimatorController : Object { }
	public enum AnimatorCullingMode { AlwaysAnimate, BasedOnRenderers }
	public struct AnimatorStateInfo
	{
		public int nameHash { get; set; }
		public float normalizedTime { get; set; }
		public float length { get; set; }
		public bool loop { get; set; }
		public int tagHash { get; set; }
		public bool IsName(string name) => nameHash == Animator.StringToHash(name);
		public bool IsTag(string tag) => tagHash == Animator.StringToHash(tag);
	}
	public struct AnimatorTransitionInfo
	{
		public float normalizedTime { get; set; }
		public int nameHash { get; set; }
	}

	public sealed class Animation : Behaviour
	{
		string m_playing;
		public bool isPlaying => m_playing != null;
		public bool Play() => Play("");
		public bool Play(string animation) { m_playing = animation; return true; }
		public void CrossFade(string animation) => Play(animation);
		public void Stop() => m_playing = null;
		public void Stop(string name) { if (m_playing == name) m_playing = null; }
		public bool IsPlaying(string name) => m_playing == name;
		public WrapMode wrapMode { get; set; }
	}
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationCurve
	{
		readonly List<Keyframe> m_keys = new List<Keyframe>();
		public AnimationCurve(params Keyframe[] keys) { foreach (Keyframe k in keys) AddKey(k); }
		public Keyframe[] keys { get => m_keys.ToArray(); set { m_keys.Clear(); foreach (Keyframe k in value) AddKey(k); } }
		public int length => m_keys.Count;
		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
		public int AddKey(Keyframe key)
		{
			int i = m_keys.FindIndex(k => k.time >= key.time);
			if (i < 0) i = m_keys.Count;
			m_keys.Insert(i, key);
			return i;
		}
		// Linear between keys, clamped at the ends.
		public float Evaluate(float time)
		{
			if (m_keys.Count == 0) return 0f;
			if (time <= m_keys[0].time) return m_keys[0].value;
			for (int i = 1; i < m_keys.Count; i++)
				if (time <= m_keys[i].time)
				{
					Keyframe a = m_keys[i - 1], b = m_keys[i];
					return b.time > a.time ? Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
				}
			return m_keys[m_keys.Count - 1].value;
		}
	}
	public struct Keyframe
	{
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	public sealed class NavMeshAgent : Behaviour
	{
		Vector3 m_destination;
		bool m_hasPath;
		public float speed { get; set; } = 3.5f;
		public float acceleration { get; set; } = 8f;
		public float angularSpeed { get; set; } = 120f;
		public int avoidancePriority { get; set; } = 50;
		public float baseOffset { get; set; }
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public float stoppingDistance { get; set; }
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public ObstacleAvoidanceType obstacleAvoidanceType { get; set; }
		public Vector3 velocity { get; set; }
		public Vector3 destination { get => m_destination; set => SetDestination(value); }
		public bool hasPath => m_hasPath;
		public bool pathPending => false;
		public float remainingDistance => m_hasPath ? Vector3.Distance(transform.position, m_destination) : 0f;
		public bool SetDestination(Vector3 target) { m_destination = target; m_hasPath = true; return true; }
		// Straight line: the stand-in has no navigation mesh.
		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) { path.corners = new[] { transform.position, targetPosition }; return true; }
		public void Stop() => m_hasPath = false;
		public void Stop(bool stopUpdates) => m_hasPath = false;
		public void Resume() { }
		public void ResetPath() => m_hasPath = false;
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; return true; }
	}
	public sealed class NavMeshObstacle : Behaviour
	{
		public bool carving { get; set; }
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
	}
	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
		public void ClearCorners() => corners = new Vector3[0];
	}
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public bool hit { get; set; }
		public float distance { get; set; }
	}
	public static class NavMesh
	{
		public const int AllAreas = -1;
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) { hit = new NavMeshHit { position = sourcePosition, hit = true }; return true; }
	}
	public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

	public sealed class ParticleSystem : Component
	{
		bool m_playing;
		public bool enableEmission { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float playbackSpeed { get; set; } = 1f;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool isPlaying => m_playing;
		public bool isStopped => !m_playing;
		public void Play() => m_playing = true;
		public void Play(bool withChildren) => m_playing = true;
		public void Stop() => m_playing = false;
		public void Stop(bool withChildren) => m_playing = false;
		public void Pause() => m_playing = false;
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
	}
	public sealed class AudioSource : Behaviour
	{
		bool m_playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public bool isPlaying => m_playing;
		public void Play() => m_playing = clip != null;
		public void Stop() => m_playing = false;
		public void Pause() => m_playing = false;
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}
	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
