/*
 * Drives an aiming laser along the object's -up axis. Each frame a ground raycast sets its length,
 * alpha falls as it grows longer, and it fades out entirely in listed athlete states. OnGunFired
 * lowers the alpha floor with each shot. An equipped laser sword found in Start replaces the
 * renderer, adds one unit of length and stops shots from changing the floor.
 */
using UnityEngine;

public class LaserCrosshair : MonoBehaviour
{
	[System.Serializable]
	public class LaserEquipment
	{
		public int saveId;
		public Renderer laserRenderer;
	}


	public Athlete athlete;
	public Transform playerPelvisJoint;
	public LayerMask groundLayerMask;
	public Transform scaleObject;
	public float maxLaserLenghth = 4;
	public float maxAlpha = 1;
	public float minAlpha = 0.2f;
	public int bulletsToMinAlpha = 4;
	public Renderer laserRenderer;

	private float currentMinAlpha;
	private float alphaMultiplyer;

	private Ammo ammo;
	private bool laserEquipped;
	public LaserEquipment[] equipment;
	

    private void Start()
    {
		// Check if player has equipped laser sword:
		foreach(LaserEquipment laserEquip in equipment)
		{
			// The first entry whose saved value is 2 wins; the default renderer is hidden and that
			// entry's renderer is used instead.
			if (Saving.GetValue<int>("e" + laserEquip.saveId, 0) == 2)
			{
				laserEquipped = true;
				maxLaserLenghth += 1;
				laserRenderer.transform.gameObject.SetActive(false);
				laserRenderer = laserEquip.laserRenderer;
				laserRenderer.transform.gameObject.SetActive(true);
				break;
			}
		}

		currentMinAlpha = maxAlpha;

		if (SingletonMonoBehaviour<EventController>.instance != null)
		{
			ammo = SingletonMonoBehaviour<EventController>.instance.ammo;
		}
    }


    public void OnGunFired()
    {
        if (!laserEquipped)
		{
            // With defaults, (1 - 0.2) / 4 = 0.2 per shot, so the floor goes 1, 0.8, 0.6, 0.4, 0.2
            // and stays there.
            float decreaseAmount = (maxAlpha - minAlpha) / bulletsToMinAlpha;
            currentMinAlpha = Mathf.Clamp(currentMinAlpha - decreaseAmount, minAlpha, 1f);
        }
    }


    private void Update()
    {
        float scale = maxLaserLenghth;

        if (Physics.Raycast(transform.position, -transform.up, out RaycastHit hit, maxLaserLenghth, groundLayerMask))
        {
            scale = Vector3.Distance(transform.position, hit.point);
        }

        // The length eases toward its target at a rate of 20 times deltaTime instead of snapping.
        scaleObject.localScale = Vector3.Lerp(scaleObject.localScale, new Vector3(1, scale, 1), Time.deltaTime * 20);
        // Alpha runs from maxAlpha at zero length to currentMinAlpha at full length, so a short
        // laser hitting near ground is more opaque.
        float alpha = Mathf.Lerp(maxAlpha, currentMinAlpha, scaleObject.localScale.y / maxLaserLenghth);

		float alphaTarget = 1;

		// Check different conditions where the target alpha multiplier should be 0
		if (Physics.Raycast(playerPelvisJoint.position, -Vector3.up, 1, groundLayerMask)) // Pelvis close to ground
		{
			alphaTarget = 0;
		}
		else if (athlete.groundStatus == Athlete.GroundStatus.Hanging || athlete.groundStatus == Athlete.GroundStatus.Kinematic)
		{
			alphaTarget = 0;
		}
		else if (athlete.athleteAnimator.ragdollTransitionScript.RagdollIsDestroyed())
		{
			alphaTarget = 0;
		}
		else if (ammo && ammo.GetBulletsLeft() == 0)
		{
			alphaTarget = 0;
		}

		// alphaMultiplyer starts at 0, so the laser fades in after Start.
		alphaMultiplyer = Mathf.Lerp(alphaMultiplyer, alphaTarget, Time.deltaTime * 20);
		alpha *= alphaMultiplyer;

		laserRenderer.material.SetFloat("_AlphaFade", alpha);
    }
}
