using UnityEngine;
using Xunit;

// Record the verdict the rules hand to the result screen.
public class JudgedBars : BarsRules
{
    public string verdict;
    protected override void Success(bool isPerfect = false) { verdict = "pass"; }
    public override void Fail(bool hasResult = true) { verdict = "fail"; }
}

public class JudgedLongJump : TripleJumpRules
{
    public string verdict;
    protected override void Success(bool isPerfect = false) { verdict = "pass"; }
    public override void Fail(bool hasResult = true) { verdict = "fail"; }
}

public class RulesTests
{
    // An event's rules, one athlete and what their Init reads, the course goal given; the event
    // controller stays off, so the test runs the rules' update.
    static T Event<T>(float goal, out Athlete athlete) where T : EventRules
    {
        T rules = null;
        Athlete a = null;
        Engine.BuildScene(() =>
        {
            Camera cam = Scenes.MakeCamera("Camera", false, 5f);
            cam.gameObject.AddComponent<RunnerCamera>().cameraGroup = cam.transform;
            var controller = Scenes.Make<EventController>("EventController");
            controller.enabled = false;
            controller.course = Scenes.Make<Course>("Course");
            controller.course.defaultQualifyGoal = goal;
            GameObject body = Scenes.Make("Athlete");
            body.AddComponent<Rigidbody>().isKinematic = true;
            a = body.AddComponent<Athlete>();
            a.enabled = false;
            rules = Scenes.Make<T>("Rules");
            if (rules is JudgedBars bars)
            {
                Scenes.Make<BarsMattress>("Mattress");
                Scenes.Make<AudioHub>("AudioHub").soundEffectSlots = new SoundEffectSlot[0];
                bars.scoreAnnouncement = Scenes.Make<AppearScoreEffect>("Score");
                bars.scoreAnnouncement.scoreBoard = Scenes.Make("Board", bars.scoreAnnouncement.transform);
                bars.scoreAnnouncement.scoreNumberText = Scenes.Make<TMPro.TextMeshPro>("Number", bars.scoreAnnouncement.transform);
                bars.scoreAnnouncement.scoreNameText = Scenes.Make<TMPro.TextMeshPro>("Name", bars.scoreAnnouncement.transform);
            }
            if (rules is JudgedLongJump jump)
            {
                jump.startBoard = Scenes.Make("StartBoard").transform;
                jump.nextObstacleIndicator = Scenes.Make<NextObstacleIndicator>("NextObstacle");
                jump.nextObstacleIndicator.cam = cam;
                jump.nextObstacleIndicator.gameObject.SetActive(false);
                jump.obstaclePrefab = Scenes.Make("Obstacle");
                jump.scrapPickupPrefab = Scenes.Make("Scrap");
            }
        });
        Engine.Frame();
        rules.Init(new[] { a });
        athlete = a;
        return rules;
    }

    // Bars: a bumper hit scores 30; judged half a second after landing, a score above the goal
    // qualifies and one below does not.
    [Theory]
    [InlineData(20f, "pass")]
    [InlineData(40f, "fail")]
    public void BarsScoreIsJudgedAgainstTheGoal(float goal, string verdict)
    {
        using (new FreshSave())
        {
            Athlete athlete;
            var bars = Event<JudgedBars>(goal, out athlete);
            athlete.controlsLocked = false;
            bars.BumperHit();
            athlete.OnSuccessfulLanding(true);
            for (int i = 0; i < 20; i++)
            {
                Engine.Frame();
                bars.OnUpdate();
            }
            Assert.Null(bars.verdict);
            for (int i = 0; i < 20; i++)
            {
                Engine.Frame();
                bars.OnUpdate();
            }
            Assert.Equal(verdict, bars.verdict);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // Long jump: landing 60 units past the board is 12 m, judged once the athlete stands still; above
    // the goal qualifies, below does not.
    [Theory]
    [InlineData(10f, "pass")]
    [InlineData(15f, "fail")]
    public void JumpLengthIsJudgedAgainstTheGoal(float goal, string verdict)
    {
        using (new FreshSave())
        {
            Athlete athlete;
            var jump = Event<JudgedLongJump>(goal, out athlete);
            jump.hasStarted = true;
            athlete.transform.position = new Vector3(60f, 0f, 0f);
            athlete.groundStatus = Athlete.GroundStatus.InAir;
            jump.OnUpdate();
            Assert.Null(jump.verdict);
            athlete.groundStatus = Athlete.GroundStatus.OnGround;
            jump.OnUpdate();
            Assert.Equal(verdict, jump.verdict);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // The first map visit (no medals yet) gives each free-try weapon a try, saved where the weapon
    // manager reads it, so those weapons come loaded to the next event.
    [Fact]
    public void FirstMapVisitLoadsTheFreeTryWeapons()
    {
        using (var run = new PlayerRun("map"))
        {
            run.Do("wait 1");
            WeaponManager.instance.ResetReloads();
            Assert.NotEmpty(MapController.instance.freeTryWeapons);
            foreach (Gun gun in MapController.instance.freeTryWeapons)
            {
                WeaponData weapon = System.Array.Find(WeaponManager.instance.weapons, w => w.weaponResource == gun.name);
                Assert.False(weapon.alwaysReloaded);
                Assert.True(weapon.isLoaded, gun.name);
            }
        }
    }
}
