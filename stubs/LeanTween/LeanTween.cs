// Stand-in for LeanTween (not the real library): the few tweens this project's callers use, advanced once a frame by Engine.Step.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This stub knows only these two ease types, while LeanTween itself offers many more, such as
/// linear and easeOutQuad.
/// </summary>
public enum LeanTweenType { notUsed, easeInOutBack }

public class LTDescr
{
    internal GameObject go;
    internal float time, delay, passed;
    internal bool dead;
    internal LeanTweenType ease;
    internal Func<Action<float>> begin;
    internal Action<float> apply;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
    public LTDescr setDelay(float d) { delay = d; return this; }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject go, float time, Func<Action<float>> begin)
    {
        var d = new LTDescr { go = go, time = time, begin = begin };
        tweens.Add(d);
        return d;
    }

    public static LTDescr moveY(GameObject go, float to, float time) => Add(go, time, () =>
    {
        Transform t = go.transform;
        float from = t.position.y;
        return r => { Vector3 p = t.position; p.y = from + (to - from) * r; t.position = p; };
    });

    public static LTDescr scale(GameObject go, Vector3 to, float time) => Add(go, time, () =>
    {
        Transform t = go.transform;
        Vector3 from = t.localScale;
        return r => t.localScale = from + (to - from) * r;
    });

    public static LTDescr alphaCanvas(CanvasGroup group, float to, float time) => Add(group.gameObject, time, () =>
    {
        float from = group.alpha;
        return r => group.alpha = from + (to - from) * r;
    });

    public static LTDescr delayedCall(GameObject go, float delay, Action callback) =>
        Add(go, delay, () => null).setOnComplete(callback);

    public static void cancel(GameObject go)
    {
        foreach (LTDescr d in tweens)
            if (ReferenceEquals(d.go, go)) d.dead = true;
        tweens.RemoveAll(d => d.dead);
    }

    /// <summary>
    /// Engine.Step calls this once a frame, after LateUpdate and coroutines. LeanTween itself
    /// advances its tweens from the Update of its own component.
    /// </summary>
    internal static void Advance(float dt)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.dead) continue;
            if (d.go == null) { d.dead = true; continue; }
            d.passed += dt;
            if (d.passed < d.delay) continue;
            if (d.begin != null) { d.apply = d.begin(); d.begin = null; }
            float r = d.time > 0 ? Mathf.Clamp01((d.passed - d.delay) / d.time) : 1;
            d.apply?.Invoke(d.ease == LeanTweenType.easeInOutBack ? EaseInOutBack(r) : r);
            if (r < 1) continue;
            d.dead = true;
            d.onComplete?.Invoke();
        }
        tweens.RemoveAll(d => d.dead);
    }

    static float EaseInOutBack(float t)
    {
        const float s = 1.70158f * 1.525f;
        t *= 2;
        if (t < 1) return 0.5f * (t * t * ((s + 1) * t - s));
        t -= 2;
        return 0.5f * (t * t * ((s + 1) * t + s) + 2);
    }
}
