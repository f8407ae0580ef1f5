using UnityEngine;

namespace SOLVATOR
{
	// an effect that goes away m_lifeTime seconds after it was spawned (<= 0: stays)
	public class ParticlePoolItem : MonoBehaviour
	{
		public float m_lifeTime = 0;
		float m_startTime;
		
		void OnEnable()
		{
			m_startTime = Time.time;
		}
		
		void Update()
		{
			if(m_lifeTime > 0 && Time.time - m_startTime >= m_lifeTime)
				Destroy(gameObject);
		}
	}
}
