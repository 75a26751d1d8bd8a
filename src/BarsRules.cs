/*
 * Scores a bars event from the first athlete's rotations while not hanging: tilting more than 150
 * degrees from upright arms a half-flip flag, and coming back within 30 degrees while armed scores
 * 5 points for a forward flip or 10 for a backflip. Bumper hits add 30 points. A successful
 * landing locks controls and starts a half-second timer in OnUpdate, after which the score is
 * checked against the qualification goal and the event fails if it misses. SetQualifyGoal derives
 * the gold goal, and GetResultFactor places the score between the qualification and gold goals.
 */
using UnityEngine;

public class BarsRules : EventRules
{
    float score;
    BarsMattress mattress;
    bool halfFlip;
    bool wasFlippingForward;
    public AppearScoreEffect scoreAnnouncement;
    bool hasLandedForResult;
    float landedTimer;
    public HorizontalBar introBar;

    protected override void OnInit()
    {
        foreach (var a in athletes)
        {
            a.maxSpeed = 0;
            a.alwaysForceForwardWhenCorrecting = false;
        }
        athlete0.OnSuccessfulLanding += OnSuccessfulLanding;

        // Adding zero only pushes the starting score to the meter, so it shows 0 before any flip.
        AddScore(0);

        mattress = FindObjectOfType<BarsMattress>();
        if (!mattress)
        {
            Debug.LogError("no BarsMattress in level");
        }

        SingletonMonoBehaviour<EventController>.instance.cam.secondaryFocusObject = mattress.transform;
        // The offset is copied into a local, its x cleared and written back, so only the
        // horizontal part of the speed offset changes.
        var o = SingletonMonoBehaviour<EventController>.instance.cam.speedCameraOffset;
        o.x = 0;
        SingletonMonoBehaviour<EventController>.instance.cam.speedCameraOffset = o;
        SingletonMonoBehaviour<EventController>.instance.cam.AddExtraVerticalAdapting(1.5f);
    }

    public override string GetFormattedQualification()
    {
        return GetFormattedResult(qualifyGoal);
    }

    public override string GetFormattedResult(float result)
    {
        return result.ToString() + "pts";
    }

    public override void OnUpdate()
    {
        if (athlete0.groundStatus != Athlete.GroundStatus.Hanging)
        {
            // A change of spin direction clears the armed flag, so half a turn one way followed by
            // turning back the other way never scores.
            bool isFlippingForward = athlete0.body.angularVelocity.z < 0;
            if (isFlippingForward != wasFlippingForward)
            {
                halfFlip = false;
                wasFlippingForward = isFlippingForward;
            }

            // DeltaAngle wraps to -180..180, so this is the tilt from upright in 0..180; e.g.
            // eulerAngles.z 200 gives DeltaAngle -160, tilt 160, which arms the flag.
            float angle = Mathf.Abs(Mathf.DeltaAngle(athlete0.transform.eulerAngles.z, 0));
            if (angle > 150)
            {
                halfFlip = true;
            }
            else if (angle < 30 && halfFlip)
            {
                // Points only count while controls are unlocked; controls stay locked until the
                // start signal and again after landing, so flips outside that window score
                // nothing.
                if (!athlete0.controlsLocked)
                {
                    if (isFlippingForward)
                    {
                        scoreAnnouncement.Activate(5, "FLIP");
                        AddScore(5);
                    }
                    else
                    {
                        scoreAnnouncement.Activate(10, "BACKFLIP", 0, false);
                        SingletonMonoBehaviour<AudioHub>.instance.Play("scoreAnnounceBig");
                        AddScore(10);
                    }
                }
                if (!athlete0.controlsLocked || !hasStarted)
                {
                    SingletonMonoBehaviour<ParticlesManager>.instance.PlayAtPosition("FlipScore", athlete0.centerJoint.position);
                }
                halfFlip = false;

                if (!hasStarted)
                {
                    SingletonMonoBehaviour<AudioHub>.instance.Play("scoreAnnounce");
                }
            }
        }
        else
        {
            // While hanging, the flag is cleared every frame, so the half turn has to happen after
            // leaving the bar.
            halfFlip = false;
        }

        if (hasLandedForResult)
        {
            landedTimer += Time.deltaTime;
            if (landedTimer > 0.5f)
            {
                hasLandedForResult = false;
                // After 0.5 s of scaled time the result is evaluated once, because the flag is
                // cleared first.
                if (!TryEvaluateQualification(score, true))
                {
                    Fail(true);
                }
            }
        }
    }

    /// <summary>
    /// Every bar except the intro bar becomes one-hit and is raised by a random 0 to 2 units; each
    /// bar is expected to carry a HorizontalBarSetting child.
    /// </summary>
    protected override void ProCourse()
    {
        var courseTransform = SingletonMonoBehaviour<EventController>.instance.course.transform;
        int neededObstacles = courseTransform.childCount;
        var existingObstacles = courseTransform.GetComponentsInChildren<HorizontalBar>();
        foreach (var o in existingObstacles)
        {
            if (o == introBar) continue;
            var s = o.GetComponentInChildren<HorizontalBarSetting>();
            s.oneHit = true;
            o.transform.position += Vector3.up * Random.Range(0, 2.0f);
        }
    }
    void OnSuccessfulLanding(bool obj)
    {
        Landed();
    }
    void Landed()
    {
        // A landing while controls are locked, such as a second landing event, does not restart
        // the result timer.
        if (athlete0.controlsLocked) return;
        athlete0.controlsLocked = true;
        hasLandedForResult = true;
        landedTimer = 0;
    }

    void AddScore(float amount)
    {
        score += amount;
        // Shown with an empty suffix and no decimals, e.g. a score of 75 reads "75".
        SingletonMonoBehaviour<EventController>.instance.SetDistanceMeter(score, "", false);
    }

    public void BumperHit()
    {
        int amount = 30;
        AddScore(amount);
        scoreAnnouncement.Activate(amount, "Bumper Hit");
    }

    protected override void SetQualifyGoal()
    {
        base.SetQualifyGoal();
        qualifyGoal += GameController.GetLevelModifier() * 10;
        float nightModifier = 0;
        if (GameController.IsInChampionship() && SingletonOverScenes<GameController>.instance.proMode)
        {
            nightModifier = -10;
        }
        // Gold is twice the qualification goal, 10 lower in championship pro mode; e.g. qualify 50
        // gives gold 100, or 90.
        goldGoal = qualifyGoal * 2 + nightModifier;
    }

    public override float GetResultFactor()
    {
        SingletonMonoBehaviour<EventController>.instance.successScreen.SetMedalGoals(goldGoal.ToString() + "p");
        // InverseLerp maps the score onto 0..1 between the goals, floored at 0.1; with goals 50
        // and 100, score 75 gives 0.5, and score 40 gives 0, raised to 0.1.
        return Mathf.Clamp(Mathf.InverseLerp(qualifyGoal, goldGoal, score), 0.1f, 1);
    }
}
