using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// What the event scenes share, through the player's event set-up and the Hurdles course.
public class EventTests
{
    // Weapon chosen, countdown, then Go fires the start shot: the athlete runs towards the first hurdle.
    internal const string Go = "wait 1; tap GoButton; wait 3";
    // A shot at x 7 jumps the first hurdle, one more in the air at x 18 clears the second; then past the finish line.
    static void Jumps(PlayerRun run)
    {
        foreach (float x in new[] { 7f, 18f })
        {
            while (Athlete.transform.position.x < x)
                run.Do("wait 0.02");
            run.Do("hold P1Fire2 0.1");
        }
        run.Do("wait 9");
    }

    internal static Athlete Athlete
    {
        get { return UnityEngine.Object.FindObjectOfType<Athlete>(); }
    }

    internal static PlayerRun Run(string scene, params (string key, int value)[] save)
    {
        EventController.introMode = EventController.IntroMode.None;
        var run = new PlayerRun(scene);
        foreach (var (key, value) in save)
            Saving.data.AddValue(key, value);
        Saving.Save();
        run.Player.Start(scene);
        return run;
    }

    static object Saved(string key)
    {
        return GamePlayer.SavedValues()[key];
    }

    static void StartChampionship(PlayerRun run, bool daily)
    {
        run.Do("wait 0.5");
        var definitions = Resources.Load<ChampionshipDefinitions>("ChampionshipDefinitions");
        definitions.SetIds();
        Championship athens = definitions.GetAllChampionships()[0];
        athens.isDailyChallenge = daily;
        GameController.instance.StartDecathlon(athens);
    }

    // A success outside championships: gold by the time, medal through Course, the gain in "f", best in "i0", scrap;
    // Next plays the event again, and the same medal again adds nothing to "f".
    [Fact]
    public void SuccessSavesMedalBestAndScrapAndNextReplays()
    {
        using (var run = Run("Hurdles"))
        {
            run.Do(Go);
            Jumps(run);
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            Assert.Contains("GoldHighlight: GOLD", run.Screen);
            Assert.Contains("NewBest: NEW BEST!", run.Screen);
            Assert.Equal(3, Saved("_.0"));
            Assert.Equal(3, Saved("f"));
            Assert.Equal(10, Saved("b"));
            Assert.InRange((float)Saved("i0"), 3f, 6f);
            run.Do("tap SuccessNextButton; wait 1");
            Assert.Contains("GoButton: GO", run.Screen);
            run.Do(Go);
            Jumps(run);
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            Assert.Equal(3, Saved("f"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void PauseStopsTimeRetryReloadsExitGoesToMap()
    {
        using (var run = Run("Hurdles"))
        {
            run.Do(Go + "; tap PauseButton");
            float x = Athlete.transform.position.x;
            run.Do("wait 1");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(x, Athlete.transform.position.x);
            Assert.Contains("PauseText: PAUSED", run.Screen);
            run.Do("tap PauseButton; wait 0.2");
            Assert.True(Athlete.transform.position.x > x);
            run.Do("tap ResetButton; wait 1");
            Assert.Equal(1, GameController.instance.retries);
            Assert.Contains("GoButton: GO", run.Screen);
            run.Do("tap ExitButton; wait 1");
            Assert.Contains("scene: map", run.Screen);
        }
    }

    // The on-screen gun button fires once per tap; six shots empty the handgun, a seventh shows NO AMMO, landing refills.
    [Fact]
    public void GunButtonFiresUntilEmptyAndLandingRefills()
    {
        using (var run = Run("Hurdles"))
        {
            run.Do(Go);
            for (int i = 0; i < 6; i++)
                run.Do("tap GunButton; wait 0.2");
            Assert.Equal(0, Athlete.GetBulletsLeft());
            Assert.Equal(Athlete.GroundStatus.InAir, Athlete.groundStatus);
            run.Do("tap GunButton");
            Assert.Contains("NoAmmoText: NO AMMO", run.Screen);
            run.Do("wait 0.8");
            Assert.Equal(6, Athlete.GetBulletsLeft());
        }
    }

    // Reload by scrap costs less at level 2; no video to watch; a gun kit levels the gun up (dialog "yes") and gives
    // free tries; the unpaid store sells nothing; Go loads the chosen gun and spends a free try.
    [Fact]
    public void WeaponChoiceReloadLevelUpBuyAndFreeTries()
    {
        using (var run = Run("Hurdles", ("f", 1), ("b", 40), ("u41", 1), ("t2", 2)))
        {
            run.Do("wait 1; tap Shotgun; wait 1; tap ReloadVideoButton; wait 0.5");
            Assert.Contains("ReloadCost: 20", run.Screen);
            Assert.DoesNotContain("GoButton", run.Screen);
            run.Do("tap ReloadScrapButton; wait 0.5");
            Assert.Equal(20, Saved("b"));
            Assert.Contains("GoButton: GO", run.Screen);
            run.Do("tap LevelUpButton; answer yes; wait 0.5");
            Assert.Equal(3, Saved("t2"));
            Assert.Equal(0, Saved("u41"));
            Assert.Equal(3, Saved("n2"));
            Assert.Contains("WeaponLevel: 3", run.Screen);
            run.Do("tap MachineGun; wait 1; tap BuyButton; wait 0.5");
            Assert.Equal(0, Saved("e3"));
            Assert.Contains("WeaponName: -MACHINE GUN-", run.Screen);
            run.Do("tap Shotgun; wait 1; tap GoButton; wait 0.5");
            Assert.IsType<Shotgun>(Athlete.gun);
            Assert.Equal(2, Saved("n2"));
        }
    }

    // The next button moves the choice to the following weapon: the slider scrolls to it, it alone is highlighted, and
    // every item stays in the list.
    [Fact]
    public void NextButtonMovesTheChoiceAlongTheList()
    {
        using (var run = Run("Hurdles", ("f", 1)))
        {
            run.Do("wait 1");
            WeaponSelectItem[] items = UnityEngine.Object.FindObjectsOfType<WeaponSelectItem>();
            WeaponSelector.instance.NextButton();
            run.Do("wait 1");
            Assert.Contains("WeaponName: -SHOTGUN-", run.Screen);
            Assert.All(items, item => Assert.True(item.gameObject.activeInHierarchy));
            Assert.Equal(new[] { "Shotgun" }, items.Where(item => item.iconHolder.transform.localScale.x > 1.2f).Select(item => item.GetName()));
            run.Do("tap MachineGun; wait 1");
            Assert.Contains("WeaponName: -MACHINE GUN-", run.Screen);
        }
    }

    // A championship course that is not found leaves the event without a course; the rest of the set-up still runs,
    // so Go starts the run.
    [Fact]
    public void MissingCourseStillSetsUpTheEvent()
    {
        using (var run = Run("map"))
        {
            run.Do("wait 0.5");
            var definitions = Resources.Load<ChampionshipDefinitions>("ChampionshipDefinitions");
            definitions.SetIds();
            Championship athens = definitions.GetAllChampionships()[0];
            athens.events[0].course = "NoSuchCourse";
            GameController.instance.StartDecathlon(athens);
            EventController.introMode = EventController.IntroMode.None;
            run.Do("wait 1.5; " + Go);
            Assert.Null(EventController.instance.course);
            Assert.True(Athlete.transform.position.x > 1f);
        }
    }

    // From a championship: the tutorial jump, then the splash with name and instruction; a tap brings the weapon
    // choice; running into the hurdle fails with the fail analytics; a retry skips the intro, and after the last event
    // Next goes to the map.
    [Fact]
    public void ChampionshipTutorialFailThenSuccessGoesToMap()
    {
        TextWriter error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        using (var run = Run("map"))
        {
            StartChampionship(run, false);
            run.Do("wait 1.5");
            Assert.True(Athlete.transform.position.x < -10f);
            run.Do("wait 8.5");
            Assert.Contains("SplashName: HURDLES", run.Screen);
            Assert.Contains("InstructionText: - Shoot to jump the hurdles -", run.Screen);
            Assert.InRange(Athlete.transform.position.x, -2f, -1f);
            run.Do("tap Splash; wait 1; tap GoButton; wait 8");
            Assert.Contains("FailText: FAILED", run.Screen);
            Assert.Contains("Analytics: courseFailed courseName=Hurdles1", log.ToString());
            run.Do("tap FailRetryButton; " + Go);
            Jumps(run);
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            Assert.Equal(3, Saved("_0.0.0"));
            run.Do("tap SuccessNextButton; wait 1");
            Assert.Contains("scene: map", run.Screen);
        }
        Console.SetError(error);
    }

    // A daily challenge qualifies on the gold time and stores the event as cleared (-1) with its own success screen.
    [Fact]
    public void DailyChallengeSuccessStoresTheClear()
    {
        using (var run = Run("map"))
        {
            StartChampionship(run, true);
            run.Do("wait 10; tap Splash; wait 1; tap GoButton; wait 4.5");
            Jumps(run);
            Assert.Contains("ResultStatus: CHALLENGE CLEARED", run.Screen);
            Assert.Contains("DailyText: DAILY CHALLENGE CLEARED", run.Screen);
            Assert.DoesNotContain("SuccessNextButton", run.Screen);
            Assert.Equal(-1, Saved("-0.0.0"));
        }
    }
}
