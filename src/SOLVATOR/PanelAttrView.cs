/*
 * Fills a stat sheet for one vocation: a name title, then two labels side by side, one with stat
 * names and one with matching values. The scroll view is reset to the top after the text changes.
 */
using UnityEngine;
using System.Text;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/PanelAttrView")]
	public class PanelAttrView : MonoBehaviour {

		public Transform m_cacheTrans;

		public UILabel m_labelName;
		public UILabel m_labelAttrDescLeft;
		public UILabel m_labelAttrDescRight;
		public UIScrollView m_scrollViewAttr;
		
		/// <summary>
		/// The left and right labels line up row by row, so the order of Appends in both builders
		/// must match exactly.
		/// </summary>
		public void setData(VocationData vocData)
		{
			m_labelName.text = string.Format("[ffff00]{0}", vocData.name);
			
			UnitAttrSet attrSet = vocData.attrSet;
			StringBuilder sb = new StringBuilder();
			sb.Append("生命:\n");
			sb.Append("攻击:\n");
			sb.Append("防御:\n");
			sb.Append("命中:\n");
			sb.Append("闪避:\n");
			sb.Append("暴击几率:\n");
			sb.Append("暴击伤害:\n");
			sb.Append("破甲:\n");
			sb.Append("怒气:\n");
			sb.Append("克制:\n");
			sb.Append("克制减免:\n");
			sb.Append("移动速度:\n");
			sb.Append("战斗力:\n");
			m_labelAttrDescLeft.text = sb.ToString();

			StringBuilder sb2 = new StringBuilder();
			sb2.AppendFormat("[00ff00]{0}\n", attrSet.maxHP);
			sb2.AppendFormat("[00ff00]{0}\n", attrSet.phyDam);
			sb2.AppendFormat("[00ff00]{0}\n", attrSet.phyDef);
			sb2.AppendFormat("[00ff00]{0}\n", attrSet.hitRate);
			sb2.AppendFormat("[00ff00]{0}\n", attrSet.avoidRate);
			// critRate is stored in hundredths of a percent; 1234 is shown as 12.34%.
			sb2.AppendFormat("[00ff00]{0:0.00}%\n", attrSet.critRate / 100.0f);
			sb2.AppendFormat("[00ff00]{0}\n", attrSet.critExtraDam);
			sb2.AppendFormat("[00ff00]{0}\n", attrSet.breakDef);
			sb2.AppendFormat("[00ff00]{0}\n", attrSet.rage);
			sb2.AppendFormat("[00ff00]{0}%\n", attrSet.fuck);
			sb2.AppendFormat("[00ff00]{0}%\n", attrSet.fuckDef);
			sb2.AppendFormat("[00ff00]{0}%\n", attrSet.moveSpeed);
			// The last row uses yellow instead of green so the power figure stands out.
			sb2.AppendFormat("[ffff00]{0}\n", vocData.power);

			m_labelAttrDescRight.text = sb2.ToString();

			UIHelper.hideCalNotification(m_labelAttrDescLeft.gameObject);

			// Bounds are refreshed first because the label sizes just changed; the drag amount of
			// 0, 0 then moves the view back to the start.
			m_scrollViewAttr.InvalidateBounds();
			m_scrollViewAttr.SetDragAmount(0.0f, 0.0f, false);

			
		}
	}
}
