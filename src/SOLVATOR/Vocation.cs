namespace SOLVATOR
{
	// vocation: digit 5 of an equipment id (id / 10000 % 10)
	public enum Vocation
	{
		None = 0,
		eNone = None,
		warrior = 1,
		assassin = 2,
		magician = 3
	}
}
