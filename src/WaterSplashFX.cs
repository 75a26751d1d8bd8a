/*
 * Plays a big or small splash. Each call enables the object, restarts the impact animation with
 * the matching size and duration, and plays the shared particle systems plus the size-specific
 * set. Because of StopAllCoroutines, a new call interrupts an impact animation that is still
 * running.
 */
using UnityEngine;
using System.Collections;

public class WaterSplashFX : MonoBehaviour {
	public Transform impactTransform;
	public AnimationCurve impactCurveY;
	public AnimationCurve impactCurveXZ;
	public Vector2 bigImpactSize;
	public Vector2 smallImpactSize;
	public ParticleSystem[] particleSystems;
	public ParticleSystem[] bigParticleSystems;
	public ParticleSystem[] smallParticleSystems;
	public float bigDuration = 1.5f;
	public float smallDuration = 1.0f;
	
	public void PlayBig() {
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(ImpactRoutine(bigImpactSize, bigDuration));
		foreach(ParticleSystem ps in particleSystems) {
			ps.Play();
		}
		foreach (ParticleSystem ps in bigParticleSystems) {
			ps.Play();
		}
	}

	public void PlaySmall() {
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(ImpactRoutine(smallImpactSize, smallDuration));
		foreach(ParticleSystem ps in particleSystems) {
			ps.Play();
		}
		foreach (ParticleSystem ps in smallParticleSystems) {
			ps.Play();
		}
	}
	
	/// <summary>
	/// The impact's X and Z follow impactCurveXZ times impactSize.x, and its Y follows impactCurveY
	/// times impactSize.y. Both run over duration seconds, after which the impact is hidden.
	/// </summary>
	IEnumerator ImpactRoutine(Vector2 impactSize, float duration) {
		impactTransform.gameObject.SetActive(true);
		float t = 0.0f;
		while(t <= 1.0f) {
			t += Time.deltaTime / duration;
			impactTransform.localScale = new Vector3(impactCurveXZ.Evaluate(t) * impactSize.x, impactCurveY.Evaluate(t) * impactSize.y, impactCurveXZ.Evaluate(t) * impactSize.x);
			yield return null;
		}
		impactTransform.gameObject.SetActive(false);
		yield break;
	}
}
