/*
 * Shows a unit in a UI panel under m_scale: player units come from UnitGenerator at once, table
 * models arrive later through a callback, and attach parents the unit, copies the panel's layer
 * and starts an optional script.
 */
using UnityEngine;

namespace SOLVATOR
{
	// a model (player or table model) shown inside a UI panel
	[AddComponentMenu("GUIWidgets/PanelModelView")]
	public class PanelModelView : MonoBehaviour
	{
		public Transform m_cacheTrans;
		public Transform m_scale;

		protected Unit m_unit;

		public void setPlayerData(VocationData vocData, string aiScript = null)
		{
			// m_unit is passed to the generator; if the same unit comes back, attach keeps it
			// rather than destroying it.
			attach(MonoSingleton<UnitGenerator>.Instance.generatePlayerUnit(m_unit, vocData), aiScript);
		}

		public void setNormalData(int modelID, string aiScript)
		{
			// The old unit goes first, because the new one only arrives later through the
			// callback.
			clear();
			UnitGenerator.unitGeneratorDone done = delegate(Unit unit)
			{
				attach(unit, aiScript);
			};
			MonoSingleton<CSLightMng>.Instance.runGenUnitDele(done, modelID, 0f);
		}

		void attach(Unit unit, string aiScript)
		{
			// Only a different earlier unit is destroyed, so attaching the same unit again keeps
			// it.
			if (m_unit != null && m_unit != unit)
			{
				Destroy(m_unit.gameObject);
			}
			m_unit = unit;
			// The unit takes the panel's layer and sits at m_scale's origin with no rotation and
			// unit scale.
			unit.gameObject.layer = gameObject.layer;
			unit.m_cachedTransform.parent = m_scale;
			unit.m_cachedTransform.localPosition = Vector3.zero;
			unit.m_cachedTransform.localRotation = Quaternion.identity;
			unit.m_cachedTransform.localScale = Vector3.one;
			if (!string.IsNullOrEmpty(aiScript))
			{
				MonoSingleton<CSLightMng>.Instance.callScriptNewInstance(aiScript, new object[] { unit });
			}
		}

		public void clear()
		{
			if (m_unit != null)
			{
				Destroy(m_unit.gameObject);
				m_unit = null;
			}
		}
	}
}
