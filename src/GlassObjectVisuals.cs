/*
 * Replaces the intact glass with physics shards when BreakGlass is called. It disables the
 * colliders and makes the body kinematic, launches each shard with part of the athlete's velocity
 * plus random lift and spin, and plays the break particles. Half a second later, each shard's
 * first child shrinks to zero at its own random rate over 1.5 to 3 seconds. The object is then
 * destroyed.
 */
using UnityEngine;
using System.Collections;

public class GlassObjectVisuals : MonoBehaviour
{
	public Transform glassGroup;
	public Transform shardsGroup;
	public Rigidbody[] shardsRb;
	public Collider triggerCollider;
	public ParticleSystem[] breakePS;
	private Collider objectCollider;
	private Rigidbody objectRigidbody;
	public GameObject stencilShadow;

	private void Start()
	{
		objectCollider = GetComponent<Collider>();
		objectRigidbody = GetComponent<Rigidbody>();

		// Randomly flips the shard group 180 degrees around x, so breaks don't all look the same.
		float randomY = (Random.Range(0, 2) > 0) ? 0 : 180;

		shardsGroup.localRotation = Quaternion.Euler(new Vector3(randomY, 90f, 0));
	}

	public void BreakGlass(Transform athleteTransform)
	{
		stencilShadow.SetActive(false);

		objectCollider.enabled = false;
		triggerCollider.enabled = false;
		objectRigidbody.isKinematic = true;

		glassGroup.gameObject.SetActive(false);
		shardsGroup.gameObject.SetActive(true);

		Vector3 velocity = athleteTransform.GetComponent<Rigidbody>().velocity;

		for (int i = 0; i < shardsRb.Length; i++)
		{
			shardsRb[i].isKinematic = false;
			shardsRb[i].velocity = (velocity / 2) * Random.Range(0.2f, 1f) + new Vector3(0, 1f, 0) * Random.Range(0, 5f);

			// Shards nearer a point one unit up the athlete get a stronger push. At raw distance 0
			// the extra push is 2 times the unit direction, and at 2 or more it is 1 times.
			float distance = Vector3.Distance(shardsRb[i].transform.position, athleteTransform.position + athleteTransform.up * 1f) / 2;
			distance = Mathf.Clamp01(distance);
			float velocityMuliply = Mathf.Lerp(2f,1f, distance);
			shardsRb[i].velocity += velocity.normalized * velocityMuliply;

			shardsRb[i].angularVelocity = Random.onUnitSphere * Random.Range(0, 50f);
		}

		for (int i = 0; i < breakePS.Length; i++)
		{
			breakePS[i].Play();
		}

		StartCoroutine(RighidBodySleepRoutine());
	}

	private IEnumerator RighidBodySleepRoutine()
	{
		yield return new WaitForSeconds(0.5f);

		Transform[] shardArt = new Transform[shardsRb.Length];
		for (int i = 0; i < shardsRb.Length; i++)
		{
			shardArt[i] = shardsRb[i].transform.GetChild(0);
		}

		float[] scaleTimeMuliplyer = new float[shardArt.Length];

		for (int i = 0; i < scaleTimeMuliplyer.Length; i++)
		{
			scaleTimeMuliplyer[i] = Random.Range(1f, 2f);
		}

		float t = 0f;

		while (t <= 1f)
		{
			t += Time.deltaTime / 3f;

			for (int i = 0; i < shardArt.Length; i++)
			{
				// t reaches 1 after 3 seconds. A multiplier of 2 shrinks a shard to zero at t 0.5,
				// which is after 1.5 seconds.
				shardArt[i].localScale = Vector3.Lerp(Vector3.one, Vector3.zero, Mathf.Clamp01(t * scaleTimeMuliplyer[i]));
			}

			yield return null;
		}

		Destroy(gameObject);
	}
}
