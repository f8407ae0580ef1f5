// Stand-in for Unity's physics, animation, navigation, particle and audio types: they hold their values;
// a navigation agent walks straight to its destination.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		/// <summary>
		/// This stub scales the box but does not rotate it, so a turned box keeps its unrotated
		/// extents. Unity's bounds enclose the rotated box.
		/// </summary>
		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
	}
	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		/// <summary>
		/// Here only the x scale sizes the sphere. Unity uses the largest absolute scale axis.
		/// </summary>
		public override Bounds bounds => new Bounds(transform.position, Vector3.one * radius * 2f * transform.lossyScale.x);
	}
	public class CapsuleCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// <summary>
		/// This stub always keeps the capsule upright along y around the transform position.
		/// Unity's capsule follows its direction and center.
		/// </summary>
		public override Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(radius * 2f * s.x, Mathf.Max(height, radius * 2f) * s.y, radius * 2f * s.z)); } }
	}
	public class Collider2D : Behaviour { }
	public class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; }

	public sealed class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Collider collider { get; set; }
	}

	// Rays hit the bounds of the enabled colliders on the mask's layers (the nearest within the distance: each found one shortens it); RaycastAll hits nothing.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			// This stub tests only the axis-aligned bounds, not the collider shape, so a ray that
			// starts inside a box hits it at distance 0. In Unity, a ray does not detect a
			// collider that contains its origin.
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0) continue;
				// slabs: the ray's entry into the box along each axis
				Bounds b = c.bounds;
				float enter = 0f, exit = distance;
				for (int i = 0; i < 3 && enter <= exit; i++)
				{
					if (Mathf.Abs(d[i]) < 1e-6f) { if (origin[i] < b.min[i] || origin[i] > b.max[i]) exit = -1f; continue; }
					float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
					enter = Mathf.Max(enter, Mathf.Min(t1, t2));
					exit = Mathf.Min(exit, Mathf.Max(t1, t2));
				}
				if (enter <= exit) { distance = enter; hitInfo = new RaycastHit { point = origin + d * enter, collider = c }; }
			}
			return hitInfo.collider != null;
		}
		/// <summary>
		/// This stub always returns an empty array. Unity returns every collider the ray crosses.
		/// </summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) => new RaycastHit[0];
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
		int m_state;
		float m_playTime;
		public static int StringToHash(string name) { uint h = 2166136261; foreach (char c in name) h = (h ^ c) * 16777619; return (int)h; }
		public float speed { get; set; } = 1f;
		public AnimatorCullingMode cullingMode { get; set; }
		public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
		public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
		public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
		public void Play(int stateNameHash, int layer, float normalizedTime) { m_state = stateNameHash; m_playTime = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime); }
		// The played state runs for one second (times speed) from Play: the stand-in has no clips.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { nameHash = m_state, normalizedTime = (Time.time - m_playTime) * speed, length = 1f };
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => new AnimatorTransitionInfo();
		public bool IsInTransition(int layerIndex) => false;
		public void SetInteger(string name, int value) => m_ints[StringToHash(name)] = value;
		// The controller goes to the state whose hash an int parameter names (the game's "index").
		public void SetInteger(int id, int value) { m_ints[id] = value; if (value != 0 && value != m_state) Play(value); }
	}
	public enum AnimatorCullingMode { AlwaysAnimate, BasedOnRenderers }
	public struct AnimatorStateInfo
	{
		public int nameHash { get; set; }
		public float normalizedTime { get; set; }
		public float length { get; set; }
		public bool loop { get; set; }
	}
	public struct AnimatorTransitionInfo { public float normalizedTime { get; set; } }

	[System.Serializable]
	public class AnimationCurve
	{
		readonly SortedList<float, float> m_keys = new SortedList<float, float>();
		public int AddKey(float time, float value) { m_keys[time] = value; return m_keys.IndexOfKey(time); }
		// Linear between keys, clamped at the ends.
		public float Evaluate(float time)
		{
			if (m_keys.Count == 0) return 0f;
			IList<float> t = m_keys.Keys, v = m_keys.Values;
			if (time <= t[0]) return v[0];
			for (int i = 1; i < t.Count; i++)
				if (time <= t[i]) return Mathf.Lerp(v[i - 1], v[i], (time - t[i - 1]) / (t[i] - t[i - 1]));
			return v[t.Count - 1];
		}
	}

	public sealed class NavMeshAgent : Behaviour
	{
		public float speed { get; set; } = 3.5f;
		public float acceleration { get; set; } = 8f;
		public float angularSpeed { get; set; } = 120f;
		public int avoidancePriority { get; set; } = 50;
		public float baseOffset { get; set; }
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public float stoppingDistance { get; set; }
		public ObstacleAvoidanceType obstacleAvoidanceType { get; set; }
		public Vector3 destination { get; private set; }
		static readonly List<NavMeshAgent> s_moving = new List<NavMeshAgent>();
		public bool SetDestination(Vector3 target) { destination = target; if (!s_moving.Contains(this)) s_moving.Add(this); return true; }
		// Straight line: the stand-in has no navigation mesh.
		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) { path.corners = new[] { transform.position, targetPosition }; return true; }
		public void Stop() => s_moving.Remove(this);

		// After Update: each agent with a destination walks straight to it at its speed, facing the way, and stops within stoppingDistance.
		internal static void Step()
		{
			foreach (NavMeshAgent a in s_moving.ToArray())
			{
				if (a.m_destroyed) { s_moving.Remove(a); continue; }
				if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
				Vector3 way = a.destination - a.transform.position;
				way.y = 0f;
				float step = a.speed * Time.deltaTime;
				if (way.magnitude <= a.stoppingDistance) { s_moving.Remove(a); continue; }
				a.transform.rotation = Quaternion.LookRotation(way);
				a.transform.position += way.magnitude <= step ? way : way.normalized * step;
			}
		}
	}
	public sealed class NavMeshObstacle : Behaviour
	{
		public bool carving { get; set; }
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
	}
	public sealed class NavMeshPath { public Vector3[] corners { get; internal set; } = new Vector3[0]; }
	public struct NavMeshHit { public Vector3 position { get; set; } }
	public static class NavMesh
	{
		/// <summary>
		/// This stub always returns true with the source position. Unity returns false when no
		/// navigation mesh point lies within maxDistance.
		/// </summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) { hit = new NavMeshHit { position = sourcePosition }; return true; }
	}
	public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

	public sealed class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
	}

	public sealed class AudioClip : Object { public float length { get; set; } }
	public sealed class AudioSource : Behaviour
	{
		bool m_playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying => m_playing;
		public void Play() => m_playing = clip != null;
		public void Stop() => m_playing = false;
		/// <summary>
		/// In this stub no sound plays and isPlaying stays unchanged.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}
	public sealed class AudioListener : Behaviour { }
}
