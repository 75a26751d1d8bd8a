// Stand-in for Unity's Gradient (engine colour ramp): real blend between colour keys and alpha keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Keeps the caller's arrays, not copies, and the public key fields hand out those same
        /// arrays, so editing an array after SetKeys changes what Evaluate returns. Unity copies
        /// the keys on SetKeys, and its colorKeys and alphaKeys properties return fresh copies.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = colorKeys == null ? 0 : colorKeys.Length;
            if (n > 0)
            {
                GradientColorKey[] keys = (GradientColorKey[])colorKeys.Clone();
                Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
                c = keys[n - 1].color;
                if (time <= keys[0].time)
                    c = keys[0].color;
                else
                    for (int i = 1; i < n; i++)
                        if (time <= keys[i].time)
                        {
                            float span = keys[i].time - keys[i - 1].time;
                            float t = span > 0f ? (time - keys[i - 1].time) / span : 1f;
                            c = Color.LerpUnclamped(keys[i - 1].color, keys[i].color, t);
                            break;
                        }
            }
            int m = alphaKeys == null ? 0 : alphaKeys.Length;
            c.a = 1f;
            if (m > 0)
            {
                GradientAlphaKey[] keys = (GradientAlphaKey[])alphaKeys.Clone();
                Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
                c.a = keys[m - 1].alpha;
                if (time <= keys[0].time)
                    c.a = keys[0].alpha;
                else
                    for (int i = 1; i < m; i++)
                        if (time <= keys[i].time)
                        {
                            float span = keys[i].time - keys[i - 1].time;
                            float t = span > 0f ? (time - keys[i - 1].time) / span : 1f;
                            c.a = Mathf.LerpUnclamped(keys[i - 1].alpha, keys[i].alpha, t);
                            break;
                        }
            }
            return c;
        }
    }
}
