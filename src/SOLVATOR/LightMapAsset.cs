using UnityEngine;

namespace SOLVATOR
{
	// main asset of a scene's lightmap bundle
	public class LightMapAsset : ScriptableObject
	{
		public Texture2D[] lightmapFar;
		public Texture2D[] lightmapNear;
	}
}
