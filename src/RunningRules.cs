/*
 * Runs a race in which athletes cross a finish line and the result is a time where lower is
 * better. OnInit caches the finish x and subscribes to the player's shots. Each OnUpdate checks
 * every athlete against that x, and OnCrossedFinishLine records the finish order and ends the
 * event. For athlete0 it also watches for a FailTrigger ahead in flight, then slows time and spins
 * the athlete. A shot fired during that slow motion ends it and pushes the body.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RunningRules : EventRules
{
    /// <summary>
    /// Athletes in the order they crossed; the count after adding one is that athlete's 1-based
    /// place.
    /// </summary>
    private List<Athlete> finished = new List<Athlete>();

    public Transform finishLine;
    /// <summary>
    /// Read once in OnInit, so moving finishLine later does not change where FinishThis detects a
    /// crossing.
    /// </summary>
    public float finishX { get; private set; }
    [HideInInspector]
    public bool canUseSlomoSaving = true;
    private bool isInSlomo;
    /// <summary>
    /// Counts down in scaled time before detection may run again: 0.1 after a shot from the ground,
    /// or the value passed to CancelSlomo.
    /// </summary>
    private float slomoCooldown;
    /// <summary>
    /// Set on every sphere-cast hit, and null when the hit object has no FailTrigger.
    /// </summary>
    private FailTrigger failTarget;
    /// <summary>
    /// Degrees per second, starting at -2000 and ramping by 20000/s, so no spin happens for the
    /// first 0.1 s of scaled time; it reaches the 2500 cap at 0.225 s.
    /// </summary>
    private float rotateSpeed = 0f;
    /// <summary>
    /// Accumulates unscaled time, so the 10 s limit is real time and not slowed time.
    /// </summary>
    private float slomoTimer = 0f;

    protected override void OnInit()
    {        
        finishX = finishLine.position.x;

        foreach (var a in athletes)
        {
            a.boostOnPerfectLanding = true;
        }

        lowerResultIsBetter = true;
        useTimer = true;

        SingletonMonoBehaviour<EventController>.instance.cam.maxY = 8f;

        athlete0.OnShootWasOnGround += OnShoot;
    }

    /// <summary>
    /// Mirrors the course horizontally. The first pass finds the x extents before anything moves,
    /// and the second reflects each child. With min 0 and max 100, x = 30 gives factor 0.3 and
    /// becomes 70.
    /// </summary>
    protected override void ProCourse()
    {
        Transform c = SingletonMonoBehaviour<EventController>.instance.course.transform;
        int n = c.childCount;
        List<Transform> children = new List<Transform>();
        float minObjectX = float.MaxValue;
        float maxObjectX = float.MinValue;
        for (int i = 0; i < n; i++)
        {
            Transform child = c.GetChild(i);
            Vector3 pos = child.position;

            if (pos.x < minObjectX)
            {
                minObjectX = pos.x;
            }
            if (pos.x > maxObjectX)
            {
                maxObjectX = pos.x;
            }
            children.Add(child);
        }

        for (int i = 0; i < n; i++)
        {
            Transform child = children[i];
            Vector3 pos = child.position;

            // Mirror horizontal positions
            float factorX = Mathf.InverseLerp(minObjectX, maxObjectX, pos.x);
            pos.x = Mathf.Lerp(minObjectX, maxObjectX, 1f - factorX);

            child.position = pos;

            // Cannons get a spinning animator at 300 degrees per second about z, unless they
            // already have one.
            if (child.GetComponent<Cannon>() && !child.GetComponent<RotationAnimator_RunGun>())
            {
                var rotationAnimator = child.gameObject.AddComponent<RotationAnimator_RunGun>();
                rotationAnimator.speed = Vector3.forward * 300f;
            }
            
            var mover = child.GetComponent<PingPongMovement>();

            if (mover)
            {
                // Re-run after the object was moved.
                mover.Awake();
            }
        }

        // Each ScrapSpawnPoint gets a FlyingObstacle at 0.8 scale, placed at the spawn point's
        // origin.
        var wallHitSpawnPoints = new List<ScrapSpawnPoint>(c.GetComponentsInChildren<ScrapSpawnPoint>());
        int n2 = wallHitSpawnPoints.Count;
        var flyingPrefab = Resources.Load<GameObject>("CourseObjects/Obstacles/FlyingObstacle");
        for (int i = 0; i < n2; i++)
        {
            ScrapSpawnPoint p = wallHitSpawnPoints[i];
            var flyingObstacle = Instantiate(flyingPrefab, p.transform);
            flyingObstacle.transform.localScale *= 0.8f;
            flyingObstacle.transform.localPosition = Vector3.zero;
        }
    }

    public override string GetFormattedQualification()
    {
        return GetFormattedResult(qualifyGoal);
    }

    public override string GetFormattedResult(float result)
    {
        return Timer.ConvertToReadable(result);
    }

    /// <summary>
    /// A shot from the ground delays detection by 0.1 s. A shot during slow motion cancels it with
    /// a 0.3 s cooldown, then pushes the body back by 5 if no FailTrigger was found or it lies
    /// within 1 unit of the athlete's height.
    /// </summary>
    private void OnShoot(bool onGround, Bullet arg2)
    {
        if (onGround)
        {
            slomoCooldown = 0.1f;
        }

        if (isInSlomo)
        {
            CancelSlomo(0.3f);

            bool blowUpBlocker = failTarget == null;

            if (failTarget)
            {
                var ep = failTarget.transform.position;
                var pp = athlete0.centerJoint.transform.position;
                if (ep.y > pp.y - 1f && ep.y < pp.y + 1f)
                {
                    blowUpBlocker = true;
                }
            }

            if (blowUpBlocker)
            {
                athlete0.body.AddForce(Vector3.right * -5f, ForceMode.Impulse);
            }

            var shotDirection = athlete0.gun.transform.forward;
            // Only the vertical part survives: an upward aim of (0.6, 0.8) times -4 gives (-2.4,
            // -3.2), and zeroing x leaves a push of 3.2 down.
            var bump = shotDirection * (shotDirection.y > 0 ? -4f : -3f);
            bump.x = 0f;
            athlete0.body.AddForce(bump, ForceMode.Impulse);
        }
    }

    public void Slomo()
    {
        var t = 0.5f;
        
        // Ignored if already slowed, not airborne, or out of bullets.
        if (isInSlomo || athlete0.groundStatus != Athlete.GroundStatus.InAir || athlete0.GetBulletsLeft() == 0)
        {
            return;
        }

        // Eases the time scale to 0.05 over 0.2 (t * 0.4).
        SingletonMonoBehaviour<TimeScaler>.instance.ChangeTimeScale(0.05f, t * 0.4f);
        isInSlomo = true;
        rotateSpeed = -2000f;
        slomoTimer = 0f;
    }

    public override void OnUpdate()
    {
        foreach (var a in athletes)
        {
            FinishThis(a);
        }

        if (canUseSlomoSaving && !isInSlomo && !athlete0.controlsLocked)
        {
            if (slomoCooldown > 0.0f)
            {
                slomoCooldown -= Time.deltaTime;
            }
            else if (athlete0.groundStatus == Athlete.GroundStatus.InAir && athlete0.gun.ShotsLeft() > 0)
            {
                // Casts a 0.7-radius sphere up to 5 units along the velocity tilted slightly down,
                // against the Default layer only.
                var aimVector = athlete0.body.velocity.normalized;
                RaycastHit hitInfo;
                int obstacleLayer = LayerMask.GetMask("Default");
                Debug.DrawLine(athlete0.centerJoint.position, athlete0.centerJoint.position + aimVector * 5f);
                if (Physics.SphereCast(athlete0.centerJoint.position, 0.7f, aimVector - Vector3.up * 0.1f, out hitInfo, 5f, obstacleLayer))
                {
                    failTarget = hitInfo.transform.GetComponent<FailTrigger>();
                    if (failTarget != null)
                    {
                        // Triggers only when the obstacle's center is no more than 1 unit below
                        // the athlete's center.
                        if (failTarget.transform.position.y > athlete0.centerJoint.position.y - 1f)
                        {
                            Slomo();
                        }
                    }
                }
            }
        }

        if (isInSlomo)
        {
            slomoTimer += Time.unscaledDeltaTime;
            // Slow motion ends when controls lock or after 10 s of real time.
            if (athlete0.controlsLocked || slomoTimer > 10f)
            {
                CancelSlomo();
                return;
            }
            rotateSpeed = Mathf.Min(rotateSpeed + Time.deltaTime * 20000f, 2500f);
            // The negative angle spins the athlete about its center joint, and Max(0, …) holds it
            // still while rotateSpeed is still negative.
            athlete0.transform.RotateAround(athlete0.centerJoint.position, Vector3.forward, -Mathf.Max(0.0f, rotateSpeed) * Time.deltaTime);
        }
    }

    public void CancelSlomo(float coolDown = 0f)
    {
        if (isInSlomo)
        {
            isInSlomo = false;
            // Restores normal time over 0.5 and applies the cooldown only if slow motion was
            // active.
            SingletonMonoBehaviour<TimeScaler>.instance.ChangeTimeScale(1f, 0.5f);
            slomoCooldown = coolDown;
        }
    }

    public override void Fail(bool hasResults = true)
    {
        base.Fail(hasResults);
        SingletonMonoBehaviour<EventController>.instance.timer.enabled = false;
    }

    /// <summary>
    /// Returns -1 for an athlete already recorded, otherwise its place. The timer stops at the
    /// first crossing. In a daily challenge the time must pass the qualification, otherwise
    /// Success(false) is called.
    /// </summary>
    public int OnCrossedFinishLine(Athlete athlete)
    {
        if (finished.Contains(athlete))
        {
            return -1;
        }
        finished.Add(athlete);

        SingletonMonoBehaviour<EventController>.instance.timer.enabled = false;
        if (GameController.IsInChampionship() && SingletonOverScenes<GameController>.instance.championship.isDailyChallenge)
        {
            if (!TryEvaluateQualification(SingletonMonoBehaviour<EventController>.instance.timer.time))
            {
                Fail();
            }
        }
        else
        {
            Success(false);
        }

        return finished.Count;
    }

    /// <summary>
    /// Runs every frame for each athlete and returns true whenever it is past the line.
    /// SetFinishState runs only on the first crossing, with true for first place.
    /// </summary>
    public bool FinishThis(Athlete athlete)
    {
        if (athlete.transform.position.x > finishX)
        {
            var place = OnCrossedFinishLine(athlete);
            if (place > 0)
            {
                athlete.SetFinishState(place == 1);
            }
            return true;
        }
        return false;
    }

    protected override void SetQualifyGoal()
    {
        base.SetQualifyGoal();
        // Lowers the target time by the level modifier. A base of 40 with modifier 2 gives 38, and
        // gold is 33.
        qualifyGoal -= GameController.GetLevelModifier() * 1f;
        goldGoal = qualifyGoal - 5f;
    }

    public override float GetResultFactor()
    {
        var timer = SingletonMonoBehaviour<EventController>.instance.timer;
        SingletonMonoBehaviour<EventController>.instance.successScreen.SetMedalGoals(Timer.ConvertToReadable(goldGoal).ToString());
        // A time of 35.5 with qualify 38 and gold 33 gives 0.5, kept within 0.1 to 1; the call
        // also pushes the gold time to the success screen.
        return Mathf.Clamp(Mathf.InverseLerp(qualifyGoal, goldGoal, timer.time), 0.1f, 1f);
    }

    public override string GetResult()
    {
        // Returns the timer's displayed text, not the raw time.
        return SingletonMonoBehaviour<EventController>.instance.timer.text.text;
    }
}
