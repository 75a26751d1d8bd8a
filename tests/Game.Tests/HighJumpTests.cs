using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The High Jump event through the player's HighJump set-up, played from a championship as the game reaches it.
public class HighJumpTests
{
    // Splash, weapon choice and countdown; then one shot from standing flies over a 2 m bar onto the mattress.
    const string Go = "wait 10; tap Splash; wait 1; tap GoButton; wait 4.5";
    const string Shot = "hold P1Fire2 0.05";

    static PlayerRun Start(string championship, int eventIndex, bool pro = false, bool daily = false)
    {
        PlayerRun run = EventTests.Run("map");
        run.Do("wait 0.5");
        var definitions = Resources.Load<ChampionshipDefinitions>("ChampionshipDefinitions");
        definitions.SetIds();
        Championship c = definitions.GetAllChampionships().First(x => x != null && x.screenName == championship);
        c.isDailyChallenge = daily;
        GameController.instance.proMode = pro;
        GameController.instance.StartDecathlon(c, eventIndex);
        return run;
    }

    static HighJumpRules Rules
    {
        get { return Object.FindObjectOfType<HighJumpRules>(); }
    }

    static object Saved(string key)
    {
        return GamePlayer.SavedValues()[key];
    }

    // Rome's third event: the bar at the 2 m goal is cleared and the athlete lies still on the mattress: qualified with
    // the bar height, gold for the mattress, the medal saved; the next bar is half a metre higher.
    [Fact]
    public void ClearingTheBarOntoTheMattressWinsGold()
    {
        using (var run = Start("Rome", 2))
        {
            run.Do(Go + "; " + Shot + "; wait 6");
            Assert.Equal(2f, Rules.bar.position.y, 3);
            Assert.Contains("ResultText: 2.00 m", run.Screen);
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            Assert.Contains("GoldHighlight: GOLD", run.Screen);
            Assert.Contains("LAND ON THE MATTRESS", run.Screen);
            Assert.Equal(3, Saved("_0.1.2"));
            Assert.Equal(3, Saved("f"));
            Assert.Equal(2.5f, HighJumpRules.startHeight);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // Played as a scene, outside a championship: the course's 2 m bar, cleared with one shot.
    [Fact]
    public void PlayedAsASceneJumpsTheCoursesGoal()
    {
        using (var run = EventTests.Run("HighJump"))
        {
            run.Do("wait 1; tap GoButton; wait 4.5; " + Shot + "; wait 6");
            Assert.Contains("ResultText: 2.00 m", run.Screen);
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // Three quick shots bring the athlete down onto the bar: it falls, the fail sound plays, the camera follows the bar
    // and the fail screen waits half a second. Standing on the ground past the bar also fails, at once.
    [Fact]
    public void KnockingTheBarOrStandingPastItFails()
    {
        using (var run = Start("Rome", 2))
        {
            run.Do(Go + "; " + Shot + "; wait 0.3; " + Shot + "; wait 0.35; " + Shot);
            Vector3 rest = Rules.bar.position;
            while (Vector3.Distance(Rules.bar.position, rest) <= 0.1f)
                run.Do("wait 0.02");
            run.Do("wait 0.1");
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "highjumpBarFail");
            Assert.DoesNotContain("FailText", run.Screen);
            run.Do("wait 0.5");
            Assert.Contains("FailText: FAILED", run.Screen);
            Assert.InRange(EventController.instance.cam.transform.position.y, -0.5f, 1f);
        }
        using (var run = Start("Rome", 2))
        {
            run.Do(Go);
            EventTests.Athlete.transform.position = new Vector3(16f, 0f, 0f);
            run.Do("wait 0.05");
            Assert.Contains("FailText: FAILED", run.Screen);
            Assert.Equal(2f, Rules.bar.position.y, 3);
        }
    }

    // The goal rises 0.75 m a championship level; pro or daily add 3 m once, not twice; the scrap medal keeps its
    // height over the bar.
    [Fact]
    public void BarHeightByLevelAndMode()
    {
        foreach (var (daily, height) in new[] { (false, 2.75f), (true, 5.75f) })
            using (var run = Start("Los Angeles", 1, daily, daily))
            {
                run.Do("wait 10");
                Assert.Equal(height, Rules.bar.position.y, 3);
                Assert.Equal(height + 1.5f, Object.FindObjectOfType<FollowHighJumpHeight>().GetComponent<PingPongMovement>().pointAWorld.y, 3);
            }
    }

    // Pro: the bar at 5 m with flying obstacles at the spawn points; a later second shot clears it but lands past the
    // mattress: the result factor falls 0.2 a metre from its edge, here to bronze, saved under the pro key.
    [Fact]
    public void ProBarClearedPastTheMattressGivesLessByDistance()
    {
        using (var run = Start("Rome", 2, pro: true))
        {
            run.Do(Go);
            Assert.Equal(5f, Rules.bar.position.y, 3);
            Assert.Equal(2, Object.FindObjectsOfType<ScrapSpawnPoint>().Count(p => p.GetComponentInChildren<FailTrigger>()));
            run.Do(Shot + "; wait 0.9; " + Shot + "; wait 6");
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            float edge = Object.FindObjectOfType<BarsMattress>().baseCollider.bounds.max.x;
            float factor = Rules.GetResultFactor();
            Assert.Equal(1f - (EventTests.Athlete.centerJoint.position.x - edge) / 5f, factor, 3);
            Assert.InRange(factor, 0.1f, 0.5f);
            Assert.Equal(1, Saved("_0.1.2p"));
        }
    }
}
