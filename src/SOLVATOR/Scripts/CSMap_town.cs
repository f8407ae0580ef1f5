using UnityEngine;

namespace SOLVATOR.Scripts
{
	// entry of a town scene: the town screens and the role's main vocation, walked by clicks on the ground
	public class CSMap_town
	{
		public const float DragYawSpeed = 0.3f;

		private Unit m_player = null;

		public void start()
		{
			MonoSingleton<AudioMng>.Instance.playBG("town");
			IBaseUI<UITownMain>.simpleShow(0, 0, 0);
			// the announcement, once a day unless the player chose not to see it again today
			if (!MonoSingleton<Config>.Instance.TodayDontShowAnnouncement && !UIAnnouncement.TodayAlreadyShow)
				IBaseUI<UIAnnouncement>.simpleShow(null, 0, 0);
		}

		// the controlled unit shows the main vocation as dressed now (made again when it changed)
		public void updatePlayerUnits(RoleInfo role)
		{
			bool first = m_player == null;
			UnitGenerator.genScriptPlayer(m_player, role.getVocData(role.mainVocation), delegate(Unit unit) {
				unit.tag = "Player";
				// on the town players' layer (LocalMng.createTownAoiUnit): UITownMain picks a tapped player on the controlled one's
				unit.gameObject.layer = 1;
				// as the other players in town carry theirs (LocalMng.recvTownAoi tells them from it)
				unit.m_customData = TownAoiData.fromRoleInfo(role);
				if (first)
					unit.setPosition(SceneMng.safeGetPos("__born__"));
				m_player = unit;
				MonoSingleton<SceneCamera>.Instance.attachToUnit(unit);
			});
		}

		public void onPickClick(Collider collider, Vector3 point)
		{
			if (m_player != null)
				m_player.moveTo(point);
		}

		public void onPickDrag(Collider collider, Vector2 delta)
		{
			if (m_player != null)
				MonoSingleton<SceneCamera>.Instance.setViewYaw(m_player.m_cameraYaw + delta.x * DragYawSpeed);
		}
	}
}
