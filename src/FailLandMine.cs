/*
 * A land mine whose blast shakes the camera, spawns a large cached explosion and knocks the
 * athlete with the mine's force as an impulse. It then forces the event to fail and kills the
 * athlete. The mine object is removed unless dontDestroy is set.
 */
using UnityEngine;

public class FailLandMine : LandMine
{
	protected override void ExplodeOnAthlete(Athlete athlete)
	{
		SingletonMonoBehaviour<EventController>.instance.cameraShake.Shake(0.3f, 0.4f);
		SingletonMonoBehaviour<AudioHub>.instance.Play("landMine", 0f);

		var explosion = SingletonMonoBehaviour<ObjectCacher>.instance.GetObject<ExplotionFX>("ExplotionFX");
		explosion.transform.position = transform.position;
		explosion.transform.rotation = Quaternion.identity;
		explosion.Explode(2.5f);

		athlete.AddForce(force, ForceMode.Impulse);

		SingletonMonoBehaviour<EventController>.instance.ForceFail(true);
		SingletonMonoBehaviour<EventController>.instance.KillAthlete(athlete, transform, true);

		if (!dontDestroy)
		{
			Destroy(gameObject);
		}
	}
}
