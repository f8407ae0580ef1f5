namespace SOLVATOR.Scripts
{
	public class CSEggAttr
	{
		// map stars the role needs to raise the eggs past a level
		public static int getNeedStar(int eggLevel)
		{
			return 30 * eggLevel;
		}
	}
}
