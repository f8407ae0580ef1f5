// Stand-in for Standard Assets' BloomFast image effect: holds its intensity (no rendering here).
using UnityEngine;

namespace SOLVATOR
{
	public class BloomFast : MonoBehaviour
	{
		public float intensity;
	}
}
