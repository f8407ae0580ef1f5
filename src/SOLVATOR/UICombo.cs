/*
 * Shows a hit counter for the camera's controlled unit. Awake hides the widget and subscribes to
 * DamageMng damage results. Each qualifying hit raises the count and pops the combo image. Update
 * resets the count and fades the widget out once hits stop.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UICombo")]
    public class UICombo : IBaseUI<UICombo>
    {
        public UISprite m_imgCombo;
        public UILabel m_labelCount;

        protected int m_comboCount = 0;
        /// <summary>
        /// Starting far in the past makes Update compute alpha 0 until the first hit.
        /// </summary>
        protected float m_lastComboTime = -999f;

        protected override void Awake()
        {
            base.Awake();

            m_uiWidget.alpha = 0f;

            IBaseUIShareData.regeditSceneReleaseUI(this);

            MonoSingleton<DamageMng>.Instance.regeditDamageResultFun(OnUnitDamageResult);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribes the Awake handler only while a DamageMng instance exists.
            if (MonoSingleton<DamageMng>.HasInstance)
            {
                MonoSingleton<DamageMng>.Instance.removeDamageResultFun(OnUnitDamageResult);
            }
        }

        protected override void Update()
        {
            base.Update();

            Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
            if (ctrlUnit == null)
            {
                m_comboCount = 0;
                m_uiWidget.alpha = 0f;
                return;
            }

            // The count resets 2 seconds after the last hit, but the label keeps its old text
            // until the next hit sets it to 1. Alpha stays 1 until 3 seconds. At 3.25 seconds it
            // is 1 - 0.5 = 0.5, and at 3.5 seconds it reaches 0.
            if (Time.time - m_lastComboTime > 2f)
            {
                m_comboCount = 0;
                m_uiWidget.alpha = 1f - Mathf.Clamp01((Time.time - m_lastComboTime - 3f) * 2f);
            }
            else
            {
                m_uiWidget.alpha = 1f;
            }
        }

        void OnUnitDamageResult(IDamage damage, DamageResult damageResult)
        {
            Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
            if (ctrlUnit == null)
                return;

            switch (damageResult.resultType)
            {
                case DamageResultType.Damage:
                case DamageResultType.CritDamage:
                case DamageResultType.Kill:
                case DamageResultType.CritKill:
                    {
                        // Only damage or kill results whose source is the controlled unit count.
                        // Other result types fall through without effect.
                        if (ctrlUnit.Equals(damage.m_srcUnit))
                        {
                            m_comboCount++;
                            m_lastComboTime = Time.time;
                            m_labelCount.text = m_comboCount.ToString();
                            // Jumping to double scale and tweening back to 1 over 0.3 seconds
                            // makes each hit pulse.
                            m_imgCombo.cachedTransform.localScale = new Vector3(2f, 2f, 2f);
                            TweenScale.Begin(m_imgCombo.gameObject, 0.3f, new Vector3(1f, 1f, 1f));
                        }
                    }
                    break;
            }
        }
    }
}
