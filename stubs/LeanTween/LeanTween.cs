// Stand-in for LeanTween (third-party tween library, served by no registry): a small tween engine that the frame loop ticks once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    /// <summary>
    /// The list grows with no limit in this stub, unlike LeanTween, which keeps a fixed number of
    /// tween slots set at init and logs an error once they are all in use.
    /// </summary>
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    internal static void Tick()
    {
        if (tweens.Count == 0)
        {
            return;
        }
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (tween.ended)
            {
                continue;
            }
            try
            {
                tween.Step(tween.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            catch (Exception e)
            {
                tween.ended = true;
                Engine.LogException(e);
            }
        }
        tweens.RemoveAll(t => t.ended);
    }

    internal static void Reset()
    {
        tweens.Clear();
    }

    public static void cancel(GameObject gameObject)
    {
        if (ReferenceEquals(gameObject, null))
        {
            throw new NullReferenceException("LeanTween.cancel: no GameObject");
        }
        foreach (LTDescr tween in tweens)
        {
            if (ReferenceEquals(tween.target, gameObject))
            {
                tween.ended = true;
            }
        }
        tweens.RemoveAll(t => t.ended);
    }

    public static void cancel(RectTransform rectTransform)
    {
        cancel(rectTransform.gameObject);
    }

    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            return Add(gameObject, () => Vector3.right * sprite.color.a, v => sprite.color = WithAlpha(sprite.color, v.x), to, time);
        }
        return Add(gameObject, () =>
        {
            Renderer renderer = gameObject.GetComponentInChildren<Renderer>(true);
            return Vector3.right * (renderer != null ? renderer.material.color.a : 1f);
        }, v =>
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.material.color = WithAlpha(renderer.material.color, v.x);
            }
        }, to, time);
    }

    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        Graphic graphic = rectTransform.GetComponent<Graphic>();
        return Add(rectTransform.gameObject, () => Vector3.right * (graphic != null ? graphic.color.a : 1f), v =>
        {
            if (graphic != null)
            {
                graphic.color = WithAlpha(graphic.color, v.x);
            }
        }, to, time);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => t.localScale, v => t.localScale = v, to, time);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => Vector3.right * t.localScale.x, v => t.localScale = new Vector3(v.x, t.localScale.y, t.localScale.z), to, time);
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => Vector3.right * t.localScale.y, v => t.localScale = new Vector3(t.localScale.x, v.x, t.localScale.z), to, time);
    }

    public static LTDescr scaleZ(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => Vector3.right * t.localScale.z, v => t.localScale = new Vector3(t.localScale.x, t.localScale.y, v.x), to, time);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => t.position, v => t.position = v, to, time);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => Vector3.right * t.position.y, v => t.position = new Vector3(t.position.x, v.x, t.position.z), to, time);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => t.localPosition, v => t.localPosition = v, to, time);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => Vector3.right * t.localPosition.x, v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z), to, time);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => Vector3.right * t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z), to, time);
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => t.localEulerAngles, v => t.localEulerAngles = v, to, time).Angular();
    }

    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => Vector3.right * t.eulerAngles.y, v => t.eulerAngles = new Vector3(t.eulerAngles.x, v.x, t.eulerAngles.z), to, time).Angular();
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, () => Vector3.right * t.eulerAngles.z, v => t.eulerAngles = new Vector3(t.eulerAngles.x, t.eulerAngles.y, v.x), to, time).Angular();
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, null, v => callOnUpdate(v.x), to, time).From(from);
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, null, null, to, time).From(from);
    }

    public static LTDescr value(float from, float to, float time)
    {
        return Add(null, null, null, to, time).From(from);
    }

    static LTDescr Add(GameObject target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float time)
    {
        LTDescr tween = new LTDescr(target, get, set, to, time);
        tweens.Add(tween);
        return tween;
    }

    static LTDescr Add(GameObject target, Func<Vector3> get, Action<Vector3> set, float to, float time)
    {
        return Add(target, get, set, Vector3.right * to, time);
    }

    static Color WithAlpha(Color c, float a)
    {
        c.a = a;
        return c;
    }

    internal static float Ease(LeanTweenType type, float t, float overshoot)
    {
        const float tau = 2f * Mathf.PI;
        float back = 1.70158f * overshoot;
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(2f - 2f * t, 2f) / 2f;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(2f - 2f * t, 3f) / 2f;
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, 10f - 20f * t)) / 2f;
            case LeanTweenType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
            case LeanTweenType.easeInBack: return (back + 1f) * t * t * t - back * t * t;
            case LeanTweenType.easeOutBack: return 1f + (back + 1f) * Mathf.Pow(t - 1f, 3f) + back * Mathf.Pow(t - 1f, 2f);
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                return 1f + overshoot * Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * tau / 3f);
            case LeanTweenType.easeInOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                float wave = overshoot * Mathf.Sin((20f * t - 11.125f) * tau / 4.5f) / 2f;
                return t < 0.5f ? -Mathf.Pow(2f, 20f * t - 10f) * wave : 1f + Mathf.Pow(2f, 10f - 20f * t) * wave;
            default: return t;
        }
    }
}
