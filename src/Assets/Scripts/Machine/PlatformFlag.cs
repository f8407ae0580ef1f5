namespace SOLVATOR
{
	public enum PlatformFlag
	{
		EditorTest = 0,
		Android_sdk185 = 185
	}
}
