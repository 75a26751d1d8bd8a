/*
 * Base class for event rules. Init stores the athletes and settles the qualification goal. It then
 * runs the pro-mode course hook, and finally the OnInit hook. Subclasses override these virtual
 * hooks to build and judge their event. Fail and Success each resolve the event at most once and
 * lock the first athlete's controls. TryEvaluateQualification turns a numeric result into one of
 * the two.
 */
using UnityEngine;
using BraroNex.Utils;

public class EventRules : MonoBehaviour {

	protected Athlete[] athletes;
	protected Athlete athlete0;

	public enum LandingPose { None, Nice }
	public enum StartPose { Running, Standing, SlowStart }

	public GameController.EventName eventScene;

    public string eventName = "???";
	public string instruction = "!!!";
    protected GameController.EventInfo eventDefinition;
    protected float qualifyGoal = -1;   // if >=0, disable instant success
    protected float goldGoal = -1;  // if can not be evaluated during gameplay, for instance collecting 8 medals or climbing the rope to 4 meters

    public bool lowerResultIsBetter { get; protected set; }
    protected bool hasFailed = false;
    protected bool hasSuccess = false;
    [HideInInspector()]
    public bool hasStarted = false;

    public string defaultLevel;

	public EventRules.StartPose startPose = StartPose.Running;
	public EventRules.LandingPose landingPose = LandingPose.None;

	public bool dailyIsCollectMedalCriteria = false;
	public GameObject specialGoldCriteria = null;
	public bool useTimer = false;

	public SlomoModule slomoModule { get; private set; }

	[HideInInspector()]
	public bool updateMinX = false;
	protected float minX;   // updates when update minX is true

	public bool skipGenericIntroTutorial = false;

	/// <summary>
	/// Order matters here. SetQualifyGoal runs before OnInit, so subclasses read the final goal.
	/// ProCourse runs before OnInit, so OnInit sees the changed course. athletes must hold at least
	/// one element.
	/// </summary>
	public void Init( Athlete[] athletes ) {
		this.athletes = athletes;
		this.athlete0 = athletes[0];
		if( GameController.IsInChampionship() ) {
            if( SingletonOverScenes<GameController>.instance.proMode ) {
                ProCourse();
            }
            eventDefinition = SingletonOverScenes<GameController>.instance.GetCurrentDefinition();
            SetQualifyGoal( eventDefinition.qualification );
            // In a daily challenge the goal becomes goldGoal, which subclasses set in their
            // SetQualifyGoal override; without an override it stays -1.
            if( SingletonOverScenes<GameController>.instance.championship.isDailyChallenge ) {
                qualifyGoal = goldGoal;
            }
		}
		else {
			Course course = SingletonMonoBehaviour<EventController>.instance.course;
			if( course )
				SetQualifyGoal( course.defaultQualifyGoal );
		}

        slomoModule = GetComponent<SlomoModule>();
        if( slomoModule )
            slomoModule.Init( athlete0 );

        OnInit();
    }
    protected virtual void ProCourse () { }
    protected virtual void OnInit () { }

    public virtual string GetFormattedQualification () {
        return "N/A";
    }

    public virtual void OnUpdate () {

    }

    /// <summary>
    /// Stores the raw qualification, then lets the override adjust qualifyGoal and goldGoal.
    /// </summary>
    void SetQualifyGoal( float qualification ) {
		this.qualifyGoal = qualification;
		SetQualifyGoal();
	}

    protected virtual void SetQualifyGoal () {

    }

    /// <summary>
    /// hasResult false shows the fail screen instead of a results screen built from GetResult.
    /// </summary>
    public virtual void Fail( bool hasResult = true ) {
        if( !hasFailed && !hasSuccess ) {
            if( hasResult ) {
                SingletonMonoBehaviour<EventController>.instance.ShowResults( GetResult(), false );
            }
            else { // no result to show, different screen needed
                SingletonMonoBehaviour<EventController>.instance.ShowFail();
            }
            hasFailed = true;
            athlete0.controlsLocked = true;
        }
    }
    protected virtual void Success( bool isPerfect = false ) {
        if( !hasFailed && !hasSuccess ) {
            SingletonMonoBehaviour<EventController>.instance.ShowResults( GetResult(), true );
            hasSuccess = true;
            athlete0.controlsLocked = true;
        }
    }

    public bool TryEvaluateQualification( float result, bool biggerThan = false ) {
        // considered failed if result isn't biggerThan, otherwise success
        if( qualifyGoal >= 0 && athletes.Length == 1 ) {
            bool success = false;
            if( biggerThan ) {
                success = result >= qualifyGoal;
            }
            else {
                success = result <= qualifyGoal;
            }

            if( success ) {
                Success();
            }
            else {
                Fail();
            }
            return true;
        }
        return false;
    }

    public virtual bool IsOngoing () {
        return hasStarted && !hasFailed && !hasSuccess;
    }

    public virtual bool SpecialStartSignal () {
        return false;   // can override the regular start safety signal, using for slingshot
    }

    public virtual float GetResultFactor () {
        return 0.1f;    // never success, minimum result factor
    }

    public virtual string GetResult () {
        return SingletonMonoBehaviour<EventController>.instance.distanceMeter.GetParsedText();
    }

    public virtual string GetFormattedResult ( float result ) {
        return result.ToString();
    }

    public virtual string GetLeaderboardId () {
        return eventScene.ToString();
    }

    /// <summary>
    /// minX only moves forward: with minX 6 and the athlete at x 20 it becomes 17, and it stays 17
    /// if the athlete later goes back.
    /// </summary>
    public float GetMinX () {
        if( updateMinX )
            minX = Mathf.Max( minX, athlete0.transform.position.x - 3 );
        return minX;
    }

}
