/*
 * A glass obstacle that listens to a child CollisionCallback trigger. When an Athlete enters, it
 * pauses time briefly, shakes the camera and plays a break sound. It then lets GlassObjectVisuals
 * shatter the glass, or destroys itself if that component is absent. On destroy during an ongoing
 * event, with no visuals component, it emits shatter particles instead.
 */
using UnityEngine;

public class GlassObject : MonoBehaviour, ICourseObjectComponent
{
	public bool sleepOnAwake = false;
	private GlassObjectVisuals glassObjectVisualsScript;

	private void Start()
	{
		CollisionCallback collisioncallback = GetComponentInChildren<CollisionCallback>();
		collisioncallback.OnTriggerEnterCallback += OnPlayerCollided;
		glassObjectVisualsScript = GetComponent<GlassObjectVisuals>();

		if (sleepOnAwake)
		{
			// Puts the body to sleep, so physics does not move the glass until something wakes it.
			GetComponent<Rigidbody>().Sleep();
		}
	}

	private void OnPlayerCollided(Collider obj)
	{
		var athlete = obj.GetComponent<Athlete>();
		if (athlete)
		{
			Crash(athlete.transform);
		}
	}

	private void OnDestroy()
	{
		if(SingletonMonoBehaviour<EventController>.instance.eventRules.IsOngoing())
		{
			if(glassObjectVisualsScript == null)
				SingletonMonoBehaviour<ParticlesManager>.instance.EmitAtPosition("GlassShatter", transform.position, 15);
		}
	}

	private void Crash(Transform athleteTransform)
	{
		SingletonMonoBehaviour<EventController>.instance.PauseTime(0.03f, 0.1f);
		SingletonMonoBehaviour<EventController>.instance.cameraShake.Shake(0.1f, 0.1f);

		SingletonMonoBehaviour<AudioHub>.instance.Play("windowBreak", 0f);

		glassObjectVisualsScript = GetComponent<GlassObjectVisuals>();

		if(glassObjectVisualsScript != null)
		{
			glassObjectVisualsScript.BreakGlass(athleteTransform);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
