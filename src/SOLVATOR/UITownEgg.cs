/*
 * A town screen that lays out the player's eggs as buttons, lets the player inspect one, embed it
 * by sending an EggEmbed request, and view the center egg's stage and summed attributes. reset
 * rebuilds everything through setEggData, which draws the slot icons and calls resetUIEffect to
 * create or update the per-egg and linking-line effects. Clicking a slot stores its index in
 * curSelectEgg, which openEggShow, onClickEmbed and onClickHowToGet all read. Awake subscribes
 * onSendLocalMsg to LocalMng and OnDestroy unsubscribes it. While the screen is shown, bag updates
 * and embed results arriving there trigger a redraw.
 */
namespace SOLVATOR
{
    using GameNet.Protocol;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    [AddComponentMenu("GUISingletons/UITownEgg")]
    public class UITownEgg : IBaseUI<UITownEgg>
    {
        /// <summary>
        /// Zero-based button index of the selected egg; getEggByPos adds one to match an egg's pos,
        /// so slot 0 is the egg with pos 1.
        /// </summary>
        protected int curSelectEgg;
        /// <summary>
        /// Lazily created glow effects, indexed like m_btnEggs, so m_btnEggs must not have more
        /// than eight entries.
        /// </summary>
        private Transform[] eggEffects = new Transform[8];
        /// <summary>
        /// One linking-line effect per entry of the lineIds table in resetUIEffect; both hold ten
        /// entries.
        /// </summary>
        private Transform[] eggLineEffects = new Transform[10];
        public UIButton[] m_btnEggs;
        public PanelModelView m_centerEgg;
        public UILabel m_ed_txtAttr;
        public GameObject m_eggDescPanel;
        public GameObject m_eggModelCollider;
        public PanelModelView m_eggModelView;
        public GameObject m_eggPanel;
        public GameObject m_eggShowPanel;
        public UIButton m_es_btnEmbed;
        public UIButton m_es_btnHowToGet;
        public GameObject m_es_goCenterEgg;
        public GameObject m_es_goGeneralEgg;
        public UISprite m_es_imgEmbeded;
        public UILabel m_es_txtAttr;
        public UILabel m_es_txtCenterAttr;
        public UILabel m_es_txtCenterGem;
        public UILabel m_es_txtCenterStar;
        public UILabel m_es_txtCenterTitle;
        public UILabel m_es_txtTitle;
        public UILabel m_es_txtTotalAttr;
        public UILabel m_es_txtWarn;
        public GameObject m_goHowToGet;
        public UISprite[] m_imgEggs;
        public UILabel m_needStarLabel;
        public UILabel m_txtLackOfScore;
        public UILabel m_txtStageName;

        public void onClickCenterEgg(GameObject obj)
        {
            this.openCenterEgg();
        }

        public void onClickDCMB()
        {
            IBaseUI<UITownMain>.Instance.onOpenDcmbPanel();
            this.hide();
        }

        public void onClickEmbed()
        {
            ExchangeInfo msgbody = new ExchangeInfo();
            msgbody.baseID = this.getEggByPos(this.curSelectEgg).baseID;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.EggEmbed, msgbody);
        }

        public void onClickGoToShop()
        {
            IBaseUI<UITownStore>.simpleShow(StoreType.eNormal, 0, 0);
            this.hide();
        }

        public void onClickHowToGet()
        {
            // Count is int.MaxValue, so the request asks for far more of this egg item than the
            // player could hold.
            int iD = this.getEggByPos(this.curSelectEgg).getEggData().ID;
            CommonFlagData data = new CommonFlagData(iD, int.MaxValue);
            // The request is passed on only while the main town UI reports itself as shown.
            if (IBaseUI<UITownMain>.isSimpleShow())
            {
                IBaseUI<UITownMain>.Instance.checkCommonFlagDataCostEnough(data);
            }
        }

        private void onClickEgg(GameObject obj)
        {
            // Buttons are matched by GameObject name, so each egg button needs a unique name for
            // the right slot to be selected.
            for (int i = 0; i < this.m_btnEggs.Length; i++)
            {
                if (this.m_btnEggs[i].gameObject.name == obj.name)
                {
                    this.curSelectEgg = i;
                    this.openEggShow();
                    break;
                }
            }
        }

        protected void openEggShow()
        {
            Egg eggByPos = this.getEggByPos(this.curSelectEgg);
            int iD = eggByPos.getEggData().ID;
            ItemInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(iD);
            this.showPanel(ShowPanel.eggShow);
            this.m_es_goGeneralEgg.SetActive(true);
            this.m_es_goCenterEgg.SetActive(false);
            this.m_es_txtTitle.text = Quality.color(info.quality) + info.name + "[-]";
            this.m_es_txtAttr.text = eggByPos.attrDesc;
            this.m_es_btnEmbed.gameObject.SetActive(false);
            this.m_es_btnHowToGet.gameObject.SetActive(false);
            this.m_es_txtWarn.gameObject.SetActive(false);
            this.m_es_imgEmbeded.gameObject.SetActive(false);
            // Picks one of four mutually exclusive states: embedded mark, embed button, warning,
            // or how-to-get button. Example: the egg needs Count 3 and the bag holds 2, so only
            // the how-to-get button appears. With 3 or more, the embed button appears only if the
            // current stage's score is enough; otherwise the red warning shows.
            if (eggByPos.isEmbeded)
            {
                this.m_es_imgEmbeded.gameObject.SetActive(true);
            }
            else
            {
                this.m_es_imgEmbeded.gameObject.SetActive(false);
                int bagCount = MonoSingleton<LocalMng>.Instance.getBagItemCountByID(iD);
                int count = this.getEggByPos(this.curSelectEgg).getEggData().Count;
                if (bagCount >= count)
                {
                    if (MonoSingleton<LocalMng>.Instance.isScoreEnough(MonoSingleton<LocalMng>.Instance.localCurEggStage))
                    {
                        this.m_es_btnEmbed.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.m_es_txtWarn.gameObject.SetActive(true);
                        this.m_es_txtWarn.text = "[ff0000]关卡星数不足";
                    }
                }
                else
                {
                    this.m_es_btnHowToGet.gameObject.SetActive(true);
                }
            }
        }

        protected void openHowToGet()
        {
            this.showPanel(ShowPanel.howToGet);
        }

        protected void openCenterEgg()
        {
            // The star requirement and counter description both come from the current stage, not
            // from any single egg.
            int needStar = Egg.needStar(MonoSingleton<LocalMng>.Instance.localCurEggStage);
            string counterDesc = Egg.getCounterDesc(new UnitAttrSet(), MonoSingleton<LocalMng>.Instance.localCurEggStage);
            this.showPanel(ShowPanel.eggShow);
            this.m_es_goGeneralEgg.SetActive(false);
            this.m_es_goCenterEgg.SetActive(true);
            // The stage is shown one-based, so localCurEggStage 0 displays as stage 1.
            this.m_es_txtCenterTitle.text = "[FF6600]贝黑莱特" + (MonoSingleton<LocalMng>.Instance.localCurEggStage + 1) + "阶";
            // Green when the whole-map score already meets needStar, red otherwise; the same rule
            // colours m_needStarLabel in setEggData.
            this.m_es_txtCenterStar.text = ((MonoSingleton<LocalMng>.Instance.m_roleInfo.mapWholeScore >= needStar) ? "[00ff00]" : "[ff0000]") + "激活需要 " + needStar;
            this.m_es_txtCenterAttr.text = "" + counterDesc;
            UnitAttrSet totalAttr = new UnitAttrSet();
            // Sums attributes over every egg in the role's list, replacing the empty set created
            // just above.
            totalAttr = Egg.getTotalAttr(MonoSingleton<LocalMng>.Instance.m_roleInfo.eggs);
            string attrText = string.Empty;
            attrText = attrText + "[FF6600]克制伤害：+" + totalAttr.fuck + "%\n";
            attrText = attrText + "克制减免：" + totalAttr.fuckDef + "%[-]\n";
            attrText = attrText + "生命：" + totalAttr.maxHP + "\n";
            attrText = attrText + "攻击：" + totalAttr.phyDam + "\n";
            attrText = attrText + "防御：" + totalAttr.phyDef + "\n";
            attrText = attrText + "命中率：" + totalAttr.hitRate + "\n";
            this.m_es_txtTotalAttr.text = attrText + "闪避率：" + totalAttr.avoidRate + "\n";
        }

        public void onClickMask()
        {
            // Each click closes only the first active sub-panel in the order show, description,
            // how-to-get, leaving the main egg panel open.
            if (this.m_eggShowPanel.gameObject.activeSelf)
            {
                this.m_eggShowPanel.gameObject.SetActive(false);
            }
            else if (this.m_eggDescPanel.gameObject.activeSelf)
            {
                this.m_eggDescPanel.gameObject.SetActive(false);
            }
            else if (this.m_goHowToGet.gameObject.activeSelf)
            {
                this.m_goHowToGet.gameObject.SetActive(false);
            }
        }

        public void onClickRule()
        {
            this.setRuleData();
        }

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            // The matching releaseListener call is in OnDestroy.
            MonoSingleton<LocalMng>.Instance.regeditListener(new LocalMng.OnSendLocalMsg(this.onSendLocalMsg));
        }

        /// <summary>
        /// Plays the stage-up presentation by first showing every existing effect at full
        /// brightness, then after the given seconds calls reset to redraw the real embedded state.
        /// </summary>
        private IEnumerator delayReset(float time)
        {
            this.showPanel(ShowPanel.egg);
            this.resetUIEffect(true);
            MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_bw_sj", Vector3.zero, null, -1f, -1f);
            yield return new WaitForSeconds(time);
            this.reset(null, null, null);
        }

        /// <summary>
        /// Linear search of the role's egg list by one-based pos; returns null when no egg has pos
        /// + 1.
        /// </summary>
        private Egg getEggByPos(int pos)
        {
            using (List<Egg>.Enumerator enumerator = MonoSingleton<LocalMng>.Instance.m_roleInfo.eggs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Egg current = enumerator.Current;
                    if ((pos + 1) == current.pos)
                    {
                        return current;
                    }
                }
            }
            return null;
        }

        private bool isAllInSameStage()
        {
            // Compares every stage with the first egg's, so the list must be non-empty; it returns
            // true as soon as all stages are equal.
            List<Egg> eggs = MonoSingleton<LocalMng>.Instance.m_roleInfo.eggs;
            bool flag = true;
            int stage = eggs[0].stage;
            for (int i = 1; i < eggs.Count; i++)
            {
                int otherStage = eggs[i].stage;
                if (stage != otherStage)
                {
                    flag = false;
                    break;
                }
            }
            return flag;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // HasInstance guards teardown order so LocalMng is not touched once it is gone. The
            // new delegate for the same method and instance compares equal to the one added in
            // Awake.
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(new LocalMng.OnSendLocalMsg(this.onSendLocalMsg));
            }
        }

        private void onSendLocalMsg(CMessage msg)
        {
            // Messages that arrive while the screen is hidden are dropped; the next reset redraws
            // from current data anyway.
            if (!base.isShow())
            {
                return;
            }
            switch (msg.m_protoBody.cmd)
            {
                case CmdEnum.lBagItemUpdate:
                    this.reset(null, null, null);
                    break;

                case CmdEnum.EggEmbed:
                    MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_bw_xq", Vector3.zero, this.m_btnEggs[this.curSelectEgg].transform, -1f, -1f);
                    // When every egg reaches the same stage after an embed, the stage-up effect
                    // plays and the redraw waits two seconds; otherwise a smaller effect plays and
                    // the redraw is immediate.
                    if (this.isAllInSameStage())
                    {
                        MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_jinjcg", new Vector3(0f, 100f, 0f), null, -1f, -1f);
                        MonoSingleton<AudioMng>.Instance.playUISE("se_qianghua_2", -1f);
                        base.StartCoroutine(this.delayReset(2f));
                    }
                    else
                    {
                        MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_tishen", new Vector3(0f, 100f, 0f), null, -1f, -1f);
                        MonoSingleton<AudioMng>.Instance.playUISE("se_qianghua_2", -1f);
                        this.reset(null, null, null);
                    }
                    break;
            }
        }

        private void resetUIEffect(bool IsOpenEffect)
        {
            // With IsOpenEffect set, every glow already created is switched on whatever its embed
            // state. Otherwise each glow follows its egg: it is created on first need under the
            // button and shown when embedded, and hidden when not.
            for (int i = 0; i < this.m_btnEggs.Length; i++)
            {
                if (IsOpenEffect && (this.eggEffects[i] != null))
                {
                    this.eggEffects[i].gameObject.SetActive(true);
                }
                else if (this.getEggByPos(i).isEmbeded)
                {
                    if (this.eggEffects[i] == null)
                    {
                        this.eggEffects[i] = MonoSingleton<EffectMng>.Instance.genEffect("eft_ui_bw_bs", Vector3.zero, Quaternion.identity, this.m_btnEggs[i].transform, -1f);
                    }
                    if (this.eggEffects[i] != null)
                    {
                        this.eggEffects[i].gameObject.SetActive(true);
                    }
                }
                else if (this.eggEffects[i] != null)
                {
                    this.eggEffects[i].gameObject.SetActive(false);
                }
            }
            // Each value encodes a line from one egg to another as tens and units digits. For
            // example, 35 runs from egg 3 to egg 5 and loads effect eft_ui_bw_35 under button 3. A
            // units digit of 0, as in 20, means the line depends on the first egg alone.
            int[] lineIds = new int[] { 14, 20, 35, 40, 50, 60, 76, 70, 78, 80 };
            for (int j = 0; j < lineIds.Length; j++)
            {
                if (IsOpenEffect && (this.eggLineEffects[j] != null))
                {
                    // Open mode forces each existing line to full alpha while keeping its colour.
                    Color startColor = this.eggLineEffects[j].GetComponentInChildren<ParticleSystem>().startColor;
                    this.eggLineEffects[j].GetComponent<SetParticlesProperty>().setAllStartColor(new Color(startColor.r, startColor.g, startColor.b, 1f));
                }
                else
                {
                    int fromEgg = lineIds[j] / 10;
                    int toEgg = lineIds[j] % 10;
                    if (this.eggLineEffects[j] == null)
                    {
                        // Lines are created once, parented to the button of their first egg, and
                        // get a particle-colour helper added so their alpha can be changed later.
                        this.eggLineEffects[j] = MonoSingleton<EffectMng>.Instance.genEffect("eft_ui_bw_" + lineIds[j], Vector3.zero, Quaternion.identity, this.m_btnEggs[fromEgg - 1].transform, -1f);
                        this.eggLineEffects[j].GetComponent<SetShaderRenderQueue>().setQueue(2060);
                        this.eggLineEffects[j].gameObject.AddComponent<SetParticlesProperty>();
                    }
                    // If creation yields nothing, the remaining lines in the table are skipped for
                    // this pass.
                    if (this.eggLineEffects[j] == null)
                    {
                        break;
                    }
                    // Unlike the glows, lines index the egg list by position in the list, not
                    // through getEggByPos. A line is bright (alpha 1) when both ends are embedded,
                    // or its first egg is embedded for a 0 end; otherwise it is dimmed to alpha
                    // 0.06.
                    if (MonoSingleton<LocalMng>.Instance.m_roleInfo.eggs[fromEgg - 1].isEmbeded && ((toEgg == 0) || MonoSingleton<LocalMng>.Instance.m_roleInfo.eggs[toEgg - 1].isEmbeded))
                    {
                        Color endColor = this.eggLineEffects[j].GetComponentInChildren<ParticleSystem>().startColor;
                        this.eggLineEffects[j].GetComponent<SetParticlesProperty>().setAllStartColor(new Color(endColor.r, endColor.g, endColor.b, 1f));
                    }
                    else
                    {
                        Color dimColor = this.eggLineEffects[j].GetComponentInChildren<ParticleSystem>().startColor;
                        this.eggLineEffects[j].GetComponent<SetParticlesProperty>().setAllStartColor(new Color(dimColor.r, dimColor.g, dimColor.b, 0.06f));
                    }
                }
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            // The lack-of-score label is hidden on every redraw.
            this.m_txtLackOfScore.gameObject.SetActive(false);
            this.setEggData();
        }

        private void setEggData()
        {
            this.showPanel(ShowPanel.egg);
            // Passing false makes glows and lines reflect the actual embed state, undoing any
            // full-brightness display left by delayReset.
            this.resetUIEffect(false);
            int needStar = Egg.needStar(MonoSingleton<LocalMng>.Instance.localCurEggStage);
            this.m_needStarLabel.text = ((MonoSingleton<LocalMng>.Instance.m_roleInfo.mapWholeScore >= needStar) ? "[00ff00]" : "[ff0000]") + MonoSingleton<LocalMng>.Instance.m_roleInfo.mapWholeScore + "/" + needStar;
            this.m_txtStageName.text = "[FF6600]贝黑莱特" + (MonoSingleton<LocalMng>.Instance.localCurEggStage + 1) + "阶";
            int modelID = 4001;
            this.m_eggModelView.gameObject.SetActive(true);
            this.m_eggModelView.setNormalData(modelID, string.Empty);
            // Handlers are assigned rather than added, so calling this on every reset does not
            // stack duplicate click callbacks.
            UIEventListener.Get(this.m_eggModelCollider.gameObject).onClick = new UIEventListener.VoidDelegate(this.onClickCenterEgg);
            for (int i = 0; i < this.m_imgEggs.Length; i++)
            {
                int resID = this.getEggByPos(i).getEggData().ID;
                ItemInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(resID);
                this.m_imgEggs[i].spriteName = info.icon;
                UIEventListener.Get(this.m_btnEggs[i].gameObject).onClick = new UIEventListener.VoidDelegate(this.onClickEgg);
                bool isEmbeded = this.getEggByPos(i).isEmbeded;
                UISprite component = this.m_btnEggs[i].transform.FindChild("canEmbedSprite").GetComponent<UISprite>();
                // Embedded eggs show a full-opacity icon with no marker. Unembedded ones are drawn
                // at 0.3 alpha and get the "jia" marker only under the conditions that enable the
                // embed button in openEggShow.
                if (isEmbeded)
                {
                    component.spriteName = string.Empty;
                    this.m_imgEggs[i].alpha = 1f;
                }
                else
                {
                    this.m_imgEggs[i].alpha = 0.3f;
                    int bagCount = MonoSingleton<LocalMng>.Instance.getBagItemCountByID(info.id);
                    int count = this.getEggByPos(i).getEggData().Count;
                    if ((bagCount >= count) && MonoSingleton<LocalMng>.Instance.isScoreEnough(MonoSingleton<LocalMng>.Instance.localCurEggStage))
                    {
                        component.spriteName = "jia";
                    }
                    else
                    {
                        component.spriteName = string.Empty;
                    }
                }
            }
        }

        private void setRuleData()
        {
            this.showPanel(ShowPanel.eggDesc);
        }

        /// <summary>
        /// Always opens the main egg panel and hides the three sub-panels first, so ShowPanel.egg
        /// leaves just the main panel and other values open exactly one sub-panel.
        /// </summary>
        private void showPanel(ShowPanel panel)
        {
            this.m_eggPanel.gameObject.SetActive(true);
            this.m_eggDescPanel.gameObject.SetActive(false);
            this.m_goHowToGet.gameObject.SetActive(false);
            this.m_eggShowPanel.gameObject.SetActive(false);
            if (panel == ShowPanel.eggDesc)
            {
                this.m_eggDescPanel.gameObject.SetActive(true);
            }
            else if (panel == ShowPanel.eggShow)
            {
                this.m_eggShowPanel.gameObject.SetActive(true);
            }
            else if (panel == ShowPanel.howToGet)
            {
                this.m_goHowToGet.gameObject.SetActive(true);
            }
        }

        public override void hide()
        {
            base.hide();
            // Clears the centre model that setEggData loads on each redraw.
            this.m_eggModelView.clear();
        }

        protected enum ShowPanel
        {
            egg,
            eggDesc,
            eggShow,
            howToGet
        }
    }
}
