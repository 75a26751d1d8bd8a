using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the arms towards the nearest hanging bar while airborne and blends the ragdoll arm bones
/// onto IK targets.
/// </summary>
public class AthleteIK : MonoBehaviour
{
    public Athlete athlete;
    public RagdollTransition ragdollTransitionScript;

    [HideInInspector]
    public List<Transform> barsList;
    bool sceneHasBars;
    Transform closestBar;
    Vector3 closestBarPosition = new Vector3(-50, -50, 0); //Placed at a distance to not effect the closest bar logic, when all bars are deactivated.
    Vector3 closestBarLerpedPosition;
    float currentDistanceToBar;

    Transform athleteTransform;
    public Rigidbody pelvisRigidbody;
    public Transform athletSpineJoint;
    Rigidbody spineRigidbody;
    Collider spineCollider;
    CharacterJoint spineCharacterJoint;
    public Transform elbowTargetsGroup;
    public Transform lArmIK;
    public Transform rArmIK;

    public Transform lHandIkTarget;
    public Transform rHandIkTarget;

    [Header("Limbs")]
    public Transform[] armIkTransforms;
    public Transform[] armRagdollTransforms;
    Rigidbody[] armRagdollRigidbodys;
    Collider[] armRagdollColliders;
    Quaternion[] armPreIkRotations;

    bool useIK;
    bool firstIkFrameDone;
    float ikWeight;

    float goToIkAtDistance = 3f;
    float grabWidth = 0.5f;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // elbowTargetsGroup must be reparented before this object is detached below, or it would
        // leave with it.
        athleteTransform = transform.root; //The likely athlete

        //Make sure the hand ik sits under the likely athlete transform
        elbowTargetsGroup.parent = athleteTransform;

        //Get relevant joints
        spineCharacterJoint = athletSpineJoint.GetComponent<CharacterJoint>();
        spineRigidbody = athletSpineJoint.GetComponent<Rigidbody>();
        spineCollider = athletSpineJoint.GetComponent<Collider>();

        //Get rotations for the draggable limbs
        armPreIkRotations = new Quaternion[armRagdollTransforms.Length];
        for (int i = 0; i < armPreIkRotations.Length; i++)
        {
            armPreIkRotations[i] = armRagdollTransforms[i].rotation;
        }

        //Create arrays used in code for better performance
        SetupArrays();

        //Let this transform and let the IK's be managed by hierarchy into its own separate transform, to let more general control of the AthleteIK if needed.
        transform.parent = null;

        //Wait one frame to let new bars register first
        yield return new WaitForEndOfFrame();

        FindAllBars();
    }

    // Update is called once per frame
    void Update()
    {
        if (!sceneHasBars)
        {
            return;
        }

        if (useIK)
        {

            //Do extra shit specific for ragdoll state
            //If its a ragdoll right now
            if (ragdollTransitionScript.isRagdoll)
            {

                // In ragdoll IK mode the spine is detached from the pelvis and made kinematic so
                // it can be posed directly.
                if (spineCharacterJoint.connectedBody != null)
                {
                    spineCharacterJoint.connectedBody = null;
                }

                if (!spineRigidbody.isKinematic)
                {
                    spineRigidbody.isKinematic = true;
                }

                float tiltAmountUpper = GetNormalizedAngleDif(closestBarLerpedPosition, athletSpineJoint, athleteTransform.up);
                float tiltAmountRight = GetNormalizedAngleDif(closestBarLerpedPosition, athletSpineJoint, athleteTransform.right);
                // Maps the right-side angle from 0..1 to -1..1, so the tilt direction flips
                // depending on which side the bar is on.
                tiltAmountRight = (tiltAmountRight * 2) - 1f;
                // Tilt is up to 100 degrees; a bar straight to one side at 90 degrees from up
                // gives 0.5 * 100 * 1 = 50.
                float spineTiltAmount = tiltAmountUpper * 100f * tiltAmountRight;

                //Tilt the body
                Quaternion spineWantedRotation = Quaternion.Euler(-spineTiltAmount, 0, 0);

                //Set spine actual position and remove all offset
                //This might conflict with the ragdoll transition lerping, but no matter for now.
                spineRigidbody.transform.localPosition = new Vector3(0f, 0.1117093f, 0);
                spineRigidbody.transform.localRotation = Quaternion.identity * spineWantedRotation;
            }
        }
        else
        {

            // Outside IK the spine is reattached to the pelvis with its rotation reset, and is
            // kinematic only when not a ragdoll.
            if (spineCharacterJoint.connectedBody == null)
            {
                spineRigidbody.transform.localRotation = Quaternion.identity;
                spineCharacterJoint.connectedBody = pelvisRigidbody;
            }

            if (spineRigidbody.isKinematic == ragdollTransitionScript.isRagdoll)
            {
                spineRigidbody.isKinematic = !ragdollTransitionScript.isRagdoll;
            }
        }


    }

    private void LateUpdate()
    {
        if (!sceneHasBars)
        {
            return;
        }

        UpdateClosestBar();

        //LIMBS
        float limbTiltAmount = GetNormalizedAngleDif(closestBarLerpedPosition, athletSpineJoint, athletSpineJoint.up);
        float limbsTiltAmountUp = GetNormalizedAngleDif(closestBarLerpedPosition, athletSpineJoint, athletSpineJoint.forward);

        //Change arms depending on the tilt -------
        float yMagnitude = Mathf.Lerp(0.5f, 0.1f, limbTiltAmount);
        float zMagnitude = Mathf.Lerp(0.3f, -0.3f, limbsTiltAmountUp);

        Vector3 lArmPosition = athletSpineJoint.position + (athletSpineJoint.up * yMagnitude) + (athletSpineJoint.right * -0.25f) + athletSpineJoint.forward * zMagnitude;
        Vector3 rArmPosition = athletSpineJoint.position + (athletSpineJoint.up * yMagnitude) + (athletSpineJoint.right * 0.25f) + athletSpineJoint.forward * zMagnitude;

        lArmIK.position = lArmPosition;
        rArmIK.position = rArmPosition;
        //Change arms depending on the tilt - End ------

        if (closestBar != null)
        {
            // Hands grab the bar grabWidth apart along world Z, each pulled 0.1 units towards its
            // shoulder.
            lHandIkTarget.position = Vector3.MoveTowards(closestBarLerpedPosition + new Vector3(0, 0, grabWidth), lArmIK.position, .1f);
            rHandIkTarget.position = Vector3.MoveTowards(closestBarLerpedPosition + new Vector3(0, 0, -grabWidth), rArmIK.position, .1f);
        }

        // IK starts within 3 units of a bar while off the ground and ends when out of range or on
        // the ground.
        if (currentDistanceToBar <= goToIkAtDistance && !useIK && !athlete.onGround) //Set to IK mode
        {
            useIK = true;
        }
        else if ((currentDistanceToBar > goToIkAtDistance && useIK) || (athlete.onGround && useIK)) //Set to ragdoll mode
        {
            useIK = false;
        }

        if (useIK)
        {
            // The blend coroutine starts once per IK session; firstIkFrameDone resets when IK
            // ends.
            if (!firstIkFrameDone)
            {
                firstIkFrameDone = true;
                StopCoroutine("TransitionCoroutine");
                StartCoroutine("TransitionCoroutine");
            }

            SetRigidbodyAndColliderStatus(true, false); //Do IK work on the arm and do not fall

            // Bones 0 and 3 are moved by position while blending; the rest follow only by rotation
            // until the weight reaches 1.
            armRagdollTransforms[0].position = Vector3.Lerp(armRagdollTransforms[0].position, armIkTransforms[0].position, ikWeight);
            armRagdollTransforms[3].position = Vector3.Lerp(armRagdollTransforms[3].position, armIkTransforms[3].position, ikWeight);

            for (int i = 0; i < armIkTransforms.Length; i++)
            {
                // The -90 degree X turn lines the IK bone axes up with the ragdoll bones.
                armRagdollTransforms[i].rotation = Quaternion.Lerp(armPreIkRotations[i], armIkTransforms[i].rotation * Quaternion.Euler(-90, 0f, 0f), ikWeight);

                if (ikWeight == 1f)
                {
                    armRagdollTransforms[i].position = armIkTransforms[i].position;
                }
            }
        }
        else //Hand transforms are controlled by the ragdoll rigidbodys
        {
            if (firstIkFrameDone)
            {
                firstIkFrameDone = false;
                ikWeight = 0f;
            }
            SetRigidbodyAndColliderStatus(!ragdollTransitionScript.isRagdoll, ragdollTransitionScript.isRagdoll); //Ragdoll if its in ragdoll state right now
        }

    }

    /// <summary>
    /// Returns the angle between the vector and the direction to the target, scaled so 0 is aligned
    /// and 1 is opposite.
    /// </summary>
    float GetNormalizedAngleDif(Vector3 targetPos, Transform fromTransform, Vector3 angleFromVector)
    {
        Vector3 axisToBar = targetPos - fromTransform.position;
        float angleToBar = Vector3.Angle(angleFromVector, axisToBar);
        float normalisedAngleToBar = angleToBar / 180f;

        return normalisedAngleToBar;
    }

    IEnumerator TransitionCoroutine()
    {
        //Setup the array of rotations as the start rotations to lerp from
        for (int i = 0; i < armPreIkRotations.Length; i++)
        {
            armPreIkRotations[i] = armRagdollTransforms[i].rotation;
        }

        //Lerp transition into grabbing the bar
        float t = 0;
        // Blends ikWeight from 0 to 1 over about 0.2 s with smoothstep.
        while (t <= 1)
        {
            t += Time.deltaTime / 0.2f;
            ikWeight = Mathf.SmoothStep(0f, 1f, t);

            yield return null;
        }
    }

    /// <summary>
    /// Writes a flag only when it differs from the requested value.
    /// </summary>
    void SetRigidbodyAndColliderStatus(bool rigidbodyKinematicStatus, bool colliderStatus)
    {
        for (int i = 0; i < armRagdollRigidbodys.Length; i++)
        {
            if (armRagdollRigidbodys[i].isKinematic != rigidbodyKinematicStatus)
            {
                armRagdollRigidbodys[i].isKinematic = rigidbodyKinematicStatus;
            }
        }

        for (int i = 0; i < armRagdollColliders.Length; i++)
        {
            if (armRagdollColliders[i].enabled != colliderStatus)
            {
                armRagdollColliders[i].enabled = colliderStatus;
            }
        }

        //The spine joint also collide with
        spineCollider.enabled = colliderStatus;
    }

    void UpdateClosestBar()
    {
        //Find closest bar
        currentDistanceToBar = Mathf.Infinity;
        closestBar = null;

        foreach (Transform bar in barsList)
        {
            float dist = Vector3.Distance(athletSpineJoint.position, bar.position);
            if (dist < currentDistanceToBar)
            {
                currentDistanceToBar = dist;
                closestBar = bar;
            }
        }

        if (closestBar != null)
        {
            closestBarPosition = closestBar.position;
        }
        else
        {
            if (useIK == true)
            {
                useIK = false;
            }
        }

        //Lerp position for better transitions of the bar position.
        closestBarLerpedPosition = Vector3.Lerp(closestBarLerpedPosition, closestBarPosition, UnityEngine.Time.deltaTime * 10f);
    }

    /// <summary>
    /// The intro bar is added first and flagged, then every HangPoint under the course; a hang
    /// point listed both ways appears twice.
    /// </summary>
    void FindAllBars()
    {
        barsList = new List<Transform>();

        //Iterate over all bars and save for ik work
        HangPoint[] hangpointList = SingletonMonoBehaviour<EventController>.instance.course.GetComponentsInChildren<HangPoint>();

        //If intro bars, add it more dynamically
        BarsRules barsRule = SingletonMonoBehaviour<EventController>.instance.eventRules as BarsRules;

        if (barsRule)
        {
            HorizontalBar introBar = barsRule.introBar;
            if (introBar && introBar.hangPoint != null)
            {
                HangPoint introHangPoint = introBar.hangPoint;
                introHangPoint.introBar = true;
                barsList.Add(introHangPoint.transform);
            }
        }

        foreach (HangPoint hangPoint in hangpointList)
        {
            barsList.Add(hangPoint.transform);
        }

        // With no bars Update, LateUpdate and the gizmos do nothing.
        sceneHasBars = barsList.Count > 0;
    }

    /// <summary>
    /// Arm bones lacking a Rigidbody or Collider are left out, so these arrays can be shorter than
    /// armRagdollTransforms.
    /// </summary>
    void SetupArrays()
    {
        List<Rigidbody> rigidList = new List<Rigidbody>();
        List<Collider> colliderList = new List<Collider>();

        for (int i = 0; i < armRagdollTransforms.Length; i++)
        {
            Rigidbody rigid = armRagdollTransforms[i].GetComponent<Rigidbody>();
            Collider col = armRagdollTransforms[i].GetComponent<Collider>();

            if (rigid != null)
            {
                rigidList.Add(rigid);
            }

            if (col != null)
            {
                colliderList.Add(col);
            }
        }

        armRagdollRigidbodys = rigidList.ToArray();
        armRagdollColliders = colliderList.ToArray();
    }

    private void OnDrawGizmos()
    {
        if (!sceneHasBars)
        {
            return;
        }

        //Draw grab points yellow
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(lHandIkTarget.position, 0.2f);
        Gizmos.DrawWireSphere(rHandIkTarget.position, 0.2f);
    }

    public void RemoveHangPoint(HangPoint hangPoint)
    {
        this.barsList.Remove(hangPoint.transform);
    }
}
