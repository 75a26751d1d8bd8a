// Stand-in for Unity's Rigidbody (engine code that cannot run here): plain integration in Physics.Simulate, no real solver.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public float maxAngularVelocity = 7f;
        public RigidbodyConstraints constraints;
        Vector3 linear, angular, localCenterOfMass;
        bool kinematic, centerOfMassSet;
        internal bool sleeping;
        // Pending changes until the next step: accelerations (per second) and velocity changes.
        Vector3 accel, deltaV, angAccel, angDeltaV;

        public Vector3 velocity
        {
            get { return linear; }
            set { linear = value; sleeping = false; }
        }

        public Vector3 angularVelocity
        {
            get { return angular; }
            set { angular = value; sleeping = false; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public bool isKinematic
        {
            get { return kinematic; }
            set { kinematic = value; sleeping = false; }
        }

        public Vector3 centerOfMass
        {
            get
            {
                if (centerOfMassSet)
                    return localCenterOfMass;
                // With no centerOfMass set, this stub takes the centre of the box around the
                // body's colliders, not the volume-weighted centre that Unity derives from the
                // collider shapes.
                Bounds? b = ShapeBounds();
                return b.HasValue ? transform.InverseTransformPoint(b.Value.center) : Vector3.zero;
            }
            set
            {
                localCenterOfMass = value;
                centerOfMassSet = true;
            }
        }

        public Vector3 worldCenterOfMass
        {
            get { return transform.TransformPoint(centerOfMass); }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (kinematic)
                return;
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: accel += force / mass; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: deltaV += force / mass; break;
                default: deltaV += force; break;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (kinematic)
                return;
            sleeping = false;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse)
            {
                Vector3 i = Inertia();
                torque = new Vector3(torque.x / i.x, torque.y / i.y, torque.z / i.z);
            }
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
                angAccel += torque;
            else
                angDeltaV += torque;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        // Pushes away from the explosion, fading linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = worldCenterOfMass - (explosionPosition - Vector3.up * upwardsModifier);
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius)
                return;
            float f = explosionRadius > 0f ? explosionForce * (1f - dist / explosionRadius) : explosionForce;
            AddForce(dist > 0f ? d / dist * f : Vector3.up * f, mode);
        }

        public void Sleep()
        {
            sleeping = true;
            linear = angular = Vector3.zero;
        }

        // The box around this body's own live colliders (not those under another Rigidbody).
        internal Bounds? ShapeBounds()
        {
            Bounds? result = null;
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (!c.Live || c.attachedRigidbody != this)
                    continue;
                Bounds b = c.WorldBox();
                if (result.HasValue)
                    b.Encapsulate(result.Value);
                result = b;
            }
            return result;
        }

        // Diagonal inertia of a solid box of the body's mass filling its colliders' bounds.
        Vector3 Inertia()
        {
            // The inertia comes from the world-aligned box around the colliders, and AddTorque
            // divides by it along world axes. It therefore changes as the body turns, unlike
            // Unity's inertia tensor, which stays fixed in the body.
            Bounds? b = ShapeBounds();
            Vector3 s = b.HasValue ? b.Value.size : Vector3.one;
            float k = mass / 12f, least = mass * 0.01f;
            return new Vector3(Mathf.Max(k * (s.y * s.y + s.z * s.z), least), Mathf.Max(k * (s.x * s.x + s.z * s.z), least), Mathf.Max(k * (s.x * s.x + s.y * s.y), least));
        }

        internal Vector3 Freeze(Vector3 v, RigidbodyConstraints firstAxis)
        {
            int c = (int)constraints;
            for (int i = 0; i < 3; i++)
                if ((c & ((int)firstAxis << i)) != 0)
                    v[i] = 0f;
            return v;
        }

        internal void ClearForces()
        {
            accel = deltaV = angAccel = angDeltaV = Vector3.zero;
        }

        // One step: pending forces, gravity, drag, constraints, then the move and the turn about the centre of mass.
        internal void Integrate(float dt)
        {
            Vector3 v = linear + deltaV + accel * dt;
            if (useGravity)
                v += Physics.gravity * dt;
            v *= Mathf.Max(0f, 1f - dt * drag);
            Vector3 w = (angular + angDeltaV + angAccel * dt) * Mathf.Max(0f, 1f - dt * angularDrag);
            if (w.magnitude > maxAngularVelocity)
                w = w.normalized * maxAngularVelocity;
            ClearForces();
            linear = v = Freeze(v, RigidbodyConstraints.FreezePositionX);
            angular = w = Freeze(w, RigidbodyConstraints.FreezeRotationX);
            Vector3 com = worldCenterOfMass + v * dt;
            Vector3 pos = transform.position + v * dt;
            Quaternion rot = transform.rotation;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
            {
                Quaternion q = Quaternion.AngleAxis(angle, w);
                pos = com + q * (pos - com);
                rot = q * rot;
            }
            transform.SetPositionAndRotation(pos, rot);
        }
    }
}
