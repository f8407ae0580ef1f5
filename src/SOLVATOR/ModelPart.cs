namespace SOLVATOR
{
	// model slot of a ModelInfoTab, numbered from 1 by the ModelTable
	public enum ModelPart
	{
		None
	}
}
