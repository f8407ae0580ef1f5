using UnityEngine;

namespace SOLVATOR
{
	// the fight code's Vector3 helpers, computed by ConfigUtility
	public static class Vector3Extend
	{
		// every axis within tolerance
		public static bool NearEqual(this Vector3 a, Vector3 b, float tolerance)
		{
			return ConfigUtility.Equal(a, b, tolerance);
		}
		
		public static bool ApproxEquals(this Vector3 a, Vector3 b, float tolerance)
		{
			return ConfigUtility.Equal(a, b, tolerance);
		}
		
		public static float SqrDistance(this Vector3 a, Vector3 b)
		{
			return ConfigUtility.A(a, b);
		}
	}
}
