namespace SOLVATOR
{
	// Unity layers
	public enum LayerDefine
	{
		Unit = 8
	}
}
