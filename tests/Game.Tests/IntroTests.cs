using Xunit;

public class IntroTests
{
    // The logo splash: logos and "and" shown, then the menu once the 2 s hold and the fades are over.
    [Fact]
    public void LogoSplashLeadsToTheMenu()
    {
        using (var run = new PlayerRun("intro"))
        {
            run.Do("wait 1");
            Assert.Contains("scene: intro", run.Screen);
            Assert.Contains("AndText: and", run.Screen);
            run.Do("wait 3");
            Assert.Contains("scene: menu", run.Screen);
            Assert.DoesNotContain("AndText", run.Screen);
        }
    }

    // A tap removes the 2 s minimum, so the menu comes sooner.
    [Fact]
    public void TapShortensTheSplash()
    {
        using (var run = new PlayerRun("intro"))
        {
            run.Do("wait 0.6; tap IntroScreen; wait 0.9");
            Assert.Contains("scene: menu", run.Screen);
        }
        using (var run = new PlayerRun("intro"))
        {
            run.Do("wait 1.6");
            Assert.Contains("scene: intro", run.Screen);
        }
    }
}
