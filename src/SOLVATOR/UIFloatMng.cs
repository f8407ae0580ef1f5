using UnityEngine;

namespace SOLVATOR
{
    /// <summary>
    /// Carries one floating text: the label, the UISprite on the label's first child, and the
    /// offset, timing, layer and easing values used to animate it.
    /// </summary>
    public class FloatTextArgs
    {
        public UILabel attachLabel;
        public UISprite attachSprite;
        public Vector2 attachTextOffset;
        public float shadowAlpha;
        public Vector2 startPos;
        public float delay;
        public float duration;
        public float fastDuration;
        public int layer;
        public iTween.EaseType posEase;
        public iTween.EaseType scaleEase;
        public iTween.EaseType colorEase;
    }
    [AddComponentMenu("GUISingletons/UIFloatMng")]
    [RequireComponent(typeof(UIWidget))]
    public partial class UIFloatMng : IBaseUI<UIFloatMng>
    {
        // 不定义为类常量的原因在于，不同游戏，该值是不同的，
        // 定义该常量，会导致在使用dll的时候，出现该值和使用Unity真实的数值不一致的现象
        public static int MaxPoolSize = 32;
        
        public UIPanel m_panel700;
        /// <summary>
        /// Templates cloned by the gen methods below. Each gen method activates its clone, so a
        /// template may stay inactive in the scene.
        /// </summary>
        public UISlider m_prefabBarHP;
        public UILabel m_prefabName;
        public UILabel m_prefabFloatText;
        public UISprite m_prefabTitle;
        public UIFont m_defaultFont;
        public UIFont m_magicFont;
        /// <summary>
        /// Parents the clone under this object and resets its local position, rotation and scale,
        /// so it starts at this UI's origin whatever the prefab's own transform is.
        /// </summary>
        UISlider genBarHP()
        {
            GameObject go = Instantiate(m_prefabBarHP.gameObject) as GameObject;
            UISlider barHP = go.GetComponent<UISlider>();
            barHP.cachedTransform.parent = m_cachedTransform;
            barHP.cachedTransform.localPosition = Vector3.zero;
            barHP.cachedTransform.localRotation = Quaternion.identity;
            barHP.cachedTransform.localScale = Vector3.one;
            go.SetActive(true);
            return barHP;
        }
        /// <summary>
        /// When pooled, the bar is only moved off-screen to (9999, 9999) and stays active for
        /// reuse. Otherwise its whole GameObject is destroyed.
        /// </summary>
        static void removeBarHP(UISlider barHP, bool isPool)
        {
            if (isPool)
            {//自己管理消除
                barHP.cachedTransform.localPosition = new Vector3(9999f, 9999f, 0f);
            }
            else
            {
                Destroy(barHP.gameObject);
            }
        }

        /// <summary>
        /// These pools back the public get and recycle methods. Callers must hand each object back
        /// through the matching remove method, not destroy it.
        /// </summary>
        private CachePool<UISlider> m_listHPPool;
        private CachePool<UILabel> m_listNamePool;
        private CachePool<UISprite> m_listTitlePool;
        private CachePool<FloatTextArgs> m_listFloatTextPool;

        /// <summary>
        /// Returns a bar from the HP pool. The caller gives it back with removeUnitBarHP.
        /// </summary>
        public UISlider genUnitBarHP()
        {
            return m_listHPPool.GetCacheObject();
        }
        public void removeUnitBarHP(UISlider barHP)
        {
            m_listHPPool.RecycleCacheObject(barHP);
        }

        /// <summary>
        /// Follows the same clone, parent and reset steps as genBarHP, using the name prefab.
        /// </summary>
        UILabel genName()
        {
            GameObject go = Instantiate(m_prefabName.gameObject) as GameObject;
            UILabel labName = go.GetComponent<UILabel>();
            labName.cachedTransform.parent = m_cachedTransform;
            labName.cachedTransform.localPosition = Vector3.zero;
            labName.cachedTransform.localRotation = Quaternion.identity;
            labName.cachedTransform.localScale = Vector3.one;
            go.SetActive(true);
            return labName;
        }
        static void removeName(UILabel labName, bool isPool)
        {
            if (isPool)
            {//自己管理消除
                labName.cachedTransform.localPosition = new Vector3(9999f, 9999f, 0f);
            }
            else
            {
                Destroy(labName.gameObject);
            }
        }
        public UILabel genUnitName()
        {
            return m_listNamePool.GetCacheObject();
        }
        public void removeUnitName(UILabel labName)
        {
            m_listNamePool.RecycleCacheObject(labName);
        }

        /// <summary>
        /// Follows the same clone, parent and reset steps as genBarHP, using the title prefab.
        /// </summary>
        UISprite genTitle()
        {
            GameObject go = Instantiate(m_prefabTitle.gameObject) as GameObject;
            UISprite spTitle = go.GetComponent<UISprite>();
            spTitle.cachedTransform.parent = m_cachedTransform;
            spTitle.cachedTransform.localPosition = Vector3.zero;
            spTitle.cachedTransform.localRotation = Quaternion.identity;
            spTitle.cachedTransform.localScale = Vector3.one;
            go.SetActive(true);
            return spTitle;
        }
        static void removeTitle(UISprite spTitle, bool isPool)
        {
            if (isPool)
            {//自己管理消除
                spTitle.cachedTransform.localPosition = new Vector3(9999f, 9999f, 0f);
            }
            else
            {
                Destroy(spTitle.gameObject);
            }
        }
        public UISprite genUnitTitle()
        {
            return m_listTitlePool.GetCacheObject();
        }
        public void removeUnitTitle(UISprite spTitle)
        {
            m_listTitlePool.RecycleCacheObject(spTitle);
        }

        /// <summary>
        /// Unlike the other gen methods, this one does not parent the clone; it only copies this
        /// object's layer onto it. The prefab's first child must hold a UISprite, because
        /// GetChild(0) fails otherwise.
        /// </summary>
        FloatTextArgs genFloatText()
        {
            GameObject go = Instantiate(m_prefabFloatText.gameObject) as GameObject;
            FloatTextArgs fta = new FloatTextArgs();
            fta.attachLabel = go.GetComponent<UILabel>();
            fta.attachLabel.gameObject.layer = gameObject.layer;
            fta.attachSprite = fta.attachLabel.cachedTransform.GetChild(0).GetComponent<UISprite>();
            go.SetActive(true);
            return fta;
        }
        /// <summary>
        /// Only the label is parked or destroyed. The sprite moves or goes with it because it is
        /// the label's child.
        /// </summary>
        static void removeFloatText(FloatTextArgs fta, bool isPool)
        {
            if (isPool)
            {//自己管理消除
                fta.attachLabel.cachedTransform.localPosition = new Vector3(9999f, 9999f, 0f);
            }
            else
            {
                Destroy(fta.attachLabel.gameObject);
            }
        }
        /// <summary>
        /// This public one-argument overload returns the text to the pool. The static two-argument
        /// overload is the park-or-destroy step.
        /// </summary>
        public void removeFloatText(FloatTextArgs fta)
        {
            m_listFloatTextPool.RecycleCacheObject(fta);
        }

        private PoolLinkedList<FloatTextArgs> m_listFloatText = new SOLVATOR.PoolLinkedList<FloatTextArgs>();

        /// <summary>
        /// Fight numbers use the default font, italic style and an outline, with the caller's start
        /// offset, two colors and layer.
        /// </summary>
        public FloatTextArgs genFightNum(string str, int fontSize, Vector2 startDelta, Color colorBegin, Color colorEnd, int layer = 0)
        {
            FloatTextArgs fta = genFloatText(str, m_defaultFont, fontSize, -888, startDelta,
                                             new Vector2(0f, -100f), 0.2f, 0.5f, 0.2f, layer,
                                             FontStyle.Italic, iTween.EaseType.easeInOutCubic,
                                             iTween.EaseType.easeInOutCubic, iTween.EaseType.easeInSine,
                                             UILabel.Effect.Outline, true, colorBegin, colorEnd, "empty");
            // These outline settings are written after the shared call, so they override whatever
            // that call set.
            fta.attachLabel.effectDistance = new Vector2(2f, 2f);
            fta.attachLabel.effectColor = new Color(0.3f, 0f, 0f, 0.6f);

            return fta;
        }
        public FloatTextArgs genTopTip(string str, int fontSize = 28)
        {
            // The start height scales with the UI: with uiHeight 720, the tip starts at y = 72. It
            // uses the default font, layer 1 and the "frame_27" sprite.
            FloatTextArgs fta = genFloatText(str, m_defaultFont, fontSize, 700, new Vector2(0f, ConfigUtility.uiHeight * 0.1f),
                                             new Vector2(0f, -45f), 0.5f, 3f, 0.5f, 1,
                                             FontStyle.Normal, iTween.EaseType.easeInOutCubic,
                                             iTween.EaseType.easeInOutCubic, iTween.EaseType.linear,
                                             UILabel.Effect.None, false, Color.white, Color.white, "frame_27");
            return fta;
        }
        public FloatTextArgs genBottomTip(string str, int fontSize = 28)
        {
            // Sits below center at -28% of the UI height: with uiHeight 720, y is -201.6. It
            // differs from genTopTip in its easing and its 2 s duration value.
            FloatTextArgs fta = genFloatText(str, m_defaultFont, fontSize, 700, new Vector2(0f, ConfigUtility.uiHeight * -0.28f),
                                             new Vector2(0f, -35f), 0.5f, 2f, 0.5f, 1,
                                             FontStyle.Normal, iTween.EaseType.linear,
                                             iTween.EaseType.easeOutElastic, iTween.EaseType.easeInSine,
                                             UILabel.Effect.None, false, Color.white, Color.white, "frame_27");
            return fta;
        }
        public FloatTextArgs genPickGoldNum(string str, Vector2 pos, Color color)
        {
            // Uses the magic font at size 30 at the caller's position, with the caller's color
            // paired with grey.
            FloatTextArgs fta = genFloatText(str, m_magicFont, 30, -888, pos,
                                             new Vector2(0f, -30f), 0.4f, 0.8f, 0.4f, 0,
                                             FontStyle.Normal, iTween.EaseType.easeInOutCubic,
                                             iTween.EaseType.easeOutElastic, iTween.EaseType.easeInSine,
                                             UILabel.Effect.None, true, color, Color.grey, "empty");
            return fta;
        }
        public FloatTextArgs genHeadTalk(string str, Vector2 pos, int depthOffset)
        {
            // The caller's depthOffset fills the layer slot, and both colors are default(Color),
            // which is transparent black.
            FloatTextArgs fta = genFloatText(str, m_magicFont, 30, -880, pos,
                                             new Vector2(0f, -30f), 0.4f, 1.5f, 0.4f, depthOffset,
                                             FontStyle.Normal, iTween.EaseType.easeInOutCubic,
                                             iTween.EaseType.easeInOutCubic, iTween.EaseType.linear,
                                             UILabel.Effect.None, false, default(Color), default(Color), "empty");
            return fta;
        }
        public FloatTextArgs genPowerUpTip(string str, Vector2 pos)
        {
            // genPowerUpTip and genPowerDownTip differ only in the first color, yellow versus red.
            // Both use the "zlup" sprite and the same outline adjustment.
            FloatTextArgs fta = genFloatText(str, m_defaultFont, 32, 700, Vector2.zero,
                                             new Vector2(0f, -30f), 0.2f, 1.1f, 0.4f, 2,
                                             FontStyle.Italic, iTween.EaseType.easeInOutCubic,
                                             iTween.EaseType.easeInSine, iTween.EaseType.linear,
                                             UILabel.Effect.Outline, true, Color.yellow, Color.red, "zlup");
            fta.attachLabel.effectDistance = new Vector2(2f, 2f);
            fta.attachLabel.effectColor = new Color(0.3f, 0f, 0f, 0.6f);

            return fta;
        }
        public FloatTextArgs genPowerDownTip(string str, Vector2 pos)
        {
            FloatTextArgs fta = genFloatText(str, m_defaultFont, 32, 700, Vector2.zero,
                                             new Vector2(0f, -30f), 0.2f, 1.1f, 0.4f, 2,
                                             FontStyle.Italic, iTween.EaseType.easeInOutCubic,
                                             iTween.EaseType.easeInSine, iTween.EaseType.linear,
                                             UILabel.Effect.Outline, true, Color.red, Color.red, "zlup");
            fta.attachLabel.effectDistance = new Vector2(2f, 2f);
            fta.attachLabel.effectColor = new Color(0.3f, 0f, 0f, 0.6f);

            return fta;
        }
    }
}
