// Stand-in for iTween: MoveTo, ScaleTo, RotateTo and ShakePosition tween a transform over frames, then call oncomplete and end.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Holds only some of iTween's ease types; a string easetype that is not listed here makes
    /// Enum.Parse in Launch throw.
    /// </summary>
    public enum EaseType { linear, spring, easeInSine, easeInOutSine, easeInOutSineBack, easeInOutCubic, easeOutQuart, easeInOutQuint, easeOutExpo, easeInBounce, easeOutBack, easeOutElastic }

    public delegate float EasingFunction(float start, float end, float value);

    public enum ValueMethod { }

    string mType;
    Hashtable mArgs;
    bool mLocal, mStarted;
    float mTime = 1f, mElapsed;
    EaseType mEase = EaseType.easeOutExpo;
    Vector3 mFrom, mTo;

    public static Hashtable Hash(params object[] args)
    {
        // An odd count of arguments silently drops the last one, where iTween logs an error and
        // returns null.
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, "shake", args); }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        Launch(target, "rotate", Hash("rotation", rotation, "time", time));
    }

    // A new tween replaces a running one of the same kind on the target.
    static void Launch(GameObject target, string type, Hashtable args)
    {
        foreach (iTween old in target.GetComponents<iTween>())
            if (old.mType == type) Destroy(old);
        iTween tween = target.AddComponent<iTween>();
        tween.mType = type;
        tween.mArgs = args;
        // Only time, islocal and easetype are read here, with the target keys in Begin and the
        // oncomplete keys in Update; iTween's delay, speed, looptype, onstart, onupdate and
        // per-axis x, y, z keys have no effect in this stub.
        if (args.Contains("time")) tween.mTime = Convert.ToSingle(args["time"]);
        if (args.Contains("islocal")) tween.mLocal = (bool)args["islocal"];
        if (args.Contains("easetype"))
            tween.mEase = args["easetype"] is string name ? (EaseType)Enum.Parse(typeof(EaseType), name) : (EaseType)args["easetype"];
    }

    // Position or rotation in the tween's space (local or world), scale always local.
    Vector3 current
    {
        get
        {
            Transform t = transform;
            switch (mType)
            {
                case "scale": return t.localScale;
                case "rotate": return mLocal ? t.localEulerAngles : t.eulerAngles;
                default: return mLocal ? t.localPosition : t.position;
            }
        }
        set
        {
            Transform t = transform;
            switch (mType)
            {
                case "scale": t.localScale = value; break;
                case "rotate": if (mLocal) t.localEulerAngles = value; else t.eulerAngles = value; break;
                default: if (mLocal) t.localPosition = value; else t.position = value; break;
            }
        }
    }

    void Begin()
    {
        mStarted = true;
        mFrom = current;
        switch (mType)
        {
            case "move": mTo = mArgs["position"] is Transform pt ? (mLocal ? pt.localPosition : pt.position) : (Vector3)mArgs["position"]; break;
            case "scale": mTo = mArgs["scale"] is Transform st ? st.localScale : (Vector3)mArgs["scale"]; break;
            case "rotate":
                // the nearer way round on each axis
                Vector3 r = (Vector3)mArgs["rotation"];
                mTo = new Vector3(mFrom.x + DeltaAngle(mFrom.x, r.x), mFrom.y + DeltaAngle(mFrom.y, r.y), mFrom.z + DeltaAngle(mFrom.z, r.z));
                break;
            default: mTo = (Vector3)mArgs["amount"]; break;
        }
    }

    static float DeltaAngle(float from, float to)
    {
        return ((to - from) % 360f + 540f) % 360f - 180f;
    }

    void Update()
    {
        if (!mStarted) Begin();
        mElapsed += Time.deltaTime;
        float p = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
        if (mType == "shake")
        {
            // shakes around the start, less as it ends, and comes back to it
            Vector3 a = mTo * (1f - p);
            current = p < 1f ? mFrom + new Vector3(UnityEngine.Random.Range(-a.x, a.x), UnityEngine.Random.Range(-a.y, a.y), UnityEngine.Random.Range(-a.z, a.z)) : mFrom;
        }
        else
            current = new Vector3(easeValue(mEase, mFrom.x, mTo.x, p), easeValue(mEase, mFrom.y, mTo.y, p), easeValue(mEase, mFrom.z, mTo.z, p));
        if (p < 1f) return;
        Destroy(this);
        if (mArgs["oncomplete"] is string method)
        {
            GameObject target = mArgs["oncompletetarget"] as GameObject ?? gameObject;
            target.SendMessage(method, mArgs["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
    }

    public static float easeValue(EaseType type, float start, float end, float value)
    {
        return start + (end - start) * Ease(type, Mathf.Clamp01(value));
    }

    // Eased progress for progress t in 0..1 (0 at 0, 1 at 1).
    static float Ease(EaseType type, float t)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case EaseType.spring: return (MathF.Sin(t * MathF.PI * (0.2f + 2.5f * t * t * t)) * MathF.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            case EaseType.easeInSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
            case EaseType.easeInOutSine: return (1f - MathF.Cos(t * MathF.PI)) / 2f;
            case EaseType.easeInOutSineBack:
                // in-out with a little overshoot at both ends
                const float k = s * 1.525f;
                float u = t * 2f;
                if (u < 1f) return u * u * ((k + 1f) * u - k) / 2f;
                u -= 2f;
                return (u * u * ((k + 1f) * u + k) + 2f) / 2f;
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + MathF.Pow(2f * t - 2f, 3f) / 2f;
            case EaseType.easeOutQuart: return 1f - MathF.Pow(1f - t, 4f);
            case EaseType.easeInOutQuint: return t < 0.5f ? 16f * MathF.Pow(t, 5f) : 1f + MathF.Pow(2f * t - 2f, 5f) / 2f;
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
            case EaseType.easeInBounce: return 1f - OutBounce(1f - t);
            case EaseType.easeOutBack: return (t - 1f) * (t - 1f) * ((s + 1f) * (t - 1f) + s) + 1f;
            case EaseType.easeOutElastic: return t <= 0f || t >= 1f ? t : MathF.Pow(2f, -10f * t) * MathF.Sin((t - 0.075f) * 2f * MathF.PI / 0.3f) + 1f;
            default: return t;
        }
    }

    static float OutBounce(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
