/*
 * Makes a mattress top sag under the athlete. Each frame, every top joint is lifted above the
 * mattress height by its distance to the nearest athlete joint, less a radius. That lift is capped
 * by a softness height jittered per joint, so joints near the body stay low and far ones rise to
 * the full surface. The front and back colliders are resized only when the softness or the scale
 * changes.
 */
using UnityEngine;

public class MattressVisuals : MonoBehaviour
{
    public float mattressSoftnessHeight = 0.25f;
    private float jaggedness = 0.05f;
    private float jointRadius = .4f;
    public BoxCollider frontBoxCollider;
    public BoxCollider backBoxCollider;
    public Transform[] joints;
    public Transform edgesJoint;
    private Transform athletTransform;
    private Transform[] athleteJoints;
    private float[] softnessHeightRandomization;
    float lastSoftnessHeightValue;
    Vector3 lastScaleValue;


    void Start()
    {
        athletTransform = FindObjectOfType<Athlete>().transform;
        athleteJoints = athletTransform.GetComponent<RagdollTransition>().animationJoints;
        if (athleteJoints == null || athleteJoints.Length == 0)
        {
            Debug.Log("<color=red>failed to find athleteJoints!</color>");
        }

        softnessHeightRandomization = new float[joints.Length];
        for (int i = 0; i < softnessHeightRandomization.Length; i++)
        {
            // Fixed per-joint offset of up to 0.05 either way, so the surface edge is uneven.
            softnessHeightRandomization[i] = UnityEngine.Random.Range(-jaggedness, jaggedness);
        }

        UpdateFrontBackColliders();
    }

    void Update()
    {
        if (joints != null && joints.Length > 0)
        {
            for (int i = 0; i < joints.Length; i++)
            {
                float minDistance = float.PositiveInfinity;
                for (int j = 0; j < athleteJoints.Length; j++)
                {
                    // The mattress joint is taken at height y = localScale.y and the athlete joint
                    // is projected to z = 0.
                    float distance = Vector3.Distance(new Vector3(joints[i].position.x,
                        transform.localScale.y, joints[i].position.z), new Vector3(athleteJoints[j].position.x, athleteJoints[j].position.y, 0));
                    if (distance < minDistance)
                        minDistance = distance;
                }

                // Example: a nearest joint 0.5 away gives 0.1 after the 0.4 radius, under the
                // roughly 0.25 cap, so the joint sits 0.1 above the mattress; at 1.0 away it hits
                // the cap.
                minDistance = Mathf.Clamp(minDistance - jointRadius, 0f, float.PositiveInfinity);

                float pullUp = Mathf.Clamp(minDistance, 0f, mattressSoftnessHeight + softnessHeightRandomization[i]);

                joints[i].position = new Vector3(joints[i].position.x, transform.localScale.y + pullUp, joints[i].position.z);
            }
        }

        if (edgesJoint != null)
        {
            edgesJoint.position = transform.position + transform.up * (transform.localScale.y + mattressSoftnessHeight);
        }

        if(mattressSoftnessHeight != lastSoftnessHeightValue || transform.localScale != lastScaleValue)
        {
            UpdateFrontBackColliders();
        }
    }

    private void UpdateFrontBackColliders()
    {
        // Height is one unit plus two thirds of the softness in local scale; softness 0.25 at
        // scale 0.5 gives about 1.33, and the box is centred so it grows upward.
        frontBoxCollider.size = new Vector3(frontBoxCollider.size.x, 1f + (mattressSoftnessHeight / 1.5f)/transform.localScale.y, frontBoxCollider.size.z);
        frontBoxCollider.center = new Vector3(frontBoxCollider.center.x, frontBoxCollider.size.y / 2f, frontBoxCollider.center.z);
        backBoxCollider.size = new Vector3(backBoxCollider.size.x, 1f + (mattressSoftnessHeight / 1.5f) / transform.localScale.y, backBoxCollider.size.z);
        backBoxCollider.center = new Vector3(backBoxCollider.center.x, backBoxCollider.size.y / 2f, backBoxCollider.center.z);
        // Caching these lets Update skip resizing until either value changes.
        lastSoftnessHeightValue = mattressSoftnessHeight;
        lastScaleValue = transform.localScale;
    }
}
