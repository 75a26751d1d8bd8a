/*
 * A cannon that captures one Athlete entering its trigger. It cancels slow motion, makes the
 * athlete kinematic and hidden, zooms the camera and pins the athlete in place each LateUpdate.
 * The athlete's next shot from the ground fires it along the cannon's up axis, snapped to 22.5
 * degree steps unless freeRotation is set. Running out of ammo instead releases it with no launch
 * after 0.2 s. Both paths unsubscribe the events and clear the captured athlete, so the cannon can
 * take another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cannon : MonoBehaviour, ICourseObjectComponent
{
    private Athlete athlete;

    public bool startPingPongOnEnter;
    private PingPongMovement pingPong;

    public bool freeRotation;

    CannonVisuals cannonVisualsScript;

    private void Start()
    {
        if (startPingPongOnEnter)
        {
            pingPong = GetComponent<PingPongMovement>();
            if (pingPong != null) pingPong.enabled = false;
            else Debug.Log("<color=orange>no PingPongMovement found but startPingPongOnEnter was true</color>");
        }
        cannonVisualsScript = GetComponent<CannonVisuals>();
    }

    private void OnTriggerEnter(Collider other)
    {
        // While an athlete is held, further trigger contacts are ignored.
        if (athlete)
        {
            return;
        }
        athlete = other.GetComponent<Athlete>();

        if (athlete)
        {
            // Slow motion is cancelled through the rules' slomo module when there is one,
            // otherwise through RunningRules if those are the active rules.
            SlomoModule slomoModule = SingletonMonoBehaviour<EventController>.instance.eventRules.slomoModule;

            if (slomoModule)
            {
                slomoModule.CancelSlomo(0.3f);
            }
            else
            {
                RunningRules r = SingletonMonoBehaviour<EventController>.instance.eventRules as RunningRules;
                if (r) r.CancelSlomo(0.3f);
            }



            athlete.SetKinematic(true);
            // Both exit paths start from these two handlers, and each handler removes both
            // subscriptions again.
            athlete.OnShootWasOnGround += OnShoot;
            athlete.gun.OnNoAmmo += OnShootNoAmmo;

            SingletonMonoBehaviour<EventController>.instance.cam.extraZoom = 10f;

            if (startPingPongOnEnter)
            {
                if (pingPong)
                {
                    pingPong.enabled = true;
                    pingPong.randomStartPosition = false;
                }
            }

            cannonVisualsScript.Enter();
            athlete.SetBodyVisibility(false);
            athlete.GetComponent<AthleteAnimator>().EnterCannon();
            athlete.gunButtHeld = false;

            SingletonMonoBehaviour<AudioHub>.instance.Play("cannonEnter");
        }
    }

    void OnShootNoAmmo()
    {
        StartCoroutine(DelayedDestroy());
    }

    IEnumerator DelayedDestroy()
    {
        yield return new WaitForSeconds(0.2f);

        if (athlete)
        {
            athlete.SetKinematic(false);
            athlete.AddForce(Vector3.zero, ForceMode.Impulse, true);
            athlete.OnShootWasOnGround -= OnShoot;
            athlete.gun.OnNoAmmo -= OnShootNoAmmo;

            SingletonMonoBehaviour<AudioHub>.instance.Play("cannonBreak");

            CannonShoot(false);
        }

    }

    private void OnShoot(bool arg1, Bullet arg2)
    {
        if (athlete)
        {
            athlete.SetKinematic(false);
            if (!freeRotation)
            {
                Vector3 lEuler = transform.localEulerAngles;
                float snapAngle = 22.5f;
                // Rounds z to the nearest multiple of 22.5. For example, 30 leaves remainder 7.5
                // and becomes 22.5; 40 leaves 17.5, which is above 11.25, so mod becomes -5 and z
                // becomes 45.
                float mod = lEuler.z % snapAngle;
                if (mod > snapAngle * 0.5f)
                {
                    mod = snapAngle - mod;
                    mod *= -1;
                }
                lEuler.z -= mod;
                transform.localEulerAngles = lEuler;
            }
            // transform.up is read after the snap, so the launch follows the snapped angle.
            athlete.AddForce(transform.up * 24.5f, ForceMode.Impulse, false);
            athlete.OnShootWasOnGround -= OnShoot;
            athlete.gun.OnNoAmmo -= OnShootNoAmmo;
            athlete.gunButtHeld = false;
            SingletonMonoBehaviour<EventController>.instance.cam.extraZoom = 0f;

            SingletonMonoBehaviour<AudioHub>.instance.Play("cannonShot");
            CannonShoot();
        }
    }

    void CannonShoot(bool hasBullets = true)
    {
        athlete.SetBodyVisibility(true);
        athlete.GetComponent<AthleteAnimator>().ExitCannon();
        // Clearing athlete stops the LateUpdate pinning and lets the trigger capture a new
        // athlete.
        athlete = null;
        cannonVisualsScript.Shoot(hasBullets);
    }

    private void LateUpdate()
    {
        if (athlete)
        {
            // LateUpdate runs after every Update, so the held athlete is placed 0.7 back along the
            // cannon's up axis after any Update movement of the cannon, with its velocity zeroed
            // and the cannon's rotation copied.
            athlete.body.velocity = Vector3.zero;
            athlete.transform.position = transform.position - (transform.up * .7f);
            athlete.transform.localEulerAngles = transform.localEulerAngles;
        }
    }

    IEnumerator CancelSlomoLate()
    {
        yield return new WaitForSeconds(0.2f);
    }
}
