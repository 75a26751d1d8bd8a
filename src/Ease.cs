using UnityEngine;

public static class Ease
{
    /// <summary>
    /// Goes from start to end over duration, overshooting and settling like a spring.
    /// </summary>
    public static float ElasticEaseOut(float time, float start, float end, float duration)
    {
        if (time <= 0f)
        {
            return start;
        }
        float t = time / duration;
        if (t >= 1f)
        {
            return end;
        }
        float period = duration * 0.3f;
        float change = end - start;
        return change * Mathf.Pow(2f, -10f * t) * Mathf.Sin((time - period / 4f) * (2f * Mathf.PI) / period) + end;
    }
}
