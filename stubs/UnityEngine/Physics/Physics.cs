// Stand-in for Unity's Physics queries and step (engine code that cannot run here): rays and sphere casts against collider
// boxes, bodies stopped against solid boxes by the least push, collision and trigger messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin, m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }

        public Vector3 direction
        {
            get { return m_Direction; }
            set { m_Direction = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return m_Origin + m_Direction * distance;
        }
    }

    public struct RaycastHit
    {
        Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
        }

        public Vector3 point { get; private set; }
        public Vector3 normal { get; private set; }
        public Collider thisCollider { get; private set; }
        public Collider otherCollider { get; private set; }
    }

    public class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity, Vector3 impulse, ContactPoint[] contacts)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
            this.relativeVelocity = relativeVelocity;
            this.impulse = impulse;
            this.contacts = contacts;
        }

        public Collider collider { get; private set; }
        public Rigidbody rigidbody { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
        public Vector3 impulse { get; private set; }
        public ContactPoint[] contacts { get; private set; }
        public int contactCount { get { return contacts.Length; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
        public GameObject gameObject { get { return transform.gameObject; } }

        public ContactPoint GetContact(int index)
        {
            return contacts[index];
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;
        const float Far = float.PositiveInfinity;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static readonly int[] layerCollides = Enumerable.Repeat(-1, 32).ToArray();
        static List<Touch> touching = new List<Touch>();
        static List<Touch> overlapping = new List<Touch>();

        class Shape
        {
            public Collider c;
            public Rigidbody body;
            public Bounds box;
        }

        // A touching collider pair; point, normal (towards a), relative velocity (b's minus a's) and impulse are a's view.
        class Touch
        {
            public long key;
            public Collider a, b;
            public Vector3 point, normal, relVel, impulse;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            Set(layer1, layer2, ignore);
            Set(layer2, layer1, ignore);
        }

        static void Set(int a, int b, bool ignore)
        {
            layerCollides[a] = ignore ? layerCollides[a] & ~(1 << b) : layerCollides[a] | (1 << b);
        }

        static bool Collide(Collider a, Collider b)
        {
            return (layerCollides[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Far, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, false).Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Far, int layerMask = DefaultRaycastLayers)
        {
            return First(Cast(origin, direction, 0f, maxDistance, layerMask, false), out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Far, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Far, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, false).ToArray();
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Far, int layerMask = DefaultRaycastLayers)
        {
            return First(Cast(origin, direction, radius, maxDistance, layerMask, false), out hitInfo);
        }

        // Colliders the sphere already overlaps come first, at distance 0 with a zero point, as Unity reports them.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Far, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, radius, maxDistance, layerMask, true).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Engine.All<Collider>().Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && c.WorldBox().SqrDistance(position) <= radius * radius).ToArray();
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        // Hits sorted by distance; a sphere is swept as a ray against the boxes grown by its radius.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool overlaps)
        {
            var hits = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len < 1e-6f)
                return hits;
            Vector3 dir = direction / len;
            foreach (Collider c in Engine.All<Collider>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Bounds box = c.WorldBox();
                if (radius > 0f && box.SqrDistance(origin) <= radius * radius)
                {
                    if (overlaps)
                        hits.Add(new RaycastHit(c, Vector3.zero, -dir, 0f));
                    continue;
                }
                // Growing the box squares off its edges and corners. A sphere that only passes
                // near a corner therefore hits here, where Unity's rounded sweep would miss it.
                box = new Bounds(box.center, box.size + Vector3.one * (2f * radius));
                if (RayBox(origin, dir, box, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit(c, origin + dir * t - n * radius, n, t));
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        // Slab test; a ray starting inside the box or on its surface does not hit it.
        static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 n)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            Vector3 min = b.min, max = b.max;
            t = 0f;
            n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                        return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float s = t1;
                    t1 = t2;
                    t2 = s;
                }
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                }
                far = Mathf.Min(far, t2);
                if (near > far)
                    return false;
            }
            if (axis < 0 || near <= 0f)
                return false;
            t = near;
            n[axis] = -Mathf.Sign(d[axis]);
            return true;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        static long Key(Object a, Object b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        static List<Shape> Shapes()
        {
            return Engine.All<Collider>().Where(c => c.Live).Select(c => new Shape { c = c, body = c.attachedRigidbody, box = c.WorldBox() }).ToList();
        }

        // One fixed step: springs, then every awake dynamic body moves and is stopped by solid colliders; then messages.
        internal static void Simulate(float dt)
        {
            List<Shape> shapes = Shapes();
            var jointed = new HashSet<long>();
            foreach (Joint j in Engine.All<Joint>())
            {
                if (!j.gameObject.activeInHierarchy)
                    continue;
                Rigidbody body = j.GetComponent<Rigidbody>();
                if (!j.enableCollision && body != null && j.connectedBody != null)
                    jointed.Add(Key(body, j.connectedBody));
                j.Step(body);
            }
            var touches = new List<Touch>();
            foreach (Rigidbody rb in Engine.All<Rigidbody>())
            {
                // Nothing in this stub puts a resting body to sleep; only Rigidbody.Sleep sets
                // sleeping. Unity sends a body to sleep once it slows below its sleep threshold.
                if (!rb.gameObject.activeInHierarchy || rb.isKinematic || rb.sleeping)
                {
                    rb.ClearForces();
                    continue;
                }
                rb.Integrate(dt);
                Resolve(rb, shapes, jointed, touches);
            }
            touching = Report(touching, touches, "OnCollision");
            var overlaps = new List<Touch>();
            shapes = Shapes();
            for (int i = 0; i < shapes.Count; i++)
                for (int k = i + 1; k < shapes.Count; k++)
                {
                    Shape a = shapes[i], b = shapes[k];
                    if ((a.c.isTrigger || b.c.isTrigger) && (a.body != null || b.body != null) && a.body != b.body && Collide(a.c, b.c) && Overlap(a.box, b.box))
                        overlaps.Add(new Touch { key = Key(a.c, b.c), a = a.c, b = b.c });
                }
            overlapping = Report(overlapping, overlaps, "OnTrigger");
        }

        // Pushes each solid collider of the body out of the other solid colliders along the axis of least overlap, then
        // takes the approaching speed off (bouncing by the average bounciness) and applies the average friction.
        static void Resolve(Rigidbody rb, List<Shape> shapes, HashSet<long> jointed, List<Touch> touches)
        {
            List<Shape> own = shapes.Where(s => s.body == rb && !s.c.isTrigger).ToList();
            foreach (Shape s in own)
                s.box = s.c.WorldBox();
            foreach (Shape s in own)
                foreach (Shape o in shapes)
                {
                    if (o.body == rb || o.c.isTrigger || !Collide(s.c, o.c) || (o.body != null && jointed.Contains(Key(rb, o.body))))
                        continue;
                    Vector3 push = Vector3.zero;
                    float best = float.PositiveInfinity;
                    Vector3 smin = s.box.min, smax = s.box.max, omin = o.box.min, omax = o.box.max;
                    for (int i = 0; i < 3 && best > 0f; i++)
                    {
                        float up = omax[i] - smin[i], down = smax[i] - omin[i];
                        if (up <= 0f || down <= 0f)
                            best = 0f;
                        else if (Mathf.Min(up, down) < best)
                        {
                            best = Mathf.Min(up, down);
                            push = Vector3.zero;
                            push[i] = up < down ? up : -down;
                        }
                    }
                    push = rb.Freeze(push, RigidbodyConstraints.FreezePositionX);
                    if (best <= 0f || push == Vector3.zero)
                        continue;
                    // Each pair reports one contact, at the middle of the two boxes' overlap,
                    // where Unity can report several points lying on the true surfaces.
                    Vector3 point = (Vector3.Max(smin, omin) + Vector3.Min(smax, omax)) * 0.5f;
                    // Only this body is moved and has its velocity changed. The other body gets no
                    // push or impulse, only a wake-up, where Unity's solver shares the response
                    // between both bodies.
                    rb.transform.position += push;
                    foreach (Shape m in own)
                        m.box.center += push;
                    Vector3 n = push.normalized;
                    Vector3 other = o.body != null ? o.body.velocity : Vector3.zero;
                    Vector3 rel = rb.velocity - other;
                    float vn = Vector3.Dot(rel, n);
                    Vector3 impulse = Vector3.zero;
                    if (vn < 0f)
                    {
                        float e = -vn > 2f ? (Bounce(s.c) + Bounce(o.c)) * 0.5f : 0f;
                        float staticFriction = (Friction(s.c, true) + Friction(o.c, true)) * 0.5f;
                        float dynamicFriction = (Friction(s.c, false) + Friction(o.c, false)) * 0.5f;
                        Vector3 tangent = rel - n * vn;
                        float tm = tangent.magnitude;
                        Vector3 dv = -n * (vn * (1f + e));
                        dv -= tm <= -vn * staticFriction ? tangent : tangent / tm * (-vn * dynamicFriction);
                        rb.velocity = rb.Freeze(rb.velocity + dv, RigidbodyConstraints.FreezePositionX);
                        impulse = n * (-vn * (1f + e) * rb.mass);
                        if (o.body != null)
                            o.body.sleeping = false;
                    }
                    long key = Key(s.c, o.c);
                    if (!touches.Any(t => t.key == key))
                        touches.Add(new Touch { key = key, a = s.c, b = o.c, point = point, normal = n, relVel = -rel, impulse = impulse });
                }
        }

        static float Bounce(Collider c)
        {
            return c.material != null ? c.material.bounciness : 0f;
        }

        static float Friction(Collider c, bool atRest)
        {
            return c.material == null ? 0.6f : atRest ? c.material.staticFriction : c.material.dynamicFriction;
        }

        // Enter for new pairs, Stay for kept ones, Exit for pairs that parted while both colliders still take part.
        static List<Touch> Report(List<Touch> before, List<Touch> now, string prefix)
        {
            var was = new HashSet<long>(before.Select(t => t.key));
            var still = new HashSet<long>(now.Select(t => t.key));
            foreach (Touch t in now)
                Send(t, prefix + (was.Contains(t.key) ? "Stay" : "Enter"), false);
            foreach (Touch t in before)
                if (!still.Contains(t.key) && t.a.Live && t.b.Live)
                    Send(t, prefix + "Exit", true);
            return now;
        }

        static void Send(Touch t, string message, bool exit)
        {
            bool trigger = message.StartsWith("OnTrigger");
            object forA = trigger ? (object)t.b : new Collision(t.b, t.relVel, t.impulse, exit ? new ContactPoint[0] : new[] { new ContactPoint(t.point, t.normal, t.a, t.b) });
            object forB = trigger ? (object)t.a : new Collision(t.a, -t.relVel, -t.impulse, exit ? new ContactPoint[0] : new[] { new ContactPoint(t.point, -t.normal, t.b, t.a) });
            Deliver(t.a, message, forA);
            Deliver(t.b, message, forB);
        }

        // To the collider's object, and to its body's object when that is another one.
        static void Deliver(Collider c, string message, object arg)
        {
            if (!c || !c.gameObject.activeInHierarchy)
                return;
            Rigidbody rb = c.attachedRigidbody;
            Engine.SendMessageToAll(c.gameObject, message, arg);
            if (rb != null && rb.gameObject != c.gameObject && rb.gameObject.activeInHierarchy)
                Engine.SendMessageToAll(rb.gameObject, message, arg);
        }
    }
}
