using UnityEngine;

namespace SOLVATOR
{
	// an asset holding a list of strings (a part model's bone names)
	public class StringHolder : ScriptableObject
	{
		public string[] content;
	}
}
