namespace SOLVATOR
{
	// where the scene camera looks at on its unit
	public enum LookAtPos
	{
		Body,
		Head,
	}
}
