using System.Linq;
using UnityEngine;
using Xunit;

// Trick shooting through the player's Shooting set-up and its Shooting1 course: six targets (three of them gold), an
// ammo target; the goal outside championships is half the target points, 30, and the maximum 70.
public class ShootingTests
{
    // One shot per wait: fire, then let the athlete fly for the given seconds.
    static string Shots(params double[] waits)
    {
        return string.Join("; ", waits.Select(w => "hold P1Fire2 0.05; wait " + w.ToString(System.Globalization.CultureInfo.InvariantCulture)));
    }

    static TrickShootingRules Rules
    {
        get { return Object.FindObjectOfType<TrickShootingRules>(); }
    }

    // Round 1: three targets (10 each, with a praise) and the ammo target, which reloads the gun in the air; the tally
    // after landing; a tap starts round 2, whose shot at the last target is followed by the camera in slow motion;
    // every target down adds 10, 70 is the gold medal, and the three gold targets gave one scrap each (+10 new best).
    [Fact]
    public void TwoRoundsClearingEveryTargetWinGold()
    {
        using (var run = EventTests.Run("Shooting"))
        {
            run.Do(EventTests.Go);
            Assert.Contains("QualificationText: 30pts", run.Screen);
            Assert.Equal(6, Rules.targets.Count);
            run.Do(Shots(0.7, 0.7));
            Assert.Equal(6, EventTests.Athlete.GetBulletsLeft());
            run.Do(Shots(0.5));
            Assert.Contains("DistanceMeter: 30.00", run.Screen);
            Assert.Contains("ScoreNumber: +10", run.Screen);
            run.Do("wait 4");
            Assert.Contains("RoundScoreText: 30", run.Screen);
            Assert.Contains("RoundLabel: 会和得分", run.Screen);
            run.Do("tap NextTurnTap; wait 1");
            Assert.Equal(StartSignal.State.round2, EventController.instance.startSignal.state);
            Assert.DoesNotContain("RoundScoreText", run.Screen);
            run.Do(Shots(0.4, 0.2, 0.8, 0.2) + "; hold P1Fire2 0.05; wait 0.1");
            Assert.True(Time.timeScale < 1f);
            run.Do("wait 0.4; " + Shots(0.6) + "; wait 2");
            Assert.Contains("RoundScoreText: 70", run.Screen);
            Assert.Contains("RoundLabel: 最后得分", run.Screen);
            Assert.Contains("ScoreNumber: +10", run.Screen);
            Assert.Contains("ScoreName: Perfect", run.Screen);
            run.Do("wait 4");
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
            run.Do("wait 3");
            Assert.Contains("GoldHighlight: GOLD", run.Screen);
            Assert.Contains("GoldGoal: 70", run.Screen);
            Assert.Equal(3, GamePlayer.SavedValues()["_.0"]);
            Assert.Equal(13, GamePlayer.SavedValues()["b"]);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // The launch shot alone flies the athlete through two targets (20). A target hit between rounds (the rules wait for
    // the next turn) scores nothing and stays counted; S starts the next turn; 20 after two rounds is under the goal.
    [Fact]
    public void HitBetweenRoundsScoresNothingAndUnderTheGoalFails()
    {
        using (var run = EventTests.Run("Shooting"))
        {
            run.Do(EventTests.Go + "; " + Shots(4));
            Assert.Contains("RoundScoreText: 20", run.Screen);
            Rules.targets[0].GetComponent<Hitable>().HitInDirection(Vector3.right);
            run.Do("wait 2");
            Assert.Contains("DistanceMeter: 20.00", run.Screen);
            Assert.Equal(4, Rules.targets.Count);
            run.Do("key S; wait 1; " + Shots(4) + "; wait 3");
            Assert.Contains("FailText: FAILED", run.Screen);
            Assert.False(GamePlayer.SavedValues().ContainsKey("_.0"));
        }
    }

    // Every target down in round 1 pays 20 and ends the event at once, without a second round.
    [Fact]
    public void AllTargetsInRoundOnePayDoubleBonusAndEnd()
    {
        using (var run = EventTests.Run("Shooting"))
        {
            run.Do(EventTests.Go + "; hold P1Fire2 0.05");
            foreach (ShootingTarget target in Rules.targets.ToArray())
                target.GetComponent<Hitable>().HitInDirection(Vector3.right);
            run.Do("wait 0.1");
            Assert.Contains("DistanceMeter: 60.00", run.Screen);
            run.Do("wait 4");
            Assert.Contains("ScoreNumber: +20", run.Screen);
            Assert.Contains("ScoreName: Perfect", run.Screen);
            Assert.Contains("DistanceMeter: 80.00", run.Screen);
            run.Do("wait 2");
            Assert.Contains("ResultStatus: QUALIFIED", run.Screen);
        }
    }

    // Fired and standing on the ground with the controls free, the athlete has landed: the round's tally follows. (No
    // shot in this scene leaves the athlete standing, so the state is set directly.)
    [Fact]
    public void StandingOnTheGroundAfterFiringEndsTheRound()
    {
        using (var run = EventTests.Run("Shooting"))
        {
            run.Do(EventTests.Go);
            EventTests.Athlete.gun.startShotFired = true;
            run.Do("wait 1");
            Assert.True(EventTests.Athlete.onGround);
            Assert.Contains("RoundScoreText: 0", run.Screen);
        }
    }

    // Pooled shards that broke for a gold target take their own material again when they break for an ordinary one.
    [Fact]
    public void ReusedShardsOfAGoldTargetAreNotGold()
    {
        using (var run = EventTests.Run("Shooting"))
        {
            run.Do(EventTests.Go);
            ShootingTargetShards shards = ObjectCacher.instance.GetObject<ShootingTargetShards>("ShootTargetShards");
            Material[] own = shards.GetComponentsInChildren<Renderer>(true).Select(r => r.sharedMaterial).ToArray();
            shards.gameObject.SetActive(true);
            shards.BrakeObject(Vector3.zero, true);
            Assert.Same(Rules.goldTargetMaterial, shards.GetComponentInChildren<Renderer>().sharedMaterial);
            run.Do("wait 3");
            shards.gameObject.SetActive(true);
            shards.BrakeObject(Vector3.zero, false);
            Assert.Equal(own, shards.GetComponentsInChildren<Renderer>().Select(r => r.sharedMaterial));
        }
    }

    // In a championship each level above 1 raises the goal by 5, up to the maximum 70.
    [Fact]
    public void ChampionshipLevelRaisesTheGoalUpToTheMaximum()
    {
        foreach (var (level, goal) in new[] { (3, "40pts"), (20, "70pts") })
        {
            using (var run = EventTests.Run("map"))
            {
                run.Do("wait 0.5");
                var definitions = Resources.Load<ChampionshipDefinitions>("ChampionshipDefinitions");
                definitions.SetIds();
                Championship barcelona = definitions.GetAllChampionships()[2];
                barcelona.level = level;
                GameController.instance.StartDecathlon(barcelona);
                run.Do("wait 1.5");
                Assert.Equal("scene: Shooting", run.Screen.Split('\n')[0].Trim());
                Assert.Equal(goal, Rules.GetFormattedQualification());
            }
        }
    }
}
