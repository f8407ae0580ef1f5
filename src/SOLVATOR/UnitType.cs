/*
 * Unit type flags; a unit may combine several, and Normal means none.
 */
namespace SOLVATOR
{
	[System.Flags]
	public enum UnitType
	{
		Normal = 0,
		Captain = 1 << 0,
		Boss = 1 << 1,
		Hero = 1 << 2,
		Machine = 1 << 3,
		Wood = 1 << 4,
		Gold = 1 << 5,
		Organ = 1 << 6,
	}
}
