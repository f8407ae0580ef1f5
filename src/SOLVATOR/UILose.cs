/*
 * Shows the defeat screen: reset reads the lost amount from its first argument, shows it only when
 * above zero, stops the background music and plays the lose sound. OnClickOK loads the town scene.
 * Each guide handler first clears the queued entry scripts on CSLightMng and queues one script
 * text that opens a town panel if UITownMain.isSimpleShow() is true, then calls OnClickOK.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UILose")]
    public class UILose : IBaseUI<UILose>
    {

        public UILabel m_loseVipMoney = null;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        public override void reset(object bFromHistory, object param2, object param3)
        {
            base.reset(bFromHistory, param2, param3);
            // The first argument must be a boxed int; the unboxing cast throws for any other type.
            int _impairMoney = (int)bFromHistory;
            if (_impairMoney > 0)
            {
                m_loseVipMoney.gameObject.SetActive(true);
                m_loseVipMoney.text = string.Format("-{0}", _impairMoney);
            }
            else
            {
                m_loseVipMoney.gameObject.SetActive(false);
            }
            
            MonoSingleton<AudioMng>.Instance.playBG(null);
            MonoSingleton<AudioMng>.Instance.playUISE("lose");
        }
        public void OnClickOK()
        {
            MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID, 0, false);
        }
        public void onGuideStrEquip()
        {
            // Clearing first leaves only this one script queued, even if an earlier guide button
            // queued another.
            MonoSingleton<CSLightMng>.Instance.clearPrevScript();
            MonoSingleton<CSLightMng>.Instance.addNextEntryPrevScript("if (UITownMain.isSimpleShow())UITownMain.Instance.onOpenEquipStrPanel();");
            OnClickOK();
        }

        public void onGuideStrGem()
        {
            MonoSingleton<CSLightMng>.Instance.clearPrevScript();
            MonoSingleton<CSLightMng>.Instance.addNextEntryPrevScript("if (UITownMain.isSimpleShow())UITownMain.Instance.onOpenPlayerGemPanel();");
            OnClickOK();
        }

        public void onGuideStrSkill()
        {
            MonoSingleton<CSLightMng>.Instance.clearPrevScript();
            MonoSingleton<CSLightMng>.Instance.addNextEntryPrevScript("if (UITownMain.isSimpleShow())UITownMain.Instance.onOpenSkillPanel();");
            OnClickOK();
        }

        public void onGuideDevil()
        {
            MonoSingleton<CSLightMng>.Instance.clearPrevScript();
            MonoSingleton<CSLightMng>.Instance.addNextEntryPrevScript("if (UITownMain.isSimpleShow())UITownMain.Instance.onOpenDevilPanel();");
            OnClickOK();
        }
        public void onGuideSprite()
        {
            MonoSingleton<CSLightMng>.Instance.clearPrevScript();
            MonoSingleton<CSLightMng>.Instance.addNextEntryPrevScript("if (UITownMain.isSimpleShow())UITownMain.Instance.onOpenSpritePanel();");
            OnClickOK();
        }

        public void onGuideEgg()
        {
            MonoSingleton<CSLightMng>.Instance.clearPrevScript();
            MonoSingleton<CSLightMng>.Instance.addNextEntryPrevScript("if (UITownMain.isSimpleShow())UITownMain.Instance.onOpenEggPanel();");
            OnClickOK();
        }
        
    }
}
