// Stand-in for Unity's joints (engine code that cannot run here): a SpringJoint pulls with its spring, the others only keep their settings.
namespace UnityEngine
{
    public enum ConfigurableJointMotion { Locked, Limited, Free }
    public enum JointProjectionMode { None, PositionAndRotation, PositionOnly }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
        /// <summary>
        /// No joint ever breaks in this stub, whereas Unity removes a joint once a force or torque
        /// above these limits acts on it.
        /// </summary>
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;
        public bool enableCollision;

        internal virtual void Step(Rigidbody body)
        {
        }
    }

    public class SpringJoint : Joint
    {
        public float spring = 10f;
        public float damper = 0.2f;
        public float minDistance;
        public float maxDistance;
        bool configured;
        Rigidbody configuredFor;

        // Pulls the two anchors together, at the anchors, when their distance leaves [minDistance, maxDistance].
        internal override void Step(Rigidbody body)
        {
            Vector3 a = transform.TransformPoint(anchor);
            if (autoConfigureConnectedAnchor && (!configured || configuredFor != connectedBody))
            {
                connectedAnchor = connectedBody != null ? connectedBody.transform.InverseTransformPoint(a) : a;
                configured = true;
                configuredFor = connectedBody;
            }
            Vector3 b = connectedBody != null ? connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;
            Vector3 d = b - a;
            float dist = d.magnitude;
            float stretch = dist > maxDistance ? dist - maxDistance : dist < minDistance ? dist - minDistance : 0f;
            if (stretch == 0f || dist < 1e-6f)
                return;
            Vector3 n = d / dist;
            Vector3 va = body != null ? body.velocity : Vector3.zero;
            Vector3 vb = connectedBody != null ? connectedBody.velocity : Vector3.zero;
            Vector3 force = n * (spring * stretch + damper * Vector3.Dot(vb - va, n));
            if (body != null)
                body.AddForceAtPosition(force, a);
            if (connectedBody != null)
                connectedBody.AddForceAtPosition(-force, b);
        }
    }

    public class CharacterJoint : Joint
    {
        public bool enableProjection;
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion = ConfigurableJointMotion.Free;
        public JointProjectionMode projectionMode;
    }
}
