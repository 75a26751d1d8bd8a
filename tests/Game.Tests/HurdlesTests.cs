using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The Hurdles course through the player's Hurdles set-up: the slow-motion save, springboard and cannon; the medal by
// the time; the goal by the championship's level and the mirrored pro course.
public class HurdlesTests
{
    static Athlete Athlete
    {
        get { return EventTests.Athlete; }
    }

    static bool InCannon
    {
        get { return Athlete.groundStatus == Athlete.GroundStatus.Kinematic; }
    }

    static void Until(PlayerRun run, Func<bool> done)
    {
        for (int i = 0; i < 3000 && !done(); i++)
            run.Do("wait 0.02");
    }

    static void ShootAt(PlayerRun run, float x)
    {
        Until(run, () => Athlete.transform.position.x >= x);
        run.Do("hold P1Fire2 0.1");
    }

    static object Saved(string key)
    {
        return GamePlayer.SavedValues()[key];
    }

    // On a system whose culture writes a decimal comma, the timer's monospace tag still reads 0.9.
    [Fact]
    public void TimerTagKeepsItsDecimalPointInACommaCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using (var run = EventTests.Run("Hurdles"))
            {
                run.Do(EventTests.Go);
                Assert.StartsWith("<mspace=0.9>", EventController.instance.timer.text.text);
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    // A shot at x 11 clears the first hurdle but the fall heads into the hanging saw: slow motion starts. Left alone
    // the athlete dies on the saw. A shot in the slow motion ends it and throws the athlete back and down, under the
    // saw, onto the springboard that throws it into the cannon; a shot fires it over the rest. The time is the result.
    [Fact]
    public void SlowMotionSavesTheFallTowardsTheSawAndTheCannonFiresToTheFinish()
    {
        using (var run = EventTests.Run("Hurdles"))
        {
            run.Do(EventTests.Go);
            ShootAt(run, 11f);
            Until(run, () => Time.timeScale < 0.1f);
            Assert.InRange(Athlete.transform.position.x, 24f, 28f);
            Until(run, () => EventController.instance.failScreen.gameObject.activeSelf);
            Assert.Contains("FailText: FAILED", run.Screen);

            run.Do("wait 1; tap FailRetryButton; " + EventTests.Go);
            ShootAt(run, 11f);
            Until(run, () => Time.timeScale < 0.1f);
            run.Do("wait 0.2; hold P1Fire2 0.1; wait 0.6");
            Assert.Equal(1f, Time.timeScale);
            Until(run, () => InCannon);
            Assert.InRange(Athlete.transform.position.x, 36f, 38f);
            run.Do("wait 0.5; hold P1Fire2 0.1; wait 3");
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            Assert.Contains("ResultText: " + Timer.ConvertToReadable(EventController.instance.timer.time), run.Screen);
            Assert.Equal(3, Saved("_.0"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    // Outside championships the goal is the course's 30 s: 5 s under it is gold, up to 2.5 s under it silver, slower
    // bronze, and slower than the goal still qualifies. One shot at x 7 lands before the springboard, which throws
    // the athlete into the cannon; waiting there runs the timer on. Silver after gold keeps gold and adds no medal.
    [Fact]
    public void MedalByTheTimeWaitedInTheCannon()
    {
        using (var run = EventTests.Run("Hurdles"))
        {
            foreach (var (shotAt, factor) in new[] { (20f, 1f), (24.5f, 0.5f) })
            {
                run.Do(EventTests.Go);
                ShootAt(run, 7f);
                Until(run, () => InCannon && EventController.instance.timer.time >= shotAt);
                run.Do("hold P1Fire2 0.1; wait 3");
                Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
                Assert.Contains("GoldGoal: 25:00", run.Screen);
                Assert.InRange(EventController.instance.eventRules.GetResultFactor(), factor, factor + 0.49f);
                Assert.Equal(3, Saved("_.0"));
                Assert.Equal(3, Saved("f"));
                run.Do("tap SuccessRetryButton; wait 1");
            }
        }
    }

    // The landing from the shot at x 7 skids the athlete towards the springboard: the skid is heard at once, not at a
    // fraction. In the cannon with an empty gun a shot breaks it and drops the athlete out; a second empty shot within
    // the cannon's 0.2 s delay breaks nothing more.
    [Fact]
    public void LandingSkidIsHeardAndAnEmptyGunBreaksTheCannonOnce()
    {
        using (var run = EventTests.Run("Hurdles"))
        {
            run.Do(EventTests.Go);
            ShootAt(run, 7f);
            Until(run, () => Athlete.groundStatus == Athlete.GroundStatus.LyingDown);
            run.Do("wait 0.3");
            Assert.InRange(Athlete.GetComponent<AthletLandDirt>().skidAudio.volume, 0.5f, 0.8f);
            Until(run, () => InCannon);
            for (int i = 0; i < 6; i++)
                Athlete.ammoMeter.Shoot();
            run.Do("hold P1Fire2 0.05; wait 0.05; hold P1Fire2 0.05; wait 1");
            Assert.Equal(Athlete.GroundStatus.InAir, Athlete.groundStatus);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // A championship's goal loses a second a level: Tokyo (level 4) asks 27 s. In pro mode the course is mirrored, its
    // scrap spawn points get flying obstacles, the pro-only homing hurdle stays, the standard-only balloon goes and the
    // cannon spins.
    [Fact]
    public void ChampionshipGoalByLevelAndTheMirroredProCourse()
    {
        using (var run = EventTests.Run("map"))
        {
            run.Do("wait 0.5");
            var definitions = Resources.Load<ChampionshipDefinitions>("ChampionshipDefinitions");
            definitions.SetIds();
            GameController.instance.proMode = true;
            GameController.instance.StartDecathlon(definitions.GetAllChampionships()[7]);
            run.Do("wait 10; tap Splash; wait 1");
            Assert.Contains("QualificationText: 27:00", run.Screen);
            Assert.Equal(55f, GameObject.Find("Hurdle1").transform.position.x);
            Assert.Equal(37f, GameObject.Find("Saw").transform.position.x);
            Assert.All(UnityEngine.Object.FindObjectsOfType<ScrapSpawnPoint>(), p => Assert.NotNull(p.GetComponentInChildren<FailTrigger>()));
            Assert.Null(GameObject.Find("Balloon"));
            Assert.NotNull(GameObject.Find("HomingHurdle"));
            Assert.NotNull(GameObject.Find("Cannon").GetComponent<RotationAnimator_RunGun>());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
