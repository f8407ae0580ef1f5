namespace SOLVATOR.Scripts
{
	// damage percent of each weapon type (rows) against each armor type (columns)
	public class CSWeaponArmor
	{
		public static string getTable()
		{
			return "weapon/armor,0,1,2,3,4,5,6,7,8\n"
				+ "0,100%,100%,100%,100%,100%,100%,100%,100%,100%\n"
				+ "1,150%,100%,75%,50%,100%,125%,100%,70%,50%\n"
				+ "2,75%,150%,100%,125%,50%,100%,100%,70%,50%\n"
				+ "3,100%,75%,150%,100%,125%,50%,100%,70%,50%\n"
				+ "4,125%,100%,50%,150%,100%,75%,100%,70%,50%\n";
		}
	}
}
