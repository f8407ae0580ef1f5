/*
 * Forwards a panel's life cycle to a script object managed by CSLightMng. Awake builds the script
 * instance from the class name in m_csLightClass, gives it this panel as "m_uiAction", writes the
 * configured widgets into named fields, and then calls its awake. show, reset, clear, hide, a
 * throttled update and destroy each call the script function of the same name. Local messages
 * (only while the panel is visible) and NGUI events are also forwarded.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
	public abstract class ICSLightUI<T> : SOLVATOR.IBaseUI<T>
	{
		// main man
		public string m_csLightClass;
		public List<DictWidget> m_csLightDictWidgets = new List<DictWidget>();
		/// <summary>
		/// Minimum real-time seconds between calls to the script's update.
		/// </summary>
		public float					m_scriptUpdateGap = 1.0f;

		// csscript cache
		protected a.Y m_csLightInstance;
		/// <summary>
		/// Starting at 0 lets the first frame after startup past the gap call update. With a gap of
		/// 1.0, calls land about one second apart in real time.
		/// </summary>
		protected float					m_lastScriptUpdateTime = 0.0f;


		protected override void Awake()
		{
			// parent call
			base.Awake();

			// script class
			m_csLightInstance = (a.Y)MonoSingleton<CSLightMng>.Instance.callScriptNewInstance(m_csLightClass);
			MonoSingleton<CSLightMng>.Instance.setScriptMemberVal(m_csLightInstance, "m_uiAction", this);

			// dict to script
			foreach (var item in m_csLightDictWidgets)
			{
				// List entries with no type name first get the raw widgets array. Every entry then
				// also has finalVal written to the same field.
				if (item.isList && item.typeName == string.Empty)
				{
					// array, not List<>
					MonoSingleton<CSLightMng>.Instance.setScriptMemberVal(m_csLightInstance, item.fieldName, item.widgets);
				}
				MonoSingleton<CSLightMng>.Instance.setScriptMemberVal(m_csLightInstance, item.fieldName, item.finalVal);
			}

			// Instance call
			MonoSingleton<CSLightMng>.Instance.callScriptMemberFun(m_csLightInstance, "awake");

			// Add event listener
			MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Remove event listener
			if (MonoSingleton<LocalMng>.HasInstance)
			{
				MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
			}

			// Instance call
			if (MonoSingleton<CSLightMng>.HasInstance)
			{
				MonoSingleton<CSLightMng>.Instance.callScriptMemberFun(m_csLightInstance, "destroy");
			}
		}

		// Instance call
		public override void show(object param1, object param2, object param3)
		{
			// The script's show runs before activation and animation. Its reset then runs inside
			// base.show through the reset override.
			MonoSingleton<CSLightMng>.Instance.callScriptMemberFun(m_csLightInstance, "show", param1, param2, param3);
			base.show(param1, param2, param3);
		}

		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);
			MonoSingleton<CSLightMng>.Instance.callScriptMemberFun(m_csLightInstance, "reset", param1, param2, param3);
		}

		public override void clear()
		{
			base.clear();
			MonoSingleton<CSLightMng>.Instance.callScriptMemberFun(m_csLightInstance, "clear");
		}

		public override void hide()
		{
			// The script's hide runs after the panel is deactivated, and after clear has already
			// been forwarded.
			base.hide();
			MonoSingleton<CSLightMng>.Instance.callScriptMemberFun(m_csLightInstance, "hide");
		}

		protected override void Update()
		{
			base.Update();
			

			if (Time.realtimeSinceStartup - m_lastScriptUpdateTime > m_scriptUpdateGap)
			{
				m_lastScriptUpdateTime = Time.realtimeSinceStartup;
				MonoSingleton<CSLightMng>.Instance.callScriptMemberFun(m_csLightInstance, "update");
			}
		}

		// Event listener
		private void onSendLocalMsg(CMessage msg)
		{
			// Regedit and show
			if (!isShow()) return;
			// Messages that arrive while the panel is hidden are dropped, not queued.
			MonoSingleton<CSLightMng>.Instance.callScriptMemberFun(m_csLightInstance, "onLocalMsg", msg);
		}

		// NGUI event
		public void OnEventToCSLight(MonoBehaviour sender)
		{
			MonoSingleton<CSLightMng>.Instance.callScriptMemberFun(m_csLightInstance, "onNguiEvent", sender);
		}
	}
}
