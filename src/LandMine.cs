/*
 * Explodes on athlete contact. It shakes the camera, places a cached explosion effect and pushes
 * the athlete with an impulse. Then it destroys itself, or pops its balloon component instead when
 * one is present.
 */
using UnityEngine;

public class LandMine : MonoBehaviour, ICourseObjectComponent
{
    public Vector3 force;
    public bool dontDestroy;

    void OnTriggerEnter(Collider other)
    {
        Athlete athleteScript = other.GetComponent<Athlete>();
        if (athleteScript)
        {
            ExplodeOnAthlete(athleteScript);
        }
    }

    void OnCollisionEnter(Collision coll)
    {
        OnTriggerEnter(coll.collider);
    }

    protected virtual void ExplodeOnAthlete(Athlete athlete)
    {
        EventController.instance.cameraShake.Shake(0.3f, 0.4f);
        ExplotionFX explotionFx = ObjectCacher.instance.GetObject<ExplotionFX>("ExplotionFX");
        explotionFx.transform.position = transform.position;
        explotionFx.transform.rotation = Quaternion.identity;
        explotionFx.Explode();
        athlete.AddForce(force, ForceMode.Impulse);
        ExplodingBalloon eb = GetComponent<ExplodingBalloon>();
        // A balloon is never destroyed here, even without dontDestroy; it is handed to PopBalloon.
        if(!dontDestroy && !eb)
            Destroy(gameObject);
        else if(eb)
        {
            eb.PopBalloon(athlete);
        }
    }
}
