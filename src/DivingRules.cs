/*
 * Runs a diving event in which the athlete starts stationary on a tower placed at the
 * qualification height and must land in a pool. OnInit builds the course at runtime. It sorts the
 * pools by x, fills the gaps around them with ground colliders, and wires pool entry and ground
 * contact to the landing and failure handlers. Each frame, OnUpdate starts slow motion near medals
 * and before impacts. It then settles success or failure 0.8 seconds after the athlete enters a
 * pool. The count of collected medals drives the daily-challenge pass rule and the result factor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using BraroNex.Utils;
using Random = UnityEngine.Random;

public class DivingRules : EventRules {

    public Transform divingGroundPrefab;
    public Transform startingPoint;
    public Transform divingTower;
    public GameObject hangingFlag;

    /// <summary>
    /// Set on the first pool entry; it blocks later entries and makes OnGroundCollision ignore any
    /// contact afterwards.
    /// </summary>
    private bool landedInPool = false;
    public NextObstacleIndicator nextObstacleIndicator;

    /// <summary>
    /// Raised only by OnCollectedMedal; read by the daily-challenge pass rule in OnUpdate and by
    /// GetResultFactor.
    /// </summary>
    private int collectedMedals = 0;

    private float landedTime;
    /// <summary>
    /// Medals that can still trigger slow motion; OnUpdate removes each one once it has triggered
    /// or has been picked or destroyed, so each medal slows time at most once.
    /// </summary>
    private List<CollectibleMedal> slomoWhenClose;
    /// <summary>
    /// Limits the impact slow motion to a single trigger per run.
    /// </summary>
    private bool hasGroundSlomoed = false;

    protected override void OnInit () {
        // move tower to qualification goal
        Vector3 towerPosition = divingTower.position;
        // The tower's height equals the qualification goal, so a higher goal means a higher dive.
        towerPosition.y = qualifyGoal;
        divingTower.position = towerPosition;

        // make athlete stationary
        foreach( Athlete athlete in athletes ) {
            athlete.maxSpeed = 0;
            athlete.alwaysForceForwardWhenCorrecting = false;
            athlete.cantCorrect = true;
            athlete.yBelowGround = -10;
        }
        // Only the first athlete is wired to the gun and ground events and moved to the start
        // point.
        athlete0.OnShootWasOnGround += OnGunFired;
        athlete0.transform.position = startingPoint.position;
        // adjust camera to track height
        RunnerCamera cam = SingletonMonoBehaviour<EventController>.instance.cam;
        Vector3 camOffset = cam.speedCameraOffset;
        camOffset.x = 0;
        cam.speedCameraOffset = camOffset;
        cam.extraZoom = 5;
        cam.tiltGroup.localEulerAngles += new Vector3(10,0,1);

        // adjust minX so pools can't be shot past
        minX = 6;

        // order pools depending on position
        var pools = SingletonMonoBehaviour<EventController>.instance.course.GetComponentsInChildren<Pool>();
        List<Pool> poolList = new List<Pool>();
        // Insertion sort by x: each pool goes before the first listed pool with a larger x, or at
        // the end if none is larger, so equal x keeps arrival order. With pools at x 0 and 20
        // listed, a pool at 10 is inserted at index 1.
        foreach( var pool in pools ) {
            if( poolList.Count == 0 )
                poolList.Add( pool );
            else {
                var poolCount = poolList.Count;
                // The count is fixed before the loop and the loop breaks right after Insert, so a
                // newly added pool is never compared against itself.
                for( int i = 0; i < poolCount; i++ ) {
                    float x = pool.transform.position.x;
                    if( x < poolList[i].transform.position.x ) {
                        poolList.Insert( i, pool );
                        break;
                    }
                    if( i == poolCount - 1 )
                        poolList.Add( pool );
                }
            }
        }
        // place ground before each pool
        var poolListCount = poolList.Count;
        for( int i = 0; i < poolListCount; i++ ) {
            Pool pool = poolList[i];
            pool.OnAthleteEntersPool += OnEnterPool;
            // The first pool gets ground from x -30 up to its left edge, and each later pool gets
            // ground from the previous pool's right edge. Edges are centre plus or minus half the
            // x scale, so a pool at x 20 with scale 10 spans 15 to 25.
            float leftX = -30;
            if( i > 0 ) {
                var leftPoolTrans = poolList[i - 1].transform;
                leftX = leftPoolTrans.position.x + leftPoolTrans.localScale.x * 0.5f;
            }
            float rightX = pool.transform.position.x - pool.transform.localScale.x * 0.5f;
            AddGroundCollider( leftX, rightX );
        }
        // then add ground after the last pool until 100m or so
        var lastPoolTrans = poolList[poolList.Count - 1].transform;
        AddGroundCollider( lastPoolTrans.position.x + lastPoolTrans.localScale.x * 0.5f, 100 );

        athlete0.OnCollisionWithGround += OnGroundCollision;

        // set next indicator to target middle pool
        List<Transform> nextTargets = new List<Transform>() { poolList[poolList.Count / 2].transform };
        nextObstacleIndicator.Init( athlete0, 1f, true, nextTargets );

        // set distance meter units
        SingletonMonoBehaviour<EventController>.instance.SetDistanceMeter( qualifyGoal, " m", false, true );
        SingletonMonoBehaviour<EventController>.instance.eventPresentation.showDistanceMeter = false;

        // Copied into a list so OnUpdate can drop medals as they are used up.
        slomoWhenClose = new List<CollectibleMedal>( SingletonMonoBehaviour<EventController>.instance.course.GetComponentsInChildren<CollectibleMedal>() );

        if( qualifyGoal < 10 )
            hangingFlag.SetActive( false );
    }

    /// <summary>
    /// Pro-mode course change, run by EventRules.Init before OnInit. Pools are narrowed to at most
    /// 10 units wide. Every other direct child of the course is flipped vertically within its y
    /// range, and that range is stretched upward by 6.
    /// </summary>
    protected override void ProCourse () {
        var courseTrans = SingletonMonoBehaviour<EventController>.instance.course.transform;
        var count = courseTrans.childCount;
        List<Transform> childrenToMove = new List<Transform>();
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minY = float.MaxValue;
        float maxY = float.MinValue;
        for( int i = 0; i < count; i++ ) {
            var child = courseTrans.GetChild( i );
            if( child.GetComponent<Pool>() ) {
                Vector3 s = child.localScale;
                s.x = Mathf.Min( s.x, 10 );
                child.localScale = s;
            }
            else {
                var pos = child.position;
                if( pos.x < minX )
                    minX = pos.x;
                if( pos.x > maxX )
                    maxX = pos.x;
                if( pos.y < minY )
                    minY = pos.y;
                if( pos.y > maxY )
                    maxY = pos.y;
                childrenToMove.Add( child );
            }
        }

        float extra = 6;
        // factor is how much the y range stretches: a range from 0 to 10 becomes 0 to 16, giving
        // 1.6.
        float factor = ( maxY + extra - minY ) / (maxY - minY);
        count = childrenToMove.Count;
        for( int i = 0; i < count; i++ ) {
            Transform child = childrenToMove[i];
            var pos = child.position;

            // Inverting the lerp parameter turns the highest object into the lowest. With minY 0
            // and maxY 10, a child at 10 moves to 0, one at 0 moves to 16, and one at 5 moves to
            // 8.
            float yLerp = Mathf.InverseLerp( minY, maxY, pos.y );
            pos.y = Mathf.Lerp( minY, maxY + extra, 1 - yLerp );
            child.position = pos;

            PingPongMovement ppm = child.GetComponent<PingPongMovement>();
            if( ppm ) {
                // Only pointB.y is scaled by factor, and Awake is called again by hand after the
                // change.
                ppm.pointB.y *= factor;
                ppm.Awake();
            }
        }
    }
    /// <summary>
    /// Handler for every pool's entry event. The first entry stamps landedTime, which OnUpdate uses
    /// to settle the result 0.8 seconds later. It also locks controls, which stops the impact
    /// raycast in OnUpdate.
    /// </summary>
    private void OnEnterPool () {
        if( landedInPool || hasFailed ) return;
        landedInPool = true;
        landedTime = Time.time;
        athlete0.controlsLocked = true;

        slomoModule.CancelSlomo();
        SingletonMonoBehaviour<EventController>.instance.cam.extraZoom = -2;
    }

    /// <summary>
    /// Each collected medal bumps the count and turns every medal still in the course to gold.
    /// </summary>
    private void OnCollectedMedal () {
        collectedMedals++;

        var medals = SingletonMonoBehaviour<EventController>.instance.course.GetComponentsInChildren<CollectibleMedal>();
        foreach( var medal in medals ) {
            medal.TurnToGold();
        }

    }

    /// <summary>
    /// Builds one ground strip from leftX to rightX at y 0. The centre is the midpoint and the x
    /// scale is the width, so -30 to 10 gives a strip centred at -10 that is 40 wide.
    /// </summary>
    private void AddGroundCollider ( float leftX, float rightX ) {
        Transform eventTrans = SingletonMonoBehaviour<EventController>.instance.course.transform;
        // create ground collider for these
        var newGround = Instantiate( divingGroundPrefab );
        newGround.position = new Vector3( leftX + (rightX - leftX) * 0.5f, 0, 0 );
        newGround.localScale = new Vector3( rightX - leftX, 1, 1 );
        newGround.SetParent( eventTrans );
    }

    /// <summary>
    /// Once the event has started, firing marks the athlete not to land on his feet.
    /// </summary>
    private void OnGunFired ( bool wasOnGround, Bullet bullet ) {
        if( hasStarted ) {
            athlete0.dontLandOnFeet = true;
        }
    }

    // COORDINATION

    public override string GetFormattedQualification () {
        return GetFormattedResult( qualifyGoal );
    }

    public override string GetFormattedResult ( float result ) {
        // Concatenates the raw float, so 32 becomes "32m".
        return result + "m";
    }

    /// <summary>
    /// Medal slow motion only runs while falling. At most one medal is handled per frame: the first
    /// one destroyed, picked or reached is removed after the loop, since foreach cannot walk a list
    /// that is being changed.
    /// </summary>
    public override void OnUpdate () {
        if( athlete0.body.velocity.y < 0 ) {
            CollectibleMedal removeAfterTheseTwo = null;
            Vector3 athletePos = athlete0.transform.position;
            foreach( var medal in slomoWhenClose ) {
                if( !medal || medal.picked ) {
                    removeAfterTheseTwo = medal;
                    break;
                }

                Vector3 medalPos = medal.transform.position;

                // The box is 12 wide and centred on the medal, reaching from the medal's height to
                // 6 below it. An athlete 3 to the right of and 2 below a medal triggers it.
                if( athletePos.x > medalPos.x - 6 && athletePos.x < medalPos.x + 6 && athletePos.y < medalPos.y && athletePos.y > medalPos.y - 6 ) {
                    slomoModule.StartSlomo();
                    removeAfterTheseTwo = medal;
                    break;
                }
            }
            if( removeAfterTheseTwo ) {
                slomoWhenClose.Remove( removeAfterTheseTwo );
            }
        }

        // start slomo when about to hit the water, to verify that he didn't hit the concrete (if he's above it)
        if( !hasGroundSlomoed && !athlete0.controlsLocked ) {
            RaycastHit hit;
            LayerMask mask = LayerMask.GetMask( "Ground" );
            // The first cast looks 6 units ahead along the velocity for a Ground-tagged collider,
            // and the second looks for water within 6 units straight down. Slow motion starts only
            // with ground ahead and no water beneath.
            if( Physics.Raycast( athlete0.centerJoint.position, athlete0.body.velocity, out hit, 6, mask ) && hit.collider.tag == "Ground" ) {
                mask = LayerMask.GetMask( "Water" );
                if( !Physics.Raycast( athlete0.centerJoint.position, Vector3.down, out hit, 6, mask ) ) {
                    hasGroundSlomoed = true;
                    slomoModule.StartSlomo();
                }
            }
        }

        if( !hasSuccess && !hasFailed ) {
            // The hasSuccess and hasFailed guard makes this settle only once.
            if( landedInPool && Time.time > landedTime + 0.8f ) {
                // Only a championship daily challenge demands at least two medals; any other pool
                // landing succeeds.
                bool isGoldDiving = GameController.IsInChampionship() && SingletonOverScenes<GameController>.instance.championship.isDailyChallenge;
                if( isGoldDiving && collectedMedals < 2 ) {
                    // no/1 medal collected, fail
                    Fail();
                }
                else {
                    // 2 medals collected, done
                    Success();
                }
            }
        }
    }
    /// <summary>
    /// Ground contact before a pool landing kills the athlete and fails without a result screen.
    /// Contact after the outcome is decided, or after a pool landing, is ignored.
    /// </summary>
    private void OnGroundCollision () {
        if( hasFailed || hasSuccess ) {
            return;
        }
        if( landedInPool )
            return;

        SingletonMonoBehaviour<EventController>.instance.KillAthlete( athlete0, athlete0.centerJoint, 0.4f );
        Fail( false );
    }

    protected override void SetQualifyGoal () {
        base.SetQualifyGoal();
        // A base goal of 10 with level modifier 1 in pro mode gives 10 + 10 + 12 = 32. goldGoal
        // copies it, and EventRules.Init uses goldGoal as the goal in daily challenges.
        qualifyGoal += GameController.GetLevelModifier() * 10;
        if( SingletonOverScenes<GameController>.instance && SingletonOverScenes<GameController>.instance.proMode )
            qualifyGoal += 12;
        goldGoal = qualifyGoal;
    }

    public override float GetResultFactor () {
        SingletonMonoBehaviour<EventController>.instance.successScreen.SetMedalGoals( specialGoldCriteria );
        // 0 medals give 0.1, one gives 0.6, and two give 1.1, which is clamped to 1.
        float a = collectedMedals * 0.5f + 0.1f;
        return Mathf.Clamp01( a );
    }

}
