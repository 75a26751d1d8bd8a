/*
 * Turns contact by an athlete into a failed event: it forces the fail, then either kills the
 * athlete at this trigger's position or makes them fall, optionally destroys itself, and plays a
 * sound if one is set.
 */
using UnityEngine;

public class FailTrigger : MonoBehaviour
{
    public bool dontDestroy;

    public string soundId;

    public bool explodeAthlete = true;

    private void OnTriggerEnter(Collider other)
    {
        //set the event as failed
        //kill our affected athlete (make him explode)
        //remove the fail trigger
        Athlete athleteScript = other.GetComponent<Athlete>();
        if (athleteScript)
        {
            EventController.instance.ForceFail();
            if (explodeAthlete)
                EventController.instance.KillAthlete(athleteScript, transform, 1f);
            else
                athleteScript.FallDown(true);
            if (!dontDestroy)
                Destroy(gameObject);
            if (!string.IsNullOrEmpty(soundId))
                AudioHub.instance.Play(soundId);
        }
    }

    void OnCollisionEnter(Collision other)
    {
        // Solid colliders reuse the trigger path, so trigger and non-trigger setups behave the
        // same.
        OnTriggerEnter(other.collider);
    }
}
