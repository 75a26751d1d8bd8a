/*
 * Runs one event scene from setup to results. Awake gathers the athletes, cameras and EventRules;
 * Start loads the course, initialises the rules, locks every athlete and opens the chosen intro.
 * Picking a weapon arms all athletes. It then goes through an optional white flash, StartRoutine,
 * the start signal and Go, which unlocks controls and marks the rules as started. Update runs the
 * time-pause ramp, the Escape handling and the rules' per-frame update. The rules and UI call the
 * public methods for success, failure, pausing, restarting, saving bests and athlete deaths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using DalteRia;

public class EventController : SingletonMonoBehaviour<EventController>
{
    public enum IntroMode
    {
        None, GenericPanning, Tutorial
    }

    public enum MenuState { WeaponSelection, Main, Results }

    /// <summary>
    /// Being static, the mode outlives a scene reload; it is set to None once a weapon is picked,
    /// so a retry skips the intro and goes straight to the else branch in Start.
    /// </summary>
    public static IntroMode introMode = IntroMode.None;
    [System.NonSerialized] public StartSignal startSignal;
    public GameObject perfect;
    public Ammo ammo;
    public EventPresentation eventPresentation;
    public WeaponSelector weaponSelector;
    public GameObject normalQualificationContent;
    public GameObject medalQualificationContent;
    public QualificationDisplay qualificationDisplay;
    public Timer timer;
    public TextMeshPro distanceMeter;
    /// <summary>
    /// Last raw value given to SetDistanceMeter; GetNewBest uses it as the result when the rules
    /// use no timer.
    /// </summary>
    float unformattedDistance;
    public ScrapResults scrapResults;
    public Shaker cameraShake;
    [System.NonSerialized] public Athlete[] athletes;
    public Transform cameraCenter;
    [System.NonSerialized] public RunnerCamera cam;
    [System.NonSerialized] public IntroCamera introCamera;
    public IntroTutorial introTutorial { get; private set; }
    public float catchUpDistance = 15;
    public Rigidbody catchUpBody;
    public System.Action OnGo;
    [System.NonSerialized] public EventRules eventRules;
    public GetMedal getMedal;
    /// <summary>
    /// Time-pause state: Update lowers the time scale by timePauseDec each frame until the
    /// real-time deadline timePauseUntil, then raises it back to timeScaleBeforePause.
    /// </summary>
    bool timePause;
    float timePauseUntil;
    float timeScaleBeforePause;
    float timePauseDec;
    /// <summary>
    /// Start position of athletes[0], captured in Start and reused by every reset.
    /// </summary>
    Vector3 ahtleteDefaultPosition;
    [System.NonSerialized] public int scrapPicked = 0;
    [HideInInspector] public Course course;

    public FailScreen failScreen;
    public SuccessScreen successScreen;
    public DailyChallengeSuccess dailyChallengeSuccessScreen;
    public ResultsDisplay resultsDisplay;
    public GameObject resetButton;
    /// <summary>
    /// Time scale restored when the pause menu closes.
    /// </summary>
    float unpausedTimescale;
    public bool isPaused { get; private set; }
    public HudButtonsTransitioner hudButtons;
    public SpriteRenderer introFlashRenderer;
    /// <summary>
    /// Set at the go signal; the player's first shot afterwards switches to the in-game music.
    /// </summary>
    bool waitingForMusic;

    /// <summary>
    /// Selects the Escape key action; it begins as WeaponSelection, the enum's first value.
    /// </summary>
    MenuState menuState;

    protected override void OnAwake()
    {
        base.OnAwake();

        // athletes[0] is treated as the player everywhere else in this class.
        athletes = FindObjectsOfType<Athlete>();
        cam = Camera.main.GetComponentInParent<RunnerCamera>();
        introCamera = Camera.main.GetComponentInParent<IntroCamera>();
        introTutorial = GetComponent<IntroTutorial>();

        eventRules = FindObjectOfType<EventRules>();
        startSignal = FindObjectOfType<StartSignal>();
    }

    private void Start()
    {
        // The course is instantiated first, so course is assigned before the rules are initialised
        // and before maxX is read from it below.
        LoadLevel();

        if (!eventRules.useTimer) timer.enabled = false;
        eventRules.Init(athletes);
        qualificationDisplay.SetQualification(eventRules.GetFormattedQualification());

        foreach (var a in athletes)
        {
            a.controlsLocked = true;
        }
        ahtleteDefaultPosition = athletes[0].transform.position;

        if (!cameraShake) cameraShake = Camera.main.GetComponentInParent<Shaker>();
        if (!cameraCenter) cameraCenter = Camera.main.transform;

        if (course && course.maxX > 0)
        {
            cam.hasMaxX = true;
            cam.maxX = course.maxX;
        }

        SingletonOverScenes<MusicManager>.instance.PlayLobby();

        // Rules that skip the tutorial fall back to the panning intro.
        if (eventRules.skipGenericIntroTutorial && introMode == IntroMode.Tutorial) introMode = IntroMode.GenericPanning;

        if (introMode == IntroMode.GenericPanning)
        {
            introCamera.LoopPans();
            eventPresentation.Show(true, 0);
            weaponSelector.Activate(true);
        }
        else if (introMode == IntroMode.Tutorial)
        {
            // The tutorial camera sits 1.5 units lower unless the start pose is standing.
            float camHeight = -1.5f;
            if (eventRules.startPose == EventRules.StartPose.Standing) camHeight = 0;
            introTutorial.Begin(introCamera.camerasGroup, camHeight);
            weaponSelector.Activate(true);
        }
        else
        {
            introCamera.Stop();
            cam.enabled = true;
            eventPresentation.Show(false, 0);
            weaponSelector.Activate(false);
        }

        weaponSelector.OnSelectedWeapon += OnWeaponSelected;

        // A daily challenge judged by medals swaps the normal qualification panel for the medal
        // one.
        bool isDailyChampionship = GameController.IsInChampionship() && SingletonOverScenes<GameController>.instance.championship.isDailyChallenge;
        bool isDailyMedal = isDailyChampionship && eventRules.dailyIsCollectMedalCriteria;
        if (isDailyMedal)
        {
            normalQualificationContent.SetActive(false);
            medalQualificationContent.SetActive(true);
        }
    }

    void OnShoot(Bullet arg2)
    {
        if (waitingForMusic)
        {
            SingletonOverScenes<MusicManager>.instance.PlayIngame();
            waitingForMusic = false;
        }
    }

    private void OnWeaponSelected(WeaponData obj)
    {
        // The equipment mark is read from the save key "t" plus the weapon's save id, defaulting
        // to 1; a mark of 2 or more gives the fast ammo meter.
        int equipmentMark = Saving.GetValue<int>("t" + obj.equipmentSaveId, 1);
        // Every athlete gets the chosen gun: bots and other players fire it too.
        foreach (Athlete athlete in athletes)
        {
            athlete.LoadGun(obj.weaponResource, equipmentMark);
        }
        bool fastAmmoMeter = equipmentMark >= 2;
        athletes[0].ammoMeter.Show(true, fastAmmoMeter);

        hudButtons.ShowReset();

        eventPresentation.StartCourse();
        athletes[0].gun.OnFired += OnShoot;

        menuState = MenuState.Main;

        if (!SingletonOverScenes<MusicManager>.instance.IsClipPlaying(SingletonMonoBehaviour<MusicClips>.instance.ingame))
        {
            SingletonOverScenes<MusicManager>.instance.FadeOut(2);
            SingletonOverScenes<CrowdControl>.instance.StartAmbience();
        }
        // The mode is cleared before the flash, so later retries in this session skip the intro.
        if (introMode != IntroMode.None)
        {
            introMode = IntroMode.None;
            StartCoroutine(IntroFlashRoutine());
        }
        else
        {
            StartCoroutine(StartRoutine());
        }
    }

    /// <summary>
    /// Fades a white overlay in over 0.33 s, swaps from the intro camera to the runner camera and
    /// resets the player while hidden, fades out, waits 1 s and only then starts the course: about
    /// 1.66 s in total.
    /// </summary>
    IEnumerator IntroFlashRoutine()
    {
        float flashLength = 0.33f;
        introFlashRenderer.gameObject.SetActive(true);
        introFlashRenderer.color = new Color(1, 1, 1, 0);
        LeanTween.alpha(introFlashRenderer.gameObject, 1, flashLength);
        yield return new WaitForSeconds(flashLength);

        introCamera.Stop();
        cam.enabled = true;
        introTutorial.Stop();
        introTutorial.ShowHiddenObjects();
        athletes[0].ResetAtPosition(ahtleteDefaultPosition);
        LeanTween.alpha(introFlashRenderer.gameObject, 0, flashLength);
        yield return new WaitForSeconds(flashLength);
        introFlashRenderer.gameObject.SetActive(false);

        yield return new WaitForSeconds(1);

        StartCoroutine(StartRoutine());
    }

    public void ShowResults(string results, bool success)
    {
        bool isDailyChampionship = GameController.IsInChampionship() && SingletonOverScenes<GameController>.instance.championship.isDailyChallenge;
        resultsDisplay.Show(results, success, isDailyChampionship);
        HideHud();
    }

    void HideHud()
    {
        athletes[0].ammoMeter.Hide();
        eventPresentation.HideHud();
        hudButtons.HideAll();
    }

    public void SomeoneFinished(string text, bool add = false) { }

    void LoadLevel()
    {
        LoadLevel(eventRules.defaultLevel);
    }


    /// <summary>
    /// In a championship, the course named by the current definition replaces the argument. The
    /// lookup tries the scene's own subfolder first, then the root Courses folder. Non-pro mode
    /// randomises the course after loading. An empty name destroys the course already in the scene.
    /// </summary>
    public void LoadLevel(string levelName)
    {
        if (GameController.IsInChampionship())
        {
            levelName = SingletonOverScenes<GameController>.instance.GetCurrentDefinition().course.Trim();
        }

        if (!string.IsNullOrEmpty(levelName))
        {
            string subfolder = SceneManager.GetActiveScene().name + "/";
            GameObject courseResource = Resources.Load<GameObject>("Courses/" + subfolder + levelName);
            if (!courseResource)
            {
                courseResource = Resources.Load<GameObject>("Courses/" + levelName);
            }
            if (courseResource)
            {
                var existingCourses = FindObjectsOfType<Course>();
                for (int i = 0; i < existingCourses.Length; i++) //remove levels that already exist
                {
                    // DestroyImmediate removes old courses within this frame, whereas Destroy
                    // waits until the end of the frame, so the course found afterwards is the new
                    // one.
                    DestroyImmediate(existingCourses[i].gameObject);
                }

                var newCourse = Instantiate(courseResource);
                newCourse.name = levelName;
                course = newCourse.GetComponent<Course>();
                course.Load();

                if (!SingletonOverScenes<GameController>.instance.proMode)
                {
                    course.RandomizeStuff();
                }
            }
            else
            {
                Debug.LogError("No course for this scene named: " + levelName);
            }
        }
        else
        {
            course = FindObjectOfType<Course>();
            if (course)
            {
                Destroy(course.gameObject);
            }
        }
    }

    private void Update()
    {
        // Example from Reload, PauseTime(0.3, 0.1) at scale 1: each frame drops 0.1 down to 0
        // while within 0.3 real seconds, then climbs 0.1 per frame; reaching exactly the saved
        // scale ends the pause.
        if (timePause)
        {
            if (Time.realtimeSinceStartup <= timePauseUntil)
            {
                Time.timeScale = Mathf.Clamp(Time.timeScale - timePauseDec, 0, timeScaleBeforePause);
            }
            else
            {
                Time.timeScale = Mathf.Clamp(Time.timeScale + timePauseDec, 0, timeScaleBeforePause);
            }

            if (Time.timeScale == timeScaleBeforePause)
            {
                timePause = false;
            }
        }

        // Every left click while the selector is hidden reopens it and brings back the HUD.
        if (Input.GetMouseButtonDown(0) && !weaponSelector.isShowing)
        {
            ShowHiddenWeaponSelector();
        }

        // Escape is ignored while the gift view is open; it closes the pause menu first, otherwise
        // restarts in play or results, and during weapon selection exits to the map or reveals the
        // selector.
        if (Input.GetKeyDown(KeyCode.Escape) && !scrapResults.IsGiftViewOpen())
        {
            if (isPaused)
            {
                OnPauseClicked();
            }
            else if (menuState == MenuState.Main)
            {
                OnResetClicked();
            }
            else if (menuState == MenuState.Results)
            {
                OnResetClicked();
            }
            else if (menuState == MenuState.WeaponSelection)
            {
                if (weaponSelector.isShowing)
                {
                    OnExitClicked();
                }
                else
                {
                    ShowHiddenWeaponSelector();
                }
            }
        }
        // Rules update every frame after input handling, including while paused, since Update
        // still runs at time scale 0.
        eventRules.OnUpdate();
    }

    void ShowHiddenWeaponSelector()
    {
        weaponSelector.Show();
        eventPresentation.HideSplash();
        eventPresentation.Show(false, 0.5f); //show hud, minimap, etc
    }

    /// <summary>
    /// Plays the player's start animation, counts a daily attempt after 0.1 s, then waits 0.8 s
    /// more before the start signal.
    /// </summary>
    IEnumerator StartRoutine()
    {
        bool daily = GameController.IsInChampionship() && SingletonOverScenes<GameController>.instance.championship.isDailyChallenge;
        bool displayQualify = qualificationDisplay.gameObject.activeSelf;

        athletes[0].athleteAnimator.CourseStart();
        yield return new WaitForSeconds(0.1f);

        if (daily) Course.IncreaseAttemptsForCurrent();
        yield return new WaitForSeconds(0.8f);

        GoSignal();
    }

    void GoSignal()
    {
        waitingForMusic = true;

        // Rules with their own start signal go straight to Go; otherwise the scene's StartSignal
        // calls Go when done, and the shooting event starts it at round 1.
        if (!eventRules.SpecialStartSignal())
        {
            if (startSignal != null)
            {
                if (eventRules.eventScene == GameController.EventName.Shooting)
                {
                    startSignal.state = StartSignal.State.round1;
                }
                startSignal.Begin(Go);
            }
            else
            {
                Debug.Log("<color=red>startSignal not assigned. Please add it to the scene and assign it!</color>");
            }
        }
        else
        {
            Go();
        }
    }

    void Go()
    {
        // All athletes are unlocked together; the timer, the OnGo listeners and hasStarted follow,
        // and a non-standing start fires the player's gun at once.
        foreach (var a in athletes)
        {
            a.controlsLocked = false;
            a.gunButtHeld = false;
        }

        if (eventRules.useTimer) timer.enabled = true;
        if (OnGo != null) OnGo.Invoke();
        eventRules.hasStarted = true;
        if (eventRules.startPose != EventRules.StartPose.Standing)
        {
            athletes[0].gun.Fire();
        }
    }

    public void ShowSuccess(bool isPerfect = false)
    {
        if (isPerfect) perfect.SetActive(true);

        // Daily challenges show their own screen and hide the reset button; other events pass the
        // rules' result factor to the success screen.
        if (GameController.IsInChampionship() && SingletonOverScenes<GameController>.instance.championship.isDailyChallenge)
        {
            dailyChallengeSuccessScreen.Activate();
            resetButton.SetActive(false);
        }
        else
        {
            successScreen.Activate(eventRules.GetResultFactor());
        }

        if (SingletonMonoBehaviour<ReplayRecorderButton>.instance)
        {
            SingletonMonoBehaviour<ReplayRecorderButton>.instance.ShowAfterEvent();
        }
        hudButtons.ShowMovieButtonOnly();

        menuState = MenuState.Results;
    }

    public void ShowFail(bool hasResults = false)
    {
        // The state is set before the early return, so Escape works even when the fail screen is
        // already up; repeated calls do nothing more.
        menuState = MenuState.Results;

        if (failScreen.gameObject.activeSelf) return;
        failScreen.Activate();
        if (!hasResults) HideHud();

        //analytics
        if (GameController.IsInChampionship())
        {
            string eventName = "courseFailed";

            var d = new Dictionary<string, object>
            {
                { "courseName", course.name },
                { "eventType", eventRules.eventName },
                { "isDaily", SingletonOverScenes<GameController>.instance.championship.isDailyChallenge },
                { "failedBecauseOfResult", hasResults },
                { "result", this.eventRules.GetResult() }
            };
            Analytics.CustomEvent(eventName, d);
        }

        if (SingletonMonoBehaviour<ReplayRecorderButton>.instance)
        {
            SingletonMonoBehaviour<ReplayRecorderButton>.instance.ShowAfterEvent();
        }
        hudButtons.ShowMovieButtonOnly();
    }
    void OnDestroy()
    {
        // Returns time to normal speed, so a slowdown does not carry into the next scene.
        SingletonMonoBehaviour<TimeScaler>.instance.SetTimescale(1);
    }

    /// <summary>
    /// Example: 12.345 with the defaults reads "12.35 m"; the bars score call (75, "", false) reads
    /// "75". Monospace wraps the text in a TextMeshPro mspace tag.
    /// </summary>
    public void SetDistanceMeter(float distance = 0, string suffix = " m", bool decimals = true, bool monospace = false)
    {
        if (distanceMeter == null) return;
        string result = distance.ToString(decimals ? "0.00" : "0") + suffix;
        if (monospace)
        {
            result = "<mspace=0.9>" + result + "</mspace>";
        }
        distanceMeter.text = result;
        unformattedDistance = distance;
    }

    public void PauseTime(float duration = 0.1f, float timeDecSpeed = 1)
    {
        // A request made while a ramp is running is ignored.
        if (timePause) return;
        timePauseUntil = Time.realtimeSinceStartup + duration;
        timeScaleBeforePause = Time.timeScale;
        timePause = true;
        timePauseDec = timeDecSpeed;
    }

    public void ResetPlayer(bool readyStartPose = false)
    {
        athletes[0].ResetAtPosition(ahtleteDefaultPosition, readyStartPose);
    }

    public void ForceFail(bool stopCamera = false)
    {
        athletes[0].controlsLocked = true;
        if (stopCamera) cam.enabled = false;
        resultsDisplay.HideRoundScore();
        eventRules.Fail(false);
    }

    public void CreateScrapShrapnel(Vector3 pos, int amount = 2)
    {
        for (int i = 0; i < amount; i++)
        {
            var s = SingletonMonoBehaviour<ObjectCacher>.instance.GetObject<ScrapHoming>("ScrapHoming");
            s.transform.position = pos;
            s.Activate();
        }
    }

    public void Reload()
    {
        // Reload only works while the event is ongoing, and it triggers a gentle 0.3 s slowdown at
        // 0.1 per frame.
        if (!eventRules.IsOngoing()) return;
        athletes[0].ammoMeter.Reload();
        PauseTime(0.3f, 0.1f);
        SingletonMonoBehaviour<AudioHub>.instance.Play("reloadGun");
    }

    public void OnResetClicked()
    {
        GameController.RetryChosen();
        SingletonMonoBehaviour<EventController>.instance.eventRules.hasStarted = false;
        SingletonMonoBehaviour<SceneTransitioner>.instance.FadeOutToScene(SceneManager.GetActiveScene().name);
        SingletonOverScenes<MusicManager>.instance.PitchToNormal();
    }

    public void OnExitClicked()
    {
        SingletonMonoBehaviour<SceneTransitioner>.instance.FadeOutToScene("Map", eventRules.hasStarted);
        SingletonOverScenes<MusicManager>.instance.FadeOut(1.5f);
        SingletonOverScenes<CrowdControl>.instance.ExitEvent();
    }

    public void OnPauseClicked()
    {
        if (!isPaused)
        {
            // During a ramp, the pre-ramp scale is saved rather than the mid-ramp value, and the
            // ramp is cancelled so resuming restores full speed.
            if (timePause)
            {
                unpausedTimescale = this.timeScaleBeforePause;
                timePause = false;
            }
            else
            {
                unpausedTimescale = Time.timeScale;
            }
            isPaused = true;
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = unpausedTimescale;
            isPaused = false;
        }
        hudButtons.ShowPauseMenu(isPaused);
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Focus loss auto-pauses only during an ongoing event, when not already paused and outside
        // the editor; OnApplicationPause routes through here with the flag inverted.
        if (eventRules.IsOngoing() && !hasFocus && !isPaused && !Application.isEditor)
        {
            OnPauseClicked();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        OnApplicationFocus(!pauseStatus);
    }

    public void OnNextClicked()
    {
        if (GameController.IsInChampionship())
        {
            SingletonOverScenes<GameController>.instance.GotoNextScene(false);
        }
        else
        {
            SingletonMonoBehaviour<SceneTransitioner>.instance.FadeOutToScene(SceneManager.GetActiveScene().name);
        }
    }

    public bool GetNewBest(out string formattedBest)
    {
        float result = unformattedDistance;
        if (eventRules.useTimer) result = timer.time;

        // The key is "i" plus the hash of the event enum. The stored default is float.MaxValue or
        // MinValue depending on direction, so any finite first result counts as a new best.
        string levelKey = "i" + eventRules.eventScene.GetHashCode();
        float best = Saving.GetValue<float>(levelKey, eventRules.lowerResultIsBetter ? float.MaxValue : float.MinValue);
        bool isNewBest = false;
        //new best?
        if (eventRules.lowerResultIsBetter)
        {
            isNewBest = result < best;
        }
        else
        {
            isNewBest = result > best;
        }
        //saving new best
        if (isNewBest)
        {
            Saving.data.AddValue(levelKey, result);
            Saving.Save();
        }

        // Shows the new result if it is a best, otherwise the stored best.
        formattedBest = eventRules.GetFormattedResult(isNewBest ? result : best);
        if (Social.localUser.authenticated)
        {
            // Timed results and the two jump events are scaled by 100 before the cast to long
            // truncates them, so 9.58 is reported as about 958.
            if (eventRules.useTimer || eventRules.eventScene == GameController.EventName.HighJump || eventRules.eventScene == GameController.EventName.LongJump)
                result *= 100;
            Social.ReportScore((long)result, eventRules.GetLeaderboardId(), OnLeaderboardResponse);
        }
        return isNewBest;
    }

    void OnLeaderboardResponse(bool success)
    {

    }

    public void KillAthlete(Athlete athlete, Transform killer, bool explosionForce)
    {
        // The bool overload maps true to a force factor of 1 and false to 0.
        KillAthlete(athlete, killer, explosionForce ? 1 : 0);
    }

    public void KillAthlete(Athlete athlete, Transform killer, float explosionForceFactor)
    {
        StartCoroutine(KillRoutine(athlete, killer, explosionForceFactor));
        SingletonOverScenes<CrowdControl>.instance.Fail();
    }

    IEnumerator KillRoutine(Athlete athlete, Transform killer, float explosionForceFactor = 1)
    {
        cameraShake.Shake(0.1f, 0.1f);

        var deathHit = SingletonMonoBehaviour<ObjectCacher>.instance.GetObject<Transform>("DeathHit");
        deathHit.gameObject.SetActive(true);
        // The hit effect is placed halfway between the athlete's centre and the killer.
        deathHit.position = athlete.centerJoint.position + (killer.position - athlete.centerJoint.position) * 0.5f;

        athlete.Explode(explosionForceFactor);

        float pauseLength = 0.2f;
        // A step of 1.3 drops a time scale of 1 to 0 in one frame, freezing the moment for about
        // 0.2 s.
        SingletonMonoBehaviour<EventController>.instance.PauseTime(pauseLength, 1.3f);

        // Real-time waits are used because the time scale is near zero here, and scaled waits
        // would stall.
        yield return new WaitForSecondsRealtime(pauseLength);
        deathHit.gameObject.SetActive(false);
        // After the freeze, play runs at 0.3 speed for one real second before TimeScaler is asked
        // to return to 1.
        SingletonMonoBehaviour<TimeScaler>.instance.SetTimescale(0.3f);

        yield return new WaitForSecondsRealtime(1.0f);
        SingletonMonoBehaviour<TimeScaler>.instance.ChangeTimeScale(1, 0.5f);
    }
}
