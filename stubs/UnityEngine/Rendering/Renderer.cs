// Stand-in for Unity's Renderer and its kinds (engine code that cannot run here): materials, colours, widths and bounds kept, nothing drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;

        public bool enabled { get; set; } = true;

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return shared; }
            set { shared = value; }
        }

        // The first read gives this renderer its own copy, as Unity does; it is then kept.
        public Material material
        {
            get
            {
                if (shared != null && shared.owner != this)
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)", owner = this };
                }
                return shared;
            }
            set { shared = value; }
        }

        // World box of the mesh shown; a renderer without a mesh is a point at its position.
        public virtual Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                Mesh mesh = mf != null ? mf.sharedMesh : null;
                return mesh != null ? WorldBounds(mesh.bounds) : new Bounds(transform.position, Vector3.zero);
            }
        }

        internal Bounds WorldBounds(Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            var b = new Bounds(transform.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
            }
            return b;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds localBounds { get; set; }

        public override Bounds bounds
        {
            get { return WorldBounds(localBounds); }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, Vector3.forward };

        public float widthMultiplier { get; set; } = 1f;

        public Color startColor { get; set; } = Color.white;

        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Mathf.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            // An index outside positionCount throws IndexOutOfRangeException here, whereas Unity
            // logs an index-out-of-bounds error instead.
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;

        public float widthMultiplier { get; set; } = 1f;

        public Color startColor { get; set; } = Color.white;

        public Color endColor { get; set; } = Color.white;
    }
}
