/*
 * Fires bullets from a muzzle point, either once per trigger press or repeatedly while the trigger
 * is held on an automatic gun. It also handles ammo, muzzle flashes, audio and a short-lived
 * auto-aim target. SetTrigger tracks the held state and fires on the press edge. Update repeats
 * fire for automatic guns and refreshes the target with a sphere cast every frame. Fire checks
 * ammo and then calls ShootBullet, which subclasses may override. ShootBullet builds bullets
 * through SpawnBullet from the pool or by instantiation, aims them and activates them. Trigger and
 * automatic fire wait until Time.time passes lockedUntil.
 */
using UnityEngine;
using System;

public class Gun : MonoBehaviour {

	public Bullet bulletPrefab;
	public Ammo.GunType ammotype;

	public ParticleSystem muzzleFlash;
	public ParticleSystem[] muzzleFlashPS;

	[Header ("Audio")]
	public LoopingAudio loopingAudio;
	public string soundId;

	[SerializeField]
	float recoil = 10f;
	public float maxRecoilSpeed = 10f;
	public float recoilFactorOnGround = 1f;

	[Header ("Smoke Trail")]
	public bool useSmokeTrails = true;
	public float smokeTrailDuration = 0.4f;

	[Header ("Automatic")]
	public bool automatic;
	/// <summary>
	/// Trigger state from the last SetTrigger call, used to detect press and release edges.
	/// </summary>
	bool isHeld;
	public float automaticAthleteRotation;
	[HideInInspector]
	public bool startShotFired;
	float automaticTimer;
	public float repeatInterval;
	public float repeatIntervalOffsetOnTitlesScreen;
	 
	public bool spawnFakeBulletBetweenFire = false;

	public Action<Bullet> OnFired;
	public Action OnNoAmmo;
	/// <summary>
	/// Limits OnNoAmmo to once per hold. Update clears it whenever automatic firing is not active.
	/// </summary>
	bool noAmmoHasShown;

	[HideInInspector]
	public Ammo ammoMeter;
    
	Transform target;
	/// <summary>
	/// Seconds the current target survives without a fresh hit from the sphere cast.
	/// </summary>
	float keepTargetTimer;

	[System.NonSerialized]
	public bool bulletsCanHitTarget = true;

	[System.NonSerialized]
	public float lockedUntil;

	[System.NonSerialized]
	public Vector3 muzzleOffset;

	Gun thisGunScript;

	[Header ("Bullet caching")]
	public bool useCaching;
	string bulletCacheId;

	[Header ("Camera shake")]
	public float shakeForce = 0.1f;
	public float shakeTime = 0.1f;

	void Awake () {
		if (useCaching) {
			// Registers a pool for this prefab under its own id, kept apart from other pools of
			// the same prefab.
			bulletCacheId = bulletPrefab.name + "_g"; // g as in guns which could be same object (bullet)
			CacheBlueprint blueprint = new CacheBlueprint() {
				componentToCache = bulletPrefab,
				size = 20,
				alternativeID = bulletCacheId
			};
			SingletonMonoBehaviour<ObjectCacher>.instance.AddCache (blueprint, true);
		}
	}

	/// <summary>
	/// Levels 3 and above add 0.5 to both recoil values, and each such call adds again.
	/// </summary>
	public void SetLevel (int level) {
		if (level >= 3) {
			recoil += 0.5f;
			maxRecoilSpeed += 0.5f;
		}
	}

	public void SetTrigger (bool triggerDown) {
		// On the press edge the gun fires unless locked, and automaticTimer is reset so the next
		// automatic shot comes a full repeatInterval later. Looping audio starts only if there is
		// no ammo meter or bullets remain.
		if (triggerDown && !isHeld) {
			if (Time.time > lockedUntil) {
				Fire ();
			}
			automaticTimer = 0f;
            if (loopingAudio) {
                if (!ammoMeter || ammoMeter.GetBulletsLeft() > 0) {
                    if (!string.IsNullOrEmpty(soundId)) {
                        SingletonMonoBehaviour<AudioHub>.instance.Play (soundId, 0f);
                    }
                    loopingAudio.FadeIn ();
                }
			}
		}
		if (isHeld && !triggerDown) {
            if (loopingAudio)  {
                loopingAudio.FadeOut ();
			}
		}
		isHeld = triggerDown;
	}

	void Update () {
		if (automatic && isHeld && Time.time > lockedUntil) {
			automaticTimer += Time.deltaTime;
			// Subtracting the interval instead of zeroing it keeps the rate even. With an interval
			// of 0.1 and a timer of 0.13, the next shot waits 0.07 s. At most one shot fires per
			// frame.
			if (automaticTimer > repeatInterval) {
				Fire ();
				automaticTimer = automaticTimer - repeatInterval;
			} else if (spawnFakeBulletBetweenFire) {
                if (!ammoMeter || ammoMeter.GetBulletsLeft () > 0) {
                    FireFakeBullet();
                }
            }
		} else {
			noAmmoHasShown = false;
		}

		// The target expires when the timer runs out, then the sphere cast below may pick it up
		// again.
		if (keepTargetTimer > 0f) {
			keepTargetTimer -= Time.deltaTime;
		} else {
			target = null;
		}
        RaycastHit hit;
        LayerMask mask = LayerMask.GetMask("Default");
        // The cast uses a 2-unit sphere, 20 units forward, on the Default layer. A Hitable with
        // dontAutoAim clears the target. The hold timer is refreshed only for targets less than 2
        // units ahead in x, so a farther target lasts only while the cast keeps hitting it.
        if (Physics.SphereCast (transform.position, 2f, transform.forward, out hit, 20f, mask)) {
            Hitable hittedHitable = hit.transform.GetComponent<Hitable>();
            if (hittedHitable != null) {
                target = hittedHitable.dontAutoAim ? null : hit.transform;
                if (!hittedHitable.dontAutoAim) {
                    if (target.position.x < transform.position.x + 2f) {
                        keepTargetTimer = 0.2f;
                    }
                }
            }
		}
		if (target) {
			Debug.DrawLine (transform.position, target.position, Color.red);
		}
	}

	public void ClearTarget () {
		target = null;
	}

	public void Fire () {
		if (ammoMeter) {
			// The count is read before Shoot, so an empty meter is judged by the count before this
			// shot. In that case no bullet spawns, OnNoAmmo runs once, the loop stops and the
			// empty sound plays.
			bool hadBullets = ammoMeter.GetBulletsLeft() > 0;
			ammoMeter.Shoot ();
			if (!hadBullets) {
				if (OnNoAmmo != null && !noAmmoHasShown) {
					OnNoAmmo ();
					noAmmoHasShown = true;
				}
				if (loopingAudio) {
					loopingAudio.Stop ();
				}
                SingletonMonoBehaviour<AudioHub>.instance.Play ("emptyGun", 0f);
                return;
			}
		}

		startShotFired = true;

		Vector3 muzzlePos = GetMuzzlePos();
		Bullet bullet = ShootBullet();

		if (muzzleFlash) {
			muzzleFlash.transform.position = muzzlePos;
			muzzleFlash.Play ();
		}

		foreach (ParticleSystem ps in muzzleFlashPS) {
			ps.transform.position = muzzlePos;
			ps.Play ();
		}
		// Subscribers receive only the bullet ShootBullet returns.
		OnFired(bullet);

		// Without looping audio every shot plays soundId, plus a one-in-ten chance of an extra
		// bulletDrop sound.
		if (!loopingAudio) {
            SingletonMonoBehaviour<AudioHub>.instance.Play (soundId, 0f);
			if (UnityEngine.Random.Range (0, 10) == 0) {
                SingletonMonoBehaviour<AudioHub>.instance.Play ("bulletDrop", 0.1f);
			}
		
		} else if (isHeld && !loopingAudio.source.isPlaying) {
			// If the loop has stopped while the trigger is still held, it is restarted here.
			if (!string.IsNullOrEmpty (soundId)) {
                SingletonMonoBehaviour<AudioHub>.instance.Play (soundId, 0f);
			}
			loopingAudio.FadeIn ();
		}
	}

	void FireFakeBullet () {
		SpawnBullet(bulletPrefab, true, true);
	}

	public Vector3 GetMuzzlePos () {
		return transform.position + muzzleOffset;
	}

	public virtual Bullet ShootBullet () {
		return SpawnBullet (bulletPrefab);
	}

	/// <summary>
	/// Pooled bullets are reactivated, then placed at the muzzle. They are aimed at the target if
	/// there is one, and otherwise copy the gun's rotation. Activation comes last because it
	/// launches along the final position and forward direction.
	/// </summary>
	protected Bullet SpawnBullet (Bullet bulletPrefab, bool autoAim = true, bool isFakeBullet = false) {
		Bullet bullet = null;
		if (useCaching) {
            bullet = SingletonMonoBehaviour<ObjectCacher>.instance.GetObject<Bullet> (bulletCacheId);
			bullet.gameObject.SetActive (true);
		} else {
			bullet = Instantiate (bulletPrefab);
		}
		bullet.gunThatFiredBullet = this;
		bullet.transform.position = GetMuzzlePos();
		bullet.canHitTarget = bulletsCanHitTarget;
		if (target) {
			bullet.transform.LookAt (target);
			bullet.hasTarget = true;
		} else {
			bullet.transform.rotation = transform.rotation;
			bullet.hasTarget = false;
		}

		bullet.Activation (useCaching, isFakeBullet);
		return bullet;
	}

	public int ShotsLeft () {
		return ammoMeter.GetBulletsLeft ();
	}

    /// <summary>
    /// On the ground recoil is scaled, so a recoil of 10 with a factor of 0.5 gives 5. In the air
    /// it is unchanged.
    /// </summary>
    public float GetRecoil (bool onGround = true) {
        return recoil * (onGround ? recoilFactorOnGround : 1f);
    }

}
