namespace SOLVATOR
{
	// difficulty of the Lhmy maps
	public enum MapType
	{
		eMapNightmare = 3
	}
}
