using System;
using UnityEngine;
using Xunit;

// Horizontal bars through the player's HorizontalBars set-up: hanging, swinging, letting go, flips, the bumper and the
// judged landing; then the rules' flip scoring, bar health and goals.
public class HorizontalBarsTests
{
    static Athlete Athlete
    {
        get { return EventTests.Athlete; }
    }

    static BarsRules Rules
    {
        get { return (BarsRules)EventController.instance.eventRules; }
    }

    static void Until(PlayerRun run, Func<Athlete, bool> done)
    {
        for (int i = 0; i < 300 && !done(Athlete); i++)
            run.Do("wait 0.017");
    }

    // After Go the athlete stays put; a shot jumps it onto the intro bar.
    static void Hang(PlayerRun run)
    {
        run.Do(EventTests.Go + "; wait 1");
        Assert.InRange(Athlete.transform.position.x, -1f, 1.5f);
        run.Do("hold P1Fire2 0.05");
        Until(run, a => a.groundStatus == Athlete.GroundStatus.Hanging);
    }

    // Four shots while swung forward (tilted 65-115 degrees) let go fast.
    static void Release(PlayerRun run)
    {
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(Athlete.GroundStatus.Hanging, Athlete.groundStatus);
            Until(run, a => a.transform.eulerAngles.z > 65f && a.transform.eulerAngles.z < 115f);
            run.Do("hold P1Fire2 0.05");
        }
        Assert.Equal(Athlete.GroundStatus.InAir, Athlete.groundStatus);
    }

    // The bar holds the athlete by a spring joint with the hands on it; the release backflips (+10); one more shot
    // flips forward over the bumper (+5, +30, then three flips) onto the mattress: 60 passes the goal of 50 and saves a
    // medal. A retry that only lets go lands 10 and fails.
    [Fact]
    public void SwingReleaseFlipsAndBumperPassAndLessFails()
    {
        using (var run = EventTests.Run("HorizontalBars"))
        {
            Hang(run);
            HangPoint bar = Rules.introBar.hangPoint;
            Assert.Same(Athlete.body, bar.GetComponent<SpringJoint>().connectedBody);
            run.Do("wait 0.2");
            Assert.InRange(Vector3.Distance(Athlete.athleteIK.lHandIkTarget.position, bar.transform.position), 0f, 0.8f);
            Release(run);
            run.Do("wait 0.3");
            Assert.True(bar.GetComponent<SpringJoint>() == null);
            Until(run, a => Mathf.Abs(Mathf.DeltaAngle(a.transform.eulerAngles.z, 0f)) < 30f);
            Assert.Contains("DistanceMeter: 10", run.Screen);
            run.Do("hold P1Fire2 0.05; wait 8");
            Assert.Contains("ResultText: 60", run.Screen);
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            Assert.Contains("GoldGoal: 100p", run.Screen);
            Assert.Equal(1, GamePlayer.SavedValues()["_.0"]);

            run.Do("tap SuccessRetryButton; wait 1");
            Hang(run);
            Release(run);
            run.Do("wait 6");
            Assert.Contains("ResultText: 10", run.Screen);
            Assert.Contains("FailText: FAILED", run.Screen);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // Turns the (kinematic) athlete by the given degrees, spinning forward (negative) or backward, 20 degrees a frame.
    static void Turn(PlayerRun run, float spin, float degrees)
    {
        Athlete.body.angularVelocity = new Vector3(0f, 0f, spin);
        for (float turned = 0f; turned < degrees; turned += 20f)
        {
            Athlete.transform.Rotate(0f, 0f, 20f * Mathf.Sign(spin));
            run.Do("wait 0.017");
        }
    }

    // A turn past 150 degrees and back under 30 scores a FLIP (+5) spinning forward and a BACKFLIP (+10) spinning
    // backward; turning back halfway voids it, and with the controls locked nothing scores.
    [Fact]
    public void FlipsScoreByDirectionOnlyWhenWholeAndUnlocked()
    {
        using (var run = EventTests.Run("HorizontalBars"))
        {
            run.Do(EventTests.Go);
            Athlete.body.isKinematic = true;
            Athlete.transform.position = new Vector3(0f, 10f, 0f);
            Turn(run, -1f, 360f);
            Assert.Contains("DistanceMeter: 5", run.Screen);
            Assert.Contains("ScoreName: FLIP", run.Screen);
            Turn(run, 1f, 360f);
            Assert.Contains("DistanceMeter: 15", run.Screen);
            Assert.Contains("ScoreName: BACKFLIP", run.Screen);
            Turn(run, -1f, 160f);
            Turn(run, 1f, 160f);
            Athlete.controlsLocked = true;
            Turn(run, -1f, 360f);
            Assert.Contains("DistanceMeter: 15", run.Screen);
        }
    }

    // Each let-go costs a bar one of its three points: at the last one it burns, at none it breaks: its hang point
    // leaves the hands' list and the scene, and the two halves fly off and are hidden.
    [Fact]
    public void BarBurnsAtItsLastPointAndBreaksAtTheThirdRelease()
    {
        using (var run = EventTests.Run("HorizontalBars"))
        {
            run.Do(EventTests.Go);
            HorizontalBar bar = GameObject.Find("Bar1").GetComponent<HorizontalBar>();
            HangPoint point = bar.hangPoint;
            Transform grip = point.transform;
            int bars = Athlete.athleteIK.barsList.Count;
            Assert.Contains(grip, Athlete.athleteIK.barsList);
            for (int release = 1; release <= 3; release++)
            {
                Assert.True(grip != null);
                Athlete.groundStatus = Athlete.GroundStatus.InAir;
                point.AttachAthlete(Athlete);
                Assert.Equal(Athlete.GroundStatus.Hanging, Athlete.groundStatus);
                run.Do("wait 0.2");
                point.DetachAthlete();
                run.Do("wait 0.1");
                Assert.Equal(release == 2, bar.barOnFireRenderer.gameObject.activeSelf);
                Assert.Equal(release == 2, bar.fireParticles[0].isPlaying);
            }
            Assert.True(grip == null);
            Assert.Equal(bars - 1, Athlete.athleteIK.barsList.Count);
            Assert.False(bar.barSetup.barBart1Group.isKinematic);
            run.Do("wait 2.5");
            Assert.False(bar.barSetup.barBart2Group.gameObject.activeSelf);
        }
    }

    // In a championship the goal is the event's plus 10 a level above the first and gold twice that, 10 less in pro;
    // pro makes the course's bars one-hit (burning from the start) and raises them.
    [Theory]
    [InlineData(false, "140p")]
    [InlineData(true, "130p")]
    public void ChampionshipGoalByLevelAndProMode(bool pro, string gold)
    {
        using (var run = EventTests.Run("HorizontalBars"))
        {
            GameController game = GameController.instance;
            game.isDecathlon = true;
            game.proMode = pro;
            var bars = new GameController.EventInfo { course = "HorizontalBars1", eventName = GameController.EventName.HorizontalBars, qualification = 50f };
            game.championship = new Championship { level = 3, events = new[] { bars } };
            UnityEngine.SceneManagement.SceneManager.LoadScene("HorizontalBars");
            run.Do("wait 1");
            Assert.Contains("QualificationText: 70pts", run.Screen);
            Rules.GetResultFactor();
            Assert.Equal(gold, EventController.instance.successScreen.goldGoalText.text);
            HorizontalBar bar = GameObject.Find("Bar1").GetComponent<HorizontalBar>();
            Assert.Equal(pro, bar.GetComponent<HorizontalBarSetting>().oneHit);
            Assert.Equal(pro, bar.barOnFireRenderer.gameObject.activeSelf);
            Assert.Equal(pro, bar.transform.position.y > 4.5f);
        }
    }
}
