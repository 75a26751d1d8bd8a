using System.Linq;
using UnityEngine;
using Xunit;

// Long jump through the player's LongJump set-up: the board at x 24, course LongJump1 (goal 10 m outside championships).
public class LongJumpTests
{
    static float Result(PlayerRun run)
    {
        string screen = run.Screen;
        int at = screen.IndexOf("ResultText: ") + 12;
        return float.Parse(screen.Substring(at, screen.IndexOf(" m", at) - at));
    }

    static string Layout()
    {
        return string.Join(" ", EventController.instance.course.GetComponentsInChildren<Transform>().Select(t => t.name + t.position));
    }

    static PlayerRun Championship(int zone, int index)
    {
        var run = EventTests.Run("map");
        run.Do("wait 0.5");
        var definitions = Resources.Load<ChampionshipDefinitions>("ChampionshipDefinitions");
        definitions.SetIds();
        GameController.instance.StartDecathlon(definitions.Zones[zone].champLocations[index].championship);
        run.Do("wait 1");
        return run;
    }

    // A shot on the ground just before the board, then two in the air. The length is the x past the board × 0.2 m, the
    // indicator gives the metres to the next obstacle, and once the athlete lies still a length over the goal passes
    // (bronze saved, gold at twice the goal); a retry with the second shot too early falls short, fails, keeps the medal.
    [Fact]
    public void JumpOverTheGoalSavesAMedalAndOneUnderItFails()
    {
        using (var run = EventTests.Run("LongJump"))
        {
            run.Do("wait 1; tap GoButton; wait 4.6; hold P1Fire2 0.1; wait 0.3");
            float x = EventTests.Athlete.transform.position.x;
            Assert.Contains("DistanceMeter: " + ((x - 24f) * 0.2f).ToString("0.00") + " m", run.Screen);
            Transform next = EventController.instance.course.transform.Cast<Transform>()
                .Where(t => !t.GetComponent<ScrapSpawnPoint>() && t.position.x >= x + 4f).OrderBy(t => t.position.x).First();
            Assert.Contains("NextObstacleDistance: " + (int)((next.position.x - x) * 0.2f) + "m", run.Screen);

            run.Do("wait 0.5; hold P1Fire2 0.1; wait 0.8; hold P1Fire2 0.1; wait 6");
            Assert.Contains("QualificationText: 10m", run.Screen);
            Assert.InRange(Result(run), 10f, 20f);
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            Assert.Contains("GoldGoal: 20m", run.Screen);
            Assert.Equal(1, GamePlayer.SavedValues()["_.0"]);

            run.Do("tap SuccessRetryButton; wait 2; tap GoButton; wait 4.6; hold P1Fire2 0.1; wait 0.7; hold P1Fire2 0.1; wait 0.8; hold P1Fire2 0.1; wait 6");
            Assert.InRange(Result(run), 5f, 10f);
            Assert.Contains("ResultStatus: NOT QUALIFIED", run.Screen);
            Assert.Contains("FailText: FAILED", run.Screen);
            Assert.Equal(1, GamePlayer.SavedValues()["_.0"]);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // Crossing the board on the ground without a shot knocks the athlete down, and the short slide fails.
    [Fact]
    public void RunningPastTheBoardWithoutJumpingFalls()
    {
        using (var run = EventTests.Run("LongJump"))
        {
            run.Do("wait 1; tap GoButton; wait 4.6");
            Assert.Equal(Athlete.GroundStatus.OnGround, EventTests.Athlete.groundStatus);
            run.Do("wait 0.4");
            Assert.True(EventTests.Athlete.transform.position.x > 24f);
            Assert.Equal(Athlete.GroundStatus.LyingDown, EventTests.Athlete.groundStatus);
            run.Do("wait 6");
            Assert.Contains("ResultStatus: NOT QUALIFIED", run.Screen);
        }
    }

    // The goal grows 5 m a championship level: Stockholm is level 3, so 10 m + 2 × 5 m.
    [Fact]
    public void GoalRisesFiveMetresALevel()
    {
        using (Championship(2, 0))
            Assert.Equal("20m", EventController.instance.qualificationDisplay.text.text);
    }

    // Five groups (0-2 blocks and a scrap crate each) follow the course; whatever the random state before, the same
    // championship and course give the same end (New York, loaded again), another championship (its id in the seed)
    // another end.
    [Fact]
    public void SeededEndIsTheSameForTheSameChampionshipAndCourse()
    {
        string first, again;
        using (var run = Championship(1, 1))
        {
            first = Layout();
            Assert.Equal(6, EventController.instance.course.GetComponentsInChildren<Hitable>().Length);
            Random.InitState(7);
            UnityEngine.SceneManagement.SceneManager.LoadScene("LongJump");
            run.Do("wait 1");
            again = Layout();
        }
        Assert.Equal(first, again);
        using (Championship(2, 0))
            Assert.NotEqual(first, Layout());
    }
}
