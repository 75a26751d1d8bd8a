// Stand-in for Unity's colliders and PhysicMaterial (engine code that cannot run here): every collider is one world axis-aligned box.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
        public float bounciness;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                        return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get { return WorldBox(); }
        }

        internal bool Live
        {
            get { return this && enabled && gameObject.activeInHierarchy; }
        }

        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalExtents { get; }

        // The bounds of the local box's corners carried by the transform's world matrix.
        internal virtual Bounds WorldBox()
        {
            // Corners are carried through the full matrix and then boxed again, so a rotated box
            // here fills the larger axis-aligned box around it. Unity keeps the box oriented, so
            // this stub blocks and is hit in places Unity would not be.
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 c = LocalCenter, e = LocalExtents;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
                min = i == 0 ? p : Vector3.Min(min, p);
                max = i == 0 ? p : Vector3.Max(max, p);
            }
            var b = new Bounds();
            b.SetMinMax(min, max);
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents { get { return size * 0.5f; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents { get { return Vector3.one * radius; } }

        internal override Bounds WorldBox()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override Vector3 LocalCenter { get { return center; } }

        internal override Vector3 LocalExtents
        {
            get
            {
                Vector3 e = Vector3.one * radius;
                e[direction] = Mathf.Max(height * 0.5f, radius);
                return e;
            }
        }
    }
}
