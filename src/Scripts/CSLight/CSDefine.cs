namespace SOLVATOR.Scripts
{
	public class CSDefine
	{
		// skill ids are group * 100 + level; a vocation's skill groups are vocation * 100 + index + 1
		public static int getVocSkillID(Vocation voc, int index)
		{
			return ((int)voc * 100 + index + 1) * 100 + 1;
		}
	}
}
