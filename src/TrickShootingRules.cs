/*
 * Runs a stationary shooting event over up to two rounds. Each hit on a course target removes it
 * and adds its points. Landing arms a short timer that ends the round and shows a tally, and
 * clearing every target earns a bonus. Between rounds, waitingForNextTurn blocks hits through
 * IsOngoing until a tap or a forced proceed. After the last round or once no targets remain, the
 * total is compared to qualifyGoal for Success or Fail. OnInit frames the camera on the targets
 * and picks which targets are gold, and ProCourse flips the course vertically.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TrickShootingRules : EventRules
{
    /// <summary>
    /// Remaining scoring targets with AmmoTarget excluded. The list is built once and shrinks on
    /// each hit, so an empty list means every target was cleared.
    /// </summary>
    public List<ShootingTarget> targets { get; private set; }
    /// <summary>
    /// Completed rounds, incremented in ShowRoundTally.
    /// </summary>
    private int currentRound;
    private float score;
    private float maxScore = 0f;
    /// <summary>
    /// True from the tally until the player proceeds; while set, landings and hits are ignored.
    /// </summary>
    private bool waitingForNextTurn;
    private float waitingForNextTurnTimer;
    /// <summary>
    /// Needs 0.1 s of continuous ground contact and is zeroed if the athlete becomes airborne
    /// again.
    /// </summary>
    private float landedTimer;
    public Transform secondaryFocusObject;
    private float roundScore;
    public AppearScoreEffect appearScoreEffect;
    /// <summary>
    /// Base bonus for clearing all targets, doubled when that happens before the final round.
    /// </summary>
    private const int PERFECT_SCORE = 10;
    private int maxRound = 2;
    public GameObject tapIndicator;

    [Header("Prefabs")]
    public Material goldTargetMaterial;
    public GameObject targetArtPrefab;

    public class TargetTransform
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    protected override void OnInit()
    {
        // Adding zero only pushes the starting score to the meter.
        AddScore(0f);

        foreach (Athlete a in athletes)
        {
            a.maxSpeed = 0f;
        }

        athlete0.OnSuccessfulLanding += OnSuccessfulLanding;
        athlete0.OnShootWasOnGround += OnGunFired;
        athlete0.OnCollisionWithGround += OnCollisionWithGround;

        List<ShootingTargetHolder> ssTargetHolders = new List<ShootingTargetHolder>();
        List<ShootingTargetInstancer> ssInstancers = new List<ShootingTargetInstancer>();
        Course course = SingletonMonoBehaviour<EventController>.instance.course;
        // May already have run from SetQualifyGoal; its guard keeps the first list.
        FindTargets();
        ssTargetHolders = new List<ShootingTargetHolder>(course.GetComponentsInChildren<ShootingTargetHolder>());
        ssInstancers = new List<ShootingTargetInstancer>(course.GetComponentsInChildren<ShootingTargetInstancer>());        

        Vector3 offsetDefault = SingletonMonoBehaviour<EventController>.instance.cam.cameraOffset;
        offsetDefault.x = 5f;
        SingletonMonoBehaviour<EventController>.instance.cam.cameraOffset = offsetDefault;
        SingletonMonoBehaviour<EventController>.instance.cam.secondaryFocusObject = secondaryFocusObject;

        // Bounds are seeded from the first target, so an empty target list throws here.
        Vector3 sum = targets[0].transform.position;

        Vector2 min = (Vector2)sum, max = (Vector2)sum;

        List<TargetTransform> targetTransforms = new List<TargetTransform>();
        foreach (var t in ssTargetHolders)
        {
            if (min.x > t.transform.position.x)
            {
                min.x = t.transform.position.x;
            }
            if (min.y > t.transform.position.y)
            {
                min.y = t.transform.position.y;
            }
            if (max.x < t.transform.position.x)
            {
                max.x = t.transform.position.x;
            }
            if (max.y < t.transform.position.y)
            {
                max.y = t.transform.position.y;
            }

            if (!t.dontRandomizePosition)
            {
                targetTransforms.Add(new TargetTransform { position = t.transform.position, rotation = t.transform.rotation });
            }
        }
        // The focus point sits at the center of the holders' bounding box, with z from the first
        // target. Min (0,2) and max (10,6) give (5,4).
        Vector3 avg = sum;
        avg.x = min.x + (max.x - min.x) * 0.5f;
        avg.y = min.y + (max.y - min.y) * 0.5f;
        secondaryFocusObject.position = avg;

        SingletonMonoBehaviour<EventController>.instance.cam.maxY = 6f;
        SingletonMonoBehaviour<EventController>.instance.cam.speedZoomAmount++;
        Vector3 speedCameraOffset1 = SingletonMonoBehaviour<EventController>.instance.cam.speedCameraOffset;
        speedCameraOffset1.x = 0f;
        SingletonMonoBehaviour<EventController>.instance.cam.speedCameraOffset = speedCameraOffset1;

        // Gold slots are half the instancers, capped at 5. Each instancer uses up either a gold or
        // a standard slot, so exactly that many become gold. With 7 instancers, 3 are gold, placed
        // by coin flip until one pool runs out.
        int stSplit = ssInstancers.Count / 2;

        int tiLeft = Mathf.Min(stSplit, 5);
        int stLeft = ssInstancers.Count - tiLeft;

        foreach (var t in ssInstancers)
        {            
            bool goldTarget = false;

            if (tiLeft > 0 && stLeft > 0)
            {
                goldTarget = UnityEngine.Random.Range(0, 2) == 1;
                if (goldTarget)
                {
                    tiLeft--;
                }
                else
                {
                    stLeft--;
                }
            }
            else if (tiLeft > 0)
            {
                tiLeft--;
                goldTarget = true;
            }
            else if (stLeft > 0)
            {
                stLeft--;
            }

            // Assumes a ShootingTarget on the same object as each instancer.
            t.GetComponent<ShootingTarget>().Init(goldTarget);
            t.Init(goldTarget);
        }
    }

    /// <summary>
    /// Mirrors the course vertically and lifts it 0.75. Land mines are neither moved nor used for
    /// the minimum y. With min 1 and max 9, y = 3 gives factor 0.25, which maps to 7 and ends at
    /// 7.75.
    /// </summary>
    protected override void ProCourse()
    {
        Transform c = SingletonMonoBehaviour<EventController>.instance.course.transform;
        int n = c.childCount;
        List<Transform> children = new List<Transform>();
        float minObjectX = float.MaxValue;
        float maxObjectX = float.MinValue;
        float minObjectY = float.MaxValue;
        float maxObjectY = float.MinValue;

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

            if (!child.GetComponent<FailLandMine>() && pos.y < minObjectY)
            {
                minObjectY = pos.y;
            }

            if (pos.y > maxObjectY)
            {
                maxObjectY = pos.y;
            }

            children.Add(child);
        }

        float maxLiftUp = 0.75f;

        for (int i = 0; i < n; i++)
        {
            Transform child = children[i];

            if (child.GetComponent<FailLandMine>())
            {
                continue;
            }

            Vector3 pos = child.position;

            // Mirror vertical positions
            float factorY = Mathf.InverseLerp(minObjectY, maxObjectY, pos.y);
            pos.y = Mathf.Lerp(minObjectY, maxObjectY, 1f - factorY) + maxLiftUp;

            child.position = pos;

            if (child.GetComponent<ShootingTarget>())
            {
                Vector3 s = child.localEulerAngles;
                // Negating z keeps target facing consistent with the flip.
                s.z *= -1f;
                child.localEulerAngles = s;
            }

            var mover = child.GetComponent<PingPongMovement>();

            if (mover)
            {
                // The movement's second point is flipped too before Awake runs again.
                mover.pointB.y *= -1f;
                mover.Awake();
            }
        }
    }

    public override string GetFormattedQualification()
    {
        return GetFormattedResult(qualifyGoal);
    }

    public override string GetFormattedResult(float result)
    {
        return string.Format("{0}pts", result);
    }    

    /// <summary>
    /// Once started, every shot sets dontLandOnFeet. For the last remaining target, a bullet from a
    /// non-automatic gun that has a target is followed by the camera from 30 units back.
    /// </summary>
    private void OnGunFired(bool wasOnGround, Bullet bullet)
    {
        if (hasStarted)
        {
            athlete0.dontLandOnFeet = true;
        }

        if (hasStarted && targets.Count == 1 && bullet.hasTarget && !athlete0.gun.automatic)
        {
            SingletonMonoBehaviour<EventController>.instance.cam.FollowObjectUntilDeath(bullet.transform, true, new Vector3(0, 0, -30), false, 0f);
        }
    }

    /// <summary>
    /// Round and total scores move together, and the meter always shows the total.
    /// </summary>
    private void AddScore(float amount)
    {
        score += amount;
        roundScore += amount;

        SingletonMonoBehaviour<EventController>.instance.SetDistanceMeter(score, string.Empty);
    }

    /// <summary>
    /// Touching the ground counts as a landing unless the athlete is still in the start position.
    /// </summary>
    private void OnCollisionWithGround()
    {
        if (hasStarted && !athlete0.GetIsInStartPosition())
        {
            OnSuccessfulLanding(false);
        }
    }

    /// <summary>
    /// Only arms the countdown that OnUpdate finishes; isPerfect is not used.
    /// </summary>
    private void OnSuccessfulLanding(bool isPerfect)
    {
        if (waitingForNextTurn || !hasStarted || hasSuccess || hasFailed)
        {
            return;
        }

        landedTimer = 0.1f;
    }

    /// <summary>
    /// Locks controls and waits 2 s before proceeding. The label passed to the results display
    /// depends on whether this was the final round.
    /// </summary>
    private void ShowRoundTally()
    {
        currentRound++;
        StopAllCoroutines();
        waitingForNextTurn = true;
        athlete0.controlsLocked = true;
        waitingForNextTurnTimer = 2f;

        SingletonMonoBehaviour<EventController>.instance.eventPresentation.HideHud();
        var finishedAllRounds = currentRound >= maxRound;

        SingletonMonoBehaviour<TimeScaler>.instance.ChangeTimeScale(1f, 0.2f);
        SingletonMonoBehaviour<EventController>.instance.resultsDisplay.ShowRoundScore(score.ToString(), finishedAllRounds ? "最后得分" : "会和得分", 0.5f);
        // Clearing every target in round 1 leaves currentRound 1 < 2 and earns 20, while clearing
        // in the last round earns 10. The bonus lands after a 1.8 s tween, so the wait grows to
        // 2.4.
        if (targets.Count <= 0)
        {
            waitingForNextTurnTimer = 2.4f;
            var perfectScore = currentRound < maxRound ? PERFECT_SCORE * 2 : PERFECT_SCORE;
            LeanTween.value(0f, 1f, 1.8f).setOnComplete(() => 
            {
                AddScore(perfectScore);
                SingletonMonoBehaviour<AudioHub>.instance.Play("scoreAnnounceBig", 0f);
                appearScoreEffect.Activate(perfectScore, "Perfect", 2f, false);
                SingletonMonoBehaviour<EventController>.instance.resultsDisplay.UpdateDisplayedResult(score.ToString());
            });
        }
        else if(finishedAllRounds)
        {
            waitingForNextTurnTimer = 1.1f;
        }
    }

    public override void OnUpdate()
    {
        // Landing countdown; the round ends once it expires on the ground.
        if (landedTimer > 0f && !hasSuccess && !hasFailed)
        {
            if (athlete0.groundStatus == Athlete.GroundStatus.InAir)
            {
                landedTimer = 0f;
            }
            else
            {
                landedTimer -= Time.deltaTime;
                if (landedTimer <= 0f)
                {
                    ShowRoundTally();
                }
            }            
        }

        bool forceProceed = false;

        // Either limit ends the event, so clearing all targets in round 1 skips round 2.
        bool finished = currentRound >= maxRound || targets.Count <= 0;
        

        // When the wait expires, a finished event proceeds in the same frame, and otherwise the
        // tap indicator appears.
        if (waitingForNextTurn && waitingForNextTurnTimer > 0f && !hasFailed)
        {
            waitingForNextTurnTimer -= Time.deltaTime;
            if (waitingForNextTurnTimer <= 0f)
            {
                if (finished)
                {
                    forceProceed = true;
                }
                else
                {
                    tapIndicator.SetActive(true);
                }
            }
        }
        if (waitingForNextTurnTimer <= 0f && !hasSuccess && !hasFailed && waitingForNextTurn)
        {
            // Mouse release or the S key proceeds manually.
            if ((Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.S)) || forceProceed)
            {
                waitingForNextTurn = false;
                tapIndicator.SetActive(false);
                if (finished)
                {                                   
                    if (score >= qualifyGoal)
                    {
                        bool allTargetsHit = targets.Count == 0;
                        // The flag passed to Success is true only if no targets remain.
                        Success(allTargetsHit);
                    }
                    else
                    {
                        Fail();
                    }
                }
                else
                {
                    NextTurn();
                }
            }
        }

        // Arms the landing check once the start shot is fired and the athlete is grounded with
        // controls free. The landedTimer guard keeps it from re-arming every frame.
        if (!waitingForNextTurn && landedTimer <= 0f && athlete0.gun && athlete0.gun.startShotFired &&
            athlete0.onGround && !athlete0.controlsLocked)
        {
            OnSuccessfulLanding(false);
        }
    }

    private void NextTurn()
    {
        // Resets the player, unlocks controls, and replays the round-two start signal with its
        // sound.
        SingletonMonoBehaviour<EventController>.instance.ResetPlayer(true);
        athlete0.controlsLocked = false;
        roundScore = 0;
        SingletonMonoBehaviour<EventController>.instance.resultsDisplay.HideRoundScore();
        SingletonMonoBehaviour<EventController>.instance.eventPresentation.ShowHud();
        SingletonMonoBehaviour<EventController>.instance.startSignal.PlayState(StartSignal.State.round2);
        SingletonMonoBehaviour<AudioHub>.instance.Play("countdownGo", 0.4f);
    }

    /// <summary>
    /// Rejects hits while not ongoing, including between rounds. The shown label is picked at
    /// random, and only when the integer points are above zero.
    /// </summary>
    public bool TryTargetHit(ShootingTarget target)
    {
        if (!IsOngoing())
        {
            return false;
        }

        targets.Remove(target);
        AddScore(target.points);

        int score = (int)target.points;
        if (score > 0)
        {
            string[] names = new string[] { "击中", "很好", "酷", "爆炸", "靶心" };
            appearScoreEffect.Activate((int)target.points, names[UnityEngine.Random.Range(0, names.Length)], 0f, true);
        }

        return true;
    }

    /// <summary>
    /// Builds the target list lazily, once; ammo targets never count toward clearing or the maximum
    /// score.
    /// </summary>
    void FindTargets()
    {
        if (targets != null)
        {
            return;
        }

        var triggeringTargets = SingletonMonoBehaviour<EventController>.instance.course.GetComponentsInChildren<ShootingTarget>();
        targets = new List<ShootingTarget>();
        foreach(var t in triggeringTargets)
        {
            if (t as AmmoTarget != null)
            {
                continue;
            }
            targets.Add(t);
        }
    }

    protected override void SetQualifyGoal()
    {
        base.SetQualifyGoal();
        FindTargets();
        // The maximum is the base bonus plus all target points. For 130 target points, maxScore is
        // 140, and a negative base goal becomes floor(130 / 20) * 10 = 60.
        maxScore = PERFECT_SCORE;
        foreach(var t in targets)
        {
            maxScore += t.points;
        }
        if(qualifyGoal < 0)
        {
            qualifyGoal = Mathf.Floor((maxScore - PERFECT_SCORE) / 20f) * 10f;
        }
        // The level modifier adds 5 per step, capped at maxScore; gold equals maxScore.
        qualifyGoal += GameController.GetLevelModifier() * 5f;
        qualifyGoal = Mathf.Min(qualifyGoal, maxScore);
        goldGoal = maxScore;
    }

    public override float GetResultFactor()
    {
        SingletonMonoBehaviour<EventController>.instance.successScreen.SetMedalGoals(goldGoal.ToString());
        // A score of 100 with qualify 60 and gold 140 gives 0.5, clamped to 0.1 to 1.
        return Mathf.Clamp(Mathf.InverseLerp(qualifyGoal, goldGoal, score), 0.1f, 1f);
    }

    public override bool IsOngoing()
    {
        // Between rounds the event counts as paused, so TryTargetHit returns false.
        if (waitingForNextTurn)
        {
            return false;
        }

        return base.IsOngoing();
    }
}
