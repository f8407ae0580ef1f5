/*
 * Shows clear progress for a map of type CSMap_dcmb: how many small boxes and small bosses are
 * done. The counts come from script strings evaluated by CSLightMng against CSMap_fight.s_me cast
 * to CSMap_dcmb, so that map must be active when reset runs. The labels refresh on reset and again
 * on every Kill or CritKill result reported through the DamageMng callback.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIDcmbProcess")]
    public class UIDcmbProcess : IBaseUI<UIDcmbProcess>
    {
        public UILabel m_remainSmallBox;
        public UILabel m_remainSmallBoss;

        protected override void Awake()
        {
            base.Awake();

            IBaseUIShareData.regeditSceneReleaseUI(this);

            // The damage callback is removed in OnDestroy. Without that, DamageMng would keep
            // calling a destroyed component.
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

            int remainSmallBox = (int)MonoSingleton<CSLightMng>.Instance.eval("return ((CSMap_dcmb)CSMap_fight.s_me).remainSmallBox();");
            int wholeSmallBox = (int)MonoSingleton<CSLightMng>.Instance.eval("return ((CSMap_dcmb)CSMap_fight.s_me).wholeSmallBox();");
            int remainSmallBoss = (int)MonoSingleton<CSLightMng>.Instance.eval("return ((CSMap_dcmb)CSMap_fight.s_me).remainSmallBoss();");
            int wholeSmallBoss = (int)MonoSingleton<CSLightMng>.Instance.eval("return ((CSMap_dcmb)CSMap_fight.s_me).wholeSmallBoss();");
            // Shows the cleared count rather than the remaining count. With 10 boxes and 4
            // remaining, the label reads "6/10".
            m_remainSmallBox.text = string.Format("{0}/{1}", wholeSmallBox - remainSmallBox, wholeSmallBox);
            m_remainSmallBoss.text = string.Format("暗黑守卫: {0}/{1}", wholeSmallBoss - remainSmallBoss, wholeSmallBoss);
        }

        void OnUnitDamageResult(IDamage damage, DamageResult damageResult)
        {
            switch (damageResult.resultType)
            {
                case DamageResultType.Kill:
                case DamageResultType.CritKill:
                    {
                        // Any kill triggers a full re-query of all four counts, even when the
                        // killed unit was neither a box nor a boss. The arguments are only passed
                        // on to base.reset.
                        reset(0, 0, 0);
                    }
                    break;
            }
        }
    }
}
