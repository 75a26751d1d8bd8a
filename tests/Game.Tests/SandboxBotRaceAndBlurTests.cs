using UnityEngine;
using Xunit;

// The ragdoll-running sandbox, the Hurdles race with a bot, and the event background blur driven by the menu's
// setting.
public class SandboxBotRaceAndBlurTests
{
    // A pushes the runner right up to its top speed with the camera following; at rest the camera turns back by the
    // camera group's own yaw (10 degrees); W toggles a free ragdoll, E one pinned
    // to the body, D goes limp.
    [Fact]
    public void SandboxRunnerRunsAndRagdollsByKeys()
    {
        using (var run = new PlayerRun("sandbox"))
        {
            var runner = Object.FindObjectOfType<GalnefenPlayer>();
            var body = runner.GetComponent<Rigidbody>();
            RagdollTransition ragdoll = runner.ragdollTransitionScript;
            var track = Object.FindObjectOfType<GalnefenBuildTrack>();
            var cam = Object.FindObjectOfType<GalnefenCamera>();
            cam.cameraGroup.localRotation = Quaternion.Euler(0f, 10f, 0f);
            run.Do("wait 0.5");
            Assert.InRange(Mathf.DeltaAngle(0f, cam.transform.eulerAngles.y), -10f, -5f);
            Assert.Equal(50, track.transform.childCount);
            Assert.Equal(102f, track.groundBoxCollider.size.z);

            run.Do("hold A 2");
            Assert.InRange(runner.transform.position.x, 12f, 20f);
            Assert.InRange(body.velocity.x, 9f, 10.5f);
            Assert.True(runner.playerAnimation["Run"].weight > 0.9f);
            Assert.True(cam.transform.position.x > runner.transform.position.x + 2f);
            Assert.True(cam.cameraGroup.localPosition.z < -20f);

            run.Do("key W");
            Assert.True(ragdoll.isRagdoll && !ragdoll.fixedToAthlete && body.isKinematic);
            run.Do("wait 1");
            Assert.True(ragdoll.pelvisTransform.position.x > runner.transform.position.x + 2f);
            run.Do("key W; wait 1");
            Assert.False(ragdoll.isRagdoll || body.isKinematic);
            Assert.Equal(ragdoll.pelvisTransform.position.x, runner.transform.position.x, 1);

            run.Do("key E");
            Assert.True(ragdoll.isRagdoll && ragdoll.fixedToAthlete && !body.isKinematic);
            Assert.NotNull(ragdoll.pelvisTransform.GetComponent<ConfigurableJoint>());
            run.Do("key D");
            Assert.True(ragdoll.isRagdoll && !ragdoll.fixedToAthlete && body.isKinematic);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // Lanes switched off take no part; the bot gets the chosen gun, runs its lane while the idle player falls at the
    // first obstacle, and takes first place at the finish line: the player would come second.
    [Fact]
    public void BotRunsBesideThePlayerAndTakesFirstPlace()
    {
        EventController.introMode = EventController.IntroMode.None;
        using (var run = new PlayerRun("HurdlesBot"))
        {
            run.Do("wait 1; tap GoButton; wait 12");
            Athlete[] athletes = EventController.instance.athletes;
            Athlete bot = GameObject.Find("Bot").GetComponent<Athlete>();
            Assert.Equal(new[] { "Athlete", "Bot" }, System.Array.ConvertAll(athletes, a => a.name));
            Assert.False(GameObject.Find("PlayerSelector").GetComponent<PlayerSelector>().athletes[2].gameObject.activeSelf);
            Assert.True(bot.GetComponent<RunnerAI>().enabled);
            Assert.False(athletes[0].GetComponent<RunnerAI>().enabled);
            Assert.Equal(athletes[0].gun.name, bot.gun.name);
            Assert.Contains("FailText: FAILED", run.Screen);

            var rules = (RunningRules)EventController.instance.eventRules;
            Assert.True(bot.transform.position.x > rules.finishX);
            Assert.True(bot.controlsLocked);
            Assert.True(athletes[0].transform.position.x < rules.finishX);
            Assert.Equal(-1, rules.OnCrossedFinishLine(bot));
            Assert.Equal(2, rules.OnCrossedFinishLine(athletes[0]));
            Assert.Empty(Engine.Exceptions);
        }
    }

    // Blur on (the default): the background camera renders into the texture shown on the plane at the main camera's
    // far end, with the low-generation material. Turned off in the menu's settings: no texture, no plane.
    [Fact]
    public void MenuBlurSettingSwitchesTheEventBackgroundBlur()
    {
        EventController.introMode = EventController.IntroMode.None;
        using (var run = new PlayerRun("Hurdles"))
        {
            run.Do("wait 0.5");
            var blur = Object.FindObjectOfType<BlurRenderTextureImageEffectNoBlit>();
            Assert.True(blur.enabled);
            Assert.Same(blur.camRenderTexture, blur.GetComponent<Camera>().targetTexture);
            Assert.True(blur.renderPlane.gameObject.activeSelf);
            Assert.Same(blur.lowMaterial, blur.bgPlaneRenderer.sharedMaterial);
            Assert.Equal(Camera.main.farClipPlane - 1f, blur.renderPlane.localPosition.z);

            run.Player.Start("menu");
            run.Do("wait 1; tap SettingsButton; wait 1; tap BlurToggle");
            Assert.Equal(false, GamePlayer.SavedValues()["v"]);
            run.Player.Start("Hurdles");
            run.Do("wait 0.5");
            blur = Object.FindObjectOfType<BlurRenderTextureImageEffectNoBlit>();
            Assert.False(blur.enabled);
            Assert.Null(blur.GetComponent<Camera>().targetTexture);
            Assert.False(blur.renderPlane.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
