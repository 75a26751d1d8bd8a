/*
 * Plays every confetti particle system once, when the first athlete comes within 6 units of this
 * object along x. It then disables itself so the check stops.
 */
using UnityEngine;

public class ConfettiTrigger : MonoBehaviour
{
	private Transform athlete;

	public ParticleSystem[] confettiPS;

	private void Start()
	{
		athlete = SingletonMonoBehaviour<EventController>.instance.athletes[0].transform;
	}

	private void Update()
	{
		if (athlete.position.x >= transform.position.x - 6)
		{
			enabled = false;

			foreach (ParticleSystem p in confettiPS)
			{
				p.Play();
			}
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(transform.position, transform.position + Vector3.up * 20);
	}
}
