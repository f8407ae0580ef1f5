// Stand-in for UnityEngine.Transform: parent/children, Find by path, local and world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_pos, m_scale = Vector3.one;
		Quaternion m_rot = Quaternion.identity;

		public bool hasChanged { get; set; }
		public Vector3 localPosition { get => m_pos; set { m_pos = value; hasChanged = true; } }
		public Quaternion localRotation { get => m_rot; set { m_rot = value; hasChanged = true; } }
		public Vector3 localScale { get => m_scale; set { m_scale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get => m_rot.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 position
		{
			get => m_parent == null ? m_pos : m_parent.TransformPoint(m_pos);
			set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_parent == null ? m_rot : m_parent.rotation * m_rot;
			set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Multiplies scales component by component, so this matches Unity only while no rotation
		/// lies between the axes. Unity's lossyScale also takes the parents' rotations into
		/// account.
		/// </summary>
		public Vector3 lossyScale => m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale);
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Matrix4x4 localToWorldMatrix => m_parent == null ? Matrix4x4.TRS(m_pos, m_rot, m_scale) : m_parent.localToWorldMatrix * Matrix4x4.TRS(m_pos, m_rot, m_scale);
		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Quaternion inv = Quaternion.Inverse(m_rot);
				Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1f / m_scale.x, 1f / m_scale.y, 1f / m_scale.z)) * Matrix4x4.TRS(inv * -m_pos, inv, Vector3.one);
				return m_parent == null ? m : m * m_parent.worldToLocalMatrix;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			p = m_rot * Vector3.Scale(m_scale, p) + m_pos;
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(m_rot) * (p - m_pos);
			return new Vector3(p.x / m_scale.x, p.y / m_scale.y, p.z / m_scale.z);
		}

		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { Vector3 d = worldPosition - position; if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp); }

		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			for (Transform t = p; t != null; t = t.m_parent) if (t == this) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(ps.x != 0f ? scale.x / ps.x : 0f, ps.y != 0f ? scale.y / ps.y : 0f, ps.z != 0f ? scale.z / ps.z : 0f);
			}
			Engine.RefreshTree(gameObject);
		}
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException. Unity throws its
		/// own out-of-bounds exception here.
		/// </summary>
		public Transform GetChild(int index) => m_children[index];

		// Path of child names separated by '/', inactive children included.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.m_children) if (c.gameObject.m_name == part && !c.m_destroyed) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);
		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
	}

	public enum Space { World, Self }
}
