/*
 * Drives a physics-based athlete that moves mainly by gun recoil. Update reads player input into a
 * latched trigger state for the loaded Gun, and the gun's fired callback applies recoil impulses
 * and switches the body into the air. FixedUpdate then branches on groundStatus: it runs either
 * the hang-detach check or the movement step, which handles mid-air self-righting, forward push on
 * the ground, speed caps and clamping to the world bounds. Ground contact arrives through
 * collisions or the ground trigger and goes through Land, which picks landing on the feet or lying
 * down from the body's tilt, reloads ammo and raises OnSuccessfulLanding. groundStatus, onGround
 * and angularDrag are shared state that AirMode, SetOnGround, Land and the collision handlers all
 * rewrite, so the order they run in decides which behaviour applies. LoadGun must run before play,
 * since several paths use gun without a null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Athlete : MonoBehaviour {

	/// <summary>
	/// Chooses FixedUpdate's branch: Hanging runs only the detach check, Kinematic skips movement
	/// entirely, and the other three go through MovementUpdate, where InAir enables self-righting
	/// and LyingDown enables ragdoll recovery.
	/// </summary>
	public enum GroundStatus {
		OnGround,
		InAir,
		LyingDown,
		Hanging,
		Kinematic
	}

	public enum Stats {
		Default,
		WinCondition
	}

	[Header("Controls")]
	public string runButt = "P1Fire1";
	public string gunButt = "P1Fire2";
	public string horizontal = "Horizontal";
	public string vertical = "Vertical";
	/// <summary>
	/// Starts true, so every frame clears input until something unlocks it; SetFinishState sets it
	/// back to true.
	/// </summary>
	public bool controlsLocked = true;
	[NonSerialized]
	public GroundStatus groundStatus;
	[NonSerialized]
	public bool onGround = true;
	public float maxSpeed = 12f;
	public Gun gun { get; protected set; }
	[NonSerialized]
	public Stats stat;
	public bool alwaysForceForwardWhenCorrecting = true;
	[NonSerialized]
	public bool runButtDown;
	[NonSerialized]
	public bool gunButtHeld;
	[NonSerialized]
	public bool runButtHeld;
	[NonSerialized]
	public bool buttonsOccupied;
	[NonSerialized]
	public float horizontalAxis;
	[NonSerialized]
	public float verticalAxis;
	/// <summary>
	/// GunInputUpdate forces the trigger released for 0.2 seconds after this time, e.g. a value of
	/// 10.0 blocks shooting until Time.time reaches 10.2.
	/// </summary>
	[NonSerialized]
	public float lastCatchUp;
	[NonSerialized]
	public bool isInStartingPosition = true;
	[NonSerialized]
	public Rigidbody body;
	[NonSerialized]
	public bool cantCorrect;
	[NonSerialized]
	public bool dontLandOnFeet;
	
	/// <summary>
	/// Set by TryHang; while it is non-null HangingUpdate checks for a detach, and once it is null
	/// the athlete drops back to InAir.
	/// </summary>
	private HangPoint hangingFromThis;
	private int hangShotsFired;
	/// <summary>
	/// Set on detaching from a hang point and cleared by the next shot; until then MovementUpdate
	/// applies neither self-righting nor spin torque.
	/// </summary>
	private bool noAutoRotationUntilFire;
	private float stopShootUntil;
	public Transform[] feet;
	/// <summary>
	/// Constant z torque in acceleration mode, applied mid-air while not correcting.
	/// </summary>
	protected float autoRotation = -1300f;
	protected float correctionDrag = 3f;
	/// <summary>
	/// FixMinMaxPosition lifts the body back up whenever centerJoint falls below this y.
	/// </summary>
	public float yBelowGround = -0.1f;

	[Header("Other")]
	public Ammo ammoMeter;
	[NonSerialized]
	public AthleteAnimator athleteAnimator;
	public ParticleSystem speedParticles;
	public ParticleSystem boostParticles;
	public CollisionCallback groundTrigger;
	public CollisionCallback boostTrigger;
	public Transform gunHolder;
	public bool boostOnPerfectLanding;
	private float	landingBoostTimer	= 0;
	private float	fireCooldownTimer	= 0f;
	/// <summary>
	/// Seconds spent lying down before AnimateLanding stands the athlete up: 1 after a heavy
	/// Hitable hit, 0.5 after a bad landing, and 0 after landing on the feet.
	/// </summary>
	private float  ragdollLandingTimer;

	public System.Action<bool>		OnSuccessfulLanding;
	public System.Action<bool,Bullet>	OnShootWasOnGround;
	public System.Action			OnCollisionWithGround;
	public System.Action			OnGunShot;

	private bool isCorrecting;
	/// <summary>
	/// Recorded at the launch shot; MovementUpdate only self-rights while the body is less than 6
	/// units above it.
	/// </summary>
	private float startingGroundY;
	private bool dontStandUpAfterFall;
	private bool useStandingStart;
	public Transform centerJoint;
	public GameObject crosshair;
	public GameObject[] bodyVisualObjects;
	private float	extraRotationTimer;

	public AthleteIK athleteIK;
	public ParticleSystem gunSmokeParticles;
	public ParticleSystem hitSmokeParticles;

	// ---- LEG GUNS ----
	public Transform lLegGunHolder;
	public Transform rLegGunHolder;
	private AthleteLegGun lLegGun;
	private AthleteLegGun rLegGun;
	/// <summary>
	/// Cache that LoadLegGuns uses to skip rebuilding when the name and lock state have not
	/// changed.
	/// </summary>
	private string lastLoadedLegGunResourceName;
	private bool lastLoadedLegGunLockedState;

	private void Awake()
	{
		if(!ammoMeter)
		{
			ammoMeter = FindObjectOfType<Ammo> ();
		}
		body = GetComponent<Rigidbody> ();
		// centerOfMass is in local space, so this puts it one unit up the body's own y axis.
		body.centerOfMass = Vector3.up * 1f;
		athleteAnimator = GetComponentInChildren<AthleteAnimator> ();
	}

	protected virtual void Start()
	{
		if(groundTrigger)
		{
			groundTrigger.OnTriggerEnterCallback += OnGroundTriggered;
		}

		if(boostTrigger)
		{
			boostTrigger.OnTriggerEnterCallback += OnBoostTriggered;
		}

		ammoMeter.Reload (false, 1, true, int.MaxValue);

		if(isInStartingPosition)
		{
			useStandingStart = EventController.instance.eventRules.startPose == EventRules.StartPose.Standing;
			if(!EventController.instance.introTutorial.enabled)
			{
				athleteAnimator.SetupCourseStartAnimation();
			}
		}
	}

	/// <summary>
	/// Replaces any current gun. A new copy is instantiated from Resources under Weapons/, parented
	/// to gunHolder with its local transform kept, wired to OnGunFired and OnNoAmmo, and given the
	/// shared ammo meter. Leg guns with the same resource name are loaded after it.
	/// </summary>
	public virtual void LoadGun(string gunResourceName, int weaponLevel = 1)
	{
		if(gun)
		{
			UnloadGun ();
			Debug.Log ("Already have gun");
		}
		// Resources.Load returns null for a missing name, so the weapon asset must exist for the
		// Instantiate and setup below to work.
		var sourceGun = Resources.Load<Gun> ("Weapons/" + gunResourceName);
		gun = Instantiate (sourceGun);
		gun.SetLevel (weaponLevel);
		gun.transform.SetParent (gunHolder, false);
		gun.OnFired += OnGunFired;
		gun.OnNoAmmo += OnNoAmmo;
		gun.ammoMeter = ammoMeter;
		ammoMeter.ChangeGunType (gun.ammotype);
		LoadLegGuns (gunResourceName);
	}

	public void UnloadGun()
	{
		if(gun)
		{
			Destroy (gun.gameObject);
		}
	}

	public void LoadLegGuns(string gunResourceName, bool locked = false)
	{
		// A repeat call with the same name and lock state keeps the existing leg guns instead of
		// destroying and recreating them.
		if(gunResourceName == lastLoadedLegGunResourceName && locked == lastLoadedLegGunLockedState) 
		{
			lastLoadedLegGunResourceName = gunResourceName;
			lastLoadedLegGunLockedState = locked;
			return;
		}
		lastLoadedLegGunResourceName = gunResourceName;
		lastLoadedLegGunLockedState = locked;
		if(lLegGun)
		{
			Destroy (lLegGun.gameObject);
		}
		if(rLegGun)
		{
			Destroy (rLegGun.gameObject);
		}
		var sourceGun = Resources.Load<AthleteLegGun> ("LegAttachmentWeapons/" + gunResourceName);
		// Two copies are made from one prefab. The left one is flipped and gets 0 as the second
		// InitGun argument; the right one gets 0.05.
		lLegGun = Instantiate (sourceGun);
		rLegGun = Instantiate	(sourceGun);
		lLegGun.InitGun (lLegGunHolder.gameObject, 0f);
		lLegGun.FlipGunObject ();
		rLegGun.InitGun (rLegGunHolder.gameObject, 0.05f);
		lLegGun.SetLockState (locked);
		rLegGun.SetLockState (locked);
	}

	public bool GetIsInStartPosition()
	{
		return isInStartingPosition;
	}

	/// <summary>
	/// An empty trigger pull gives feedback through a short camera shake and a brief time pause.
	/// </summary>
	void OnNoAmmo()
	{
		EventController.instance.cameraShake.Shake (0.04f, 0.1f);
		EventController.instance.PauseTime (0.1f, 1);
	}

	/// <summary>
	/// Reads input only while unlocked. While paused, only the trigger is released and the run
	/// button and axes keep their last values. buttonsOccupied freezes the button state but not the
	/// axes.
	/// </summary>
	protected virtual void Update () 
	{
		if(!controlsLocked)
		{
			if(EventController.instance.isPaused)
			{
				gunButtHeld = false;
			}
			else
			{
				if(!buttonsOccupied)
				{
					// The trigger latches on press and clears on release instead of polling
					// GetButton. If GunInputUpdate forces it false, it stays false until the next
					// press even while the button is held.
					if(Input.GetButtonDown(gunButt))
					{
						gunButtHeld = true;
					}
					if(Input.GetButtonUp(gunButt))
					{
						gunButtHeld = false;
					}
					runButtDown = Input.GetButtonDown (runButt);
					runButtHeld = Input.GetButton (runButt);
				}
				horizontalAxis = Input.GetAxis (horizontal);
				verticalAxis = Input.GetAxis (vertical);
			}
		}
		else
		{
			ClearControls ();	
		}

		// Runs even while locked, so the gun always gets the current, possibly forced, trigger
		// state.
		GunInputUpdate ();
	}

	protected virtual void GunInputUpdate()
	{
		if(Time.time < stopShootUntil)
		{
			gunButtHeld = false;
		}

		if(Time.time < lastCatchUp + 0.2f)
		{
			gunButtHeld = false;
		}

		if(gun)
		{
			gun.SetTrigger (gunButtHeld);
		}
	}

	//Physics
	void FixedUpdate()
	{
		if(gun)
		{
			// Midpoint of the first two feet, so feet must hold at least two entries; muzzleOffset
			// is the vector from the gun to that point.
			Vector3 feetCenter = feet [0].position + (feet [1].position - feet [0].position) * 0.5f;
			gun.muzzleOffset = feetCenter - gun.transform.position;
		}
		if(groundStatus == GroundStatus.Hanging)
		{
			HangingUpdate ();
		}
		else
		if(groundStatus != GroundStatus.Kinematic)
		{
			MovementUpdate ();
		}
	}

	protected void ClearControls()
	{
		runButtDown = false;
		gunButtHeld = false;
		runButtHeld = false;
		horizontalAxis = 0;
		verticalAxis = 0;
	}

	//Gun events
	protected virtual void OnGunFired(Bullet bullet)
	{
		if(OnGunShot != null)
		{
			OnGunShot ();
		}
		// Recoil is halved. GetRecoil receives true for every status except InAir, including
		// LyingDown, Hanging and Kinematic.
		float	recoil 				= gun.GetRecoil (groundStatus != GroundStatus.InAir) * 0.5f;
		// Vertical velocity is zeroed before any impulse, so each shot starts from the same
		// vertical state.
		Vector3	v					= body.velocity;
				v.y					= 0;
				body.velocity		= v;
		bool	wasOnGround = groundStatus != GroundStatus.InAir;
		noAutoRotationUntilFire = false;
		
		if(!gun.automatic)
		{
			gunSmokeParticles.Play ();
		}
		// First shot from the start position. A standing start adds a 5 impulse forward and then
		// carries on with normal recoil. A crouched start launches purely forward with
		// min(recoil*5, maxSpeed*3) and returns early, e.g. recoil 4 and maxSpeed 12 give min(20,
		// 36) = 20.
		if (isInStartingPosition && onGround) 
		{
			startingGroundY = transform.position.y;
			isInStartingPosition = false;
			if (useStandingStart) 
			{
				body.AddForce (Vector3.right * 5, ForceMode.Impulse);
			} 
			else 
			{
				gunButtHeld = false;
				gun.lockedUntil = Time.time + 0.1f;
				float f = Mathf.Min (recoil * 5, maxSpeed * 3);
				body.AddForce (Vector3.right * f, ForceMode.Impulse);
				return;
			} 
		}
		
		EventController.instance.cameraShake.Shake (gun.shakeTime, gun.shakeForce);
		if (groundStatus == GroundStatus.Kinematic) 
		{
			//Do nothing when attached with kinematic
		} 
		else if(groundStatus == GroundStatus.Hanging)
		{
			// While hanging, a shot pushes along the body's own right axis at double recoil,
			// refills ammo and counts toward detaching. It returns before the speed clamp and
			// AirMode, so the status stays Hanging.
			body.AddForce (transform.right * recoil * 2, ForceMode.Impulse);
			ammoMeter.Reload (false, 1, true, int.MaxValue);
			hangShotsFired++;
			return;
		}
		else
		if(groundStatus != GroundStatus.LyingDown)
		{
			Vector3 	recoilForce = recoil * -gun.transform.forward;
			// DeltaAngle(current, 0) gives the tilt with its sign flipped, in -180..180, e.g.
			// eulerAngles.z 30 gives z = -30.
			float 		z 			= Mathf.DeltaAngle (transform.eulerAngles.z, 0);
			// A tilted automatic gun pushes through the center of mass with no torque; otherwise
			// the force acts at the gun and also turns the body.
			if (gun.automatic && Mathf.Abs (z) > 30) 
			{
				body.AddForce (recoilForce, ForceMode.Impulse);
				
			} 
			else 
			{
				body.AddForceAtPosition (recoilForce, gun.transform.position, ForceMode.Impulse);
			}
			bool	forceForward = alwaysForceForwardWhenCorrecting;
			// Forward help stops past the camera's maxX, less 1.5 when maxX exceeds 11; e.g. maxX
			// 20 gives a threshold of 18.5, while maxX 10 stays 10.
			if(forceForward && EventController.instance.cam.hasMaxX)
			{
				float	maxX 		= EventController.instance.cam.maxX;
				if(maxX > 11)
				{
					maxX -= 1.5f;
				}
				if(transform.position.x > maxX)
				{
					forceForward = false;
				}
			}
			// Tilted past 5 degrees and moving slower than 5 right, the athlete gets an extra 3
			// impulse forward, or 1.5 with an automatic gun.
			if(forceForward && z < -5 && body.velocity.x < 5)
			{
				float	x	= gun.automatic ? 1.5f : 3;
				body.AddForce (Vector3.right * x, ForceMode.Impulse);
			}
			else
			if(isCorrecting && (forceForward || z > -20))
			{
				body.AddForce (Vector3.right * 2.5f, ForceMode.Impulse);
			}
		}
		else 
		{
			body.AddForce (new Vector3(0.4f, 1,0).normalized * recoil * 1, ForceMode.Impulse);
		}

		Vector3 val = body.velocity;
		// Horizontal speed after all impulses is capped to plus or minus the gun's maxRecoilSpeed.
		val.x = Mathf.Clamp (val.x, -gun.maxRecoilSpeed, gun.maxRecoilSpeed);
		body.velocity = val;

		isCorrecting = false;
		// A non-automatic shot adds a -3 z torque impulse. An automatic one adds none and also
		// cancels all spin, so sustained fire does not accumulate rotation.
		float forceBack = -3;
		if (gun.automatic) 
		{
			forceBack = 0;
			body.angularVelocity = Vector3.zero;
		} 
		else if(groundStatus == GroundStatus.LyingDown)
		{
			// Lying down and tilted past 5 degrees, MovementUpdate gets 0.1 s of extra forced
			// rotation.
			if(Mathf.DeltaAngle(transform.eulerAngles.z, 0) < -5)
			{
				extraRotationTimer = 0.1f;
			}
		}			
		body.AddTorque (Vector3.forward * forceBack, ForceMode.Impulse);
		// The upward 5 impulse is skipped when the body is more than 120 degrees from upright.
		if (Mathf.Abs (Mathf.DeltaAngle(transform.localEulerAngles.z, 0)) < 120) {
			body.AddForce (Vector3.up * 5, ForceMode.Impulse);
		}

		if(OnShootWasOnGround != null)
		{
			OnShootWasOnGround (wasOnGround, bullet);
		}
		
		AirMode ();
	}

	/// <summary>
	/// Enters flight. SetOnGround(false) sets the status to InAir, so a caller that wants LyingDown
	/// must assign it afterwards.
	/// </summary>
	protected void AirMode()
	{
		fireCooldownTimer	= 0.3f;
		landingBoostTimer	= 0;
		body.angularDrag	= 0;
		SetOnGround (false);

		if (athleteAnimator) {
			athleteAnimator.OnShoot ();
		}
	}

	private void HangingUpdate()
	{
		if (hangingFromThis == null) {
			groundStatus = GroundStatus.InAir;
			gun.bulletsCanHitTarget = true;
		} else {
			// Detach needs more than 3 hang shots, squared speed above 50 (speed above about
			// 7.07), and z between -60 and -120, i.e. a body rotated roughly 60 to 120 degrees.
			float z = Mathf.DeltaAngle (transform.eulerAngles.z, 0);
			float speed = body.velocity.sqrMagnitude;
			if (hangShotsFired > 3 && speed > 50 && z < -60 && z > -120) {
				hangingFromThis.DetachAthlete ();
				hangingFromThis = null;
				groundStatus = GroundStatus.InAir;
				// On detach, horizontal speed is dropped and a small upward impulse is added;
				// shooting is blocked for 0.25 s and auto rotation waits for the next shot.
				Vector3 velocity = body.velocity;
				velocity.x = 0;
				body.velocity = velocity;
				body.AddForce (Vector3.up *4, ForceMode.Impulse);
				noAutoRotationUntilFire = true;
				stopShootUntil = Time.time + 0.25f;
				body.angularDrag = 0;
				EventController.instance.PauseTime (0.1f, 1);
				gun.bulletsCanHitTarget = true;
			}
		}
	}

	protected virtual void MovementUpdate()
	{
		if(controlsLocked)
		{
			ClearControls ();
		}
		// Cleared every physics step, so only code running between Update and the next FixedUpdate
		// sees it true.
		runButtHeld = false;
		if(speedParticles)
		{
			speedParticles.transform.eulerAngles = Vector3.up * -90;
		}

		if (onGround && !isInStartingPosition && !controlsLocked) 
		{
			// The push is 300 while moving backwards, to reverse quickly, and 10 otherwise.
			float forwardForce = body.velocity.x < 0 ? 300 : 10;
			body.AddForce (Vector3.right * forwardForce, ForceMode.Acceleration);
		}

		if (groundStatus == GroundStatus.InAir) 
		{
			if(!dontStandUpAfterFall && !noAutoRotationUntilFire && !cantCorrect)
			{
				float yDif = transform.position.y - startingGroundY;
				// Self-righting only while falling and less than 6 above the start ground height.
				if (body.velocity.y < 0 && yDif < 6) 
				{
					float z = Mathf.DeltaAngle (transform.eulerAngles.z, 0);
					// Tilts between 0 and 50 degrees get light drag 2. Tilts of 50 or more, or z
					// between 0 and 50, get correction drag and limbs reaching for the ground. The
					// exception is a low, fresh fall with z above 30, which keeps zero drag. A z
					// of 50 or more leaves the drag unchanged.
					if (z < 0 && z > -50) {
						body.angularDrag = 2;
					} else if (z < 50) {
						if (yDif < 3 && z > 30 && !isCorrecting)
						{
							body.angularDrag = 0;
						} 
						else
						{
							body.angularDrag = correctionDrag;
							athleteAnimator.LimbsTowardsGround ();
						}
					}
					isCorrecting = true;
				}
			}
			// The spin torque is skipped while correcting; holding an automatic gun swaps it for
			// the gun's own rotation rate.
			if (!isCorrecting && !dontStandUpAfterFall) 
			{
				if (gun.automatic && gunButtHeld) 
				{
					if (gun.automaticAthleteRotation > 0) 
					{
						body.AddTorque (Vector3.forward * -gun.automaticAthleteRotation, ForceMode.Acceleration);
					}
				}
				else if(!noAutoRotationUntilFire)
				{
					body.AddTorque (Vector3.forward * autoRotation, ForceMode.Acceleration);
				}
			}
			// Rotates the transform directly around centerJoint at 1000 degrees per second, so the
			// 0.1 s set in OnGunFired turns it about 100 degrees.
			if(extraRotationTimer > 0)
			{
				extraRotationTimer -= Time.deltaTime;
				extraRotationTimer = Mathf.Max (extraRotationTimer, 0);
				transform.RotateAround (centerJoint.position, Vector3.forward, -1000 * Time.deltaTime);
			}
		}

		if(ragdollLandingTimer > 0 && groundStatus == GroundStatus.LyingDown)
		{
			ragdollLandingTimer -= Time.deltaTime;
			if(ragdollLandingTimer <= 0)
			{
				if(!controlsLocked && !dontLandOnFeet)
				{
					AnimateLanding (false);
				}
			}
		}

		if(groundStatus == GroundStatus.LyingDown)
		{
			if(controlsLocked)
			{
				Vector3 v = body.velocity;
				// Locked and lying down, horizontal speed decays by 0.8 per second of scaled time.
				v.x *= 1 - Time.deltaTime * 0.8f;
				body.velocity = v;
			}
			else if(body.velocity.x > 3 && !dontLandOnFeet)
			{
				body.AddTorque (Vector3.forward * -100, ForceMode.Acceleration);
			}
		}
		if (onGround) 
		{
			
			if (landingBoostTimer > 0) 
			{
				landingBoostTimer -= Time.deltaTime;
				if (landingBoostTimer <= 0) 
				{
					boostTrigger.gameObject.SetActive (false);
				}
			}
			if(!controlsLocked && !dontLandOnFeet)
			{
				ammoMeter.Reload (false, 1, true, int.MaxValue);
			}
			float 	boostMax = maxSpeed + 5;
			// The cap is maxSpeed once the boost timer is at 0.1 or below, and maxSpeed+5 before
			// that; e.g. maxSpeed 12 with the timer at 0.3 allows 17. Exceeding the cap, or being
			// locked, scales x by 0.8 each step.
			if(Mathf.Abs(body.velocity.x) > (landingBoostTimer <= 0.1f ? maxSpeed : boostMax) || controlsLocked)
			{
				Vector3 v = body.velocity;
				v.x *= 0.8f;
				body.velocity = v;
			}
			if(!dontStandUpAfterFall && !dontLandOnFeet)
			{
				float z = Mathf.DeltaAngle (transform.eulerAngles.z, 0);
				// Torque is proportional to z, so a 20-degree tilt (z = -20) gets -100, turning
				// the body back toward upright under drag 10.
				body.AddTorque (Vector3.forward * z*5, ForceMode.Acceleration);
				body.angularDrag = 10;
			}
		}
		else
		{
			fireCooldownTimer -= Time.deltaTime;		
		}
		FixMinMaxPosition ();
	}

	protected virtual void FixMinMaxPosition()
	{
		if(EventController.instance.cam.hasMaxX)
		{
			if(transform.position.x > EventController.instance.cam.maxX + 8)
			{
				Vector3 v = body.velocity;
				// Past the right bound, x velocity becomes at least 5 to the left, e.g. 30 gives
				// -6 and 10 gives -5; the left bound mirrors this.
				v.x = Mathf.Min (-5, Mathf.Abs (v.x) * -0.2f);
				body.velocity = v;
			}
		}
		if(EventController.instance.eventRules.hasStarted)
		{
			if(transform.position.x < EventController.instance.eventRules.GetMinX () - 8)
			{
				Vector3 v = body.velocity;
				v.x = Mathf.Max (5, Mathf.Abs (v.x) * 0.2f);
				body.velocity = v;
			}
		}
		if(EventController.instance.cam.maxY > 0)
		{
			if(transform.position.y > EventController.instance.cam.maxY + 4)
			{
				Vector3 v = body.velocity;
				// Above maxY+4, vertical velocity is forced down by at least 0.2; maxY of 0 or
				// less disables the check.
				v.y = Mathf.Min (-0.2f, v.y);
				body.velocity = v;
			}
		}

		if(centerJoint.position.y < yBelowGround)
		{
			Vector3 v = body.velocity;
			// Downward velocity is cancelled before the snap below, so the body does not sink
			// again.
			v.y = Mathf.Max (0, v.y);
			body.velocity = v;

			Vector3 p 		= transform.position;
			// Snaps the body so the center joint sits 0.05 above y = 0: the new root y is 0.05
			// minus the joint's current world offset from the root, so the world offset is
			// recomputed from the pose rather than assumed equal to the local one.
			p.y				= 0.05f - (centerJoint.position.y - transform.position.y);
			transform.position = p;
		}
	}

	public void DontStandUpAfterFall()
	{
		dontStandUpAfterFall = true;
	}

	void SetOnGround(bool setOn)
	{
		// Drag changes only on a real transition. The status is always rewritten to OnGround or
		// InAir, which overwrites LyingDown, Hanging or Kinematic.
		if(setOn && !onGround)
		{
			body.angularDrag = dontStandUpAfterFall ? 1 : 10;
		}
		else if(!setOn && onGround)
		{
			body.angularDrag = 0;
		}
		if(athleteAnimator)
		{
			athleteAnimator.onGround = setOn;
		}
		onGround = setOn;
		groundStatus = setOn ? GroundStatus.OnGround : GroundStatus.InAir;
	}

	void OnCollisionStay(Collision collision)
	{
		if (collision.collider.tag == "Ground" && !onGround) {
			Land ();
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		Hitable hitable = collision.transform.GetComponent<Hitable> ();
		if (hitable) 
		{
			// A collider without a rigidbody, or one with a mass above 0.99, counts as heavy and
			// can knock the athlete down.
			bool heavy = !collision.rigidbody || collision.rigidbody.mass > 0.99f;
			if (groundStatus != GroundStatus.LyingDown) 
			{
				if (body.velocity.y < 1 && heavy) 
				{
					AirMode ();
					ragdollLandingTimer = 1f;
					// This must follow AirMode, which would otherwise leave the status at InAir.
					groundStatus = GroundStatus.LyingDown;
					if (athleteAnimator) 
					{
						athleteAnimator.OnShoot ();
					}
				}
			}
		}
		
		bool	isGround = false;
		if(collision.collider.tag == "Ground")
		{
			isGround		= true;
			if(OnCollisionWithGround != null)
			{
				OnCollisionWithGround ();
			}
		}
		// Ground contact while already standing plays no sound. The volume is min(impulse*0.5, 1),
		// e.g. 1.2 gives 0.6 and 3 gives 1.
		bool	isGroundBounce = isGround && groundStatus == GroundStatus.OnGround;
		
		if(!isGroundBounce)
		{
			float	impMag = collision.impulse.magnitude;
			if(impMag > 0.5f)
			{
				SingletonOverScenes<AudioManager>.instance.Play (SingletonMonoBehaviour<AudioHub>.instance.GetSoundEffect ("land"), 0, Mathf.Min(impMag * 0.5f, 1));
			}
		}
	}

	private void OnGroundTriggered(Collider other)
	{
		if (other.tag == "Ground" && !onGround) 
		{
			Land ();
		}
	}

	private void OnBoostTriggered(Collider other)
	{
	}

	void Land()
	{
		if (groundStatus == GroundStatus.Hanging) 
		{
			return;
		}
		isCorrecting = false;
		// Only a body that is not rising and not already on the ground lands; a tilt under 50
		// degrees lands on the feet.
		if (body.velocity.y <= 0.01f && !onGround) 
		{
			if(!dontLandOnFeet && Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.z, 0)) < 50) 
			{
				//Land on feet
				ragdollLandingTimer = 0;
				SingletonOverScenes<AudioManager>.instance.Play (SingletonMonoBehaviour<AudioHub>.instance.GetSoundEffect ("land"), 0);


				AnimateLanding (EventController.instance.eventRules.landingPose == EventRules.LandingPose.Nice);
				if(boostOnPerfectLanding && !controlsLocked)
				{
					body.angularVelocity = Vector3.zero;
					body.AddForce (Vector3.right * 1, ForceMode.Impulse);
					if(speedParticles)
					{
						speedParticles.Play ();
					}
					// The boost window lasts 0.4 s; MovementUpdate counts it down, allows
					// maxSpeed+5 and switches boostTrigger off at zero.
					landingBoostTimer = 0.4f;
					boostTrigger.gameObject.SetActive (true);
				}
				if(OnSuccessfulLanding != null)
				{
					OnSuccessfulLanding (true);
				}
			}
			else
			{				
				// onGround stays false, so later ground contacts come back here; this check keeps
				// the bad landing from being reported twice, while the reload below still runs.
				if(groundStatus != GroundStatus.LyingDown)
				{
					ragdollLandingTimer = 0.5f;
					//Lying down
					groundStatus = GroundStatus.LyingDown; 
					body.AddForce(Vector3.up *3, ForceMode.Impulse);
					if(OnSuccessfulLanding != null)
					{
						OnSuccessfulLanding (false);
					}
				}
			}
			if (!controlsLocked && !dontLandOnFeet) 
			{
				ammoMeter.Reload (true, 1, true, int.MaxValue);  
			}
		}
	}

	// --------ANIMATION---------

	void AnimateLanding(bool perfectLanding = false)
	{
		SetOnGround (true);
		if(!dontStandUpAfterFall && athleteAnimator)
		{
			athleteAnimator.OnLanded (perfectLanding);	
		}
	}

	/// <summary>
	/// The base version only locks controls; subclasses override it.
	/// </summary>
	public virtual void SetFinishState(bool winner, bool animate = false)
	{
		controlsLocked = true;
	}

	public void AddForce(Vector3 force, ForceMode forceMode, bool addUpForce = true)
	{
		AirMode ();
		// Replaces the current velocity with a tiny upward one, or zero, so the given force acts
		// on a body at rest. Positive z spin is then removed before the -3 torque.
		body.velocity = Vector3.up * (addUpForce ? 0.1f : 0);
		body.AddForce (force, forceMode);
		Vector3 v = body.angularVelocity;
		v.z = Mathf.Min (v.z, 0);
		body.angularVelocity = v;
		body.AddTorque (Vector3.forward * -3, ForceMode.Impulse);
	}

	/// <summary>
	/// Needs a loaded gun and crosshair, as both are used without checks.
	/// </summary>
	public void ResetAtPosition(Vector3 position, bool readyStartPose = false)
	{
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;
		athleteAnimator.OnLanded ();
		transform.rotation = Quaternion.identity;
		transform.position = position;
		ammoMeter.Reload (false, 1, true, int.MaxValue);
		isInStartingPosition = true;
		gun.startShotFired = false;

		athleteAnimator.SetupCourseStartAnimation ();
		if(readyStartPose)
		{
			athleteAnimator.CourseStart ();
		}
		useStandingStart = EventController.instance.eventRules.startPose == EventRules.StartPose.Standing;
		gun.ClearTarget ();
		SetOnGround (true);
		if(!crosshair.activeSelf)
		{
			crosshair.SetActive (true);
		}
	}

	/// <summary>
	/// Reset the athlete to be on the ground lying down.
	/// </summary>
	public void FallDown(bool addForce = true)
	{
		dontStandUpAfterFall = true;
		AirMode ();
		if(addForce)
		{
			// The sideways impulse is applied 1.2 above the root, so it also tips the body over.
			body.AddForceAtPosition (new Vector3 (-6, 0, 0), transform.position + Vector3.up * 1.2f, ForceMode.Impulse);
			body.AddForce (new Vector3 (0, 3, 0), ForceMode.Impulse);
		}
	}


	//Hang on in air
	public bool TryHang(HangPoint hangPoint)
	{
		// Only a repeat of the current hang point is refused; hanging from a different point
		// replaces it and resets the shot count.
		if(groundStatus == GroundStatus.Hanging && hangPoint == hangingFromThis)
		{
			return false;
		}
		groundStatus = GroundStatus.Hanging;
		hangingFromThis = hangPoint;
		hangShotsFired = 0;
		ammoMeter.Reload (true, 1, true, int.MaxValue);
		// Bullets cannot hit the target while hanging; HangingUpdate turns this back on when the
		// hang ends.
		gun.bulletsCanHitTarget = false;
		return true;
	}

	public Transform GetPelvis()
	{
		return athleteAnimator.ragdollTransitionScript.pelvisTransform;
	}

	public void SetKinematic(bool isKinematic)
	{
		if(isKinematic)
		{
			groundStatus = GroundStatus.Kinematic;
			body.velocity = Vector3.zero;
			body.isKinematic = true;
			athleteAnimator.OnLanded ();
			speedParticles.Stop ();
		}
		else
		{
			// Turning kinematic off leaves groundStatus at Kinematic, so FixedUpdate keeps
			// skipping movement until AirMode or SetOnGround changes it.
			body.isKinematic = false;
		}
	}

	public void SetBodyVisibility(bool visible)
	{
		for(int i = 0; i < bodyVisualObjects.Length; i++)
		{
			// True shows the body objects and false hides them, as the cannon does while the athlete is inside.
			bodyVisualObjects [i].SetActive (visible);
		} 
	}

	public void Explode(float forceFactor)
	{
		// Disabling the component stops Update and FixedUpdate, so no input or movement runs after
		// the ragdoll falls apart.
		enabled = false;
		if(gun)
		{
			gun.SetTrigger (false);
		}
		body.velocity *= 0.33f;
		athleteAnimator.ragdollTransitionScript.FallApart(forceFactor);
		SingletonMonoBehaviour<AudioHub>.instance.Play ("athleteExplode", 0);
	}

	public virtual int GetBulletsLeft()
	{
		return ammoMeter.GetBulletsLeft ();
	}

	// ---- EVENTS ----

	private void TurnOffAutoRotation()
	{
		autoRotation = 0;
	}

	public bool EntersWater(Floating.Settings waterSettings = null)
	{
		//Hide athlete crosshair
		athleteAnimator.laserCrosshair.gameObject.SetActive (false);
		
		// Enables every Floating on the ragdoll and the root one, optionally giving them new water
		// settings. It returns whether the root Floating was already enabled before this call; the
		// root must have one.
		List<Floating> floatings = new List<Floating> (athleteAnimator.ragdollTransitionScript.ragdollRootTransform.GetComponentsInChildren<Floating> ());
		var floating = GetComponent<Floating> ();
		bool disabledGun = floating.enabled;
		floatings.Add (floating);
		foreach(Floating f in floatings)
		{
			if(waterSettings != null)
			{
				f.waterSettings = waterSettings;
			}
			f.enabled = true;
		}
		return disabledGun;
	}
}
