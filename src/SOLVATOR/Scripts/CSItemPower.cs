namespace SOLVATOR.Scripts
{
	// fighting power of attributes
	public class CSItemPower
	{
		// a whole unit's attributes, its level included
		public static int formula(UnitAttrSet attr)
		{
			return formula2(attr) + attr.level * 10;
		}

		// added attributes (equipment, sprite, title...)
		public static int formula2(UnitAttrSet attr)
		{
			return attr.maxHP / 5 + attr.phyDam + attr.phyDef + attr.hitRate + attr.avoidRate
				+ attr.critRate / 10 + attr.critExtraDam / 2 + attr.breakDef;
		}
	}
}
