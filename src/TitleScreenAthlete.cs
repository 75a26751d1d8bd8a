/*
 * Title-screen athlete that loops through the air. Each movement step applies gravity and forward
 * motion and unwinds a spin about the centre joint. Update fires the gun whenever the body falls
 * below shootBelowY after having been at or above it. Each shot resets the upward velocity, with a
 * boost for strong recoil, and sets a new spin of more than a full turn, producing repeated
 * somersault arcs. The spawner sets position, direction and these values before its first call to
 * Shoot.
 */
using System.Collections;
using Constants;
using UnityEngine;
using Object = UnityEngine.Object;

public class TitleScreenAthlete : Athlete
{
    // Variables
    private Vector3 velocity;
    private float angle;
    [System.NonSerialized]
    public float shootBelowY;
    [System.NonSerialized]
    public Vector3 moveVelocity;
    private bool hasRotated;
    private float extraRotationAccumulated;
    public Vector3 forward = Vector3.right;
    [System.NonSerialized]
    public bool ignoreRecoil;

    // Bullets appearance variation are set on main object. This way we can load different appearance when spawned again
    public AthleteAppearance appearance;

    protected override void Start() {
        AirMode();
    }

    // Weapon
    public override void LoadGun(string gunResourceName, int weaponLevel = 1) {
        // Any previous gun is unloaded before the new one replaces it.
        if (gun) {
            UnloadGun();
        }

        var gunPrefab = Resources.Load<Gun>("Weapons/" + gunResourceName);
        gun = Instantiate(gunPrefab);
        gun.transform.SetParent(gunHolder, false);

        if (gun.automatic) {
            // Increase repeat interval
            gun.repeatInterval += gun.repeatIntervalOffsetOnTitlesScreen;
            // Remove audio
            gun.loopingAudio = null;
        }

        // OnGunFired here only raises OnGunShot, with no bullet handling.
        gun.OnFired += OnGunFired;

        LoadLegGuns(gunResourceName);
    }

    public override int GetBulletsLeft()
    {
        // Always reports 4, whatever the gun's state.
        return 4;
    }

    protected override void OnGunFired(Bullet bullet) {
        if (OnGunShot != null) OnGunShot();
    }

    protected override void MovementUpdate()
    {
        // Gravity of 5 units per second squared on the vertical speed.
        velocity.y -= Time.fixedDeltaTime * 5f;

        transform.position += (forward * moveVelocity.x + Vector3.up * velocity.y) * Time.fixedDeltaTime;

        var lastAngle = angle;
        // The spin unwinds at angle * 4 degrees per second, capped at 400; at 360 degrees that is
        // 400, and at 50 degrees it is 200, so it slows near zero.
        angle = Mathf.MoveTowards(angle, 0, Mathf.Clamp(angle * 4, 0.0f, 400) * Time.fixedDeltaTime);

        // Adds up to 15 degrees per second of extra tilt, capped at 30 in total per shot; Shoot
        // subtracts the accumulated amount from the next spin.
        var extraRotation = Mathf.Min(15 * Time.fixedDeltaTime, 30 - extraRotationAccumulated);
        extraRotationAccumulated += extraRotation;
        extraRotationAccumulated = Mathf.Min(extraRotationAccumulated, 30);

        // As angle falls, this delta is negative, so the body turns about its centre joint along
        // transform.forward.
        transform.RotateAround(centerJoint.position, transform.forward, angle - lastAngle - extraRotation);
    }

    protected override void Update() {
        // hasRotated is set while the body is at or above the line, so the shot fires only on the
        // first frame below it; Shoot then clears the flag.
        if (centerJoint.position.y < shootBelowY && hasRotated) Shoot();
        if (centerJoint.position.y >= shootBelowY) hasRotated = true;
        ClearControls();
    }

    public void Shoot() {
        gun.SetTrigger(false);

        if (gun.automatic) {
            StartCoroutine(AutomaticShootRoutine());
        } else {
            gun.Fire();
        }

        hasRotated = false;

        var recoilBonus = 1f;
        // Non-automatic guns with recoil above 10 launch 30% higher unless ignoreRecoil is set;
        // for example, moveVelocity.y 8 becomes 10.4.
        if (!ignoreRecoil && gun.GetRecoil(false) > 10f && !gun.automatic) {
            recoilBonus = 1.3f;
        }

        velocity.y = moveVelocity.y * recoilBonus;
        // For example, with moveVelocity.z at 30 and 12 degrees of accumulated tilt, the new spin
        // is 378 degrees.
        angle = 360.0f + moveVelocity.z - extraRotationAccumulated;
        extraRotationAccumulated = 0;
    }

    private IEnumerator AutomaticShootRoutine()
    {
        // The trigger is held for 0.3 seconds, so an automatic gun fires a short burst.
        gun.SetTrigger(true);
        yield return new WaitForSeconds(0.3f);
        gun.SetTrigger(false);
    }
}
