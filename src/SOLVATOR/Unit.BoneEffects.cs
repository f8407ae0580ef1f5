using UnityEngine;

namespace SOLVATOR
{
	public partial class Unit
	{
		// removes the effects of that name on the bone; they go after delay seconds (<= 0: now)
		public void removeBoneEffect(string effectName, Transform boneTrans, float delay)
		{
			if(m_boneEffects == null)
				return;
			
			for(int i=m_boneEffects.Count-1; i>=0; --i)
			{
				BoneEffect boneEffect = m_boneEffects[i];
				if(boneEffect.eftTrans == null || boneEffect.eftTrans.Equals(null))
				{
					m_boneEffects.RemoveAt(i);
				}
				else if(boneEffect.eftTrans.name == effectName && boneEffect.eftTrans.parent == boneTrans)
				{
					boneEffect.valid = false;
					m_boneEffects.RemoveAt(i);
					EffectMng.Instance.poolEffect(boneEffect.eftTrans, delay);
				}
			}
		}
		
		// removes all bone effects; with fade their particles stop and they go 2 seconds later
		public void clearBoneEffects(bool fade)
		{
			if(m_boneEffects == null)
				return;
			
			foreach(BoneEffect boneEffect in m_boneEffects)
			{
				boneEffect.valid = false;
				if(boneEffect.eftTrans == null || boneEffect.eftTrans.Equals(null))
					continue;
				if(fade)
				{
					foreach(ParticleSystem p in boneEffect.eftTrans.GetComponentsInChildren<ParticleSystem>())
						p.enableEmission = false;
				}
				EffectMng.Instance.poolEffect(boneEffect.eftTrans, fade ? 2f : -1);
			}
			m_boneEffects.Clear();
		}
	}
}
