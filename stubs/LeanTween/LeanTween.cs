// Stand-in for LeanTween (LeanTween, LTDescr, LeanTweenType, LTBezierPath, and LeanTweenPath of its path editor):
// tweens run with the frame loop on a hidden "~LeanTween" object (DontDestroyOnLoad), with delay, a few eases (others
// linear), ignore-time-scale, and start/update/complete callbacks; cancel by id or by object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInSine, easeOutSine, easeInOutSine, easeInCirc, easeOutCirc, easeInOutCirc
}

public class LTDescr
{
    internal GameObject target;
    internal bool ignoreTimeScale, started, done;
    internal float time, passed, delay;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action init;                 // reads the start value when the delay is over
    internal Func<float, Vector3> apply;  // sets the target at an eased ratio; gives the current value
    internal Action onStart, onComplete;
    internal Action<float> onUpdateFloat;
    internal Action<Vector2> onUpdateVector2;
    internal bool valueTween;

    public int id { get; internal set; }

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Vector2> onUpdate) { onUpdateVector2 = onUpdate; return this; }

    // One frame; false once the tween is over.
    internal bool update()
    {
        if (done) return false;
        if (target == null && !valueTween) return false;
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!started)
        {
            delay -= dt;
            if (delay > 0) return true;
            dt = -delay;
            started = true;
            init?.Invoke();
            onStart?.Invoke();
            if (done) return false;
        }
        passed += dt;
        float ratio = time <= 0 ? 1 : Mathf.Clamp01(passed / time);
        float eased = LeanTween.easeRatio(ease, ratio);
        Vector3 value = apply(eased);
        onUpdateFloat?.Invoke(valueTween ? value.x : eased);
        onUpdateVector2?.Invoke(value);
        if (done) return false;
        if (ratio < 1) return true;
        done = true;
        onComplete?.Invoke();
        return false;
    }
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> sTweens = new List<LTDescr>();
    static LeanTween sRunner;
    static int sNextId;

    public virtual void Update()
    {
        foreach (LTDescr lTween in sTweens.ToArray())
            if (!lTween.update()) sTweens.Remove(lTween);
    }

    static LTDescr add(GameObject target, float time, Action init, Func<float, Vector3> apply)
    {
        if (sRunner == null)
        {
            GameObject lRunner = new GameObject("~LeanTween");
            DontDestroyOnLoad(lRunner);
            sRunner = lRunner.AddComponent<LeanTween>();
        }
        LTDescr lTween = new LTDescr { id = ++sNextId, target = target, time = time, init = init, apply = apply, valueTween = target == null };
        // The tween list has no size limit. LeanTween's pool is fixed in size by LeanTween.init
        // and reports an error when it is full.
        sTweens.Add(lTween);
        return lTween;
    }

    public static LTDescr value(float from, float to, float time) =>
        add(null, time, null, t => new Vector3(from + (to - from) * t, 0, 0));

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default;
        Transform lTrans = gameObject.transform;
        return add(gameObject, time, () => from = lTrans.position, t => lTrans.position = from + (to - from) * t);
    }

    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        Vector3 from = default;
        Transform lTrans = gameObject.transform;
        return add(gameObject, time, () => from = lTrans.position,
            t => to == null ? lTrans.position : lTrans.position = from + (to.position - from) * t);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default;
        Transform lTrans = gameObject.transform;
        return add(gameObject, time, () => from = lTrans.localPosition, t => lTrans.localPosition = from + (to - from) * t);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        float from = 0;
        Transform lTrans = gameObject.transform;
        return add(gameObject, time, () => from = lTrans.position.y, t =>
        {
            Vector3 p = lTrans.position;
            p.y = from + (to - from) * t;
            return lTrans.position = p;
        });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        float from = 0;
        Transform lTrans = gameObject.transform;
        return add(gameObject, time, () => from = lTrans.localPosition.y, t =>
        {
            Vector3 p = lTrans.localPosition;
            p.y = from + (to - from) * t;
            return lTrans.localPosition = p;
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default;
        Transform lTrans = gameObject.transform;
        return add(gameObject, time, () => from = lTrans.localScale, t => lTrans.localScale = from + (to - from) * t);
    }

    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
    {
        Vector2 from = default;
        return add(rectTrans.gameObject, time, () => from = rectTrans.sizeDelta, t => rectTrans.sizeDelta = from + (to - from) * t);
    }

    // The alpha of the UI graphics on rectTrans and below it.
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        float from = 1;
        Graphic[] lGraphics = rectTrans.GetComponentsInChildren<Graphic>();
        return add(rectTrans.gameObject, time, () => from = lGraphics.Length > 0 ? lGraphics[0].color.a : 1, t =>
        {
            float a = from + (to - from) * t;
            foreach (Graphic g in lGraphics)
            {
                Color c = g.color;
                c.a = a;
                g.color = c;
            }
            return new Vector3(a, 0, 0);
        });
    }

    public static void cancel(int uniqueId)
    {
        foreach (LTDescr lTween in sTweens.Where(t => t.id == uniqueId).ToArray()) stop(lTween);
    }

    public static void cancel(GameObject gameObject) => cancel(gameObject, false);

    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        foreach (LTDescr lTween in sTweens.Where(t => !t.valueTween && t.target == gameObject).ToArray())
        {
            stop(lTween);
            if (callOnComplete) lTween.onComplete?.Invoke();
        }
    }

    public static void cancel(GameObject gameObject, int uniqueId)
    {
        foreach (LTDescr lTween in sTweens.Where(t => t.id == uniqueId && !t.valueTween && t.target == gameObject).ToArray()) stop(lTween);
    }

    public static void cancel(RectTransform rectTransform) => cancel(rectTransform.gameObject);

    static void stop(LTDescr tween)
    {
        tween.done = true;
        sTweens.Remove(tween);
    }

    internal static float easeRatio(LeanTweenType ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2 - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
            case LeanTweenType.easeInSine: return 1 - MathF.Cos(t * MathF.PI / 2);
            case LeanTweenType.easeOutSine: return MathF.Sin(t * MathF.PI / 2);
            case LeanTweenType.easeInOutSine: return (1 - MathF.Cos(t * MathF.PI)) / 2;
            case LeanTweenType.easeInCirc: return 1 - MathF.Sqrt(1 - t * t);
            case LeanTweenType.easeOutCirc: return MathF.Sqrt(1 - (t - 1) * (t - 1));
            default: return t;
        }
    }
}

// Cubic bezier curves given in fours: start point, end control, start control, end point; point(ratio) walks them by length.
public class LTBezierPath
{
    readonly Vector3[] mPts;
    readonly float[] mLengths;

    public LTBezierPath(Vector3[] pts)
    {
        mPts = pts;
        mLengths = new float[pts.Length / 4];
        for (int i = 0; i < mLengths.Length; i++)
            for (int s = 1; s <= 20; s++) mLengths[i] += Vector3.Distance(curve(i, (s - 1) / 20f), curve(i, s / 20f));
    }

    Vector3 curve(int index, float t)
    {
        Vector3 a = mPts[index * 4], c1 = mPts[index * 4 + 2], c2 = mPts[index * 4 + 1], d = mPts[index * 4 + 3];
        float u = 1 - t;
        return a * (u * u * u) + c1 * (3 * u * u * t) + c2 * (3 * u * t * t) + d * (t * t * t);
    }

    public Vector3 point(float ratio)
    {
        float lTotal = mLengths.Sum(), lAt = Mathf.Clamp01(ratio) * lTotal;
        for (int i = 0; i < mLengths.Length; i++)
        {
            if (lAt <= mLengths[i] || i == mLengths.Length - 1) return curve(i, mLengths[i] > 0 ? Mathf.Clamp01(lAt / mLengths[i]) : 1);
            lAt -= mLengths[i];
        }
        return mPts.Length > 0 ? mPts[0] : Vector3.zero;
    }
}

// The path component of LeanTween's path editor: its node transforms, in the LTBezierPath order.
public class LeanTweenPath : MonoBehaviour
{
    public Transform[] pts = new Transform[0];

    public Vector3[] vec3 => pts.Select(p => p.position).ToArray();
    public Transform getLastNode() => pts[pts.Length - 1];
    public void reverse() => Array.Reverse(pts);
}
