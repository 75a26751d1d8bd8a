/*
 * Drives a cannon's visuals. Enter pulses the cannon's scale for about one second. Shoot disables
 * the collider and any rotation or ping-pong mover, swaps the intact model for shards that tween
 * outward while shrinking, and destroys the object two seconds later. When the player has bullets,
 * Shoot also fires a cached explosion just ahead of the cannon. LateUpdate pins the handle to one
 * fixed world rotation every frame.
 */
using UnityEngine;
using System.Collections;

public class CannonVisuals : MonoBehaviour
{
	public Transform cannonTransformParent;
	public Transform cannonSharadsParent;
	public Transform handleTransform;
	public Transform[] shards;
	public Transform[] shardTargetTransforms;
	public AnimationCurve scaleCurve;

	private Collider objectCollider;

	private void Start()
	{
		objectCollider = GetComponent<Collider>();
	}

	private void LateUpdate()
	{
		// This runs in LateUpdate, after every Update, so it overrides any rotation the handle
		// inherited from parent movement this frame.
		handleTransform.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
	}

	public void Enter()
	{
		StartCoroutine(EnterRoutine());
	}

	private IEnumerator EnterRoutine()
	{
		float t = 0f;

		while (t <= 1f)
		{
			t += Time.deltaTime / 1f;

			// The scale is 1 plus half the curve value. For example, a curve value of 0.4 gives a
			// scale of 1.2.
			cannonTransformParent.localScale = Vector3.one * (1f + scaleCurve.Evaluate(t) * 0.5f);

			yield return null;
		}
	}

	public void Shoot(bool playerHasBullets = true)
	{
		this.objectCollider.enabled = false;

		var rot = GetComponent<RotationAnimator_RunGun>();
		if (rot != null)
			rot.enabled = false;

		var move = GetComponent<PingPongMovement>();
		if (move != null)
			move.enabled = false;


		StartCoroutine(ShootRoutine());

		if (playerHasBullets)
		{
			var explosion = SingletonMonoBehaviour<ObjectCacher>.instance.GetObject<ExplotionFX>("ExplotionFX");
			explosion.transform.position = transform.position + transform.up * 0.9f;
			explosion.transform.rotation = transform.rotation;
			explosion.Explode(1f);
		}
	}

	private IEnumerator ShootRoutine()
	{
		cannonTransformParent.gameObject.SetActive(false);
		cannonSharadsParent.gameObject.SetActive(true);

		float maxDuration = 2f;

		for (int i = 0; i < shards.Length; i++)
		{
			float duration = Random.Range(maxDuration/2f, maxDuration);

			float angel = 45f;

			// shardTargetTransforms must be at least as long as shards. Each target gets a fresh
			// random tilt of up to 45 degrees per axis before its angles are read for the tween.
			shardTargetTransforms[i].localRotation = Quaternion.Euler(new Vector3(Random.Range(-angel, angel), Random.Range(-angel, angel), Random.Range(-angel, angel)));
			LeanTween.moveLocal(shards[i].gameObject, shardTargetTransforms[i].localPosition, duration).setEase(LeanTweenType.easeOutExpo);
			LeanTween.rotateLocal(shards[i].gameObject, shardTargetTransforms[i].localEulerAngles, duration).setEase(LeanTweenType.easeOutExpo);
			LeanTween.scale(shards[i].gameObject, Vector3.zero, duration).setEase(LeanTweenType.easeInOutExpo);
		}

		// Each shard tween lasts between 1 and 2 seconds, so waiting maxDuration lets the longest
		// one finish before the object is destroyed.
		yield return new WaitForSeconds(maxDuration);

		Destroy(gameObject);


		yield break;
	}
}
