// Stand-in for LeanTween's LTDescr and LeanTweenType (third-party tween library): one running tween and its chained settings.
using System;
using UnityEngine;

/// <summary>
/// This stub has only some of LeanTween's ease types, for one no easeInQuad, and numbers them from
/// linear at 0, while LeanTween's enum starts with notUsed, so the numeric values differ.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeInSine,
    easeOutSine,
    easeInExpo,
    easeOutExpo,
    easeInOutExpo,
    easeInCirc,
    easeInBack,
    easeOutBack,
    easeOutElastic,
    easeInOutElastic
}

public class LTDescr
{
    internal readonly GameObject target;
    internal bool ended;
    internal bool ignoreTimeScale;
    readonly bool hasTarget;
    readonly Func<Vector3> get;
    readonly Action<Vector3> set;
    readonly Vector3 end;
    readonly float time;
    Vector3 from;
    Vector3 to;
    bool angular;
    bool started;
    float delay;
    float passed;
    float overshoot = 1f;
    LeanTweenType ease = LeanTweenType.linear;
    Action<float> onUpdate;
    Action onComplete;
    Action<object> onCompleteWithParam;
    object onCompleteParam;

    internal LTDescr(GameObject target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float time)
    {
        this.target = target;
        hasTarget = !ReferenceEquals(target, null);
        this.get = get;
        this.set = set;
        end = to;
        this.to = to;
        this.time = time;
    }

    internal LTDescr From(float value)
    {
        from = Vector3.right * value;
        return this;
    }

    internal LTDescr Angular()
    {
        angular = true;
        return this;
    }

    internal void Step(float dt)
    {
        if (hasTarget && target == null)
        {
            ended = true;
            return;
        }
        if (!started)
        {
            delay -= dt;
            if (delay > 0f)
            {
                return;
            }
            started = true;
            passed = -delay;
            if (get != null)
            {
                from = get();
            }
            if (angular)
            {
                to = from + new Vector3(Mathf.DeltaAngle(from.x, end.x), Mathf.DeltaAngle(from.y, end.y), Mathf.DeltaAngle(from.z, end.z));
            }
        }
        else
        {
            passed += dt;
        }
        bool last = passed >= time - 0.0001f;
        Vector3 value = last ? end : from + (to - from) * LeanTween.Ease(ease, passed / time, overshoot);
        if (set != null)
        {
            set(value);
        }
        if (onUpdate != null)
        {
            onUpdate(value.x);
        }
        if (!last || ended)
        {
            return;
        }
        ended = true;
        if (onComplete != null)
        {
            onComplete();
        }
        if (onCompleteWithParam != null)
        {
            onCompleteWithParam(onCompleteParam);
        }
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOvershoot(float overshoot)
    {
        this.overshoot = overshoot;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        ignoreTimeScale = useUnScaledTime;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam)
    {
        onCompleteWithParam = onComplete;
        this.onCompleteParam = onCompleteParam;
        return this;
    }

    public LTDescr setEaseInBack()
    {
        return setEase(LeanTweenType.easeInBack);
    }

    public LTDescr setEaseInCirc()
    {
        return setEase(LeanTweenType.easeInCirc);
    }

    public LTDescr setEaseInCubic()
    {
        return setEase(LeanTweenType.easeInCubic);
    }

    public LTDescr setEaseInExpo()
    {
        return setEase(LeanTweenType.easeInExpo);
    }

    public LTDescr setEaseInOutCubic()
    {
        return setEase(LeanTweenType.easeInOutCubic);
    }

    public LTDescr setEaseInOutExpo()
    {
        return setEase(LeanTweenType.easeInOutExpo);
    }

    public LTDescr setEaseInOutQuad()
    {
        return setEase(LeanTweenType.easeInOutQuad);
    }

    public LTDescr setEaseInSine()
    {
        return setEase(LeanTweenType.easeInSine);
    }

    public LTDescr setEaseOutBack()
    {
        return setEase(LeanTweenType.easeOutBack);
    }

    public LTDescr setEaseOutCubic()
    {
        return setEase(LeanTweenType.easeOutCubic);
    }

    public LTDescr setEaseOutElastic()
    {
        return setEase(LeanTweenType.easeOutElastic);
    }

    public LTDescr setEaseOutExpo()
    {
        return setEase(LeanTweenType.easeOutExpo);
    }

    public LTDescr setEaseOutQuad()
    {
        return setEase(LeanTweenType.easeOutQuad);
    }

    public LTDescr setEaseOutSine()
    {
        return setEase(LeanTweenType.easeOutSine);
    }
}
