/*
 * On athlete contact, ends any slow motion at once under running rules, plays the athlete's hit
 * smoke, restarts the spring animation and plays its sound.
 */
using UnityEngine;

public class Springboard : MonoBehaviour
{
    public Animation animationObject;

    void OnTriggerEnter(Collider other)
    {
        Athlete athleteScript = other.GetComponent<Athlete>();
        if (athleteScript)
        {
            ExplodeOnAthlete(athleteScript);
        }
    }

    private void ExplodeOnAthlete(Athlete athlete)
    {
        var runningRules = EventController.instance.eventRules as RunningRules;
        if (runningRules != null)
        {
            runningRules.CancelSlomo(0f);          
        }

        athlete.hitSmokeParticles.Play();
        // Rewinding first makes a repeat hit replay the animation from the start.
        animationObject.Rewind("Spring");
        animationObject.Play("Spring");
        AudioHub.instance.Play("springboard");
    }
}
