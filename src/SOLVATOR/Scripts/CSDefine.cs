namespace SOLVATOR.Scripts
{
	public class CSDefine
	{
		// skill ids (SkillTable) are vocation * 1000 + slot * 100 + level; a vocation's slots are index + 1; level 1
		public static int getVocSkillID(Vocation voc, int index)
		{
			return (int)voc * 1000 + (index + 1) * 100 + 1;
		}
	}
}
