using UnityEngine;

namespace SOLVATOR
{
	// sets a property on every particle system under this object
	[AddComponentMenu("GUIWidgets/SetParticlesProperty")]
	public class SetParticlesProperty : MonoBehaviour
	{
		public void setAllStartColor(Color color)
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
			{
				ps.startColor = color;
			}
		}
	}
}
