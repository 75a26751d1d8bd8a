using UnityEngine;
using Xunit;

// The physics stand-in through the game's own code in the Hurdles scene.
public class PhysicsTests
{
    // A shot's recoil lifts the athlete's body off the track; it comes down onto the ground collider tagged "Ground".
    [Fact]
    public void RecoilLiftsTheAthleteWhoLandsOnTheGround()
    {
        using (var run = EventTests.Run("Hurdles"))
        {
            run.Do(EventTests.Go + "; hold P1Fire2 0.1");
            Athlete athlete = EventTests.Athlete;
            Assert.Equal(Athlete.GroundStatus.InAir, athlete.groundStatus);
            float top = 0f;
            for (int i = 0; i < 150 && athlete.groundStatus != Athlete.GroundStatus.OnGround; i++)
            {
                run.Do("wait 0.05");
                top = Mathf.Max(top, athlete.transform.position.y);
            }
            Assert.True(top > 3f);
            Assert.Equal(Athlete.GroundStatus.OnGround, athlete.groundStatus);
            Assert.True(Physics.Raycast(athlete.transform.position + Vector3.up, Vector3.down, out RaycastHit hit, 2f, LayerMask.GetMask("Ground")));
            Assert.Equal("Ground", hit.collider.tag);
            Assert.InRange(hit.distance, 0.9f, 1.2f);
        }
    }

    // An athlete lying on its side a unit below the track is put back with its center joint just above the ground,
    // not a joint's height higher.
    [Fact]
    public void AthleteBelowTheGroundIsPutBackOnIt()
    {
        using (var run = EventTests.Run("Hurdles"))
        {
            run.Do(EventTests.Go);
            Athlete athlete = EventTests.Athlete;
            athlete.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            athlete.transform.position += Vector3.down;
            run.Do("wait 0.02");
            Assert.InRange(athlete.centerJoint.position.y, 0f, 0.5f);
        }
    }

    // Running on without jumping, the athlete enters the hurdle's FailTrigger: the event fails, the trigger is removed
    // and the athlete falls apart.
    [Fact]
    public void RunningIntoAHurdleEntersItsFailTrigger()
    {
        using (var run = EventTests.Run("Hurdles"))
        {
            run.Do(EventTests.Go + "; wait 2");
            Assert.Null(GameObject.Find("Hurdle1"));
            RagdollTransition ragdoll = EventTests.Athlete.athleteAnimator.ragdollTransitionScript;
            Assert.True(ragdoll.RagdollIsDestroyed());
            Assert.All(ragdoll.fallApartCharacterJoints, joint => Assert.True(joint == null));
            Assert.Contains("FailText: FAILED", run.Screen);
        }
    }

    // A cached bullet, hidden when it was removed, shows its art again when it is fired once more.
    [Fact]
    public void RecycledCachedBulletShowsItsArt()
    {
        using (var run = EventTests.Run("Hurdles"))
        {
            run.Do("wait 1");
            Bullet bullet = Object.Instantiate(Resources.Load<Bullet>("Bullets/Bullet"), Vector3.up * 5f, Quaternion.LookRotation(Vector3.right));
            bullet.Activation(true);
            run.Do("wait 1");
            Assert.False(bullet.gameObject.activeSelf);
            bullet.gameObject.SetActive(true);
            bullet.Activation(true);
            Assert.True(bullet.bulletArt.activeSelf);
        }
    }

    // A raycast bullet jumps to what its ray hits; its trigger then meets the crate, which gets OnBulletHit and breaks
    // into scrap that flies to the athlete.
    [Fact]
    public void RaycastBulletHitsAHitable()
    {
        using (var run = EventTests.Run("Hurdles"))
        {
            run.Do(EventTests.Go);
            GameObject crate = GameObject.Find("Crate");
            Bullet bullet = Object.Instantiate(Resources.Load<Bullet>("Bullets/RayBullet"), crate.transform.position - Vector3.right * 5f, Quaternion.LookRotation(Vector3.right));
            bullet.Activation();
            Assert.Equal(crate.transform.position.x - 0.5f, bullet.transform.position.x, 3);
            run.Do("wait 0.1");
            Assert.Null(GameObject.Find("Crate"));
            run.Do("wait 1.5");
            Assert.Equal(3, EventController.instance.scrapPicked);
        }
    }

    // A Hitable that breaks when it hits the ground tilted: the crate dropped at 45 degrees breaks on the track.
    [Fact]
    public void TiltedHitableBreaksOnTheGround()
    {
        using (var run = EventTests.Run("Hurdles"))
        {
            run.Do("wait 0.5");
            GameObject crate = GameObject.Find("Crate");
            crate.GetComponent<Hitable>().dieIfHitGroundRotated = true;
            crate.transform.rotation = Quaternion.Euler(0f, 0f, 45f);
            crate.transform.position += Vector3.up * 3f;
            crate.AddComponent<Rigidbody>();
            run.Do("wait 2");
            Assert.Null(GameObject.Find("Crate"));
        }
    }
}
