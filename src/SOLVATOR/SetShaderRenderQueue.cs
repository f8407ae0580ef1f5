using UnityEngine;

namespace SOLVATOR
{
	// draws every renderer under this object in the given render queue (in front of or behind the UI)
	[AddComponentMenu("GUIWidgets/SetShaderRenderQueue")]
	public class SetShaderRenderQueue : MonoBehaviour
	{
		public void setQueue(int queue)
		{
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				r.material.renderQueue = queue;
			}
		}
	}
}
