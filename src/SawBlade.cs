/*
 * Runs a saw blade that throws ragdoll parts around and, when it moves, fits its track mesh
 * between its two movement points. Start mutes the sparks, waits for the end of the frame, then
 * runs Setup once and disables this component. Ragdoll bodies touching the blade restart a fading
 * spark burst and get up, sideways and tumbling impulses each physics step they stay inside. A
 * Player-layer hit spawns an explosion effect.
 */
using UnityEngine;
using System.Collections;

public class SawBlade : MonoBehaviour
{
    public Transform pathRootJoint;
    public Transform pathEndJoint;
    public SkinnedMeshRenderer pathSkinnedMeshRenderer;
    public ParticleSystem sparksPS;
    float offsetBack = 1f;

    PingPongMovement pingPongMovementScript;

    bool setupDone;

    IEnumerator Start()
    {
        var emission = sparksPS.emission;
        emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);

        pingPongMovementScript = GetComponent<PingPongMovement>();

        yield return new WaitForEndOfFrame();
        if (!setupDone)
        {
            Setup();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only non-kinematic bodies on the Ragdoll layer restart the spark fade.
        if(other.gameObject.layer == LayerMask.NameToLayer("Ragdoll") && other.attachedRigidbody && !other.attachedRigidbody.isKinematic)
        {
            StopAllCoroutines();
            StartCoroutine(EmissionRoutine());
        }

        if(other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            ExplotionFX explotionFx = ObjectCacher.instance.GetObject<ExplotionFX>("ExplotionFX");
            explotionFx.transform.position = transform.position;
            explotionFx.transform.rotation = transform.rotation;
            explotionFx.Explode();
        }
    }

    void OnTriggerStay(Collider other)
    {
        
        if (other.gameObject.layer == LayerMask.NameToLayer("Ragdoll") && other.attachedRigidbody && !other.attachedRigidbody.isKinematic)
        {
            // Random.Range on ints leaves out the max, so this side push is -1, 0 or +1.
            Vector3 sideForce = new Vector3(UnityEngine.Random.Range(-1,2), 0f, 0f);
            // Each stay step adds an impulse of 3.5 upward plus a sideways push of 0 or 1 either
            // way, so parts keep bouncing while in contact.
            float upMag = 3.5f;
            float sideMag = 1f;

            other.attachedRigidbody.AddForce(Vector3.up * upMag + sideForce * sideMag, ForceMode.Impulse);

            // A random torque of up to 400 per axis makes the parts tumble.
            float randMag = 400f;
            other.attachedRigidbody.AddTorque(new Vector3(UnityEngine.Random.Range(-randMag, randMag), UnityEngine.Random.Range(-randMag, randMag), UnityEngine.Random.Range(-randMag, randMag)), ForceMode.Impulse);
        }
    }

    private void Setup()
    {
        if (pingPongMovementScript != null)
        {
            // A disabled movement returns before setupDone is set, which leaves this component
            // enabled.
            if (!pingPongMovementScript.enabled)
                return;

            Vector3 aPoint = pingPongMovementScript.pointAWorld;
            // pointB is used as an offset from point A.
            Vector3 bPoint = pingPongMovementScript.pointAWorld + pingPongMovementScript.pointB;


            // The track root moves to the blade's parent, so it no longer follows the blade's own
            // transform.
            pathRootJoint.parent = transform.parent;
            pathRootJoint.position = aPoint + new Vector3(0f, 0f, offsetBack);


            Vector3 dir = bPoint - aPoint;
            // The angle to the blade's up is unsigned, so it is negated when B lies left of A or
            // at the same x; the 90 degree yaw then lays the track along the path.
            float xAngle = Vector3.Angle(dir, transform.up);
            if(aPoint.x >= bPoint.x)
            {
                xAngle *= -1;
            }

            pathRootJoint.rotation = Quaternion.Euler(xAngle, 90f, 0);

            pathEndJoint.position = new Vector3(bPoint.x, bPoint.y, pathRootJoint.position.z);

            // Track bounds are sized to the path: points 4 apart give a y extent of 2 centred at
            // 2, spanning 0 to 4 along the local y.
            float dist = Vector3.Distance(aPoint, bPoint);
            Bounds bounds = pathSkinnedMeshRenderer.localBounds;
            bounds.extents = new Vector3(bounds.extents.x, dist / 2f, bounds.extents.z);
            bounds.center = new Vector3(0f, bounds.extents.y, 0f);
            pathSkinnedMeshRenderer.localBounds = bounds;
        }

        setupDone = true;
        this.enabled = false;
    }

    IEnumerator EmissionRoutine()
    {
        float maxRate = 300f;
        float t = 0f;
        while (t <= 1f)
        {
            t += Time.deltaTime / 1f;

            // The spark rate falls linearly from 300 to 0 over about one second.
            float rate = Mathf.Lerp(maxRate, 0f, t);

            var emission = sparksPS.emission;
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(rate);
            yield return null;
        }
    }
}
