/*
 * Fades the speed trails in with the athlete's rigidbody speed, from invisible up to trailsColor's
 * own alpha.
 */
using UnityEngine;

public class AthleteSpeedTrails : MonoBehaviour
{
    public Rigidbody athleteRigidbody;
    public TrailRenderer[] speedTrails;

	public Color trailsColor;
	public float minAlphaAtSpeed = 3;
	public float maxAlpaAtSpeed = 10;


	private void Update()
	{
		float speed = athleteRigidbody.velocity.magnitude;
		// With the defaults 3 and 10, a speed of 6.5 gives t = 0.5 and half the alpha; speeds at
		// or below 3 give zero.
		float t = Mathf.Clamp01((speed - minAlphaAtSpeed) / (maxAlpaAtSpeed - minAlphaAtSpeed));
		Color color = trailsColor;
		color.a = Mathf.Lerp(0, color.a, t);

		foreach (TrailRenderer trail in speedTrails)
		{
			trail.startColor = color;
			trail.endColor = color;
		}
	}
}
