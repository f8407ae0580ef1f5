/*
 * Shows the current wave out of the total for a map of type CSMap_emzc. Both values come from
 * script strings evaluated by CSLightMng on CSMap_fight.s_me. The label refreshes on reset and on
 * every Kill or CritKill result from DamageMng.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIEmzcProcess")]
    public class UIEmzcProcess : IBaseUI<UIEmzcProcess>
    {
        public UILabel m_remainWaves;

        protected override void Awake()
        {
            base.Awake();

            IBaseUIShareData.regeditSceneReleaseUI(this);

            // Registered for the component's life and removed in OnDestroy while DamageMng still
            // exists.
            MonoSingleton<DamageMng>.Instance.regeditDamageResultFun(OnUnitDamageResult);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (MonoSingleton<DamageMng>.HasInstance)
            {
                MonoSingleton<DamageMng>.Instance.removeDamageResultFun(OnUnitDamageResult);
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            int remainWave = (int)MonoSingleton<CSLightMng>.Instance.eval("return ((CSMap_emzc)CSMap_fight.s_me).remainWave();");
            int wholeWave = (int)MonoSingleton<CSLightMng>.Instance.eval("return ((CSMap_emzc)CSMap_fight.s_me).wholeWave();");
            // The current wave is one past the waves already done, clamped to 1..whole. With 5
            // waves: 5 remaining gives 1, and 0 remaining gives 6, which is clamped to 5.
            int curWave = Mathf.Clamp(wholeWave - remainWave + 1, 1, wholeWave);
            m_remainWaves.text = string.Format("当前波数: {0}/{1}", curWave, wholeWave);
        }

        void OnUnitDamageResult(IDamage damage, DamageResult damageResult)
        {
            switch (damageResult.resultType)
            {
                case DamageResultType.Kill:
                case DamageResultType.CritKill:
                    {
                        reset(0, 0, 0);
                    }
                    break;
            }
        }
    }
}
