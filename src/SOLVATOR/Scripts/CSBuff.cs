using UnityEngine;

namespace SOLVATOR.Scripts
{
	// buffs without their own functions: a state's attribute change (state name) or its tick (state name + "Dam")
	public class CSBuff
	{
		public static void Rage(Buff buff, UnitAttrSet attr) { attr.buffPercentPhyDam += buff.m_value; }

		public static void RageHP(Buff buff, UnitAttrSet attr) { attr.buffPercentHP += buff.m_value; }

		public static void RagePhyDef(Buff buff, UnitAttrSet attr) { attr.buffPercentPhyDef += buff.m_value; }

		public static void Reflection(Buff buff, UnitAttrSet attr) { attr.reflection += buff.m_value; }

		// heals value percent of the max HP each tick
		public static void RecoverDam(Buff buff, Unit unit)
		{
			UnitAttrSet attr = unit.FinalAttrSet;
			int hp = Mathf.Min(attr.maxHP - attr.curHP, attr.maxHP * buff.m_value / 100);
			attr.curHP += hp;
			unit.guiRecoverHPFloatText(hp);
		}
	}
}
