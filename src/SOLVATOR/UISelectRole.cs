/*
 * Creates the player's first role. The vocation toggles pick one of three vocations and show a
 * model preview of it. OK checks the name and sends RoleList with the name and vocation. When the
 * RoleList reply arrives while the screen is shown and carries vocations, it becomes the local
 * role and the story map starts.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UISelectRole")]
	public class UISelectRole : IBaseUI<UISelectRole>
	{
		public UIToggle[] m_toggleVocations;
		public UIInput m_inputName;
		public PanelModelView m_modelViewPanel;

		/// <summary>
		/// Toggle index i picks s_vocations[i].
		/// </summary>
		protected static Vocation[] s_vocations = { Vocation.warrior, Vocation.magician, Vocation.assassin };
		protected Vocation m_curVocation = Vocation.warrior;

		protected override void Awake()
		{
			base.Awake();
			IBaseUIShareData.regeditSceneReleaseUI(this);
			// The listener is added here and removed in OnDestroy.
			MonoSingleton<NetMng>.Instance.regeditListener(onPostNetMsg);
			for (int i = 0; i < m_toggleVocations.Length; i++)
			{
				UIEventListener.Get(m_toggleVocations[i].gameObject).onClick = onClickVocation;
			}
			// typed: digits, letters, '_' and CJK only
			m_inputName.onValidate = ConfigUtility.b;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (MonoSingleton<NetMng>.HasInstance)
			{
				MonoSingleton<NetMng>.Instance.releaseListener(onPostNetMsg);
			}
		}

		// A: vocation index to choose, -1 = the account has no role yet
		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);
			// The index is clamped to the array. For example, -1 becomes 0, which is warrior, and
			// 5 becomes 2, which is assassin.
			int index = Mathf.Clamp((int)param1, 0, s_vocations.Length - 1);
			m_curVocation = s_vocations[index];
			for (int i = 0; i < m_toggleVocations.Length; i++)
			{
				// Only the toggle at the clamped index is left on.
				m_toggleVocations[i].value = i == index;
			}
			VocationData voc = new VocationData();
			voc.vocation = (uint)m_curVocation;
			// Previews the picked vocation's model with the idle animation.
			m_modelViewPanel.setPlayerData(voc, "CSAI_idle");
		}

		public override void clear()
		{
			m_modelViewPanel.clear();
		}

		void onClickVocation(GameObject go)
		{
			// A click re-runs reset with the clicked toggle's index.
			reset(System.Array.IndexOf(m_toggleVocations, go.GetComponent<UIToggle>()), null, null);
		}

		public void onClickOK()
		{
			if (string.IsNullOrEmpty(m_inputName.value))
			{
				IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]请输入角色名字", 28);
				return;
			}
			// checked as a guild's name is
			if (m_inputName.value.Length < 2)
			{
				IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]名称长度不正确", 28);
				return;
			}
			if (!m_inputName.value.IsValidText())
			{
				IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]无效名称", 28);
				return;
			}
			RoleInfo roleInfo = new RoleInfo();
			roleInfo.name = m_inputName.value;
			roleInfo.vocations = new List<VocationData>();
			VocationData voc = new VocationData();
			voc.vocation = (uint)m_curVocation;
			roleInfo.vocations.Add(voc);
			// The same RoleList command also carries the creation reply that onPostNetMsg reads.
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.RoleList, roleInfo);
			MonoSingleton<NetMng>.Instance.showWaitServerMsgbox("创建角色...", true, this);
		}

		void onPostNetMsg(CMessage msg)
		{
			if (!isShow() || msg.m_protoBody.cmd != CmdEnum.RoleList)
			{
				return;
			}
			RoleInfo roleInfo = (RoleInfo)msg.GetProtoObj(typeof(RoleInfo));
			roleInfo.updateVocationData();
			// A reply with no vocations after updateVocationData is ignored, and the screen stays
			// open.
			if (roleInfo.vocations == null)
			{
				return;
			}
			MonoSingleton<LocalMng>.Instance.m_roleInfo = roleInfo;
			hide();
			MonoSingleton<LocalMng>.Instance.startEnterStoryMap();
		}
	}
}
