/*
 * Slows time while the athlete is airborne and spins them around their center joint. Slow motion
 * ends on a shot, on locked controls or at a time limit. Init must be called first to link the
 * athlete and subscribe to its shots, and after slow motion ends a cooldown runs before IsReady
 * allows it again.
 */
using UnityEngine;

public class SlomoModule : MonoBehaviour
{
    public bool decelerateXOnShoot, extraForceWhenShoot;
    public bool isInSlomo { get; private set; }
    Athlete athlete;
    float slomoTimer, rotateSpeed;
    float slomoCooldown;
    public float slomoMaxDuration = 10, coolDownOnShot = 0.3f;

    public void Init( Athlete athlete)
    {
        this.athlete = athlete;
        this.athlete.OnShootWasOnGround += OnShoot;
    }

    /// <summary>
    /// A ground shot resets the cooldown to 0.1 s, and a shot during slow motion then overrides
    /// that with coolDownOnShot.
    /// </summary>
    void OnShoot( bool onGround, Bullet arg2)
    {
        if (onGround)
        {
            //rest of cooldown when hit ground
            slomoCooldown = 0.1f;
        }

        if (isInSlomo)
        {
            CancelSlomo( coolDownOnShot);
            if (decelerateXOnShoot)
            {
                // An impulse of 5 against the current horizontal direction, braking the athlete.
                float force = -5.0f;
                if (athlete.body.velocity.x < 0)
                {
                    force *= -1;
                }
                athlete.body.AddForce(Vector3.right * force, ForceMode.Impulse);
            }
            if (extraForceWhenShoot)
            {
                Vector3 dir = athlete.gun.transform.forward;
                // Recoil opposite the aim, 4 when aiming upward and 3 otherwise, with its
                // horizontal part removed.
                Vector3 force = dir * (dir.y > 0 ? -4.0f : -3.0f);
                force.x = 0;
                athlete.body.AddForce(force, ForceMode.Impulse);
            }
        }
    }

    public void StartSlomo()
    {
        if (isInSlomo || athlete.groundStatus != Athlete.GroundStatus.InAir || athlete.GetBulletsLeft() == 0)
        {
            return;
        }
        TimeScaler.instance.ChangeTimeScale(0.05f, 0.2f);
        isInSlomo = true;
        // Starts negative so the spin waits until rotateSpeed turns positive, after 2000 / 20000 =
        // 0.1 s of scaled time. It then grows until it is capped at 2500 degrees per second.
        rotateSpeed = -2000;
        slomoTimer = 0;
    }

    public bool IsReady()
    {
        return slomoCooldown <= 0;
    }

    void Update()
    {
        // The cooldown runs only outside slow motion and with controls unlocked, in scaled time.
        if (!isInSlomo && ! athlete.controlsLocked && ! IsReady() )
        {
            slomoCooldown -= Time.deltaTime;
        }
        if (isInSlomo)
        {
            // Unscaled, so slomoMaxDuration counts real seconds despite the slowed time scale.
            slomoTimer += Time.unscaledDeltaTime;

            if (athlete.controlsLocked || slomoTimer > slomoMaxDuration)
            {
                CancelSlomo();
            }
            else
            {
                rotateSpeed = Mathf.Min(rotateSpeed + Time.deltaTime * 20000, 2500);
                athlete.transform.RotateAround(athlete.centerJoint.position, Vector3.forward, -Mathf.Max(0, rotateSpeed) * Time.deltaTime);
            }
        }
    }

    public void CancelSlomo( float coolDown = 0f)
    {
        if (isInSlomo)
        {
            isInSlomo = false;
            TimeScaler.instance.ChangeTimeScale(1f, 0.5f);
            
            slomoCooldown = coolDown;
        }
    }
}
