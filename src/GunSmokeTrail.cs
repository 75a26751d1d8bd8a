/*
 * Attaches the trail to a given parent at its origin and resets it. After half of duration it
 * narrows the line width to zero and then hides the object. Calling it again restarts the routine.
 */
using UnityEngine;
using System.Collections;

public class GunSmokeTrail : MonoBehaviour {
	private SmokeTrail smokeTrail;
	private LineRenderer lineRenderer;
	
	public void SetSmokeProperties(Transform parentTransform, float duration, float trailWidth = 0.1f) {
		if (smokeTrail == null) {
			smokeTrail = GetComponent<SmokeTrail>();
		}

		if (lineRenderer == null) {
			lineRenderer = GetComponent<LineRenderer>();
		}

		lineRenderer.widthMultiplier = trailWidth;

		transform.parent = parentTransform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		smokeTrail.ResetSmokeTrail();
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(SmokeRoutine(duration));
	}
	IEnumerator SmokeRoutine(float duration) {
		yield return new WaitForSeconds(duration / 2f);
		float lineStartWidth = lineRenderer.widthMultiplier;
		float t = 0f;
		while (t <= 1f) {
			// Dividing by duration and then by 2 makes the shrink last twice the duration. With a
			// duration of 1, the wait is 0.5 s and the shrink takes 2 s.
			t += Time.deltaTime / duration / 2f;
			lineRenderer.widthMultiplier = Mathf.Lerp(lineStartWidth, 0f, t);
			yield return null;
		}
		
		gameObject.SetActive(false);
		yield break;
	}
}
