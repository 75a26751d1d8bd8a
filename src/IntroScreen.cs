/*
 * Fades two logo sprites and a text in, loads the "menu" scene in the background, then fades out
 * and activates that scene. Start hides the logos, Fade brings them in and calls OnFadeIn, and
 * that starts Load. A mouse click drops the minimum display time to zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using TMPro;

public class IntroScreen : MonoBehaviour {

	public SpriteRenderer dalteRiaSprite;
	public SpriteRenderer ixmevikSprite;
	public TextMeshPro andText;
	public Camera mainCamera;
	
	float startLoadTime;
	float fadeDuration = 0.5f;
	float minDuration = 2f;

	IEnumerator Start () {
		Color color = dalteRiaSprite.color;
		color.a = 0f;
		SetLogosColor (color);
		yield return new WaitForEndOfFrame ();
		StartCoroutine (Fade (1f, true));
	}

	IEnumerator Fade (float alpha, bool isIn) {
		Color color = dalteRiaSprite.color;
		float fromAlpha = color.a;
		float timer = 0f;
		float duration = fadeDuration;
		while (timer < duration) {
			timer += Time.deltaTime;
			// Lerp clamps t, so overshooting the duration on the last frame still ends at the
			// target alpha.
			color.a = Mathf.Lerp (fromAlpha, alpha, timer / duration);
			SetLogosColor (color);
			yield return new WaitForEndOfFrame ();
		}

		if (!isIn) {

		} else {
			OnFadeIn ();
		}
	}

	void OnFadeIn () {
		startLoadTime = Time.time;
		StartCoroutine(Load());
	}
	
	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			minDuration = 0f;
		}
	}
	
	IEnumerator Load () {
		AsyncOperation asyncr = SceneManager.LoadSceneAsync ("menu");
		asyncr.allowSceneActivation = false;
		
		bool hide = false;
		while (!asyncr.isDone) {
			// With activation held back, Unity's load progress stops at 0.9 once loading is done.
			// The switch also waits until minDuration has passed since the fade-in. The hide flag
			// stops it from repeating while isDone is still false.
			if (!hide && asyncr.progress >= 0.9f && Time.time > startLoadTime + minDuration) {
				hide = true;

				yield return null;
				yield return null;

				StartCoroutine (Fade (0f, false));
				yield return new WaitForSeconds (fadeDuration);

				asyncr.allowSceneActivation = true;
			}
			yield return null;
		}
		// Runs only after the new scene has activated. This screen's camera and object are then
		// removed.
		DestroyImmediate (mainCamera.gameObject);
		Destroy (gameObject);
	}

	void SetLogosColor (Color color) {
		dalteRiaSprite.color = color;
		ixmevikSprite.color = color;
		// The text keeps its own colour, and only its alpha follows the logos.
		andText.color = new Color (andText.color.r, andText.color.g, andText.color.b, color.a);
	}

}
