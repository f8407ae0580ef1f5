// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale): they run over frames, then end and call onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float mFactor;

    void Update()
    {
        // The tween plays once and linearly; NGUI's tweener also applies its delay, style and
        // animation curve.
        mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1f;
        OnUpdate(mFactor, mFactor >= 1f);
        if (mFactor < 1f) return;
        enabled = false;
        EventDelegate.Execute(onFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // Restarts the tween of type T on go (added if missing).
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.AddMissingComponent<T>();
        comp.duration = duration;
        comp.mFactor = 0f;
        // A duration of 0 ends on the next Update here; NGUI's Begin jumps to the end at once and
        // disables the tween.
        comp.enabled = true;
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    UIRect rect { get { return GetComponent<UIRect>(); } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (rect != null) rect.alpha = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        UIRect r = comp.rect;
        comp.from = r != null ? r.alpha : 1f;
        comp.to = alpha;
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = go.transform.localScale;
        comp.to = scale;
        return comp;
    }
}
