/*
 * Moves this object along a cubic Bezier curve toward either a followed Transform or a fixed world
 * position, turning it to face the way it moves. The static traceTrans and tracePos helpers reuse
 * or add the component, reset its per-trip state and enable it. Update then steers once per frame
 * from that state and disables the component when the fixed target is reached or no target
 * remains.
 */
using UnityEngine;
using SOLVATOR;
namespace SOLVATOR
{
	public class TraceMath : MonoBehaviour
	{
		public float m_traceSpeed = 2.0f;
		public float m_flyHeight = 2.0f;
		public Transform m_targetTrans;
		/// <summary>
		/// A value of 99999 on every axis marks "no fixed target"; Update's x &lt; 99998 check
		/// reads that marker.
		/// </summary>
		public Vector3 m_targetPos;
		public float m_targetHeightOffset;
		protected Bezier m_bezier = new Bezier(Vector3.zero,Vector3.zero,Vector3.zero,Vector3.zero);
		protected Transform m_cacheTrans;
		protected Vector3 m_startPos;
		protected float m_timeElapse;
		void Awake ()
		{
			m_cacheTrans = transform;
			// Until the first move, the object faces straight up.
			m_cacheTrans.forward = Vector3.up;
		}
		
		void Update ()
		{
			m_timeElapse += Time.deltaTime;
			if (m_targetTrans != null && !m_targetTrans.Equals (null)) {
				Vector3 toPos = m_targetTrans.position;
				toPos.y += m_targetHeightOffset;
				Vector3 curPos = m_cacheTrans.position;
				float dis = Vector3.Distance (toPos, curPos);
				if (dis > 0.01f) {
					m_bezier.p0 = curPos;
					m_bezier.p3 = toPos;
					m_bezier.p1 = (Vector3.Lerp (curPos, toPos, 0.2f) - curPos)
						+ new Vector3 (0, Mathf.Min (m_flyHeight, dis * 0.2f), 0);
					// The curve is rebuilt each frame from the current position, so t = 1/dis only
					// picks a heading (dis 4 gives t 0.25; any dis below 1 gives t 1). Travel per
					// frame is fixed at m_traceSpeed * deltaTime.
					Vector3 newPos = m_bezier.GetPointAtTime (Mathf.Clamp01 (1 / dis));
					if (!newPos.ApproxEquals (curPos, 0.01f)) {
						Vector3 dir = (newPos - curPos).normalized;
						curPos += dir * (m_traceSpeed * Time.deltaTime);
						m_cacheTrans.position = curPos;
						m_cacheTrans.forward = dir;
					}
				}
			} else if (m_targetPos.x < 99998.0f) {
				float dis = Vector3.Distance (m_targetPos, m_startPos);
				if (dis > 0.01f) {
					m_bezier.p0 = m_startPos;
					m_bezier.p3 = m_targetPos;
					m_bezier.p1 = (Vector3.Lerp (m_startPos, m_targetPos, 0.5f) - m_startPos)
						+ new Vector3 (0, m_flyHeight, 0);
					// The fixed-point mode places the object directly on the curve, so with speed
					// 2 and dis 10 it arrives after 5 seconds.
					float t = m_traceSpeed * m_timeElapse;
					Vector3 curPos = m_cacheTrans.position;
					Vector3 newPos = m_bezier.GetPointAtTime (Mathf.Clamp01 (t / dis));
					if (!newPos.ApproxEquals (curPos, 0.01f)) {
						Vector3 dir = (newPos - curPos).normalized;
						m_cacheTrans.position = newPos;
						m_cacheTrans.forward = dir;
					}
					// Stops within 0.1 units, because the 0.01 snap above may never land exactly
					// on the target.
					if (Vector3.Distance (m_targetPos, newPos) < 0.1f) {
						enabled = false;
					}
				} else {
					enabled = false;
				}
			} else {
				enabled = false;
			}
		}
		
		public static TraceMath traceTrans (Transform self, Transform target, float speed, float heightOffset)
		{
			TraceMath o = self.gameObject.GetComponent<TraceMath> ();
			//要用的时候才实例。
			if (null == o) {
				o = self.gameObject.AddComponent<TraceMath> ();
			}
			o.m_targetTrans = target;
			o.m_targetPos = new Vector3 (99999.0f, 99999.0f, 99999.0f);
			o.m_traceSpeed = speed;
			o.m_targetHeightOffset = heightOffset;
			o.m_flyHeight = 2.0f;
			o.m_startPos = self.position;
			o.m_timeElapse = 0.0f;
			o.enabled = true;
			return o;
		}
		
		public static TraceMath tracePos (Transform self, Vector3 target, float speed, float flyHeight)
		{
			TraceMath o = self.gameObject.GetComponent<TraceMath> ();
			//要用的时候才实例。
			if (null == o) {
				o = self.gameObject.AddComponent<TraceMath> ();
			}
			o.m_targetTrans = null;
			o.m_targetPos = target;
			o.m_traceSpeed = speed;
			o.m_flyHeight = flyHeight;
			o.m_startPos = self.position;
			o.m_timeElapse = 0.0f;
			o.enabled = true;
			return o;
		}
	}
}
