/*
 * Passes physics trigger events from colliders on the Unit layer that carry a Unit component to
 * three assignable callbacks. Enter stamps the unit's time in a table keyed by its GetHashCode
 * value. Stay uses that stamp to throttle repeats, and Exit clears it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLVATOR
{
	public class ITrigger : MonoBehaviour
	{
		#region 成员变量
		
		public delegate void TriggerFun(ITrigger trigger, Unit unit);
		public TriggerFun m_onUnitEnter;
		public TriggerFun m_onUnitStay;
		public TriggerFun m_onUnitLeave;
		/// <summary>
		/// Seconds required since a unit's last stamp before a stay callback fires again. For
		/// example, with 1, a unit entering at t=3.0 first gets a stay call at t&gt;=4.0.
		/// </summary>
		public float m_stayEventGap = 1f;

		// 上次触发口调用的时间
		// key: unit instanceid value: lastTriggerTime
		protected Dictionary<int, float> m_dictUnitStay = new Dictionary<int, float>();

		#endregion
		
		#region 生命周期

		void OnTriggerEnter(Collider collider)
		{
			int layerInt = collider.gameObject.layer;
			if (layerInt == (int)LayerDefine.Unit)
			{
				var unit = collider.GetComponent<Unit>();
				if (unit != null)
				{
					int unitInstanceID = unit.GetHashCode();
					if (m_dictUnitStay.ContainsKey(unitInstanceID))
					{
						// Re-entry resets the clock, so a full gap passes before the next stay
						// call.
						m_dictUnitStay[unitInstanceID] = Time.time;
					}
					else
					{
						m_dictUnitStay.Add(unitInstanceID, Time.time);
					}

					if (m_onUnitEnter != null)
					{
						m_onUnitEnter(this, unit);
					}
				}
			}
		}

		void OnTriggerStay(Collider collider)
		{
			int layerInt = collider.gameObject.layer;
			if (layerInt == (int)LayerDefine.Unit)
			{
				var unit = collider.GetComponent<Unit>();
				if (unit != null)
				{
					int unitInstanceID = unit.GetHashCode();
					if (m_dictUnitStay.ContainsKey(unitInstanceID))
					{
						// The stamp moves only when a call goes through, so skipped frames don't
						// push it back.
						if (Time.time - m_dictUnitStay[unitInstanceID] < m_stayEventGap)
						{
							return;
						}
						else
						{
							m_dictUnitStay[unitInstanceID] = Time.time;
						}
					}
					else
					{
						// A unit first seen here fires right away.
						m_dictUnitStay.Add(unitInstanceID, Time.time);
					}

					// With no stay callback set, the enter callback repeats once per gap instead.
					if (m_onUnitStay != null)
					{
						m_onUnitStay(this, unit);
					}
					else if (m_onUnitEnter != null)
					{
						m_onUnitEnter(this, unit);
					}
				}
			}
		}

		void OnTriggerExit(Collider collider)
		{
			int layerInt = collider.gameObject.layer;
			if (layerInt == (int)LayerDefine.Unit)
			{
				var unit = collider.GetComponent<Unit>();
				if (unit != null)
				{
					int unitInstanceID = unit.GetHashCode();
					if (m_dictUnitStay.ContainsKey(unitInstanceID))
					{
						// Clearing the stamp lets a later entry start a fresh gap.
						m_dictUnitStay.Remove(unitInstanceID);
					}

					if (m_onUnitLeave != null)
					{
						m_onUnitLeave(this, unit);
					}
				}
			}
		}
		#endregion
	}
}
