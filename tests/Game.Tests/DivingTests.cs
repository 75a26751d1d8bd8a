using System.Linq;
using UnityEngine;
using Xunit;

// The Diving event through the player's Diving set-up and its Diving1 course: the tower, the pools, the medals.
public class DivingTests
{
    // One shot from the tower: the arc passes two medals and ends in the middle pool.
    const string Dive = "hold P1Fire2 0.1; wait 6";
    // A second shot 0.4 s later: one medal on a short arc into the first pool (a medal's slow motion on the way).
    const string ShortDive = "hold P1Fire2 0.1; wait 0.4; hold P1Fire2 0.1; wait 14";
    // A second shot 0.8 s later: over all pools onto the concrete.
    const string LongDive = "hold P1Fire2 0.1; wait 0.8; hold P1Fire2 0.1; wait 5";

    static DivingRules Rules
    {
        get { return Object.FindObjectOfType<DivingRules>(); }
    }

    static object Saved(string key)
    {
        return GamePlayer.SavedValues()[key];
    }

    // Barcelona's third event is Diving1; the championship starts there from the map.
    static PlayerRun Barcelona(bool daily, int level, bool pro, out Championship barcelona)
    {
        PlayerRun run = EventTests.Run("map");
        run.Do("wait 0.5");
        var definitions = Resources.Load<ChampionshipDefinitions>("ChampionshipDefinitions");
        definitions.SetIds();
        barcelona = definitions.GetAllChampionships().First(c => c.screenName == "Barcelona");
        barcelona.isDailyChallenge = daily;
        barcelona.level = level;
        barcelona.medalValue = 1;
        GameController.instance.proMode = pro;
        GameController.instance.StartDecathlon(barcelona, 2);
        run.Do("wait 2");
        return run;
    }

    // The athlete stands on the 10 m tower and does not run; a dive collecting medals into a pool succeeds with the
    // medals' result (two: gold), the medals not picked turn gold; a dive onto the concrete kills and fails.
    [Fact]
    public void DiveIntoPoolSavesMedalAndOntoConcreteFails()
    {
        using (var run = EventTests.Run("Diving"))
        {
            run.Do(EventTests.Go);
            Assert.Equal(0f, EventTests.Athlete.transform.position.x);
            Assert.Equal(10f, EventTests.Athlete.transform.position.y, 2);
            run.Do(Dive);
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            Assert.Equal(3, Saved("_.0"));
            Assert.Equal(3, Saved("f"));
            CollectibleMedal missed = Object.FindObjectsOfType<CollectibleMedal>().Single(m => !m.picked);
            Assert.True(missed.gold.activeSelf);
            run.Do("tap SuccessRetryButton; " + EventTests.Go + "; " + LongDive);
            Assert.Contains("FailText: FAILED", run.Screen);
            Assert.False(EventTests.Athlete.enabled);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // From the map, a championship with no medal yet starts with the generic tutorial, which the diving rules skip:
    // Barcelona's Diving after Rome, one shot after GO dives into the middle pool and saves the medal.
    [Fact]
    public void FirstVisitFromTheMapSkipsTheTutorialAndQualifies()
    {
        using (var run = EventTests.Run("map", ("a", 1), ("_0.0.0", 1), ("_0.0.1", 1), ("_0.0.2", 1), ("_0.1.0", 1), ("_0.1.1", 1), ("_0.1.2", 1)))
        {
            run.Do("wait 3; tap Zone0; wait 2; tap 0.2 Barcelona; wait 1; tap EventIcon2; wait 11; tap Splash; wait 1; tap GoButton; wait 4.5; " + Dive);
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            Assert.Equal(3, Saved("_0.2.2"));
        }
    }

    // The tower stands at the goal: the course's 10 m, +10 m for each level above the first, +12 m in pro mode.
    [Theory]
    [InlineData(3, false, 30f)]
    [InlineData(2, true, 32f)]
    public void TowerHeightByLevelAndMode(int level, bool pro, float height)
    {
        using (Barcelona(false, level, pro, out _))
        {
            Assert.Equal(height, Rules.divingTower.position.y);
            Assert.Equal(height, EventTests.Athlete.transform.position.y, 2);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // The result factor is 0.1 and 0.5 more for each collected medal, at most 1.
    [Fact]
    public void ResultFactorByMedals()
    {
        using (var run = EventTests.Run("Diving"))
        {
            run.Do("wait 1");
            Assert.Equal(0.1f, Rules.GetResultFactor(), 4);
            Rules.SendMessage("OnCollectedMedal");
            Assert.Equal(0.6f, Rules.GetResultFactor(), 4);
            Rules.SendMessage("OnCollectedMedal");
            Rules.SendMessage("OnCollectedMedal");
            Assert.Equal(1f, Rules.GetResultFactor());
        }
    }

    // A daily challenge needs two collected medals: into a pool with one it fails, with two it is cleared.
    [Fact]
    public void DailyNeedsTwoMedals()
    {
        Championship barcelona;
        using (var run = Barcelona(true, 1, false, out barcelona))
        {
            run.Do("tap Splash; wait 1; tap GoButton; wait 4.5; " + ShortDive);
            Assert.Contains("FailText: FAILED", run.Screen);
            run.Do("tap FailRetryButton; " + EventTests.Go + "; " + Dive);
            Assert.Contains("ResultStatus: CHALLENGE CLEARED", run.Screen);
            Assert.Equal(-1, Saved("-" + barcelona.id + ".2"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
