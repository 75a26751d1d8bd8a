/*
 * Drives the athlete's legacy Animation component. Awake puts start poses, landing clips and
 * success clips on layers above the idle-run and run loops, and each Update sets the run weight
 * and playback speed from the rigidbody's horizontal speed. SetupCourseStartAnimation picks a
 * start pose from the event rules and CourseStart moves it on to its ready clip. The first shot
 * from the Athlete's OnGunShot event ends the start pose. Later shots pick a new leg-curve preset,
 * may swap which leg array is treated as left, and spawn a smoke trail. While airborne, LateUpdate
 * writes the leg joint angles from that preset plus Perlin noise, and most ragdoll changes reach
 * RagdollTransition one frame late through a coroutine started by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AthleteAnimator : MonoBehaviour
{
    public RagdollTransition ragdollTransitionScript;
    Rigidbody playerRigidbody;
    Athlete athlete;
    /// <summary>
    /// Horizontal speed of the rigidbody, recomputed every Update by SetRunAnimationSpeed.
    /// </summary>
    float currentForwardSpeed;
    public Animation playerAnimation;

    public LaserCrosshair laserCrosshair;

    [HideInInspector]
    public bool onGround;

    string idleRun = "IdleJogg"; //The name of the idle-run animation
    string run = "Run_copy"; //The name of the run animation

    public Rigidbody[] shoulderSpinJoints;
    public Rigidbody[] limbsTowardsGroundJoints;

    /// <summary>
    /// Set only by SetupCourseStartAnimation. While it is undefined, CourseStart starts nothing and
    /// OnGunFired keeps its start-block clip names.
    /// </summary>
    StartAnimationType currentStartAnimationType;
    enum StartAnimationType { undefined, startBlock, stationary, slowStart }

    string cannonEnter = "CannonEnter"; //The name of the cannon enter animation
    string startBlockIdle = "StartBlockIdle"; //The name of the idle animation that transition to ready after gun shot
    string startBlockReady = "StartBlockReady"; //The name of the ready animation that transition to idle-run after gun shot
    string startBlockReadyIdle = "StartBlockReadyIdle"; //The name of the ready idle animation wheile getting ready at the start blocks
    string stationaryIdle = "StationaryIdle"; //The name of the idle animation that transition to ready after gun shot
    string stationaryReady = "StationaryReady"; //The name of the ready animation that transition to idle-run after gun shot
    string stationaryReadyIdle = "StationaryReadyIdle"; //The name of the ready idle animation wheile getting ready at the start blocks
    string slowStartIdle = "SlowStartIdle"; //The name of the idle animation that transition to ready after gun shot
    string slowStartReady = "SlowStartReady"; //The name of the ready animation that transition to idle-run after gun shot
    string slowStartReadyIdle = "SlowStartReadyIdle"; //The name of the ready idle animation wheile getting ready at the start blocks

    string perferctLanding = "PerfectLanding"; //The name of the perfect landing animation
    string perfectLandingSuccess = "PerfectLandingSuccess"; //The name of the perfact landing success animation
    string perfectLandingSuccessLoop = "PerfectLandingSuccessLoop"; ////The name of the perfact landing success loop animation
    string runSuccessLoop = "RunSuccessLoop"; //The name of the run success loop animation

    /// <summary>
    /// False after SetupCourseStartAnimation, so the next shot ends the start pose and every shot
    /// after it is a leg shot. SetIntroAnimation sets it true, which sends intro shots straight to
    /// the leg-shot branch.
    /// </summary>
    bool firtShotFired;
    /// <summary>
    /// ShootLegUpdate drives index 0 as a hip and every higher index as a knee. It indexes the
    /// right array with the left array's length, and the two are swapped on shots, so both arrays
    /// are expected to be the same length.
    /// </summary>
    public Rigidbody[] lShootLegRigidbodys;
    public Rigidbody[] rShootLegRigidbodys;

    [Header("Shooting legs")]
    public bool useShootingLegs = true;
    public bool swapShootingLegs = true;

    /// <summary>
    /// Time.time of the latest leg shot; ShootLegUpdate measures curve progress from it.
    /// </summary>
    float shootTime;
    [Serializable]
    public class ShootLegCurves
    {
        public AnimationCurve lHip;
        public AnimationCurve lKnee;
        public AnimationCurve rHip;
        public AnimationCurve rKnee;
        /// <summary>
        /// Converts curve values to degrees; a curve value of 0.5 at the default 130 gives 65
        /// degrees.
        /// </summary>
        public float scale = 130f;
        /// <summary>
        /// At 2, the curve time reaches its end half a second after a shot instead of after one
        /// second.
        /// </summary>
        public float timeScale = 1f;
    }
    public ShootLegCurves[] shootLegCurves;

    /// <summary>
    /// Picked at random in Awake and again on every leg shot. shootLegCurves needs at least one
    /// entry, since Random.Range(0, 0) returns 0 and indexing an empty array throws.
    /// </summary>
    ShootLegCurves currentShootLegCurves;

    public Transform lGunSmokeTrailParent;
    public Transform rGunSmokeTrailParent;

    /// <summary>
    /// Null until the first leg shot, where it is set to the right parent. When swapping is on, it
    /// flips before use, so the first swapped shot uses the left parent and later shots alternate.
    /// </summary>
    Transform currentGunSmokeTrailParent;

    [Header("Editor Mode")]
    public bool legDebugEditMode;
    public float legDegugEditTimescale = 1f;

    private void Awake()
    {
        playerRigidbody = transform.GetComponent<Rigidbody>();
        athlete = transform.GetComponent<Athlete>();
        athlete.OnGunShot += OnGunFired;

        // Idle-run on layer 0 and run on layer 1 both keep playing, and the run weight blends the
        // run over the jog. Start poses on layer 3 and ready, landing and success clips on layer 4
        // take weight ahead of the locomotion layers whenever they play.
        playerAnimation[idleRun].layer = 0;
        playerAnimation.Play(idleRun);

        playerAnimation[run].layer = 1;
        playerAnimation.Play(run);

        playerAnimation[cannonEnter].layer = 3;

        playerAnimation[startBlockIdle].layer = 3;
        playerAnimation[startBlockReady].layer = 4;
        playerAnimation[startBlockReadyIdle].layer = 4;

        playerAnimation[stationaryIdle].layer = 3;
        playerAnimation[stationaryReady].layer = 4;
        playerAnimation[stationaryReadyIdle].layer = 4;

        playerAnimation[slowStartIdle].layer = 3;
        playerAnimation[slowStartReady].layer = 4;
        playerAnimation[slowStartReadyIdle].layer = 4;

        playerAnimation[perferctLanding].layer = 4;
        playerAnimation[perfectLandingSuccess].layer = 4;
        playerAnimation[perfectLandingSuccessLoop].layer = 4;
        playerAnimation[runSuccessLoop].layer = 4;

        currentShootLegCurves = shootLegCurves[UnityEngine.Random.Range(0, shootLegCurves.Length)];
    }

    void Update()
    {
        SetRunAnimationSpeed();
    }

    /// <summary>
    /// Unity samples animation before LateUpdate, so the leg angles written here replace the
    /// animated pose for this frame instead of being overwritten by it.
    /// </summary>
    private void LateUpdate()
    {
        if (useShootingLegs)
        {
            ShootLegUpdate();
        }
    }

    void ShootLegUpdate()
    {
        Athlete.GroundStatus groundStatus = athlete.groundStatus;
        // Legs are posed only while airborne and while the ragdoll still exists.
        if (groundStatus != Athlete.GroundStatus.InAir || ragdollTransitionScript.RagdollIsDestroyed())
        {
            return;
        }

        // Ground within 2 units below the pelvis stops the leg posing, and it also stops once no
        // bullets are left.
        bool gunObstructed = Physics.Raycast(ragdollTransitionScript.pelvisTransform.position, -Vector3.up, 2f, ragdollTransitionScript.groundLayerMask);
        if (!gunObstructed && athlete.GetBulletsLeft() > 0)
        {
            float magnitude = 30f;
            // Noise is sampled at three times real time; each Perlin value lies roughly in 0..1
            // before scaling by magnitude.
            float time = Time.time * 3f;
            float noise1 = Mathf.PerlinNoise(time, time);
            float noise2 = Mathf.PerlinNoise(time + 4.3f, time + 2.7f);

            ShootLegCurves curvePreset = currentShootLegCurves;
            // curveTime is 0 at the shot and reaches 1 after 1/timeScale seconds. Noise is
            // weighted by (1 - curveTime), so the legs wobble at first and settle on the curve end
            // values. At timeScale 1, 0.25 s after a shot the noise weight is 0.75.
            float curveTime = Mathf.Clamp01((Time.time - shootTime) * curvePreset.timeScale);

            for (int i = 0; i < lShootLegRigidbodys.Length; i++)
            {
                if (i > 0)
                {
                    // Knees get half-strength noise plus their curve, rotating about the local X
                    // axis.
                    lShootLegRigidbodys[i].transform.localEulerAngles = Vector3.right * (noise1 * magnitude * 0.5f * (1f - curveTime) + curvePreset.lKnee.Evaluate(curveTime) * curvePreset.scale);
                    rShootLegRigidbodys[i].transform.localEulerAngles = Vector3.right * (noise2 * magnitude * 0.5f * (1f - curveTime) + curvePreset.rKnee.Evaluate(curveTime) * curvePreset.scale);
                }
                else
                {
                    // Hips start from a 9 degree offset and subtract full-strength noise and their
                    // curve, bending opposite in sign to the knees. With noise 0.5 at curveTime 0
                    // and a curve value of 0, this gives 9 - 15 = -6 degrees.
                    lShootLegRigidbodys[i].transform.localEulerAngles = Vector3.right * (9f - noise1 * magnitude * (1f - curveTime) - curvePreset.lHip.Evaluate(curveTime) * curvePreset.scale);
                    rShootLegRigidbodys[i].transform.localEulerAngles = Vector3.right * (9f - noise2 * magnitude * (1f - curveTime) - curvePreset.rHip.Evaluate(curveTime) * curvePreset.scale);
                }
            }
        }
    }

    public void SetupCourseStartAnimation()
    {
        // Stopping every clip also halts the idle-run and run loops, which OnGunFired replays
        // later.
        playerAnimation.Stop();
        // A start pose other than these three leaves the previous start type and firing state
        // untouched apart from the reset flag.
        EventRules.StartPose startPose = SingletonMonoBehaviour<EventController>.instance.eventRules.startPose;
        firtShotFired = false;

        if (startPose == EventRules.StartPose.Running)
        {
            currentStartAnimationType = StartAnimationType.startBlock;
            playerAnimation.Play(startBlockIdle);
        }
        else if (startPose == EventRules.StartPose.Standing)
        {
            currentStartAnimationType = StartAnimationType.stationary;
            playerAnimation.Play(stationaryIdle);
        }
        else if (startPose == EventRules.StartPose.SlowStart)
        {
            currentStartAnimationType = StartAnimationType.slowStart;
            playerAnimation.Play(slowStartIdle);
        }
    }

    public void SetIntroAnimation()
    {
        playerAnimation.Stop();
        playerAnimation.Play(idleRun);
        firtShotFired = true;
    }

    public void CourseStart()
    {
        if (currentStartAnimationType == StartAnimationType.startBlock)
        {
            // Waits one second, then crossfades into the ready clip and queues its ready idle.
            StartCoroutine(CorseStartAnimationDelayRoutine(startBlockReady, startBlockReadyIdle, 1f, 0.2f));
        }
        else if (currentStartAnimationType == StartAnimationType.stationary)
        {
            StartCoroutine(CorseStartAnimationDelayRoutine(stationaryReady, stationaryReadyIdle, 1f, 0.3f));
        }
        else if (currentStartAnimationType == StartAnimationType.slowStart)
        {
            StartCoroutine(CorseStartAnimationDelayRoutine(slowStartReady, slowStartReadyIdle, 1f, 0.3f));
        }
    }

    IEnumerator CorseStartAnimationDelayRoutine(string readyAnimationName, string readyIdleAnimationName, float delayDuration, float crossfadeDuration = 0.2f)
    {
        yield return new WaitForSeconds(delayDuration);
        // Runs the crossfade as its own coroutine, so it stops the ready clip after that clip's
        // full length.
        StartCoroutine(CrossfadeAndQueAnimation(readyAnimationName, readyIdleAnimationName, crossfadeDuration));
    }

    void OnGunFired()
    {
        if (laserCrosshair)
        {
            laserCrosshair.OnGunFired();
        }

        // The first shot releases the start pose; it does not trigger a leg shot or a smoke trail.
        if (!firtShotFired)
        {
            firtShotFired = true;
            bool returnToIdleRun = true;
            string currentIdleAnimation = startBlockIdle;
            string currentReadyAnimation = startBlockReady;
            string currentReadyIdleAnimation = startBlockReadyIdle;

            if (currentStartAnimationType == StartAnimationType.startBlock)
            {
                //Already set
            }
            else if (currentStartAnimationType == StartAnimationType.stationary)
            {
                currentIdleAnimation = stationaryIdle;
                currentReadyAnimation = stationaryReady;
                currentReadyIdleAnimation = stationaryReadyIdle;
                // A standing start only fades its ready idle out and does not replay the
                // locomotion loops here.
                returnToIdleRun = false;
            }
            else if (currentStartAnimationType == StartAnimationType.slowStart)
            {
                currentIdleAnimation = slowStartIdle;
                currentReadyAnimation = slowStartReady;
                currentReadyIdleAnimation = slowStartReadyIdle;
            }

            playerAnimation.Stop(currentIdleAnimation);
            playerAnimation.Stop(currentReadyAnimation);

            // LerpAnimationWeight stops the clip once its weight reaches 0, 0.1 s from now.
            StartCoroutine(LerpAnimationWeight(currentReadyIdleAnimation, 0f, 0.1f, false));

            if (returnToIdleRun)
            {
                playerAnimation.Play(idleRun);
                // Both loops were stopped in SetupCourseStartAnimation, so they are played again
                // here.
                playerAnimation.Play(run);
            }
        }
        else
        {
            if (useShootingLegs)
            {
                shootTime = Time.time;
                currentShootLegCurves = shootLegCurves[UnityEngine.Random.Range(0, shootLegCurves.Length)];

                if (currentGunSmokeTrailParent == null)
                {
                    currentGunSmokeTrailParent = rGunSmokeTrailParent;
                }

                if (swapShootingLegs)
                {
                    // After a swap, ShootLegUpdate applies the left curves to the other leg's
                    // joints, so the legs alternate between shots.
                    Rigidbody[] tempLegRigidbodys = lShootLegRigidbodys;
                    lShootLegRigidbodys = rShootLegRigidbodys;
                    rShootLegRigidbodys = tempLegRigidbodys;

                    if(currentGunSmokeTrailParent == lGunSmokeTrailParent)
                    {
                        currentGunSmokeTrailParent = rGunSmokeTrailParent;
                    }
                    else
                    {
                        currentGunSmokeTrailParent = lGunSmokeTrailParent;
                    }
                }

                if (athlete.gun.useSmokeTrails)
                {
                    // The trail object comes from the shared cache by name and is attached to the
                    // firing leg's parent.
                    GunSmokeTrail trail = SingletonMonoBehaviour<ObjectCacher>.instance.GetObject<GunSmokeTrail>("GunSmokeTrail");
                    float duration = athlete.gun.smokeTrailDuration;
                    trail.SetSmokeProperties(currentGunSmokeTrailParent, duration, 0.2f);
                }
            }
        }
    }

    void SetRunAnimationSpeed()
    {
        Vector3 horizontalVelocity = playerRigidbody.velocity;
        horizontalVelocity.y = 0f;
        currentForwardSpeed = horizontalVelocity.magnitude;
        // Target weight is speed/5 clamped to 0..1, eased at a rate of deltaTime*20 (about 0.33
        // per frame at 60 fps). At 2.5 units/s the weight heads to 0.5.
        playerAnimation[run].weight = Mathf.Lerp(playerAnimation[run].weight, Mathf.Clamp01(currentForwardSpeed / 5f), Time.deltaTime * 20f);

        float baseSpeed = 5f; //jog
        float speedDiff = currentForwardSpeed - baseSpeed;
        speedDiff /= 3f; //speed for animation for run max
        // The multiplier never drops below 1. At speed 11 it is (11-5)/3 = 2, and at speed 6 it is
        // 0.33, raised to 1.
        speedDiff = Mathf.Clamp(speedDiff, 1f, float.PositiveInfinity);
        playerAnimation[run].speed = speedDiff;
        playerAnimation[idleRun].speed = speedDiff;
    }

    /// <summary>
    /// Bundles two values because StartCoroutine by name passes only one argument.
    /// </summary>
    public class RagdollStateInfo
    {
        public bool setRagdoll;
        public bool connectRagdollToAthele;
    }

    public void OnShoot()
    {
        RagdollStateInfo ragdollStateInfo = new RagdollStateInfo();
        ragdollStateInfo.setRagdoll = true;
        ragdollStateInfo.connectRagdollToAthele = true;

        // Stopping by name drops a pending change, so only the latest request is applied next
        // frame.
        StopCoroutine("SetRagdollNextTick");
        StartCoroutine("SetRagdollNextTick", ragdollStateInfo);
    }

    public void OnLanded(bool perfectLanding = false)
    {
        // A landing always requests the non-ragdoll state, attached to the athlete.
        bool setRagdoll = false;
        RagdollStateInfo ragdollStateInfo = new RagdollStateInfo();
        ragdollStateInfo.setRagdoll = setRagdoll;
        ragdollStateInfo.connectRagdollToAthele = !setRagdoll;

        StopCoroutine("SetRagdollNextTick");
        StartCoroutine("SetRagdollNextTick", ragdollStateInfo);

        if (perfectLanding)
        {
            playerAnimation.Stop();
            playerAnimation.Play(perferctLanding);
        }
    }

    /// <summary>
    /// Applies the state immediately and cancels any pending next-frame change so it cannot
    /// override this one.
    /// </summary>
    public void SetRagdollMode(bool setRagdoll, bool connectRagdollToAthele = true)
    {
        StopCoroutine("SetRagdollNextTick");

        RagdollStateInfo ragdollStateInfo = new RagdollStateInfo();
        ragdollStateInfo.setRagdoll = setRagdoll;
        ragdollStateInfo.connectRagdollToAthele = !connectRagdollToAthele;

        ragdollTransitionScript.SetRagdollStateTo(setRagdoll, connectRagdollToAthele, false);
    }

    IEnumerator SetRagdollNextTick(RagdollStateInfo ragdollStateInfo)
    {
        //Sometimes when a ragdoll state is changed in the same frame as a rigidbody is added to that ragdoll the game crashes.
        //A coroutine with yield return null; can be used to fix it.
        yield return null;
        ragdollTransitionScript.SetRagdollStateTo(ragdollStateInfo.setRagdoll, ragdollStateInfo.connectRagdollToAthele, false);
    }

    void SpinShoulders()
    {
        foreach (Rigidbody shoulderJoint in shoulderSpinJoints)
        {
            // Torque uses the world forward axis with the default force mode, applied once per
            // call.
            shoulderJoint.AddTorque(Vector3.forward * 2000f);
        }
    }

    public void LimbsTowardsGround()
    {
        // Pushes each listed limb along +X and downward with magnitude about 168.
        Vector3 limbsTowardsGroundForce = new Vector3(1, -0.5f, 0f) * 150f;
        foreach (Rigidbody limbJoint in limbsTowardsGroundJoints)
        {
            limbJoint.AddForce(limbsTowardsGroundForce);
        }
    }

    public bool isInRagdollMode()
    {
        return ragdollTransitionScript.isRagdoll;
    }

    public bool isFixedToAthlete()
    {
        return ragdollTransitionScript.fixedToAthlete;
    }

    IEnumerator CrossfadeAndQueAnimation(string crossfadeAnimationName, string queAnimationName, float crossfadeTime)
    {
        playerAnimation.CrossFade(crossfadeAnimationName, crossfadeTime);
        // Waits for the ready clip's full length, whatever the crossfade time, before handing over
        // to the queued idle.
        yield return new WaitForSeconds(playerAnimation[crossfadeAnimationName].length);
        playerAnimation.Stop(crossfadeAnimationName);
        playerAnimation.Play(queAnimationName);
    }

    IEnumerator LerpAnimationWeight(string animationName, float targetWeight, float duration, bool easeInOut = false)
    {
        // The current weight is read before Play, so the fade starts from it.
        float startWeight = playerAnimation[animationName].weight;
        playerAnimation.Play(animationName);

        float t = 0f;
        // t passes 1 on the final step and Mathf.Lerp clamps it. A 0.1 s fade at 60 fps takes
        // about 7 frames.
        while (t <= 1f)
        {
            t += Time.deltaTime / duration;

            if (!easeInOut)
            {
                playerAnimation[animationName].weight = Mathf.Lerp(startWeight, targetWeight, t);
            }
            else
            {
                playerAnimation[animationName].weight = Mathf.Lerp(startWeight, targetWeight, Mathf.SmoothStep(0f, 1f, t));
            }

            yield return null;
        }

        // Only a fade to zero stops the clip; a fade to 1 keeps it playing.
        if (targetWeight == 0f)
        {
            playerAnimation.Stop(animationName);
        }
    }

    public void CoruseResultDisplayTriggered(bool success)
    {
        StartCoroutine(CourseResultPoseRoutine(success));
    }

    public void PlayPerfectLandingSuccess()
    {
        if (playerAnimation.IsPlaying(perferctLanding))
        {
            playerAnimation.Play(perfectLandingSuccess);
            playerAnimation.PlayQueued(perfectLandingSuccessLoop);
        }
    }

    IEnumerator CourseResultPoseRoutine(bool success)
    {
        float delayTime = 0f;

        // The Nice landing pose delays the result pose by 2 seconds.
        if (SingletonMonoBehaviour<EventController>.instance.eventRules.landingPose == EventRules.LandingPose.Nice)
        {
            delayTime = 2f;
        }

        // An attached ragdoll is detached before the wait.
        if (isInRagdollMode() && isFixedToAthlete())
        {
            SetRagdollMode(true, false);
        }

        yield return new WaitForSeconds(delayTime);

        if (success)
        {
            if (playerAnimation.IsPlaying(perferctLanding))
            {
                playerAnimation.Play(perfectLandingSuccess);
                playerAnimation.PlayQueued(perfectLandingSuccessLoop);
            }
            else
            {
                playerAnimation.Play(runSuccessLoop);
                // Starting at the run clip's time and at zero weight, then easing up over 0.35 s,
                // avoids a jump from the run.
                playerAnimation[runSuccessLoop].time = playerAnimation[run].time;
                playerAnimation[runSuccessLoop].weight = 0f;

                StartCoroutine(LerpAnimationWeight(runSuccessLoop, 1f, 0.35f, true));
            }
        }
        else
        {
            // On failure, any state other than a detached ragdoll becomes one.
            if (isFixedToAthlete() || !isInRagdollMode())
            {
                SetRagdollMode(true, false);
            }
        }
    }

    public void EnterCannon()
    {
        playerAnimation.Play(cannonEnter);
    }

    public void ExitCannon()
    {
        playerAnimation.Stop(cannonEnter);
    }
}
