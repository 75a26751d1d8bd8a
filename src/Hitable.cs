/*
 * A destructible course object. A bullet hit or HitInDirection notifies listeners, spawns a cached
 * explosion effect facing the hit direction, and then calls Die. Die runs only once: it triggers
 * an ExplosionManager blast, drops scrap and removes the object through TryDestroy, which also
 * fires OnDestroyed once. Two optional checks can schedule a delayed removal: the object slid more
 * than 0.1 in x from where it sat at the end of its first frame, or it hit Ground tilted more than
 * 30 degrees. DelayedDeath stops the other coroutines and Update before scheduling.
 */
using UnityEngine;
using System.Collections;

public class Hitable : MonoBehaviour, ICourseObjectComponent
{
	public bool dieIfMovedInX;
	public bool dieIfHitGroundRotated;
	public int scrap = 1;

	private bool startPosHasBeenSet;
	public Vector3 startPos { get; private set; }
	private Transform trans;

	public string explosionId = "Explosion";
	[Header("Explode if explosionId is specified")]
	public bool noForceInExplosion = false;
	public bool spawnExplotionParticleFX = false;

	[Header("Explosion FX, used if cacheId is specified")]
	public string explosionFXCacheId = "ExplotionFX";
	public float explotionFxScale = 1f;

	public System.Action<Vector3> OnHitInDirection;
	public System.Action<Collision, Athlete> OnHitByAthlete;
	public System.Action OnDestroyed;

	[Space]
	public bool dontAutoAim;

	[HideInInspector] public bool dontAutoDestroy = false;

	private bool died = false;

	private IEnumerator Start()
	{
		// Update stays off until startPos is recorded at the end of the first frame. After that it
		// runs only if dieIfMovedInX needs it.
		enabled = false;
		trans = transform;

		yield return new WaitForEndOfFrame();

		startPos = trans.position;

		startPosHasBeenSet = true;

		if (dieIfMovedInX)
			enabled = true;
	}

	private void OnBulletHit(Bullet bullet)
	{
		HitInDirection(bullet.transform.forward);
	}

	public void HitInDirection(Vector3 direction)
	{
		if (OnHitInDirection != null)
		{
			OnHitInDirection(direction);
		}

		if (!string.IsNullOrEmpty(explosionFXCacheId))
		{
			var explosion = SingletonMonoBehaviour<ObjectCacher>.instance.GetObject<ExplotionFX>(explosionFXCacheId);
			explosion.transform.position = transform.position;
			explosion.transform.forward = direction;

			var fxScale = GetComponent<FxScale>();
			if (fxScale != null)
			{
				// An FxScale component on the object overrides the inspector scale, and the field
				// keeps that value afterward.
				explotionFxScale = fxScale.scale;
			}

			explosion.Explode(explotionFxScale);
		}

		Die();
	}

	public void DelayedDeath(float delay, bool explode = true)
	{
		enabled = false;
		StopAllCoroutines();
		StartCoroutine(DelayedDeathRoutine(delay, explode));
	}

	private IEnumerator DelayedDeathRoutine(float delay, bool explode = true)
	{
		yield return new WaitForSeconds(delay);

		if (explode)
		{
			Die(true);
		}
		else
		{
			TryDestroy();
		}
	}

	private void Die(bool noForce = false)
	{
		if (this.died)
			return;

		this.died = true;

		// A delayed explosion always passes noForce as true. Otherwise noForceInExplosion decides.
		noForce = noForce || noForceInExplosion;

		if (!string.IsNullOrEmpty(explosionId))
		{
			SingletonMonoBehaviour<ExplosionManager>.instance.Explode(explosionId, transform.position, noForce, spawnExplotionParticleFX);
		}

		SingletonMonoBehaviour<EventController>.instance.CreateScrapShrapnel(transform.position, scrap);

		TryDestroy();

		SingletonMonoBehaviour<AudioHub>.instance.Play("obstacleBreak", 0f);
	}

	private void Update()
	{
		if (startPosHasBeenSet)
		{
			if (dieIfMovedInX)
			{
				if (Mathf.Abs(trans.position.x - startPos.x) > 0.1f)
				{
					// DelayedDeath disables this component, so this check fires once rather than
					// every frame.
					DelayedDeath(0.3f, false);
				}
			}
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (dieIfHitGroundRotated)
		{
			if (collision.collider.tag == "Ground")
			{
				// Breaks when the object's up axis is tilted more than 30 degrees from world up.
				if (Vector3.Angle(transform.up, Vector3.up) > 30f)
				{
					DelayedDeath(0.3f, false);
				}
			}
		}

		if (OnHitByAthlete != null)
		{
			var athleteRigidbody = collision.transform.GetComponent<Athlete>();
			if (athleteRigidbody)
			{
				OnHitByAthlete(collision, athleteRigidbody);
			}
		}
	}

	private void TryDestroy()
	{
		if (!dontAutoDestroy)
		{
			Destroy(gameObject);
		}

		// OnDestroyed fires even when dontAutoDestroy keeps the object alive, so a listener can
		// handle the removal. Clearing it prevents a second call.
		if (OnDestroyed != null)
		{
			OnDestroyed();
			OnDestroyed = null;
		}
	}
}
