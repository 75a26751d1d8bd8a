// Stand-in for Unity's Texture, Texture2D, RenderTexture and Sprite (engine code that cannot run here): sizes and Texture2D pixels kept, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        internal int w = 1, h = 1;

        public int width
        {
            get { return w; }
        }

        public int height
        {
            get { return h; }
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] pixels = new Color[1];

        Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width;
            h = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        /// <summary>
        /// Coordinates outside the texture are clamped to the nearest edge here, whereas Unity
        /// clamps or repeats them by the texture's wrap mode, which this stub does not have.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
        }

        // Uploads to the graphics card in Unity; the pixels are already what GetPixel reads.
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();

        RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            w = width;
            h = height;
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            RenderTexture rt = pool.Find(t => t && t.w == width && t.h == height);
            if (rt == null)
                return new RenderTexture(width, height, 0);
            pool.Remove(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !pool.Contains(temp))
                pool.Add(temp);
        }
    }

    public sealed class Sprite : Object
    {
    }
}
