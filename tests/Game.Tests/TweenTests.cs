using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TweenTests
{
    static Image Plane()
    {
        return FadeTransition.instance.fadePlane.GetComponent<Image>();
    }

    // The fade-out goes on while the game is paused, ends fully black and then calls its completion.
    [Fact]
    public void FadeOutRunsWhilePausedThenCompletes()
    {
        using (new FreshSave())
        {
            Engine.BuildScene(() => Persistent.BuildServices());
            Engine.Run(0.5f);
            int done = 0;
            Time.timeScale = 0f;
            FadeTransition.instance.FadeOut(() => done++);
            Engine.Run(0.15f);
            Assert.InRange(Plane().color.a, 0.2f, 0.8f);
            Assert.Equal(0, done);
            Engine.Run(0.2f);
            Assert.Equal(1f, Plane().color.a);
            Assert.Equal(1, done);
            Assert.True(Plane().gameObject.activeSelf);
        }
    }

    // The scene-opening fade-in waits its delay, then clears and hides the plane; a fade-out started
    // during a fade-in cancels it, so the fade-in never completes.
    [Fact]
    public void FadeInHidesThePlaneUnlessCancelled()
    {
        using (new FreshSave())
        {
            Engine.BuildScene(() => Persistent.BuildServices());
            Engine.Run(0.3f);
            Assert.True(Plane().gameObject.activeSelf);
            Assert.True(Plane().color.a > 0f);
            Engine.Run(0.1f);
            Assert.False(Plane().gameObject.activeSelf);
            Assert.Equal(0f, Plane().color.a);

            int done = 0;
            FadeTransition.instance.FadeIn(() => done++);
            Engine.Run(0.2f);
            FadeTransition.instance.FadeOut();
            Engine.Run(1f);
            Assert.Equal(0, done);
            Assert.True(Plane().gameObject.activeSelf);
            Assert.Equal(1f, Plane().color.a);
        }
    }
}
