/*
 * Caches effect prefabs by lowercased name from asset bundles and spawns instances as transforms
 * under an optional parent. Spawning can be immediate, delayed through a coroutine, or attached to
 * a bone found by path. Lookups lowercase the template name, so matching ignores case. Lifetime
 * comes from a ParticlePoolItem on the spawned object when one is present, otherwise from the
 * caller. poolEffect simply destroys the object, and Clear cancels delayed spawns that are still
 * waiting.
 */
namespace SOLVATOR {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	[AddComponentMenu("MonoSingletons/EffectMng")]
	public class EffectMng : MonoSingleton<EffectMng> {
        /// <summary>
        /// Keys are always lowercased object names.
        /// </summary>
        protected Dictionary<string, UnityEngine.Object> m_effectsPrefabs = new Dictionary<string, UnityEngine.Object>();
        
        public void InitializeFromAssetBundle(AssetBundle _src) {
            Object[] tmpObjects = _src.LoadAll(typeof(GameObject));
            foreach (var obj in tmpObjects) {
                // The first prefab with a given name is kept; later ones are logged and skipped.
                if (m_effectsPrefabs.ContainsKey(obj.name.ToLower())) {
                    Debug.LogWarning("InitializeFromAssetBundle repeat: " + obj);
                    continue;
                }

                m_effectsPrefabs.Add(obj.name.ToLower(), obj);
            }

            // Unload(false) releases the bundle but keeps the loaded objects, so cached prefabs
            // stay usable.
            _src.Unload(false);
        }

        public override void Clear() {
            base.Clear();

            // Stops waiting playEffectDelay coroutines, so their effects never spawn.
            StopAllCoroutines();
        }

        public Transform genEffect(string effectTemplate, Vector3 pos, Quaternion dir, Transform parent = null, float lifeTime = -1)
        {
            if(string.IsNullOrEmpty(effectTemplate))
            {
                return null;
            }

            effectTemplate = effectTemplate.ToLower();
			
			GameObject effect_go ;

            Object prefab;
            // An unknown template still yields an empty placeholder GameObject, so callers always
            // get a Transform back.
            if(!m_effectsPrefabs.TryGetValue(effectTemplate, out prefab))
            {
                Debug.LogWarning("Spawn effect failed: " + effectTemplate) ;
                effect_go = new GameObject("null_" + effectTemplate) ;
            } 
            else
            {
                effect_go = Instantiate(prefab) as GameObject;
            }

            effect_go.name = effectTemplate ;
            Transform effect_go_transform = effect_go.transform;
            // The parent is set before the local values, so pos and dir are relative to the
            // parent, or to the world when parent is null.
            effect_go_transform.parent = parent;
            effect_go_transform.localPosition = pos;
            effect_go_transform.localRotation = dir;
            effect_go_transform.localScale = Vector3.one;

            ParticlePoolItem item = effect_go.GetComponent<ParticlePoolItem>();
            // A ParticlePoolItem overrides the caller's lifeTime. If its m_lifeTime is 0 or less,
            // the effect is not scheduled for destruction here at all.
            if (item != null)
			{
                if (item.m_lifeTime > 0)
				{
                    Destroy(effect_go, item.m_lifeTime) ;
                }
            } else if (lifeTime > 0) 
            {
                Destroy(effect_go, lifeTime);
            }
            
            return effect_go_transform;
        }

        public void poolEffect(Transform sourceTrans, float delayTime = -1) 
        {
            if(sourceTrans == null || sourceTrans.Equals(null))
            {
                return;
            }

            // A delay of 0.0001 seconds or less destroys the object without a delay.
            if(delayTime > 0.0001f)
            {
                Destroy(sourceTrans.gameObject, delayTime);
            }
            else
            {
                Destroy(sourceTrans.gameObject);
            }
        }

		public void playEffect(string effectTemplate, Vector3 pos, Quaternion dir, Transform parent, float lifeTime = -1, float delayTime = -1)
		{
			if(string.IsNullOrEmpty(effectTemplate))
			{
				return;
			}
			
			// The delayed path returns nothing, and the coroutine runs on this component, so Clear
			// or disabling it cancels the spawn.
			if(delayTime > 0.0f)
			{
				StartCoroutine(playEffectDelay(effectTemplate, pos, dir, parent, lifeTime, delayTime));
			}
			else
			{
				genEffect(effectTemplate, pos, dir, parent, lifeTime);
			}
		}

		private IEnumerator playEffectDelay(string effect, Vector3 pos, Quaternion dir, Transform parent, float lifeTime, float delay) 
		{
			yield return new WaitForSeconds(delay) ;

			genEffect(effect, pos, dir, parent, lifeTime) ;
		}

		public void playUIEffect(string effect, Vector3 pos, Transform parent = null, float lifeTime = -1, float delayTime = -1)
		{
			// UI effects default to Main's UI root as their parent.
			if(parent == null)
			{
				parent = MonoSingleton<Main>.Instance.m_uiRoot.transform;
			}
			
			playEffect(effect, pos, Quaternion.identity, parent, lifeTime, delayTime);
		}

		public Transform genEffectToBone(string effectTemplate, Transform parent, string bonePath, float lifeTime = -1)
		{
			Transform tmpBone = null;
			// The bone is searched by path under parent; an empty path or a failed search falls
			// back to parent itself.
			if (!string.IsNullOrEmpty(bonePath))
			{
				tmpBone = ConfigUtility.FindInChildren<Transform>(parent, bonePath);
			}

			if (tmpBone == null)
			{
				tmpBone = parent;
			}

			Transform effect = genEffect(effectTemplate, Vector3.zero, Quaternion.identity, tmpBone, lifeTime);
			return effect;
		}

		public void playEffectToBone(string effect, Transform parent, string bonePath, float lifeTime = -1, float delayTime = -1)
		{
			Transform tmpBone = null;
			if (!string.IsNullOrEmpty(bonePath))
			{
				tmpBone = ConfigUtility.FindInChildren<Transform>(parent, bonePath);
			}
			
			if (tmpBone == null)
			{
				tmpBone = parent;
			}
			playEffect(effect, Vector3.zero, Quaternion.identity, tmpBone, lifeTime, delayTime);
		}

		
	}
}
