/*
 * Runs a high-jump event in which the bar starts at a static height, medals keep their offset from
 * the bar, and the first athlete's landing, the bar's movement and ground contact decide the
 * result. Update runs only after a one-second delay. It marks athletes passing over the bar and
 * fails the run if the bar moves. After a landing, it waits for the athlete to come to rest before
 * calling Success or Fail. Each success raises the shared start height by 0.5.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BraroNex.Utils;

public class HighJumpRules : EventRules {

	public Transform gate;
	public Transform bar;

	private Vector3 barStartPosition;
	/// <summary>
	/// Static, so it is shared by every instance and kept between runs; OnInit overwrites it only
	/// when qualifyGoal exceeds 0.1.
	/// </summary>
	public static float startHeight = 2;

	/// <summary>
	/// Set by Landed and cleared when Update settles the landing; while set, Update measures how
	/// long the athlete stays still.
	/// </summary>
	private bool hasLandedForResult = false;
	private float landedTimer;

	protected override void OnInit () {
        if( qualifyGoal > 0.1f )
            startHeight = qualifyGoal;

		FollowHighJumpHeight[] medals = SingletonMonoBehaviour<EventController>.instance.course.GetComponentsInChildren<FollowHighJumpHeight>();
		foreach( FollowHighJumpHeight medal in medals ) {
			// Offsets are recorded before the gate is set up and reapplied to the bar's position
			// afterwards, so medals keep the same height above the bar.
			medal.offsetFromBar = medal.transform.position.y - bar.position.y;
		}

		var gateScript = gate.GetComponent<HighJumpGate>();
		if (gateScript != null)
		{
			gateScript.Setup(startHeight);
		}
		else
		{
			Debug.Log("highJumpGateScript was NULL");
		}


		foreach( FollowHighJumpHeight medal in medals ) {
			Vector3 pos = medal.transform.position;
			pos.y = bar.position.y + medal.offsetFromBar;
            medal.transform.position = pos;
            PingPongMovement ppm = medal.GetComponent<PingPongMovement>();
            if( ppm ) {
                // pointAWorld follows the medal's new position.
                ppm.pointAWorld = pos;
            }
        }
        SingletonMonoBehaviour<EventController>.instance.SetDistanceMeter( 0, " m", true );

		athlete0.OnSuccessfulLanding += OnLanding;
        athlete0.alwaysForceForwardWhenCorrecting = false;
		// Update stays off until DelayedStartRoutine has recorded the bar's resting position.
		enabled = false;

		SingletonMonoBehaviour<EventController>.instance.cam.hasMaxX = true;
		SingletonMonoBehaviour<EventController>.instance.cam.speedZoomAmount += 1.5f;
		SingletonMonoBehaviour<EventController>.instance.cam.cameraOffset += Vector3.up * 1.2f;

		StartCoroutine( DelayedStartRoutine() );
	}

    /// <summary>
    /// Pro mode places a FlyingObstacle prefab, loaded from Resources and scaled to 0.8, at the
    /// origin of each ScrapSpawnPoint.
    /// </summary>
    protected override void ProCourse () {
        var courseTrans = SingletonMonoBehaviour<EventController>.instance.course.transform;
        var spawnPoints = new List<ScrapSpawnPoint>( courseTrans.GetComponentsInChildren<ScrapSpawnPoint>() );
        var count = spawnPoints.Count;
        var obstaclePrefab = Resources.Load<GameObject>( "CourseObjects/Obstacles/FlyingObstacle" );
        for( int i = 0; i < count; i++ ) {
            var spawnp = spawnPoints[i];
            var obstacle = Instantiate( obstaclePrefab, spawnp.transform );
            obstacle.transform.localScale *= 0.8f;
            obstacle.transform.localPosition = Vector3.zero;
        }
    }
    public override string GetFormattedQualification () {
        return GetFormattedResult( startHeight );
    }

    public override string GetFormattedResult ( float result ) {
        return result.ToString( "0.##" ) + "m";
    }

    void OnLanding( bool obj ) {
		Landed();
	}

	IEnumerator DelayedStartRoutine() {
		yield return new WaitForSeconds( 1 );	// otherwise can fail frame-0.
		barStartPosition = bar.position;
		enabled = true;
	}


	/// <summary>
	/// Landing is ignored while a result landing is pending or controls are locked. A landing short
	/// of the bar resets the stat, so a WinCondition gained earlier no longer counts.
	/// </summary>
	void Landed() {
		if( hasLandedForResult || athlete0.controlsLocked )			// already landed successfully
			return;
		if( athlete0.centerJoint.position.x < bar.position.x ) {
			athlete0.stat = Athlete.Stats.Default;	// only lose momentum when landing, not passing the bar
		}
		athlete0.controlsLocked = true;
		hasLandedForResult = true;
		landedTimer = 0;
	}

	void Update () {

		// evaluate two states, win-condition and fail-condition. Set athlete stat to win if its above and within, to
		// be able to prefer it in case of event-collisions

		Athlete[] athletes = SingletonMonoBehaviour<EventController>.instance.athletes;
		foreach( var athlete in athletes ) {
			// WinCondition is set for any athlete at or above bar height, from 0.1 before to 1.4
			// past the bar in x; it is never cleared here.
			if( athlete.transform.position.y >= bar.position.y && athlete.transform.position.x > bar.position.x - 0.1f && athlete.transform.position.x < bar.position.x + 1.4f ) {
				Debug.DrawLine( athlete.transform.position, new Vector3( athlete.transform.position.x, bar.position.y, athlete.transform.position.z ), Color.green );
				athlete.stat = Athlete.Stats.WinCondition;

			}
		}
        
       
			Debug.DrawLine( bar.position - Vector3.right, bar.position + Vector3.right );

		// The bar moving more than 0.1 from its start fails the jump; DelayedFail sets hasFailed
		// at once, so this fires only once.
		if( Vector3.Distance( bar.position, barStartPosition ) > 0.1f && !hasFailed && !hasSuccess ) {
			SingletonMonoBehaviour<AudioHub>.instance.Play( "highjumpBarFail", 0 );
			StartCoroutine( DelayedFail(0.5f) );
                SingletonMonoBehaviour<EventController>.instance.cam.FollowObjectUntilDeath( bar, false, Vector3.forward * -20, true, 2 );
		}

		if( hasLandedForResult ) {
			// Speed below 0.02 counts as still, and any movement resets the timer, so 0.3 seconds
			// of continuous rest are needed.
			if( athlete0.body.velocity.magnitude < 0.02f ) {
				landedTimer += Time.deltaTime;
			}
			else {
				landedTimer = 0;
			}

			if( landedTimer > 0.3f ) {			// landed
                athlete0.controlsLocked = true;
				hasLandedForResult = false;
				if( !hasFailed && athlete0.stat == Athlete.Stats.WinCondition ) {
					if( !hasSuccess ) {
							Success();
							startHeight += 0.5f;
					}
				}
				else {
					Fail( false );
					Debug.Log( "failed, ahlete stat: " + athlete0.stat );
					SingletonMonoBehaviour<AudioHub>.instance.Play( "crowdAww", 0 );
					athlete0.athleteAnimator.SetRagdollMode( true );
				}
			}
		}
		else if( !hasFailed && !hasSuccess && athlete0.onGround ) {
			// Without a result landing, touching ground past the bar fails the jump.
			if( athlete0.centerJoint.position.x > bar.position.x ) {
				Fail( false );
				athlete0.FallDown( true );
				athlete0.controlsLocked = true;
			}
		}

		if( athlete0.centerJoint.position.x < bar.position.x && !hasLandedForResult ) {
			// In the air the meter shows height capped at startHeight: with startHeight 2 and the
			// centre at 2.3, it shows 2.
			SingletonMonoBehaviour<EventController>.instance.SetDistanceMeter( athlete0.groundStatus == Athlete.GroundStatus.InAir ? Mathf.Min( athlete0.centerJoint.position.y, startHeight ) : 0, " m", true );
		}

		float normalMax = 4;
		if( athlete0.onGround ) {
			// Lerp clamps its parameter, so the ground speed cap is 4 from 15 units before the
			// bar, 2 within 5 units, and 3 at 10 units.
			athlete0.maxSpeed = Mathf.Lerp( 2, normalMax, (bar.position.x - athlete0.transform.position.x - 5) * 0.1f );
		}
		else {
			athlete0.maxSpeed = normalMax;
		}
	}


	/// <summary>
	/// hasFailed is set before the wait so Update does not start a second fail, and the realtime
	/// wait ignores Time.timeScale. This path shows the fail screen directly, without going through
	/// Fail.
	/// </summary>
	IEnumerator DelayedFail( float delay ) {
		hasFailed = true;
        athlete0.controlsLocked = true;
        yield return new WaitForSecondsRealtime( delay );
        SingletonOverScenes<CrowdControl>.instance.Fail();
        SingletonMonoBehaviour<EventController>.instance.ShowFail();
	}

    /// <summary>
    /// Pro mode and daily challenges each add 3, but not together. Qualification 2 in pro mode with
    /// level modifier 2 gives 2 + 3 + 1.5 = 6.5.
    /// </summary>
    protected override void SetQualifyGoal () {
        base.SetQualifyGoal();
        if( SingletonOverScenes<GameController>.instance ) {
            if( SingletonOverScenes<GameController>.instance.proMode )
                qualifyGoal += 3;
            else if( SingletonOverScenes<GameController>.instance.championship.isDailyChallenge )
                qualifyGoal += 3;
        }
        qualifyGoal += GameController.GetLevelModifier() * 0.75f;
        goldGoal = qualifyGoal;
    }
    

    /// <summary>
    /// a is the factor, and b is the smallest horizontal gap from the athlete's centre to a
    /// mattress. A landing over a mattress gives 1. Otherwise the factor drops 0.2 per unit of gap,
    /// so a gap of 2 gives 0.6, and 4.5 or more gives 0.1. With no mattresses, b stays 1000 and the
    /// factor is 0.1.
    /// </summary>
    public override float GetResultFactor() {
        SingletonMonoBehaviour<EventController>.instance.successScreen.SetMedalGoals( specialGoldCriteria );
        float a = 0.1f;
        float b = 1000;
        BarsMattress[] barsMattress = SingletonMonoBehaviour<EventController>.instance.course.GetComponentsInChildren<BarsMattress>();
        if (barsMattress != null)
        {
            Vector3 pos = athlete0.centerJoint.position;
            foreach( var trampoline in barsMattress ) {
                // The centre is moved to each mattress's height, so the bounds check does not
                // depend on the athlete's height.
                pos.y = trampoline.transform.position.y;
                Bounds bounds = trampoline.baseCollider.bounds;
                if( bounds.Contains( pos ) ) {
                    b = 0;
                    a = 1;
                    break;
                }
                else if( pos.x < bounds.center.x ) {
                    b = Mathf.Min( b, bounds.min.x - pos.x );
                }
                else {
                    b = Mathf.Min( b, pos.x - bounds.max.x );
                }
            }

            if( a < 1 ) {
                a = Mathf.Clamp( 1 - b / 5f, 0.1f, 1 );
            }
        }   
        
        return a;
    }

}
