/*
 * Platform flags: EditorTest is 0 and Android_sdk185 is 1.
 */
namespace SOLVATOR
{
	public enum PlatformFlag
	{
		EditorTest,
		Android_sdk185
	}
}
