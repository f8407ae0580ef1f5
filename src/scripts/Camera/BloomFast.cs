using UnityEngine;

namespace SOLVATOR
{
	// the bloom image effect on a camera: holds its intensity (no rendering here)
	public class BloomFast : MonoBehaviour
	{
		public float intensity;
	}
}
