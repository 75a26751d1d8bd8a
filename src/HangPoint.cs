using UnityEngine;
using System.Collections;

/// <summary>
/// Bar the athlete grabs; a SpringJoint holds the athlete about 2 units above their pivot, which
/// stands for the hands.
/// </summary>
public class HangPoint : MonoBehaviour
{
	public Rigidbody body;
	SpringJoint joint;

	public System.Action OnAthleteDetached;
	[System.NonSerialized] public bool introBar;

	private void OnTriggerEnter(Collider other)
	{
		// if athlete has collided with the hang point
		var athlete = other.GetComponent<Athlete>();
		if (athlete)
		{
			// Intro bars accept the athlete even while controls are locked.
			if (introBar || !athlete.controlsLocked)
			{
				if(athlete.groundStatus != Athlete.GroundStatus.Hanging)
				{
					AttachAthlete(athlete);
				}
			}
		}
	}

	public void AttachAthlete(Athlete athlete)
	{
		// The athlete decides whether hanging is allowed; if it refuses, no sound or joint is
		// added.
		if (!athlete.TryHang(this))
			return;

		SingletonMonoBehaviour<AudioHub>.instance.Play("grabBar", 0f);

		// add a joint between the body and the athlete if there isnt already one
		if (!joint)
		{
			// create a spring joint between the bar and athlete
			joint = this.gameObject.AddComponent<SpringJoint>();
			joint.connectedBody = athlete.body;                      // connect the joint to the atlhetes body
			// Set manually so the connected anchor stays at the hands and is not placed where the
			// athlete happens to be.
			joint.autoConfigureConnectedAnchor = false;
			joint.connectedAnchor = Vector3.up * 2f;
			joint.anchor = Vector3.zero;
			// Infinite limits mean the joint is only removed through DetachAthlete.
			joint.breakForce = float.PositiveInfinity;
			joint.breakTorque = float.PositiveInfinity;
			joint.damper = 10f;

			// calculate spring from athlete hands to bar
			var distance = Vector3.Distance(transform.position, athlete.transform.position + athlete.transform.up * 2f);

			// controlled reach
			StopCoroutine("SpringCoroutine");
			StartCoroutine("SpringCoroutine", distance);
		}
	}

	public void DetachAthlete()
	{
		if (joint)
		{
			// destroy the joint
			StopCoroutine("SpringCoroutine");
			Destroy(joint);

			if (OnAthleteDetached != null)
			{
				OnAthleteDetached();
			}

			SingletonMonoBehaviour<AudioHub>.instance.Play("letGoBar", 0f);
		}
	}

	private IEnumerator SpringCoroutine(float distanceFromAnchorToJoint)
	{
		// The farther the hands are from the bar, the slower the pull: 3 units take 1 second, 6
		// units take 2.
		float duration = distanceFromAnchorToJoint / 3f;
		float t = 0f;

		while (t < 1f)
		{
			t += Time.deltaTime / duration;

			if (joint != null)
			{
				// Starts soft so the athlete is drawn in gently instead of snapping to the bar.
				joint.spring = Mathf.Lerp(10f, 1000f, t);
			}
			yield return null;
		}

		// After the ramp the spring is fixed at 2000, twice the final ramp value.
		joint.spring = 2000f;
	}
}
