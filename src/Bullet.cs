/*
 * Moves a projectile either by a physics velocity change or, in raycast mode, by jumping straight
 * to the first hit along its forward direction. Activation arms the bullet after it has been
 * placed and rotated. Contact then runs Collision, which notifies the hit object, spawns
 * explosion, particle and sound effects, and retires the bullet. A bullet also retires when
 * maxLifetime passes or when it strays too far from the camera in x. Retiring stops physics and
 * trails, hides the art and, after an optional delay, deactivates the bullet for reuse or destroys
 * it. Fake bullets show their art but play no trail particles and have their collider off, so they
 * cannot hit anything.
 */
using UnityEngine;
using System.Collections;

public class Bullet : MonoBehaviour {

	public float speed = 10f;

	public Rigidbody body;

	public float maxLifetime = 1.5f;

	[Header ("Bullet Components")]
	public GameObject bulletArt;

	public ParticleSystem[] bulletTrailParticles;
	public TrailRenderer bulletTrail;
	public float destroyDelay;
	public LineRenderer bulletLine;

	[Header ("ExplosionManager")]
	public string explosion;
	public bool particlesFromExplosionManager;

	[Header ("ParticlesManager")]
	public ParticlesManagerData[] hitParticles;
	
	[System.Serializable]
	public class ParticlesManagerData {
		public string particleName;
		public Vector2 emissionRange;
	}

	[Header ("Explotion FX")]
	public bool useExplotionFX;
	public float explotionFXSize = 1f;

	[System.NonSerialized]
	public bool hasTarget;

	float birthTime;

	Transform camTrans;

	SphereCollider sphereCollider;

	[HideInInspector]
	public Gun gunThatFiredBullet;

	[System.NonSerialized]
	public bool canHitTarget = true;

	public string hitSound = "bulletHit";

	[Header ("Raycast bullet")]
	public bool raycastBullet;
	public LayerMask rayBulletMask;
	public float raycastLength = 20f;

	[System.NonSerialized]
	bool isCached;

	[System.NonSerialized]
	bool isFakeBullet;

	void Start () {
		camTrans = Camera.main.transform;
		sphereCollider = GetComponent<SphereCollider>();
	}

	/// <summary>
	/// asCached decides whether retiring deactivates or destroys the bullet. The collider and
	/// physics that DestroyBullet switched off are re-enabled here, so a reused bullet works again.
	/// </summary>
	public void Activation (bool asCached = false, bool fakeBullet = false) {
		isCached = asCached;
		isFakeBullet = fakeBullet;
		body.isKinematic = false;
		// Activation can run in the same frame the bullet is instantiated, before Start, so the
		// collider is fetched here as well.
		if (sphereCollider == null) {
			sphereCollider = GetComponent<SphereCollider>();
		}
		sphereCollider.enabled = !isFakeBullet;
		if (bulletArt != null) {
			bulletArt.SetActive (true);
		}

		if (raycastBullet) {
			RaycastHit hit = default (RaycastHit);
			// Raycast mode moves the bullet to the first hit within raycastLength on
			// rayBulletMask, or to the full length if nothing is hit. The line renderer is drawn
			// from the gun's muzzle to that point.
			if (Physics.Raycast (transform.position, transform.forward, out hit, raycastLength, rayBulletMask)) {
				transform.position = hit.point;
			} else {
				transform.position = transform.position + transform.forward * raycastLength;
			}

            if (bulletLine != null && gunThatFiredBullet != null) {
                bulletLine.SetPosition(0, gunThatFiredBullet.GetMuzzlePos());
                bulletLine.SetPosition(1, transform.position);
            }
		} else {
			body.AddForce (transform.forward * speed, ForceMode.VelocityChange);
		}
		// Scaled time is used, so the lifetime stretches under slow motion.
		birthTime = Time.time;
		if (!isFakeBullet) {
			foreach (ParticleSystem ps in bulletTrailParticles) {
				ps.Play();
			}
		}
	}

	void Collision (Transform other, Vector3 contactPoint) {
		// With no EventController nothing happens at all. The hit message is sent only once the
		// event has started and while canHitTarget is true. Particles and sound still play
		// otherwise.
		if (!SingletonMonoBehaviour<EventController>.instance) return;
		if (other.tag == "Ground") {

		} else if (SingletonMonoBehaviour<EventController>.instance.eventRules.hasStarted && canHitTarget) {
			other.SendMessage ("OnBulletHit", this, SendMessageOptions.DontRequireReceiver);		
		}

		if (!string.IsNullOrEmpty (explosion) && canHitTarget) {
            SingletonMonoBehaviour<ExplosionManager>.instance.Explode (explosion, transform.position, false, particlesFromExplosionManager);
        }

		foreach (ParticlesManagerData hitParticle in hitParticles) {
            // Integer Random.Range excludes its maximum, so an emissionRange of (2, 5) emits 2 to
            // 4 particles.
            SingletonMonoBehaviour<ParticlesManager>.instance.EmitAtPosition (hitParticle.particleName, contactPoint, Random.Range ((int)hitParticle.emissionRange.x, (int)hitParticle.emissionRange.y));	
		}

		if (useExplotionFX) {
            ExplotionFX explotionFx = SingletonMonoBehaviour<ObjectCacher>.instance.GetObject<ExplotionFX> ("ExplotionFX");
			explotionFx.transform.position = transform.position;
			explotionFx.transform.rotation = transform.rotation;
			explotionFx.Explode (explotionFXSize);
		}

        SingletonMonoBehaviour<AudioHub>.instance.Play (hitSound, 0f);

		DestroyBullet ();
	}

	void OnCollisionEnter (Collision other) {
		// Collisions use the first contact point. Triggers give no contacts, so OnTriggerEnter
		// uses the bullet's own position.
		Collision (other.transform, other.contacts[0].point);
	}

	void OnTriggerEnter (Collider other) {
		Collision (other.transform, transform.position);
	}

	void Update () {
		// Lifetime expiry bypasses DestroyBullet, so there is no delay and no trail fade.
		if (Time.time > birthTime + maxLifetime) {
			DestroyOrDeactivate ();
		}

		// The allowed window runs from 10 units behind the camera's x to 15 ahead. With the camera
		// at x = 0, a bullet at x = 16 retires.
		if (transform.position.x < camTrans.position.x - 10 || transform.position.x > camTrans.position.x + 15) {
			DestroyBullet();
		}
	}

	void OnDrawGizmos () {
		if (sphereCollider != null) {
            Gizmos.color = isFakeBullet ? Color.black : Color.yellow;
            Gizmos.DrawWireSphere (transform.position, sphereCollider.radius);
		}
	}

	void DestroyBullet () {
		// Turning off the collider and freezing the body stops further hits and motion while the
		// trail and art wind down.
		sphereCollider.enabled = false;
		body.isKinematic = true;
		foreach (ParticleSystem ps in bulletTrailParticles) {
			ps.Stop ();
		}

		if (bulletTrail != null) {
			StartCoroutine (RemoveTrailRoutine (0.2f));
		}
		if (bulletArt != null) {
			bulletArt.SetActive (false);
		}

		if (destroyDelay > 0) {
			StartCoroutine (DelayedDestroyRoutine (destroyDelay));
		} else {
			DestroyOrDeactivate ();
		}
	}

	IEnumerator DelayedDestroyRoutine (float duration) {
        // Only delays over 0.25 s make the camera stop following this bullet. WaitForSeconds runs
        // on scaled time.
        if (duration > 0.25f && SingletonMonoBehaviour<EventController>.instance) {
            SingletonMonoBehaviour<EventController>.instance.cam.AbortFollowIfFollowingThis (transform);
		}
		yield return new WaitForSeconds (duration);
		DestroyOrDeactivate ();
	}

	IEnumerator RemoveTrailRoutine (float duration) {
		// t grows by deltaTime / duration each frame, so the width shrinks linearly to zero in
		// about duration seconds.
		float trailStartWidth = bulletTrail.widthMultiplier;
		float t = 0f;
		while (t <= 1f) {
			t += Time.deltaTime / duration;
			bulletTrail.widthMultiplier = Mathf.Lerp (trailStartWidth, 0f, t);
			yield return null;
		}
	}

	void DestroyOrDeactivate () {
		if (isCached) {
			gameObject.SetActive (false);
		} else {
			Destroy (gameObject);
		}
	}
}
