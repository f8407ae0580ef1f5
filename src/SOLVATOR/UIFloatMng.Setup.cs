/*
 * Sets up UIFloatMng's object pools and drives its floating texts. Awake builds four CachePools,
 * one each for HP bars, names, titles and float texts, each with its own create and remove
 * callbacks. genFloatText takes a FloatTextArgs from the pool, lays out its label and attached
 * sprite, stores the timing and easing settings, adds it to m_listFloatText and starts
 * playFloatText. That coroutine animates the text and then takes it out of the list and returns it
 * to the pool. Each text has its own coroutine, so many can play at once.
 */
using System.Collections;
using UnityEngine;

namespace SOLVATOR
{
    public partial class UIFloatMng
    {
        protected override void Awake()
        {
            base.Awake();
            // Every pool is capped at MaxPoolSize and is given the callbacks it uses to build and
            // discard its objects.
            m_listHPPool = new CachePool<UISlider>(MaxPoolSize, genBarHP, removeBarHP);
            m_listNamePool = new CachePool<UILabel>(MaxPoolSize, genName, removeName);
            m_listTitlePool = new CachePool<UISprite>(MaxPoolSize, genTitle, removeTitle);
            m_listFloatTextPool = new CachePool<FloatTextArgs>(MaxPoolSize, genFloatText, removeFloatText);
        }

        // depth 700: top tips on m_panel700, else on this panel; layer is added to the depth
        public FloatTextArgs genFloatText(string str, UIFont font, int fontSize, int depth, Vector2 startPos,
                                          Vector2 attachTextOffset, float delay, float duration, float fastDuration, int layer,
                                          FontStyle fontStyle, iTween.EaseType posEase, iTween.EaseType scaleEase, iTween.EaseType colorEase,
                                          UILabel.Effect effect, bool shadow, Color colorBegin, Color colorEnd, string spriteName)
        {
            FloatTextArgs fta = m_listFloatTextPool.GetCacheObject();
            UILabel label = fta.attachLabel;
            label.cachedTransform.parent = depth == 700 ? m_panel700.transform : m_cachedTransform;
            label.cachedTransform.localPosition = startPos;
            label.cachedTransform.localScale = Vector3.one;
            label.bitmapFont = font;
            label.fontSize = fontSize;
            label.fontStyle = fontStyle;
            label.effectStyle = effect;
            // The label sits one step above the layer and the sprite one step below the label. For
            // example, depth 700 with layer 2 gives label 703 and sprite 702, while any other
            // depth with layer 2 gives label 3 and sprite 2.
            label.depth = (depth == 700 ? depth : 0) + layer + 1;
            label.text = str;
            // default(Color) is transparent black. Passing it means plain white here, and
            // playFloatText then skips the colour blend.
            label.color = colorBegin == default(Color) ? Color.white : colorBegin;
            fta.attachSprite.spriteName = spriteName;
            fta.attachSprite.depth = label.depth - 1;
            fta.attachSprite.cachedTransform.localPosition = attachTextOffset;
            fta.attachTextOffset = attachTextOffset;
            fta.shadowAlpha = shadow ? 1f : 0f;
            fta.startPos = startPos;
            fta.delay = delay;
            fta.duration = duration;
            fta.fastDuration = fastDuration;
            fta.layer = layer;
            fta.posEase = posEase;
            fta.scaleEase = scaleEase;
            fta.colorEase = colorEase;
            // m_listFloatText holds every text that is still playing, and playFloatText removes
            // each one when it finishes.
            m_listFloatText.AddLast(fta);
            StartCoroutine(playFloatText(fta, colorBegin, colorEnd));
            return fta;
        }

        // pop in (delay), rise (duration), fade out (fastDuration), then back to the pool
        IEnumerator playFloatText(FloatTextArgs fta, Color colorBegin, Color colorEnd)
        {
            UILabel label = fta.attachLabel;
            // The three phases run one after another. For example, delay 0.2, duration 0.5 and
            // fastDuration 0.3 give a total of 1.0 second.
            float total = fta.delay + fta.duration + fta.fastDuration;
            for (float t = 0f; t < total; t += Time.deltaTime)
            {
                if (t < fta.delay)
                {
                    // During the delay the text grows from 0.2 to full size along scaleEase. If
                    // delay is 0, this branch never runs.
                    float s = iTween.easeValue(fta.scaleEase, 0.2f, 1f, t / fta.delay);
                    label.cachedTransform.localScale = new Vector3(s, s, 1f);
                }
                else
                {
                    label.cachedTransform.localScale = Vector3.one;
                    // The rise progress spans both duration and fastDuration and is clamped to
                    // 0..1, so the text keeps rising while it fades.
                    float rise = iTween.easeValue(fta.posEase, 0f, 1f, Mathf.Clamp01((t - fta.delay) / (fta.duration + fta.fastDuration)));
                    // The text moves by the negated Y of attachTextOffset. For example, an offset
                    // Y of -40 lifts the text 40 units at full progress.
                    label.cachedTransform.localPosition = fta.startPos + new Vector2(0f, -fta.attachTextOffset.y * rise);
                    if (colorBegin != default(Color))
                    {
                        // The colour blend runs from colorBegin to colorEnd over everything after
                        // the delay.
                        label.color = Color.Lerp(colorBegin, colorEnd, iTween.easeValue(fta.colorEase, 0f, 1f, (t - fta.delay) / (total - fta.delay)));
                    }
                    if (t > fta.delay + fta.duration)
                    {
                        // After delay plus duration, alpha falls from 1 toward 0 across
                        // fastDuration.
                        label.alpha = 1f - iTween.easeValue(fta.colorEase, 0f, 1f, (t - fta.delay - fta.duration) / fta.fastDuration);
                    }
                }
                yield return null;
            }
            // Alpha is set back to 1 before the text goes back to the pool, so a reused label
            // starts out visible.
            label.alpha = 1f;
            m_listFloatText.Remove(fta);
            removeFloatText(fta);
        }
    }
}
