/*
 * An updraft trigger for Player-layer rigidbodies. On entry it cuts the body's horizontal speed.
 * While the body stays inside, the fan pushes it along the fan's up axis, but only while its
 * upward speed is below the limit. The push fades with distance, and the fan also torques the body
 * back toward upright.
 */
using UnityEngine;

public class Fan : MonoBehaviour
{
	private BoxCollider boxCollider;

	public float maxPlayerUpSpeed = 5f;
	public float upForce = 50f;
	[Range(0f, 1f)]
	public float maxForceNormalizedEndDistance = 0.5f;
	public float slowDownForwardSpeedOnEnter = 10f;

	private void Start()
	{
		boxCollider = GetComponent<BoxCollider>();
	}

	private void OnTriggerEnter(Collider other)
	{
		// Slow down forward speed on enter
		if (other.gameObject.layer == LayerMask.NameToLayer("Player") && other.attachedRigidbody)
		{
			var vel = other.attachedRigidbody.velocity;

			// Dividing by the setting plus one keeps a zero setting harmless. A setting of 0
			// leaves the speed unchanged, and a setting of 10 cuts 11 m/s down to 1 m/s.
			vel.x = vel.x / (this.slowDownForwardSpeedOnEnter + 1f);

			other.attachedRigidbody.velocity = vel;
		}
	}

	private void OnTriggerStay(Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer("Player") && other.attachedRigidbody)
		{
			if (other.attachedRigidbody.velocity.y < maxPlayerUpSpeed)
			{
				other.attachedRigidbody.AddForce(transform.up * (upForce * GetForceMultiplyer(other.transform.position)), ForceMode.Acceleration);
			}

			var rotationDiff = Mathf.DeltaAngle(other.transform.eulerAngles.z, 0f);

			if (Mathf.Abs(rotationDiff) > 10f)
			{
				other.attachedRigidbody.AddTorque(Vector3.forward * rotationDiff * 1f, ForceMode.Force);
			}

		}
	}

	private float GetForceMultiplyer(Vector3 playerPosition)
	{
		var dist = Vector3.Distance(playerPosition, transform.position);

		var offset = this.boxCollider.size.y * this.maxForceNormalizedEndDistance;

		// Full force applies within offset, then fades linearly to zero at the box height. For
		// example, with size.y 10 and a normalized end of 0.5, offset is 5, so a distance of 7.5
		// gives a multiplier of 0.5.
		var x = Mathf.Clamp01((dist - offset) / (boxCollider.size.y - offset));

		var sc = 1f - x;

		return sc;
	}
}
